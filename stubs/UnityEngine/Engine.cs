// Stand-in for the Unity engine's player loop and services (UnityEngine): scene load, the frame
// (FixedUpdate, physics, Update, coroutines, LateUpdate, visibility, end of frame, destroys),
// Time, Input, Screen, Application, PlayerPrefs, Debug and QualitySettings. The host side
// (LoadScene, Prefab, Frame, SetPointer, KeyUp) lets the example and the tests drive it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Action> later = new List<Action>();
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static bool wakeAtOnce = true;
        internal static double time, realtime;

        /// <summary>Exceptions thrown by the scripts' messages; Unity logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        public static int FrameCount { get; private set; }

        /// <summary>Starts a fresh scene: build creates its objects and sets their fields, then every
        /// active component gets Awake and OnEnable, and Start before its first Update.</summary>
        public static void LoadScene(Action build)
        {
            foreach (var g in objects) { g.destroyed = true; g.components.ForEach(c => c.destroyed = true); }
            objects.Clear(); destroyQueue.Clear(); coroutines.Clear(); pendingStart.Clear(); later.Clear();
            touching.Clear(); Errors.Clear();
            time = realtime = 0; FrameCount = 0; Time.timeScale = 1;
            Input.Reset(); Social.Reset(); Heyzap.HeyzapAds.Reset(); Tapdaq.Reset(); AndroidInAppPurchaseManager.Reset();
            wakeAtOnce = false;
            try { build(); }
            finally { wakeAtOnce = true; }
            foreach (var g in objects.ToList())
                if (g.activeInHierarchy)
                    foreach (var c in g.components.ToList()) Wake(c);
        }

        /// <summary>Makes an object and its children an asset: it never runs and no lookup sees it.</summary>
        public static GameObject Prefab(GameObject go)
        {
            foreach (var g in Tree(go)) { g.isAsset = true; objects.Remove(g); }
            return go;
        }

        /// <summary>Runs one frame of 0.02 s; input handled by the UI (a tap on a button) runs at the
        /// start of its Update phase, as Unity's event system does.</summary>
        public static void Frame(Action uiInput = null)
        {
            FrameCount++;
            realtime += 0.02;
            time += Time.deltaTime;
            Input.BeginFrame();
            var due = later.ToList();
            later.Clear();
            foreach (var a in due) Guard(a);
            RunStarts();
            if (Time.timeScale > 0)
            {
                // FixedUpdate and physics run exactly once per frame here; Unity may run them zero
                // or several times in one frame to keep a fixed timestep.
                Broadcast("FixedUpdate");
                Physics();
            }
            RunStarts();
            if (uiInput != null) Guard(uiInput);
            Broadcast("Update");
            RunCoroutines(false);
            Broadcast("LateUpdate");
            Visibility();
            RunCoroutines(true);
            foreach (var o in destroyQueue.Distinct().ToList()) DestroyNow(o);
            destroyQueue.Clear();
        }

        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        /// <summary>The pointer for the next frame (screen pixels).</summary>
        public static void SetPointer(bool down, float x, float y) => Input.Set(down, new Vector3(x, y, 0));
        public static void SetPointer(bool down) => Input.Set(down, Input.mousePosition);
        /// <summary>A key released in the next frame.</summary>
        public static void KeyUp(KeyCode key) => Input.pendingKeys.Add(key);

        /// <summary>Runs an action at the start of the next frame (an answer from outside the phone).</summary>
        internal static void Later(Action a) => later.Add(a);

        internal static IEnumerable<GameObject> Tree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Tree(c.gameObject)));

        internal static void Wake(Component c)
        {
            if (c.destroyed || c.gameObject.isAsset || !c.gameObject.activeInHierarchy) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
                if (c is MonoBehaviour mb) pendingStart.Add(mb);
            }
            if (c is Behaviour b && b.enabled) Send(c, "OnEnable");
        }

        static bool Runs(Behaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        static void RunStarts()
        {
            foreach (var mb in pendingStart.ToList())
            {
                if (mb.destroyed) { pendingStart.Remove(mb); continue; }
                if (!Runs(mb)) continue;
                pendingStart.Remove(mb);
                mb.started = true;
                Send(mb, "Start");
            }
        }

        static void Broadcast(string message)
        {
            var all = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (var mb in all)
                if (mb.started && Runs(mb)) Send(mb, message);
        }

        internal static void Send(Component c, string message, object arg = null)
        {
            if (!(c is MonoBehaviour)) return;
            var key = (c.GetType(), message);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = c.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == (arg == null ? 0 : 1));
                methods[key] = m;
            }
            if (m != null) Guard(() => m.Invoke(c, arg == null ? null : new[] { arg }));
        }

        static void SendAll(GameObject g, string message, object arg = null)
        {
            foreach (var c in g.components.ToList())
                if (c.awoken && !c.destroyed) Send(c, message, arg);
        }

        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
                Errors.Add(e);
                Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
            }
        }

        /// <summary>Runs a coroutine to its next yield; false once it has ended.</summary>
        internal static bool Step(Coroutine co)
        {
            bool more = false;
            Guard(() => more = co.routine.MoveNext());
            if (!more) return false;
            co.waitingFor = co.routine.Current;
            co.startFrame = FrameCount;
            if (co.waitingFor is WaitForSeconds w) co.resumeAt = (float)time + w.seconds;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToList())
            {
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
                // Any yielded value other than the two waits resumes on the next frame, so
                // yielding another Coroutine waits one frame here, not until that coroutine ends
                // as in Unity.
                bool ready = co.waitingFor is WaitForEndOfFrame ? endOfFrame
                    : !endOfFrame && (co.waitingFor is WaitForSeconds ? time >= co.resumeAt - 1e-4 : co.startFrame < FrameCount);
                if (ready && !Step(co)) coroutines.Remove(co);
            }
        }

        static Bounds Box(Collider2D c)
        {
            var s = c.transform.lossyScale;
            return new Bounds(c.transform.position, new Vector3(c.size.x * Math.Abs(s.x), c.size.y * Math.Abs(s.y), 0));
        }

        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;

        static void Physics()
        {
            var live = objects.Where(g => g.activeInHierarchy).ToList();
            // Bodies move by velocity alone, with no gravity, drag or collision response; a
            // dynamic Rigidbody2D in Unity falls under gravity by default.
            foreach (var rb in live.SelectMany(g => g.components).OfType<Rigidbody2D>().ToList())
                rb.transform.position += (Vector3)(rb.velocity * Time.deltaTime);

            var cols = live.SelectMany(g => g.components).OfType<Collider2D>().Where(c => c.enabled)
                .Select(c => (c, box: Box(c), body: c.GetComponent<Rigidbody2D>() != null)).ToList();
            // Every overlapping box pair with at least one body counts as a trigger, with no
            // isTrigger check and no OnTriggerStay2D or OnTriggerExit2D; Unity sends
            // OnTriggerEnter2D only when one of the colliders is a trigger.
            var now = new HashSet<(Collider2D, Collider2D)>();
            var enter = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
            {
                if (!cols[i].body) continue;
                for (int j = 0; j < cols.Count; j++)
                {
                    if (i == j || (cols[j].body && j < i) || !Overlap(cols[i].box, cols[j].box)) continue;
                    var pair = (cols[i].c, cols[j].c);
                    var seen = (cols[j].c, cols[i].c);
                    now.Add(pair);
                    if (!touching.Contains(pair) && !touching.Contains(seen)) enter.Add(pair);
                }
            }
            touching = now;
            foreach (var (a, b) in enter)
            {
                SendAll(a.gameObject, "OnTriggerEnter2D", b);
                SendAll(b.gameObject, "OnTriggerEnter2D", a);
            }
        }

        static void Visibility()
        {
            var live = objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).ToList();
            var views = live.OfType<Camera>().Where(c => c.enabled).Select(c => c.View()).ToList();
            foreach (var r in live.OfType<Renderer>().ToList())
            {
                bool visible = r.enabled && views.Any(v => Overlap(v, r.bounds));
                if (visible == r.seen) continue;
                r.seen = visible;
                SendAll(r.gameObject, visible ? "OnBecameVisible" : "OnBecameInvisible");
            }
        }

        /// <summary>
        /// Sends no OnDisable or OnDestroy to the destroyed scripts, unlike Unity, which calls them
        /// as the object goes.
        /// </summary>
        static void DestroyNow(Object o)
        {
            if (o is GameObject go)
            {
                go.transform.parent?.children.Remove(go.transform);
                foreach (var g in Tree(go).ToList())
                {
                    g.destroyed = true;
                    foreach (var c in g.components) c.destroyed = true;
                    objects.Remove(g);
                }
            }
            else
            {
                o.destroyed = true;
                if (o is Component c) c.gameObject.components.Remove(c);
            }
        }

        /// <summary>Instantiate: copies the object with its children and components; fields that
        /// pointed at parts of the original point at the matching parts of the copy.</summary>
        internal static GameObject Clone(GameObject original)
        {
            var map = new Dictionary<Object, Object>();
            bool wake = wakeAtOnce;
            wakeAtOnce = false;
            GameObject copy;
            try
            {
                copy = CopyTree(original, null, map);
                copy.name = original.name + "(Clone)";
                foreach (var pair in map)
                    if (pair.Key is Component src && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
            }
            finally { wakeAtOnce = wake; }
            if (wake)
                foreach (var g in Tree(copy).ToList())
                    foreach (var c in g.components.ToList()) Wake(c);
            return copy;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name) { tag = src.tag };
            if (src.transform is RectTransform rt) g.AddComponent<RectTransform>().anchoredPosition = rt.anchoredPosition;
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.parent = parent;
            g.transform.localPosition = src.transform.localPosition;
            g.transform.localRotation = src.transform.localRotation;
            g.transform.localScale = src.transform.localScale;
            foreach (var c in src.components)
                if (!(c is Transform)) map[c] = g.AddComponent(c.GetType());
            foreach (var child in src.transform.children) CopyTree(child.gameObject, g.transform, map);
            g.SetActive(src.activeSelf);
            return g;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            // Engine types copy their whole state; scripts copy their public (serialized) fields.
            for (var t = src.GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.Attributes.HasFlag(FieldAttributes.NotSerialized) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    // A script's non-public fields stay at their initial values on the copy,
                    // whereas Unity also copies private fields marked SerializeField.
                    if (!f.IsPublic && t.Assembly != typeof(Engine).Assembly) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var m) ? m : o;
            // Only arrays are copied and remapped; a List field is shared with the original,
            // whereas Unity gives the copy its own list with references remapped.
            if (value is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            return value;
        }
    }

    public static class Time
    {
        public static float timeScale { get; set; } = 1;
        /// <summary>
        /// Each frame is a fixed 0.02 s of unscaled time, so deltaTime is 0.02 times timeScale
        /// whatever the real clock does; Unity measures the real frame time.
        /// </summary>
        public static float deltaTime => 0.02f * timeScale;
        public static float unscaledDeltaTime => 0.02f;
        public static float time => (float)Engine.time;
        public static float realtimeSinceStartup => (float)Engine.realtime;
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        static bool pendingDown, held, down, up;
        static Vector3 pendingPosition;
        internal static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only button 0 ever reports; Unity also tracks the right and middle buttons as 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);

        internal static void Set(bool isDown, Vector3 position) { pendingDown = isDown; pendingPosition = position; }

        internal static void BeginFrame()
        {
            down = pendingDown && !held;
            up = !pendingDown && held;
            held = pendingDown;
            mousePosition = pendingPosition;
            keysUp.Clear();
            keysUp.UnionWith(pendingKeys);
            pendingKeys.Clear();
        }

        internal static void Reset()
        {
            pendingDown = held = down = up = false;
            pendingKeys.Clear();
            keysUp.Clear();
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait screen of 720 by 1280; Unity gives the device's real size.
        /// </summary>
        public static int width => 720;
        public static int height => 1280;
    }

    public enum RuntimePlatform { Android, IPhonePlayer }

    public static class Application
    {
        public static int targetFrameRate;
        /// <summary>
        /// Always Android here; Unity reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>Set by the host; the working directory by default.</summary>
        public static string persistentDataPath = Directory.GetCurrentDirectory();
        /// <summary>
        /// Only prints the address; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class QualitySettings
    {
        public static int level;
        public static void SetQualityLevel(int index) => level = index;
    }

    /// <summary>In memory for the process; DeleteAll is a fresh install.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static void Save() { }
        public static void DeleteAll() => values.Clear();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }
}
