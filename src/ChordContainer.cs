/// <summary>
/// Pairs a named chord with its MIDI chord and exposes both through a read-only interface.
/// </summary>
public interface IChordContainer
{
    IChord GetChord();
    IMidiChord GetMidiChord();
}

public class ChordContainer : IChordContainer
{
    public MidiChord MidiChord { get; set; }
    public Chord Chord { get; set; }

    public IChord GetChord()
    {
        return Chord;
    }

    public IMidiChord GetMidiChord()
    {
        return MidiChord;
    }
}
