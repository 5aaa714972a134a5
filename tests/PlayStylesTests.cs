// Play styles: the user settings, the arpeggios screen (notes, labels, neck slider, hand) and the chords screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRAROTIA.Audio;
using BRAROTIA.Guitar.GuitarStyle;
using GuitarHost;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests in the same xUnit collection never run in parallel, and StandIn is used through static
/// members here, so tests that share it are kept in order.
/// </summary>
[Collection("engine")]
public class PlayStylesTests : IDisposable
{
    /// <summary>
    /// Scene paths end with a slash so child names can be appended directly; Active trims that
    /// slash before looking the object up.
    /// </summary>
    const string Config = "Canvas/GuitarConfiguration/";
    const string Arpeggios = "Canvas/FreeMode/PlayStyles/ArpeggiosScreen/";
    const string Chords = "Canvas/FreeMode/PlayStyles/ChordsScreen/";
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own data folder, and
    /// settings saved there survive a Launch within that test.
    /// </summary>
    readonly string _dir = DataFolder.Fresh();
    HostApp _app;

    public void Dispose()
    {
        _app?.Dispose();
        StandIn.Reset(_dir);
    }

    /// <summary>
    /// Disposing any running app first makes a second call in one test a restart over the same
    /// folder, which is how the tests check that settings are kept. After free mode is reached, the
    /// guitar button opens the configuration and play screens.
    /// </summary>
    void Launch()
    {
        _app?.Dispose();
        _app = HostApp.Start(_dir);
        Assert.True(_app.ReachFreeMode());
        _app.Click("Canvas/FreeMode/GuitarButton");
    }

    /// <summary>
    /// activeInHierarchy is false when a parent is inactive, so a screen under a hidden parent
    /// counts as hidden.
    /// </summary>
    bool Active(string path) => _app.Find(path.TrimEnd('/')).activeInHierarchy;

    /// <summary>
    /// Cells are searched with inactive children included and picked by their order under the fret
    /// object. For example, Cell(3, 2) is the third note cell under Fret3.
    /// </summary>
    ArpeggiosNoteCell Cell(int fret, int stringIndex) =>
        _app.Find(Arpeggios + "Background/Neck/Fret" + fret).GetComponentsInChildren<ArpeggiosNoteCell>(true)[stringIndex];

    float X(string path) => _app.Find(path).transform.localPosition.x;

    [Fact]
    public void Style_and_hand_switch_the_play_screen_mirror_it_and_are_kept()
    {
        Launch();
        Assert.True(Active(Chords));
        Assert.False(Active(Arpeggios));

        _app.Click(Config + "ArpeggiosButton");
        _app.Click(Config + "LeftHandButton");
        Assert.False(Active(Chords));
        Assert.True(Active(Arpeggios));
        // Left hand turns the arpeggios background 180 degrees about Y. The HUD aligns left, and
        // the slider background and note-name labels get an x scale of -1.
        Assert.Equal(180f, _app.Find(Arpeggios + "Background").transform.rotation.eulerAngles.y, 3);
        Assert.Equal(TextAnchor.MiddleLeft, _app.Find(Arpeggios + "Hud").GetComponent<HorizontalLayoutGroup>().childAlignment);
        Assert.Equal(-1f, _app.Find(Arpeggios + "Hud/NeckSlider/Background").transform.localScale.x);
        Assert.Equal(-1f, Cell(3, 2).transform.Find("Feedback/Name").localScale.x);

        // The restart shows arpeggios and the mirrored labels without any click, so both the style
        // and the hand were read back from the data folder.
        Launch();
        Assert.True(Active(Arpeggios));
        Assert.False(Active(Chords));
        Assert.Equal(-1f, Cell(0, 0).transform.Find("Feedback/Name").localScale.x);
        _app.Click(Config + "RightHandButton");
        _app.Click(Config + "ChordsButton");
        Assert.Equal(1f, Cell(0, 0).transform.Find("Feedback/Name").localScale.x);
        Assert.True(Active(Chords));
    }

    [Fact]
    public void An_arpeggio_cell_plays_its_open_string_plus_fret_and_shows_the_note_name()
    {
        Launch();
        _app.Click(Config + "ArpeggiosButton");
        // These are the open-string MIDI notes from string 0 to string 5. A cell plays open[s] +
        // fret, so string 2 at fret 3 gives 50 + 3 = 53.
        int[] open = { 40, 45, 50, 55, 59, 64 };
        for (int s = 0; s < 6; s++)
        {
            // Clearing the output on each pass makes Contains see only the note of the string just
            // pressed.
            _app.Output.Clear();
            ((IPointerDownHandler)Cell(3, s)).OnPointerDown(new PointerEventData());
            Assert.Contains($"[audio] note on track 0 note {open[s] + 3} velocity 63", _app.Output);
            // The private _oscillation field of the matching GuitarString must be set once its
            // cell is pressed.
            Assert.NotNull(StandIn.Get(_app.Find(Arpeggios + "Background/Strings/String" + s).GetComponent<GuitarString>(), "_oscillation"));
            ((IPointerUpHandler)Cell(3, s)).OnPointerUp(new PointerEventData());
        }
        // Note 53 is F3 when 60 is C4, so the label shows "f" and "3" with the third character
        // empty. Cell(2, 0) is 40 + 2 = 42, F#2, so its second character is the sharp sprite.
        var name = Cell(3, 2).transform.Find("Feedback/Name");
        Assert.Equal("f", name.Find("Char1").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("3", name.Find("Char2").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Null(name.Find("Char3").GetComponent<SpriteRenderer>().sprite);
        Assert.Equal("sharp", Cell(2, 0).transform.Find("Feedback/Name/Char2").GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void Engine_releases_the_note_still_sounding_on_the_same_string_only()
    {
        var synth = new RecordingSynth();
        var engine = new ArpeggiosEngine(synth);
        // Trace: (0,3) turns on 43 and (1,0) turns on 45. Then (0,5) first turns off 43, still
        // sounding on string 0, and turns on 45, even though string 1 also holds 45. Finally
        // (5,12) turns on 64 + 12 = 76.
        engine.Play(0, 3);
        engine.Play(1, 0);
        engine.Play(0, 5);
        engine.Play(5, 12);
        Assert.Equal(new[] { "on 43", "on 45", "off 43", "on 45", "on 76" }, synth.Events);
        // A string index past 5 and a negative fret are both rejected with ArgumentException.
        Assert.Throws<ArgumentException>(() => engine.Play(6, 0));
        Assert.Throws<ArgumentException>(() => engine.Play(0, -1));
    }

    [Fact]
    public void Neck_slider_stays_within_its_limits_and_reverses_for_a_left_hand()
    {
        Launch();
        _app.Click(Config + "ArpeggiosButton");
        const string slider = Arpeggios + "Hud/NeckSlider", handle = slider + "/Handle", neck = Arpeggios + "Background/Neck";
        // With the right hand the handle starts at -280, the neck's zero position.
        Assert.Equal(-280f, X(handle));

        _app.Drag(handle, 5000, 0);
        Assert.Equal(280f, X(handle));
        // The handle is clamped to ±280. The neck moves by -16 × (handle + 280) / 560, so 280
        // gives -16, 0 gives -8 and -280 gives 0.
        Assert.Equal(-16f, X(neck), 3);

        _app.Pointer("enter", slider);
        _app.Drag(handle, -280, 0);
        Assert.Equal(0f, X(handle));
        Assert.Equal(-8f, X(neck), 3);
        _app.Drag(handle, -5000, 0);
        Assert.Equal(-280f, X(handle));
        Assert.Equal(0f, X(neck), 3);

        _app.Click(Config + "LeftHandButton");
        // With the left hand the slider is reversed: the same neck position 0 puts the handle at
        // 280. Handle 140 gives -16 × (280 − 140) / 560 = -4.
        Assert.Equal(280f, X(handle));
        _app.Drag(handle, -140, 0);
        Assert.Equal(140f, X(handle));
        Assert.Equal(-4f, X(neck), 3);
        // After the pointer exits the slider, a drag leaves the handle where it was.
        _app.Pointer("exit", slider);
        _app.Drag(handle, -100, 0);
        Assert.Equal(140f, X(handle));
    }

    [Fact]
    public void A_chords_string_cell_plays_the_current_chords_note_once_per_touch()
    {
        Launch();
        // The chord is set on the default selected-chords list, and the chords screen plays its
        // notes by string index; index 0 holds 0.
        SelectedChordsList.DefaultList().SelectChord(new MidiChord(new[] { 0, 48, 52, 55, 60, 64 }));
        _app.Output.Clear();
        _app.Pointer("enter", Chords + "String1");
        _app.Pointer("down", Chords + "String1");
        _app.Pointer("down", Chords + "String0");
        // Enter plus down on String1 yields a single note, 48, and the down on String0, whose
        // chord entry is 0, adds none.
        Assert.Equal(new[] { "[audio] note on track 0 note 48 velocity 63" }, _app.Output.Where(l => l.Contains("note on")));
        _app.Pointer("up", Chords + "String1");
        _app.Pointer("down", Chords + "String5");
        _app.Pointer("down", Chords + "String1");
        // After the up, a new down on String1 sounds again. Together with 64 from String5, that
        // gives three notes.
        Assert.Equal(3, _app.Output.Count(l => l.Contains("note on")));
        Assert.Contains("[audio] note on track 0 note 64 velocity 63", _app.Output);
    }

    [Fact]
    public void User_settings_are_kept_across_restart_and_raise_events()
    {
        // Resetting the folder removes any saved file, so a new instance reports the defaults:
        // right-handed and chords.
        StandIn.Reset(_dir);
        var settings = new UserSettings();
        Assert.Equal(UserSettings.GameOrientation.RightHanded, settings.GetGameOrientation());
        Assert.Equal(UserSettings.GuitarStyle.Chords, settings.GetGuitarStyle());
        var events = new List<object>();
        settings.GameOrientationChanged += o => events.Add(o);
        settings.GuitarStyleChanged += s => events.Add(s);
        settings.SetGameOrientation(UserSettings.GameOrientation.LeftHanded);
        settings.SetGuitarStyle(UserSettings.GuitarStyle.Arpeggios);
        // Each setter raises its own event with the new value, in the order the setters were
        // called.
        Assert.Equal(new object[] { UserSettings.GameOrientation.LeftHanded, UserSettings.GuitarStyle.Arpeggios }, events);

        settings = new UserSettings();
        Assert.Equal(UserSettings.GameOrientation.LeftHanded, settings.GetGameOrientation());
        Assert.Equal(UserSettings.GuitarStyle.Arpeggios, settings.GetGuitarStyle());

        // A file whose content the settings do not recognise falls back to both defaults.
        File.WriteAllText(Path.Combine(_dir, "UserSettings.txt"), "Sideways\n");
        settings = new UserSettings();
        Assert.Equal(UserSettings.GameOrientation.RightHanded, settings.GetGameOrientation());
        Assert.Equal(UserSettings.GuitarStyle.Chords, settings.GetGuitarStyle());
    }

    /// <summary>
    /// Only note numbers are recorded, as "on N" or "off N"; loading and stopping do nothing.
    /// </summary>
    sealed class RecordingSynth : SamplingSynthUnit
    {
        public readonly List<string> Events = new List<string>();
        public void NoteOn(int trackIndex, int noteNumber, int velocity) => Events.Add("on " + noteNumber);
        public void NoteOff(int trackIndex, int noteNumber) => Events.Add("off " + noteNumber);
        public void LoadInternal(string path, Action<LoadingResult> completion) { }
        public void StopAllNotes(bool clearAudio) { }
    }
}
