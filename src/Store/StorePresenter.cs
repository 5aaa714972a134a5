/*
 * Store contracts: the presenter takes button clicks and a router, the view toggles visibility and
 * shows a card, and the router is told when the store hides.
 */
namespace Store
{
    public interface StorePresenter
    {
        void SetupRouter(StoreRouter router);
        void ShowScreen();
        void OnBackButtonClicked();
        void OnBuyButtonClicked();
        void OnRestoreButtonClicked();
    }

    public interface StoreRouter
    {
        void OnStoreHide();
    }

    public interface StoreView
    {
        void SetVisible(bool visible);
        void DisplaySubscription(string CardTitle, string CardDescription);
    }
}
