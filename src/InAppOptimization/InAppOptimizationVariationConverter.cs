/*
 * Maps a variation's string to a store SKU for the given device target through InAppConst.
 */
using Devices;
using Store;

namespace InAppOptimization
{
    public static class InAppOptimizationVariationConverter
    {
        public static string ExtractSku(InAppOptimizationVariation inAppOptimizationVariation, DeviceTarget deviceTarget)
        {
            var variation = inAppOptimizationVariation.GetVariation();
            return InAppConst.GetSubscriptionVariationSku(variation, deviceTarget);
        }
    }
}
