// Stand-in for Unity's static services: Time, Application, Screen, Input, Debug, Resources (reads the repository's Resources/ folder).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time => (float)Engine.time;
        public static float deltaTime => StandIn.FrameTime;
        /// <summary>
        /// Unity's realtimeSinceStartup counts wall-clock time apart from game time; this stub
        /// returns the same engine clock as time.
        /// </summary>
        public static float realtimeSinceStartup => (float)Engine.time;
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
        Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
        Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown, Hungarian = Hugarian
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        public static string persistentDataPath { get; set; }
        // The packaged files of the build: this repository's Resources folder.
        public static string streamingAssetsPath => StandIn.ResourcesRoot;
        public static string version { get; set; }
        public static string identifier { get; set; }
        public static NetworkReachability internetReachability { get; set; }
        public static SystemLanguage systemLanguage { get; set; }

        static Application() => ResetDefaults();
        internal static void ResetDefaults()
        {
            version = "1.0";
            identifier = "com.brarotia.guitar";
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            systemLanguage = SystemLanguage.English;
            persistentDataPath ??= Path.Combine(Path.GetTempPath(), "standin-data");
        }

        public static void OpenURL(string url) => StandIn.Print("[url] " + url);
        /// <summary>
        /// This stub always returns false and never invokes delegateMethod.
        /// </summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod) => false;
    }

    public static class Screen
    {
        /// <summary>
        /// Unity's Screen size is read-only; in this stub it can be set, which also changes what
        /// Camera.ScreenToWorldPoint returns.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        static Touch[] touches = new Touch[0];
        public static Vector3 mousePosition { get; set; }
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];

        /// <summary>
        /// SetTouches and ClearTouches have no counterpart in Unity's Input.
        /// </summary>
        public static void SetTouches(params Vector2[] screenPositions) =>
            touches = screenPositions.Select(p => new Touch { position = p }).ToArray();
        public static void ClearTouches() => touches = new Touch[0];
    }

    public static class Debug
    {
        public static bool isDebugBuild { get; set; }
        public static void Log(object message) => StandIn.Print("[log] " + message);
        public static void LogWarning(object message) => StandIn.Print("[warning] " + message);
        public static void LogError(object message) => StandIn.Print("[error] " + message);
        public static void LogException(Exception exception)
        {
            var at = exception.StackTrace?.Split('\n').FirstOrDefault()?.Trim();
            StandIn.Print($"[error] {exception.GetType().FullName}: {exception.Message}{(at != null ? " (" + at + ")" : "")}");
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        public TextAsset(string text) { _bytes = System.Text.Encoding.UTF8.GetBytes(text); }
        internal TextAsset(byte[] bytes, string name) { _bytes = bytes; this.name = name; }
        public string text => System.Text.Encoding.UTF8.GetString(_bytes);
        public override string ToString() => text;
    }

    public static class Resources
    {
        static string root;
        internal static string Root => root ??= FindRoot(Directory.GetCurrentDirectory()) ?? FindRoot(AppContext.BaseDirectory);

        static string FindRoot(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                var candidate = Path.Combine(d.FullName, "Resources");
                if (Directory.Exists(candidate)) return candidate;
            }
            return null;
        }

        public static Object Load(string path)
        {
            if (Root == null) return null;
            var full = Path.Combine(Root, path.Replace('/', Path.DirectorySeparatorChar));
            var dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            // When several files share the name, the alphabetically first path decides the result,
            // so a.json wins over a.png and gives a TextAsset.
            var file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault();
            if (file == null) return null;
            var name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".json": case ".txt": case ".bytes": case ".mid": return new TextAsset(File.ReadAllBytes(file), name);
                case ".png": return new Sprite(name);
                default: return null;
            }
        }

        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }
}
