/// <summary>
/// Declares a chord's name, its finger layout and its ChordMap key.
/// </summary>
public interface IChord
{
    string GetName();
    int[] GetFingers();
    int GetHash();
}
