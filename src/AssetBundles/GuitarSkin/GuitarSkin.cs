using System.Linq;
using UnityEngine;

namespace AssetBundles.GuitarSkin
{
    public class GuitarSkin : IGuitarSkin
    {
        public const int nbStrings = 6;

        public Sprite[] strings = new Sprite[nbStrings];
        public Sprite stringShadow;
        public Sprite guitarBackground;
        public Sprite guitarSoundbox;
        public Sprite fretboardIndicator;
        public ArpeggiosStyleSkin arpeggiosStyleSkin = new ArpeggiosStyleSkin();

        public Sprite[] GetStrings()
        {
            return strings;
        }

        public Sprite GetStringShadow()
        {
            return stringShadow;
        }

        public Sprite GetGuitarBackground()
        {
            return guitarBackground;
        }

        public Sprite GetGuitarSoundbox()
        {
            return guitarSoundbox;
        }

        public Sprite GetFretboardIndicator()
        {
            return fretboardIndicator;
        }

        public ArpeggiosStyleSkin GetArpeggiosStyleSkin()
        {
            return arpeggiosStyleSkin;
        }

        /// <summary>
        /// True once every sprite has been loaded.
        /// </summary>
        public bool IsComplete()
        {
            return strings.All(s => s != null) && stringShadow != null && guitarBackground != null
                && guitarSoundbox != null && fretboardIndicator != null
                && arpeggiosStyleSkin.FirstFretboardSprite != null && arpeggiosStyleSkin.RepeatableFretboardSprite != null;
        }
    }
}
