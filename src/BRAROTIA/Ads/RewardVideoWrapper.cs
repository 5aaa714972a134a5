/*
 * Drives rewarded video placements with the same request, show and callback pattern as
 * interstitials, adding a load timeout and reward tracking. LoadContent requests an ad and starts
 * a coroutine on coroutineLauncher that fails the load if it stays Loading longer than
 * loadingTimeout seconds; otherwise the MoPub loaded or failed event settles it. A reward event
 * records Rewarded on the placement. The closed event later passes that state to the closing
 * callback before resetting the placement.
 */
using BRAROTIA.GameEvent;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace BRAROTIA.Ads
{
	public class RewardVideoWrapper : PlacementTypeWrapper
    {
	    private string _lastRequestedPlacementName;
	    private string _lastDisplayedPlacementName;
	    private BRAROTIAMoPubWrapper _parentWrapper;
	    /// <summary>
	    /// Keyed by placement so a new request can stop the timeout coroutine left from that
	    /// placement's previous request.
	    /// </summary>
	    private readonly Dictionary<Placement, Coroutine> _loadingTimeoutRoutines = new Dictionary<Placement, Coroutine>();
	
	    /// <summary>
	    /// Must be assigned before the first LoadContent, which starts coroutines on it; they stop
	    /// if it is destroyed or its GameObject is deactivated.
	    /// </summary>
	    public MonoBehaviour coroutineLauncher;
	    
	    public RewardVideoWrapper()
	    {
	    }

	    public override void Initialize(List<Placement> placements, BRAROTIAMoPubApplicationPlacementContainer placementsContainer, BRAROTIAMoPubWrapper parentWrapper)
	    {
	        _placementsContainer = placementsContainer;
	        _parentWrapper = parentWrapper;
	
	        string[] rewardedVideoPlacements = BRAROTIAMoPubApplicationPlacementContainer.GetPlacementIdsForTypeFromList(PlacementType.RewardVideo, placements);
            MoPubAndroid.LoadRewardedVideoPluginsForAdUnits(rewardedVideoPlacements);

	        _lastRequestedPlacementName = null;
	        _lastDisplayedPlacementName = null;
	    }
	
	    public override void RegisterToMoPubEvents()
	    {
	        // Expiry only changes state; the next LoadContent requests again.
	        MoPubManager.OnRewardedVideoExpiredEvent += delegate(string id)
	        {
	            Placement placement = _placementsContainer.GetPlacementWithId(id);
	            
	            if (placement == null)
	            {
	                throw new Exception("[MoPubWrapper][RewardVideo] placement not found");
	            }
	            
	            placement.LoadingState = PlacementLoadingState.Expired;
	        };
	
	        // The waiting callback hears Failure, then the placement returns to NotLoaded with no
	        // callback.
	        MoPubManager.OnRewardedVideoFailedEvent += delegate(string adUnitId, string errorMessage)
	        {
	            Placement placement = _placementsContainer.GetPlacementWithId(adUnitId);
	            
	            if (placement == null)
	            {
	                throw new Exception("[MoPubWrapper][RewardVideo] placement not found");
	            }
	
	            placement.LoadingState = PlacementLoadingState.Failure;
	            placement.NotifyLoadingCompleted();
	            placement.PrepareForNewLoading();
	        };
	
	        // The timeout coroutine sees that the state is no longer Loading on its next tick and
	        // ends.
	        MoPubManager.OnRewardedVideoLoadedEvent += delegate(string id)
	        {
	            Placement placement = _placementsContainer.GetPlacementWithId(id);
	
	            if (placement == null)
	            {
	                throw new Exception("[MoPubWrapper][RewardVideo] placement not found");
	            }
	            
	            placement.LoadingState = PlacementLoadingState.Loaded;
	            placement.NotifyLoadingCompleted();
	        };
	
	        // The show fails and the placement is ready for a new display.
	        MoPubManager.OnRewardedVideoFailedToPlayEvent += delegate(string adUnitId, string errorMessage)
	        {
	            Placement placement = _placementsContainer.GetPlacementWithId(adUnitId);
	            
	            if (placement == null)
	            {
	                throw new Exception("[MoPubWrapper][RewardVideo] placement not found");
	            }

	            placement.NotifyDisplayFailed();
	            placement.PrepareForNewDisplay();
	        };
	
	        // The reward is only recorded here; the closing callback receives it when the video
	        // closes.
	        MoPubManager.OnRewardedVideoReceivedRewardEvent += delegate(string adUnitId, string label, float amount)
	        {
	            Placement placement = _placementsContainer.GetPlacementWithId(adUnitId);
	            
	            if (placement == null)
	            {
	                throw new Exception("[MoPubWrapper][RewardVideo] placement not found");
	            }
				placement.InteractionState = PlacementInteractionState.Rewarded;
	        };
	
	        // Calls the stored display completion with success.
	        MoPubManager.OnRewardedVideoShownEvent += delegate(string id)
	        {
	            Placement placement = _placementsContainer.GetPlacementWithId(id);
	            
	            if (placement == null)
	            {
	                throw new Exception("[MoPubWrapper][RewardVideo] placement not found");
	            }
	            
	            placement.DisplayState = PlacementDisplayState.Displayed;
	            placement.NotifyDisplayStateDidChange();
	        };
	
	        // The closing callback gets InteractionState, which is Rewarded if the reward event
	        // came first, before PrepareForNewDisplay sets it back to None and drops both display
	        // callbacks.
	        MoPubManager.OnRewardedVideoClosedEvent += delegate(string id)
	        {
	            Placement placement = _placementsContainer.GetPlacementWithId(id);
	            
	            if (placement == null)
	            {
	                throw new Exception("[MoPubWrapper][RewardVideo] placement not found");
	            }
	            
	            placement.DisplayState = PlacementDisplayState.NotDisplayed;
	            placement.NotifyDisplayStateDidChange();
	            placement.PrepareForNewDisplay();
	        };
	    }
	
	
	    public override void LoadContent(string placementName, Action<PlacementLoadingState> loadingResult)
	    {
	        Placement placement = _placementsContainer.GetPlacementWithName(placementName);
	        
	        if (placement == null)
	        {
	            loadingResult(PlacementLoadingState.Failure);
	            return;
	        }
	
	        // A repeat request during loading replaces the stored callback and returns Loading;
	        // the running timeout coroutine keeps counting from the first request.
	        if (placement.LoadingState == PlacementLoadingState.Loading)
	        {
	            placement.SetLoadingCompletionAction(loadingResult);
	
	            loadingResult(PlacementLoadingState.Loading);
	            return;
	
	        }
	        else if (placement.LoadingState == PlacementLoadingState.Loaded)
	        {
	            loadingResult(PlacementLoadingState.Loaded);
	            return;
	        }
	
	        placement.LoadingState = PlacementLoadingState.Loading;
	        placement.SetLoadingCompletionAction(loadingResult);
	        _lastRequestedPlacementName = placementName;
	        _parentWrapper.OnAdRequestNativeEventTriggered(PlacementType.RewardVideo, "mopub", placement.GetPlacementId());
            // The parent is told before the native request, and state and callback are set earlier
            // still, so a fast load event finds them.
            MoPubAndroid.RequestRewardedVideo(placement.GetPlacementId());

			// Each fresh request starts its own timeout coroutine, and stops the one of the
			// placement's previous request.
			Coroutine previousTimeoutRoutine;
			if (_loadingTimeoutRoutines.TryGetValue(placement, out previousTimeoutRoutine))
				coroutineLauncher.StopCoroutine(previousTimeoutRoutine);
			_loadingTimeoutRoutines[placement] = coroutineLauncher.StartCoroutine (loadingTimeoutRoutine (placement));
	    }

		/// <summary>
		/// Timeout in seconds, checked on 0.5-second ticks.
		/// </summary>
		public float loadingTimeout = 10;
		/// <summary>
		/// Example with the default of 10: the timer reaches 10.5 on the 21st tick before the
		/// strict check passes, so failure comes about 10.5 seconds after the request. The timeout
		/// check runs before the exit check, and the loop ends on the first tick where the state is
		/// not Loading.
		/// </summary>
		IEnumerator loadingTimeoutRoutine(Placement placement)
		{
			var timer = 0f;
			var tick = 0.5f;
			while (true) 
			{
				yield return new WaitForSeconds (tick); 
				timer += tick;
				// On timeout the callback hears Failure and is then cleared. A loaded event that
				// arrives later sets Loaded with nobody notified, unless a new LoadContent has
				// stored a callback.
				if (placement.LoadingState == PlacementLoadingState.Loading && timer > loadingTimeout)
				{
					placement.LoadingState = PlacementLoadingState.Failure;
					placement.NotifyLoadingCompleted();
					placement.PrepareForNewLoading(); 
					yield break;
				}
				if (placement.LoadingState != PlacementLoadingState.Loading) 
				{
					yield break; 
				}
			}
		}
	
	    public override void DisplayContent(string placementName, Action<PlacementShowHideResult> displayCompletion, Action<PlacementInteractionState> closingCompletion = null)
	    {
	        Placement placement = _placementsContainer.GetPlacementWithName(placementName);
	        
	        if (placement == null)
	        {
	            displayCompletion(PlacementShowHideResult.ShowHideFailed);
	            return;
	        }
	
	        // Only a loaded placement is shown; anything else fails the display at once without
	        // touching state.
	        if (placement.LoadingState == PlacementLoadingState.Loaded)
	        {
	            placement.SetDisplayCompletionAction(displayCompletion);
	            placement.SetClosingCompletionAction(closingCompletion);
	            _lastDisplayedPlacementName = placementName;
	            _parentWrapper.OnAdDisplayNativeEventTriggered(PlacementType.RewardVideo, "mopub", placement.GetPlacementId());
                MoPubAndroid.ShowRewardedVideo(placement.GetPlacementId());
	            // Loading is reset right after the show call so the next LoadContent can request
	            // another video; the display callbacks stay for the shown, closed and
	            // failed-to-play events.
	            placement.PrepareForNewLoading();
	        }
	        else
	        {
	            displayCompletion(PlacementShowHideResult.ShowHideFailed);
	        }
	    }
	
	    public override string GetLastRequestedPlacementName()
	    {
	        return _lastRequestedPlacementName;
	    }
	
	    public override string GetLastDisplayedPlacementName()
	    {
	        return _lastDisplayedPlacementName;
	    }
	}
} // namespace BRAROTIA.Ads
