/*
 * Binds one guitar to one picker cell: it fills in the name, the picture and a status label with
 * an icon, and turns a cell tap into a selection. The status depends on whether the guitar is
 * premium and whether the in-app manager reports a subscription. A tap is handed to the selection
 * handler, which decides whether the guitar becomes the choice before it is loaded.
 */
using Utils;
using Store;
using GuitarApplication;
using BRAROTIA.Audio;
using UnityEngine;

public interface IGuitarCellPresenter
{
    void SetGuitar(IGuitar guitar);
    void UpdateUI();
}

public interface IGuitarSelectionHandler
{
    bool HandleGuitarSelection(IGuitar guitar);
    void CloseAndLoadGuitarIfNeeded();
    IGuitar GetPreSelectedGuitar();
}

public class GuitarCellPresenter : IGuitarCellPresenter
{
    public const string freeStatusText = "FREE";
    public const string lockStatusText = "PREMIUM";
    public const string unlockStatusText = "UNLOCKED";

    public GuitarCellPresenter(IGuitarCell cell, IGuitarSelectionHandler cellClickHandler, InAppManager inAppManager)
    {
        Precondition.CheckNotNull(cell);
        Precondition.CheckNotNull(cellClickHandler);
        Precondition.CheckNotNull(inAppManager);

        this.cell = cell;
        this.cellClickHandler = cellClickHandler;
        this.inAppManager = inAppManager;
        
        // The click is wired before any guitar is set; OnCellClick ignores taps until SetGuitar
        // has run.
        cell.onCellClick += OnCellClick;
    }

    public IGuitarCell cell { get; private set; }
    public IGuitar guitar { get; private set; }
    public IGuitarSelectionHandler cellClickHandler { get; private set; }
    public InAppManager inAppManager { get; private set; }

    public void SetGuitar(IGuitar guitar)
    {
        Precondition.CheckNotNull(guitar);

        this.guitar = guitar;
        UpdateUI();
    }

    /// <summary>
    /// Three outcomes: a free guitar shows FREE with the unlocked icon; a premium guitar shows
    /// UNLOCKED with that icon when subscribed, and PREMIUM with the premium icon otherwise.
    /// </summary>
    public void UpdateUI()
    {
        // UpdateUI is also reached from in-app events, which can come before a guitar is set.
        if (guitar == null)
            return;

        cell.SetGuitarName(guitar.GuitarName);
        cell.SetGuitarSprite(guitar.GuitarSelectionCellImage);

        if (guitar.IsPremium)
        {
            if (inAppManager.IsSubscribe())
            {
                cell.SetStatusText(unlockStatusText);
                cell.SetVisibleIcon(GuitarCellIcon.Unlocked);
            }
            else
            {
                cell.SetStatusText(lockStatusText);
                cell.SetVisibleIcon(GuitarCellIcon.Premium);
            }
        }
        else
        {
            cell.SetStatusText(freeStatusText);
            cell.SetVisibleIcon(GuitarCellIcon.Unlocked);
        }
    }

    private void OnCellClick()
    {
        // A tap in the list selects at once: the guitar loads as soon as it becomes the choice.
        if (guitar != null && cellClickHandler.HandleGuitarSelection(guitar))
        {
            // Loading runs only when the handler reports that the selection was accepted.
            cellClickHandler.CloseAndLoadGuitarIfNeeded();
        }
    }
}
