// Stand-in for the Unity engine: the player loop that Unity's player runs. One Step() is one frame:
// game time advances by 1/60 s, input and pointer events are delivered, Start/Update run, queued async
// continuations are drained, then destroys and scene loads happen at the end of the frame.
// The player program and the tests register the scenes and prefabs and drive it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal class SceneData
        {
            public string name, path;
            public readonly List<GameObject> roots = new List<GameObject>();
        }

        internal static SceneData ActiveScene = new SceneData { name = "", path = "" };
        internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };

        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> s_prefabs = new Dictionary<string, Func<GameObject>>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static string s_pendingScene;
        static readonly LoopContext s_context = new LoopContext();

        /// <summary>Raised once a frame, after Update, on the loop's thread (UniTask's timers hang here).</summary>
        public static event Action Tick;
        /// <summary>True once Application.Quit has been called.</summary>
        public static bool QuitRequested { get; set; }
        /// <summary>The URLs Application.OpenURL was asked to open, oldest first.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>Where Resources.Load reads from: the checkout's src/Resources.</summary>
        public static string ResourcesRoot = Path.Combine(FindCheckout(), "src", "Resources");

        internal static string FindCheckout()
        {
            for (DirectoryInfo d = new DirectoryInfo(Path.GetDirectoryName(typeof(Engine).Assembly.Location)); d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) return d.FullName;
            }
            return Directory.GetCurrentDirectory();
        }

        // ---------------------------------------------------------------- tables

        /// <summary>What a scene file holds: called when the scene loads, it creates the scene's objects.</summary>
        public static void RegisterScene(string path, Action build) => s_scenes[path] = build;
        /// <summary>A prefab that Resources.Load&lt;GameObject&gt;(path) returns; Instantiate copies it into the scene.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build) => s_prefabs[path] = build;

        internal static GameObject LoadPrefab(string path)
        {
            if (!s_prefabs.TryGetValue(path, out var build)) return null;
            SceneData keep = ActiveScene;
            var asset = new SceneData { name = "prefab" };
            ActiveScene = asset;
            // Each call builds a new prefab object, where Unity's Resources.Load returns the same
            // loaded asset every time.
            try { return build(); }
            finally { ActiveScene = keep; }
        }

        internal static void RequestScene(string path) => s_pendingScene = path;

        /// <summary>Loads a scene at once (the first scene of a run, or a test's fresh start).</summary>
        public static void LoadSceneNow(string path)
        {
            s_pendingScene = path;
            EndOfFrame();
        }

        // ---------------------------------------------------------------- frame

        public static void Step()
        {
            SynchronizationContext keep = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(s_context);
            try
            {
                foreach (GameObject root in AllRoots())
                {
                    if (root.GetComponent<Canvas>() != null) root.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
                }
                Time.frameCount++;
                Time.time += Time.deltaTime;
                Input.BeginFrame();
                Input.DeliverPointer();
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                {
                    if (mb.started || !IsRunning(mb)) continue;
                    mb.started = true;
                    Call(mb, "Start");
                }
                foreach (MonoBehaviour mb in s_behaviours.ToArray())
                {
                    if (mb.started && IsRunning(mb)) Call(mb, "Update");
                }
                Guard(() => Tick?.Invoke());
                s_context.Drain();
                EndOfFrame();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(keep);
            }
        }

        /// <summary>As Unity does on quit: every object is destroyed, OnDestroy called.</summary>
        public static void Shutdown()
        {
            // On quit, Unity sends OnApplicationQuit to scripts before it destroys them; this stub
            // only destroys them.
            foreach (GameObject root in AllRoots()) QueueDestroy(root);
            EndOfFrame();
        }

        /// <summary>Steps frames until the given game time has passed.</summary>
        public static void Wait(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-5f && !QuitRequested) Step();
        }

        static bool IsRunning(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;

        static void EndOfFrame()
        {
            while (s_destroyQueue.Count > 0)
            {
                Object[] items = s_destroyQueue.ToArray();
                s_destroyQueue.Clear();
                foreach (Object o in items) DestroyNow(o);
            }
            if (s_pendingScene != null)
            {
                string path = s_pendingScene;
                s_pendingScene = null;
                SceneData old = ActiveScene;
                foreach (GameObject root in old.roots.ToArray()) DestroyNow(root);
                Guard(() => SceneManager.RaiseUnloaded(new Scene(old)));
                ActiveScene = new SceneData { name = path.Split('/').Last(), path = path };
                // An unknown scene throws here, after the old scene's objects are already gone.
                // Unity instead logs an error and keeps the current scene.
                if (!s_scenes.TryGetValue(path, out Action build)) throw new ArgumentException("Scene '" + path + "' is not in the player's scene table");
                build();
            }
        }

        // ---------------------------------------------------------------- objects

        internal static bool IsLive(GameObject go) => go.scene != null && go.scene.name != "prefab";

        /// <summary>The roots of the active scene, then those kept by DontDestroyOnLoad.</summary>
        public static IEnumerable<GameObject> AllRoots() => ActiveScene.roots.Concat(DontDestroyScene.roots).ToArray();

        internal static void RemoveRoot(GameObject go)
        {
            go.scene?.roots.Remove(go);
        }

        internal static void OnComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                s_behaviours.Add(mb);
                if (IsLive(c.gameObject) && c.gameObject.activeInHierarchy) Awaken(mb);
            }
        }

        static void Awaken(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && !mb.destroyed) Call(mb, "OnEnable");
        }

        internal static List<(GameObject, bool)> ActiveStates(GameObject go)
        {
            return go.transform.SelfAndDescendants().Select(t => (t.gameObject, t.gameObject.activeInHierarchy)).ToList();
        }

        internal static void ApplyActiveChanges(List<(GameObject, bool)> before)
        {
            foreach (var (go, was) in before)
            {
                bool now = go.activeInHierarchy;
                if (was == now || !IsLive(go)) continue;
                foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                {
                    if (now && !mb.awoken) Awaken(mb);
                    else if (mb.enabled) Call(mb, now ? "OnEnable" : "OnDisable");
                }
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !obj.destroyed && !s_destroyQueue.Contains(obj)) s_destroyQueue.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform t in go.transform.SelfAndDescendants().Reverse())
                {
                    foreach (Component c in t.gameObject.components.ToArray()) DestroyComponent(c);
                    t.gameObject.destroyed = true;
                }
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                RemoveRoot(go);
            }
            else if (obj is Transform t2)
            {
                // Unity refuses to destroy a Transform and logs an error; this stub destroys the
                // whole GameObject instead.
                DestroyNow(t2.gameObject);
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken && mb.enabled && c.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                if (mb.awoken) Call(mb, "OnDestroy");
                s_behaviours.Remove(mb);
            }
            c.destroyed = true;
        }

        /// <summary>Instantiate: a deep copy of the object's hierarchy, references inside it remapped, put in the active scene.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject srcRoot = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copyRoot = CloneTree(srcRoot, map);
            foreach (var pair in map.ToArray())
            {
                if (pair.Value is Component comp) Remap(comp, map);
            }
            // Unity's Instantiate without a parent makes the copy a scene root. This stub gives a
            // copy of a child in a live scene the source's parent and keeps its local values.
            if (srcRoot.transform.parent != null && IsLive(srcRoot))
            {
                copyRoot.transform._parent = null;
                copyRoot.scene = null;
                copyRoot.transform.SetParent(srcRoot.transform.parent, false);
            }
            copyRoot.name = srcRoot.name + "(Clone)";
            foreach (Transform t in copyRoot.transform.SelfAndDescendants())
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (MonoBehaviour mb in t.gameObject.GetComponents<MonoBehaviour>()) Awaken(mb);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(src.name, src.transform.parent == null ? ActiveScene : null);
            map[src] = copy;
            copy.SetActiveRaw(src.activeSelf);
            foreach (Component c in src.components)
            {
                Component cc;
                if (c is Transform)
                {
                    if (c is RectTransform) copy.AddComponentRaw(typeof(RectTransform));
                    cc = copy.transform;
                    cc.transform.localPosition = c.transform.localPosition;
                    cc.transform.localScale = c.transform.localScale;
                    cc.transform.localRotation = c.transform.localRotation;
                    if (c is RectTransform r) ((RectTransform)cc).sizeDelta = r.sizeDelta;
                }
                else
                {
                    cc = (Component)CopyFields(c);
                    cc.gameObject = copy;
                    copy.components.Add(cc);
                    if (cc is MonoBehaviour mb) { mb.awoken = false; mb.started = false; s_behaviours.Add(mb); }
                }
                map[c] = cc;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cg = CloneTree(child.gameObject, map);
                cg.transform._parent = copy.transform;
                copy.transform.children.Add(cg.transform);
                cg.scene = copy.scene;
            }
            return copy;
        }

        static object CopyFields(object src)
        {
            MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
            // Unity's Instantiate copies only serialized fields and leaves the others at their
            // initial values. Here every field is copied, so private state carries over to the
            // copy.
            object copy = clone.Invoke(src, null);
            for (Type t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Value lists of a component (its points, its cells) are copied, not shared.
                    object v = f.GetValue(copy);
                    // Only arrays and dictionaries get their own copy here. A List field stays
                    // shared between the original and the copy, where Unity gives the copy its own
                    // serialized list.
                    if (v is Array a && !(v is Object)) f.SetValue(copy, a.Clone());
                    else if (v != null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(Dictionary<,>)) f.SetValue(copy, Activator.CreateInstance(f.FieldType, v));
                }
            }
            return copy;
        }

        static void Remap(Component comp, Dictionary<Object, Object> map)
        {
            for (Type t = comp.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only fields that hold an object directly are remapped. References inside
                    // arrays or lists still point at the original hierarchy, unlike Unity, which
                    // remaps them too.
                    if (f.GetValue(comp) is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(comp, mapped);
                }
            }
        }

        // ---------------------------------------------------------------- messages

        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Call(MonoBehaviour mb, string message)
        {
            var key = (mb.GetType(), message);
            if (!s_methods.TryGetValue(key, out MethodInfo m))
            {
                for (Type t = mb.GetType(); t != null && m == null; t = t.BaseType)
                {
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                s_methods[key] = m;
            }
            if (m != null) Guard(() => m.Invoke(mb, null));
        }

        /// <summary>As in Unity, an exception in a script is logged and the frame goes on.</summary>
        internal static void Guard(Action act)
        {
            try { act(); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Async continuations are posted here and run on the loop's thread, once a frame.</summary>
        sealed class LoopContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> _queue = new Queue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (_queue) _queue.Enqueue((d, state));
            }

            public override void Send(SendOrPostCallback d, object state) => d(state);

            public void Drain()
            {
                for (int n = 0; n < 100000; n++)
                {
                    (SendOrPostCallback d, object state) item;
                    lock (_queue)
                    {
                        if (_queue.Count == 0) return;
                        item = _queue.Dequeue();
                    }
                    Guard(() => item.d(item.state));
                }
            }
        }
    }
}
