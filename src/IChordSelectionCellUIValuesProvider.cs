/*
 * Supplies the background and text colors of chord selection cells in their normal, selected and
 * added states.
 */
using UnityEngine;

public interface IChordSelectionCellUIValuesProvider
{
    Color GetCellBackgroundColor();
    Color GetCellSelectedBackgroundColor();
    Color GetCellSelectedTextColor();
    Color GetCellTextColor();
    Color GetCellAddedTextColor();
}
