/*
 * Forwards every ExternalAdsWrapper call to the ads SDK's singleton wrapper, looking it up anew
 * through Wrapper() instead of holding on to it.
 */
using System;
using BRAROTIA.Ads;
using UnityEngine;

namespace Ads
{
    /// <summary>
    /// ExternalAdsWrapper over the BRAROTIAMoPubWrapper singleton, found on each call (so after its
    /// Awake), which gets the coroutine launcher of the rewarded video load timeout.
    /// </summary>
    public class ExternalAdsWrapperMoPub : ExternalAdsWrapper
    {
        /// <summary>
        /// This same launcher is written onto the singleton before every forwarded call, so a
        /// replaced singleton instance also receives it.
        /// </summary>
        private readonly MonoBehaviour _coroutineLauncher;

        public ExternalAdsWrapperMoPub(MonoBehaviour coroutineLauncher)
        {
            Utils.Precondition.CheckNotNull(coroutineLauncher);
            _coroutineLauncher = coroutineLauncher;
        }

        /// <summary>
        /// Assigning the launcher is a side effect of every lookup; calling Instance() directly
        /// would skip it.
        /// </summary>
        private BRAROTIAMoPubWrapper Wrapper()
        {
            var wrapper = BRAROTIAMoPubWrapper.Instance();
            wrapper.coroutineLauncher = _coroutineLauncher;
            return wrapper;
        }

        public bool IsInitialized()
        {
            return Wrapper().MoPubIsInitialized();
        }

        public void RegisterToInitialization(Action onInit)
        {
            Wrapper().OnInitializedEvent += onInit;
        }

        /// <summary>
        /// Registration and unregistration each use a fresh lookup, so a handler is only removed if
        /// the same singleton instance is returned both times.
        /// </summary>
        public void UnregisterToInitialization(Action onInit)
        {
            Wrapper().OnInitializedEvent -= onInit;
        }

        public void LoadContent(PlacementType type, string placementName, Action<PlacementLoadingState> loadingResult, bool displayWhenReady)
        {
            Wrapper().LoadContent(type, placementName, loadingResult, displayWhenReady);
        }

        public void DisplayContent(PlacementType type, string placementName, Action<PlacementShowHideResult> displayCompletion, Action<PlacementInteractionState> closingCompletion)
        {
            Wrapper().DisplayContent(type, placementName, displayCompletion, closingCompletion);
        }
    }
}
