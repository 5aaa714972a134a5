public interface IChordsSelectorPresenter
{
    void OnBackButtonClick();
}
