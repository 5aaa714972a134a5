using BRAROTIA.Audio;
using UnityEngine;

namespace BRAROTIA.Guitar.GuitarStyle
{
    /// <summary>
    /// The chords screen's strings: each string cell touched plays the current chord's note for
    /// that string, as GuitarStrings does for a strum.
    /// </summary>
    public class ChordsStrings : MonoBehaviour
    {
        [SerializeField] private ChordsStringCell[] _stringCells;

        private ICurrentChordProvider _chordProvider;
        private IMidiChord _previousChord;
        private SamplingSynthUnit _samplingSynth;

        private void Awake()
        {
            _samplingSynth = GuitarApplication.ApplicationGraph.GetMusicGamingAudioEngine().GetSamplingSynthUnit();
        }

        private void OnEnable()
        {
            foreach (var cell in _stringCells)
            {
                cell.OnStringTouchedDelegate += HandleStringTouched;
            }
        }

        private void OnDisable()
        {
            foreach (var cell in _stringCells)
            {
                cell.OnStringTouchedDelegate -= HandleStringTouched;
            }
        }

        public void SetupChordProvider(ICurrentChordProvider provider)
        {
            _chordProvider = provider;
            // An invalid chord makes the first touch after a provider change stop held notes.
            _previousChord = MidiChord.DefaultInvalidChord();
        }

        private void HandleStringTouched(GuitarString touchedString, int stringIndex)
        {
            if (_chordProvider == null)
                return;

            IMidiChord midiChord = _chordProvider.GetCurrentMidiChord();
            int midiNumber = midiChord.GetMidiNumbers()[stringIndex];
            // A 0 in a solo chord is the open string.
            if (midiNumber == 0 && midiChord.IsSolo())
            {
                midiNumber = ChordsDrawer.midiEmptyRef[stringIndex];
            }

            if (!midiChord.IsEqual(_previousChord))
            {
                _samplingSynth.StopAllNotes(true);
                _previousChord = midiChord;
            }

            // A muted string (0) sounds nothing and does not move.
            if (midiNumber == 0)
                return;
            _samplingSynth.NoteOn(0, midiNumber, 63);
            touchedString.StartOscillation();
        }
    }
}
