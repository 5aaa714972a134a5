/*
 * Runs in-app subscription purchases through Unity IAP and keeps the set of unlocked premium
 * product ids that decides whether the user is subscribed. The constructor loads the stored ids
 * and starts Unity IAP, which calls back OnInitialized; on Android, the receipts of owned products
 * are then sent for server-side verification, and the answer locks or unlocks each premium id. Buy
 * records a Payment before starting the store purchase so the later ProcessPurchase or
 * OnPurchaseFailed callback can match it by product id. A purchase is verified the same way, the
 * Payment is told success or failure, and every premium id's lock state is refreshed from that
 * answer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Config;
using Devices;
using JetBrains.Annotations;
using BRAROTIA.GameEvent;
using Newtonsoft.Json.Linq;
using Store.Android;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using Object = UnityEngine.Object;
using static Utils.Precondition;

namespace Store
{
    /// <summary>
    /// Initialize registers this instance with Unity IAP, so OnInitialized, OnInitializeFailed,
    /// ProcessPurchase and OnPurchaseFailed all arrive here.
    /// </summary>
    public class InAppManagerImpl : InAppManager, IStoreListener
    {
        private const string EndAppId = "YOUR_END_APP_ID";
        private const string EndAppKey = "YOUR_END_APP_KEY";

        [DllImport("__Internal", EntryPoint = "unityPurchasingFinishTransaction")]
        static extern void unityPurchasingFinishTransaction(string productJson, string transactionId);

        /// <summary>
        /// Holds payments started by Buy that the store has not yet answered. Lookups match by
        /// product id, so with two payments for the same id the one added first is taken first.
        /// </summary>
        private readonly List<Payment> _userProcessingPayments = new List<Payment>();
        private IStoreController _controller;
        private readonly InAppReceiptVerificator _inAppReceiptVerificator = new InAppReceiptVerificator();
        /// <summary>
        /// The constructor hands this same list instance to the extension, so both share its
        /// contents.
        /// </summary>
        private readonly List<Payment> _pendingIndirectPayments = new List<Payment>();
        private Coroutine _scheduleIndirectPaymentsProcessingRoutine;
        private readonly MonoBehaviour _monoBehaviour;
        private readonly InAppStorage _storage;
        private readonly InAppManagerExtension _inAppManagerExtension;
        private readonly ConfigStorageContainer.ConfigStorage _configStoragePersistent;
        private readonly DeviceManager _deviceManager;
        private Status _status;
        /// <summary>
        /// Holds the ids that count as a subscription: the two fixed ids, joined in Initialize by
        /// those from GetSubscriptionAbTestSkus for the device target. Only these ids are locked or
        /// unlocked after verification.
        /// </summary>
        private List<string> _premiumPassIds = new List<string>() {
            "googleplay.com.brarotia.guitar.weeklypremiumsub",
            "googleplay.com.brarotia.guitar.annuallypremiumsub",
        };
        private Dictionary<string, ProductDetails> _productDetails;

        public event OnInAppsUnlocked OnInAppsUnlockedDelegate;

        public event OnInAppsLocked OnInAppsLockedDelegate;

        public event OnInAppInitialized OnInAppInitializedDelegate;

        private static MNPopup.MNPopupAction rq;

        /// <summary>
        /// Storage and the extension are set up before Initialize runs, because Unity IAP then
        /// calls OnInitialized on this instance, which uses both.
        /// </summary>
        public InAppManagerImpl(
            MonoBehaviour monoBehaviour,
            ConfigStorageContainer.ConfigStorage configStoragePersistent,
            DeviceManager deviceManager)
        {
            CheckNotNull(monoBehaviour);
            CheckNotNull(configStoragePersistent);
            CheckNotNull(deviceManager);
            _monoBehaviour = monoBehaviour;
            _configStoragePersistent = configStoragePersistent;
            _deviceManager = deviceManager;
            _storage = InAppStorage.LoadFromFile();
            _inAppManagerExtension = CreateInAppManagerExtension();
            _inAppManagerExtension.SetPendingIndirectPayments(_pendingIndirectPayments);
            _productDetails = new Dictionary<string, ProductDetails>();
            Initialize();
        }

        private void Initialize()
        {
            _status = Status.Initializing;
            var target = _deviceManager.GetDeviceTarget();
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            // Appends on every call; Initialize runs once, from the constructor.
            _premiumPassIds.AddRange(InAppConst.GetSubscriptionAbTestSkus(target));
            builder.AddProducts(new[] {
                new ProductDefinition("googleplay.com.brarotia.guitar.weeklypremiumsub",
                    ProductType.Subscription),
                new ProductDefinition("googleplay.com.brarotia.guitar.annuallypremiumsub",
                    ProductType.Subscription),
                new ProductDefinition(InAppConst.GetSubscriptionVariationSku("subscription.weekly.07.04.99", target),
                    ProductType.Subscription),
                new ProductDefinition(InAppConst.GetSubscriptionVariationSku("subscription.weekly.07.07.99", target),
                    ProductType.Subscription),
                new ProductDefinition(InAppConst.GetSubscriptionVariationSku("subscription.weekly.07.09.99", target),
                    ProductType.Subscription),
                new ProductDefinition(InAppConst.GetSubscriptionVariationSku("subscription.monthly.07.19.99", target),
                    ProductType.Subscription),
                new ProductDefinition(InAppConst.GetSubscriptionVariationSku("subscription.monthly.07.29.99", target),
                    ProductType.Subscription),
                new ProductDefinition(InAppConst.GetSubscriptionVariationSku("subscription.monthly.07.39.99", target),
                    ProductType.Subscription),
                new ProductDefinition(InAppConst.GetSubscriptionVariationSku("subscription.annually.07.49.99", target),
                    ProductType.Subscription),
                new ProductDefinition(InAppConst.GetSubscriptionVariationSku("subscription.annually.07.79.99", target),
                    ProductType.Subscription),
                new ProductDefinition(InAppConst.GetSubscriptionVariationSku("subscription.annually.07.99.99", target),
                    ProductType.Subscription),
            });
            UnityPurchasing.Initialize(this, builder);
        }
        
        public bool IsSubscribe()
        {
            // A won-subscription flag in the persistent config counts as subscribed without any
            // purchase. Otherwise the user is subscribed when any stored unlocked id is in the
            // premium list.
            var appConfig = _configStoragePersistent.GetConfig();
            if (appConfig != null && appConfig.HasWonSubscriptionValue)
            {
                return true;
            }
            return _storage.UnlockedIaPs.Any(c => _premiumPassIds.Contains(c));
        }

        public Status GetStatus()
        {
            return _status;
        }

        [CanBeNull]
        private Product ProductForId(string id)
        {
            // Before initialization _controller is unset, so null is returned instead. After it,
            // WithID returns null for an id Unity IAP does not know.
            if (_status == Status.Initialized)
            {
                return _controller.products.WithID(id);
            }

            return null;
        }

        [CanBeNull]
        public ProductDetails ProductDetailsForId(string sku)
        {
            var product = ProductForId(sku);
            var subscriptionAbTestPrefix = InAppConst.GetSubscriptionAbTestSkuPrefix(_deviceManager.GetDeviceTarget());
            ProductMetadata productMetadata;
            // In the editor the price is read from the SKU text instead of store metadata, so it
            // works without a store product. Substring cuts off as many leading characters as the
            // prefix is long, so the SKU must be at least that long or this throws.
            if (_deviceManager.GetRuntimeType() == RuntimeType.Editor)
            {
                var skuWithoutPrefix = sku.Substring(subscriptionAbTestPrefix.Length);
                var skuWithoutPrefixSplit = skuWithoutPrefix.Split(new char[] {'.'});
                // SKUs in the premium list take their price from split parts 3 and 4, and all
                // others from parts 2 and 3.
                var editorPrice = ExtractEditorPrice(skuWithoutPrefixSplit, _premiumPassIds.Contains(sku));
                decimal decimalEditorPrice = decimal.Parse(editorPrice);
                // The editor price string is the plain number followed by a dollar sign, with USD
                // as the currency and an empty title and description.
                var localizedEditorPriceString = editorPrice + "$";
                productMetadata = new ProductMetadata(localizedEditorPriceString, string.Empty, string.Empty, "USD",
                    decimalEditorPrice);
            }
            else
            {
                // Outside the editor, a store that is not initialized or an unknown SKU yields
                // null.
                if (product == null)
                {
                    return null;
                }
                productMetadata = product.metadata;
            }

            return new ProductDetails(sku, productMetadata.localizedPriceString, productMetadata.localizedPrice,
                productMetadata.isoCurrencyCode);
        }

        public void Restore(Action<bool> callback)
        {
            _inAppManagerExtension.Restore(callback);
        }

        public void VerifySubscription()
        {
        }

        [CanBeNull]
        public InAppData Buy(string productId, Action<Payment.Result> callback = null)
        {
            return Buy(new Payment(productId, callback));
        }

        [CanBeNull]
        private InAppData Buy(Payment payment)
        {
            // Each check fails the payment at once without contacting the store, and they run in
            // this order. Only the first one shows a dialog.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                DisplayNoInternetDialog();
                payment.OnFailure();
                return null;
            }
            
            if (_status != Status.Initialized)
            {
                payment.OnFailure();
                return null;
            }

            // An existing subscription blocks every further purchase, whatever product is asked
            // for.
            if (IsSubscribe())
            {
                payment.OnFailure();
                return null;
            }

            var product = ProductForId(payment.ProductId);
            if (product == null || !product.availableToPurchase)
            {
                payment.OnFailure();
                return null;
            }

            // Recorded before InitiatePurchase so the store callbacks, which look the payment up
            // in this list, can find it.
            _userProcessingPayments.Add(payment);
            _controller.InitiatePurchase(product);

            var metadata = product.metadata;
            // The returned data describes the requested product, not the outcome of the purchase;
            // the decimal price is narrowed to float.
            return new InAppData(payment.ProductId, metadata.isoCurrencyCode, (float) metadata.localizedPrice);
        }

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _controller = controller;
            _inAppManagerExtension.SetExtensions(extensions);
            var currentRuntimeType = _deviceManager.GetRuntimeType();
            // Owned products are checked at start-up only on Android. On other runtimes the lock
            // state stays as loaded from storage.
            if (currentRuntimeType == RuntimeType.Android)
            {
                var googlePlaySubInfosList = new List<GooglePlaySubInfos>();
                foreach (var product in controller.products.all)
                {
                    // A product without a receipt is treated as not owned and skipped.
                    if (string.IsNullOrEmpty(product.receipt))
                    {
                        continue;
                    }
                    var info = GooglePlaySubInfos.GetGooglePlaySubInfosFromJsonString(product.receipt);
                    googlePlaySubInfosList.Add(info);
                    _inAppManagerExtension.SendTransactionEvents(info.Sku, info.PurchaseToken);
                }

                // With no receipts at all, every premium id is locked without a server call, and
                // each one raises the locked event.
                if (googlePlaySubInfosList.Count > 0)
                {
                    var googlePlaySubscriptionVerificator = CreateBrarotiaGooglePlaySubscriptionVerificator(_monoBehaviour);
                    googlePlaySubscriptionVerificator.VerifySubscription(googlePlaySubInfosList, AndroidVerificatorHandler);
                }
                else
                {
                    LockAllProducts();
                }
            }

            // Set only after _controller is stored, since ProductForId reads _controller once the
            // status is Initialized.
            _status = Status.Initialized;

            if (OnInAppInitializedDelegate != null)
            {
                OnInAppInitializedDelegate();
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            _status = Status.InitializationFailed;
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            try
            {
                // First throws when no recorded payment matches, and the empty catch then ignores
                // the failure, for example for a purchase that Buy did not start.
                var payment = _userProcessingPayments.First(c => i.definition.id == c.ProductId);
                _userProcessingPayments.Remove(payment);
                payment.OnFailure();
            }
            catch 
            {

            }
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            try
            {
                // An unmatched purchase, or any exception while handling a matched one, returns
                // Complete, which lets Unity IAP finish the transaction. The payment is already
                // removed from the list by then.
                var payment = _userProcessingPayments.First(c => e.purchasedProduct.definition.id == c.ProductId);
                _userProcessingPayments.Remove(payment);
                payment.TransactionId = _inAppManagerExtension.GetTransactionId(e);
                return ProcessUserInitiatedPurchase(payment);
            }
            catch
            {
                return PurchaseProcessingResult.Complete;
            }
        }
        
        private PurchaseProcessingResult ProcessUserInitiatedPurchase(Payment payment)
        {
            return ProcessUserInitiatedPurchaseAndroid(payment);
        }

        private void AndroidVerificatorHandler(Dictionary<string, bool> verifResult)
        {
            if (verifResult == null)
            {
                return;
            }
            // Every premium id is set from the result: true unlocks it, while false or absence
            // locks it. For example, a result holding only the weekly id as true unlocks the
            // weekly id and locks the annual one and every id from GetSubscriptionAbTestSkus.
            foreach (var productId in _premiumPassIds)
            {
                if (verifResult.ContainsKey(productId) && verifResult[productId])
                {
                    Unlock(productId);
                }
                else
                {
                    Lock(productId);
                }
            }
        }

        private IReceiptValidator Validator() =>
            _inAppManagerExtension.Validator(_monoBehaviour, EndAppId, EndAppKey);

        /// <summary>
        /// Writes storage only when the id is newly added, but raises the unlocked event on every
        /// call, so listeners can see repeats.
        /// </summary>
        private void Unlock(string productId)
        {
            if (!_storage.UnlockedIaPs.Contains(productId))
            {
                _storage.UnlockedIaPs.Add(productId);
                _storage.SaveToFile();
            }

            if (OnInAppsUnlockedDelegate != null)
            {
                OnInAppsUnlockedDelegate(productId);
            }
        }

        /// <summary>
        /// Writes storage only when the id was present, but raises the locked event on every call,
        /// even for ids that were never unlocked.
        /// </summary>
        private void Lock(string productId)
        {
            if (_storage.UnlockedIaPs.Contains(productId))
            {
                _storage.UnlockedIaPs.Remove(productId);
                _storage.SaveToFile();
            }

            if (OnInAppsLockedDelegate != null)
            {
                OnInAppsLockedDelegate(productId);
            }
        }

        private void LockAllProducts()
        {
            for (int i = 0; i < _premiumPassIds.Count; i++)
            {
                string productId = _premiumPassIds[i];
                Lock(productId);
            }
        }

        /// <summary>
        /// Each call builds a new verificator from the app id and key, the editor flag, and the
        /// installation id from GameEventSender.
        /// </summary>
        private BRAROTIAGooglePlaySubscriptionVerificator CreateBrarotiaGooglePlaySubscriptionVerificator(MonoBehaviour monoBehaviour)
        {
            var installId = GameEventSender.Instance().InstallationId;
            var isEditor = _deviceManager.GetRuntimeType() == RuntimeType.Editor;
            return new BRAROTIAGooglePlaySubscriptionVerificator(monoBehaviour, isEditor, EndAppId, EndAppKey, installId, string.Empty);
        }

        private static void DisplayNoInternetDialog()
        {
            var popup = new MNPopup("No internet connection",
                "Connect to internet and try again.");
            popup.AddAction("OK", () => { });
            popup.Show();
        }

        /// <summary>
        /// Builds a price from two SKU parts, integer then decimal. A decimal part of "00" returns
        /// the integer part as written: ["a","b","c","07","00"] with isSkuSubscription true gives
        /// "07". Otherwise the integer part is parsed, which drops leading zeros, so
        /// ["a","b","c","07","99"] gives "7.99". The array must reach the needed index or this
        /// throws.
        /// </summary>
        public static string ExtractEditorPrice(string[] skuWithoutPrefixSplit, bool isSkuSubscription)
        {
            string intPart, decimalPart;
            if (isSkuSubscription)
            {
                intPart = skuWithoutPrefixSplit[3];
                decimalPart = skuWithoutPrefixSplit[4];
            }
            else
            {
                intPart = skuWithoutPrefixSplit[2];
                decimalPart = skuWithoutPrefixSplit[3];
            }

            if (decimalPart.Equals("00"))
            {
                return intPart;    
            }
            var intPartNum = Int32.Parse(intPart);
            return intPartNum + "." + decimalPart;
        }

        /// <summary>
        /// Verification is started first, then transaction events are sent. Returning Pending
        /// leaves the Unity IAP transaction unfinished.
        /// </summary>
        private PurchaseProcessingResult ProcessUserInitiatedPurchaseAndroid(Payment payment)
        {
            VerifyPayment(payment, AndroidVerificatorHandler);

            _inAppManagerExtension.SendTransactionEvents(payment.ProductId, payment.TransactionId);

            return PurchaseProcessingResult.Pending;
        }

        private void VerifyPayment(Payment payment, Action<Dictionary<string, bool>> completion)
        {
            // Pairs the product id with the transaction id the extension read in ProcessPurchase.
            var googlePlaySubInfos = new GooglePlaySubInfos(payment.ProductId, payment.TransactionId);
            var googlePlaySubInfosList = new List<GooglePlaySubInfos>
            {
                googlePlaySubInfos
            };
            var verificator = CreateBrarotiaGooglePlaySubscriptionVerificator(_monoBehaviour);
            verificator.VerifySubscription(googlePlaySubInfosList, verificationResults =>
                {
                    bool verified;
                    // The payment succeeds only if the result maps its product id to true; a null
                    // result or a missing id counts as failure. completion then refreshes every
                    // premium id's lock state from the same result.
                    if (verificationResults != null && verificationResults.TryGetValue(payment.ProductId, out verified) && verified)
                    {
                        payment.OnSuccess();
                    }
                    else
                    {
                        payment.OnFailure();
                    }
                    completion(verificationResults);
                }
            );
        }

        /// <summary>
        /// Always the Android extension, which matches the Google Play verification used for every
        /// purchase.
        /// </summary>
        private static InAppManagerExtension CreateInAppManagerExtension()
        {
            return new InAppManagerExtensionAndroid();
        }
    }
}
