using System;
using System.Collections;
using System.IO;
using ABTest;
using AssetBundles;
using Async;
using Config;
using Devices;
using GuitarApplication;
using GuitarHost;
using LaunchFlow;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class LaunchTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "launch-tests-" + Guid.NewGuid().ToString("N"));
    private WebServicesStandIn _web;

    private sealed class Runner : MonoBehaviour { }

    private sealed class MemoryConfigStorage : ConfigStorageContainer.ConfigStorage
    {
        public ConfigStorageContainer Config = new ConfigStorageContainer(true, false);
        public void SaveConfig(ConfigStorageContainer config) { Config = config; }
        public ConfigStorageContainer GetConfig() { return Config; }
    }

    private MonoBehaviour StartEngine(bool online = true)
    {
        Directory.CreateDirectory(_dir);
        StandIn.Reset(_dir);
        StandIn.Print = _ => { };
        Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        _web = WebServicesStandIn.Start();
        return new GameObject("Runner").AddComponent<Runner>();
    }

    // The data folder is kept: some app classes fix their file paths once per process.
    public void Dispose()
    {
        _web?.Dispose();
    }

    [Fact]
    public void LaunchCounterIsKeptAcrossStarts()
    {
        StartEngine();
        var first = new StatisticsPersistent();
        Assert.Equal(0, first.GetNumberAppLaunches());
        first.IncrementNumAppLaunches();
        first.IncrementNumAppLaunches();
        Assert.Equal(2, new StatisticsPersistent().GetNumberAppLaunches());
    }

    [Theory]
    [InlineData("deployed", true, true)]
    [InlineData("dev", true, true)]
    [InlineData("retired", true, false)]
    [InlineData("deployed", false, false)]
    public void StatusRequestDecidesWhetherTheAppIsDeployed(string status, bool online, bool deployed)
    {
        var runner = StartEngine(online);
        _web.Status = status;
        var holder = new ApplicationStatusHolderBehaviour();
        bool? succeeded = null;
        new AsyncJobExecutor(runner).Execute(new AsyncJob(holder.AppStatusRetrievingRequest("android"), ok => succeeded = ok));

        Assert.True(StandIn.RunUntil(() => succeeded.HasValue, 5f));
        Assert.True(succeeded);
        Assert.Equal(deployed, holder.IsDeployed());
        Assert.Equal(online, holder.DidReceiveStatusFromServer());
    }

    [Fact]
    public void JobThatThrowsReportsFailure()
    {
        var runner = StartEngine();
        bool? succeeded = null;
        new AsyncJobExecutor(runner).Execute(new AsyncJob(Throwing(), ok => succeeded = ok));
        Assert.True(StandIn.RunUntil(() => succeeded.HasValue, 1f));
        Assert.False(succeeded);
    }

    private static IEnumerator Throwing()
    {
        yield return null;
        yield return Nested();
    }

    private static IEnumerator Nested()
    {
        yield return null;
        throw new InvalidOperationException("broken reply");
    }

    [Fact]
    public void FeaturedTrackIsReadIntoTheConstructorlessTypeAndStored()
    {
        var runner = StartEngine();
        _web.WeeklyFeaturedTrack.DisplayName = "Blues in A";
        _web.WeeklyFeaturedTrack.Preview = true;
        var storage = new MemoryConfigStorage();
        WeeklyFeaturedTrack track = null;
        var done = false;
        new WeeklyFeaturedTrackManagerWeb(runner, storage, new DeviceManagerImpl())
            .RequestWeeklyFeaturedTrack(t => { track = t; done = true; });

        Assert.True(StandIn.RunUntil(() => done, 5f));
        Assert.Equal("Blues in A", track.displayName);
        Assert.Equal(180, track.duration);
        Assert.False(storage.Config.HasWonSubscriptionValue);
        Assert.True(storage.Config.FourthSlideDisabledValue);
    }

    [Fact]
    public void FeaturedTrackOfflineGivesNullAndResetsTheStoredFlags()
    {
        var runner = StartEngine(online: false);
        var storage = new MemoryConfigStorage();
        var done = false;
        WeeklyFeaturedTrack track = null;
        new WeeklyFeaturedTrackManagerWeb(runner, storage, new DeviceManagerImpl())
            .RequestWeeklyFeaturedTrack(t => { track = t; done = true; });

        Assert.True(StandIn.RunUntil(() => done, 5f));
        Assert.Null(track);
        Assert.False(storage.Config.HasWonSubscriptionValue);
    }

    [Theory]
    [InlineData("control", true, IntroCarouselRessourceKind.android_control, "control")]
    [InlineData("carousel_image_2", true, IntroCarouselRessourceKind.android_variation1, "carousel_image_2")]
    [InlineData("carousel_image_9", true, IntroCarouselRessourceKind.android_control, "carousel_image_9")]
    [InlineData(null, true, IntroCarouselRessourceKind.android_control, "failed_default_choice")]
    [InlineData("carousel_image_2", false, IntroCarouselRessourceKind.android_control, "failed_default_choice")]
    public void CarouselVariantFollowsTheABTest(string served, bool online, IntroCarouselRessourceKind kind, string key)
    {
        var runner = StartEngine(online);
        if (served == null) _web.Variations.TryRemove(ABTest.Constantes.IntroCarousel.ABTestCarouselKey_Android, out _);
        else _web.Variations[ABTest.Constantes.IntroCarousel.ABTestCarouselKey_Android] = served;
        var devices = new DeviceManagerImpl();
        var configuration = new IntroCarouselRemoteConfiguration(new ABTestProxyWeb(new AsyncJobExecutor(runner), devices), runner,
            new WeeklyFeaturedTrackManagerWeb(runner, new MemoryConfigStorage(), devices));
        IntroCarouselRessourceKind? received = null;
        IVariation variation = null;
        configuration.Fetch((k, v) => { received = k; variation = v; });

        Assert.True(StandIn.RunUntil(() => received.HasValue, 5f));
        Assert.Equal(kind, received);
        Assert.Equal(key, variation.GetKey());
    }

    [Theory]
    [InlineData("deployed", true, true)]
    [InlineData("retired", true, false)]
    [InlineData("deployed", false, false)]
    public void SplashStoreShowsHalfASecondAfterFreeModeOnASecondStart(string status, bool online, bool splash)
    {
        Directory.CreateDirectory(_dir);
        using (var first = HostApp.Start(_dir, online: true, status: status))
        {
            first.Click("Canvas/IntroCarousel/CloseButton");
            first.Run(3f);
            Assert.True(StandIn.Find("Canvas/FreeMode").activeInHierarchy);
            Assert.False(first.Printed("[event] SplashStoreDisplay"));
        }

        using var app = HostApp.Start(_dir, online, status);
        app.Click("Canvas/IntroCarousel/CloseButton");
        Assert.True(StandIn.RunUntil(() => StandIn.Find("Canvas/FreeMode").activeInHierarchy, 5f));
        var shownAt = Time.time;
        var shown = StandIn.RunUntil(() => app.Printed("[event] SplashStoreDisplay"), 3f);
        Assert.Equal(splash, shown);
        if (splash) Assert.InRange(Time.time - shownAt, 0.45f, 0.6f);
    }
}
