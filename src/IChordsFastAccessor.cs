/// <summary>
/// Declares shortcut buttons that report a chosen chord id and highlight the button of the top
/// chord.
/// </summary>
public delegate void OnFastAccessorSelectChord(int chordId);

public interface IChordsFastAccessor
{
    event OnFastAccessorSelectChord onFastAccessorSelect;
    void updateHighlightedButton(int topDisplayChordId);
}
