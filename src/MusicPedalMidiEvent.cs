/// <summary>
/// Uses the default priority 0 when ordered against events at the same time.
/// </summary>
public class MusicPedalMidiEvent : MidiEvent
{
    public MusicPedalMidiEvent(float time, bool onOffValue, int track) : base(time)
    {
        OnOffValue = onOffValue;
        trackIDX = track;
    }

    public bool OnOffValue;
    public int trackIDX;
}
