// Stand-in for Unity's engine (UnityEngine): the host/test facing driver (not a Unity API). It owns
// the scene, runs the frame loop and the lifecycle messages, loads scenes and prefabs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class Engine
    {
        // ---- host/test facing API ----
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static float FrameTime = 1 / 30f;
        public static float ClipLength = 0.5f;
        public static TextWriter LogWriter = TextWriter.Null;
        public static readonly List<Action> InputHooks = new List<Action>();
        public static readonly List<Action> LateHooks = new List<Action>();
        public static readonly List<Action> ResetHooks = new List<Action>();
        public static readonly List<string> OpenedUrls = new List<string>();
        public static readonly List<string> GuiLabels = new List<string>();
        // Exceptions thrown by scripts (logged and swallowed, as the engine does).
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool QuitRequested;
        public static RuntimePlatform Platform = RuntimePlatform.LinuxPlayer;
        public static string LoadedScene { get; private set; }

        static string persistentDataPath, deviceId;

        public static string PersistentDataPath
        {
            get
            {
                if (persistentDataPath == null) persistentDataPath = Path.Combine(Path.GetTempPath(), "rummy-persistent");
                Directory.CreateDirectory(persistentDataPath);
                return persistentDataPath;
            }
            set => persistentDataPath = value;
        }

        public static string DeviceId
        {
            get
            {
                if (deviceId != null) return deviceId;
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Path.GetFullPath(PersistentDataPath)));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
            set => deviceId = value;
        }

        public static IEnumerable<GameObject> Roots => roots.ToArray();

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            prefabBuilders[path] = build;
            templates.Remove(path);
        }

        public static void SetPointer(Vector3 screenPos, bool down)
        {
            pointerPos = screenPos;
            pointerDown = down;
        }

        public static void PressKey(KeyCode key) { pendingKeys.Add(key); }

        public static void Step() => Step(FrameTime);

        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds - 1e-6f; t += FrameTime) Step(FrameTime);
        }

        public static void Step(float dt)
        {
            Time.frameCount++;
            // No cap is applied here, whereas Unity never lets deltaTime exceed
            // Time.maximumDeltaTime. For example, Step(1) advances a whole second in a single
            // frame.
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;
            GuiLabels.Clear();
            LatchInput();
            // Trigger contacts come first, as physics runs before the UI camera's input handling.
            TriggerStay();
            RunHooks(InputHooks);
            StartNew();
            foreach (MonoBehaviour b in LiveBehaviours())
                if (b.started && IsLive(b)) Call(b, "Update");
            StepCoroutines();
            // Behaviours get no LateUpdate or FixedUpdate message from this step, whereas Unity
            // calls both (FixedUpdate once per physics tick).
            RunHooks(LateHooks);
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (c is Animation a && a.enabled) a.Advance(Time.deltaTime);
                    else if (c is AudioSource s) s.Advance(dt);
                }
            }
            // OnGUI runs once per step, whereas Unity calls it once for each GUI event, so several
            // times a frame (layout and repaint among them).
            foreach (MonoBehaviour b in LiveBehaviours())
                if (IsLive(b)) Call(b, "OnGUI");
            if (pendingScene != null) LoadScene();
            FlushDestroys();
        }

        public static Collider Raycast(Vector3 screenPos)
        {
            var world = new Vector3(screenPos.x - Screen.width / 2f, screenPos.y - Screen.height / 2f, 0);
            Collider best = null;
            float bestZ = 0;
            foreach (BoxCollider c in LiveColliders())
            {
                if (c.gameObject.layer == 2) continue;
                Rect2 r = c.WorldRect();
                if (r.Empty || !r.Contains(world)) continue;
                if (best == null || r.center.z <= bestZ) { best = c; bestZ = r.center.z; }
            }
            return best;
        }

        public static void Reset()
        {
            pendingDestroy.Clear();
            for (int i = 0; i < 10 && roots.Count > 0; i++)
            {
                foreach (GameObject go in roots.ToArray()) DestroyNow(go);
                FlushDestroys();
            }
            foreach (Action hook in ResetHooks.ToArray()) hook();
            coroutines.Clear();
            pendingScene = null;
            pendingOp = null;
            templates.Clear();
            pendingKeys.Clear();
            Input.keysDown.Clear();
            Input.button = Input.buttonDown = Input.buttonUp = false;
            Input.mousePosition = Vector3.zero;
            Input.multiTouchEnabled = true;
            pointerDown = false;
            pointerPos = Vector3.zero;
            Time.time = Time.deltaTime = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            GuiLabels.Clear();
            OpenedUrls.Clear();
            Errors.Clear();
            QuitRequested = false;
            LoadedScene = null;
        }

        // ---- internals ----
        internal static int suspend;          // > 0: lifecycle calls wait (scene building, cloning)
        internal static int buildingTemplate; // > 0: new GameObjects are prefab templates
        internal static long objectCounter;

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
        static Vector3 pointerPos;
        static bool pointerDown;
        static string pendingScene;
        static AsyncOperation pendingOp;

        internal static void AddRoot(GameObject go)
        {
            int i = roots.Count;
            while (i > 0 && roots[i - 1].id > go.id) i--;
            roots.Insert(i, go);
        }

        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

        // Depth-first over the scene roots (creation order) and their children (sibling order).
        internal static List<GameObject> SceneObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject root in roots) Collect(root.transform, list);
            return list;
        }

        static void Collect(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform c in t.children) Collect(c, list);
        }

        internal static GameObject Prefab(string path)
        {
            if (templates.TryGetValue(path, out GameObject t)) return t;
            if (!prefabBuilders.TryGetValue(path, out Func<GameObject> build)) return null;
            buildingTemplate++;
            try { t = build(); }
            finally { buildingTemplate--; }
            templates[path] = t;
            return t;
        }

        internal static IEnumerable<string> PrefabPaths() => new List<string>(prefabBuilders.Keys);

        static void LatchInput()
        {
            Input.keysDown.Clear();
            Input.keysDown.UnionWith(pendingKeys);
            pendingKeys.Clear();
            Input.buttonDown = pointerDown && !Input.button;
            Input.buttonUp = !pointerDown && Input.button;
            Input.button = pointerDown;
            Input.mousePosition = pointerPos;
        }

        static void RunHooks(List<Action> hooks)
        {
            foreach (Action hook in hooks.ToArray())
            {
                try { hook(); }
                catch (Exception e) { ReportException(e); }
            }
        }

        internal static void ReportException(Exception e)
        {
            if (e is TargetInvocationException tie && tie.InnerException != null) e = tie.InnerException;
            Errors.Add(e);
            Debug.LogError(e.ToString());
        }

        // ---- lifecycle ----
        static bool IsLive(Component c) => !c.destroyed && c.live;

        // Components of type T on objects active in hierarchy that pass keep.
        static List<T> OnActiveObjects<T>(Func<T, bool> keep) where T : Component
        {
            var list = new List<T>();
            foreach (GameObject go in SceneObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is T t && keep(t)) list.Add(t);
            return list;
        }

        static List<MonoBehaviour> LiveBehaviours() => OnActiveObjects<MonoBehaviour>(mb => mb.live);

        // Awoken behaviours on active objects, enabled or not (trigger messages reach both).
        static List<MonoBehaviour> ActiveBehaviours() => OnActiveObjects<MonoBehaviour>(mb => mb.awoken);

        static List<BoxCollider> LiveColliders() => OnActiveObjects<BoxCollider>(b => b.enabled);

        // Brings the lifecycle state of every component below go in line with activity/enabled:
        // Awake once when first active, OnEnable/OnDisable on changes; coroutines stop when inactive.
        internal static void Sync(GameObject go)
        {
            if (suspend > 0 || go.template || go.destroyed) return;
            var list = new List<GameObject>();
            Collect(go.transform, list);
            foreach (GameObject g in list)
                foreach (Component c in g.components.ToArray()) SyncOne(c);
        }

        internal static void SyncOne(Component c)
        {
            if (suspend > 0 || !(c is MonoBehaviour mb) || mb.destroyed) return;
            GameObject g = mb.gameObject;
            if (g == null || g.template || g.destroyed) return;
            if (!mb.awoken && g.activeInHierarchy)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.destroyed || g.destroyed) return;
            bool shouldLive = mb.awoken && g.activeInHierarchy && mb.enabled;
            if (shouldLive && !mb.live)
            {
                mb.live = true;
                Call(mb, "OnEnable");
            }
            else if (!shouldLive && mb.live)
            {
                mb.live = false;
                Call(mb, "OnDisable");
            }
            if (!g.activeInHierarchy) mb.StopAllCoroutines();
        }

        static void StartNew()
        {
            for (int pass = 0; pass < 100; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour b in LiveBehaviours())
                {
                    if (b.started || !IsLive(b)) continue;
                    b.started = true;
                    any = true;
                    object r = Call(b, "Start");
                    if (r is System.Collections.IEnumerator e && IsLive(b)) b.StartCoroutine(e);
                }
                if (!any) return;
            }
        }

        /// <summary>
        /// OnTriggerStay is sent once for every pair of the behaviour's own enabled box and another
        /// live box whose 2D rectangles overlap. No rigidbody or trigger flag is checked, unlike
        /// Unity's physics, which sends trigger messages only when one collider is a trigger and a
        /// rigidbody takes part.
        /// </summary>
        static void TriggerStay()
        {
            List<BoxCollider> colliders = null;
            foreach (MonoBehaviour b in ActiveBehaviours())
            {
                if (Lookup(b.GetType(), "OnTriggerStay") == null) continue;
                if (colliders == null) colliders = LiveColliders();
                foreach (Component own in b.gameObject.components.ToArray())
                {
                    if (!(own is BoxCollider mine) || !mine.enabled) continue;
                    Rect2 r = mine.WorldRect();
                    if (r.Empty) continue;
                    foreach (BoxCollider other in colliders)
                    {
                        if (other.gameObject == b.gameObject || other.destroyed || !other.enabled) continue;
                        Rect2 o = other.WorldRect();
                        if (o.Empty || !r.Overlaps(o)) continue;
                        if (!b.destroyed && b.gameObject.activeInHierarchy) Message(b, "OnTriggerStay", other);
                    }
                }
            }
        }

        // ---- reflection ----
        static MethodInfo[] Lookup(Type type, string name)
        {
            lock (methodCache)
            {
                if (methodCache.TryGetValue((type, name), out MethodInfo[] found)) return found;
                found = null;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                {
                    var list = new List<MethodInfo>();
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public |
                                                          BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
                    if (list.Count > 0) found = list.ToArray();
                }
                return methodCache[(type, name)] = found;
            }
        }

        // Calls a parameterless message method; returns its result.
        static object Call(MonoBehaviour target, string name)
        {
            MethodInfo[] methods = Lookup(target.GetType(), name);
            if (methods == null) return null;
            foreach (MethodInfo m in methods)
                if (m.GetParameters().Length == 0) return Invoke(m, target, null);
            return null;
        }

        // SendMessage: the most-derived method of that name taking the value (or nothing).
        internal static void Message(MonoBehaviour target, string name, object value)
        {
            MethodInfo[] methods = Lookup(target.GetType(), name);
            if (methods == null) return;
            MethodInfo none = null;
            foreach (MethodInfo m in methods)
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { none = m; continue; }
                Type pt = ps[0].ParameterType;
                if (value == null ? !pt.IsValueType : pt.IsInstanceOfType(value))
                {
                    Invoke(m, target, new[] { value });
                    return;
                }
            }
            if (none != null) Invoke(none, target, null);
            else Debug.LogError("SendMessage " + name + ": " + target.GetType().Name + " has no matching parameters.");
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (Exception e)
            {
                ReportException(e);
                return null;
            }
        }

        // ---- coroutines ----
        internal static void StartCoroutine(Coroutine c)
        {
            coroutines.Add(c);
            c.lastFrame = Time.frameCount;
            c.Step();
        }

        // A coroutine waiting on one that just finished resumes in the same frame.
        internal static void CoroutineDone(Coroutine finished)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.waitFor == finished && !c.owner.destroyed && c.owner.gameObject.activeInHierarchy)
                {
                    c.lastFrame = Time.frameCount;
                    c.Step();
                }
        }

        static void StepCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { c.Stop(); continue; }
                if (c.lastFrame == Time.frameCount || !c.Ready) continue;
                c.lastFrame = Time.frameCount;
                c.Step();
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object obj)
        {
            if (obj is Transform) { Debug.LogError("Can't destroy a Transform; destroy its GameObject."); return; }
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null && go.template) { Debug.LogError("Destroying a prefab is not permitted."); return; }
            if (!(obj is GameObject) && !(obj is Component)) return;
            if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        static void FlushDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                Object obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                if (obj.destroyed) continue;
                if (obj is GameObject go) DestroyNow(go);
                else DestroyComponent((Component)obj);
            }
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            var list = new List<GameObject>();
            Collect(go.transform, list);
            foreach (GameObject g in list)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb && mb.live) { mb.live = false; Call(mb, "OnDisable"); }
            foreach (GameObject g in list)
                foreach (Component c in g.components.ToArray())
                    if (c is MonoBehaviour mb)
                    {
                        mb.StopAllCoroutines();
                        if (mb.awoken && !mb.destroyed) Call(mb, "OnDestroy");
                    }
            go.transform.Detach();
            foreach (GameObject g in list)
            {
                g.destroyed = true;
                foreach (Component c in g.components) c.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.gameObject == null || c.gameObject.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.live) { mb.live = false; Call(mb, "OnDisable"); }
                mb.StopAllCoroutines();
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            c.gameObject.components.Remove(c);
            c.destroyed = true;
        }

        // ---- scenes ----
        internal static AsyncOperation RequestLoad(string name)
        {
            if (!scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been registered.");
                return null;
            }
            pendingScene = name;
            pendingOp = new AsyncOperation();
            return pendingOp;
        }

        static void LoadScene()
        {
            string name = pendingScene;
            AsyncOperation op = pendingOp;
            pendingScene = null;
            pendingOp = null;
            foreach (GameObject go in roots.ToArray())
                if (!go.dontDestroyOnLoad) DestroyNow(go);
            suspend++;
            try { scenes[name](); }
            finally { suspend--; }
            LoadedScene = name;
            foreach (GameObject go in roots.ToArray()) Sync(go);
            op.progress = 1;
            op.isDone = true;
        }
    }
}
