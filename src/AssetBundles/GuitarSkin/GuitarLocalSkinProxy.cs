using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles.GuitarSkin
{
    /// <summary>
    /// Loads a guitar's skin from its local bundle and its slicing bundle, once; callers that ask
    /// while it loads wait for the same load. A failed load is not cached, so the next call retries.
    /// </summary>
    public class GuitarLocalSkinProxy : IGuitarSkinProxy
    {
        public const string bundlesFolder = "Bundles/";

        private readonly IGuitar _guitar;
        private readonly string _bundleName;
        private readonly string _slicingBundleName;
        private readonly MonoBehaviour _mono;

        private GuitarSkin _skin;
        private List<Action<IGuitarSkin, bool>> _pendingCallbacks;

        public GuitarLocalSkinProxy(IGuitar guitar, string bundleName, string slicingBundleName, MonoBehaviour mono)
        {
            _guitar = guitar;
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
            if (_pendingCallbacks != null)
            {
                _pendingCallbacks.Add(callback);
                return;
            }
            _pendingCallbacks = new List<Action<IGuitarSkin, bool>> { callback };
            _mono.StartCoroutine(LoadRoutine());
        }

        private IEnumerator LoadRoutine()
        {
            var skin = new GuitarSkin();
            yield return new GuitarSkinLocalAssetLoader(bundlesFolder + _bundleName, skin).LoadSkin();
            yield return new GuitarSkinLocalSlicingAssetLoader(bundlesFolder + _slicingBundleName, skin).LoadSkin();

            bool success = skin.IsComplete();
            if (success)
            {
                _skin = skin;
            }
            else
            {
                Debug.LogWarning("Skin of " + _guitar.GuitarName + " could not be loaded from " + _bundleName + " and " + _slicingBundleName);
            }

            var callbacks = _pendingCallbacks;
            _pendingCallbacks = null;
            foreach (var callback in callbacks)
            {
                callback(success ? skin : null, success);
            }
        }
    }
}
