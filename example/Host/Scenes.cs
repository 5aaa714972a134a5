// The host's part: builds the two scenes of the app (and registers the core demo's) as their scene files would (objects,
// components and Inspector references); no app logic lives here.
using BRAROTIA.GameEvent;
using GuitarApplication;
using UnityEngine;
using static GuitarHost.Build;

namespace GuitarHost
{
    public static class Scenes
    {
        /// <summary>
        /// The loading scene, the main scene and the core demo's scenes are all registered under
        /// their names, so SceneManager.LoadScene can build any of them on demand.
        /// </summary>
        public static void Register()
        {
            StandIn.RegisterScene(ApplicationConstant.ApplicationLoadingSceneName, BuildApplicationLoadingScene);
            StandIn.RegisterScene(ApplicationConstant.MainSceneName, BuildMainScene);
            CoreDemoScenes.Register();
        }

        private static void BuildApplicationLoadingScene()
        {
            // The launcher gets its event sender and loader through its public fields, as
            // Inspector references would give them.
            var sender = new GameObject("GameEventSender").AddComponent<GameEventSender>();
            // The loader is built with no parent, so it becomes a scene root.
            var loader = LaunchScreens.BuildLoader(null);
            var launcher = new GameObject("ApplicationLauncher").AddComponent<ApplicationLauncher>();
            launcher.gameEventSender = sender;
            launcher.loader = loader;
        }

        private static void BuildMainScene()
        {
            var holder = GuitarAssets.CreateHolder();
            // Application stays inactive while the graph and router have their private fields
            // filled, and it is activated only after the last Set. This way their startup sees
            // every reference.
            var application = Inactive("Application", null);
            var graph = application.AddComponent<ApplicationGraph>();
            var router = application.AddComponent<ApplicationRouter>();

            // Every screen below hangs under this one Canvas root, which is why the app's paths
            // read as "Canvas/...".
            var canvas = new GameObject("Canvas").transform;
            var launchScreen = MiscObjects.BuildLaunchScreen(canvas);
            var freeMode = FreeModeScreens.Build(canvas, holder);
            // The play-style screens are built under the free-mode object, not under the canvas.
            PlayStyleScreens.Build(freeMode.transform, holder);
            var configuration = GuitarChoiceScreens.BuildConfiguration(canvas, holder);
            var guitarList = GuitarChoiceScreens.BuildList(canvas, holder);
            var chordsSelector = ChordSelectorScreens.Build(canvas);
            // GetComponentInChildren is passed true because the free-mode root is built inactive,
            // and without it the control under it would not be found.
            StandIn.Set(chordsSelector, "selectCordsControl",
                freeMode.GetComponentInChildren<BRAROTIA.Guitar.FreeMode.SelectCordsControl>(true));
            var store = StoreScreens.BuildStore(canvas);
            var splashStore = StoreScreens.BuildSplashStore(canvas);
            var carousel = LaunchScreens.BuildCarousel(canvas);
            var loaderOverlay = LaunchScreens.BuildLoaderOverlay(canvas);
            AdsObjects.Build();

            // The free-mode buttons open the other screens, as the scene's button events do.
            Button(freeMode.transform, "GuitarButton", () => configuration.Show());
            // Opening the chord selector or the guitar list only activates its root, while the
            // configuration screen is opened through its own Show method.
            Button(freeMode.transform, "ChordsButton", () => chordsSelector.gameObject.SetActive(true));
            Button(freeMode.transform, "GuitarListButton", () => guitarList.gameObject.SetActive(true));

            var blur = new GameObject("BlurCamera").AddComponent<CameraBlur>();
            StandIn.Set(router, "_freeModeScene", freeMode);
            StandIn.Set(router, "_guitarConfigurationScreen", configuration);
            StandIn.Set(router, "_chordsSelector", chordsSelector);
            StandIn.Set(router, "_guitarList", guitarList);
            StandIn.Set(router, "_splashStore", splashStore);
            StandIn.Set(router, "_launchScreen", launchScreen);
            StandIn.Set(router, "_loader", loaderOverlay);
            StandIn.Set(router, "_blurObject", new BlurObject { cameraBlur = blur });
            StandIn.Set(graph, "_guitarHolder", holder);
            StandIn.Set(graph, "_applicationRouter", router);
            StandIn.Set(graph, "_storeView", store);
            StandIn.Set(graph, "_introCarouselScreen", carousel);
            application.SetActive(true);
            // The remaining objects are built after Application has been activated.
            MiscObjects.Build(canvas);
        }
    }
}
