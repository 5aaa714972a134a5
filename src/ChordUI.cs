using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A chord-name button of the chord bar with a remove cross; it highlights when selected.
/// </summary>
public class ChordUI : MonoBehaviour
{
    public delegate void OnChordUITouched(ChordUI sender);
    public delegate void OnRemoveButtonTouched(ChordUI sender);

    public event OnChordUITouched OnChordUITouchedDelegate;
    public event OnRemoveButtonTouched OnRemoveButtonTouchedDelegate;

    public Button chordButton = null;
    public Button removeButton = null;
    public Text chordName = null;
    public GameObject selectedIndicator = null;

    /// <summary>
    /// The ChordMap key of the chord shown, set at run time.
    /// </summary>
    public int hash;

    private void Awake()
    {
        chordButton.onClick.AddListener(OnChordButtonClicked);
        removeButton.onClick.AddListener(OnRemoveButtonClicked);
    }

    public void SetChord(IChord chord)
    {
        hash = chord.GetHash();
        chordName.text = chord.GetName();
    }

    public void SetSelected(bool selected)
    {
        selectedIndicator.SetActive(selected);
    }

    private void OnChordButtonClicked()
    {
        if (OnChordUITouchedDelegate != null) OnChordUITouchedDelegate(this);
    }

    private void OnRemoveButtonClicked()
    {
        if (OnRemoveButtonTouchedDelegate != null) OnRemoveButtonTouchedDelegate(this);
    }
}
