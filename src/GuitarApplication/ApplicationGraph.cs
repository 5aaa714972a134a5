/*
 * Every static accessor reads its service through _instance, so all of them except Get and
 * GetGameEventSender throw a NullReferenceException if called before this Awake. Awake builds the
 * services in dependency order and passes earlier ones into later constructors. It also wires the
 * store presenter to its view and the store router to the application router. Start hands the
 * launch flow a callback that stores the audio engine, so GetMusicGamingAudioEngine returns null
 * until the flow delivers it.
 */
using System.Collections.Generic;
using AdditionalContent;
using Ads;
using Async;
using BRAROTIA.Audio;
using BRAROTIA.GameEvent;
using BRAROTIA.Guitar.Quality;
using Config;
using Devices;
using i18n;
using InAppOptimization;
using InHouseAds;
using LaunchFlow;
using Notification;
using Store;
using Subscription;
using UnityEngine;

namespace GuitarApplication
{
    /// <summary>
    /// Composition root of MainScene. Its Awake runs before any other MainScene Awake, builds the
    /// app's services and starts the launch flow, which hands back the audio engine.
    /// </summary>
    public class ApplicationGraph : MonoBehaviour
    {
        [SerializeField] private GuitarHolder _guitarHolder = null;
        [SerializeField] private ApplicationRouter _applicationRouter = null;
        [SerializeField] private StoreScreen _storeView = null;
        [SerializeField] private IntroCarouselScreen _introCarouselScreen = null;

        /// <summary>
        /// The single object that every static accessor reads; Awake assigns it before building
        /// anything.
        /// </summary>
        private static ApplicationGraph _instance;

        /// <summary>
        /// Written by the launch flow callback passed in Start.
        /// </summary>
        public MusicGamingAudioEngine musicGamingAudioEngine;

        private ConfigStoragePersistent _configStorage;
        private DeviceManager _deviceManager;
        private AsyncJobExecutor _asyncJobExecutor;
        private InAppManagerImpl _inAppManagerImpl;
        private InAppManager _inAppManager;
        private SubscriptionManager _subscriptionManager;
        private InAppOptimizationManager _inAppOptimizationManager;
        private WeeklyFeaturedTrackManagerWeb _weeklyFeaturedTrackManager;
        private LocalizationManager _localizationManager;
        private StorePresenterImpl _storePresenter;
        private StoreRouterImpl _storeRouter;
        private InHouseAdsManagerPersistent _inHouseAdsManager;
        private InHouseAdsDisplayHandler _inHouseAdsDisplayHandler;
        private LocalNotificationManagerAndroid _localNotificationManager;
        private ExternalAdsWrapper _externalAdsWrapper;
        private UserSettings _userSettings;
        private QualityManager _qualityManager;
        private Dictionary<char, Sprite> _charSprites;
        private AdditionalContentManager _additionalContent;
        private LaunchFlowController _launchFlowController;

        public static ApplicationGraph Get() { return _instance; }
        public static ApplicationRouter GetApplicationRouter() { return _instance._applicationRouter; }
        public static InAppManager GetInappManager() { return _instance._inAppManager; }
        public static QualityManager GetQualityManager() { return _instance._qualityManager; }
        public static UserSettings GetUserSettings() { return _instance._userSettings; }
        public static MusicGamingAudioEngine GetMusicGamingAudioEngine() { return _instance.musicGamingAudioEngine; }
        public static Dictionary<char, Sprite> GetCharSprites() { return _instance._charSprites; }
        /// <summary>
        /// The additional content manager is both the accompaniment downloader and the content
        /// provider, so this accessor and GetAdditionalContentProvider return the same object.
        /// </summary>
        public static ExternalAccompanimentDownloader GetExternalAccompanimentDownloader() { return _instance._additionalContent; }
        /// <summary>
        /// Reads GameEventSender's own instance rather than _instance, so it does not go through
        /// this object at all.
        /// </summary>
        public static IGameEventSender GetGameEventSender() { return GameEventSender.Instance(); }
        public static DeviceManager GetDeviceManager() { return _instance._deviceManager; }
        public static LocalizationManager GetLocalizationManager() { return _instance._localizationManager; }
        public static SubscriptionManager GetSubscriptionManager() { return _instance._subscriptionManager; }
        public static AsyncJobExecutor GetAsyncJobExecutor() { return _instance._asyncJobExecutor; }
        public static AdditionalContentProvider GetAdditionalContentProvider() { return _instance._additionalContent; }

        private void Awake()
        {
            // Assigned first so the static accessors already point at this object while the
            // services below are constructed.
            _instance = this;
            // The same sender goes to the store presenter, the store router, the in-house ads
            // display handler and the notification manager.
            var gameEventSender = GameEventSender.Instance();

            _configStorage = new ConfigStoragePersistent();
            _deviceManager = new DeviceModule().CreateDeviceManager();
            _asyncJobExecutor = new AsyncJobExecutor(this);
            _userSettings = new UserSettings();
            _qualityManager = new QualityManager();
            _charSprites = CharSprites.Load();

            // Built before the subscription manager, whose SKU is extracted from this manager's
            // current variation for the device's target platform.
            _inAppOptimizationManager = new InAppOptimizationModule().CreateInAppOptimizationManager();
            // The subscription manager listens to the inner manager before the wrapper attaches its
            // forwarder, so the presenters below see the subscription details on initialization.
            _inAppManagerImpl = new InAppManagerImpl(this, _configStorage, _deviceManager);
            _subscriptionManager = new SubscriptionManagerImpl(_inAppManagerImpl, _deviceManager,
                InAppOptimizationVariationConverter.ExtractSku(_inAppOptimizationManager.GetVariation(), _deviceManager.GetDeviceTarget()));
            // The callback shows the router's loader on true and hides it on false. Every in-app
            // manager consumer built after this line receives this wrapper, not the inner manager.
            _inAppManager = new InAppManagerWrapperWithLoader(_inAppManagerImpl, visible =>
            {
                if (visible) _applicationRouter.ShowLoader();
                else _applicationRouter.HideLoader();
            });
            // Shares the config storage with the in-app manager and the launch flow, and gets a
            // default device helper.
            _weeklyFeaturedTrackManager = new WeeklyFeaturedTrackManagerWeb(this, _configStorage, Utils.Device.Default());
            _localizationManager = new LocalizationManager();

            // The presenter and the view point at each other: the presenter receives the view
            // here, and the view receives the presenter on the next line.
            _storePresenter = new StorePresenterImpl(_storeView, _inAppManager, gameEventSender,
                _subscriptionManager, _localizationManager);
            _storeView.SetPresenter(_storePresenter);
            // The router wraps the presenter and is handed to the application router here and
            // later to the in-house ads display handler.
            _storeRouter = new StoreRouterImpl(_storePresenter, gameEventSender);
            _applicationRouter.SetupStoreRouter(_storeRouter);

            // One status holder instance is shared by the in-house ads manager and the launch
            // flow.
            var applicationStatusHolder = ApplicationStatusHolderBehaviour.Instance;
            _externalAdsWrapper = new ExternalAdsWrapperMoPub(this);
            // The clock is passed as a delegate returning Time.time, the seconds since the game
            // started, so the manager reads the current value each time it calls it.
            _inHouseAdsManager = new InHouseAdsManagerPersistent(new InHouseAdsStoragePersistent(), () => Time.time,
                _inAppManager, applicationStatusHolder);
            _inHouseAdsDisplayHandler = new InHouseAdsDisplayHandler(_storeRouter, _externalAdsWrapper, gameEventSender,
                _inAppManager, _applicationRouter, "InterstitialPlacement");
            _localNotificationManager = new LocalNotificationManagerAndroid(gameEventSender);
            _additionalContent = new AdditionalContentManager();

            // The three step objects are built here; the sound step gets an AudioEngineFactory
            // component that is added to this GameObject at this moment.
            _launchFlowController = new LaunchFlowController(
                this,
                new LoadSoundSystemStep(this, gameObject.AddComponent<AudioEngineFactory>(), _guitarHolder),
                _additionalContent,
                new DisplayCarouselStep(_introCarouselScreen, _applicationRouter, _weeklyFeaturedTrackManager, this),
                _applicationRouter,
                new LoadGuitarSkinStep(_guitarHolder, this),
                new StatisticsPersistent(),
                _inAppManager,
                applicationStatusHolder,
                _localNotificationManager,
                _externalAdsWrapper,
                _inAppOptimizationManager,
                _subscriptionManager,
                _deviceManager,
                _weeklyFeaturedTrackManager,
                _configStorage);
        }

        private void Start()
        {
            // Started from Start, after the scene's Awake calls have run, so the launch steps find
            // the services above already built.
            _launchFlowController.Run(engine => musicGamingAudioEngine = engine);
        }
    }
}
