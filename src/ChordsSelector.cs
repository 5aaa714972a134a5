/*
 * Scene-side holder for the chord selector view. It references the table, shortcut column, chord
 * diagram and backgrounds, and serves the cell colors to the presenter through the provider
 * getters. Start builds a ChordsSelectorPresenter from every ChordMap entry that is neither solo
 * nor empty, with a default list of six selected chords. OnEnable and OnDisable switch a blur
 * material on the three backgrounds according to the quality option, and manage the handler that
 * feeds the screen texture into that material.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GuitarApplication;
using JetBrains.Annotations;

// Parameters and pointer to the different objects inside the chord selector view
public class ChordsSelector : MonoBehaviour, IChordSelectionCellUIValuesProvider
{
    public TableView tableView;
    public ChordsFastAccessor chordsfastAccessor;
    public ChordsDrawer chordsDrawer;
    public BRAROTIA.Guitar.FreeMode.SelectCordsControl selectCordsControl;

    // Material for use with blur
    public Material cellBackgroundBlurMaterial;

    public Image chordsSelectorTableBackground;
    public Image chordsFastAccessorBackground;
    public Image chordsDrawerBackground;



    [Space(10)]
    [Header("Color")]
    public Color cellBackgroundColor;
    public Color cellSelectedBackgroundColor;

    public Color cellSelectedTextColor;
    public Color cellTextColor;
    public Color cellAddedTextColor;

    public Color GetCellBackgroundColor() { return cellBackgroundColor; }
    public Color GetCellSelectedBackgroundColor() { return cellSelectedBackgroundColor; }
    public Color GetCellSelectedTextColor() { return cellSelectedTextColor; }
    public Color GetCellTextColor() { return cellTextColor; }
    public Color GetCellAddedTextColor() { return cellAddedTextColor; }


    public ChordsSelectorPresenter presenter { get; private set; }

    private OnCameraBlurRenderImage _blurRenderHandler;

    // Use this for initialization
    void Start ()
    {
        // The presenter constructor draws allChords[0] at once, so the filtered chord array must
        // not be empty. Until Start runs, presenter is null.
        presenter = new ChordsSelectorPresenter(ChordMap.Map.Values.
            Where(c => !c.Chord.IsSolo && !c.Chord.IsEmptyChord())
            .Select(c => (IChordContainer)c).ToArray(), SelectedChordsList.DefaultList(6), selectCordsControl, tableView, chordsDrawer, this,
            chordsfastAccessor, ApplicationGraph.GetApplicationRouter());
    }

    // Called when the gameObject containing this script is enabled
    private void OnEnable()
    {
        // Setting UI with current quality settings
        BRAROTIA.Guitar.Quality.QualityManager qualityManager = ApplicationGraph.GetQualityManager();
        if (qualityManager.GetQualityOption() != BRAROTIA.Guitar.Quality.QualityOption.NoBlur)
        {
            this.chordsSelectorTableBackground.material = this.cellBackgroundBlurMaterial;
            this.chordsFastAccessorBackground.material = this.cellBackgroundBlurMaterial;
            this.chordsDrawerBackground.material = this.cellBackgroundBlurMaterial;
            // The id is looked up once per enable and captured by the handler below, so the lambda
            // does no lookup per frame.
            int screenTextureId = Shader.PropertyToID("_ScreenTexture");
            GuitarApplication.ApplicationRouter applicationRouter = ApplicationGraph.GetApplicationRouter();
            // The handler is added on each enable and removed on disable.
            _blurRenderHandler = (originalTex, blurTex, blurActive) =>
            {
                // All three backgrounds share this one material, so a single SetTexture updates
                // them all at once.
                this.cellBackgroundBlurMaterial.SetTexture(screenTextureId, blurActive ? blurTex : originalTex);
            };
            applicationRouter.GetBlurObject().cameraBlur.onCameraBlurRenderImage += _blurRenderHandler;
        }
        else
        {
            // With NoBlur no handler is subscribed, so _blurRenderHandler stays null and OnDisable
            // has nothing to remove.
            this.chordsSelectorTableBackground.material = null;
            this.chordsFastAccessorBackground.material = null;
            this.chordsDrawerBackground.material = null;
        }
    }

    private void OnDisable()
    {
        if (_blurRenderHandler != null)
        {
            ApplicationGraph.GetApplicationRouter().GetBlurObject().cameraBlur.onCameraBlurRenderImage -= _blurRenderHandler;
            // The field is cleared so a later disable without a new subscription does not try to
            // remove the handler again.
            _blurRenderHandler = null;
        }
    }

    [UsedImplicitly]
    public void OnBackButtonClick()
    {
        // Throws if the click arrives before Start has created the presenter.
        this.presenter.OnBackButtonClick();
    }
}
