/*
 * Shows the playable chords of the shared SelectedChordsList as chord UI elements and turns
 * touches on them into selection changes. Start takes the shared list, builds the display and
 * highlights the current chord. It then subscribes to the list, so later list changes rebuild the
 * display and later selection changes move the highlight. Touching the selected chord selects the
 * empty chord instead, and a remove button removes its chord from the list.
 */
using System;
using System.Linq;
using UnityEngine;

namespace BRAROTIA.Guitar.FreeMode
{
    [RequireComponent(typeof(ChordsUIDisplayer))]
    public class SelectCordsControl : MonoBehaviour, ISelectCordsControl
    {
        public event Action<IMidiChord> OnSelectedUITouched;

        private ChordsUIDisplayer _chordDisplayer;

        /// <summary>
        /// Elements whose touch events are subscribed here, kept so that StopDetectingTouches can
        /// unsubscribe the same instances.
        /// </summary>
        private ChordUI[] observedChordUIs;

        public SelectedChordsList selectedChords { get; private set; }

        /// <summary>
        /// Read in RefreshDetectableChord to show or hide each remove button, so a change takes
        /// effect on the next refresh.
        /// </summary>
        public bool removeButtonsEnabled = false;

        private void Start()
        {
            selectedChords = SelectedChordsList.DefaultList();
            _chordDisplayer = GetComponent<ChordsUIDisplayer>();

            // The display must be built first, because SetSelectedChordUI walks the displayed
            // chords.
            RefreshDetectableChord();
            SetSelectedChordUI(selectedChords.GetCurrentMidiChord());

            selectedChords.OnSelectedChordChanged += OnSelectedChordChanged;
            selectedChords.OnSelectedChordsListChanged += OnSelectedChordsListChanged;
        }

        /// <summary>
        /// The shared list outlives this control, so its handlers are removed here.
        /// </summary>
        private void OnDestroy()
        {
            if (selectedChords != null)
            {
                selectedChords.OnSelectedChordChanged -= OnSelectedChordChanged;
                selectedChords.OnSelectedChordsListChanged -= OnSelectedChordsListChanged;
            }
        }

        public void RefreshDetectableChord()
        {
            // Empty chords are filtered out, so the empty entry stored in the list never appears
            // as a chord element.
            _chordDisplayer.SetChordsToDisplay(selectedChords.GetPlayableChords()
                                                .Where(c => !c.IsEmptyChord())
                                                .Select(c => c.ToChord())
                                                .ToArray());
            // Handlers are removed from the previous elements before the new set is subscribed.
            // ToArray forces the Select projection to run once, here.
            StopDetectingTouches();
            observedChordUIs = _chordDisplayer.displayedChords
                .Select(c =>
                    {
                        c.OnChordUITouchedDelegate += OnChordUITouched;
                        c.OnRemoveButtonTouchedDelegate += OnRemoveButtonTouched;
                        c.removeButton.gameObject.SetActive(removeButtonsEnabled);
                        return c;
                    }
                )
                .ToArray();
        }

        public void StopDetectingTouches()
        {
            if (observedChordUIs != null)
            {
                foreach (ChordUI chordUI in observedChordUIs)
                {
                    chordUI.OnChordUITouchedDelegate -= OnChordUITouched;
                    chordUI.OnRemoveButtonTouchedDelegate -= OnRemoveButtonTouched;
                }
            }
        }

        private void OnChordUITouched(ChordUI sender)
        {
            // Finds the touched chord in ChordMap.Map by the element's hash.
            MidiChord midiChord = ChordMap.Map[sender.hash].MidiChord ;

            // Touching the chord that is already selected deselects it by selecting the empty
            // chord. The event still reports the touched chord, not the empty one.
            if (midiChord.IsEqual(selectedChords.GetCurrentMidiChord())){
                selectedChords.SelectChord(MidiChord.EmptyChord());
            } else {
                selectedChords.SelectChord(midiChord);
            }
            OnSelectedUITouched?.Invoke(midiChord);
        }

        private void OnRemoveButtonTouched(ChordUI sender) {
            MidiChord midiChord = ChordMap.Map[sender.hash].MidiChord;
            selectedChords.RemoveChord(midiChord);
        }

        private void SetSelectedChordUI(IMidiChord midiChord) {
            // An element is highlighted only when its hash equals the chord's GetHashCode, so
            // every other element is cleared.
            int hash = midiChord.GetHashCode();
            foreach (ChordUI chord in _chordDisplayer.displayedChords) {
                chord.SetSelected(hash == chord.hash);
            }
        }

        private void OnSelectedChordChanged(ISelectedChord sender, IMidiChord chord)
        {
            SetSelectedChordUI(chord);
        }

        private void OnSelectedChordsListChanged(IChordsList list) {
            // Rebinding creates the element set anew, so the highlight has to be reapplied
            // afterwards.
            RefreshDetectableChord();
            SetSelectedChordUI(selectedChords.GetCurrentMidiChord());
        }
    }
}
