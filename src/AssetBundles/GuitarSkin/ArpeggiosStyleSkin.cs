/*
 * Serializable pair of sprites for the first and repeated fretboards.
 */
using System;
using UnityEngine;

namespace AssetBundles.GuitarSkin
{
    [Serializable]
    public class ArpeggiosStyleSkin
    {
        public Sprite FirstFretboardSprite;
        public Sprite RepeatableFretboardSprite;
    }
}
