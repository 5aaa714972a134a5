/*
 * Declares the chord-list contracts: a provider of the current MIDI chord with a change event and
 * a mute-display flag, an editable list of playable chords that announces changes, and a source of
 * selected-chord change events.
 */
using System;
using System.Collections.Generic;

public interface ICurrentChordProvider
{
    event Action<ICurrentChordProvider, IMidiChord> OnCurrentChordDidChange;
    IMidiChord GetCurrentMidiChord();
    bool GetIsMuteRepresentationEnabled();
}

public interface IChordsList
{
    event Action<IChordsList> OnSelectedChordsListChanged;
    List<IMidiChord> GetPlayableChords();
    void AddChord(IMidiChord chord);
    bool RemoveChord(IMidiChord chord);
}

public interface ISelectedChord
{
    event Action<ISelectedChord, IMidiChord> OnSelectedChordChanged;
}
