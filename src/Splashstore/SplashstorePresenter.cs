/*
 * Drives the splash store screen. It reports display, buy and dismiss events, picks the iOS or
 * Android layout, and shows the subscription price next to a struck-through pre-discount price. If
 * the in-app manager is already initialized, ShowScreen fills the price at once; otherwise it
 * subscribes to the manager's initialization delegate. OnInAppManagerInitialized stores the SKU
 * that OnBuyButtonClicked later buys, so the buy button does nothing before that. Destroy drops
 * the delegate subscription.
 */
using System;
using System.Globalization;
using Devices;
using i18n;
using BRAROTIA.GameEvent;
using Store;
using Subscription;
using Utils;

namespace Splashstore
{
    public class SplashstorePresenter
    {
        private readonly SplashstoreView _view;
        private readonly InAppManager _inAppManager;
        private readonly IGameEventSender _eventSender;
        private readonly DeviceManager _deviceManager;
        private readonly LocalizationManager _localizationManager;
        private readonly SubscriptionManager _subscriptionManager;
        /// <summary>
        /// Set from the subscription manager once the in-app manager is ready. It stays null until
        /// then, which makes the buy button a no-op.
        /// </summary>
        private string _inAppToBuy;

        public SplashstorePresenter(
            SplashstoreView view,
            InAppManager inAppManager,
            IGameEventSender eventSender,
            DeviceManager deviceManager,
            LocalizationManager localizationManager,
            SubscriptionManager subscriptionManager
        )
        {
            Precondition.CheckNotNull(view);
            Precondition.CheckNotNull(inAppManager);
            Precondition.CheckNotNull(eventSender);
            Precondition.CheckNotNull(deviceManager);
            Precondition.CheckNotNull(localizationManager);
            Precondition.CheckNotNull(subscriptionManager);

            _view = view;
            _inAppManager = inAppManager;
            _eventSender = eventSender;
            _deviceManager = deviceManager;
            _localizationManager = localizationManager;
            _subscriptionManager = subscriptionManager;
        }

        public void Destroy()
        {
            _inAppManager.OnInAppInitializedDelegate -= OnInAppManagerInitialized;
        }

        public void ShowScreen()
        {
            _eventSender.SendEvent(EventType.SplashStoreDisplay, string.Empty);
            
            if (_inAppManager.GetStatus() == Status.Initialized)
            {
                // Shows a placeholder, which OnInAppManagerInitialized then overwrites with the
                // formatted price.
                _view.DisplayiOSPrice("----");
                OnInAppManagerInitialized();
            }
            else
            {
                // Removing before adding keeps a single subscription when the screen is shown
                // repeatedly.
                _inAppManager.OnInAppInitializedDelegate -= OnInAppManagerInitialized;
                _inAppManager.OnInAppInitializedDelegate += OnInAppManagerInitialized;
            }
            
            // Any target other than iOS gets the Android layout, which has no terms text.
            if (_deviceManager.GetDeviceTarget() == DeviceTarget.Ios)
            {
                _view.DisplayiOSView(
                    tos: _localizationManager.GetLocalizedValue("store_apple_terms_of_user"),
                    noThanksText: _localizationManager.GetLocalizedValue("splash_store_negative")
                );
            }
            else
            {
                _view.DisplayAndroidView(noThanksText: _localizationManager.GetLocalizedValue("splash_store_negative"));
            }
        }
      
        public void OnBuyButtonClicked()
        {
            if (_inAppToBuy == null)
            {
                return;
            }
            
            var productInfo = _inAppManager.Buy(_inAppToBuy, BuyCallback);
            // When Buy returns no product info, the ClickBuy event is skipped; the purchase
            // request has already been passed to Buy at this point.
            if (productInfo == null)
            {
                return;
            }
            
            var clickBuyEvent = new ClickBuyEvent(
                ClickBuyEvent.Sources.InHouseAdsStore, 
                productInfo.ProductId,
                productInfo.CurrencyCode,
                productInfo.Price
            );
            _eventSender.SendEvent(EventType.ClickBuy, clickBuyEvent.ToJsonString());
        }

        private void BuyCallback(Store.Payment.Result paymentResult)
        {
            // Only a successful payment closes the screen and reports dismissal, with the bought
            // SKU as the event value. A failed payment leaves the screen open and sends no event.
            if (paymentResult.IsSuccess)
            {
                _view.HideView();
                _eventSender.SendEvent(EventType.SplashStoreDismiss, _inAppToBuy);
            }
        }

        public void OnBackButtonClicked()
        {
            // The back button reports the CloseButton reason, while a successful purchase reports
            // the SKU instead.
            _eventSender.SendEvent(EventType.SplashStoreDismiss, StoreDismissReason.CloseButton.ToString());
            _view.HideView();
        }

        private void OnInAppManagerInitialized()
        {
            _inAppToBuy = _subscriptionManager.GetSku();
            var subscriptionDetails = _subscriptionManager.GetSubscriptionDetails();
            var iapProductInfo = _inAppManager.ProductDetailsForId(_inAppToBuy);
            // With a 0.5 promotion, the store price is treated as half the full price, so a store
            // price of 4.99 shows 9.98 struck through.
            var localizedInitialRealPrice = CreateSubscriptionRealInitialPriceText(
                localizedPrice: iapProductInfo.GetDecimalPrice(),
                isoCurrencyCode: iapProductInfo.GetIsoCurrencyCode(),
                promotionPercent: 0.5m
            );
            // TextMeshPro rich text tags render the pre-discount price red, struck through and
            // bold. It is followed by a space and the store's readable price, and the whole text
            // fills the {0} slot of the localized duration string.
            var strikethroughPrice = "<color=#FF0000><s><b>" +
                                     localizedInitialRealPrice + 
                                     "</b></s></color>";
            _view.DisplayiOSPrice(string.Format(
                    _localizationManager.GetLocalizedValue(
                        GetPriceStringIdAccordingToSubscriptionDuration(
                            subscriptionDetails.GetSubscriptionDuration()
                        )
                    ),
                    strikethroughPrice + " " + iapProductInfo.GetReadablePrice()
                )
            ); 
        }
        
        /// <summary>
        /// Formulae:
        /// y = discounted price
        /// x = real subscription price
        /// x = y / (1 - promotionPercent)
        /// </summary>
        public static string CreateSubscriptionRealInitialPriceText(
            decimal localizedPrice,
            string isoCurrencyCode,
            decimal promotionPercent
        )
        {
            // promotionPercent is a fraction, not a percent: with 0.5, 10 / (1 - 0.5) = 20. A
            // value of 1 divides by zero and throws DivideByZeroException.
            var singlePurchaseRealPrice =  localizedPrice / (1m - promotionPercent);
            return FormatCurrency(singlePurchaseRealPrice, isoCurrencyCode);
        }

        private static string FormatCurrency(decimal amount, string currencyCode)
        {
            // Scans specific cultures in the order GetCultures returns them and formats with the
            // first culture whose region uses the given ISO currency code. A currency shared by
            // several regions therefore takes whichever culture comes first. If nothing matches,
            // the amount is written with two decimals and no currency symbol, in the current
            // culture's number format.
            var cultureInfoArray = CultureInfo.GetCultures(CultureTypes.SpecificCultures);
            foreach (CultureInfo ci in cultureInfoArray)
            {
                var ri = new RegionInfo(ci.Name);
                // The code comparison ignores case, so "eur" matches EUR.
                var currencySymbolEquals = String.Equals(ri.ISOCurrencySymbol, currencyCode, StringComparison.CurrentCultureIgnoreCase);
                if (currencySymbolEquals)
                {
                    return String.Format(ci, "{0:C2}", amount);
                }
            }
            return amount.ToString("0.00");
        }

        /// <summary>
        /// Return the key of the price to display on the Splashstore screen according to the subscription duration
        /// </summary>
        private string GetPriceStringIdAccordingToSubscriptionDuration(SubscriptionDuration duration)
        {
            // Each returned key is looked up in the localization manager, and its text receives
            // the price text in {0}. Any other duration throws ArgumentOutOfRangeException.
            switch (duration)
            {
                case SubscriptionDuration.Weekly:
                    return "splash_store_price_weekly";
                
                case SubscriptionDuration.Monthly:
                    return "splash_store_monthly";
                    
                case SubscriptionDuration.Annually:
                    return "splash_store_yearly";
                    
                default:
                    throw new ArgumentOutOfRangeException(nameof(duration), duration, null);
            }
        }
    }
}
