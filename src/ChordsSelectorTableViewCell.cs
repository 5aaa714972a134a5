/*
 * Table cell that forwards its select, add and remove button clicks as events carrying itself, so
 * handlers can ask the cell for its row. It also exposes the setters the presenter uses to paint
 * the chord name, colors and button visibility. Each click method raises its event only when a
 * handler is attached.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChordsSelectorTableViewCell : TableViewCell, IChordsSelectorTableViewCell
{
    public Image backgroundImage;
    public Text chordNameText;
    public Button addButton;
    public Button removeButton;

    // Redirection to Presenter
    public delegate void OnSelectEvent(IChordsSelectorTableViewCell cell);
    public delegate void OnAddEvent(IChordsSelectorTableViewCell cell);
    public delegate void OnRemoveEvent(IChordsSelectorTableViewCell cell);

    public event OnSelectEvent OnSelect;
    public event OnAddEvent OnAdd;
    public event OnRemoveEvent OnRemove;
 
 
    public void onSelectButtonClick()
    {
        if (OnSelect != null)
        {
            OnSelect.Invoke(this);
        }
    }

    public void onAddButtonClick()
    {
        if (OnAdd != null)
        {
            OnAdd.Invoke(this);
        }
    }
    

    public void onRemoveButtonClick()
    {
        if (OnRemove != null)
        {
            OnRemove.Invoke(this);
        }
    }

    // Redirection to UIElement
    public void SetChordName(string name)
    {
        chordNameText.text = name;
    }

    public void SetChordNameColor(Color color)
    {
        chordNameText.color = color;
    }

    public void SetBackgroundImageColor(Color color)
    {
        backgroundImage.color = color;
    }

    /// <summary>
    /// Hiding deactivates the button's whole game object, so it neither renders nor receives
    /// clicks.
    /// </summary>
    public void SetAddButtonVisibility(bool visible)
    {
        addButton.gameObject.SetActive(visible);
    }

    public void SetRemoveButtonVisibility(bool visible)
    {
        removeButton.gameObject.SetActive(visible);
    }
}
