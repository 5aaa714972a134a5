/*
 * A MIDI chord's identity rests on ChordMap's hash of its number array: equality, the solo and
 * empty checks, and the table lookup all go through GetHashCode.
 */
using System;

[Serializable]
public class MidiChord : IMidiChord
{
    /// <summary>
    /// The array is stored as given, not copied, so changes the caller makes to it later change the
    /// chord's hash.
    /// </summary>
    public int[] MidiNumbers;

    public MidiChord(int[] midiNumbers)
    {
        MidiNumbers = midiNumbers;
    }

    public static MidiChord EmptyChord()
    {
        return new MidiChord(ChordMap.emptyChordMidiNumbers);
    }

    /// <summary>
    /// No string holds a note, so its hash matches no real chord.
    /// </summary>
    public static IMidiChord DefaultInvalidChord()
    {
        return new MidiChord(new int[0]);
    }

    public int[] GetMidiNumbers()
    {
        return MidiNumbers;
    }

    public bool IsSolo()
    {
        ChordContainer container;
        // A chord missing from ChordMap counts as not solo.
        return ChordMap.Map.TryGetValue(GetHashCode(), out container) && container.Chord.IsSolo;
    }

    public bool IsEmptyChord()
    {
        return GetHashCode() == ChordMap.emptyChordMidiNumbersHash;
    }

    public bool IsEqual(IMidiChord other)
    {
        return other != null && GetHashCode() == other.GetHashCode();
    }

    public IChord ToChord()
    {
        return ChordMap.ChordFromMidi(this);
    }

    public override int GetHashCode()
    {
        return ChordMap.GenerateMidiNumbersArrayHash(MidiNumbers);
    }
}
