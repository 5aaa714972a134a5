/*
 * Switches MainScene between its screens by toggling serialized screen objects, and hands store
 * requests to a store router. Every route back to free mode ends in RouteToFreeMode, which shows
 * the scene and signals its appearance only while a visibility flag is not yet set.
 * SetupStoreRouter subscribes that same method to the store router's ShowFreeModeInterface event,
 * so leaving the store goes through the same guarded path. The splash store opens after a
 * coroutine delay, while the in-game routes only log a warning.
 */
using System.Collections;
using FreeMode;
using SongCatalog;
using UnityEngine;

namespace GuitarApplication
{
    public interface IApplicatoinLoaderDisplayer
    {
        void ShowLoader();
        void HideLoader();
    }

    public interface IApplicationRouter : IApplicatoinLoaderDisplayer
    {

        void RouteToStoreFromClickToLockedGuitar();
        void RouteToFreeModeFromGuitarList();
        void RouteToInGameFromTrackList(ISong song);
        void RouteToFreeModeFromTrackList();
        void RouteToStoreFromClickVIPTrackListCell();
        void RouteToStoreFromTrackListNavBar();
        void RouteToFreeModeFromChordSelector();
        void RouteToInGameFromEndScreenWithNextTrack(ISong track);
        void RouteToFreeMode();
        void HideLaunchScreen();
    }
}

namespace GuitarApplication
{
    /// <summary>
    /// Shows and hides MainScene's screens. The store is reached through the store router, which
    /// tells when the store closes back to free mode.
    /// </summary>
    public class ApplicationRouter : MonoBehaviour, IApplicationRouter
    {
        [SerializeField] private FreeModeSceneImpl _freeModeScene = null;
        [SerializeField] private GuitarConfiguration.GuitarConfigurationScreen _guitarConfigurationScreen = null;
        [SerializeField] private ChordsSelector _chordsSelector = null;
        [SerializeField] private GuitarList _guitarList = null;
        [SerializeField] private Splashstore.SplashstoreScreenBehavior _splashStore = null;
        [SerializeField] private LaunchScreen _launchScreen = null;
        [SerializeField] private GameObject _loader = null;
        [SerializeField] private BlurObject _blurObject = null;

        /// <summary>
        /// Null until SetupStoreRouter runs, and each store route dereferences it, so setup must
        /// come before any store navigation.
        /// </summary>
        private Store.StoreRouterImpl _storeRouter;
        /// <summary>
        /// Set by the first RouteToFreeMode call and checked by every later one, so SetVisible and
        /// OnDidAppear do not run again while it stays set.
        /// </summary>
        private bool _isFreeModeVisible;

        public void SetupStoreRouter(Store.StoreRouterImpl storeRouter)
        {
            _storeRouter = storeRouter;
            // Each call adds another handler, and repeated events are absorbed by the early return
            // in RouteToFreeMode.
            _storeRouter.ShowFreeModeInterface += RouteToFreeMode;
        }

        /// <summary>
        /// Exposes the blur object so screens such as GuitarList can hook the camera blur callback.
        /// </summary>
        public BlurObject GetBlurObject()
        {
            return _blurObject;
        }

        public void ShowLoader()
        {
            _loader.SetActive(true);
        }

        public void HideLoader()
        {
            _loader.SetActive(false);
        }

        public void HideLaunchScreen()
        {
            _launchScreen.gameObject.SetActive(false);
        }

        public void RouteToFreeModeFromStartApplication()
        {
            // These screens read the audio engine when they wake, so they wake once the launch ends.
            _guitarConfigurationScreen.gameObject.SetActive(true);
            RouteToFreeMode();
        }

        public void RouteToFreeMode()
        {
            if (_isFreeModeVisible) return;
            _isFreeModeVisible = true;
            _freeModeScene.SetVisible(true);
            _freeModeScene.OnDidAppear();
        }

        public void RouteToFreeModeFromGuitarConfiguration()
        {
            // Each route that starts from a screen hides that screen before RouteToFreeMode, so
            // the screen closes even when free mode is already visible and the shared route
            // returns early.
            _guitarConfigurationScreen.Hide();
            RouteToFreeMode();
        }

        public void RouteToFreeModeFromGuitarList()
        {
            _guitarList.gameObject.SetActive(false);
            RouteToFreeMode();
        }

        public void RouteToFreeModeFromChordSelector()
        {
            _chordsSelector.gameObject.SetActive(false);
            RouteToFreeMode();
        }

        /// <summary>
        /// The track list has nothing to hide here, so this is the bare free mode route.
        /// </summary>
        public void RouteToFreeModeFromTrackList()
        {
            RouteToFreeMode();
        }

        public void RouteToStoreFromClickToLockedGuitar()
        {
            _storeRouter.ShowStoreFromSelectLockedGuitar();
        }

        public void RouteToStoreFromClickUnlockAllOnGuitarList()
        {
            _storeRouter.ShowStoreFromClickUnlockAllOnGuitarList();
        }

        public void RouteToStoreFromClickUnlockAllOnGuitarConfiguration()
        {
            // Opens the store through the same entry as the guitar list's unlock-all button.
            _storeRouter.ShowStoreFromClickUnlockAllOnGuitarList();
        }

        public void RouteToStoreFromClickVIPTrackListCell()
        {
            _storeRouter.ShowStoreFromClickVIPTrack();
        }

        public void RouteToStoreFromTrackListNavBar()
        {
            _storeRouter.ShowStoreFromTrackListNavBar();
        }

        public void RouteToInGameFromTrackList(ISong song)
        {
            Debug.LogWarning("No in-game screen for " + song);
        }

        public void RouteToInGameFromEndScreenWithNextTrack(ISong track)
        {
            Debug.LogWarning("No in-game screen for " + track);
        }

        public void RouteToSplashStoreFromStartAppWithDelay(float delay)
        {
            // The coroutine runs on this MonoBehaviour, so deactivating or destroying its
            // GameObject before the delay ends stops it, and the splash store never appears.
            StartCoroutine(ShowSplashStoreRoutine(delay));
        }

        private IEnumerator ShowSplashStoreRoutine(float delay)
        {
            yield return new WaitForSeconds(delay);
            // Activated first so the screen's scripts are enabled before ShowSplashStore starts
            // the transition.
            _splashStore.gameObject.SetActive(true);
            _splashStore.ShowSplashStore(AppScreen.ScreenTransitionOrientation.Bottom);
        }
    }
}
