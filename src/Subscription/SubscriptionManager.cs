/*
 * Contract to set and read the active subscription SKU and its details, plus duration categories.
 */
namespace Subscription
{
    public interface SubscriptionManager
    {
        void SetSku(string sku);
        string GetSku();
        SubscriptionDetails GetSubscriptionDetails();
    }

    public enum SubscriptionDuration
    {
        Weekly,
        Monthly,
        Annually,
        Unknown
    }
}
