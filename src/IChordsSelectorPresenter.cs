/// <summary>
/// Declares an empty marker interface for the chord selector presenter.
/// </summary>
public interface IChordsSelectorPresenter
{
}
