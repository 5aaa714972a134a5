/// <summary>
/// One MIDI number per string, 0 for a muted string. GetHashCode is the ChordMap key of the note set.
/// </summary>
public interface IMidiChord
{
    int[] GetMidiNumbers();
    bool IsSolo();
    bool IsEmptyChord();
    bool IsEqual(IMidiChord other);
    IChord ToChord();
}
