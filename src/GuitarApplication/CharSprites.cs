using System.Collections.Generic;
using UnityEngine;

namespace GuitarApplication
{
    /// <summary>
    /// The glyph sprites of the note names (a-g, '#', 0-9) from Resources/Glyphs.
    /// </summary>
    public static class CharSprites
    {
        private const string Glyphs = "abcdefg#0123456789";

        public static Dictionary<char, Sprite> Load()
        {
            var sprites = new Dictionary<char, Sprite>();
            foreach (var glyph in Glyphs)
            {
                sprites[glyph] = Resources.Load<Sprite>("Glyphs/" + (glyph == '#' ? "sharp" : glyph.ToString()));
            }
            return sprites;
        }
    }
}
