/*
 * Coordinates the chord selector. It owns the full chord array and the current selection index,
 * acts as the table view's delegate, and keeps the chord diagram, shortcut column and free-mode
 * chord list in step. The constructor wires the table, draws the chord at index 0 and subscribes
 * to shortcut, selected-chord-bar and list-change events. Cell buttons change either the selection
 * or the free-mode list. Every change ends with reloadVisibleCells, so
 * configureTableViewCellAtIndex repaints each visible row's colors and add/remove buttons from the
 * current state rather than patching a single cell.
 */
using System;
using System.Linq;
using UnityEngine;
using GuitarApplication;

// presenter. he can be access by presenter.
public class ChordsSelectorPresenter : IChordsSelectorPresenter, TableViewDelegate
{
    public IChordContainer[] allChords { get; private set; }
    public IChordsList freeModeChords { get; private set; }

    public BRAROTIA.Guitar.FreeMode.ISelectCordsControl selectCordsControl { get; private set; }
    public ITableView tableView { get; private set; }
    public IChordsDrawer chordsDrawer { get; private set; }
    public IChordSelectionCellUIValuesProvider UIValuesProvider { get; private set; }
    public IChordsFastAccessor chordsfastAccessor { get; private set; }

    public ApplicationRouter router { get; private set; }

    /// <summary>
    /// Index into allChords of the chord shown in the diagram and painted as selected; it starts at
    /// 0.
    /// </summary>
    private int _selectedChordIndex;

    public ChordsSelectorPresenter(IChordContainer[] allChords,
        IChordsList freeModeChords,
        BRAROTIA.Guitar.FreeMode.ISelectCordsControl selectCordsControl,
        ITableView tableView,
        IChordsDrawer chordsDrawer,
        IChordSelectionCellUIValuesProvider UIValuesProvider,
        IChordsFastAccessor chordsfastAccessor,
        ApplicationRouter router)
    {
        Utils.Precondition.CheckNotNull(allChords);
        Utils.Precondition.CheckNotNull(freeModeChords);
        Utils.Precondition.CheckNotNull(selectCordsControl);
        Utils.Precondition.CheckNotNull(tableView);
        Utils.Precondition.CheckNotNull(chordsDrawer);
        Utils.Precondition.CheckNotNull(UIValuesProvider);
        Utils.Precondition.CheckNotNull(chordsfastAccessor);
        Utils.Precondition.CheckNotNull(router);

        this.allChords = allChords;
        this.freeModeChords = freeModeChords;
        this.selectCordsControl = selectCordsControl;
        this.tableView = tableView;
        this.chordsDrawer = chordsDrawer;
        this.UIValuesProvider = UIValuesProvider;
        this.chordsfastAccessor = chordsfastAccessor;
        this.router = router;

        _selectedChordIndex = 0;


        // association de delegate
        tableView.tableViewDelegate = this;

        // initialise tableview
        tableView.startTableView();

        // draw current cell
        chordsDrawer.DrawChord(allChords[_selectedChordIndex]);

        // The shortcut column reports ChordId values, which are used directly as row indexes in
        // OnFastAccessorSelectChord.
        chordsfastAccessor.onFastAccessorSelect += OnFastAccessorSelectChord;
        selectCordsControl.OnSelectedUITouched += OnSelectedUITouched;
        freeModeChords.OnSelectedChordsListChanged += OnSelectedChordsListChanged;
    }

    // tableview implementation

    public int numberOfRows()
    {
        return allChords.Length;
    }

    public void configureTableViewCellAtIndex(ITableViewCell cell, int index)
    {
        // charge la bonne cell
        var csCell = cell as IChordsSelectorTableViewCell;

        // Cells of any other type are left as they are.
        if (csCell == null) return;

        // obtient la donnée demandée
        var chordInfo = allChords[index];

        // update la cell
        csCell.SetChordName(chordInfo.GetChord().GetName());

        // unregister
        csCell.OnSelect -= onSelect;
        // Removing the handlers before adding them keeps exactly one subscription each when a cell
        // is configured again. Without the removal, one click on a reused cell would call onAdd
        // several times.
        csCell.OnAdd -= onAdd;
        csCell.OnRemove -= onRemove;

        // Register les differents button
        csCell.OnSelect += onSelect;
        csCell.OnAdd += onAdd;
        csCell.OnRemove += onRemove;

        // ajout ou pas?
        var isAddedToFreeModeChords = freeModeChords.GetPlayableChords().Any(c => chordInfo.GetMidiChord().IsEqual(c));

        // selection de la case
        if (_selectedChordIndex == index)
        {
            // Selected row: add shows only when the chord is not yet in the list, and remove only
            // when it is, so exactly one of the two is visible.
            csCell.SetBackgroundImageColor(UIValuesProvider.GetCellSelectedBackgroundColor());
            csCell.SetChordNameColor(UIValuesProvider.GetCellSelectedTextColor());

            csCell.SetAddButtonVisibility(!isAddedToFreeModeChords);
            csCell.SetRemoveButtonVisibility(isAddedToFreeModeChords);
        }
        else
        {
            // Unselected rows never show add. They show remove and the "added" text color only
            // when the chord is already in the free-mode list.
            csCell.SetBackgroundImageColor(UIValuesProvider.GetCellBackgroundColor());
            csCell.SetChordNameColor(isAddedToFreeModeChords ? UIValuesProvider.GetCellAddedTextColor() : UIValuesProvider.GetCellTextColor());
            csCell.SetAddButtonVisibility(false);
            csCell.SetRemoveButtonVisibility(isAddedToFreeModeChords);
        }
    }

    public void topCellIndexChange(int topCellIndex)
    {
        // The top row index is passed on as a chord id, which the shortcut column compares against
        // each button's ChordId.
        chordsfastAccessor.updateHighlightedButton(topCellIndex);
    }


    // listen to cell event.
    public void onSelect(IChordsSelectorTableViewCell cell)
    {
        // The index comes from the cell itself. Reloading afterwards moves the selection colors
        // and buttons from the old row to this one.
        _selectedChordIndex = cell.GetCellIndex();
        chordsDrawer.DrawChord(allChords[_selectedChordIndex]);

        tableView.reloadVisibleCells();
    }

    public void onAdd(IChordsSelectorTableViewCell cell)
    {
        // Adding does not change the selection. The reload shows the remove button and hides add
        // on this row.
        freeModeChords.AddChord(allChords[cell.GetCellIndex()].GetMidiChord());

        tableView.reloadVisibleCells();
    }

    public void onRemove(IChordsSelectorTableViewCell cell)
    {
        freeModeChords.RemoveChord(allChords[cell.GetCellIndex()].GetMidiChord());

        tableView.reloadVisibleCells();
    }

    public void OnBackButtonClick()
    {
        // Free mode chordsVC
        router.RouteToFreeModeFromChordSelector();
    }

    // listen to fast accessor events
    private void OnFastAccessorSelectChord(int chordId)
    {
        tableView.jumpToRow(chordId);
    }

    // listen to selected info view cell events
    private void OnSelectedUITouched(IMidiChord chord)
    {
        // Chords that ChordsSelector filtered out, such as solo or empty ones, are not in
        // allChords and give -1, so the touch is ignored.
        var index = Array.FindIndex(allChords, c => c.GetMidiChord().IsEqual(chord));

        if (index == -1) return;
        
        // The table scrolls first. The reload at the end then repaints rows with the new selection
        // index.
        tableView.jumpToRow(index);

        // set the selected chord
        _selectedChordIndex = index;

        // redraw the chord drawing part
        chordsDrawer.DrawChord(allChords[_selectedChordIndex]);

        // reload the cell below
        tableView.reloadVisibleCells();
    }

    /// <summary>
    /// The list argument is not read; any change just repaints the visible rows.
    /// </summary>
    private void OnSelectedChordsListChanged(IChordsList list)
    {
        // Reload the cells to update "added to play list" informations
        tableView.reloadVisibleCells();
    }
}
