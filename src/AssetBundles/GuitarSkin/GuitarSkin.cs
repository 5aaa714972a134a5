/*
 * Holds the sprites of one guitar skin and hands them out through the IGuitarSkin getters. The
 * fields are public so that a loader can fill an existing instance in place.
 */
using UnityEngine;

namespace AssetBundles.GuitarSkin
{
    public class GuitarSkin : IGuitarSkin
    {
        /// <summary>
        /// The strings array has this many slots, and the loader fills one sprite per slot, named
        /// STRING-1 up to this count.
        /// </summary>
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
    }
}
