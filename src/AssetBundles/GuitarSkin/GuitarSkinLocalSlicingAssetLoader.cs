/*
 * Coroutine that opens a skin's asset bundle file asynchronously, assigns its one background
 * sprite to the skin, then unloads the bundle.
 */
using System.Collections;
using UnityEngine;

namespace AssetBundles.GuitarSkin
{
	public class GuitarSkinLocalSlicingAssetLoader : GuitarSkinLocalAssetLoader
	{
		public GuitarSkinLocalSlicingAssetLoader(string resourcePath, GuitarSkin skinToFill) :base(resourcePath, skinToFill)
		{
		}

		public override IEnumerator LoadSkin()
        {
			// Waiting here ensures _assetBundle is set before the sprite load reads it.
			yield return LoadBundle();

            var spriteLoad = AssetLoader<Sprite>.Load(_assetBundle, "GUITAR-BACKGROUND",
				    (Sprite sprite) =>
				    {
					    skin.guitarBackground = sprite;
				    });
			yield return spriteLoad;

			// Passing false keeps already loaded assets, so the assigned sprite stays usable.
			_assetBundle.Unload(false);
			_assetBundle = null;
		}

		protected override IEnumerator LoadBundle()
		{
			var request = AssetBundle.LoadFromFileAsync(resourcePath);
			yield return request;
			_assetBundle = request.assetBundle;
		}
	}
}
