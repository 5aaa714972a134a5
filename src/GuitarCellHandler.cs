/*
 * Unity view for the guitar picker: a horizontal snap-scrolling list with one cell per guitar and
 * a page indicator. Start builds the presenter with this component as both the page-count view and
 * the cell factory. It then runs the setup in order: Initialize creates the cells, OnViewDidStart
 * lays out and scrolls to the selected guitar, and OnViewDidAppear starts the preview. After that,
 * enable and disable start and stop the preview, and scroll-snap selection changes are forwarded
 * to the presenter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;
using Utils;
using GuitarApplication;
using BRAROTIA.Audio;


public interface IGuitarCellHandler
{
    void SetupNbPage(int nbPage);
}

public interface IGuitarCellInstantiator
{
    IGuitarCell InstantiateCell();
}

public class GuitarCellHandler : MonoBehaviour, IGuitarCellHandler, IGuitarCellInstantiator
{
    public GuitarHolder guitarHolder = null;
    public GuitarCell guitarCellPrefab = null;
    public HorizontalScrollSnap scrollSnap = null;
    public PageViewIndicator pageViewIndicator = null;
    public Camera UICamera = null;

    public GuitarCellHandlerPresenter presenter = null;


    public IGuitarCell InstantiateCell()
    {
        // Cells are parented to this object's transform and share the UI camera.
        GuitarCell instance = Instantiate(guitarCellPrefab, transform);
        instance.UICamera = UICamera;

        return instance;
    }

    public void SetupNbPage(int nbPage)
    {
        pageViewIndicator.initializeWithNbPages(nbPage);
    }

    // Use this for initialization
    void Start()
    {
        HorizontalScrollSnapDecorator horizontalScrollSnapDecorator = new HorizontalScrollSnapDecorator(scrollSnap);

        ApplicationGraph applicationGraph = GuitarApplication.ApplicationGraph.Get();

        presenter = new GuitarCellHandlerPresenter(
            this, 
            guitarHolder, 
            horizontalScrollSnapDecorator,
            ApplicationGraph.GetApplicationRouter(),
            ApplicationGraph.GetInappManager(),
            applicationGraph.musicGamingAudioEngine.GetSamplingSynthUnit(),
            this,
            new GuitarPreviewPlayer(applicationGraph.musicGamingAudioEngine.GetMultiPlayerUnit().GetPlayer(0))
            );

        presenter.Initialize();
        presenter.OnViewDidStart();

        // Fake setup the HorizontalScrollSnap because setup do not call OnViewDidAppear when GameObject is not active
        presenter.OnViewDidAppear();

        StartCoroutine(AddScrollSnapListenerRoutine());
    }

    void OnEnable()
    {
        // Null on the first enable, because Unity calls OnEnable before Start; Start covers that
        // case itself.
        if (presenter != null)
            presenter.OnViewDidAppear();
    }

    void OnDisable()
    {
        // Null when disabled before Start has made the presenter.
        if (presenter != null)
            presenter.OnViewDidDisappear();
    }

    IEnumerator AddScrollSnapListenerRoutine()
    {
        // The selection listener is added only after a 0.1 second delay, so selection-end events
        // raised before then are not forwarded.
        yield return new WaitForSeconds(0.1f);
        scrollSnap.OnSelectionChangeEndEvent.AddListener(OnSelectionChangeEnd);
    }

    private void OnSelectionChangeEnd(int index)
    {
        presenter.OnSelectionChangeEnd(index);
    }
}
