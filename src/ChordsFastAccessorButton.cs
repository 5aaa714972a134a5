/*
 * Holds a shortcut's chord id and label, plus a button view that shows the label and switches
 * between a normal and a highlighted pair of background and text colors.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class FastAccessorDescriptor
{
    public int ChordId;
    public string fastAccessorName;
}


public class ChordsFastAccessorButton : MonoBehaviour
{
    /// <summary>
    /// Stays null until updateWithDescriptor runs. ChordsFastAccessor reads its ChordId, and it
    /// calls that method right after instantiating each button.
    /// </summary>
    [HideInInspector]
    public FastAccessorDescriptor descriptor { get; private set;  }

    public Text fastAccessorNameText;
    public Image backgroundImage;
    public Color backgroundColor;
    public Color textColor;
    public Color backgroundColorWhenHighlighted;
    public Color textColorWhenHighlighted;


    public void updateWithDescriptor(FastAccessorDescriptor descriptor)
    {
        this.descriptor = descriptor;

        fastAccessorNameText.text = descriptor.fastAccessorName;
    }

    public void highlighted()
    {
        backgroundImage.color = backgroundColorWhenHighlighted;
        fastAccessorNameText.color = textColorWhenHighlighted;
    }

    public void unhighlighted()
    {
        backgroundImage.color = backgroundColor;
        fastAccessorNameText.color = textColor;
    }
}
