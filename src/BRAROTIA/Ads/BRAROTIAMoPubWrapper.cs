/*
 * Keeps one persistent ad wrapper for the scene and routes every ad call to a per-type helper. On
 * the first Awake it builds a helper for each placement type that Configuration enables, starts
 * the MoPub Android SDK with the first application placement's id, then initializes each helper
 * and registers it for MoPub events. Public load, display, hide and reload calls check that the
 * type is enabled and then forward to that type's helper in the dictionary. Banner state changes
 * from the banner helper are raised again through this class's own event. Native display events go
 * through an event waiter, while request events are sent at once as AdRequested game events.
 */
using System.Linq;
using BRAROTIA.Ads.Android;
using UnityEngine;
using System;
using System.Collections.Generic;
using BRAROTIA.GameEvent;

namespace BRAROTIA.Ads
{
    /// <summary>
    /// Only the first instance to wake becomes the singleton; any later copy removes its own
    /// component and is never prepared or initialized.
    /// </summary>
    public class BRAROTIAMoPubWrapper : MonoBehaviour
    {
        //--------------------- Inspector properties ------------------------------------------------------------------
        public BRAROTIAMoPubConfiguration Configuration;
        public BRAROTIAMoPubApplicationPlacementContainer PlacementsContainer;

        //--------------------- Volatile Fields ------------------------------------------------------------------

        private Dictionary<PlacementType, PlacementTypeWrapper> _enabledPlacementsTypeWrappers;

        /// <summary>
        /// Set once by the first Awake; Instance() throws while it is still null.
        /// </summary>
        private static BRAROTIAMoPubWrapper _instance; // Singleton instance

        //--------------------- Banner display state event ----------------------------------------------------------------

        public delegate void BannerDisplayStateDidChange(PlacementDisplayState newDisplayState, float bannerHeight);

        /// <summary>
        /// Raised again from BannerWrapper's event, and also called directly once for each callback
        /// added through RegisterBannerDisplayStateEventCallback.
        /// </summary>
        public event BannerDisplayStateDidChange BannerDisplayStateDidChangeEvent;

        //--------------------- Event waiters ---------------------

        private BRAROTIAMoPubEventWaiter _displayAdsEventWaiter;
        
        // ----------------- Events ----------------------------------

        public event Action OnInitializedEvent;

        //--------------------- Monobehaviour methods ------------------------------------------------------------------

        private void Awake()
        {
            // Second and later wrappers take the else branch, so the SDK is started only once.
            if (_instance == null)
            {
                // If instance doesn't exist we assign this MoPubWrapper script as the Singleton, ensure that there is no other wrapper in the scene,
                // prepare the wrapper and initialize the Mopub sdk with placements configured from the inspector
                _instance = this;
                // The order matters: PrepareWrappers fills the dictionary that Initialize loops
                // over, and Initialize needs PlacementsContainer to hold at least one placement.
                InitializeAdProviders();
                PrepareWrappers();
                Initialize(PlacementsContainer.ApplicationPlacements);
            }
            else
            {
                // Destroy(this) removes only this component, not its GameObject, and the return
                // skips DontDestroyOnLoad for the copy.
                Destroy(this);
                return;
            }

            DontDestroyOnLoad(this); // Makes the MoPub wrapper Game object perpetually persist in the game
        }

        //--------------------- Initialization ------------------------------------------------------------------
        // Third party android specific initialization if needed

        private void InitializeAdProviders()
        {
        }

        // Initialize certain placement type(e.g. interstitials, banners, or rv) so the game can call MoPub APIs on those env specific placements
        private void PrepareWrappers()
        {
            // Only enabled types get a key, so indexing a disabled type throws
            // KeyNotFoundException; public methods call CheckPlacementTypeAvailability first so
            // the error names the disabled type instead.
            _enabledPlacementsTypeWrappers = new Dictionary<PlacementType, PlacementTypeWrapper>();

            if (Configuration.Interstitials)
            {
                var interstitialWrapper = new InterstitialWrapper();
                _enabledPlacementsTypeWrappers.Add(PlacementType.Interstitial, interstitialWrapper);
            }

            if (Configuration.Banners)
            {
                var bannerWrapper = new BannerWrapper();
                _enabledPlacementsTypeWrappers.Add(PlacementType.Banner, bannerWrapper);
                // This is the only subscription to the banner helper's event, so banner state
                // reaches outside callers only through OnBannerDisplayStateDidChange.
                bannerWrapper.BannerDisplayStateDidChangeEvent += OnBannerDisplayStateDidChange;
            }

            if (Configuration.RewardedVideos)
            {
                var rewardVideoWrapper = new RewardVideoWrapper();
                // Copies whatever launcher is stored now; a later assignment through the
                // coroutineLauncher property forwards the new value to this same helper.
                rewardVideoWrapper.coroutineLauncher = coroutineLauncher;
                _enabledPlacementsTypeWrappers.Add(PlacementType.RewardVideo, rewardVideoWrapper);
            }
        }
        
        /// <summary>
        /// The setter reads the helper dictionary, so it must run after Awake has built it. When
        /// rewarded videos are disabled, the value is stored here and forwarded nowhere.
        /// </summary>
        public MonoBehaviour coroutineLauncher
        {
            get { return _coroutineLauncher; }
            set
            {
                _coroutineLauncher = value;
                PlacementTypeWrapper wrapper;
                if (!_enabledPlacementsTypeWrappers.TryGetValue(PlacementType.RewardVideo, out wrapper))
                    return;
                var rewardVideoWrapper = wrapper as RewardVideoWrapper;
                if (rewardVideoWrapper != null)
                    rewardVideoWrapper.coroutineLauncher = value;
            }
        }

        private MonoBehaviour _coroutineLauncher;

        /// <summary>
        /// Write-only and not stored here: the timeout goes straight to the rewarded video helper
        /// and is dropped when that type is disabled.
        /// </summary>
        public float rewardVideoLoadingTimeout
        {
            set
            {
                PlacementTypeWrapper wrapper;
                if (!_enabledPlacementsTypeWrappers.TryGetValue(PlacementType.RewardVideo, out wrapper))
                    return;
                var rewardVideoWrapper = wrapper as RewardVideoWrapper;
                if (rewardVideoWrapper != null)
                    rewardVideoWrapper.loadingTimeout = value;
            }
        }

        // Makes each enabled placement type available and starts their mopub initialization flow
        private void Initialize(List<Placement> placements)
        {
            // The waiter exists before any helper is initialized, so display events raised during
            // initialization have somewhere to go.
            _displayAdsEventWaiter = new BRAROTIAMoPubEventWaiter(this);

            // placements[0] must exist; an empty list makes this indexer throw before the SDK is
            // started.
            var sdkConfig = new MoPubBase.SdkConfiguration
            {
                AdUnitId = placements[0].GetPlacementId(),
                NetworksToInit = new[]
                {
                    MoPubBase.RewardedNetwork.AdColony, 
                    MoPubBase.RewardedNetwork.AdMob, 
                    MoPubBase.RewardedNetwork.Chartboost,
                    MoPubBase.RewardedNetwork.Unity, 
                    MoPubBase.RewardedNetwork.Facebook, 
                    MoPubBase.RewardedNetwork.Vungle
                }
            };

            // Subscribing before InitializeSdk means a completion callback raised during that call
            // is not missed.
            MoPubManager.OnSdkInitalizedEvent += OnMopubInitialized;
            MoPubAndroid.InitializeSdk(sdkConfig);

            // Each enabled helper receives the full placement list, not only placements of its own
            // type, together with the container and this wrapper.
            foreach (PlacementTypeWrapper wrapper in _enabledPlacementsTypeWrappers.Values)
            {
                wrapper.Initialize(placements, PlacementsContainer, this);
            }

            RegisterToMoPubEvents();

            // Awake passes this same ApplicationPlacements list as the placements parameter, so
            // this resets exactly the placements the helpers were given.
            foreach (Placement placement in PlacementsContainer.ApplicationPlacements)
            {
                placement.PrepareForNewLoading();
            }
        }

        public bool ShouldShowConsentDialog()
        {
            return MoPubAndroid.ShouldShowConsentDialog;
        }

        public void GrantConsentGdpr()
        {
            MoPubAndroid.PartnerApi.GrantConsent();
        }

        public bool MoPubIsInitialized()
        {
            return MoPubAndroid.IsSdkInitialized;
        }

        // Event that return when mopub is initialized
        private void OnMopubInitialized(string infos)
        {
            // The null check keeps initialization from throwing when nobody has subscribed; the
            // string argument from MoPub is ignored.
            if (OnInitializedEvent != null) OnInitializedEvent();
        }

        // Register to the different mopub events
        private void RegisterToMoPubEvents()
        {
            foreach (PlacementTypeWrapper wrapper in _enabledPlacementsTypeWrappers.Values)
            {
                wrapper.RegisterToMoPubEvents();
            }
        }

        //--------------------- Functionalities ------------------------------------------------------------------

        public void LoadContent(PlacementType type, string placementName, Action<PlacementLoadingState> loadingResult, bool displayWhenReady = false)
        {
            // Throws for a disabled type before the dictionary indexer can fail with a less clear
            // error.
            CheckPlacementTypeAvailability(type);
            _enabledPlacementsTypeWrappers[type].LoadContent(placementName, loadingResult);
        }

        public void DisplayContent(PlacementType type, string placementName, Action<PlacementShowHideResult> displayCompletion, Action<PlacementInteractionState> closingCompletion = null)
        {
            CheckPlacementTypeAvailability(type);
            _enabledPlacementsTypeWrappers[type].DisplayContent(placementName, displayCompletion, closingCompletion);
        }

        // Hide banner
        public void HideBanner(string placementName)
        {
            // Banner calls cast the stored helper to BannerWrapper; the Banner key only ever holds
            // a BannerWrapper (see PrepareWrappers).
            CheckPlacementTypeAvailability(PlacementType.Banner);
            (_enabledPlacementsTypeWrappers[PlacementType.Banner] as BannerWrapper).HideContent(placementName);
        }

        // Reload the actual banner
        public void ReloadBanner(string placementName, Action<PlacementLoadingState> loadingResult)
        {
            CheckPlacementTypeAvailability(PlacementType.Banner);
            (_enabledPlacementsTypeWrappers[PlacementType.Banner] as BannerWrapper).ReloadContent(placementName, loadingResult);
        }
        
        //--------------------- Banner ------------------------------------------------------------------
        
        /// Registers a callback to be assigned to the amount of banner height occupied on the UI.
        public void RegisterBannerDisplayStateEventCallback(BannerDisplayStateDidChange callback)
        {
            CheckPlacementTypeAvailability(PlacementType.Banner);

            // Subscribes first and then calls the new callback right away with the current state
            // and height, so a late subscriber knows where the banner stands without waiting for
            // the next change.
            BannerDisplayStateDidChangeEvent += callback;
            var bannerWrapper = _enabledPlacementsTypeWrappers[PlacementType.Banner] as BannerWrapper;
            callback.Invoke(bannerWrapper.BannerDisplayState, bannerWrapper.BannerHeight);
            
        }

        // Unregisters a callback that is assigned to the amount of banner height occupied on the UI.
        public void UnRegisterBannerDisplayStateEventCallback(BannerDisplayStateDidChange callback)
        {
            // No availability check here, and removing a callback that was never added is a no-op
            // for C# events.
            BannerDisplayStateDidChangeEvent -= callback;
        }

        protected internal void OnAdDisplayNativeEventTriggered(PlacementType placementType, string adServiceName, string placement)
        {
            // The event is labelled with the helper's last displayed placement name and handed to
            // the waiter, not sent directly.
            var adEvent = new AdEvent(adServiceName, GetLastDisplayedPlacementName(placementType), placement, placementType.EventStringValue());
            _displayAdsEventWaiter.HandleNewEventData(adEvent);
        }

        protected internal void OnAdRequestNativeEventTriggered(PlacementType placementType, string adServiceName, string placement)
        {

            var adEvent = new AdEvent(adServiceName, GetLastRequestedPlacementName(placementType), placement, placementType.EventStringValue());
            // Request events skip the waiter and go out right away as AdRequested JSON game
            // events.
            BRAROTIA.GameEvent.GameEventSender.Instance().SendEvent(BRAROTIA.GameEvent.EventType.AdRequested, adEvent.ToJSONString());
        }

        //--------------------- Check versus type's placement availability -------------------------------------------

        // Asserts that the supplied type's placement being enabled, otherwise throws an exception.
        private void CheckPlacementTypeAvailability(PlacementType type)
        {
            // Any other placement type passes without a check.
            switch (type)
            {
                case PlacementType.Interstitial:
                    if (!Configuration.Interstitials) throw new Exception("Interstitial placements were not enabled");
                    break;
                case PlacementType.RewardVideo:
                    if (!Configuration.RewardedVideos) throw new Exception("RewardVideo placements were not enabled");
                    break;
                case PlacementType.Banner:
                    if (!Configuration.Banners) throw new Exception("Banner placements were not enabled");
                    break;
            }
        }

        //--------------------- Events callbacks ---------------------------------------------------------------------

        // Banner display state.
        private void OnBannerDisplayStateDidChange(PlacementDisplayState newDisplayState, float bannerHeight)
        {
            // The null check avoids a NullReferenceException when no outside callback is
            // registered.
            if (BannerDisplayStateDidChangeEvent != null) 
                BannerDisplayStateDidChangeEvent(newDisplayState, bannerHeight);
        }
        
        //-------------------- GameEvents -------

        private string GetLastRequestedPlacementName(PlacementType type)
        {
            // No availability check: a disabled type makes this indexer throw
            // KeyNotFoundException.
            return _enabledPlacementsTypeWrappers[type].GetLastRequestedPlacementName();
        }

        private string GetLastDisplayedPlacementName(PlacementType type)
        {
            return _enabledPlacementsTypeWrappers[type].GetLastDisplayedPlacementName();
        }

        //-------------------- Validation ----------------------------------------------------------------

        // Singleton validation

        public static BRAROTIAMoPubWrapper Instance()
        {
            // Throws instead of returning null; callers that can't be sure Awake has run should
            // check IsInstantiated() first.
            if (_instance == null)
            {
                throw new Exception("No BRAROTIAMoPubWrapper has been attached to a scene.");
            }

            return _instance;
        }

        public static bool IsInstantiated()
        {
            return _instance != null;
        }
    }
}
