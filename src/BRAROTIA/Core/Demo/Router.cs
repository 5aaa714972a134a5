using UnityEngine.SceneManagement;

namespace BRAROTIA.Core.Demo
{
    /// <summary>
    /// Handles application routing, which in simple term will be to define "which screen is displayed for which action".
    /// This can be overridden as needed or replaced by a smarter router.
    /// </summary>
    public static class Router
    {
        /// <summary>
        /// Scene paths must match scenes in the build settings exactly, or LoadScene fails at
        /// runtime.
        /// </summary>
        public static void GoToAudioDemoScreen()
        {
            SceneManager.LoadScene("BRAROTIA/Audio/Demo/AudioDemoScene");
        }

        public static void GoToMainDemoScreen()
        {
            SceneManager.LoadScene("BRAROTIA/Core/Demo/MainDemoScene");
        }

        public static void GoToAdsDemoScreen()
        {
            SceneManager.LoadScene("BRAROTIA/Ads/Demo/MoPubTestScene");
        }

        public static void GoToGameEventDemoScreen()
        {
            SceneManager.LoadScene("BRAROTIA/GameEvent/Demo/GameEventDemoScene");
        }

        public static void GoToInAppDemoScreen()
        {
            SceneManager.LoadScene("BRAROTIA/InApp/Demo/InAppDemoScene");
        }

        public static void GoToSafeAreaDemoScreen()
        {
            SceneManager.LoadScene("BRAROTIA/Ui/SafeArea/Demo/SafeAreaDemoScene");
        }
    }
}
