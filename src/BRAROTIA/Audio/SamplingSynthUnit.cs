/*
 * Sampling synth that loads an instrument from a resource directory, then plays and releases notes
 * on each track.
 */
using System;

namespace BRAROTIA.Audio
{
    public interface SamplingSynthUnit
    {
        void LoadInternal(string resourceDirectoryPath, Action<LoadingResult> completion);
        void NoteOn(int trackIndex, int noteNumber, int velocity);
        void NoteOff(int trackIndex, int noteNumber);
        void StopAllNotes(bool clearAudio);
    }
}
