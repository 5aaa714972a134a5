using System;
using UnityEngine;

namespace GuitarApplication
{
    public delegate void OnCameraBlurRenderImage(RenderTexture originalTex, RenderTexture blurTex, bool blurActive);

    /// <summary>
    /// The router's blur object: the camera effect that blurred backgrounds read.
    /// </summary>
    [Serializable]
    public class BlurObject
    {
        public CameraBlur cameraBlur;
    }

    /// <summary>
    /// A camera post-effect: every frame it hands out the plain and the blurred screen, and whether
    /// the blur is on.
    /// </summary>
    public class CameraBlur : MonoBehaviour
    {
        public event OnCameraBlurRenderImage onCameraBlurRenderImage;

        public bool blurActive = true;

        private RenderTexture _originalTex;
        private RenderTexture _blurTex;

        private void Awake()
        {
            _originalTex = new RenderTexture(Screen.width, Screen.height, 24);
            _blurTex = new RenderTexture(Screen.width / 4, Screen.height / 4, 0);
        }

        private void Update()
        {
            onCameraBlurRenderImage?.Invoke(_originalTex, _blurTex, blurActive);
        }
    }
}
