/// <summary>
/// Something the player has to do in a song: a strum or a single-string stroke.
/// </summary>
public interface IUserAction
{
}
