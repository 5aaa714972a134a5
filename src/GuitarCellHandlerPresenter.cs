/*
 * Presenter behind the guitar picker, reaching its views only through small interfaces. It creates
 * one cell presenter per guitar in the holder, in list order, so page index and guitar index
 * match, and tells the view how many pages to show. Each cell gets its own selection handler
 * sharing the router, in-app manager, synth and holder. A sound preview plays for whichever guitar
 * is on screen when the view appears or a scroll settles, and stops when the view disappears.
 * Every cell is refreshed when an in-app purchase is locked or unlocked.
 */
using System.Linq;
using Utils;
using GuitarApplication;
using BRAROTIA.Audio;
using UnityEngine;
using Store;
using UnityEngine.UI.Extensions;


/// <summary>
/// Wraps the scroll snap so the presenter can be driven without a Unity component.
/// </summary>
public interface IHorizontalScrollSnapDecorator
{
    int GetCurrentPage();

    void GoToScreen(int screenIndex);

    void UpdateLayout();
}

public interface IGuitarCellHandlerPresenter
{
    /// <summary>
    /// Must run before the view callbacks and in-app events, which read cellPresenters.
    /// </summary>
    void Initialize(IGuitarCellPresenterInstantiator presenterInstantiator);

    void OnViewDidStart();

    void OnViewDidAppear();

    void OnViewDidDisappear();
}

public interface IGuitarCellPresenterInstantiator
{
    IGuitarCellPresenter InstantiatePresenter( IGuitar guitar);
}

public class GuitarCellHandlerPresenter : IGuitarCellPresenterInstantiator
{
    /// <summary>
    /// Every dependency is checked for null up front.
    /// </summary>
    public GuitarCellHandlerPresenter
        (
            IGuitarCellHandler guitarCellHandler, 
            IGuitarHolder guitarHolder, 
            IHorizontalScrollSnapDecorator horizontalScrollSnap,
            ApplicationRouter router,
            InAppManager inAppManager,
            SamplingSynthUnit samplingSynth,
            IGuitarCellInstantiator cellInstantiator,
            IGuitarPreviewPlayer previewPlayer
        )
    {
        Precondition.CheckNotNull(guitarCellHandler);
        Precondition.CheckNotNull(guitarHolder);
        Precondition.CheckNotNull(horizontalScrollSnap);
        Precondition.CheckNotNull(router);
        Precondition.CheckNotNull(inAppManager);
        Precondition.CheckNotNull(samplingSynth);
        Precondition.CheckNotNull(cellInstantiator);
        Precondition.CheckNotNull(previewPlayer);

        this.guitarCellHandler = guitarCellHandler;
        this.guitarHolder = guitarHolder;
        this.horizontalScrollSnap = horizontalScrollSnap;
        this.router = router;
        this.inAppManager = inAppManager;
        this.samplingSynth = samplingSynth;
        this.cellInstantiator = cellInstantiator;
        this.previewPlayer = previewPlayer;
    }

    public IGuitarCellHandler guitarCellHandler { get; private set; }

    public IGuitarHolder guitarHolder { get; private set; }
    public IHorizontalScrollSnapDecorator horizontalScrollSnap { get; private set; }
    public ApplicationRouter router { get; private set; }
    public InAppManager inAppManager { get; private set; }
    public SamplingSynthUnit samplingSynth { get; private set; }
    public IGuitarCellInstantiator cellInstantiator { get; private set; }
    public IGuitarPreviewPlayer previewPlayer { get; private set; }

    public IGuitarCellPresenter[] cellPresenters { get; private set; }

    public void Initialize(IGuitarCellPresenterInstantiator presenterInstantiator)
    {
        // One presenter and one cell per guitar; for example, four guitars give four cells and a
        // four-page indicator.
        cellPresenters = guitarHolder.allGuitars.Select(c => presenterInstantiator.InstantiatePresenter(c)).ToArray();
        guitarCellHandler.SetupNbPage( cellPresenters.Length );

        inAppManager.OnInAppsUnlockedDelegate += OnInAppsUnlocked;
        inAppManager.OnInAppsLockedDelegate   += OnInAppsLocked;
    }

    public void Initialize()
    {
        // Uses this class as its own presenter factory, which creates real cells through
        // cellInstantiator.
        Initialize(this);
    }

    public void OnViewDidStart()
    {
        horizontalScrollSnap.UpdateLayout();

        // Move to preselected guitar
        MoveToInitialCell();
    }

    public void OnViewDidAppear()
    {
        // The page index is used as the guitar index, which holds because the cells were created
        // in allGuitars order.
        previewPlayer.PlayPreviewForGuitar(guitarHolder.allGuitars[horizontalScrollSnap.GetCurrentPage()]);
    }

    public void OnViewDidDisappear()
    {
        previewPlayer.StopPreview();
    }

    public IGuitarCellPresenter InstantiatePresenter(IGuitar guitar)
    {
        IGuitarCell cell = cellInstantiator.InstantiateCell();

        // Each cell gets its own selection handler and error displayer.
        GuitarSelectionHandler handler = new GuitarSelectionHandler(router, inAppManager, samplingSynth, guitarHolder, new ErrorDisplayer());

        GuitarCellPresenter cellPresenter = new GuitarCellPresenter(cell, handler, inAppManager);
        cellPresenter.SetGuitar(guitar);

        return cellPresenter;
    }

    public void OnSelectionChangeEnd(int index)
    {
        previewPlayer.PlayPreviewForGuitar(guitarHolder.allGuitars[index]);
    }

    /// <summary>
    /// Lock and unlock both redraw every cell, since the status of any premium guitar may change.
    /// </summary>
    private void OnInAppsUnlocked(string inappId)
    {
        foreach (IGuitarCellPresenter cell in cellPresenters)
        {
            cell.UpdateUI();
        }
    }

    private void OnInAppsLocked(string inappId)
    {
        foreach (IGuitarCellPresenter cell in cellPresenters)
        {
            cell.UpdateUI();
        }
    }

    private void MoveToInitialCell()
    {
        // With no selected guitar, the list opens on the first page.
        if (guitarHolder.selectedGuitar != null)
        {
            horizontalScrollSnap.GoToScreen(guitarHolder.allGuitars.IndexOf(guitarHolder.selectedGuitar));
        }
        else
        {
            horizontalScrollSnap.GoToScreen(0);
        }
    }
}


public class HorizontalScrollSnapDecorator : IHorizontalScrollSnapDecorator
{
    public HorizontalScrollSnapDecorator(HorizontalScrollSnap horizontalScrollSnap)
    {
        Precondition.CheckNotNull(horizontalScrollSnap);

        this.horizontalScrollSnap = horizontalScrollSnap;
    }

    public HorizontalScrollSnap horizontalScrollSnap { get; private set; }

    public int GetCurrentPage()
    {
        return horizontalScrollSnap.CurrentPage;
    }

    public void GoToScreen(int screenIndex)
    {
        horizontalScrollSnap.GoToScreen(screenIndex);
    }

    public void UpdateLayout()
    {
        horizontalScrollSnap.UpdateLayout();
    }
}
