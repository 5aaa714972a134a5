/*
 * Kinds of analytics event: application start, ad request and display, store screens and purchase
 * steps.
 */
namespace BRAROTIA.GameEvent
{
    public enum EventType
    {
        ApplicationStart,
        AdDisplayed,
        AdRequested,
        StoreDisplay,
        StoreDismiss,
        ClickBuy,
        InappTransaction,
        InappReceipt,
        SplashStoreDisplay,
        SplashStoreDismiss
    }
}
