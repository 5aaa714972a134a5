// The host's part: builds the store screen and the splash store as their scene would (objects, components,
// Inspector references and button events); no app logic lives here.
using Splashstore;
using Store;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static GuitarHost.Build;

namespace GuitarHost
{
    public static class StoreScreens
    {
        const string LegalText = "By subscribing you accept the <link=\"link1\">Terms of Service</link>, the " +
                                 "<link=\"link2\">Privacy Policy</link> and the <link=\"link3\">Subscription Terms</link>.";

        /// <summary>"Store" (inactive): CardTitle, CardDescription, Buy, Restore, Close, Legal.</summary>
        public static MonoBehaviour BuildStore(Transform parent)
        {
            var root = Inactive("Store", parent);
            var screen = root.AddComponent<StoreScreen>();
            StandIn.Set(screen, "_screenRoot", root);
            StandIn.Set(screen, "_cardTitle", Child("CardTitle", root.transform).AddComponent<Text>());
            StandIn.Set(screen, "_cardDescription", Child("CardDescription", root.transform).AddComponent<Text>());
            Button(root.transform, "Buy", screen.OnBuyButtonClicked);
            Button(root.transform, "Restore", screen.OnRestoreButtonClicked);
            Button(root.transform, "Close", screen.OnBackButtonClicked);
            var legal = Child("Legal", root.transform);
            var legalText = legal.AddComponent<TextMeshProUGUI>();
            legalText.text = LegalText;
            // Where the three links lie on screen, as the text layout would place them.
            legalText.SetLinks(("link1", new Rect(0, 0, 640, 60)), ("link2", new Rect(640, 0, 640, 60)),
                ("link3", new Rect(1280, 0, 640, 60)));
            legal.AddComponent<URLStoreManager>();
            return screen;
        }

        /// <summary>
        /// "SplashStore" (inactive until the graph is up) and its hidden "Screen": Price, Buy,
        /// AndroidView/NoThanks, IOSView/Tos and IOSView/NoThanks.
        /// </summary>
        public static SplashstoreScreenBehavior BuildSplashStore(Transform parent)
        {
            var root = Inactive("SplashStore", parent);
            var screenRoot = Inactive("Screen", root.transform);
            var splash = root.AddComponent<SplashstoreScreenBehavior>();
            StandIn.Set(splash, "_screenRoot", screenRoot);
            StandIn.Set(splash, "_iOSPriceText", Child("Price", screenRoot.transform).AddComponent<TextMeshProUGUI>());
            Button(screenRoot.transform, "Buy", splash.OnBuyButtonClicked);

            var android = Child("AndroidView", screenRoot.transform);
            var androidNoThanks = Button(android.transform, "NoThanks", splash.OnBackButtonClicked);
            StandIn.Set(splash, "_androidView", android);
            StandIn.Set(splash, "_androidNoThanksButtonText", androidNoThanks.gameObject.AddComponent<TextMeshProUGUI>());

            var ios = Child("IOSView", screenRoot.transform);
            var iosNoThanks = Button(ios.transform, "NoThanks", splash.OnBackButtonClicked);
            StandIn.Set(splash, "_iOSView", ios);
            StandIn.Set(splash, "_iOSTosText", Child("Tos", ios.transform).AddComponent<TextMeshProUGUI>());
            StandIn.Set(splash, "_iosNoThanksButtonText", iosNoThanks.gameObject.AddComponent<TextMeshProUGUI>());
            return splash;
        }
    }
}
