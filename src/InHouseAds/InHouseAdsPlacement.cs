/*
 * Lists where an in-house ad appears: the internal store or an external interstitial.
 */
namespace InHouseAds
{
    public enum InHouseAdsPlacement
    {
        InternalStoreAd,
        ExternalInterstitialAd
    }
}
