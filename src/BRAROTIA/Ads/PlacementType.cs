/*
 * Enums that describe an ad placement: its format, how far loading has got, whether it is shown,
 * whether it has rewarded the user, and whether a show or hide call worked.
 */
namespace BRAROTIA.Ads
{
    public enum PlacementType
    {
        Banner,
        Interstitial,
        RewardVideo
    }

    public enum PlacementLoadingState
    {
        NotLoaded = 0,
        Loading,
        Loaded,
        Failure,
        Expired
    }

    public enum PlacementDisplayState
    {
        NotDisplayed = 0,
        Displayed
    }

    public enum PlacementInteractionState
    {
        None = 0,
        Rewarded
    }

    public enum PlacementShowHideResult
    {
        ShowHideSucceeded,
        ShowHideFailed
    }
} // namespace BRAROTIA.Ads
