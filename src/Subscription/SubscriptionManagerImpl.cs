/*
 * Keeps the current subscription SKU and the SubscriptionDetails derived from it. The price comes
 * from InAppManager product details, or from the SKU's own dotted segments when none exist. The
 * duration and trial days are read from those segments. Details are built once InAppManager is
 * initialized: immediately in the constructor if it already is, otherwise from the initialization
 * delegate. SetSku rebuilds them only when InAppManager is initialized.
 */
using JetBrains.Annotations;
using Store;
using Utils;
using Devices;

namespace Subscription
{
    public class SubscriptionManagerImpl : SubscriptionManager
    {
        [NotNull] private readonly InAppManager _inAppManager;
        private readonly DeviceManager _deviceManager;
        private string _sku;
        private SubscriptionDetails _subscriptionDetails;

        public SubscriptionManagerImpl([NotNull] InAppManager inAppManager,
                                       [NotNull] DeviceManager deviceManager,
                                       [NotNull] string defaultSku)
        {
            Precondition.CheckNotNull(inAppManager);
            Precondition.CheckNotNull(deviceManager);
            Precondition.CheckNotNull(defaultSku);

            _inAppManager = inAppManager;
            _deviceManager = deviceManager;
            _sku = defaultSku;

            // If InAppManager is not yet initialized, _subscriptionDetails stays null until this
            // delegate fires.
            if (_inAppManager.GetStatus() != Status.Initialized)
            {
                _inAppManager.OnInAppInitializedDelegate += OnInAppManagerInitialized;
            }
            else
            {
                OnInAppManagerInitialized();
            }
        }

        /// <summary>
        /// Before initialization, the new SKU is only stored. It is picked up when the
        /// initialization delegate builds the details.
        /// </summary>
        public void SetSku(string sku)
        {
            Precondition.CheckNotNull(sku);
            _sku = sku;
            if (_inAppManager.GetStatus() == Status.Initialized)
            {
                GenerateSkuDetails();
            }
        }

        /// <returns>the SKU associated with this product. should not be null</returns>
        [NotNull]
        public string GetSku() { return _sku; }

        /// <summary>
        /// This returns null until GenerateSkuDetails has run once.
        /// </summary>
        [NotNull]
        public SubscriptionDetails GetSubscriptionDetails() { return _subscriptionDetails; }

        private void OnInAppManagerInitialized()
        {
            GenerateSkuDetails();
        }

        private void GenerateSkuDetails()
        {
            ProductDetails productDetails = _inAppManager.ProductDetailsForId(_sku);
            DeviceTarget deviceTarget = _deviceManager.GetDeviceTarget();
            string prefix = InAppConst.GetSubscriptionAbTestSkuPrefix(deviceTarget);

            // The store's localized price is preferred. Without product details, an unprefixed SKU
            // gets "unknownPrice".
            string price = productDetails == null 
                        ? SkuUtils.GetPriceFromSku(_sku, deviceTarget, "unknownPrice")
                        : productDetails.GetReadablePrice();

            if (_sku.StartsWith(prefix))
            {
                string priceDetails = _sku.Substring(prefix.Length);
                // The segments after the prefix are read by position. For "x.monthly.7.4.99",
                // index 1 gives Monthly and index 2 gives 7 trial days. A SKU with too few
                // segments or a non-numeric trial segment throws here.
                string[] splittedProductId = priceDetails.Split('.');
                string duration = splittedProductId[1];
                string rawFreeTrialPeriod = splittedProductId[2];
                SubscriptionDuration subscriptionDuration = ParseSubscriptionDuration(duration);
                int parsedFreeTrialPeriod = int.Parse(rawFreeTrialPeriod);

                _subscriptionDetails = new SubscriptionDetails(
                    price: price,
                    freeTrialPeriod: parsedFreeTrialPeriod,
                    subscriptionDuration: subscriptionDuration
                );
            }
            else
            {
                // An unprefixed SKU has no trial and an Unknown duration.
                _subscriptionDetails = new SubscriptionDetails(
                    price: price,
                    freeTrialPeriod: 0,
                    subscriptionDuration: SubscriptionDuration.Unknown
                );
            }
        }

        /// <summary>
        /// Only the exact lowercase words are accepted, and any other value throws.
        /// </summary>
        private static SubscriptionDuration ParseSubscriptionDuration(string duration)
        {
            switch (duration)
            {
                case "weekly" : return SubscriptionDuration.Weekly;
                case "monthly" : return SubscriptionDuration.Monthly;
                case "annually" : return SubscriptionDuration.Annually;
                default: throw new System.Exception("Unknown subscription duration : " + duration);
            }
        }
    }
}
