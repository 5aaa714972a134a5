/*
 * Contract for a splash view with separate iOS and Android layouts, a price, and hiding.
 */
namespace Splashstore
{
    public interface SplashstoreView
    {
        void DisplayiOSPrice(string price);
        void DisplayiOSView(string tos, string noThanksText);
        void DisplayAndroidView(string noThanksText);
        void HideView();
    }
}
