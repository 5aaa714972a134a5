/// <summary>
/// User action carrying the single MIDI note event that was struck.
/// </summary>
public class StrockUserAction : IUserAction
{
    public MusicNoteMidiEvent note;
}
