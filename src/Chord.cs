/// <summary>
/// A named chord of the chord table; Hash is its ChordMap key.
/// </summary>
public class Chord : IChord
{
    public int Hash { get; set; }
    public string Name { get; set; }
    public bool IsSolo { get; set; }
    public int[] Fingers { get; set; }
    public string Key { get; set; }
    public string Suffix { get; set; }

    public string GetName()
    {
        return Name;
    }

    public int[] GetFingers()
    {
        return Fingers;
    }

    public int GetHash()
    {
        return Hash;
    }

    public bool IsEmptyChord()
    {
        return Hash == ChordMap.emptyChordMidiNumbersHash;
    }
}
