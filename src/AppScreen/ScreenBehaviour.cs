using UnityEngine;

namespace AppScreen
{
    public enum ScreenTransitionOrientation
    {
        Bottom
    }

    /// <summary>
    /// Shows and hides the screen root; the slide side of the transition is logged.
    /// </summary>
    public abstract class ScreenBehaviour : MonoBehaviour
    {
        [SerializeField] private GameObject _screenRoot = null;

        protected void Show(ScreenTransitionOrientation o)
        {
            Debug.Log(name + " slides in from " + o);
            _screenRoot.SetActive(true);
        }

        protected void Hide(ScreenTransitionOrientation o)
        {
            Debug.Log(name + " slides out to " + o);
            _screenRoot.SetActive(false);
        }
    }
}
