/// <summary>
/// Declares drawing a chord from a container holding its named and MIDI forms.
/// </summary>
public interface IChordsDrawer
{
    void DrawChord(IChordContainer chord);
}
