/*
 * Shows the chords of a six-slot selection as touchable chord UIs and keeps the selection and the
 * highlighted UI in step. Start builds the default list, fills the displayer and subscribes to the
 * list's two change events. A list change rebuilds the UIs, while a selection change only moves
 * the highlight. Touching a chord UI toggles it as the current chord and raises
 * OnSelectedUITouched. Its remove button takes the chord out of the list, which in turn triggers
 * the rebuild.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using Newtonsoft.Json;

namespace FreeMode
{
    [RequireComponent(typeof(ChordsUIDisplayer))]
    public class SelectCordsControl : MonoBehaviour, ISelectCordsControl
    {
        public bool removeButtonsEnabled = false;

        private ChordsUIDisplayer _chordDisplayer;

        /// <summary>
        /// UIs whose touch delegates this control is subscribed to, kept so StopDetectingTouches
        /// can unsubscribe exactly these; null until the first refresh.
        /// </summary>
        private ChordUI[] observedChordUIs = null;

        public SelectedChordsList selectedChords { get; private set; }

        public event Action<IMidiChord> OnSelectedUITouched;


        void Start()
        {
            selectedChords = SelectedChordsList.DefaultList(6);
            _chordDisplayer = GetComponent<ChordsUIDisplayer>();

            RefreshDetectableChord();
            SetSelectedChordUI(selectedChords.GetCurrentMidiChord());

            selectedChords.OnSelectedChordChanged += OnSelectedChordChanged;
            selectedChords.OnSelectedChordsListChanged += OnSelectedChordsListChanged;
        }

        public void RefreshDetectableChord()
        {
            // Empty chord slots are filtered out, so only real chords get a UI.
            _chordDisplayer.SetChordsToDisplay(selectedChords.GetPlayableChords()
                                   .Where(c => !c.IsEmptyChord())
                                   .Select(p => p.ToChord()).ToArray());

            // The old UIs are released before the new ones are subscribed, so no UI ends up wired
            // to the handlers twice.
            StopDetectingTouches();
            // The subscriptions run inside a lazy Select; the ToArray below forces them once for
            // each displayed UI.
            observedChordUIs = _chordDisplayer.displayedChords.Select(c =>
            {
                c.OnChordUITouchedDelegate += OnChordUITouched;
                c.OnRemoveButtonTouchedDelegate += OnRemoveButtonTouched;
                c.removeButton.gameObject.SetActive(removeButtonsEnabled);
                return c;
            }).ToArray();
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

            // The UI's hash is the key into ChordMap, the same value SetSelectedChordUI compares
            // with the chord's GetHashCode.
            MidiChord midiChord = ChordMap.Map[sender.hash].MidiChord;

            // Touching the already selected chord deselects it by selecting the empty chord; the
            // event below still reports the touched chord in both cases.
            if (midiChord.IsEqual(selectedChords.GetCurrentMidiChord()))
            {
                selectedChords.SelectChord(MidiChord.EmptyChord());
            }
            else
            {
                selectedChords.SelectChord(midiChord);
            }

            if (OnSelectedUITouched != null)
            {
                OnSelectedUITouched(midiChord);
            }
        }

        private void OnRemoveButtonTouched(ChordUI sender)
        {
            MidiChord midiChord = ChordMap.Map[sender.hash].MidiChord;
            selectedChords.RemoveChord(midiChord);
        }


        private void SetSelectedChordUI(IMidiChord midiChord)
        {
            // Highlights each UI whose hash equals the chord's hash and clears the highlight on
            // the rest.
            int hash = midiChord.GetHashCode();
            foreach (ChordUI chordUI in _chordDisplayer.displayedChords)
            {
                chordUI.SetSelected(hash == chordUI.hash);
            }
        }

        private void OnSelectedChordChanged(ISelectedChord sender, IMidiChord chord)
        {
            SetSelectedChordUI(chord);
        }

        private void OnSelectedChordsListChanged(IChordsList list)
        {
            RefreshDetectableChord();

            SetSelectedChordUI(selectedChords.GetCurrentMidiChord());
        }
    }
}
