/// <summary>
/// User action for a strum: the note events hit and its direction.
/// </summary>
public class StrumUserAction : IUserAction
{
    public enum Orientation
    {
        Down,
        Up
    }

    public MusicNoteMidiEvent[] notes;
    public Orientation orientation;
}
