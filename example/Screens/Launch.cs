// The host's part: builds the intro carousel, the loading scene's loader and MainScene's loader overlay,
// as their scene files would (objects, components and Inspector references); no app logic lives here.
using System;
using System.Linq;
using AssetBundles;
using GuitarApplication;
using LaunchFlow;
using UnityEngine;
using UnityEngine.UI;
using static GuitarHost.Build;

namespace GuitarHost
{
    public static class LaunchScreens
    {
        /// <summary>"IntroCarousel" (inactive): one page per IntroCarouselRessourceKind, and "CloseButton".</summary>
        public static IntroCarouselScreen BuildCarousel(Transform parent)
        {
            var root = Inactive("IntroCarousel", parent);
            var pages = Enum.GetNames(typeof(IntroCarouselRessourceKind)).Select(name =>
            {
                var page = Child(name, root.transform);
                page.AddComponent<Image>();
                return page;
            }).ToArray();
            var close = Child("CloseButton", root.transform).AddComponent<Button>();
            var screen = root.AddComponent<IntroCarouselScreen>();
            StandIn.Set(screen, "_variants", pages);
            StandIn.Set(screen, "_closeButton", close);
            return screen;
        }

        /// <summary>"Loader" with its hidden "Display" (ApplicationLoadingScene).</summary>
        public static Loader BuildLoader(Transform parent)
        {
            var root = Child("Loader", parent);
            var display = Inactive("Display", root.transform);
            display.AddComponent<Image>();
            var loader = root.AddComponent<Loader>();
            StandIn.Set(loader, "_display", display);
            return loader;
        }

        /// <summary>"LoaderOverlay" (inactive until the router shows it) with its "Status" text.</summary>
        public static GameObject BuildLoaderOverlay(Transform parent)
        {
            var root = Inactive("LoaderOverlay", parent);
            var status = Child("Status", root.transform).AddComponent<Text>();
            var behaviour = root.AddComponent<LoaderGuitarBehavior>();
            StandIn.Set(behaviour, "_statusText", status);
            StandIn.Set(behaviour, "_message", "Loading");
            return root;
        }

    }
}
