/*
 * References to one string marker's transform, finger-number text and mute cross image.
 */
using UnityEngine;
using UnityEngine.UI;


public class StringFingerIndicator : MonoBehaviour
{
    public RectTransform rectTransform;
    public Text numberText;
    public Image crossImage;
}
