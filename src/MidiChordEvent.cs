/// <summary>
/// The chord of a song from its time on, until the next chord event.
/// </summary>
public class MidiChordEvent
{
    public MidiChord MidiChord;
    public float time;
}
