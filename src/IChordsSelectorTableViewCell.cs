/*
 * A chord selector table cell that raises select, add and remove events and lets a caller set its
 * name, its colors and the visibility of its add and remove buttons.
 */
using UnityEngine;

public interface IChordsSelectorTableViewCell : ITableViewCell
{
    event ChordsSelectorTableViewCell.OnSelectEvent OnSelect;
    event ChordsSelectorTableViewCell.OnAddEvent OnAdd;
    event ChordsSelectorTableViewCell.OnRemoveEvent OnRemove;

    void SetChordName(string name);
    void SetChordNameColor(Color color);
    void SetBackgroundImageColor(Color color);
    void SetAddButtonVisibility(bool visible);
    void SetRemoveButtonVisibility(bool visible);
}
