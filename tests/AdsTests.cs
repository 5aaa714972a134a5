// Ads: the MoPub wrapper's single SDK start and its events, the launch preload, in-house ads, rewarded videos, the banner.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ads;
using BRAROTIA.Ads;
using BRAROTIA.GameEvent;
using GuitarApplication;
using GuitarHost;
using InHouseAds;
using Store;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The class shares the "engine" collection with the other test classes, so xUnit runs them one at
/// a time; they all change static state such as StandIn and Application.internetReachability.
/// </summary>
[Collection("engine")]
public class AdsTests : IDisposable
{
    /// <summary>
    /// This and the next constant are log prefixes for one ad unit. Count matches with Contains, so
    /// appending "loaded" or "shown" selects a single kind of line.
    /// </summary>
    const string Interstitial = "[ads] interstitial interstitial-ad-unit ";
    const string Rewarded = "[ads] rewarded video rewarded-video-ad-unit ";
    /// <summary>
    /// Each test gets its own folder, and every Launch in one test reuses it. A relaunch therefore
    /// sees what the previous run saved, such as the subscription or the number of ads shown.
    /// </summary>
    readonly string _dir = DataFolder.Fresh();
    HostApp _app;

    public void Dispose()
    {
        // The app is disposed before StandIn.Reset clears the folder, so the reset does not run
        // under a live app.
        _app?.Dispose();
        StandIn.Reset(_dir);
    }

    void Launch()
    {
        // The previous app is disposed first so that only one app runs at a time. Count and
        // Printed then read only the new app's output, which is why "sdk initialized" counts 1
        // again after a relaunch.
        _app?.Dispose();
        _app = HostApp.Start(_dir);
        Assert.True(_app.ReachFreeMode());
    }

    /// <summary>
    /// This counts matching output lines where Printed only tells whether any line matched; tests
    /// use it to prove that something happened exactly once.
    /// </summary>
    int Count(string text) => _app.Output.Count(l => l.Contains(text));
    /// <summary>
    /// Each call builds a new MoPub wrapper around the shared BRAROTIAMoPubWrapper instance, so
    /// state kept between calls lives in that instance.
    /// </summary>
    static ExternalAdsWrapper Ads() => new ExternalAdsWrapperMoPub(BRAROTIAMoPubWrapper.Instance());
    bool StoreShown => _app.Find("Canvas/Store").activeInHierarchy;

    /// <summary>
    /// The handler is built from the application graph's own store router, taken through
    /// StandIn.Get, so showing InternalStoreAd opens the app's real Canvas/Store.
    /// </summary>
    InHouseAdsDisplayHandler Handler() =>
        new InHouseAdsDisplayHandler((StoreRouterImpl)StandIn.Get(ApplicationGraph.Get(), "_storeRouter"), Ads(),
            GameEventSender.Instance(), ApplicationGraph.GetInappManager(), ApplicationGraph.GetApplicationRouter(), "InterstitialPlacement");

    /// <summary>
    /// The clock is a delegate over a test local, so a test moves time by assigning that local
    /// after building the manager.
    /// </summary>
    static InHouseAdsManagerPersistent Manager(Func<float> clock) =>
        new InHouseAdsManagerPersistent(new InHouseAdsStoragePersistent(), clock, ApplicationGraph.GetInappManager(),
            ApplicationStatusHolderBehaviour.Instance);

    [Fact]
    public void Sdk_starts_once_stays_across_scenes_and_ad_events_are_sent()
    {
        Launch();
        Assert.Equal(1, Count("[ads] sdk initialized with ad unit interstitial-ad-unit"));
        // Launch requests two ads: one interstitial and one rewarded video, as the next two
        // asserts show.
        Assert.Equal(2, Count("[event] AdRequested"));
        Assert.True(_app.Printed("[event] AdRequested {\"advertiser\":\"mopub\",\"placementName\":\"InterstitialPlacement\",\"placementId\":\"interstitial-ad-unit\",\"type\":\"INTERSTITIAL\"}"));
        Assert.True(_app.Printed("\"placementName\":\"RewardedVideoPlacement\",\"placementId\":\"rewarded-video-ad-unit\",\"type\":\"REWARD\"}"));

        var wrapper = BRAROTIAMoPubWrapper.Instance();
        // The "Other" scene builds its own ad objects. The asserts after the load prove the
        // wrapper singleton survives the scene change and the SDK is not started a second time.
        StandIn.RegisterScene("Other", () => AdsObjects.Build());
        SceneManager.LoadScene("Other");
        _app.Run(0.5f);
        Assert.Same(wrapper, BRAROTIAMoPubWrapper.Instance());
        Assert.True(wrapper != null);
        Assert.Equal(1, Count("[ads] sdk initialized"));

        var shown = new List<PlacementShowHideResult>();
        // The show result arrives synchronously, but the AdDisplayed event is only printed after
        // time passes, here within 2.5 s of run time.
        Ads().DisplayContent(PlacementType.Interstitial, "InterstitialPlacement", shown.Add, _ => { });
        Assert.Equal(new[] { PlacementShowHideResult.ShowHideSucceeded }, shown);
        Assert.False(_app.Printed("[event] AdDisplayed"));
        _app.Run(2.5f);
        Assert.Equal(1, Count("[event] AdDisplayed {\"advertiser\":\"mopub\",\"placementName\":\"InterstitialPlacement\",\"placementId\":\"interstitial-ad-unit\",\"type\":\"INTERSTITIAL\"}"));
    }

    [Fact]
    public void A_non_subscriber_start_preloads_both_ads_and_a_subscriber_start_none()
    {
        Launch();
        Assert.Equal(1, Count(Interstitial + "loaded"));
        Assert.Equal(1, Count(Rewarded + "loaded"));

        var handler = Handler();
        int closes = 0;
        handler.CloseDelegate += _ => closes++;
        handler.Show(InHouseAdsPlacement.InternalStoreAd, InHouseDisplaySource.EndGame);
        Assert.True(StoreShown);
        _app.WebServices.MarkTokenValid(StandInStore.MarkPaid(ApplicationGraph.GetSubscriptionManager().GetSku()));
        _app.Click("Canvas/Store/Buy");
        Assert.True(StandIn.RunUntil(() => ApplicationGraph.GetInappManager().IsSubscribe(), 30f));
        _app.Run(1f);
        // The store may already have closed after the purchase; it is closed here only if still
        // shown. Either way the handler must report exactly one close.
        if (StoreShown) _app.Click("Canvas/Store/Close");
        Assert.Equal(1, closes);

        // This relaunch uses the same folder, so the subscription saved above holds. A subscriber
        // start must neither load nor request any ad.
        Launch();
        Assert.True(ApplicationGraph.GetInappManager().IsSubscribe());
        Assert.Equal(1, Count("[ads] sdk initialized"));
        Assert.False(_app.Printed(Interstitial));
        Assert.False(_app.Printed(Rewarded));
        Assert.False(_app.Printed("[event] AdRequested"));
        // An explicit preload is also checked to load nothing for a subscriber (asserted on the
        // last line of this test).
        Handler().PreloadExternalAds();
        float now = 0f;
        var manager = Manager(() => now);
        now = 1000f;
        // The show callback throws, so the test fails if the manager ever asks to show. Even 1000
        // s of spacing does not make a subscriber eligible.
        Assert.False(manager.ShowInHouseAdsIfAppropriate(_ => throw new InvalidOperationException()));
        Assert.False(_app.Printed(Interstitial));
    }

    [Fact]
    public void In_house_ads_need_an_online_non_subscriber_and_spacing_and_the_count_is_kept()
    {
        Launch();
        float now = 100f;
        var asked = new List<InHouseAdsPlacement>();
        bool accept = true;
        Func<InHouseAdsPlacement, bool> show = p => { asked.Add(p); return accept; };
        var manager = Manager(() => now);

        // The manager was built at 100 and is asked at 100 with no time elapsed, so it refuses.
        Assert.False(manager.ShowInHouseAdsIfAppropriate(show));
        now = 130f;
        // Going offline makes the manager refuse without calling the callback (asked stays empty).
        // Reachability is restored before the remaining asserts.
        Application.internetReachability = NetworkReachability.NotReachable;
        Assert.False(manager.ShowInHouseAdsIfAppropriate(show));
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.Empty(asked);
        accept = false;
        // A declined show returns false. It is still recorded in asked but not counted, so the
        // stored count after the three asks is 2.
        Assert.False(manager.ShowInHouseAdsIfAppropriate(show));
        accept = true;
        Assert.True(manager.ShowInHouseAdsIfAppropriate(show));
        // The spacing counts from the last accepted show at 130. At 159 (29 s) it refuses; at 160
        // (30 s) it accepts.
        now = 159f;
        Assert.False(manager.ShowInHouseAdsIfAppropriate(show));
        now = 160f;
        Assert.True(manager.ShowInHouseAdsIfAppropriate(show));
        Assert.Equal(Enumerable.Repeat(InHouseAdsPlacement.ExternalInterstitialAd, 3), asked);
        Assert.Equal(2, new InHouseAdsStoragePersistent().ReadNumberOfAdsShown());

        Launch();
        Assert.Equal(2, new InHouseAdsStoragePersistent().ReadNumberOfAdsShown());
        // After the relaunch the count of 2 is read back from storage. The spacing clock, however,
        // starts from the new manager's creation: built at 0 and asked at 30, it accepts, and the
        // count becomes 3.
        now = 0f;
        manager = Manager(() => now);
        now = 30f;
        Assert.True(manager.ShowInHouseAdsIfAppropriate(show));
        Assert.Equal(3, new InHouseAdsStoragePersistent().ReadNumberOfAdsShown());
    }

    [Fact]
    public void The_handler_reports_a_close_when_the_ad_shows_when_it_closes_and_when_the_store_closes()
    {
        Launch();
        var handler = Handler();
        int closes = 0;
        handler.CloseDelegate += h => { Assert.Same(handler, h); closes++; };
        float now = 0f;
        var manager = Manager(() => now);
        now = 30f;
        // The manager's callback shows an external interstitial through the handler. One close is
        // reported as soon as it shows, and a second when "ad close" ends it; that close also
        // reloads the interstitial (2 loads).
        Assert.True(manager.ShowInHouseAdsIfAppropriate(p => { handler.Show(p, InHouseDisplaySource.EndGame); return true; }));
        Assert.Equal(1, Count(Interstitial + "shown"));
        Assert.Equal(1, closes);
        _app.Run(1f);
        _app.Execute("ad close");
        Assert.Equal(2, closes);
        Assert.Equal(2, Count(Interstitial + "loaded"));
        // A second "ad close" with no ad open must not report another close.
        _app.Execute("ad close");
        Assert.Equal(2, closes);

        // The internal store ad reports nothing when it opens. It reports one close when the store
        // closes, and it sends a StoreDisplay event carrying the PauseMenu source string.
        handler.Show(InHouseAdsPlacement.InternalStoreAd, InHouseDisplaySource.PauseMenu);
        Assert.True(StoreShown);
        Assert.True(_app.Printed("[event] StoreDisplay " + StoreDisplaySource.PauseMenu.StringValue()));
        Assert.Equal(2, closes);
        _app.Click("Canvas/Store/Close");
        Assert.False(StoreShown);
        Assert.Equal(3, closes);
        // Opening the store another way, through Unlock All, and closing it must not reach this
        // handler's CloseDelegate.
        _app.Click("Canvas/FreeMode/GuitarButton");
        _app.Click("Canvas/GuitarConfiguration/UnlockAllButton");
        _app.Click("Canvas/Store/Close");
        Assert.Equal(3, closes);
    }

    [Fact]
    public void A_rewarded_video_is_shown_rewarded_then_closed()
    {
        Launch();
        var ads = Ads();
        var seen = new List<object>();
        ads.DisplayContent(PlacementType.RewardVideo, "RewardedVideoPlacement", r => seen.Add(r), i => seen.Add(i));
        // Only the show result comes synchronously. The "ad reward" command adds nothing until "ad
        // close", which then delivers Rewarded.
        Assert.Equal(new object[] { PlacementShowHideResult.ShowHideSucceeded }, seen);
        _app.Execute("ad reward");
        Assert.Single(seen);
        _app.Execute("ad close");
        Assert.Equal(new object[] { PlacementShowHideResult.ShowHideSucceeded, PlacementInteractionState.Rewarded }, seen);

        seen.Clear();
        // The rewarded video was used by the first show and not reloaded, so a second show fails
        // at once.
        ads.DisplayContent(PlacementType.RewardVideo, "RewardedVideoPlacement", r => seen.Add(r), i => seen.Add(i));
        Assert.Equal(new object[] { PlacementShowHideResult.ShowHideFailed }, seen);

        seen.Clear();
        // After an explicit load, closing without a reward reports None, and the load callback's
        // Loaded comes first in the order.
        ads.LoadContent(PlacementType.RewardVideo, "RewardedVideoPlacement", s => seen.Add(s), false);
        ads.DisplayContent(PlacementType.RewardVideo, "RewardedVideoPlacement", r => seen.Add(r), i => seen.Add(i));
        _app.Execute("ad close");
        Assert.Equal(new object[] { PlacementLoadingState.Loaded, PlacementShowHideResult.ShowHideSucceeded, PlacementInteractionState.None }, seen);

        seen.Clear();
        Application.internetReachability = NetworkReachability.NotReachable;
        // While offline, the load callback reports Failure synchronously, before any run of the
        // app.
        ads.LoadContent(PlacementType.RewardVideo, "RewardedVideoPlacement", s => seen.Add(s), false);
        Assert.Equal(new object[] { PlacementLoadingState.Failure }, seen);
    }

    [Fact]
    public void The_banner_is_shown_and_hidden_with_its_height()
    {
        Launch();
        var wrapper = BRAROTIAMoPubWrapper.Instance();
        var seen = new List<(PlacementDisplayState, float)>();
        // The callback records each display state with the banner height. The expected list begins
        // with (NotDisplayed, 0) before any showing, and after that the height stays at
        // MoPubAndroid.BannerHeight even in the hidden report.
        wrapper.RegisterBannerDisplayStateEventCallback((state, height) => seen.Add((state, height)));
        Ads().LoadContent(PlacementType.Banner, "BannerPlacement", _ => { }, false);
        Assert.True(_app.Printed("[ads] banner banner-ad-unit shown at BottomCenter"));
        wrapper.HideBanner("BannerPlacement");
        Assert.True(_app.Printed("[ads] banner banner-ad-unit hidden"));
        var results = new List<PlacementShowHideResult>();
        Ads().DisplayContent(PlacementType.Banner, "BannerPlacement", results.Add, null);
        Assert.Equal(new[] { PlacementShowHideResult.ShowHideSucceeded }, results);
        float h = MoPubAndroid.BannerHeight;
        Assert.Equal(new[] { (PlacementDisplayState.NotDisplayed, 0f), (PlacementDisplayState.Displayed, h),
            (PlacementDisplayState.NotDisplayed, h), (PlacementDisplayState.Displayed, h) }, seen);
        _app.Run(2.5f);
        // As with the interstitial, the banner's AdDisplayed event only appears after time has
        // run.
        Assert.True(_app.Printed("[event] AdDisplayed {\"advertiser\":\"mopub\",\"placementName\":\"BannerPlacement\""));
    }
}
