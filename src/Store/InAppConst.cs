/*
 * Builds platform-specific product ids for the subscription A/B test by putting a per-platform
 * prefix in front of each variation string. GetSubscriptionAbTestSkus maps every variation through
 * GetSubscriptionVariationSku, which takes its prefix from GetSubscriptionAbTestSkuPrefix, so a
 * target other than Android or iOS throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devices;

namespace Store
{
    /// <summary>
    /// A/B-test subscription SKUs are the platform prefix followed by the variation, whose fields after
    /// the prefix are [1] duration, [2] trial days, [3] integer price and [4] decimals.
    /// </summary>
    public static class InAppConst
    {
        /// <summary>
        /// Each entry is appended unchanged, so editing one changes the product id the store must
        /// know; e.g. the first gives guitar.android.abtest.subscription.weekly.07.04.99 on
        /// Android.
        /// </summary>
        private static readonly string[] SubscriptionVariations =
        {
            "subscription.weekly.07.04.99",
            "subscription.weekly.07.07.99",
            "subscription.weekly.07.09.99",
            "subscription.monthly.07.19.99",
            "subscription.monthly.07.29.99",
            "subscription.monthly.07.39.99",
            "subscription.annually.07.49.99",
            "subscription.annually.07.79.99",
            "subscription.annually.07.99.99",
        };

        public static string GetSubscriptionAbTestSkuPrefix(DeviceTarget t)
        {
            switch (t)
            {
                case DeviceTarget.Android:
                    return "guitar.android.abtest.";
                case DeviceTarget.Ios:
                    return "guitar.ios.abtest.";
                default:
                    throw new ArgumentOutOfRangeException(nameof(t), t, null);
            }
        }

        public static IEnumerable<string> GetSubscriptionAbTestSkus(DeviceTarget t)
        {
            // ToList builds the whole list at once, so an unsupported target throws here rather
            // than on later enumeration.
            return SubscriptionVariations.Select(v => GetSubscriptionVariationSku(v, t)).ToList();
        }

        public static string GetSubscriptionVariationSku(string variation, DeviceTarget t)
        {
            return GetSubscriptionAbTestSkuPrefix(t) + variation;
        }
    }
}
