/// <summary>
/// One row of the chord table. A row built from a name and MIDI numbers alone has one zero finger
/// per string.
/// </summary>
public class ChordNameCorrespondance
{
    public string Name;
    public int[] MidiNumbers;
    public bool IsSolo;
    public int[] Fingers;
    public string key;
    public string suffix;

    public ChordNameCorrespondance()
    {
    }

    public ChordNameCorrespondance(string name, params int[] midiNumbers)
    {
        Name = name;
        MidiNumbers = midiNumbers;
        Fingers = new int[midiNumbers.Length];
    }
}
