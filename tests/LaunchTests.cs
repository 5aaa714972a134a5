/*
 * Start-up is checked end to end and piece by piece. Full starts through HostApp, online and
 * offline, must print the launch steps in a fixed order and reach free mode, and a second start
 * from the same folder may show the splash store. The other tests call StartEngine to reset
 * StandIn, set the network state and start WebServicesStandIn. They then drive AsyncJobExecutor,
 * WeeklyFeaturedTrackManagerWeb or IntroCarouselRemoteConfiguration directly on a bare Runner,
 * with MemoryConfigStorage keeping the saved config readable.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using ABTest;
using AssetBundles;
using Async;
using Config;
using Devices;
using GuitarHost;
using LaunchFlow;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class LaunchTests : IDisposable
{
    private readonly string _dir = DataFolder.Fresh();
    private WebServicesStandIn _web;

    /// <summary>
    /// Runner is an empty component whose only use is to give the jobs and managers a MonoBehaviour
    /// to run on.
    /// </summary>
    private sealed class Runner : MonoBehaviour { }

    /// <summary>
    /// The config is kept in a public field, so a test can read back what a manager saved without
    /// touching the data folder.
    /// </summary>
    private sealed class MemoryConfigStorage : ConfigStorageContainer.ConfigStorage
    {
        public ConfigStorageContainer Config = new ConfigStorageContainer(true, false);
        public void SaveConfig(ConfigStorageContainer config) { Config = config; }
        public ConfigStorageContainer GetConfig() { return Config; }
    }

    /// <summary>
    /// Each call resets StandIn, throws away printed lines, sets the reachability the code under
    /// test will see, and starts fresh web services.
    /// </summary>
    private MonoBehaviour StartEngine(bool online = true)
    {
        StandIn.Reset(_dir);
        StandIn.Print = _ => { };
        Application.internetReachability = online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
        _web = WebServicesStandIn.Start();
        return new GameObject("Runner").AddComponent<Runner>();
    }

    /// <summary>
    /// Only _web is disposed here; the HostApp instances are disposed by their using statements.
    /// </summary>
    public void Dispose()
    {
        _web?.Dispose();
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void A_first_start_runs_its_steps_in_order_and_free_mode_plays(bool online)
    {
        using var app = HostApp.Start(_dir, online);
        app.Click("Canvas/IntroCarousel/CloseButton");
        app.Run(3f);
        // Offline, the remote-config, featured-tracks and resolve-variation steps are not expected
        // at all.
        var steps = online
            ? new[] { "[event] ApplicationStart", "Loader shown", "loaded MainScene", "engine created", "remote-config", "featured-tracks", "resolve-variation", "Intro carousel" }
            : new[] { "[event] ApplicationStart", "Loader shown", "loaded MainScene", "engine created", "Intro carousel" };
        // at holds, for each step, the index of the first output line that contains it. A -1 means
        // the step never printed, and at must already be sorted, so the steps came in this order.
        var at = Array.ConvertAll(steps, step => app.Output.FindIndex(line => line.Contains(step)));
        Assert.DoesNotContain(-1, at);
        Assert.Equal(at, at.OrderBy(i => i));
        Assert.False(StandIn.Find("Canvas/LoaderOverlay").activeSelf);
        Assert.False(StandIn.Find("Canvas/LaunchScreen").activeSelf);
        Assert.True(StandIn.Find("Canvas/FreeMode").activeInHierarchy);
        HostApp.Strum(960, 800, 280);
        Assert.True(app.Printed("[audio] note on track 0"));
        if (online) return;

        // Offline, the store stays uninitialised; once online, it initialises and a Buy reaches it.
        Assert.False(app.Printed("[store] init 11 products"));
        app.Execute("online");
        app.Click("Canvas/FreeMode/GuitarButton");
        app.Click("Canvas/GuitarConfiguration/Guitars/Electric");
        app.Click("Canvas/Store/Buy");
        Assert.True(app.Printed(": unpaid (PaymentDeclined)"));
    }

    [Fact]
    public void Job_that_throws_reports_failure()
    {
        var runner = StartEngine();
        bool? succeeded = null;
        new AsyncJobExecutor(runner).Execute(new AsyncJob(Throwing(), ok => succeeded = ok));
        Assert.True(StandIn.RunUntil(() => succeeded.HasValue, 1f));
        Assert.False(succeeded);
    }

    private static IEnumerator Throwing()
    {
        // Yielding once first makes the exception come from a later step of the enumerator, inside
        // the executor, rather than at the Execute call.
        yield return null;
        throw new InvalidOperationException("broken reply");
    }

    [Fact]
    public void Featured_track_is_read_into_the_constructorless_type_and_stored()
    {
        var runner = StartEngine();
        _web.WeeklyFeaturedTrack.DisplayName = "Blues in A";
        _web.WeeklyFeaturedTrack.Preview = true;
        var storage = new MemoryConfigStorage();
        WeeklyFeaturedTrack track = null;
        var done = false;
        new WeeklyFeaturedTrackManagerWeb(runner, storage, Utils.Device.Default())
            .RequestWeeklyFeaturedTrack(t => { track = t; done = true; });

        Assert.True(StandIn.RunUntil(() => done, 5f));
        Assert.Equal("Blues in A", track.displayName);
        Assert.Equal(180, track.duration);
        // After a successful fetch, the stored flags read no won subscription and the fourth slide
        // disabled.
        Assert.False(storage.Config.HasWonSubscriptionValue);
        Assert.True(storage.Config.FourthSlideDisabledValue);
    }

    [Fact]
    public void Featured_track_offline_gives_null_and_resets_the_stored_flags()
    {
        var runner = StartEngine(online: false);
        var storage = new MemoryConfigStorage();
        var done = false;
        WeeklyFeaturedTrack track = null;
        new WeeklyFeaturedTrackManagerWeb(runner, storage, Utils.Device.Default())
            .RequestWeeklyFeaturedTrack(t => { track = t; done = true; });

        Assert.True(StandIn.RunUntil(() => done, 5f));
        // With no network the callback still arrives, with null, and the won-subscription flag is
        // stored as false.
        Assert.Null(track);
        Assert.False(storage.Config.HasWonSubscriptionValue);
    }

    [Theory]
    [InlineData("control", IntroCarouselRessourceKind.android_control, "control")]
    [InlineData("carousel_image_2", IntroCarouselRessourceKind.android_variation1, "carousel_image_2")]
    [InlineData(null, IntroCarouselRessourceKind.android_control, "failed_default_choice")]
    [InlineData("carousel_image_3", IntroCarouselRessourceKind.android_control, "carousel_image_3")]
    public void Carousel_variant_follows_the_a_b_test(string served, IntroCarouselRessourceKind kind, string key)
    {
        var runner = StartEngine();
        // A null row removes the A/B key, so no variation is served and the result falls back to
        // android_control with key "failed_default_choice". An unknown served key such as
        // carousel_image_3 keeps its name but also maps to android_control.
        if (served == null) _web.Variations.TryRemove(ABTest.Constantes.IntroCarousel.ABTestCarouselKey_Android, out _);
        else _web.Variations[ABTest.Constantes.IntroCarousel.ABTestCarouselKey_Android] = served;
        var configuration = new IntroCarouselRemoteConfiguration(new ABTestProxyWeb(new AsyncJobExecutor(runner), new DeviceManagerImpl()), runner,
            new WeeklyFeaturedTrackManagerWeb(runner, new MemoryConfigStorage(), Utils.Device.Default()));
        IntroCarouselRessourceKind? received = null;
        IVariation variation = null;
        configuration.Fetch((k, v) => { received = k; variation = v; });

        Assert.True(StandIn.RunUntil(() => received.HasValue, 5f));
        Assert.Equal(kind, received);
        Assert.Equal(key, variation.GetKey());
    }

    [Theory]
    [InlineData("deployed", true, true)]
    [InlineData("dev", true, true)]
    [InlineData("retired", true, false)]
    [InlineData("deployed", false, false)]
    public void Splash_store_shows_half_a_second_after_free_mode_on_a_second_start(string status, bool online, bool splash)
    {
        // The first start shows the intro carousel and no splash store, so only the second start
        // from the same folder can show it.
        using (var first = HostApp.Start(_dir, online: true, status: status))
        {
            first.Click("Canvas/IntroCarousel/CloseButton");
            first.Run(3f);
            Assert.True(StandIn.Find("Canvas/FreeMode").activeInHierarchy);
            Assert.False(first.Printed("[event] SplashStoreDisplay"));
        }

        using var app = HostApp.Start(_dir, online, status);
        Assert.True(app.ReachFreeMode(5f));
        var shownAt = Time.time;
        var shown = StandIn.RunUntil(() => app.Printed("[event] SplashStoreDisplay"), 3f);
        Assert.Equal(splash, shown);
        // For deployed or dev status online, the splash must appear 0.45 to 0.6 seconds after free
        // mode is reached; retired status or offline shows none.
        if (splash) Assert.InRange(Time.time - shownAt, 0.45f, 0.6f);
    }
}
