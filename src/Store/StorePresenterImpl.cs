/*
 * Runs the store screen. It shows the view, fills the subscription card from SubscriptionManager
 * details and localized texts, forwards buy and restore to InAppManager, and sends game events.
 * Before InAppManager is initialized, the card shows placeholders and the presenter waits for the
 * initialization delegate to fill it. The SKU read while filling the card is the one that Buy uses
 * later. After a successful purchase, an active restore or a back press, CloseStore hides the view
 * and tells the router so it can restore the previous screen.
 */
using System;
using JetBrains.Annotations;
using BRAROTIA;
using BRAROTIA.GameEvent;
using Subscription;
using UnityEngine.Purchasing;
using Utils;
using i18n;

namespace Store
{
    public class StorePresenterImpl : StorePresenter
    {
        private readonly StoreView _view;
        private readonly InAppManager _inappManager;
        private readonly SubscriptionManager _subscriptionManager;
        private readonly IGameEventSender _eventSender;
        private readonly LocalizationManager _localizationManager;

        /// <summary>
        /// This is set only by GetAndDisplayInApp. It stays null until the card has been filled
        /// once.
        /// </summary>
        private string _sku;

        /// <summary>
        /// StoreRouterImpl sets this through SetupRouter in its own constructor. CloseStore skips
        /// the notification while it is null.
        /// </summary>
        [CanBeNull] public StoreRouter router { get; private set; }

        public StorePresenterImpl(
            StoreView view, InAppManager inappManager, IGameEventSender eventSender,
            SubscriptionManager subscriptionManager, LocalizationManager localizationManager)
        {
            Precondition.CheckNotNull(view);
            Precondition.CheckNotNull(inappManager);
            Precondition.CheckNotNull(eventSender);
            Precondition.CheckNotNull(subscriptionManager);
            Precondition.CheckNotNull(localizationManager);

            _view = view;
            _inappManager = inappManager;
            _eventSender = eventSender;
            _subscriptionManager = subscriptionManager;
            _localizationManager = localizationManager;
        }

        public void SetupRouter(StoreRouter router)
        {
            this.router = router;
        }

        public void ShowScreen()
        {
            _view.SetVisible(true);

            if (_inappManager.GetStatus() == Status.Initialized)
            {
                GetAndDisplayInApp();
            }
            else
            {
                // These placeholders remain until OnInAppManagerInitialized fills the card.
                _view.DisplaySubscription(
                    CardTitle: "----",
                    CardDescription: "----");

                // Removing before adding keeps a single handler when the store is opened repeatedly
                // before init.
                _inappManager.OnInAppInitializedDelegate -= OnInAppManagerInitialized;
                _inappManager.OnInAppInitializedDelegate += OnInAppManagerInitialized;
            }
        }

        public void CloseStore()
        {
            _view.SetVisible(false);
            if (router != null)
            {
                // The router uses this call to reopen whichever interface the store was shown
                // from.
                router.OnStoreHide();
            }
        }

        public void OnBackButtonClicked()
        {
            _eventSender.SendEvent(EventType.StoreDismiss, StoreDismissReason.CloseButton.StringValue());
            CloseStore();
        }

        public void OnBuyButtonClicked()
        {
            // Buy and restore both throw when a subscription is already active, so the view is
            // expected to hide these buttons in that state.
            if (_inappManager.IsSubscribe())
            {
                throw new Exception("Buy button should not be visible if subscribed");
            }

            // The click event is sent only when Buy returns product data. The outcome of the
            // purchase arrives later through BuyCallback.
            InAppData inAppData = _inappManager.Buy(_sku, BuyCallback);

            if (inAppData != null)
            {
                ClickBuyEvent buyEvent = new ClickBuyEvent(
                    ClickBuyEvent.Sources.Store,
                    inAppData.ProductId,
                    inAppData.CurrencyCode,
                    inAppData.Price);
                _eventSender.SendEvent(EventType.ClickBuy, buyEvent.ToJsonString());
            }
        }

        public void OnRestoreButtonClicked()
        {
            if (_inappManager.IsSubscribe())
            {
                throw new Exception("Restore button should not be visible if subscribed");
            }

            _inappManager.Restore(RestoreCallback);
        }

        /// <summary>
        /// The isProcessFinished flag is ignored. The store closes only if a subscription is active
        /// afterwards, so a restore that finds nothing leaves the store open.
        /// </summary>
        private void RestoreCallback(bool isProcessFinished)
        {
            if (!_inappManager.IsSubscribe())
            {
                return;
            }

            _eventSender.SendEvent(EventType.StoreDismiss, StoreDismissReason.Restore.StringValue());

            CloseStore();
        }

        private void OnInAppManagerInitialized()
        {
            GetAndDisplayInApp();
        }
        /// <summary>
        /// A failed purchase leaves the store open. On success, the dismiss event carries the
        /// purchased product id instead of a StoreDismissReason value.
        /// </summary>
        private void BuyCallback(Payment.Result result)
        {
            if (!result.IsSuccess)
            {
                return;
            }

            _eventSender.SendEvent(EventType.StoreDismiss, result.PurchasedProductId);

            CloseStore();
        }

        /// <summary>
        /// For example, a weekly SKU with a 3-day trial uses the free-trial title text formatted
        /// with 3, and the per-week subtitle formatted with the price. With no trial, the start
        /// title and the "_2" subtitle variants are used.
        /// </summary>
        private void GetAndDisplayInApp()
        {
            _sku = _subscriptionManager.GetSku();
            SubscriptionDetails subscriptionDetails = _subscriptionManager.GetSubscriptionDetails();
            // The trial period is counted in days. Zero or a negative value means there is no free
            // trial.
            bool hasFreeTrial = subscriptionDetails.GetFreeTrialPeriod() > 0;
            string freeTrialTextId = GetFreeTrialTextIdFromFreeTrial(hasFreeTrial);

            string cardTitle = hasFreeTrial ? string.Format(_localizationManager.GetLocalizedValue(freeTrialTextId),
                                                subscriptionDetails.GetFreeTrialPeriod())
                                            : _localizationManager.GetLocalizedValue(freeTrialTextId);

            string priceContainerTextId =
                        GetPriceContainerTextIdAccordingToSubscriptionDuration(
                        subscriptionDetails.GetSubscriptionDuration(),
                        hasFreeTrial);

            string cardDescription = string.Format(_localizationManager.GetLocalizedValue(priceContainerTextId),
                                                   subscriptionDetails.GetPrice());
            _view.DisplaySubscription(
                    CardTitle: _localizationManager.GetLocalizedValue(cardTitle),
                    CardDescription: _localizationManager.GetLocalizedValue(cardDescription));
        }

        private string GetFreeTrialTextIdFromFreeTrial(bool hasFreeTrial)
        {
            return hasFreeTrial ? "store_button_title_free_trial" : "store_button_title_start";
        }

        /// <summary>
        /// A SubscriptionDuration of Unknown falls into the default branch and throws.
        /// SubscriptionManagerImpl produces Unknown for any SKU without the A/B-test prefix.
        /// </summary>
        private string GetPriceContainerTextIdAccordingToSubscriptionDuration(
                                SubscriptionDuration subTime, bool hasFreeTrial)
        {
            switch (subTime)
            {
                case SubscriptionDuration.Weekly:
                    return hasFreeTrial ? "store_button_subtitle_price_per_week" : "store_button_subtitle_price_per_week_2";
                case SubscriptionDuration.Monthly:
                    return hasFreeTrial ? "store_button_subtitle_price_per_month" : "store_button_subtitle_price_per_month_2";
                case SubscriptionDuration.Annually:
                    return hasFreeTrial ? "store_button_subtitle_price_per_year" : "store_button_subtitle_price_per_year_2";
                default:
                    throw new ArgumentOutOfRangeException(nameof(subTime), subTime, null);
            }
        }
    }
}
