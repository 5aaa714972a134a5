// The chord selector: listing, diagrams, adding and removing chords, the index strip and the chord bar.
using System;
using System.IO;
using System.Linq;
using GuitarHost;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The class is in the shared "engine" collection so it never runs alongside the other app tests.
/// </summary>
[Collection("engine")]
public class ChordSelectorTests : IDisposable
{
    const string Root = "Canvas/ChordsSelector/";
    /// <summary>
    /// These are the notes of the chord added and removed below; the chord bar finds it by the
    /// MidiChord's hash.
    /// </summary>
    static readonly int[] Cm = { 60, 55, 60, 63, 55, 60 };
    readonly string _dir = DataFolder.Fresh();
    HostApp _app;

    public void Dispose()
    {
        _app?.Dispose();
    }

    /// <summary>
    /// Each test starts the app in its own fresh folder and opens the selector from free mode.
    /// </summary>
    HostApp Open()
    {
        _app = HostApp.Start(_dir);
        Assert.True(_app.ReachFreeMode());
        _app.Click("Canvas/FreeMode/ChordsButton");
        return _app;
    }

    GameObject Get(string path) => _app.Find(Root + path);
    string Text(string path) => Get(path).GetComponent<Text>().text;
    /// <summary>
    /// Cells are reused as the table scrolls. CellN is the N-th visible cell, not row N; after a
    /// drag, Cell0 shows a different chord.
    /// </summary>
    string CellName(int i) => Text("Table/Content/Cell" + i + "/Name");
    ChordsSelector Selector => _app.Find("Canvas/ChordsSelector").GetComponent<ChordsSelector>();

    [Fact]
    public void Open_lists_the_chord_table_and_draws_the_first_chord()
    {
        Open();
        Assert.Equal(23, Selector.presenter.numberOfRows());
        Assert.Equal(new[] { "F", "F#", "F#", "G", "F#m", "Am", "Cm", "F#m" }, Enumerable.Range(0, 8).Select(CellName));
        Assert.Equal("F", Text("Drawer/Name"));

        // A 10000 drag goes past the end, so the last five of the 23 rows sit in cells 2 to 6 and
        // Cell7 is left inactive.
        _app.Drag(Root + "Table", 0, 10000);
        Assert.Equal(new[] { "A#", "C", "Am", "F", "G" }, Enumerable.Range(2, 5).Select(CellName));
        Assert.False(Get("Table/Content/Cell7").activeSelf);

        _app.Click(Root + "BackButton");
        Assert.False(Selector.gameObject.activeSelf);
    }

    [Fact]
    public void Tapping_a_chord_draws_it_and_highlights_its_cell()
    {
        Open();
        // After a 1600 drag, Cell3 holds C, and tapping it draws C and colours only that cell as
        // selected.
        _app.Drag(Root + "Table", 0, 1600);
        _app.Click(Root + "Table/Content/Cell3");

        Assert.Equal("C", Text("Drawer/Name"));
        Assert.Equal("1", Text("Drawer/Fret0"));
        Assert.True(Get("Drawer/String0/Cross").activeSelf);
        Assert.False(Get("Drawer/String0/Number").activeSelf);
        Assert.All(Enumerable.Range(1, 5), i => Assert.False(Get("Drawer/String" + i).activeSelf));
        Assert.Equal(Selector.cellSelectedBackgroundColor, Get("Table/Content/Cell3").GetComponent<Image>().color);
        Assert.Equal(Selector.cellBackgroundColor, Get("Table/Content/Cell2").GetComponent<Image>().color);
    }

    [Fact]
    public void The_diagram_shows_fret_numbers_fingers_and_crosses()
    {
        Open();
        var drawer = Selector.chordsDrawer;
        // Rows are compared through the anchorMin.y of the fret label and of the string marker.
        float Row(string path) => ((RectTransform)Get(path).transform).anchorMin.y;

        // A 0 note marks a string not played (cross), and a 0 finger on a sounded string hides
        // that string's marker. The asserts show this low chord uses the top-of-neck sprite with
        // frets numbered from 1.
        drawer.DrawChord(new ChordContainer { MidiChord = new MidiChord(new[] { 0, 48, 52, 55, 60, 64 }), Chord = new Chord { Name = "C", Fingers = new[] { 0, 3, 2, 0, 1, 0 } } });
        Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Enumerable.Range(0, 5).Select(i => Text("Drawer/Fret" + i)));
        Assert.Same(drawer.topGuitarSprite, drawer.backgroundImage.sprite);
        Assert.Equal("3", Text("Drawer/String1/Number"));
        Assert.Equal(Row("Drawer/Fret2"), Row("Drawer/String1"));
        Assert.Equal(Row("Drawer/Fret0"), Row("Drawer/String4"));
        Assert.True(Get("Drawer/String0/Cross").activeSelf);
        Assert.False(Get("Drawer/String3").activeSelf);

        // This higher chord is drawn further up the neck: frets are numbered 5 to 9 on the plain
        // guitar sprite, and a finger on string 3 lands on the second fret row.
        drawer.DrawChord(new ChordContainer { MidiChord = new MidiChord(new[] { 45, 52, 57, 61, 64, 69 }), Chord = new Chord { Name = "A", Fingers = new[] { 1, 3, 4, 2, 1, 1 } } });
        Assert.Equal(new[] { "5", "6", "7", "8", "9" }, Enumerable.Range(0, 5).Select(i => Text("Drawer/Fret" + i)));
        Assert.Same(drawer.guitarSprite, drawer.backgroundImage.sprite);
        Assert.Equal(Row("Drawer/Fret1"), Row("Drawer/String3"));
        Assert.False(Get("Drawer/String0/Cross").activeSelf);
        Assert.True(Get("Drawer/String0/Number").activeSelf);
    }

    [Fact]
    public void Add_and_remove_reach_the_chord_bar_and_the_cells_follow()
    {
        Open();
        var cm = new MidiChord(Cm);
        bool InBar() => _app.Find("Canvas/FreeMode/ChordBar").GetComponent<ChordsUIDisplayer>().displayedChords.Any(c => c.hash == cm.GetHashCode());
        // A 600 drag puts Cm in Cell0. Selecting it shows Add; after adding, Remove replaces Add.
        _app.Drag(Root + "Table", 0, 600);
        Assert.Equal("Cm", CellName(0));
        _app.Click(Root + "Table/Content/Cell0");
        Assert.True(Get("Table/Content/Cell0/AddButton").activeSelf);

        _app.Click(Root + "Table/Content/Cell0/AddButton");
        Assert.Contains(SelectedChordsList.DefaultList().GetPlayableChords(), c => c.IsEqual(cm));
        Assert.True(InBar());
        Assert.False(Get("Table/Content/Cell0/AddButton").activeSelf);
        Assert.True(Get("Table/Content/Cell0/RemoveButton").activeSelf);
        // The chord is checked again after RestartChordList, and after a full restart it is shown
        // with the added colour.
        HostApp.RestartChordList();
        Assert.Contains(SelectedChordsList.DefaultList().GetPlayableChords(), c => c.IsEqual(cm));

        _app.Dispose();
        Open();
        _app.Drag(Root + "Table", 0, 600);
        Assert.Equal(Selector.cellAddedTextColor, Get("Table/Content/Cell0/Name").GetComponent<Text>().color);
        _app.Click(Root + "Table/Content/Cell0/RemoveButton");
        Assert.DoesNotContain(SelectedChordsList.DefaultList().GetPlayableChords(), c => c.IsEqual(cm));
        Assert.False(InBar());
        Assert.False(Get("Table/Content/Cell0/RemoveButton").activeSelf);
        Assert.Equal(Selector.cellTextColor, Get("Table/Content/Cell0/Name").GetComponent<Text>().color);
    }

    [Fact]
    public void The_index_strip_jumps_to_its_chord_and_follows_the_list()
    {
        Open();
        var buttons = Get("Index").GetComponentsInChildren<ChordsFastAccessorButton>();
        Assert.Equal("F G A C D E B", string.Join(" ", buttons.Select(b => b.fastAccessorNameText.text)));
        bool Lit(ChordsFastAccessorButton b) => b.backgroundImage.color.Equals(b.backgroundColorWhenHighlighted);
        // This returns the lit button's index only when exactly one is lit, and -1 otherwise, so a
        // double highlight fails the asserts.
        int Highlighted() => buttons.Count(Lit) == 1 ? Array.FindIndex(buttons, Lit) : -1;
        Assert.Equal(0, Highlighted());

        // After this strum the list starts at Cm and the strip lights C (index 3). A further 500
        // drag reaches Dm and lights D, and dragging back past the top lights F again.
        HostApp.Strum(1000, 890 - 350, 890 - 350);
        Assert.Equal("Cm", CellName(0));
        Assert.Equal(3, Highlighted());

        _app.Drag(Root + "Table", 0, 500);
        Assert.Equal("Dm", CellName(0));
        Assert.Equal(4, Highlighted());
        _app.Drag(Root + "Table", 0, -10000);
        Assert.Equal(0, Highlighted());
    }

    [Fact]
    public void Tapping_a_chord_of_the_chord_bar_jumps_the_list_to_it()
    {
        Open();
        // Tapping Am in the chord bar draws it and scrolls the list so Am is Cell4, which is
        // coloured as selected.
        _app.Click("Canvas/FreeMode/ChordBar/Chords/Am");
        Assert.Equal("Am", Text("Drawer/Name"));
        Assert.Equal("Am", CellName(4));
        Assert.Equal(Selector.cellSelectedBackgroundColor, Get("Table/Content/Cell4").GetComponent<Image>().color);
    }
}
