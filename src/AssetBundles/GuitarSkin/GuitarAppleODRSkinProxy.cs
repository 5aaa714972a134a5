using System;
using UnityEngine;

namespace AssetBundles.GuitarSkin
{
    /// <summary>
    /// Skin held in Apple on-demand resources. They exist on iOS only, so on this Android build the
    /// load reports failure.
    /// </summary>
    public class GuitarAppleODRSkinProxy : IGuitarSkinProxy
    {
        private readonly IGuitar _guitar;
        private readonly string _appleODRTag;

        public GuitarAppleODRSkinProxy(IGuitar guitar, string bundleName, string appleODRTag, string slicingBundleName,
            string slicingAppleODRTag, MonoBehaviour mono)
        {
            _guitar = guitar;
            _appleODRTag = appleODRTag;
        }

        public void GetSkin(Action<IGuitarSkin, bool> callback)
        {
            Debug.LogWarning("On-demand resources are not available on this platform: " + _appleODRTag + " (" + _guitar.GuitarName + ")");
            callback(null, false);
        }
    }
}
