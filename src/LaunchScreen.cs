/*
 * On Awake, sets the image's sprite to the LAUNCHSCREEN sprite loaded from Resources.
 */
using UnityEngine;
using UnityEngine.UI;

public class LaunchScreen : MonoBehaviour
{
    public InterfaceIdiomEditor interfaceIdiomEditor;
    public Image image;

    void Awake()
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        image.sprite = Resources.Load<Sprite>("LAUNCHSCREEN");
    }
}
