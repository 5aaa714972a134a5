// The host's part: starts the web services stand-in, opens ApplicationLoadingScene (or the scene asked for), runs the
// frames and carries out the commands of a user (taps, pointers, drags, strums, popups, ads).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GuitarHost
{
    public sealed class HostApp : IDisposable
    {
        /// <summary>
        /// Lines reach this list through the StandIn.Print hook installed in Start, and each add is
        /// made under a lock on the list itself; Printed takes the same lock, so reading never
        /// overlaps a write.
        /// </summary>
        public readonly List<string> Output = new List<string>();
        public WebServicesStandIn WebServices { get; private set; }

        /// <summary>
        /// The steps run in a fixed order: the StandIn state is reset for the data folder, the
        /// language and cleared singletons set up a fresh process, output is routed, reachability
        /// is set, the web services start with their status, the scene builders are registered, and
        /// only then is the scene loaded and run for the given seconds. The caller gets the app
        /// back only after that first run has returned.
        /// </summary>
        public static HostApp Start(string dataDir, bool online = true, string status = "deployed",
            Action<string> echo = null, float seconds = 15f, SystemLanguage language = SystemLanguage.English,
            string scene = null)
        {
            var app = new HostApp();
            StandIn.Reset(dataDir);
            // The phone's language setting.
            Application.systemLanguage = language;
            // A start is a new process: the app's singletons begin empty.
            RestartChordList();
            // Each clear sets a private static field to null by reflection, so the app finds none
            // of these objects from an earlier Start in the same process.
            ClearStatic(typeof(GuitarApplication.ApplicationStatusHolderBehaviour), "_instance");
            ClearStatic(typeof(BRAROTIA.GameEvent.GameEventSender), "_instance");
            ClearStatic(typeof(BRAROTIA.Ads.BRAROTIAMoPubWrapper), "_instance");
            // The hook captures this app, so every printed line lands in this instance's Output;
            // echo may be null, and then lines are only stored.
            StandIn.Print = line =>
            {
                lock (app.Output) app.Output.Add(line);
                echo?.Invoke(line);
            };
            Application.internetReachability = online
                ? NetworkReachability.ReachableViaLocalAreaNetwork
                : NetworkReachability.NotReachable;
            // The web services are running and carry their status before the first scene loads or
            // any frame runs.
            app.WebServices = WebServicesStandIn.Start();
            app.WebServices.Status = status;
            Scenes.Register();
            // A null scene means ApplicationLoadingScene; any other name is loaded as given.
            SceneManager.LoadScene(scene ?? GuitarApplication.ApplicationConstant.ApplicationLoadingSceneName);
            app.Run(seconds);
            return app;
        }

        /// <summary>The chord list as a new process finds it: not yet read from the data folder.</summary>
        public static void RestartChordList() => ClearStatic(typeof(SelectedChordsList), "_default");

        /// <summary>
        /// GetField looks only for non-public static fields; when no such field exists it returns
        /// null, and the SetValue call then throws a NullReferenceException.
        /// </summary>
        private static void ClearStatic(Type type, string field) =>
            type.GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
                .SetValue(null, null);

        public void Run(float seconds) => StandIn.Run(seconds);

        /// <summary>Closes the intro carousel if it shows, then runs until free mode shows.</summary>
        public bool ReachFreeMode(float maxSeconds = 30f)
        {
            const string carousel = "Canvas/IntroCarousel";
            // The first wait ends when either the carousel or free mode shows, so a launch that
            // skips the carousel goes straight on. Find throws if either object is absent from the
            // scene.
            StandIn.RunUntil(() => Find(carousel).activeInHierarchy || Find("Canvas/FreeMode").activeInHierarchy, maxSeconds);
            // The close button is clicked only when the carousel is actually shown. The second
            // wait then gets its own maxSeconds, so the two waits together can last up to twice
            // that.
            if (Find(carousel).activeInHierarchy) Click(carousel + "/CloseButton");
            return StandIn.RunUntil(() => Find("Canvas/FreeMode").activeInHierarchy, maxSeconds);
        }

        public bool Printed(string text)
        {
            // This is a substring match over every line printed so far: Printed("Ready") is true
            // if any line contains "Ready" anywhere.
            lock (Output) return Output.Any(l => l.Contains(text));
        }

        /// <summary>
        /// Callers never get null back: a missing path becomes an ArgumentException, which Program
        /// prints as a [host] line.
        /// </summary>
        public GameObject Find(string path) =>
            StandIn.Find(path) ?? throw new ArgumentException("no object " + path);

        // A user reaches only what is shown.
        private GameObject Shown(string path)
        {
            var go = Find(path);
            return go.activeInHierarchy ? go : throw new ArgumentException("not shown " + path);
        }

        public void Click(string path)
        {
            // The listeners run by invoking onClick directly, and one frame is stepped after them
            // before the next command.
            var button = Shown(path).GetComponent<Button>() ?? throw new ArgumentException("no button " + path);
            button.onClick.Invoke();
            StandIn.Step();
        }

        public void Pointer(string kind, string path)
        {
            // Handlers receive a fresh PointerEventData with no fields set.
            var data = new PointerEventData();
            // Only the components on the object itself are visited, not those on its children. The
            // kind is checked inside the loop, once per component.
            foreach (var c in Shown(path).GetComponents<Component>())
            {
                switch (kind)
                {
                    case "down": (c as IPointerDownHandler)?.OnPointerDown(data); break;
                    case "up": (c as IPointerUpHandler)?.OnPointerUp(data); break;
                    case "enter": (c as IPointerEnterHandler)?.OnPointerEnter(data); break;
                    case "exit": (c as IPointerExitHandler)?.OnPointerExit(data); break;
                    case "click": (c as IPointerClickHandler)?.OnPointerClick(data); break;
                    default: throw new ArgumentException("pointer down|up|enter|exit|click");
                }
            }
            StandIn.Step();
        }

        public void Drag(string path, float dx, float dy)
        {
            // Only delta is filled in: "drag Canvas/X 10 -5" passes (10, -5) to every IDragHandler
            // on the object.
            var data = new PointerEventData { delta = new Vector2(dx, dy) };
            foreach (var c in Shown(path).GetComponents<Component>())
                (c as IDragHandler)?.OnDrag(data);
            StandIn.Step();
        }

        /// <summary>A touch moving from (x, y1) to (x, y2) in screen pixels over ten frames.</summary>
        public static void Strum(float x, float y1, float y2)
        {
            const int steps = 10;
            // There are eleven touch positions, from i = 0 to 10, one frame each. For a strum from
            // y1 800 to y2 280, each step moves (280 - 800) / 10 = -52 pixels: 800, 748, 696, down
            // to 280.
            for (int i = 0; i <= steps; i++)
            {
                Input.SetTouches(new Vector2(x, y1 + (y2 - y1) * i / steps));
                StandIn.Step();
            }
            // Lifting the touch gets its own frame, so a strum takes twelve frames in all.
            Input.ClearTouches();
            StandIn.Step();
        }

        public void Show()
        {
            foreach (var root in StandIn.Roots)
                ShowObject(root, root.name);
        }

        private void ShowObject(GameObject go, string path)
        {
            // An inactive object is skipped along with its whole subtree, and nothing is printed
            // for it.
            if (!go.activeInHierarchy) return;
            // The texts are gathered in this order: non-empty Text and TMP_Text strings in quotes,
            // then sprite names in angle brackets from Image and SpriteRenderer components. An
            // example result is [show] Canvas/ChordBar "C" <Bar>.
            var texts = go.GetComponents<Text>().Select(t => t.text)
                .Concat(go.GetComponents<TMPro.TMP_Text>().Select(t => t.text))
                .Where(t => !string.IsNullOrEmpty(t)).Select(t => "\"" + t + "\"")
                .Concat(go.GetComponents<Image>().Select(i => i.sprite)
                    .Concat(go.GetComponents<SpriteRenderer>().Select(r => r.sprite))
                    .Where(sprite => sprite != null).Select(sprite => "<" + sprite.name + ">")).ToList();
            var canvas = go.GetComponent<Canvas>();
            // An object whose Canvas component is disabled counts as hidden, and so do all its
            // children, even while the object itself is active.
            if (canvas != null && !canvas.enabled) return;
            StandIn.Print("[show] " + path + (texts.Count > 0 ? " " + string.Join(" ", texts) : ""));
            for (int i = 0; i < go.transform.childCount; i++)
            {
                var child = go.transform.GetChild(i).gameObject;
                ShowObject(child, path + "/" + child.name);
            }
        }

        public void Execute(string line)
        {
            // Runs of spaces count as one separator. A command missing an argument fails with an
            // index exception, which Program reports.
            var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Numbers are parsed with the invariant culture, so "0.5" reads the same in any
            // locale.
            float F(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
            switch (a[0])
            {
                case "run": Run(F(1)); break;
                case "click": Click(a[1]); break;
                case "pointer": Pointer(a[1], a[2]); break;
                case "drag": Drag(a[1], F(2), F(3)); break;
                case "strum": Strum(F(1), F(2), F(3)); break;
                // The button text is rebuilt from the remaining words joined by single spaces, so
                // "popup Not now" presses "Not now".
                case "popup": MNPopup.Press(string.Join(" ", a.Skip(1))); StandIn.Step(); break;
                case "ad":
                    // Any word other than "close" grants the reward.
                    if (a[1] == "close") MoPubAndroid.CloseAd();
                    else MoPubAndroid.GrantReward();
                    StandIn.Step();
                    break;
                // Changing reachability steps no frame; the change is seen by the next command
                // that runs frames.
                case "online": Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork; break;
                case "offline": Application.internetReachability = NetworkReachability.NotReachable; break;
                case "show": Show(); break;
                default: throw new ArgumentException("unknown command " + a[0]);
            }
        }

        public void Dispose()
        {
            WebServices?.Dispose();
        }
    }
}
