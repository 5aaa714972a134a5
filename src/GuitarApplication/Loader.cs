using UnityEngine;

namespace GuitarApplication
{
    /// <summary>
    /// The loading indicator of ApplicationLoadingScene, shown while MainScene loads.
    /// </summary>
    public class Loader : MonoBehaviour
    {
        [SerializeField] private GameObject _display = null;

        public void SetDisplay(bool display)
        {
            _display.SetActive(display);
            Debug.Log(display ? "Loader shown" : "Loader hidden");
        }
    }
}
