/*
 * Opens an asset bundle from a file path as a coroutine and copies named sprites from it into a
 * given GuitarSkin. LoadSkin drives the steps: LoadBundle sets _assetBundle, each AssetLoader call
 * assigns its result through a callback, and the bundle field is cleared at the end. LoadSkin must
 * be run by a coroutine runner, and the skin is filled in place rather than returned.
 */
using System.Collections;
using UnityEngine;

namespace AssetBundles.GuitarSkin
{
    /// <summary>
    /// Fills a skin from a local bundle, then unloads the bundle but keeps the sprites.
    /// </summary>
    public class GuitarSkinLocalAssetLoader
    {
        protected readonly string resourcePath;
        protected readonly GuitarSkin skin;
        protected AssetBundle _assetBundle;

        public GuitarSkinLocalAssetLoader(string resourcePath, GuitarSkin skinToFill)
        {
            this.resourcePath = resourcePath;
            skin = skinToFill;
        }

        public virtual IEnumerator LoadSkin()
        {
            yield return LoadBundle();
            // If the file could not be opened as a bundle, the routine ends here and leaves the
            // skin's fields untouched.
            if (_assetBundle == null)
            {
                yield break;
            }

            for (int index = 0; index < GuitarSkin.nbStrings; index++)
            {
                // This copy is needed because a C# for loop shares one variable across iterations.
                // Each callback gets its own copy, so it writes its own slot even if it runs after
                // the loop has moved on.
                int stringIndex = index;
                yield return AssetLoader<Sprite>.Load(_assetBundle, "STRING-" + (index + 1), r => skin.strings[stringIndex] = r);
            }
            yield return AssetLoader<Sprite>.Load(_assetBundle, "STRING-SHADOW", r => skin.stringShadow = r);
            yield return AssetLoader<Sprite>.Load(_assetBundle, "GUITAR-SOUNDBOX", r => skin.guitarSoundbox = r);
            yield return AssetLoader<Sprite>.Load(_assetBundle, "FRETBOARD-INDICATOR", r => skin.fretboardIndicator = r);
            yield return AssetLoader<Sprite>.Load(_assetBundle, "ARPEGGIOS-FIRST-FRETBOARD", r => skin.arpeggiosStyleSkin.FirstFretboardSprite = r);
            yield return AssetLoader<Sprite>.Load(_assetBundle, "ARPEGGIOS-REPEATABLE-FRETBOARD", r => skin.arpeggiosStyleSkin.RepeatableFretboardSprite = r);

            _assetBundle.Unload(false);
            _assetBundle = null;
        }

        protected virtual IEnumerator LoadBundle()
        {
            var request = AssetBundle.LoadFromFileAsync(resourcePath);
            yield return request;
            _assetBundle = request.assetBundle;
        }
    }
}
