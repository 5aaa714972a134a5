/*
 * Manages the one banner placement of the app. Initialize rejects more than one banner id and
 * loads the native plugin. LoadContent picks the placement by name and creates the banner at the
 * bottom center; the generic MoPub ad loaded and failed events then settle whichever placement
 * LoadContent picked last. A loaded banner is marked Loaded and Displayed at once. DisplayContent
 * and HideContent toggle visibility, each change raising BannerDisplayStateDidChangeEvent with the
 * current height, and ReloadContent limits recreation to once per 30 seconds.
 */
using BRAROTIA.GameEvent;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BRAROTIA.Ads
{
	public class BannerWrapper : PlacementTypeWrapper
    {
	    /// <summary>
	    /// Time of the last CreateBanner call, which ReloadContent measures its 30-second throttle
	    /// against.
	    /// </summary>
	    private DateTime _lastBannerCreationRequestDate;
	    private const double _bannerRecreateThreshold = 30;
	
	    /// <summary>
	    /// Null until LoadContent runs; the event handlers and both name getters act on this
	    /// placement.
	    /// </summary>
	    private Placement _uniqueBannerPlacement;
	    private BRAROTIAMoPubWrapper _parentWrapper;
	
	    public event BRAROTIAMoPubWrapper.BannerDisplayStateDidChange BannerDisplayStateDidChangeEvent;
	
	    public float BannerHeight { get; private set; }
	
	    public BannerWrapper()
	    {
	    }
	
	    public PlacementDisplayState BannerDisplayState
	    {
	        get { return _uniqueBannerPlacement == null ? PlacementDisplayState.NotDisplayed : _uniqueBannerPlacement.DisplayState; }
	    }
	
	    public override void Initialize(List<Placement> placements, BRAROTIAMoPubApplicationPlacementContainer placementsContainer, BRAROTIAMoPubWrapper parentWrapper)
	    {
	        _placementsContainer = placementsContainer;
	        BannerHeight = 0;
	        _uniqueBannerPlacement = null;
	        _parentWrapper = parentWrapper;
	        
	        string[] bannerPlacements = BRAROTIAMoPubApplicationPlacementContainer.GetPlacementIdsForTypeFromList(PlacementType.Banner, placements);
	        // Zero banner ids are accepted; two or more throw.
	        if (bannerPlacements.Length > 1)
	        {
	            throw new Exception("[BannerWrapper] multiple banners detected, only one should exist");
	        }
	        
	        MoPubAndroid.LoadBannerPluginsForAdUnits(bannerPlacements);
	        // Backdated by the threshold so a reload right after Initialize is not throttled: 30
	        // seconds elapsed is not below 30.
	        _lastBannerCreationRequestDate = DateTime.Now.AddSeconds(-_bannerRecreateThreshold);
	    }
	
	    public override void RegisterToMoPubEvents()
	    {
	        // The adUnitId is ignored; the event is applied to the placement LoadContent last
	        // chose, and it throws if none was chosen.
	        MoPubManager.OnAdLoadedEvent += delegate(string adUnitId, float height)
	        {
	            if (_uniqueBannerPlacement == null)
	            {
	                throw new Exception("[MoPubWrapper][Banner] placement not found");
	            }
	            
	            BannerHeight = height;
	            _uniqueBannerPlacement.LoadingState = PlacementLoadingState.Loaded;
	            _uniqueBannerPlacement.NotifyLoadingCompleted();
	            
	            // Marking Displayed right after the load also calls the stored display completion,
	            // if any, with success.
	            _uniqueBannerPlacement.DisplayState = PlacementDisplayState.Displayed;
	            OnBannerDisplayStateDidChange(_uniqueBannerPlacement);

                _parentWrapper.OnAdDisplayNativeEventTriggered(PlacementType.Banner, "mopub", _uniqueBannerPlacement.GetPlacementId());
	        };
	
	        MoPubManager.OnAdFailedEvent += delegate(string adUnitId, string errorMessage)
	        {
	            if (_uniqueBannerPlacement == null)
	            {
	                throw new Exception("[MoPubWrapper][Banner] placement not found");
	            }
	
	            // The callback hears Failure before the reset to NotLoaded, so the next
	            // LoadContent sends a fresh request.
	            _uniqueBannerPlacement.LoadingState = PlacementLoadingState.Failure;
	            _uniqueBannerPlacement.NotifyLoadingCompleted();
	            _uniqueBannerPlacement.PrepareForNewLoading();
	        };
	    }
	
	    /// <summary>
	    /// Requires a prior LoadContent; the name comes from the tracked placement.
	    /// </summary>
	    public override string GetLastRequestedPlacementName()
	    {
	        return _uniqueBannerPlacement.name;
	    }
	
	    public override string GetLastDisplayedPlacementName()
	    {
	        return _uniqueBannerPlacement.name;
	    }
	
	    public override void LoadContent(string placementName, Action<PlacementLoadingState> loadingResult)
	    {
	        // The tracked placement is replaced by the lookup result before any check, so an
	        // unknown name leaves it null.
	        _uniqueBannerPlacement = _placementsContainer.GetPlacementWithName(placementName);
	        
	        if (_uniqueBannerPlacement == null)
	        {
	            loadingResult(PlacementLoadingState.Failure);
	            return;
	        }
	
	        // A load already in flight keeps its first callback, so this caller only hears Loading
	        // now.
	        if (_uniqueBannerPlacement.LoadingState == PlacementLoadingState.Loading)
	        {
	            loadingResult(PlacementLoadingState.Loading);
	            return;
	        }
	        else if (_uniqueBannerPlacement.LoadingState == PlacementLoadingState.Loaded)
	        {
	            loadingResult(PlacementLoadingState.Loaded);
	            return;
	        }
	
	        // State and callback are stored before CreateBanner so the loaded or failed event can
	        // report back; the timestamp restarts the reload throttle.
	        _uniqueBannerPlacement.LoadingState = PlacementLoadingState.Loading;
	        _uniqueBannerPlacement.SetLoadingCompletionAction(loadingResult);
            _parentWrapper.OnAdRequestNativeEventTriggered(PlacementType.Banner, "mopub", _uniqueBannerPlacement.GetPlacementId());
	        _lastBannerCreationRequestDate = DateTime.Now;
            MoPubAndroid.CreateBanner(_uniqueBannerPlacement.GetPlacementId(), MoPubBase.AdPosition.BottomCenter);
	    }
	
	    public override void DisplayContent(string placementName, Action<PlacementShowHideResult> displayCompletion, Action<PlacementInteractionState> closingCompletion = null)
	    {
	        Placement placement = _placementsContainer.GetPlacementWithName(placementName);
	        
	        if (placement == null)
	        {
	            displayCompletion(PlacementShowHideResult.ShowHideFailed);
	            return;
	        }
	
	        placement.SetDisplayCompletionAction(displayCompletion);
	        placement.SetClosingCompletionAction(closingCompletion);
	
	        // Both completions were stored above even when this check fails, so a later display
	        // change may still call them.
	        if (placement.LoadingState != PlacementLoadingState.Loaded)
	        {
	            displayCompletion(PlacementShowHideResult.ShowHideFailed);
	            return;
	        }
	        
	        // Any display state other than these two leaves displayCompletion uncalled; for
	        // NotDisplayed, the success report comes through OnBannerDisplayStateDidChange.
	        switch (placement.DisplayState)
	        {
	            case PlacementDisplayState.Displayed:
	                displayCompletion(PlacementShowHideResult.ShowHideSucceeded);
	                break;
	
	            case PlacementDisplayState.NotDisplayed:
	                MoPubAndroid.ShowBanner(placement.GetPlacementId(), true);
	                placement.DisplayState = PlacementDisplayState.Displayed;
	                OnBannerDisplayStateDidChange(placement);
	                break;
	        }
	    }
	
	    public void HideContent(string placementName)
	    {
	        Placement placement = _placementsContainer.GetPlacementWithName(placementName);
	        if (placement == null)
	        {
	            return;
	        }
	
	        // Hiding calls the stored closing completion with the placement's InteractionState.
	        if (placement.DisplayState == PlacementDisplayState.Displayed)
	        {
	            MoPubAndroid.ShowBanner(placement.GetPlacementId(), false);
	            placement.DisplayState = PlacementDisplayState.NotDisplayed;
	            OnBannerDisplayStateDidChange(placement);
	        }
	    }
	
	    public void ReloadContent(string placementName, Action<PlacementLoadingState> loadingResult)
	    {
	        Placement placement = _placementsContainer.GetPlacementWithName(placementName);
	        
	        if (placement == null)
	        {
	            loadingResult(PlacementLoadingState.Failure);
	            return;
	        }
	
	        // If this call is less than 30 sec after an existing request, discard it
	        if (DateTime.Now.Subtract(_lastBannerCreationRequestDate).TotalSeconds < _bannerRecreateThreshold)
	        {
	            loadingResult(PlacementLoadingState.Failure);
	            return;
	        }
	        
	        // Each pass moves the state one step and recurses. A displayed banner is hidden; a
	        // loaded one is destroyed and reset to NotLoaded; then the display state is reset and
	        // LoadContent creates a new banner. The throttle check passes on every pass because
	        // only LoadContent updates the timestamp.
	        if (placement.DisplayState == PlacementDisplayState.Displayed)
	        {
	            HideContent(placementName);
	            ReloadContent(placementName, loadingResult);
	        }
	        else if (placement.LoadingState == PlacementLoadingState.Loaded)
	        {
	            MoPubAndroid.DestroyBanner(placement.GetPlacementId());
	            placement.PrepareForNewLoading();
	            ReloadContent(placementName, loadingResult);
	        }
	        else
	        {
	            placement.PrepareForNewDisplay();
	            LoadContent(placementName, loadingResult);
	        }
	    }
	
	    /// <summary>
	    /// The placement's own callbacks run before the public event, which receives the new state
	    /// and BannerHeight.
	    /// </summary>
	    private void OnBannerDisplayStateDidChange(Placement placement)
	    {
	        placement.NotifyDisplayStateDidChange();
	
	        if (BannerDisplayStateDidChangeEvent != null)
	        {
	            BannerDisplayStateDidChangeEvent(placement.DisplayState, BannerHeight);
	        }
	    }
	}
} // namespace BRAROTIA.Ads
