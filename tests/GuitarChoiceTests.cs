// Choosing a guitar: the configuration screen's tiles, selection rules and loading; the older list.
using System;
using System.IO;
using System.Linq;
using GuitarApplication;
using GuitarHost;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

[Collection("engine")]
public class GuitarChoiceTests : IDisposable
{
    const string Config = "Canvas/GuitarConfiguration/";
    /// <summary>
    /// Each test starts from an emptied data folder, with no guitar choice or store account left
    /// from before.
    /// </summary>
    readonly string _dir = DataFolder.Fresh();
    HostApp _app;

    public void Dispose()
    {
        // _app is null when OpenConfiguration never ran, so it is checked before Dispose.
        _app?.Dispose();
        StandIn.Reset(_dir);
    }

    void OpenConfiguration()
    {
        _app = HostApp.Start(_dir);
        Assert.True(_app.ReachFreeMode());
        _app.Click("Canvas/FreeMode/GuitarButton");
    }

    string Label(string guitar) => _app.Find(Config + "Guitars/" + guitar + "/Status/State").GetComponent<Text>().text;
    bool Highlighted(string guitar) => _app.Find(Config + "Guitars/" + guitar + "/TitleSelected").activeSelf;
    bool StoreShown => _app.Find("Canvas/Store").activeInHierarchy;
    /// <summary>
    /// Shown reads whether the screen's Canvas component is enabled, not whether its object is
    /// active.
    /// </summary>
    bool Shown => _app.Find(Config.TrimEnd('/')).GetComponent<Canvas>().enabled;
    /// <summary>
    /// Played waits up to two seconds for the preview player to print that it started that clip.
    /// </summary>
    bool Played(string preview) => StandIn.RunUntil(() => _app.Printed("player 0 started: AllMusic/" + preview), 2f);

    void Subscribe()
    {
        _app.Click(Config + "UnlockAllButton");
        Assert.True(StoreShown);
        // MarkPaid records a paid purchase for the subscription SKU and returns its token, which
        // the web services are told to accept before Buy is pressed.
        var token = StandInStore.MarkPaid(ApplicationGraph.GetSubscriptionManager().GetSku());
        _app.WebServices.MarkTokenValid(token);
        _app.Click("Canvas/Store/Buy");
        // Up to 30 seconds are run until the in-app manager reports a subscription, then one more
        // second before the store is checked.
        Assert.True(StandIn.RunUntil(() => ApplicationGraph.GetInappManager().IsSubscribe(), 30f));
        _app.Run(1f);
        // The store may or may not still be open after the purchase, so Close is clicked only when
        // it shows.
        if (StoreShown) _app.Click("Canvas/Store/Close");
    }

    [Fact]
    public void Tiles_show_the_subscription_state_and_a_premium_tap_opens_the_store()
    {
        OpenConfiguration();
        // Before subscribing, Electric is the only premium guitar, and Classic is highlighted as
        // the current choice.
        Assert.Equal(new[] { "FREE", "PREMIUM", "FREE" }, new[] { Label("Classic"), Label("Electric"), Label("Folk") });
        Assert.True(Highlighted("Classic"));
        Assert.False(Highlighted("Electric"));
        Assert.True(_app.Find(Config + "UnlockAllButton").activeSelf);

        // Tapping a premium guitar opens the store and plays its preview, but the highlight stays
        // on Classic.
        _app.Click(Config + "Guitars/Electric");
        Assert.True(StoreShown);
        Assert.True(Played("ElectricPreview"));
        Assert.True(Highlighted("Classic"));
        Assert.False(Highlighted("Electric"));
        _app.Click("Canvas/Store/Close");

        Subscribe();
        Assert.Equal(new[] { "FREE", "UNLOCKED", "FREE" }, new[] { Label("Classic"), Label("Electric"), Label("Folk") });
        Assert.False(_app.Find(Config + "UnlockAllButton").activeSelf);
    }

    [Fact]
    public void Close_loads_and_saves_a_new_choice()
    {
        OpenConfiguration();
        Subscribe();
        // Output is cleared so that the following Printed check sees only lines from closing.
        // Closing without a new choice loads no instrument.
        _app.Output.Clear();
        _app.Click(Config + "CloseButton");
        Assert.False(Shown);
        Assert.False(_app.Printed("instrument loaded"));

        _app.Click("Canvas/FreeMode/GuitarButton");
        _app.Click(Config + "Guitars/Electric");
        Assert.False(StoreShown);
        Assert.True(Highlighted("Electric"));
        Assert.False(Highlighted("Classic"));
        _app.Click(Config + "CloseButton");
        Assert.True(StandIn.RunUntil(() => _app.Printed("[audio] instrument loaded: Guitars/Electric"), 10f));
        _app.Run(0.5f);
        // The saved file holds "1", the index Electric has among Classic, Electric and Folk.
        Assert.Equal("1", File.ReadAllText(Path.Combine(_dir, "GuitarHolder.dat")));
        Assert.False(Shown);
    }

    [Fact]
    public void The_older_list_pages_previews_selects_and_blurs_its_cells()
    {
        OpenConfiguration();
        _app.Click(Config + "CloseButton");
        _app.Click("Canvas/FreeMode/GuitarListButton");
        _app.Run(0.5f);
        var cells = _app.Find("Canvas/GuitarList/Carousel").GetComponentsInChildren<GuitarCell>();
        Assert.Equal(new[] { "Classic", "Electric", "Folk" }, cells.Select(c => c.transform.Find("Name").GetComponent<Text>().text));
        Assert.Equal(new[] { "FREE", "PREMIUM", "FREE" }, cells.Select(c => c.transform.Find("Status/State").GetComponent<Text>().text));
        // Three page markers are expected, one per guitar.
        Assert.Equal(3, _app.Find("Canvas/GuitarList/Pages").transform.childCount);
        Assert.True(Played("ClassicPreview"));

        // Snapping the carousel to screen 2 brings Folk to the front and plays its preview.
        _app.Find("Canvas/GuitarList/Carousel").GetComponent<HorizontalScrollSnap>().GoToScreen(2);
        Assert.True(Played("FolkPreview"));

        // Electric, still premium, opens the store; Folk is free, so it loads at once.
        cells[1].OnGuitarClicked();
        Assert.True(StoreShown);
        _app.Click("Canvas/Store/Close");
        cells[2].OnGuitarClicked();
        Assert.True(StandIn.RunUntil(() => _app.Printed("[audio] instrument loaded: Guitars/Folk"), 10f));

        Texture blurred = null;
        // The blur callback hands over the blurred texture, which must be the same one set on the
        // cells' blur material as _ScreenTexture.
        ApplicationGraph.GetApplicationRouter().GetBlurObject().cameraBlur.onCameraBlurRenderImage += (plain, blur, on) => blurred = blur;
        _app.Run(0.1f);
        Assert.NotNull(blurred);
        Assert.Same(blurred, _app.Find("Canvas/GuitarList").GetComponent<GuitarList>().cellBackgroundBlurMaterial.GetTexture(Shader.PropertyToID("_ScreenTexture")));

        _app.Click("Canvas/GuitarList/UnlockAllButton");
        Assert.True(StoreShown);
        _app.Click("Canvas/Store/Close");
        _app.Click("Canvas/GuitarList/CloseButton");
        Assert.False(_app.Find("Canvas/GuitarList").activeSelf);

        // The configuration screen then shows the guitar chosen in the list, and closes without a load.
        _app.Click("Canvas/FreeMode/GuitarButton");
        Assert.True(Highlighted("Folk"));
        Assert.False(Highlighted("Classic"));
        _app.Output.Clear();
        _app.Click(Config + "CloseButton");
        Assert.False(Shown);
        Assert.False(_app.Printed("instrument loaded"));
    }
}
