/// <summary>
/// Event wrapping a MidiNote, starting at the note's time, with its track and string index; the
/// parser sets the string index to -1 when the pitch is not in the chord.
/// </summary>
public class MusicNoteMidiEvent : MidiEvent
{
    public MusicNoteMidiEvent(MidiNote midiNote, int trackIndex, int stringIndex) : base(midiNote.time)
    {
        MidiNote = midiNote;
        TrackIndex = trackIndex;
        StringIndex = stringIndex;
    }

    public readonly MidiNote MidiNote;
    public readonly int TrackIndex;
    public readonly int StringIndex;
}
