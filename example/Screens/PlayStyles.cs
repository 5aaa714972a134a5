// The host's part: builds the chords and arpeggios play screens under the free mode as their scene and
// prefabs would (objects, components and Inspector references); no app logic lives here.
using BRAROTIA.Guitar.FreeMode;
using BRAROTIA.Guitar.GuitarStyle;
using UnityEngine;
using UnityEngine.UI;
using static GuitarHost.Build;

namespace GuitarHost
{
    /// <summary>
    /// Builds the free mode's play screens, a chords screen and an arpeggios screen, both inactive,
    /// and hands them to one ScreenAdapter.
    /// </summary>
    public static class PlayStyleScreens
    {
        /// <summary>
        /// Number of fretboards on the arpeggios neck; it also sets the array length and the neck
        /// distances below.
        /// </summary>
        public const int Frets = 13;
        /// <summary>
        /// Spacing of fretboards along x, and the cell width each fretboard receives.
        /// </summary>
        public const float FretWidth = 2f;

        /// <summary>The cell of string i lies at y = 2.5 - i; fretboard f (Neck/Fret f) at x = 2 f.</summary>
        public static ScreenAdapter Build(Transform freeModeRoot, GuitarHolder holder)
        {
            // Both screens are built inactive under "PlayStyles"; the adapter only receives their
            // GameObjects as its two screen fields.
            var root = Child("PlayStyles", freeModeRoot);
            var chords = BuildChords(root.transform);
            var arpeggios = BuildArpeggios(root.transform, holder);
            var adapter = root.AddComponent<ScreenAdapter>();
            StandIn.Set(adapter, "_chordsScreen", chords);
            StandIn.Set(adapter, "_arpeggiosScreen", arpeggios);
            return adapter;
        }

        /// <summary>
        /// Six strings, each with a ChordsStringCell given its own string and index 0 to 5; the
        /// cells array keeps that index order for ChordsStrings.
        /// </summary>
        private static GameObject BuildChords(Transform parent)
        {
            var go = Inactive("ChordsScreen", parent);
            var cells = new ChordsStringCell[6];
            for (int i = 0; i < 6; i++)
            {
                var guitarString = FreeModeScreens.BuildString(go.transform, i);
                cells[i] = guitarString.gameObject.AddComponent<ChordsStringCell>();
                StandIn.Set(cells[i], "_guitarString", guitarString);
                StandIn.Set(cells[i], "_stringIndex", i);
            }
            var strings = go.AddComponent<ChordsStrings>();
            StandIn.Set(strings, "_stringCells", cells);
            StandIn.Set(go.AddComponent<ChordsScreen>(), "_chordsStrings", strings);
            return go;
        }

        private static GameObject BuildArpeggios(Transform parent, GuitarHolder holder)
        {
            var go = Inactive("ArpeggiosScreen", parent);
            var background = Child("Background", go.transform);
            var neck = Child("Neck", background.transform);
            var cellPrefab = BuildNoteCellPrefab();
            // Array index and fret number differ: slot 0 holds fret 0, then slots 1 to 12 hold
            // frets 12 down to 1.
            var fretboards = new ArpeggiosFretboard[Frets];
            for (int i = 0; i < Frets; i++)
            {
                // For i = 1, fret = 13 - 1 = 12, placed at x = 24; for i = 12, fret = 1 at x = 2;
                // fret 0 sits at x = 0.
                int fret = i == 0 ? 0 : Frets - i;
                var board = Child("Fret" + fret, neck.transform);
                board.transform.localPosition = new Vector3(fret * FretWidth, 0f, 0f);
                board.AddComponent<SpriteRenderer>();
                fretboards[i] = board.AddComponent<ArpeggiosFretboard>();
                fretboards[i].enabled = false;
                // All thirteen fretboards share one note cell prefab, and the cell width equals
                // the 2-unit spacing between fretboards.
                StandIn.Set(fretboards[i], "_arpeggiosNoteCellPrefab", cellPrefab);
                StandIn.Set(fretboards[i], "_cellWidth", FretWidth);
                StandIn.Set(fretboards[i], "_cellHeight", 1f);
                StandIn.Set(fretboards[i], "_cellFeedbackPos", new Vector2(0f, 0.1f));
                StandIn.Set(fretboards[i], "_cellFeedbackMasked", true);
                // Indicator offsets: a single indicator at (0, 0), and a pair at y = +1 and y =
                // -1.
                StandIn.Set(fretboards[i], "_soloFretIndicatorPos", new Vector2(0f, 0f));
                StandIn.Set(fretboards[i], "_duoFretIndicator1Pos", new Vector2(0f, 1f));
                StandIn.Set(fretboards[i], "_duoFretIndicator2Pos", new Vector2(0f, -1f));
            }
            // A second set of six strings, separate from the chords screen's, parented under
            // Background next to the neck.
            var strings = Child("Strings", background.transform);
            var guitarStrings = new GuitarString[6];
            for (int i = 0; i < 6; i++)
                guitarStrings[i] = FreeModeScreens.BuildString(strings.transform, i);

            var hud = BuildHud(go.transform);
            // Last child: the fretboards (disabled, as the screen enables them) wake before the screen.
            var screen = Child("Screen", go.transform).AddComponent<ArpeggiosScreen>();
            StandIn.Set(screen, "_guitarHolder", holder);
            StandIn.Set(screen, "_backgroundContainer", background);
            StandIn.Set(screen, "_backgroundRenderer", Child("Guitar", background.transform).AddComponent<SpriteRenderer>());
            StandIn.Set(screen, "_soundboxRenderer", Child("Soundbox", background.transform).AddComponent<SpriteRenderer>());
            StandIn.Set(screen, "_neckTransform", neck.transform);
            // Neck distances scale with the fret count: (13 - 5) x 2 = 16 by default, (13 - 6) x 2
            // = 14 for 19:9 and (13 - 4) x 2 = 18 for 4:3.
            StandIn.Set(screen, "_neckMaxDistanceDefault", (Frets - 5) * FretWidth);
            StandIn.Set(screen, "_neckMaxDistance19By9", (Frets - 6) * FretWidth);
            StandIn.Set(screen, "_neckMaxDistance4By3", (Frets - 4) * FretWidth);
            StandIn.Set(screen, "_fretboards", fretboards);
            StandIn.Set(screen, "_guitarStrings", guitarStrings);
            // The HUD was built before the screen existed, so its back-reference can only be set
            // now.
            StandIn.Set(hud, "_arpeggiosScreen", screen);
            return go;
        }

        /// <summary>
        /// Builds one prefab cell: a collider on the root and a Feedback child that holds the
        /// triggered sprite, particles, animator and a Name group of three character sprites over a
        /// background.
        /// </summary>
        private static ArpeggiosNoteCell BuildNoteCellPrefab()
        {
            var go = StandIn.Prefab("NoteCell");
            go.AddComponent<BoxCollider2D>();
            var cell = go.AddComponent<ArpeggiosNoteCell>();
            var feedback = Child("Feedback", go.transform);
            var name = Child("Name", feedback.transform);
            var particles = Child("Particles", feedback.transform);
            particles.AddComponent<ParticleSystemRenderer>();
            StandIn.Set(cell, "_triggeredFeedbackContainer", feedback);
            StandIn.Set(cell, "_triggeredSprite", Child("Triggered", feedback.transform).AddComponent<SpriteRenderer>());
            StandIn.Set(cell, "_nameSpriteContainer", name.transform);
            StandIn.Set(cell, "_nameSpriteChar1", Child("Char1", name.transform).AddComponent<SpriteRenderer>());
            StandIn.Set(cell, "_nameSpriteChar2", Child("Char2", name.transform).AddComponent<SpriteRenderer>());
            StandIn.Set(cell, "_nameSpriteChar3", Child("Char3", name.transform).AddComponent<SpriteRenderer>());
            StandIn.Set(cell, "_nameSpriteCharSpacing", 0.3f);
            StandIn.Set(cell, "_nameSpriteBg", Child("NameBackground", name.transform).AddComponent<SpriteRenderer>());
            StandIn.Set(cell, "_triggeredParticles", particles.AddComponent<ParticleSystem>());
            StandIn.Set(cell, "_animator", feedback.AddComponent<Animator>());
            return cell;
        }

        /// <summary>
        /// Builds the arpeggios HUD, a neck slider and the bottom bar layout, with a CanvasScaler
        /// that the slider also receives.
        /// </summary>
        private static ArpeggiosHud BuildHud(Transform parent)
        {
            var hud = Child("Hud", parent);
            var scaler = hud.AddComponent<CanvasScaler>();
            // The slider receives this 1920 x 1080 reference resolution through its canvas scaler
            // field.
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            var layout = hud.AddComponent<HorizontalLayoutGroup>();

            var sliderObject = Child("NeckSlider", hud.transform);
            var background = (RectTransform)Child("Background", sliderObject.transform).transform;
            // The background rect spans x = -300 to 300 and y = -20 to 20 around the slider's
            // origin; the handle is a 40 x 40 square centred the same way.
            background.rect = new Rect(-300f, -20f, 600f, 40f);
            var handle = Child("Handle", sliderObject.transform);
            ((RectTransform)handle.transform).rect = new Rect(-20f, -20f, 40f, 40f);
            var slider = sliderObject.AddComponent<NeckSlider>();
            StandIn.Set(slider, "_internalBackgroundTransform", background);
            StandIn.Set(slider, "_internalHandleTransform", handle.transform);
            StandIn.Set(slider, "_internalHandleNeckSlider", handle.AddComponent<HandleNeckSlider>());
            StandIn.Set(slider, "_canvasScaler", scaler);

            var arpeggiosHud = hud.AddComponent<ArpeggiosHud>();
            StandIn.Set(arpeggiosHud, "_neckSlider", slider);
            StandIn.Set(arpeggiosHud, "_bottomBarLayout", layout);
            return arpeggiosHud;
        }
    }
}
