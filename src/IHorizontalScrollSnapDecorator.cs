using UnityEngine;

public interface IHorizontalScrollSnapDecorator
{
    /// <summary>
    /// Screen index and the value from GetCurrentPage are expected to share a scale.
    /// </summary>
    void GoToScreen(int screenIndex);
    int GetCurrentPage();

    void UpdateLayout();
}
