// The host's part: the guitar assets and the free-mode screen as their asset, scene and prefab files would
// hold them (objects, components and Inspector references); no app logic lives here.
using System.Collections.Generic;
using AssetBundles.GuitarSkin;
using UnityEngine;
using UnityEngine.UI;
using static GuitarHost.Build;

namespace GuitarHost
{
    public static class GuitarAssets
    {
        public static GuitarHolder CreateHolder()
        {
            // There are three guitars, and only Electric is premium.
            var guitars = new List<Guitar> { Guitar("Classic", false), Guitar("Electric", true), Guitar("Folk", false) };
            return ScriptableObject.CreateInstance<GuitarHolder>(h => h.Items = guitars);
        }

        /// <summary>
        /// The private serialized fields are set by name through StandIn.Set. The bundle names are
        /// lowercased: "Classic" gives "classic" and "classic-slicing".
        /// </summary>
        private static Guitar Guitar(string name, bool premium)
        {
            var skin = new SkinReference();
            StandIn.Set(skin, "bundleName", name.ToLowerInvariant());
            StandIn.Set(skin, "slicingBundleName", name.ToLowerInvariant() + "-slicing");
            return ScriptableObject.CreateInstance<Guitar>(g =>
            {
                g.name = name;
                StandIn.Set(g, "filePath", "Guitars/" + name);
                StandIn.Set(g, "guitarName", name);
                StandIn.Set(g, "isPremium", premium);
                StandIn.Set(g, "previewName", name + "Preview");
                StandIn.Set(g, "skinReference", skin);
                // The cell sprite is loaded from GuitarCells/<name>, and Resources.Load gives null
                // if no such sprite exists.
                StandIn.Set(g, "guitarSelectionCellImage", Resources.Load<Sprite>("GuitarCells/" + name));
            });
        }
    }

    public static class FreeModeScreens
    {
        /// <summary>String i lies at world y = 2.5 - i (screen y 790 - 100 i), 0.4 high: a strum
        /// from screen y 800 to 280 crosses all six.</summary>
        public static FreeMode.FreeModeSceneImpl Build(Transform parent, GuitarHolder holder)
        {
            // Free mode starts inactive. Its strings and chord bar are built underneath it, and
            // the strings get the holder to read the guitars from.
            var root = Inactive("FreeMode", parent);
            var scene = root.AddComponent<FreeMode.FreeModeSceneImpl>();

            var stringsObject = Child("Strings", root.transform);
            var detector = stringsObject.AddComponent<StringsTouchDetector>();
            // The detector reads touches through its own camera under Strings.
            detector.targetCamera = Child("Camera", stringsObject.transform).AddComponent<Camera>();
            // 10.8 world units over the screen's 1080 pixels: 100 pixels a unit.
            detector.targetCamera.orthographicSize = 5.4f;
            var strings = stringsObject.AddComponent<GuitarStrings>();
            strings.guitarHolder = holder;
            strings.guitarStrings = new GuitarString[6];
            for (int i = 0; i < 6; i++)
                strings.guitarStrings[i] = BuildString(stringsObject.transform, i);
            scene.guitarStrings = strings;

            BuildChordBar(root.transform);
            return scene;
        }

        internal static GuitarString BuildString(Transform parent, int index)
        {
            var go = Child("String" + index, parent);
            var rect = (RectTransform)go.transform;
            // Strings are spaced one world unit apart: string 0 is at y 2.5 and string 5 at -2.5.
            // Each is 19.2 units wide and 0.4 high, centred on its position.
            rect.localPosition = new Vector3(0f, 2.5f - index, 0f);
            rect.rect = new Rect(-9.6f, -0.2f, 19.2f, 0.4f);
            var guitarString = go.AddComponent<GuitarString>();
            StandIn.Set(guitarString, "_string", Child("Image", go.transform).AddComponent<Image>());
            StandIn.Set(guitarString, "_shadow", Child("Shadow", go.transform).AddComponent<Image>());
            // The mute marker starts hidden, ready for the string to show when needed.
            var mute = Inactive("Mute", go.transform);
            StandIn.Set(guitarString, "_muteIndicator", mute);
            return guitarString;
        }

        private static void BuildChordBar(Transform parent)
        {
            // The displayer and the chord-selection control share the bar object. The ChordUI
            // template sits under an inactive Prefabs holder, so it is never shown itself, and the
            // displayer is given it along with the Chords container to fill.
            var bar = Child("ChordBar", parent);
            var displayer = bar.AddComponent<ChordsUIDisplayer>();
            var control = bar.AddComponent<BRAROTIA.Guitar.FreeMode.SelectCordsControl>();
            // Remove buttons are switched on for the chord bar.
            control.removeButtonsEnabled = true;
            var chords = Child("Chords", bar.transform);
            var prefabs = Inactive("Prefabs", bar.transform);

            var prefab = Child("ChordUI", prefabs.transform);
            var chordUI = prefab.AddComponent<ChordUI>();
            chordUI.chordButton = prefab.AddComponent<Button>();
            chordUI.chordName = Child("Name", prefab.transform).AddComponent<Text>();
            chordUI.selectedIndicator = Child("Selected", prefab.transform);
            chordUI.removeButton = Child("Remove", prefab.transform).AddComponent<Button>();

            StandIn.Set(displayer, "_chordUIPrefab", chordUI);
            StandIn.Set(displayer, "_container", chords.transform);
        }

    }
}
