// Store, subscription and splash store rules through the app's own classes on the engine stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Async;
using BRAROTIA.GameEvent;
using Config;
using Devices;
using GuitarHost;
using InAppOptimization;
using Store;
using Subscription;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class StoreTests : IDisposable
{
    /// <summary>
    /// This is the Android SKU of the weekly variation. It is the subscription SKU the screen
    /// starts with and the one an offline variation falls back to.
    /// </summary>
    static readonly string Weekly = InAppConst.GetSubscriptionVariationSku("subscription.weekly.07.07.99", DeviceTarget.Android);
    readonly string _dir = DataFolder.Fresh();
    /// <summary>
    /// Holds every line printed through StandIn.Print; each read and write takes a lock on the list
    /// itself.
    /// </summary>
    readonly List<string> _out = new List<string>();
    readonly GameEventSender _sender;
    WebServicesStandIn _web;
    InAppManagerImpl _iap;
    InAppManager _store;
    SubscriptionManagerImpl _subscription;
    StoreScreen _screen;
    StoreRouterImpl _router;
    /// <summary>
    /// Holds the last visibility the loader wrapper reported: true while a purchase is in progress.
    /// </summary>
    bool _loader;

    public StoreTests()
    {
        StandIn.Reset(_dir);
        // Print is redirected into _out for the test's lifetime, and Dispose puts
        // Console.WriteLine back.
        StandIn.Print = line => { lock (_out) _out.Add(line); };
        _sender = GameEventSender.Instance();
    }

    public void Dispose()
    {
        StandIn.Print = Console.WriteLine;
        _web?.Dispose();
    }

    void Start(bool online = true)
    {
        if (online && _web == null) _web = WebServicesStandIn.Start();
        _iap = new InAppManagerImpl(_sender, new ConfigStoragePersistent(), new DeviceManagerImpl());
        _subscription = new SubscriptionManagerImpl(_iap, new DeviceManagerImpl(), Weekly);
        _store = new InAppManagerWrapperWithLoader(_iap, visible => _loader = visible);
        _screen = (StoreScreen)StoreScreens.BuildStore(new GameObject("Canvas").transform);
        var presenter = new StorePresenterImpl(_screen, _store, _sender, _subscription, new i18n.LocalizationManager());
        _screen.SetPresenter(presenter);
        _router = new StoreRouterImpl(presenter, _sender);
    }

    /// <summary>
    /// Invokes onClick directly, so the button is pressed without any pointer raycast.
    /// </summary>
    void Click(string button) => _screen.transform.Find(button).GetComponent<Button>().onClick.Invoke();
    string Text(string name) => _screen.transform.Find(name).GetComponent<Text>().text;
    bool Printed(string text) { lock (_out) return _out.Any(l => l.Contains(text)); }
    /// <summary>
    /// Raw content of the saved unlock file; "[]" means nothing is unlocked.
    /// </summary>
    string SavedUnlocks => File.ReadAllText(Path.Combine(_dir, "iapData.dat"));

    [Fact]
    public void A_paid_purchase_with_a_valid_token_unlocks_is_saved_and_closes_the_store_back_to_its_opener()
    {
        var monthly = InAppConst.GetSubscriptionVariationSku("subscription.monthly.07.19.99", DeviceTarget.Android);
        const string Configuration = "Canvas/GuitarConfiguration/";
        using (var app = HostApp.Start(_dir))
        {
            Assert.True(app.ReachFreeMode());
            var store = GuitarApplication.ApplicationGraph.GetInappManager();
            var returned = false;
            ((StoreRouterImpl)StandIn.Get(GuitarApplication.ApplicationGraph.Get(), "_storeRouter"))
                .ShowGuitarSelectionMenuInterface += () => returned = true;
            app.Click("Canvas/FreeMode/GuitarButton");
            app.Click(Configuration + "Guitars/Electric");
            app.WebServices.MarkTokenValid(StandInStore.MarkPaid(monthly));
            app.Click("Canvas/Store/Buy");
            Assert.True(StandIn.RunUntil(() => returned, 5));

            Assert.True(store.IsSubscribe());
            Assert.False(app.Find("Canvas/Store").activeSelf);
            Assert.False(app.Find("Canvas/LoaderOverlay").activeSelf);
            Assert.True(app.Find(Configuration.TrimEnd('/')).activeSelf);
            Assert.Equal("UNLOCKED", app.Find(Configuration + "Guitars/Electric/Status/State").GetComponent<Text>().text);
            Assert.False(app.Find(Configuration + "UnlockAllButton").activeSelf);
            Assert.True(app.Printed("[event] StoreDismiss " + monthly));
            Assert.Contains(monthly, SavedUnlocks);
        }

        // The next start delivers the receipt again, and the service still validates it.
        using (var app = HostApp.Start(_dir))
        {
            // The second start sees the receipt again among the 11 products and unlocks again
            // after validating it.
            Assert.True(app.Printed("[store] init 11 products, 1 with a receipt"));
            Assert.True(GuitarApplication.ApplicationGraph.GetInappManager().IsSubscribe());
            Assert.Contains(monthly, SavedUnlocks);
        }
    }

    [Fact]
    public void Unpaid_or_unvalidated_purchases_stay_locked_with_the_loader_hidden_and_the_store_open()
    {
        Start();
        var returned = false;
        _router.ShowGuitarSelectionMenuInterface += () => returned = true;
        _router.ShowStoreFromClickUnlockAllOnGuitarList();
        Assert.True(Printed("[event] StoreDisplay GUITAR_STORE_NAV_BAR"));

        // An unpaid result logs the ClickBuy event, never shows the loader and leaves the store
        // open.
        Click("Buy");
        Assert.True(Printed("[store] result " + Weekly + ": unpaid"));
        Assert.True(Printed("[event] ClickBuy"));
        Assert.False(_loader);
        StandIn.Run(1);
        Assert.False(_store.IsSubscribe());
        Assert.True(_screen.gameObject.activeSelf);

        // Paid at the store, but the validation service refuses a token no test marked valid.
        StandInStore.MarkPaid(Weekly);
        Click("Buy");
        // A paid purchase shows the loader until validation answers; the refusal hides it and
        // keeps everything locked.
        Assert.True(_loader);
        Assert.True(StandIn.RunUntil(() => !_loader, 5));
        Assert.False(_store.IsSubscribe());
        Assert.True(_screen.gameObject.activeSelf);

        // No answer from the validation service: the purchase fails instead of waiting for good.
        Environment.SetEnvironmentVariable("WEB_SERVICES_URL", "http://127.0.0.1:9");
        StandInStore.MarkPaid(Weekly);
        Click("Buy");
        Environment.SetEnvironmentVariable("WEB_SERVICES_URL", _web.Url);
        Assert.True(StandIn.RunUntil(() => !_loader, 5));
        Assert.True(Printed("/android -> 0 ("));
        Assert.False(_store.IsSubscribe());
        Assert.False(returned);
    }

    [Fact]
    public void Buying_with_no_network_shows_the_popup_and_buys_nothing()
    {
        Start();
        _router.ShowStoreFromFreeModeInterface();
        // Reachability is checked before any purchase call, so the popup appears and neither a
        // purchase nor ClickBuy is logged.
        Application.internetReachability = NetworkReachability.NotReachable;
        Click("Buy");

        Assert.Equal("No internet connection", MNPopup.Last.title);
        Assert.Equal(new[] { "OK" }, MNPopup.Last.buttons);
        Assert.True(Printed("[popup] No internet connection | Connect to internet and try again. | [OK]"));
        Assert.False(Printed("[store] purchase"));
        Assert.False(Printed("[event] ClickBuy"));
        Assert.False(_loader);
        // Press returns true when a popup button with that label was shown. The store stays open
        // after OK.
        Assert.True(MNPopup.Press("OK"));
        Assert.True(_screen.gameObject.activeSelf);
    }

    [Fact]
    public void Restore_answers_at_once_and_hides_the_loader()
    {
        Start();
        _router.ShowStoreFromFreeModeInterface();
        // Restore answers false with the loader hidden and the store left open with no dismiss
        // event.
        Click("Restore");

        Assert.False(_loader);
        Assert.True(_screen.gameObject.activeSelf);
        Assert.False(Printed("[event] StoreDismiss"));

        bool? answer = null;
        // The callback has already run when Restore returns, since the value is checked with no
        // RunUntil.
        _store.Restore(b => answer = b);
        Assert.False(answer);
    }

    [Fact]
    public void Each_legal_link_opens_its_own_page()
    {
        Start(online: false);
        _router.ShowStoreFromFreeModeInterface();
        // The legal text picks its link by mouse x; 100, 700 and 1300 open the terms, privacy and
        // subscription terms, in that order.
        foreach (var x in new[] { 100f, 700f, 1300f })
        {
            Input.mousePosition = new Vector3(x, 30);
            _screen.transform.Find("Legal").GetComponent<URLStoreManager>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData());
        }
        lock (_out)
            Assert.Equal(new[] { "[url] https://legal.example/products/guitar/tos", "[url] https://legal.example/products/guitar/privacy",
                "[url] https://terms.example/subscriptions/terms_of_service/android/android_tos_subscriptions_guitar.html" }, _out.Where(l => l.StartsWith("[url]")));
    }

    [Fact]
    public void At_start_saved_unlocks_are_checked_against_the_store_receipts()
    {
        // No receipt at all: everything is locked at once.
        File.WriteAllText(Path.Combine(_dir, "iapData.dat"), "[\"" + Weekly + "\"]");
        Start();
        Assert.False(_store.IsSubscribe());
        Assert.Equal("[]", SavedUnlocks);
        Assert.True(Printed("[store] init 11 products, 0 with a receipt"));

        // A receipt the service refuses: the saved unlock goes once the answer is in.
        StandInStore.MarkPaid(Weekly);
        _router.ShowStoreFromFreeModeInterface();
        Click("Buy");
        Assert.True(StandIn.RunUntil(() => !_loader, 5));
        // The unlock is written back, so the next manager starts with both a saved unlock and a
        // receipt.
        File.WriteAllText(Path.Combine(_dir, "iapData.dat"), "[\"" + Weekly + "\"]");
        var locked = new List<string>();
        var restarted = new InAppManagerImpl(_sender, new ConfigStoragePersistent(), new DeviceManagerImpl());
        restarted.OnInAppsLockedDelegate += locked.Add;
        Assert.True(Printed("[store] init 11 products, 1 with a receipt"));
        // The saved unlock counts at once and is withdrawn when the refusal arrives: the locked
        // delegate gets the SKU and the file is emptied.
        Assert.True(restarted.IsSubscribe());
        Assert.True(StandIn.RunUntil(() => locked.Contains(Weekly), 5));
        Assert.False(restarted.IsSubscribe());
        Assert.Equal("[]", SavedUnlocks);
    }

    [Fact]
    public void The_optimization_variation_picks_the_sku_that_the_store_shows()
    {
        _web = WebServicesStandIn.Start();
        var storage = new MemoryStorage();
        var optimization = new InAppOptimizationManagerImpl(new DeviceManagerImpl(), new AsyncJobExecutor(_sender), storage);
        string sku = null;
        optimization.RequestVariation(v => sku = InAppOptimizationVariationConverter.ExtractSku(v, DeviceTarget.Android));
        Assert.True(StandIn.RunUntil(() => sku != null, 5));
        Assert.Equal(InAppConst.GetSubscriptionVariationSku(_web.Variations["test_0001"], DeviceTarget.Android), sku);
        Assert.Contains(sku, InAppConst.GetSubscriptionAbTestSkus(DeviceTarget.Android));
        Assert.False(storage.Saved.IsLocal());

        Start();
        _subscription.SetSku(sku);
        _router.ShowStoreFromFreeModeInterface();
        // The monthly variation's price reaches the card text and the purchase log.
        Assert.Equal("then $19.99 per month", Text("CardDescription"));
        Click("Buy");
        Assert.True(Printed("[store] purchase " + sku + " $19.99"));

        // The stored variation is used again without a request.
        string again = null;
        // A variation in storage is returned before the call ends, without any request, which is
        // why no RunUntil is needed.
        new InAppOptimizationManagerImpl(new DeviceManagerImpl(), new AsyncJobExecutor(_sender), storage)
            .RequestVariation(v => again = v.GetVariation());
        Assert.Equal("subscription.monthly.07.19.99", again);

        // With no network and nothing stored, the default variation is used.
        Application.internetReachability = NetworkReachability.NotReachable;
        InAppOptimizationVariation offline = null;
        // With no network and empty storage, a local variation carrying the weekly SKU is
        // returned.
        new InAppOptimizationManagerImpl(new DeviceManagerImpl(), new AsyncJobExecutor(_sender), new MemoryStorage())
            .RequestVariation(v => offline = v);
        Assert.True(StandIn.RunUntil(() => offline != null, 5));
        Assert.True(offline.IsLocal());
        Assert.Equal(Weekly, InAppOptimizationVariationConverter.ExtractSku(offline, DeviceTarget.Android));
    }

    [Theory]
    [InlineData("subscription.weekly.07.04.99", SubscriptionDuration.Weekly, "$4.99", "4.99$")]
    [InlineData("subscription.monthly.07.29.99", SubscriptionDuration.Monthly, "$29.99", "29.99$")]
    [InlineData("subscription.annually.07.99.99", SubscriptionDuration.Annually, "$99.99", "99.99$")]
    public void Sku_fields_give_duration_trial_and_price(string variation, SubscriptionDuration duration, string price, string skuPrice)
    {
        Start(online: false);
        // The variation fields give the duration word, the trial days and the price. Trace:
        // "weekly.07.04.99" gives Weekly, 7 days and "$4.99", while SkuUtils writes the same price
        // as "4.99$".
        var sku = InAppConst.GetSubscriptionVariationSku(variation, DeviceTarget.Android);
        _subscription.SetSku(sku);
        var details = _subscription.GetSubscriptionDetails();
        Assert.Equal(duration, details.GetSubscriptionDuration());
        Assert.Equal(7, details.GetFreeTrialPeriod());
        Assert.Equal(price, details.GetPrice());
        Assert.Equal(skuPrice, SkuUtils.GetPriceFromSku(sku, DeviceTarget.Android, "none"));

        // A SKU outside the variation scheme has an Unknown duration and no trial, and the price
        // lookup returns the given fallback, "none".
        _subscription.SetSku("googleplay.com.brarotia.guitar.weeklypremiumsub");
        Assert.Equal(SubscriptionDuration.Unknown, _subscription.GetSubscriptionDetails().GetSubscriptionDuration());
        Assert.Equal(0, _subscription.GetSubscriptionDetails().GetFreeTrialPeriod());
        Assert.Equal("none", SkuUtils.GetPriceFromSku("googleplay.com.brarotia.guitar.weeklypremiumsub", DeviceTarget.Android, "none"));

        var skus = InAppConst.GetSubscriptionAbTestSkus(DeviceTarget.Android).ToList();
        // The A/B list holds nine distinct SKUs, each known to the purchase manager; the older SKU
        // lacks their prefix.
        Assert.Equal(9, skus.Distinct().Count());
        Assert.All(skus, s => Assert.NotNull(_iap.ProductDetailsForId(s)));
        Assert.False("googleplay.com.brarotia.guitar.weeklypremiumsub".StartsWith(InAppConst.GetSubscriptionAbTestSkuPrefix(DeviceTarget.Android)));
    }

    [Fact]
    public void Closing_a_store_opened_at_launch_returns_to_free_mode()
    {
        Start(online: false);
        var returned = false;
        _router.ShowFreeModeInterface += () => returned = true;
        // A store opened at launch closes back to free mode and logs OPENING_APP on display and
        // CLOSE_BUTTON on dismiss.
        _router.ShowStoreFromOpeningApp();
        Click("Close");
        Assert.True(returned);
        Assert.False(_screen.gameObject.activeSelf);
        Assert.True(Printed("[event] StoreDisplay OPENING_APP"));
        Assert.True(Printed("[event] StoreDismiss CLOSE_BUTTON"));
    }

    [Fact]
    public void Through_the_host_the_store_and_the_splash_store_open_stay_locked_and_close()
    {
        using (var first = HostApp.Start(_dir))
        {
            Assert.True(first.ReachFreeMode());
            first.Click("Canvas/FreeMode/GuitarButton");
            first.Click("Canvas/GuitarConfiguration/Guitars/Electric");
            // On the first run a locked guitar opens the store, an unpaid buy keeps it open and
            // Close dismisses it.
            Assert.True(first.Printed("[event] StoreDisplay CLICK_LOCKED_GUITAR"));
            Assert.Equal("then $19.99 per month", first.Find("Canvas/Store/CardDescription").GetComponent<Text>().text);
            first.Click("Canvas/Store/Buy");
            Assert.True(first.Printed(": unpaid"));
            Assert.True(first.Find("Canvas/Store").activeSelf);
            first.Click("Canvas/Store/Close");
            Assert.True(first.Printed("[event] StoreDismiss CLOSE_BUTTON"));
            Assert.False(first.Find("Canvas/Store").activeSelf);
        }

        using var app = HostApp.Start(_dir);
        app.Click("Canvas/IntroCarousel/CloseButton");
        Assert.True(StandIn.RunUntil(() => app.Printed("[event] SplashStoreDisplay"), 5));
        // The splash price is TextMeshPro rich text: a red, bold, struck-through $39.98 before the
        // real $19.99 monthly price.
        Assert.Equal("<color=#FF0000><s><b>$39.98</b></s></color> $19.99 per month",
            app.Find("Canvas/SplashStore/Screen/Price").GetComponent<TMPro.TMP_Text>().text);
        app.Click("Canvas/SplashStore/Screen/Buy");
        Assert.True(app.Printed(": unpaid"));
        Assert.True(app.Find("Canvas/SplashStore/Screen").activeSelf);
        // NoThanks under the Android view closes the splash store and logs CloseButton.
        app.Click("Canvas/SplashStore/Screen/AndroidView/NoThanks");
        Assert.True(app.Printed("[event] SplashStoreDismiss CloseButton"));
        Assert.False(app.Find("Canvas/SplashStore/Screen").activeSelf);
    }

    /// <summary>
    /// Keeps one variation in memory; Load returns null until Save is called.
    /// </summary>
    class MemoryStorage : InAppOptimizationStorage
    {
        public InAppOptimizationVariationData Saved;
        public void Save(InAppOptimizationVariationData v) => Saved = v;
        public InAppOptimizationVariationData Load() => Saved;
    }
}
