// Free play: the saved chord list, chord identity, the strings, the chord bar and the guitar skins.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using AssetBundles.GuitarSkin;
using BRAROTIA.Audio;
using GuitarApplication;
using GuitarHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Sharing the "engine" collection makes xUnit run these classes one after another. They need that
/// because each resets the same static StandIn state and the one DataFolder directory.
/// </summary>
[Collection("engine")]
public class FreePlayTests : IDisposable
{
    /// <summary>
    /// Each chord is six MIDI numbers, one per string in index order. A 0 marks a string left out
    /// of the chord: the mute test expects a mark on C's first string, and the strum test expects
    /// that string to print "on 0" without vibrating.
    /// </summary>
    static readonly int[] C = { 0, 48, 52, 55, 60, 64 }, Am = { 0, 45, 52, 57, 60, 64 }, F = { 41, 48, 53, 57, 60, 65 }, G = { 43, 47, 50, 55, 62, 67 };

    /// <summary>
    /// xUnit builds a new instance for every test, and this initializer runs before the constructor
    /// body, so each test empties the folder before StandIn.Reset is pointed at it.
    /// </summary>
    readonly string _dir = DataFolder.Fresh();
    readonly List<string> _printed = new List<string>();

    /// <summary>
    /// Print is hooked before the chord list restarts, so every line the app prints during the test
    /// lands in _printed for Notes() to read.
    /// </summary>
    public FreePlayTests()
    {
        StandIn.Reset(_dir);
        StandIn.Print = _printed.Add;
        HostApp.RestartChordList();
    }

    /// <summary>
    /// Resetting and restarting the chord list again after the test leaves the next test no objects
    /// or chord list from this one.
    /// </summary>
    public void Dispose()
    {
        StandIn.Reset(_dir);
        HostApp.RestartChordList();
    }

    static IMidiChord Chord(int[] notes) => new MidiChord(notes);

    [Fact]
    public void Chord_list_is_seeded_saved_and_never_emptied()
    {
        // The seeded list holds five entries: the empty chord at index 0, then C, Am, F and G. The
        // empty chord starts as the current one.
        var list = SelectedChordsList.DefaultList();
        Assert.True(list.GetPlayableChords()[0].IsEmptyChord());
        Assert.Equal(new[] { "C", "Am", "F", "G" }, list.GetPlayableChords().Skip(1).Select(c => c.ToChord().GetName()));
        Assert.True(list.GetCurrentMidiChord().IsEmptyChord());

        list.SelectChord(Chord(Am));
        Assert.True(list.RemoveChord(Chord(F)));
        // Restarting and fetching DefaultList again proves that the selection and the removal were
        // saved. Empty, C, Am and G remain, so Am sits at index 2.
        HostApp.RestartChordList();
        list = SelectedChordsList.DefaultList();
        Assert.Equal(4, list.GetPlayableChords().Count);
        Assert.True(list.GetCurrentMidiChord().IsEqual(Chord(Am)));
        Assert.Equal(2, list.GetCurrentMidiChordIndex());

        foreach (var chord in new[] { C, Am, G })
            Assert.True(list.RemoveChord(Chord(chord)));
        // Once only the empty chord is left, removing it returns false and the list keeps that one
        // entry.
        Assert.False(list.RemoveChord(MidiChord.EmptyChord()));
        Assert.Single(list.GetPlayableChords());

        list.AddChord(MidiChord.EmptyChord());
        // Even after an empty chord is added, removing one returns false and the current chord is
        // still empty.
        Assert.False(list.RemoveChord(MidiChord.EmptyChord()));
        Assert.True(list.GetCurrentMidiChord().IsEmptyChord());
    }

    [Fact]
    public void A_chord_is_identified_by_its_ChordMap_hash()
    {
        // For every named chord, the hash of its note array must equal both the MidiChord and the
        // Chord hashes. It must also key back into ChordMap.Map to an equal chord, with all six
        // fingers at zero.
        foreach (var row in ChordMap.NameMap)
        {
            var chord = new MidiChord(row.MidiNumbers);
            int hash = ChordMap.GenerateMidiNumbersArrayHash(row.MidiNumbers);
            Assert.Equal(hash, chord.GetHashCode());
            Assert.Equal(hash, chord.ToChord().GetHash());
            Assert.True(ChordMap.Map[hash].MidiChord.IsEqual(chord));
            Assert.Equal(new int[6], chord.ToChord().GetFingers());
            Assert.False(chord.IsEmptyChord() || chord.IsSolo());
            Assert.False(chord.IsEqual(MidiChord.DefaultInvalidChord()));
        }
        Assert.True(MidiChord.EmptyChord().IsEmptyChord());
        // The empty chord is a different value from the default invalid chord, so a check for one
        // does not match the other.
        Assert.False(MidiChord.EmptyChord().IsEqual(MidiChord.DefaultInvalidChord()));
        Assert.False(Chord(C).IsEqual(Chord(Am)));
    }

    [Fact]
    public void Strum_plays_the_current_chord_note_of_each_crossed_string()
    {
        var scene = ShowFreeMode();
        var strings = scene.guitarStrings;
        var list = SelectedChordsList.DefaultList();
        list.SelectChord(Chord(C));

        // A swipe at x 960 from 800 to 280 crosses the strings in index order. The ringing notes
        // are stopped first, then C's six notes play, including the 0 of the first string.
        HostApp.Strum(960, 800, 280);
        Assert.Equal(new[] { "stop", "on 0", "on 48", "on 52", "on 55", "on 60", "on 64" }, Notes());
        // The first string, whose note is 0, gets no oscillation while the five played strings
        // vibrate.
        Assert.Null(StandIn.Get(strings.guitarStrings[0], "_oscillation"));
        Assert.All(strings.guitarStrings.Skip(1), s => Assert.NotNull(StandIn.Get(s, "_oscillation")));
        // One second of run time is enough for every string to settle back to no oscillation.
        StandIn.Run(1f);
        Assert.All(strings.guitarStrings, s => Assert.Null(StandIn.Get(s, "_oscillation")));

        // The same chord rings on; strings come in the direction of the strum.
        HostApp.Strum(960, 280, 800);
        Assert.Equal(new[] { "on 64", "on 60", "on 55", "on 52", "on 48", "on 0" }, Notes());

        // A chord change stops the ringing notes first; a disabled string stays silent.
        list.SelectChord(Chord(G));
        strings.EnabledStringIndexes[2] = false;
        HostApp.Strum(960, 800, 280);
        // With string 2 disabled, G's 50 is skipped, so five notes follow the stop.
        Assert.Equal(new[] { "stop", "on 43", "on 47", "on 55", "on 62", "on 67" }, Notes());

        // Touches outside the strings' band play nothing.
        HostApp.Strum(960, 1000, 900);
        Assert.Empty(Notes());
    }

    [Fact]
    public void Mute_marks_follow_the_current_chord()
    {
        var scene = ShowFreeMode();
        var list = SelectedChordsList.DefaultList();
        // marks gives one character per string: "x" where the string's Mute child is active and
        // "-" elsewhere.
        Func<string> marks = () => string.Concat(scene.guitarStrings.guitarStrings.Select(s => s.transform.Find("Mute").gameObject.activeSelf ? "x" : "-"));

        Assert.Equal("------", marks());
        list.SelectChord(Chord(C));
        // Only C has a 0, at string 0, so only C gets a mark; F has no 0, and the empty chord
        // shows none.
        Assert.Equal("x-----", marks());
        list.SelectChord(Chord(F));
        Assert.Equal("------", marks());
        list.SelectChord(MidiChord.EmptyChord());
        Assert.Equal("------", marks());
    }

    [Fact]
    public void Chord_bar_selects_deselects_and_removes_saved_chords()
    {
        var scene = ShowFreeMode();
        var list = SelectedChordsList.DefaultList();
        var chords = scene.transform.Find("ChordBar/Chords");
        // shown lists the active buttons under ChordBar/Chords by name and brackets the one whose
        // Selected child is active. The empty chord has no button, so four names appear for five
        // entries.
        Func<string> shown = () => string.Join(" ", Enumerable.Range(0, chords.childCount).Select(i => chords.GetChild(i).gameObject)
            .Where(g => g.activeSelf).Select(g => g.transform.Find("Selected").gameObject.activeSelf ? "[" + g.name + "]" : g.name));

        Assert.Equal("C Am F G", shown());
        Assert.Equal("Am", chords.Find("Am/Name").GetComponent<Text>().text);

        Click(chords.Find("Am"));
        Assert.True(list.GetCurrentMidiChord().IsEqual(Chord(Am)));
        Assert.Equal("C [Am] F G", shown());
        HostApp.Strum(960, 800, 280);
        Assert.Equal(new[] { "stop", "on 0", "on 45", "on 52", "on 57", "on 60", "on 64" }, Notes());

        // A second click on the selected chord deselects it, leaving the empty chord current.
        Click(chords.Find("Am"));
        Assert.True(list.GetCurrentMidiChord().IsEmptyChord());
        Assert.Equal("C Am F G", shown());

        Click(chords.Find("F"));
        // Removing another chord leaves F selected, and the list drops from five to four entries.
        Click(chords.Find("C/Remove"));
        Assert.Equal("Am [F] G", shown());
        Assert.Equal(4, list.GetPlayableChords().Count);
        // Removing the selected chord also clears the selection back to the empty chord.
        Click(chords.Find("F/Remove"));
        Assert.Equal("Am G", shown());
        Assert.True(list.GetCurrentMidiChord().IsEmptyChord());
    }

    [Fact]
    public void The_selected_guitar_skin_dresses_the_strings_and_the_choice_is_kept()
    {
        var scene = ShowFreeMode();
        var holder = scene.guitarStrings.guitarHolder;
        // Both helpers read a string's private Image fields by reflection and give null when no
        // sprite is set.
        Func<int, string> sprite = i => ((Image)StandIn.Get(scene.guitarStrings.guitarStrings[i], "_string")).sprite?.name;
        Func<int, string> shadow = i => ((Image)StandIn.Get(scene.guitarStrings.guitarStrings[i], "_shadow")).sprite?.name;

        // String indexes 0 to 5 carry sprites STRING-1 to STRING-6 from the classic bundle.
        Assert.Equal(Enumerable.Range(1, 6).Select(i => "classic/STRING-" + i), Enumerable.Range(0, 6).Select(sprite));
        Assert.Equal("classic/STRING-SHADOW", shadow(3));

        holder.SetSelectedGuitar(holder.allGuitars[1]);
        // The new skin shows only after frames have run, so one second is run before the sprites
        // are read.
        StandIn.Run(1f);
        Assert.Equal("electric/STRING-6", sprite(5));
        Assert.Equal("electric/STRING-SHADOW", shadow(0));
        // A new holder built from the data folder comes up with Electric, which shows the choice
        // was saved.
        Assert.Equal("Electric", GuitarAssets.CreateHolder().selectedGuitar.GuitarName);
    }

    [Fact]
    public void Local_skin_loads_from_both_bundles_and_is_kept()
    {
        var holder = GuitarAssets.CreateHolder();
        var mono = new GameObject("Host").AddComponent<Host>();
        var results = new List<(IGuitarSkin, bool)>();
        var proxy = new GuitarLocalSkinProxy(holder.allGuitars[0], "classic", "classic-slicing", mono);
        proxy.GetSkin((skin, ok) => results.Add((skin, ok)));
        StandIn.Run(1f);
        var loaded = results.Last().Item1;
        Assert.True(results.Last().Item2);
        // The background comes from the classic-slicing bundle and the arpeggio fretboard from the
        // classic bundle, so both bundles were loaded.
        Assert.Equal("classic-slicing/GUITAR-BACKGROUND", loaded.GetGuitarBackground().name);
        Assert.Equal("classic/ARPEGGIOS-FIRST-FRETBOARD", loaded.GetArpeggiosStyleSkin().FirstFretboardSprite.name);
        // A second request hands back the same skin object as the first.
        proxy.GetSkin((skin, ok) => Assert.Same(loaded, skin));
    }

    FreeMode.FreeModeSceneImpl ShowFreeMode()
    {
        var holder = GuitarAssets.CreateHolder();
        var mono = new GameObject("Host").AddComponent<Host>();
        bool skinLoaded = false;
        // The guitar skin is loaded first, waiting up to two seconds of run time for the step to
        // report completion.
        new LaunchFlow.LoadGuitarSkinStep(holder, mono).RunStep(() => skinLoaded = true);
        Assert.True(StandIn.RunUntil(() => skinLoaded, 2f));

        var graphObject = new GameObject("Application");
        // The object is inactive before ApplicationGraph is added, so Unity holds back its Awake.
        // Its static _instance field is then pointed at this object by reflection.
        graphObject.SetActive(false);
        var graph = graphObject.AddComponent<ApplicationGraph>();
        typeof(ApplicationGraph).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, graph);
        var engine = new GameObject("Audio").AddComponent<AudioEngineFactory>().CreateForApp(1, 5, 2);
        bool soundLoaded = false;
        // The classic guitar samples are loaded and awaited for up to five seconds before the
        // engine is handed to the graph.
        engine.GetSamplingSynthUnit().LoadInternal("Guitars/Classic", result => soundLoaded = result.IsSuccess());
        Assert.True(StandIn.RunUntil(() => soundLoaded, 5f));
        graph.musicGamingAudioEngine = engine;

        var scene = FreeModeScreens.Build(new GameObject("Canvas").transform, holder);
        // SetVisible and then OnDidAppear are called, followed by 0.2 seconds of frames, before
        // the scene is returned.
        scene.SetVisible(true);
        scene.OnDidAppear();
        StandIn.Run(0.2f);
        return scene;
    }

    /// <summary>The notes that the audio stand-in printed since the last call; "stop" for all notes off.</summary>
    string[] Notes()
    {
        // Split on spaces, a note-on line's seventh word is the note number, which gives entries
        // like "on 48". Only the track 0 all-notes-off line counts as "stop".
        var notes = _printed.Where(l => l.StartsWith("[audio] note on") || l == "[audio] all notes off track 0")
            .Select(l => l.StartsWith("[audio] all") ? "stop" : "on " + l.Split(' ')[6]).ToArray();
        _printed.Clear();
        return notes;
    }

    static void Click(Transform button)
    {
        button.GetComponent<Button>().onClick.Invoke();
        // One StandIn.Step after the click lets the app react before the test reads the screen.
        StandIn.Step();
    }

    /// <summary>
    /// Host serves only as a MonoBehaviour to add to GameObjects wherever one is needed.
    /// </summary>
    class Host : MonoBehaviour { }
}
