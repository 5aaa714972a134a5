using System;

namespace AssetBundles.GuitarSkin
{
    public interface IGuitarSkinProxy
    {
        /// <summary>
        /// Loads the skin once and caches it, then calls back with (skin, success).
        /// </summary>
        void GetSkin(Action<IGuitarSkin, bool> callback);
    }
}
