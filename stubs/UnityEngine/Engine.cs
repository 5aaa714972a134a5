// Stand-in for the Unity player loop: object lifecycle, frames, destroys, Instantiate, scenes; StandIn is the host's control panel.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
#pragma warning disable SYSLIB0050

namespace UnityEngine
{
    public static class StandIn
    {
        public static Action<string> Print = Console.WriteLine;
        public const float FrameTime = 1f / 30f;
        public static string ResourcesRoot => Resources.Root;

        public static void Reset(string persistentDataPath)
        {
            Engine.Reset();
            Input.ClearTouches();
            Input.mousePosition = Vector3.zero;
            Screen.width = 1920;
            Screen.height = 1080;
            Application.ResetDefaults();
            Application.persistentDataPath = persistentDataPath;
            Debug.isDebugBuild = false;
        }

        public static void Step() => Engine.Step();
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameTime - 1e-4);
            for (int i = 0; i < frames; i++) Engine.Step();
        }
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double end = Engine.time + maxSeconds;
            while (!condition())
            {
                if (Engine.time >= end - 1e-6) return false;
                Engine.Step();
            }
            return true;
        }

        public static void RegisterScene(string name, Action build) => Engine.scenes[name] = build;

        public static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

        public static object Get(object target, string field) => Field(target, field).GetValue(target);

        /// <summary>A path of object names; "Name#2" is the third sibling of that name.</summary>
        public static GameObject Find(string path) => Walk(null, path);

        // The one path walker: from the scene's roots (from == null) or below an object.
        internal static GameObject Walk(Transform from, string path)
        {
            GameObject current = from?.gameObject;
            foreach (var part in path.Split('/'))
            {
                int hash = part.LastIndexOf('#');
                string name = hash > 0 ? part.Substring(0, hash) : part;
                int index = hash > 0 ? int.Parse(part.Substring(hash + 1)) : 0;
                var candidates = current == null
                    ? Roots
                    : Enumerable.Range(0, current.transform.childCount).Select(i => current.transform.GetChild(i).gameObject);
                current = candidates.Where(g => g.name == name).ElementAtOrDefault(index);
                if (current == null) return null;
            }
            return current;
        }

        public static IEnumerable<GameObject> Roots => Engine.AllGameObjects().Where(g => g.transform.parent == null && !g.isPrefab);

        public static GameObject Prefab(string name) => new GameObject(name) { isPrefab = true };

        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static FieldInfo Field(object target, string name)
        {
            for (var t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, All);
                if (f != null) return f;
            }
            throw new MissingFieldException(target.GetType().FullName, name);
        }
    }

    internal static class Engine
    {
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static string pendingScene;
        static AsyncOperation pendingSceneOp;
        // Other stand-ins' waits (the store's for the network): each is polled once a frame until it returns true.
        static readonly List<Func<bool>> waits = new List<Func<bool>>();
        internal static int frameCount;
        internal static double time;

        internal static void Reset()
        {
            foreach (var g in gameObjects.ToArray())
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            gameObjects.Clear();
            behaviours.Clear();
            pendingDestroy.Clear();
            waits.Clear();
            scenes.Clear();
            pendingScene = null;
            pendingSceneOp = null;
            frameCount = 0;
            time = 0;
            Coroutines.Clear();
        }

        internal static void Register(GameObject go) => gameObjects.Add(go);
        internal static void WaitUntil(Func<bool> done) => waits.Add(done);
        internal static GameObject[] AllGameObjects() => gameObjects.ToArray();

        internal static IEnumerable<GameObject> Subtree(GameObject g)
        {
            yield return g;
            foreach (var c in g.transform.children.ToArray())
                foreach (var d in Subtree(c.gameObject)) yield return d;
        }

        internal static object Construct(Type t) => Activator.CreateInstance(t, nonPublic: true);

        // Lifecycle ------------------------------------------------------------------------------------

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
            if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
            var c = NewComponent(go, type);
            if (go.activeInHierarchy) Wake(c);
            return c;
        }

        static Component NewComponent(GameObject go, Type type)
        {
            var c = (Component)Construct(type);
            c.attach(go);
            go.components.Add(c);
            if (c is MonoBehaviour mb) behaviours.Add(mb);
            return c;
        }

        static void Wake(Component c)
        {
            if (!(c is Behaviour b) || b.destroyed) return;
            if (!b.awoken)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            if (b._enabled && !b.enabledNow && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enabledNow = true;
                Send(b, "OnEnable");
            }
        }

        static void Disable(Component c)
        {
            if (!(c is Behaviour b) || !b.enabledNow) return;
            b.enabledNow = false;
            Send(b, "OnDisable");
        }

        // An inactive or destroyed object's behaviours stop their coroutines; disabling one alone does not.
        static void Deactivate(Component c)
        {
            Disable(c);
            if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
        }

        internal static void Propagate(GameObject go, bool active)
        {
            foreach (var g in Subtree(go).ToArray())
                foreach (var c in g.components.ToArray())
                {
                    if (active) { if (g.activeInHierarchy) Wake(c); }
                    else if (!g.activeInHierarchy) Deactivate(c);
                }
        }

        internal static void SetEnabled(Behaviour b, bool value)
        {
            // Enabling here sends Awake to a behaviour that has not had it, even when its object
            // is inactive. Unity sends Awake only once the object is active in the hierarchy.
            if (value) Wake(b);
            else Disable(b);
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void Send(Object target, string message)
        {
            var type = target.GetType();
            if (!messages.TryGetValue((type, message), out var m))
            {
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = m;
            }
            if (m == null) return;
            try
            {
                var result = m.Invoke(target, null);
                // Any message whose method returns an IEnumerator is started as a coroutine here.
                // Unity does this for Start, but reports an error for Awake, Update or OnEnable
                // written as coroutines.
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        // Destroy --------------------------------------------------------------------------------------

        internal static void QueueDestroy(Object o)
        {
            if (!o || o.destroyQueued) return;
            o.destroyQueued = true;
            pendingDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            switch (o)
            {
                case GameObject go:
                    var all = Subtree(go).ToArray();
                    foreach (var g in all)
                        foreach (var c in g.components.ToArray()) Deactivate(c);
                    foreach (var g in all)
                        foreach (var c in g.components.ToArray()) if (c is Behaviour b && b.awoken) Send(b, "OnDestroy");
                    foreach (var g in all)
                    {
                        g.destroyed = true;
                        foreach (var c in g.components) { c.destroyed = true; if (c is MonoBehaviour mb) behaviours.Remove(mb); }
                        gameObjects.Remove(g);
                    }
                    go.transform.parent?.children.Remove(go.transform);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    break;
                case Component comp:
                    Deactivate(comp);
                    if (comp is MonoBehaviour m) behaviours.Remove(m);
                    if (comp is Behaviour bh && bh.awoken) Send(bh, "OnDestroy");
                    comp.destroyed = true;
                    comp.gameObject.components.Remove(comp);
                    break;
                // Other objects, such as a ScriptableObject, are only marked destroyed here. Unity
                // would also send them OnDisable and OnDestroy.
                default:
                    o.destroyed = true;
                    break;
            }
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // Frames ---------------------------------------------------------------------------------------

        internal static void Step()
        {
            frameCount++;
            if (pendingScene != null) LoadPendingScene();
            foreach (var mb in behaviours.ToArray())
                if (!mb.started && mb.enabledNow && !mb.destroyed) { mb.started = true; Send(mb, "Start"); }
            // Start and Update are the only frame messages this loop sends. Unity also sends
            // LateUpdate after each Update pass, and FixedUpdate as well. Time also advances by
            // the fixed FrameTime at the end of Step, where Unity's frame time varies.
            foreach (var mb in behaviours.ToArray())
                if (mb.started && mb.enabledNow && !mb.destroyed) Send(mb, "Update");
            foreach (var done in waits.ToArray())
                if (done()) waits.Remove(done);
            Coroutines.Tick();
            while (pendingDestroy.Count > 0)
            {
                var batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            time += StandIn.FrameTime;
        }

        // Scenes ---------------------------------------------------------------------------------------

        internal static AsyncOperation LoadScene(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            pendingScene = name;
            pendingSceneOp = new AsyncOperation();
            return pendingSceneOp;
        }

        static void LoadPendingScene()
        {
            var name = pendingScene;
            var op = pendingSceneOp;
            pendingScene = null;
            pendingSceneOp = null;
            foreach (var root in StandIn.Roots.Where(g => !g.dontDestroyOnLoad).ToArray())
                DestroyNow(root);
            scenes[name]();
            StandIn.Print($"[scene] loaded {name}");
            op.isDone = true;
        }

        // Instantiate ----------------------------------------------------------------------------------

        internal static Object Instantiate(Object original, Transform parent)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            switch (original)
            {
                case GameObject g:
                    return CloneGameObject(g, parent, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                case Component c:
                    var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                    CloneGameObject(c.gameObject, parent, map);
                    return (Object)map[c];
                // Instantiating any other Object, such as a ScriptableObject, throws here, while
                // Unity clones it.
                default:
                    throw new NotSupportedException("Instantiate of " + original.GetType());
            }
        }

        static GameObject CloneGameObject(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var pairs = new List<(Component, Component)>();
            var root = CloneTree(src, map, pairs);
            root.name = src.name + "(Clone)";
            foreach (var (from, to) in pairs) CopyFields(from, to, map);
            bool active = root._activeSelf;
            root._activeSelf = false;
            if (parent != null) root.transform.SetParent(parent, false);
            root._activeSelf = active;
            if (root.activeInHierarchy) Propagate(root, true);
            return root;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(src.name) { _activeSelf = false };
            map[src] = go;
            foreach (var c in src.components)
            {
                if (c is Transform st)
                {
                    var t = (RectTransform)go.transform;
                    map[c] = t;
                    t.localPosition = st.localPosition;
                    t.localScale = st.localScale;
                    t.rotation = st.rotation;
                    if (st is RectTransform sr) { t.rect = sr.rect; t.anchorMin = sr.anchorMin; t.anchorMax = sr.anchorMax; }
                    continue;
                }
                var n = NewComponent(go, c.GetType());
                map[c] = n;
                pairs.Add((c, n));
            }
            foreach (var child in src.transform.children)
            {
                var cg = CloneTree(child.gameObject, map, pairs);
                cg.transform.SetParent(go.transform, false);
                cg._activeSelf = child.gameObject.activeSelf;
            }
            go._activeSelf = src.activeSelf;
            return go;
        }

        static readonly HashSet<string> engineState = new HashSet<string> { "awoken", "enabledNow", "started", "destroyed", "destroyQueued", "_gameObject", "_name" };

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Engine).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engineType ? engineState.Contains(f.Name) : !SerializerRule.Serialized(f)) continue;
                    f.SetValue(to, CloneValue(f.GetValue(from), map));
                }
            }
        }

        static object CloneValue(object v, Dictionary<object, object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var n) ? n : o;
                case string _: return v;
                case UnityEngine.Events.UnityEventBase e: return e.Copy(o => map.TryGetValue(o, out var m) ? m : o);
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map), i);
                    return na;
            }
            var t = v.GetType();
            if (t.IsValueType || t.IsSubclassOf(typeof(Delegate))) return v;
            if (v is IList list && SerializerRule.IsList(t))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var item in list) nl.Add(CloneValue(item, map));
                return nl;
            }
            if (!SerializerRule.SerializableClass(t)) return v;
            var copy = SerializerRule.New(t);
            CopyFields(v, copy, map);
            return copy;
        }
    }

    // Unity's serializer rule, one for Instantiate and JsonUtility: a field is serialised when it is public or
    // [SerializeField], not readonly or [NonSerialized], and of a primitive, string, enum, struct, UnityEngine.Object,
    // UnityEvent or [Serializable] class, or an array or List<T> of these.
    internal static class SerializerRule
    {
        internal static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && SerializableType(f.FieldType);

        static bool SerializableType(Type t)
        {
            // Any struct passes here, marked [Serializable] or not. Unity serializes a custom
            // struct only when it carries [Serializable].
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t)) return true;
            // Arrays of arrays or lists, lists of arrays, and multidimensional arrays all pass
            // here at any depth. Unity's serializer skips such nested and multidimensional
            // containers.
            if (t.IsArray) return SerializableType(t.GetElementType());
            if (IsList(t)) return SerializableType(t.GetGenericArguments()[0]);
            return SerializableClass(t);
        }

        internal static bool SerializableClass(Type t) =>
            t.IsClass && !t.IsAbstract && (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Delegate).IsAssignableFrom(t);

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        // A new instance as the serializer makes one: by the parameterless constructor, else with no constructor run.
        internal static object New(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
    }
}
