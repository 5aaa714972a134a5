/// <summary>
/// Pedal on or off event at a given time and track, with the default priority of zero.
/// </summary>
public class MusicPedalMidiEvent : MidiEvent
{
    public MusicPedalMidiEvent(float time, bool onOffValue, int trackIndex) : base(time)
    {
        OnOffValue = onOffValue;
        TrackIndex = trackIndex;
    }

    public bool OnOffValue;
    public int TrackIndex;
}
