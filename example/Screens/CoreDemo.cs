// The host's part: builds the core library's demo scenes, its start scene and MainDemoScene, as their scene
// files would (objects, components, Inspector references and button events); no app logic lives here. The
// other demo scenes are not in this tree: the host registers nothing for them.
using BRAROTIA.Core.Demo;
using BRAROTIA.Core.StartApplication;
using BRAROTIA.Core.StartApplication.Demo;
using UnityEngine;
using UnityEngine.UI;
using static GuitarHost.Build;

namespace GuitarHost
{
    public static class CoreDemoScenes
    {
        public const string StartScene = "BRAROTIA/Core/StartApplication/Demo/StartApplicationDemoScene";
        public const string MainScene = "BRAROTIA/Core/Demo/MainDemoScene";

        public static void Register()
        {
            StandIn.RegisterScene(StartScene, BuildStartScene);
            StandIn.RegisterScene(MainScene, BuildMainScene);
        }

        /// <summary>"Canvas/Status" (the status text) and "StartApplication" (the loader and the controller).</summary>
        private static void BuildStartScene()
        {
            var status = Child("Status", new GameObject("Canvas").transform).AddComponent<Text>();
            // Inactive while the Inspector fields are filled, so Awake sees them.
            var go = Inactive("StartApplication", null);
            var loader = go.AddComponent<RequiredResourceLoader>();
            loader.InternalStatusText = status;
            go.AddComponent<StartApplicationDemoController>().InternalResourceLoader = loader;
            go.SetActive(true);
        }

        /// <summary>"MainDemo" and the buttons of "Canvas": AdsButton, AudioButton, GameEventButton, InAppButton, SafeAreaButton.</summary>
        private static void BuildMainScene()
        {
            var demo = new GameObject("MainDemo").AddComponent<MainDemoSceen>();
            var canvas = new GameObject("Canvas").transform;
            Button(canvas, "AdsButton", demo.OnAdsButtonClicked);
            Button(canvas, "AudioButton", demo.OnAudioDemoClicked);
            Button(canvas, "GameEventButton", demo.OnGameEventDemoClicked);
            Button(canvas, "InAppButton", demo.OnInAppDemoClicked);
            Button(canvas, "SafeAreaButton", demo.OnSafeAreaDemoClicked);
        }
    }
}
