/*
 * Runs the app's launch sequence as one coroutine hosted on a given MonoBehaviour. Sound loading,
 * guitar skin loading and content synchronization start together, and each reports through a local
 * flag that the routine waits on later. Non-subscribers then go through the app status request, a
 * first-launch featured-track request, an optional subscription SKU choice and the carousel;
 * subscribers only hide the launch screen. After the background steps finish, the routine preloads
 * ads for non-subscribers, turns on audio, hands the engine to the caller, routes to free mode,
 * counts the launch and registers notifications.
 */
using System;
using System.Collections;
using Ads;
using AdditionalContent;
using Config;
using static Config.ConfigStorageContainer;
using Devices;
using GuitarApplication;
using InAppOptimization;
using BRAROTIA.Audio;
using Notification;
using Store;
using Subscription;
using UnityEngine;
using Utils;

namespace LaunchFlow
{
    public class LaunchFlowController
    {
        /// <summary>
        /// This is the longest wait for the in-app manager to leave Initializing. After it, the
        /// launch goes on with whatever subscription state is known by then.
        /// </summary>
        private const int InAppManagerInitializationTimeoutSeconds = 5;
        /// <summary>
        /// Hosts the launch coroutine; if its GameObject is destroyed or deactivated, Unity stops
        /// the routine partway.
        /// </summary>
        private readonly MonoBehaviour _monoBehaviour;
        private readonly LoadSoundSystemStep _soundSystemLoader;
        private readonly DisplayCarouselStep _displayCarouselStep;
        private readonly ApplicationRouter _applicationRouter;
        private readonly LoadGuitarSkinStep _loadGuitarSkinStep;
        private readonly IStatistics _statistics;
        private readonly InAppManager _inAppManager;
        private readonly ApplicationStatusHolder _applicationStatusHolder;
        private readonly AdditionalContentSynchronizer _additionalContentSynchronizer;
        private readonly LocalNotificationManager _localNotificationManager;
        private readonly ExternalAdsWrapper _externalAdsWrapper;
        private readonly InAppOptimizationManager _inAppOptimizationManager;
        private readonly SubscriptionManager _subscriptionManager;
        private readonly DeviceManager _deviceManager;
        private readonly WeeklyFeaturedTrackManager _weeklyFeaturedTrackManager;
        private readonly ConfigStorage _configStorage;

        /// <summary>
        /// Each dependency goes through Precondition.CheckNotNull before any field is assigned.
        /// </summary>
        public LaunchFlowController(
            MonoBehaviour monoBehaviour,
            LoadSoundSystemStep soundSystemLoader,
            AdditionalContentSynchronizer additionalContentSynchronizer,
            DisplayCarouselStep displayCarouselStep,
            ApplicationRouter applicationRouter,
            LoadGuitarSkinStep loadGuitarSkinStep,
            IStatistics statistics,
            InAppManager inAppManager,
            ApplicationStatusHolder applicationStatusHolder,
            LocalNotificationManager localNotificationManager,
            ExternalAdsWrapper externalAdsWrapper,
            InAppOptimizationManager inAppOptimizationManager,
            SubscriptionManager subscriptionManager,
            DeviceManager deviceManager,
            WeeklyFeaturedTrackManager weeklyFeaturedTrackManager,
            ConfigStorage configStorage)
        {
            Precondition.CheckNotNull(monoBehaviour);
            Precondition.CheckNotNull(soundSystemLoader);
            Precondition.CheckNotNull(additionalContentSynchronizer);
            Precondition.CheckNotNull(displayCarouselStep);
            Precondition.CheckNotNull(applicationRouter);
            Precondition.CheckNotNull(loadGuitarSkinStep);
            Precondition.CheckNotNull(statistics);
            Precondition.CheckNotNull(inAppManager);
            Precondition.CheckNotNull(applicationStatusHolder);
            Precondition.CheckNotNull(localNotificationManager);
            Precondition.CheckNotNull(externalAdsWrapper);
            Precondition.CheckNotNull(inAppOptimizationManager);
            Precondition.CheckNotNull(subscriptionManager);
            Precondition.CheckNotNull(deviceManager);
            Precondition.CheckNotNull(weeklyFeaturedTrackManager);
            Precondition.CheckNotNull(configStorage);

            _monoBehaviour = monoBehaviour;
            _soundSystemLoader = soundSystemLoader;
            _additionalContentSynchronizer = additionalContentSynchronizer;
            _displayCarouselStep = displayCarouselStep;
            _applicationRouter = applicationRouter;
            _loadGuitarSkinStep = loadGuitarSkinStep;
            _statistics = statistics;
            _inAppManager = inAppManager;
            _applicationStatusHolder = applicationStatusHolder;
            _localNotificationManager = localNotificationManager;
            _externalAdsWrapper = externalAdsWrapper;
            _inAppOptimizationManager = inAppOptimizationManager;
            _subscriptionManager = subscriptionManager;
            _deviceManager = deviceManager;
            _weeklyFeaturedTrackManager = weeklyFeaturedTrackManager;
            _configStorage = configStorage;
        }

        /// <summary>
        /// Returns at once; completion runs later from the coroutine, after the audio engine is
        /// ready and before the loader is hidden.
        /// </summary>
        public void Run(Action<MusicGamingAudioEngine> completion)
        {
            _monoBehaviour.StartCoroutine(RunRoutine(completion));
        }

        private IEnumerator RunRoutine(Action<MusicGamingAudioEngine> completion)
        {
            MusicGamingAudioEngine audioEngine = null;
            // The three steps started here run concurrently; their callbacks only set locals that
            // the routine polls with WaitUntil further down.
            _soundSystemLoader.RunStep(engine => { audioEngine = engine; });

            bool isLoadGuitarSkinFinish = false;
            _loadGuitarSkinStep.RunStep(() => { isLoadGuitarSkinFinish = true; });

            bool isAdditionalContentDownloaded = false;
            _additionalContentSynchronizer.Synchronize(() => { isAdditionalContentDownloaded = true; });

            // Offline, the routine skips waiting for the in-app manager and reads whatever
            // subscription state it already has.
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                float start = Time.realtimeSinceStartup;

                // realtimeSinceStartup ignores Time.timeScale. The wait ends when the status
                // leaves Initializing or after 5 seconds; for example, a wait started at 1.2 s
                // ends by about 6.2 s.
                yield return new WaitUntil(() =>
                    _inAppManager.GetStatus() != Status.Initializing ||
                    Time.realtimeSinceStartup - start > InAppManagerInitializationTimeoutSeconds);
            }

            if (!_inAppManager.IsSubscribe())
            {
                bool isAppStatusRequestFinish = false;
                // The status request keeps running during the next two waits and is awaited only
                // before the carousel.
                _applicationStatusHolder.RunStep(() => { isAppStatusRequestFinish = true; });

                // The launch count is incremented only at the end of this routine, so 0 here means
                // the first launch.
                if (_statistics.GetNumberAppLaunches() < 1)
                {
                    bool isWeeklyFeatureTrackFinish = false;
                    _weeklyFeaturedTrackManager.RequestWeeklyFeaturedTrack(
                        _ => { isWeeklyFeatureTrackFinish = true; });
                    yield return new WaitUntil(() => isWeeklyFeatureTrackFinish);
                }

                // When no subscription value has been won yet, a variation is fetched and the SKU
                // is set before the carousel shows.
                if (!_configStorage.GetConfig().HasWonSubscriptionValue)
                {
                    bool requestInAppOptimizationCompleted = false;
                    RequestInAppOptimization(() => { requestInAppOptimizationCompleted = true; });
                    yield return new WaitUntil(() => requestInAppOptimizationCompleted);
                }

                yield return new WaitUntil(() => isAppStatusRequestFinish);

                bool isShowCarouselFinish = false;
                _displayCarouselStep.RunStep(() => { isShowCarouselFinish = true; });
                yield return new WaitUntil(() => isShowCarouselFinish);
            }
            else
            {
                // Subscribers skip the status request, the featured track and the carousel
                // entirely.
                _applicationRouter.HideLaunchScreen();
            }

            // The loader stays visible while the three background steps started at the top are
            // awaited.
            _applicationRouter.ShowLoader();

            // audioEngine is checked as well, since isFinish and the engine callback are separate
            // signals.
            yield return new WaitUntil(() => _soundSystemLoader.isFinish && audioEngine != null);
            yield return new WaitUntil(() => isLoadGuitarSkinFinish);
            yield return new WaitUntil(() => isAdditionalContentDownloaded);

            // Subscription is read again here. Ads load now if the ads wrapper is ready, and
            // otherwise once it reports initialization.
            if (!_inAppManager.IsSubscribe())
            {
                if (_externalAdsWrapper.IsInitialized())
                {
                    PreloadAds();
                }
                else
                {
                    _externalAdsWrapper.RegisterToInitialization(OnAdsInit);
                }
            }

            _soundSystemLoader.ActivateAudioRendering();

            // The caller gets the engine before routing, so it is available when free mode
            // appears.
            completion(audioEngine);

            _applicationRouter.HideLoader();
            _applicationRouter.RouteToFreeModeFromStartApplication();

            // The count is read before the increment below, so the store splash never opens on the
            // first launch. It also needs a non-subscriber and a deployed application status.
            if (_statistics.GetNumberAppLaunches() > 0 && !_inAppManager.IsSubscribe() &&
                _applicationStatusHolder.IsDeployed())
            {
                _applicationRouter.RouteToSplashStoreFromStartAppWithDelay(0.5f);
            }

            _statistics.IncrementNumAppLaunches();

            // Notification registration waits a quarter second after routing.
            yield return new WaitForSeconds(0.25f);

            _localNotificationManager.RegisterForNotifications();
        }

        private void OnAdsInit()
        {
            // Unregisters first so a later initialization notice does not preload a second time.
            _externalAdsWrapper.UnregisterToInitialization(OnAdsInit);
            PreloadAds();
        }

        private void PreloadAds()
        {
            // Load state changes are ignored; the placements are only requested.
            void VoidAdLoadStateChanged(BRAROTIA.Ads.PlacementLoadingState _)
            {
            }

            _externalAdsWrapper.LoadContent(BRAROTIA.Ads.PlacementType.RewardVideo, "RewardedVideoPlacement", VoidAdLoadStateChanged, false);
            _externalAdsWrapper.LoadContent(BRAROTIA.Ads.PlacementType.Interstitial, "InterstitialPlacement", VoidAdLoadStateChanged, false);
        }

        private void RequestInAppOptimization(Action callback)
        {
            // callback runs only inside the variation response, after SetSku, so the wait on it in
            // RunRoutine holds until a variation arrives.
            _inAppOptimizationManager.RequestVariation(inAppOptimizationVariation =>
            {
                var sku = InAppOptimizationVariationConverter.ExtractSku(inAppOptimizationVariation, _deviceManager.GetDeviceTarget());
                _subscriptionManager.SetSku(sku);

                callback();
            });
        }
    }
}
