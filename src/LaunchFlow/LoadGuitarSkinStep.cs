/*
 * Loads the selected guitar's skin during launch. RunStep first gives every guitar a skin proxy,
 * an Apple ODR proxy or a local one depending on its skin reference, then asks the selected
 * guitar's proxy for its skin. On failure, the first guitar in the list becomes the selected one
 * and is loaded instead. The callback fires only after a successful load.
 */
using System;
using System.Linq;
using AssetBundles.GuitarSkin;
using UnityEngine;
using Utils;

namespace LaunchFlow
{
    public class LoadGuitarSkinStep
    {
        private IGuitarHolder _guitarHolder;
        private MonoBehaviour _monoBehaviour;

        public LoadGuitarSkinStep(IGuitarHolder guitarHolder, MonoBehaviour monoBehaviour)
        {
            Precondition.CheckNotNull(guitarHolder);
            Precondition.CheckNotNull(monoBehaviour);

            _guitarHolder = guitarHolder;
            _monoBehaviour = monoBehaviour;
        }

        /// <summary>
        /// Proxies must exist before LoadGuitarSkin runs, because it calls GetSkinProxy on the
        /// guitar.
        /// </summary>
        public void RunStep(Action callback)
        {
            PrepareGuitarList();
            LoadGuitarSkin(_guitarHolder.selectedGuitar, callback);
        }

        private void LoadGuitarSkin(IGuitar guitar, Action callback)
        {
            guitar.GetSkinProxy().GetSkin((skin, success) =>
            {
                if (success)
                {
                    callback();
                }
                else
                {
                    OnCurrentGuitarSkinLoadFailed(guitar, callback);
                }
            });
        }

        private void OnCurrentGuitarSkinLoadFailed(IGuitar guitar, Action callback)
        {
            // If the guitar that failed is already the first one, there is nothing to fall back
            // to, so this throws from inside the skin callback; otherwise at most one retry
            // happens.
            if (_guitarHolder.allGuitars.IndexOf(guitar) == 0)
            {
                throw new Exception("The default guitar skin can't be loaded");
            }

            IGuitar defaultGuitar = _guitarHolder.allGuitars[0];
            _guitarHolder.SetSelectedGuitar(defaultGuitar);
            LoadGuitarSkin(defaultGuitar, callback);
        }

        private void PrepareGuitarList()
        {
            // The two filters are complementary, so each guitar gets exactly one proxy.
            foreach (var guitar in _guitarHolder.allGuitars.Where(c => c.SkinReference.IsAppleODR() == true))
            {
                guitar.SetupSkinProxy(new GuitarAppleODRSkinProxy(
                    guitar,
                    guitar.SkinReference.BundleName(),
                    guitar.SkinReference.AppleODRTag(),
                    guitar.SkinReference.SlicingBundleName(),
                    guitar.SkinReference.SlicingAppleODRTag(),
                    _monoBehaviour));
            }

            foreach (var guitar in _guitarHolder.allGuitars.Where(c => !c.SkinReference.IsAppleODR()))
            {
                guitar.SetupSkinProxy(new GuitarLocalSkinProxy(
                    guitar,
                    guitar.SkinReference.BundleName(),
                    guitar.SkinReference.SlicingBundleName(),
                    _monoBehaviour));
            }
        }
    }
}
