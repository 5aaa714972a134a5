using System;
using System.Collections;
using UnityEngine;

namespace AssetBundles.GuitarSkin
{
    public static class AssetLoader<T> where T : UnityEngine.Object
    {
        /// <summary>
        /// Loads one asset from the bundle and hands it on; a missing asset gives null.
        /// </summary>
        public static IEnumerator Load(AssetBundle bundle, string assetName, Action<T> onLoaded)
        {
            AssetBundleRequest request = bundle.LoadAssetAsync<T>(assetName);
            yield return request;
            onLoaded(request.asset as T);
        }
    }
}
