/*
 * The constructor checks and keeps the screen, router, featured-track manager and coroutine host.
 * RunStep builds an A/B test proxy from the app's static services, fetches the carousel
 * configuration and shows the chosen kind. Only when the screen closes does it hide the launch
 * screen and call onDone.
 */
using System;
using ABTest;
using Config;
using GuitarApplication;
using UnityEngine;
using Utils;

namespace LaunchFlow
{
    /// <summary>
    /// Shows the intro carousel, in the variant that the remote configuration picks, and hides the
    /// launch screen when the carousel closes. The launch runs it for non-subscribers only.
    /// </summary>
    public class DisplayCarouselStep
    {
        private readonly IntroCarouselScreen _screen;
        private readonly ApplicationRouter _applicationRouter;
        private readonly WeeklyFeaturedTrackManager _weeklyFeaturedTrackManager;
        private readonly MonoBehaviour _coroutineLauncher;

        public DisplayCarouselStep(IntroCarouselScreen screen, ApplicationRouter applicationRouter,
            WeeklyFeaturedTrackManager weeklyFeaturedTrackManager, MonoBehaviour coroutineLauncher)
        {
            Precondition.CheckNotNull(screen);
            Precondition.CheckNotNull(applicationRouter);
            Precondition.CheckNotNull(weeklyFeaturedTrackManager);
            Precondition.CheckNotNull(coroutineLauncher);

            _screen = screen;
            _applicationRouter = applicationRouter;
            _weeklyFeaturedTrackManager = weeklyFeaturedTrackManager;
            _coroutineLauncher = coroutineLauncher;
        }

        public void RunStep(Action onDone)
        {
            // Built on each run from ApplicationGraph's static accessors, so the graph's Awake
            // must have run before RunStep is called.
            var abTestProxy = new ABTestProxyWeb(ApplicationGraph.GetAsyncJobExecutor(), ApplicationGraph.GetDeviceManager());
            var remoteConfiguration = new IntroCarouselRemoteConfiguration(abTestProxy, _coroutineLauncher, _weeklyFeaturedTrackManager);
            // onDone is deferred into the carousel's close callback, so the launch flow waits
            // until the user closes the carousel.
            remoteConfiguration.Fetch((kind, variation) => _screen.Show(kind, () =>
            {
                _applicationRouter.HideLaunchScreen();
                onDone();
            }));
        }
    }
}
