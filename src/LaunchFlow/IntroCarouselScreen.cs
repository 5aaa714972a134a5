/*
 * Show activates only the variant page whose index equals the kind's numeric value and stores the
 * close callback. Close hides the screen and fires that callback once.
 */
using System;
using AssetBundles;
using UnityEngine;
using UnityEngine.UI;

namespace LaunchFlow
{
    /// <summary>
    /// The intro carousel: one page per variant, in the order of IntroCarouselRessourceKind. The
    /// close button ends it.
    /// </summary>
    public class IntroCarouselScreen : MonoBehaviour
    {
        [SerializeField] private GameObject[] _variants = null;
        [SerializeField] private Button _closeButton = null;

        private Action _onClosed;

        private void Awake()
        {
            _closeButton.onClick.AddListener(Close);
        }

        public void Show(IntroCarouselRessourceKind kind, Action onClosed)
        {
            _onClosed = onClosed;
            for (var i = 0; i < _variants.Length; i++)
            {
                // A kind whose value lies past the end of the array activates no page and raises
                // no error.
                _variants[i].SetActive(i == (int) kind);
            }
            gameObject.SetActive(true);
            Debug.Log("Intro carousel " + kind);
        }

        private void Close()
        {
            gameObject.SetActive(false);
            // The callback is cleared before it is invoked, so a second close, or a close without
            // a prior Show, invokes nothing.
            var onClosed = _onClosed;
            _onClosed = null;
            if (onClosed != null)
            {
                onClosed();
            }
        }
    }
}
