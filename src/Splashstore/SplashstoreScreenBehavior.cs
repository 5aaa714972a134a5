/*
 * Unity screen that implements the splash store view for the presenter. It builds the presenter in
 * Awake from services in the application graph, forwards button clicks to it, and releases it in
 * OnDestroy. ShowSplashStore lets the presenter fill the view before the screen transition starts.
 * The display methods switch between the iOS and Android layouts by activating one game object and
 * deactivating the other.
 */
using JetBrains.Annotations;
using TMPro;
using AppScreen;

namespace Splashstore
{
    public class SplashstoreScreenBehavior : ScreenBehaviour, SplashstoreView
    {
        [UnityEngine.SerializeField] private UnityEngine.GameObject _androidView = null;
        [UnityEngine.SerializeField] private UnityEngine.GameObject _iOSView = null;
        [UnityEngine.SerializeField] private TextMeshProUGUI _iOSPriceText = null;
        [UnityEngine.SerializeField] private TextMeshProUGUI _iOSTosText = null;
        [UnityEngine.SerializeField] private TextMeshProUGUI _iosNoThanksButtonText = null;
        [UnityEngine.SerializeField] private TextMeshProUGUI _androidNoThanksButtonText = null;

        private SplashstorePresenter _presenter;

        void Awake()
        {
            CreatePresenter();
        }

        void OnDestroy()
        {
            // Drops the presenter's subscription to in-app initialization, so the manager keeps no
            // callback into this destroyed screen.
            _presenter.Destroy();
        }

        #region ScreenBehaviour
        public void ShowSplashStore(ScreenTransitionOrientation orientation)
        {
            // The presenter runs first, so the texts and the chosen layout are set before Show
            // plays the transition.
            _presenter.ShowScreen();
            Show(orientation);
        }
        #endregion

        #region SplashstoreView
        public void DisplayiOSPrice(string price)
        {
            _iOSPriceText.text = price;
        }

        public void DisplayiOSView(string tos, string noThanksText)
        {
            _iOSView.SetActive(true);
            _androidView.SetActive(false);

            _iOSTosText.text = tos;
            _iosNoThanksButtonText.text = noThanksText;
        }

        public void DisplayAndroidView(string noThanksText)
        {
            _androidView.SetActive(true);
            _iOSView.SetActive(false);

            _androidNoThanksButtonText.text = noThanksText;
        }
        
        public void HideView()
        {
            // The screen always leaves toward the bottom, both after a successful purchase and
            // after the back button.
            Hide(ScreenTransitionOrientation.Bottom);
        }
        #endregion

        #region UIButtonListener
        /// <summary>
        /// UsedImplicitly tells code analysis that this method is reached from outside code, such
        /// as a UI button event bound in the scene.
        /// </summary>
        [UsedImplicitly]
        public void OnBuyButtonClicked()
        {
            _presenter.OnBuyButtonClicked();
        }

        public void OnBackButtonClicked()
        {
            _presenter.OnBackButtonClicked();
        }
        #endregion
        
        private void CreatePresenter()
        {
            _presenter = new SplashstorePresenter(
                view: this,
                inAppManager: GuitarApplication.ApplicationGraph.GetInappManager(),
                eventSender: GuitarApplication.ApplicationGraph.GetGameEventSender(),
                deviceManager: GuitarApplication.ApplicationGraph.GetDeviceManager(),
                localizationManager: GuitarApplication.ApplicationGraph.GetLocalizationManager(),
                subscriptionManager: GuitarApplication.ApplicationGraph.GetSubscriptionManager()
            );
        }
    }
}
