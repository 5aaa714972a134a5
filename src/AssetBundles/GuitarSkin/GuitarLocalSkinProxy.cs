/*
 * Loads a guitar skin from two local bundles under the Bundles folder and caches it. GetSkin
 * answers at once from the cache. Otherwise it starts LoadRoutine on the given MonoBehaviour,
 * which fills one GuitarSkin from the main bundle and then from the slicing bundle, caches it and
 * reports success.
 */
using System;
using System.Collections;
using UnityEngine;

namespace AssetBundles.GuitarSkin
{
    /// <summary>
    /// Loads a guitar's skin from its local bundle and its slicing bundle, and keeps it once loaded.
    /// </summary>
    public class GuitarLocalSkinProxy : IGuitarSkinProxy
    {
        public const string bundlesFolder = "Bundles/";

        private readonly string _bundleName;
        private readonly string _slicingBundleName;
        private readonly MonoBehaviour _mono;

        /// <summary>
        /// Null until a load finishes, so each GetSkin call made while a load is still running
        /// starts its own load.
        /// </summary>
        private GuitarSkin _skin;

        public GuitarLocalSkinProxy(IGuitar guitar, string bundleName, string slicingBundleName, MonoBehaviour mono)
        {
            _bundleName = bundleName;
            _slicingBundleName = slicingBundleName;
            _mono = mono;
        }

        public void GetSkin(Action<IGuitarSkin, bool> callback)
        {
            if (_skin != null)
            {
                callback(_skin, true);
                return;
            }
            _mono.StartCoroutine(LoadRoutine(callback));
        }

        private IEnumerator LoadRoutine(Action<IGuitarSkin, bool> callback)
        {
            var skin = new GuitarSkin();
            yield return new GuitarSkinLocalAssetLoader(bundlesFolder + _bundleName, skin).LoadSkin();
            yield return new GuitarSkinLocalSlicingAssetLoader(bundlesFolder + _slicingBundleName, skin).LoadSkin();

            _skin = skin;
            callback(skin, true);
        }
    }
}
