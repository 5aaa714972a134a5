using JetBrains.Annotations;
using Utils;

namespace Subscription
{
    /// <summary>
    /// Price is a display string, and the trial period is given in days, where 0 means no trial.
    /// </summary>
    public class SubscriptionDetails
    {
        private readonly string _price;
        private readonly int _freeTrialPeriod;
        private readonly SubscriptionDuration _subscriptionDuration;

        public SubscriptionDetails(string price, int freeTrialPeriod, SubscriptionDuration subscriptionDuration)
        {
            Precondition.CheckNotNull(price);

            _price = price;
            _freeTrialPeriod = freeTrialPeriod;
            _subscriptionDuration = subscriptionDuration;
        }

        /// <returns>a localized readable representation of the SKU price. Should not be null</returns>
        [NotNull]
        public string GetPrice() { return _price; }

        /// <returns>the free trial period in number of days</returns>
        public int GetFreeTrialPeriod() { return _freeTrialPeriod; }

        /// <returns>The subscription Duration</returns>
        public SubscriptionDuration GetSubscriptionDuration() { return _subscriptionDuration; }
    }
}
