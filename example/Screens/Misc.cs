// The host's part: builds the launch image and the scene's platform helpers, a translated text and the
// first-use hint, as the scene file would (objects, components and Inspector values); no app logic.
using Common;
using FirstUseIndicator;
using UnityEngine;
using UnityEngine.UI;
using static GuitarHost.Build;

namespace GuitarHost
{
    /// <summary>
    /// Builds the launch image and the scene's helper objects; each builder creates its root
    /// inactive and activates it only after all fields are set.
    /// </summary>
    public static class MiscObjects
    {
        /// <summary>
        /// Components added to an inactive object don't run Awake yet, so the image is assigned
        /// before SetActive(true) wakes the LaunchScreen.
        /// </summary>
        public static LaunchScreen BuildLaunchScreen(Transform parent)
        {
            var go = Inactive("LaunchScreen", parent);
            var launchScreen = go.AddComponent<LaunchScreen>();
            launchScreen.image = go.AddComponent<Image>();
            go.SetActive(true);
            return launchScreen;
        }

        /// <summary>
        /// Everything under "Misc" is wired while the root is inactive; the final SetActive(true)
        /// wakes every component with its values already in place.
        /// </summary>
        public static void Build(Transform parent)
        {
            var misc = Inactive("Misc", parent);
            Child("FBInit", misc.transform).AddComponent<FBInit>();

            var canvas = Child("ScaledCanvas", misc.transform);
            canvas.AddComponent<Canvas>();
            canvas.AddComponent<iOSCanvasScaler>();

            var camera = Child("OrthographicCamera", misc.transform);
            camera.AddComponent<Camera>();
            var adapter = camera.AddComponent<iOSOrthographicCameraAdapter>();
            // Two camera sizes, 5.4 and 7.2, are handed to the adapter; choosing between them
            // happens inside the adapter.
            adapter.iphoneCameraSize = 5.4f;
            adapter.ipadCameraSize = 7.2f;

            var title = Child("Title", canvas.transform);
            title.AddComponent<Text>();
            var translatable = title.AddComponent<TranslatableElement>();
            translatable.key = "chords_selector_title";
            translatable.ForceAllCaps = true;

            var hint = Child("FirstUseHint", canvas.transform);
            // The hint's identifier, button and arrow animator are all set before activation; the
            // arrow animator sits on a child object.
            var animation = hint.AddComponent<FirstUseAnnimation>();
            animation.identifier = "first_use_chords_hint";
            animation.button = hint.AddComponent<Button>();
            animation.animator = Child("Arrow", hint.transform).AddComponent<Animator>();
            var label = Child("Label", hint.transform);
            label.AddComponent<Text>();
            label.AddComponent<TranslatableElement>().key = "first_use_hint";
            misc.SetActive(true);
        }
    }
}
