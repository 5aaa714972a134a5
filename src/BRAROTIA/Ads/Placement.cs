/*
 * Describes one ad slot as an asset: its ids for two build flavors and two platforms, plus its
 * runtime loading, display and interaction state. Wrappers store one callback of each kind on it.
 * The Notify methods call them with the current state, and the Prepare methods reset state and
 * drop callbacks so a new load or display can begin. The three subclasses only fix the placement
 * type and add asset menu entries.
 */
using BRAROTIA.Core.Settings;
using System;
using UnityEngine;

namespace BRAROTIA.Ads
{
    public abstract class Placement : ScriptableObject
    {
        /// <summary>
        /// Must be assigned; GetPlacementId reads its build target.
        /// </summary>
        public CoreSettings InternalCoreSettings;

        /// <summary>
        /// GetPlacementId returns only the Android ids, picking the prototype one or the BRAROTIA
        /// one.
        /// </summary>
        [Header("Prototype ids")]
        public string InternalPlacementIdIos;

        public string InternalPlacementIdAndroid;

        [Header("BRAROTIA ids")]
        public string InternalPlacementIdIosBRAROTIA;

        public string InternalPlacementIdAndroidBRAROTIA;

        /// <summary>
        /// Runtime state, hidden from the Inspector; the wrappers set it directly and the Notify
        /// methods read it.
        /// </summary>
        [HideInInspector]
        public PlacementLoadingState LoadingState;

        [HideInInspector]
        public PlacementDisplayState DisplayState;
		[HideInInspector]
        public PlacementInteractionState InteractionState;

        /// <summary>
        /// Each slot holds one callback; setting it again replaces the previous one.
        /// </summary>
        private Action<PlacementLoadingState> _loadingCompletionAction;
        private Action<PlacementShowHideResult> _displayCompletionAction;
        private Action<PlacementInteractionState> _closingCompletionAction;

        public abstract PlacementType GetPlacementType();

        /// <summary>
        /// Returns the Android placement id for the current build target.
        /// </summary>
        public string GetPlacementId()
        {
            return (InternalCoreSettings.CurrentBuildTarget == BuildTarget.Prototype) ? InternalPlacementIdAndroid : InternalPlacementIdAndroidBRAROTIA;
        }
        
        /// <summary>
        /// Reinitializes few settings for new loading routine
        /// </summary>
        public void PrepareForNewLoading()
        {
            // With the callback cleared, NotifyLoadingCompleted does nothing until a new one is
            // set.
            LoadingState = PlacementLoadingState.NotLoaded;
            _loadingCompletionAction = null;
        }
        
        /// <summary>
        /// Reinitializes few settings for new displaying routine
        /// </summary>
        public void PrepareForNewDisplay()
        {
            DisplayState = PlacementDisplayState.NotDisplayed;
            // Resets InteractionState to None, so a reward recorded earlier is lost if this runs
            // before the closing callback.
            InteractionState = PlacementInteractionState.None;
            _displayCompletionAction = null;
            _closingCompletionAction = null;
        }
        
        public void SetLoadingCompletionAction(Action<PlacementLoadingState> loadingCompletionAction)
        {
            _loadingCompletionAction = loadingCompletionAction;
        }
        
        public void NotifyLoadingCompleted()
        {
            // Passes the current LoadingState, so callers set the state before notifying.
            if (_loadingCompletionAction != null)
            {
                _loadingCompletionAction(LoadingState);
            }
        }
        
        public void SetDisplayCompletionAction(Action<PlacementShowHideResult> displayCompletionAction)
        {
            _displayCompletionAction = displayCompletionAction;
        }
        
        public void SetClosingCompletionAction(Action<PlacementInteractionState> closingCompletionAction)
        {
            _closingCompletionAction = closingCompletionAction;
        }
        
        public void NotifyDisplayFailed()
        {
            // Leaves the state untouched; only the display callback hears the failure.
            if (_displayCompletionAction != null)
            {
                _displayCompletionAction(PlacementShowHideResult.ShowHideFailed);
            }
        }
        
        public void NotifyDisplayStateDidChange()
        {
            // Displayed reports success to the display callback; NotDisplayed passes
            // InteractionState, such as Rewarded, to the closing callback; any other state calls
            // nothing.
            switch(DisplayState)
            {
                case PlacementDisplayState.Displayed:
                    if (_displayCompletionAction != null)
                    {
                        _displayCompletionAction(PlacementShowHideResult.ShowHideSucceeded);
                    }
                    break;
                    
                case PlacementDisplayState.NotDisplayed:
                    if (_closingCompletionAction != null)
                    {
                        _closingCompletionAction(InteractionState);
                    }
                    break;
            }
        }
    }

	[CreateAssetMenu(menuName = "BRAROTIA/MoPub/Banner Placement (only one per project for now)")]
	public class BRAROTIAMoPubPlacement_Banner : Placement 
    {
		public override PlacementType GetPlacementType()
		{
			return PlacementType.Banner;
		}
	}

	[CreateAssetMenu(menuName = "BRAROTIA/MoPub/Interstitial Placement")]
	public class BRAROTIAMoPubPlacement_Interstitial : Placement 
    {
		public override PlacementType GetPlacementType()
		{
			return PlacementType.Interstitial;
		}
	}

	[CreateAssetMenu(menuName = "BRAROTIA/MoPub/Reward Video Placement")]
	public class BRAROTIAMoPubPlacement_RewardVideo : Placement 
    {
		public override PlacementType GetPlacementType()
		{
			return PlacementType.RewardVideo;
		}
	}
} // namespace BRAROTIA.Ads
