/*
 * Read-only view of a guitar skin: the string sprites, the shadow, background, soundbox, fretboard
 * indicator and arpeggio sprites.
 */
using UnityEngine;

namespace AssetBundles.GuitarSkin
{
    public interface IGuitarSkin
    {
        Sprite[] GetStrings();
        Sprite GetStringShadow();
        Sprite GetGuitarBackground();
        Sprite GetGuitarSoundbox();
        Sprite GetFretboardIndicator();
        ArpeggiosStyleSkin GetArpeggiosStyleSkin();
    }
}
