/*
 * Each call rebuilds the row of chord buttons. It destroys the buttons made by the previous call
 * and instantiates one ChordUI per given chord under the container, unselected and active. The
 * displayed list is exposed read-only so callers can reach the current buttons.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds one ChordUI per chord in a row, replacing the ones shown before.
/// </summary>
public class ChordsUIDisplayer : MonoBehaviour
{
    [SerializeField] private ChordUI _chordUIPrefab = null;
    [SerializeField] private Transform _container = null;

    private readonly List<ChordUI> _displayedChords = new List<ChordUI>();

    public IEnumerable<ChordUI> displayedChords
    {
        get { return _displayedChords; }
    }

    public void SetChordsToDisplay(IChord[] chords)
    {
        foreach (ChordUI chordUI in _displayedChords)
        {
            // Destroy takes effect only at the end of the frame, so the old button is hidden first
            // to keep it from showing beside the new ones until then.
            chordUI.gameObject.SetActive(false);
            Destroy(chordUI.gameObject);
        }
        _displayedChords.Clear();

        foreach (IChord chord in chords)
        {
            ChordUI chordUI = Instantiate(_chordUIPrefab, _container);
            chordUI.gameObject.name = chord.GetName();
            chordUI.SetChord(chord);
            chordUI.SetSelected(false);
            chordUI.gameObject.SetActive(true);
            _displayedChords.Add(chordUI);
        }
    }
}
