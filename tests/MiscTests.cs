// Localisation, the first-use hint, songs and the catalogue, the core demo and the platform helpers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FirstUseIndicator;
using GuitarHost;
using i18n;
using SongCatalog;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("engine")]
public class MiscTests
{
    /// <summary>
    /// Prefix of the scaled canvas where the title and the first-use hint live.
    /// </summary>
    const string Misc = "Canvas/Misc/ScaledCanvas/";
    /// <summary>
    /// Each instance empties the folder once, before its test runs.
    /// </summary>
    readonly string _dir = DataFolder.Fresh();
    readonly List<string> _lines = new List<string>();

    /// <summary>
    /// Tests that use objects without a HostApp call Reset first, so StandIn points at this test's
    /// folder and its printed lines go to _lines.
    /// </summary>
    void Reset()
    {
        StandIn.Reset(_dir);
        StandIn.Print = _lines.Add;
    }

    /// <summary>
    /// A null json leaves the song without a TextAsset; version sets the catalogue version that the
    /// new-song marker compares.
    /// </summary>
    static Song NewSong(string id, int version, string json = null) => ScriptableObject.CreateInstance<Song>(s =>
    {
        s.id = id;
        s.catalogVersion = version;
        s.JSON = json == null ? null : new TextAsset(json);
    });

    [Fact]
    public void Texts_are_translated_to_the_phones_language_with_English_fallback_and_upper_cased_on_request()
    {
        using (var app = HostApp.Start(_dir, language: SystemLanguage.French))
        {
            // With French as the phone language, the title is translated and upper-cased, while
            // the hint label keeps its case.
            Assert.Equal("CHOISISSEZ VOS ACCORDS", app.Find(Misc + "Title").GetComponent<Text>().text);
            Assert.Equal("Touchez ici pour choisir vos accords", app.Find(Misc + "FirstUseHint/Label").GetComponent<Text>().text);
        }

        Reset();
        Application.systemLanguage = SystemLanguage.French;
        var french = new LocalizationManager();
        // The French manager returns the English text for this key, and a key with no entry comes
        // back unchanged.
        Assert.Equal("then {0} per month", french.GetLocalizedValue("store_button_subtitle_price_per_month"));
        Assert.Equal("no_such_key", french.GetLocalizedValue("no_such_key"));

        Application.systemLanguage = SystemLanguage.German;
        // German gives English values and a warning that English is used.
        Assert.Equal("Choose your chords", new LocalizationManager().GetLocalizedValue("chords_selector_title"));
        Assert.Contains(_lines, l => l.StartsWith("[warning]") && l.Contains("Using English"));
    }

    [Fact]
    public void The_first_use_hint_animates_until_tapped_then_never_again()
    {
        using (var app = HostApp.Start(_dir))
        {
            var arrow = app.Find(Misc + "FirstUseHint/Arrow").GetComponent<Animator>();
            Assert.True(arrow.GetBool("AnimatedState"));
            app.Click(Misc + "FirstUseHint");
            // Tapping the hint stops the arrow's animation.
            Assert.False(arrow.GetBool("AnimatedState"));
        }
        using (var app = HostApp.Start(_dir))
        {
            // A second start in the same folder reads the hint as already used, so the arrow stays
            // still.
            Assert.False(app.Find(Misc + "FirstUseHint/Arrow").GetComponent<Animator>().GetBool("AnimatedState"));
            Assert.False(app.Find(Misc + "FirstUseHint").GetComponent<FirstUseAnnimation>().GetIsNeverUsed());
        }
    }

    [Fact]
    public void A_song_parses_into_strums_strokes_and_chord_events()
    {
        Reset();
        // Chord C (strings 2, 3) at 0 and G (strings 1, 4) at 2; a down strum, an up strum, then one note.
        const string json = @"{""tracks"":[{""notes"":[
            {""midi"":0,""time"":0},{""midi"":52,""time"":0},{""midi"":48,""time"":0},
            {""midi"":1,""time"":1},{""midi"":48,""time"":1},{""midi"":52,""time"":1},
            {""midi"":55,""time"":2.5}]},
          {""notes"":[
            {""midi"":48,""time"":0,""velocity"":0.015748},{""midi"":52,""time"":0,""velocity"":0.023622},
            {""midi"":43,""time"":2,""velocity"":0.007874},{""midi"":55,""time"":2,""velocity"":0.031496}]}]}";
        // The asserts tie the first track's midi 0 entry at time 0 to a down strum, the midi 1
        // entry at time 1 to an up strum, and the lone 55 at 2.5 to a single stroke. The second
        // track gives the chord events.
        var result = NewSong("song", 1, json).GetParsedJSON();

        Assert.Equal(new[] { 0f, 2f }, result.MidiChordEvents.Select(e => e.time));
        // Chord notes land in the slots that go with their velocities in the JSON: for C, 48 and
        // 52 go to slots 1 and 2; for G, 43 and 55 go to slots 0 and 3.
        Assert.Equal(new[] { 0, 48, 52, 0, 0, 0 }, result.MidiChordEvents[0].MidiChord.MidiNumbers);
        Assert.Equal(new[] { 43, 0, 0, 55, 0, 0 }, result.MidiChordEvents[1].MidiChord.MidiNumbers);

        var down = Assert.IsType<StrumUserAction>(result.UserActions[0]);
        Assert.Equal(StrumUserAction.Orientation.Down, down.orientation);
        Assert.Equal(new[] { 1, 2 }, down.notes.Select(n => n.StringIndex));
        var up = Assert.IsType<StrumUserAction>(result.UserActions[1]);
        Assert.Equal(StrumUserAction.Orientation.Up, up.orientation);
        // The up strum lists the same notes as the down strum in reverse, 52 before 48.
        Assert.Equal(new[] { 52, 48 }, up.notes.Select(n => n.MidiNote.midi));
        var stroke = Assert.IsType<StrockUserAction>(result.UserActions[2]);
        Assert.Equal(3, stroke.note.StringIndex);
        Assert.Equal(2.5f, stroke.note.StartTime);
        Assert.Equal(3, result.UserActions.Length);
    }

    [Fact]
    public void Songs_of_a_newer_catalogue_are_new_until_loaded_across_restarts()
    {
        Reset();
        var shipped = NewSong("shipped", 1);
        var added = NewSong("added", 3);
        var holder = ScriptableObject.CreateInstance<SongHolder>(h => h.Items = new List<Song> { shipped, added });

        var marker = new CatalogNewSongMarker();
        // Going from catalogue version 1 to the holder's version makes every song above version 1
        // new, even one that is not in the holder.
        marker.OnCatalogUpdatedToNewerVersion(1, holder.GetVersion());
        Assert.False(marker.ShouldSongBeMarkedAsNew(shipped));
        Assert.True(marker.ShouldSongBeMarkedAsNew(added));
        Assert.True(marker.ShouldSongBeMarkedAsNew(NewSong("between", 2)));

        marker.OnSongLoaded("added");
        Assert.False(marker.ShouldSongBeMarkedAsNew(added));
        // A fresh marker reading the same folder still knows "added" was loaded, while other new
        // songs stay new.
        var restarted = new CatalogNewSongMarker();
        Assert.False(restarted.ShouldSongBeMarkedAsNew(added));
        Assert.True(restarted.ShouldSongBeMarkedAsNew(NewSong("between", 2)));
    }

    [Fact]
    public void The_repository_follows_the_order_list_and_keeps_unlisted_songs_after_in_merge_order()
    {
        using var app = HostApp.Start(_dir);
        var content = GuitarApplication.ApplicationGraph.GetAdditionalContentProvider();
        ((List<ISong>)StandIn.Get(content, "_songs")).AddRange(new ISong[] { NewSong("a1", 1), NewSong("a2", 1) });
        ((List<string>)StandIn.Get(content, "_songsOrder")).AddRange(new[] { "a2", "p2", "p1" });
        var patch = ScriptableObject.CreateInstance<Patch.PatchDataList>(p => p.Songs = new List<Song> { NewSong("p1", 1), NewSong("p2", 1), NewSong("p3", 1) });
        var go = new GameObject("Songs");
        // The object stays inactive until _patchDataList is set, so the repository's Unity
        // start-up callbacks already see the patch.
        go.SetActive(false);
        var repository = go.AddComponent<SongRepository.SongRepositoryBehavior>();
        StandIn.Set(repository, "_patchDataList", patch);
        go.SetActive(true);

        // Listed ids come first in list order, then the unlisted patch song p3, and last the
        // unlisted additional song a1.
        Assert.Equal(new[] { "a2", "p2", "p1", "p3", "a1" }, repository.GetSongs().Select(s => s.GetId()));
    }

    [Fact]
    public void The_core_demo_loads_its_resources_then_opens_the_demo_scenes()
    {
        using var app = HostApp.Start(_dir, seconds: 0.5f, scene: CoreDemoScenes.StartScene);
        // After half a second the demo still shows its loading status and the main demo scene is
        // not loaded yet; one more second loads it.
        Assert.Equal("Loading ID#1", app.Find("Canvas/Status").GetComponent<Text>().text);
        Assert.False(app.Printed("[scene] loaded " + CoreDemoScenes.MainScene));
        app.Run(1f);
        Assert.True(app.Printed("[scene] loaded " + CoreDemoScenes.MainScene));

        foreach (var (button, scene) in new[] { ("AudioButton", "Audio/Demo/AudioDemoScene"), ("AdsButton", "Ads/Demo/MoPubTestScene"),
                     ("GameEventButton", "GameEvent/Demo/GameEventDemoScene"), ("InAppButton", "InApp/Demo/InAppDemoScene"), ("SafeAreaButton", "Ui/SafeArea/Demo/SafeAreaDemoScene") })
        {
            app.Click("Canvas/" + button);
            // Each button is expected to ask for its demo scene under BRAROTIA/ and to print the
            // engine's error that the scene couldn't be loaded.
            Assert.True(app.Printed($"[error] Scene 'BRAROTIA/{scene}' couldn't be loaded"));
        }
    }

    [Fact]
    public void At_start_facebook_the_launch_image_the_scaler_and_the_camera_are_set_up()
    {
        using var app = HostApp.Start(_dir, seconds: 0.2f);
        var launch = app.Find("Canvas/LaunchScreen");
        // 0.2 seconds in, the launch screen is still up with the LAUNCHSCREEN sprite, and the
        // scaler's reference resolution and the orthographic camera size are already set.
        Assert.True(launch.activeInHierarchy);
        Assert.Equal("LAUNCHSCREEN", launch.GetComponent<Image>().sprite.name);
        Assert.Equal(new Vector2(2208, 1242), app.Find("Canvas/Misc/ScaledCanvas").GetComponent<CanvasScaler>().referenceResolution);
        Assert.Equal(5.4f, app.Find("Canvas/Misc/OrthographicCamera").GetComponent<Camera>().orthographicSize);
        // Fifteen more seconds reach free mode, with Facebook initialised and the launch screen
        // gone.
        app.Run(15);
        Assert.True(app.ReachFreeMode());
        Assert.True(app.Printed("[facebook] init"));
        Assert.False(launch.activeInHierarchy);
    }
}
