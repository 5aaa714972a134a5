using System;
using ABTest;
using Config;
using GuitarApplication;
using Store;
using UnityEngine;
using Utils;

namespace LaunchFlow
{
    /// <summary>
    /// Shows the intro carousel to a non-subscriber, in the variant that the remote configuration
    /// picks, and hides the launch screen when the carousel closes.
    /// </summary>
    public class DisplayCarouselStep
    {
        private readonly IntroCarouselScreen _screen;
        private readonly InAppManager _inAppManager;
        private readonly ApplicationRouter _applicationRouter;
        private readonly WeeklyFeaturedTrackManager _weeklyFeaturedTrackManager;
        private readonly MonoBehaviour _coroutineLauncher;

        public DisplayCarouselStep(IntroCarouselScreen screen, InAppManager inAppManager, ApplicationRouter applicationRouter,
            WeeklyFeaturedTrackManager weeklyFeaturedTrackManager, MonoBehaviour coroutineLauncher)
        {
            Precondition.CheckNotNull(screen);
            Precondition.CheckNotNull(inAppManager);
            Precondition.CheckNotNull(applicationRouter);
            Precondition.CheckNotNull(weeklyFeaturedTrackManager);
            Precondition.CheckNotNull(coroutineLauncher);

            _screen = screen;
            _inAppManager = inAppManager;
            _applicationRouter = applicationRouter;
            _weeklyFeaturedTrackManager = weeklyFeaturedTrackManager;
            _coroutineLauncher = coroutineLauncher;
        }

        public void RunStep(Action onDone)
        {
            if (_inAppManager.IsSubscribe())
            {
                _applicationRouter.HideLaunchScreen();
                onDone();
                return;
            }

            var abTestProxy = new ABTestProxyWeb(ApplicationGraph.GetAsyncJobExecutor(), ApplicationGraph.GetDeviceManager());
            var remoteConfiguration = new IntroCarouselRemoteConfiguration(abTestProxy, _coroutineLauncher, _weeklyFeaturedTrackManager);
            remoteConfiguration.Fetch((kind, variation) => _screen.Show(kind, () =>
            {
                _applicationRouter.HideLaunchScreen();
                onDone();
            }));
        }
    }
}
