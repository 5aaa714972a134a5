/*
 * Derives a display price from a subscription SKU that starts with the device's A/B-test prefix.
 * Any other SKU gets the caller's default price.
 */
using Devices;

namespace Store
{
    public static class SkuUtils
    {
        /// <summary>
        /// File sku can have 2 formats:
        ///   -. guitar.lead.subscription.weekly.3.00
        ///   -. guitar.lead.subscription.weekly.2.99
        /// </summary>
        /// <param name="sku">Sku.</param>
        /// <param name="deviceTarget">Device target.</param>
        /// <param name="defaultPrice">Default price.</param>
        public static string GetPriceFromSku(string sku, DeviceTarget deviceTarget, string defaultPrice)
        {
            string prefix = InAppConst.GetSubscriptionAbTestSkuPrefix(deviceTarget);
            if (sku.StartsWith(prefix))
            {   // .$.subscription.weekly.0.99
                string priceDetails = sku.Substring(prefix.Length);
                string[] splittedProductId = priceDetails.Split('.');
                string intPart = splittedProductId[3];
                string floatPart = splittedProductId[4];
                // The fourth and fifth dot segments after the prefix are the whole and fractional
                // price. For example, "3" and "00" become "3$".
                if (floatPart.Equals("00"))
                {   // 6.00
                    return intPart + "$";
                }
                else
                {
                    // Parsing drops leading zeros from the whole part, so "04" with "99" gives
                    // "4.99$".
                    int intPartValue = int.Parse(intPart);
                    return intPartValue + "." + floatPart + "$";
                }
            }

            return defaultPrice;
        }
    }
}
