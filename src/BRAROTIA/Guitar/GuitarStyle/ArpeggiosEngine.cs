/*
 * Turns a string and fret into a sampled note on channel 0, keeping at most one sounding note per
 * string, so each new note on a string first stops the one it replaces.
 */
using System;
using BRAROTIA.Audio;

namespace BRAROTIA.Guitar.GuitarStyle
{
    public class ArpeggiosEngine
    {
        private readonly SamplingSynthUnit _samplingSynth;
        /// <summary>
        /// Last note started on each of the six strings, with -1 meaning none yet.
        /// </summary>
        private readonly int[] _lastNotePerStrings;

        public ArpeggiosEngine(SamplingSynthUnit samplingSynth)
        {
            _samplingSynth = samplingSynth;
            _lastNotePerStrings = new[] {-1, -1, -1, -1, -1, -1};
        }

        public void Play(int stringIndex, int fretIndex)
        {
            if (stringIndex < 0 || stringIndex > 5)
                throw new ArgumentException("String index must be in range [0,5]");

            if (fretIndex < 0)
                throw new ArgumentException("Fret index must be positive");

            var lastNote = _lastNotePerStrings[stringIndex];
            if (lastNote != -1) _samplingSynth.NoteOff(0, lastNote);

            var noteNumber = GetNoteNumber(stringIndex, fretIndex);
            _lastNotePerStrings[stringIndex] = noteNumber;
            _samplingSynth.NoteOn(0, noteNumber, 63);
        }

        /// <summary>
        /// Adds the fret to the base value for the string; a base of 40 at fret 3 gives 43.
        /// </summary>
        private static int GetNoteNumber(int stringIndex, int fretIndex)
        {
            var emptyChordMidiNumber = ChordsDrawer.midiEmptyRef[stringIndex];
            return emptyChordMidiNumber + fretIndex;
        }
    }
}
