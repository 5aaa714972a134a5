/*
 * Declares a check that may show an in-house ad through a function the caller supplies for each
 * placement.
 */
using System;

namespace InHouseAds
{
    public interface InHouseAdsManager
    {
        bool ShowInHouseAdsIfAppropriate(Func<InHouseAdsPlacement, bool> showInHouseScreenFunction);
    }
}
