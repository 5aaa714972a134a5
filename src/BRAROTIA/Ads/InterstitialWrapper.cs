/*
 * Drives interstitial placements, looking them up by name for requests and by ad unit id in MoPub
 * callbacks, where an unknown id throws. LoadContent marks the placement Loading, stores the
 * caller's callback, reports the request to the parent wrapper and asks MoPub for an ad. The
 * loaded and failed events then hand the final state to that callback. DisplayContent shows only
 * loaded placements, and the shown and dismissed events report back through the placement's
 * display and closing callbacks.
 */
using BRAROTIA.GameEvent;
using System;
using System.Collections.Generic;

namespace BRAROTIA.Ads
{
	public class InterstitialWrapper : PlacementTypeWrapper
    {
	    /// <summary>
	    /// Null until the first request or display; set only when a native request or show is
	    /// actually made.
	    /// </summary>
	    private string _lastRequestedPlacementName;
	    private string _lastDisplayedPlacementName;
	    private BRAROTIAMoPubWrapper _parentWrapper;
	
	    public InterstitialWrapper()
	    {
	    }
	
	    public override void Initialize(List<Placement> placements, BRAROTIAMoPubApplicationPlacementContainer placementsContainer, BRAROTIAMoPubWrapper parentWrapper)
	    {
	        _placementsContainer = placementsContainer;
	        _parentWrapper = parentWrapper;
	
	        string[] interstitialPlacements = BRAROTIAMoPubApplicationPlacementContainer.GetPlacementIdsForTypeFromList(PlacementType.Interstitial, placements);
	        // Every interstitial id in the list goes to the plugin loader in one call.
	        MoPubAndroid.LoadInterstitialPluginsForAdUnits(interstitialPlacements);
	        _lastRequestedPlacementName = null;
	        _lastDisplayedPlacementName = null;
	    }
	
	    public override void RegisterToMoPubEvents()
	    {
	        // Failure reaches the waiting callback first; then the placement returns to NotLoaded
	        // with no callback, ready for a new request.
	        MoPubManager.OnInterstitialFailedEvent += delegate(string adUnitId, string errorMessage)
	        {
	            Placement placement = _placementsContainer.GetPlacementWithId(adUnitId);
	            
	            if (placement == null)
	            {
	                throw new Exception("[MoPubWrapper][Interstitial] placement not found");
	            }
	            
	            placement.LoadingState = PlacementLoadingState.Failure;
	            placement.NotifyLoadingCompleted();
	            placement.PrepareForNewLoading();
	        };
	
	        MoPubManager.OnInterstitialLoadedEvent += delegate(string id)
	        {
	            Placement placement = _placementsContainer.GetPlacementWithId(id);
	
	            if (placement == null)
	            {
	                throw new Exception("[MoPubWrapper][Interstitial] placement not found");
	            }
	            
	            placement.LoadingState = PlacementLoadingState.Loaded;
	            placement.NotifyLoadingCompleted();
	        };
	
	        // Expiry only changes state and calls nothing; the next LoadContent sees neither
	        // Loading nor Loaded and requests again.
	        MoPubManager.OnInterstitialExpiredEvent += delegate(string id)
	        {
	            Placement placement = _placementsContainer.GetPlacementWithId(id);
	
	            if (placement == null)
	            {
	                throw new Exception("[MoPubWrapper][Interstitial] placement not found");
	            }
	            
	            placement.LoadingState = PlacementLoadingState.Expired;
	        };
	
	        // Notify runs before the reset because PrepareForNewDisplay clears the closing
	        // callback and sets InteractionState back to None.
	        MoPubManager.OnInterstitialDismissedEvent += delegate(string id)
	        {
	            Placement placement = _placementsContainer.GetPlacementWithId(id);
	
	            if (placement == null)
	            {
	                throw new Exception("[MoPubWrapper][Interstitial] placement not found");
	            }
	            
	            placement.DisplayState = PlacementDisplayState.NotDisplayed;
	            placement.NotifyDisplayStateDidChange();
	            placement.PrepareForNewDisplay();
	        };
	
	        // Calls the stored display completion with success.
	        MoPubManager.OnInterstitialShownEvent += delegate(string id)
	        {
	            Placement placement = _placementsContainer.GetPlacementWithId(id);
	
	            if (placement == null)
	            {
	                throw new Exception("[MoPubWrapper][Interstitial] placement not found");
	            }
	
	            placement.DisplayState = PlacementDisplayState.Displayed;
	            placement.NotifyDisplayStateDidChange();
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
	        
	        // A second caller replaces the stored callback, so only the latest caller will hear
	        // the final result; every caller hears Loading now.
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
	
	        // Any other state, such as Failure, NotLoaded or Expired, starts a new request.
	        placement.LoadingState = PlacementLoadingState.Loading;
	        placement.SetLoadingCompletionAction(loadingResult);
	        _lastRequestedPlacementName = placementName;
	        _parentWrapper.OnAdRequestNativeEventTriggered(PlacementType.Interstitial, "mopub", placement.GetPlacementId());
            MoPubAndroid.RequestInterstitialAd(placement.GetPlacementId(), string.Empty, string.Empty);
	    }
	
	    public override void DisplayContent(string placementName, Action<PlacementShowHideResult> displayCompletion, Action<PlacementInteractionState> closingCompletion = null)
	    {
	        Placement placement = _placementsContainer.GetPlacementWithName(placementName);
	        
	        if (placement == null)
	        {
	            displayCompletion(PlacementShowHideResult.ShowHideFailed);
	            return;
	        }
	
	        // Callbacks are stored and the parent is told of the display before the show call, so
	        // the shown event finds them.
	        if (placement.LoadingState == PlacementLoadingState.Loaded)
	        {
	            placement.SetDisplayCompletionAction(displayCompletion);
	            placement.SetClosingCompletionAction(closingCompletion);
	            _lastDisplayedPlacementName = placementName;
	            _parentWrapper.OnAdDisplayNativeEventTriggered(PlacementType.Interstitial, "mopub", placement.GetPlacementId());
                MoPubAndroid.ShowInterstitialAd(placement.GetPlacementId());
	            // Loading is reset right after the show call, so the next LoadContent can request
	            // another ad while this one is on screen; the display callbacks stay set for the
	            // shown and dismissed events.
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
