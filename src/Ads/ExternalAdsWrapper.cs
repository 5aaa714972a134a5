using System;
using BRAROTIA.Ads;

namespace Ads
{
    /// <summary>
    /// The external ads SDK as the launch flow and the in-house ads see it.
    /// </summary>
    public interface ExternalAdsWrapper
    {
        bool IsInitialized();
        void RegisterToInitialization(Action onInit);
        void UnregisterToInitialization(Action onInit);
        void LoadContent(PlacementType type, string placementName, Action<PlacementLoadingState> loadingResult, bool displayWhenReady);
        void DisplayContent(PlacementType type, string placementName, Action<PlacementShowHideResult> displayCompletion, Action<PlacementInteractionState> closingCompletion);
    }
}
