// Stand-in for the Unity engine (not Unity itself): the frame loop, and the host controls that the
// program playing the engine's part uses (scenes, prefabs, frames, input, platform, read-back).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        public const float FrameTime = 0.02f;
        internal static int frameCount;
        internal static int building;
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        internal static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;
        internal static string deviceModel = "PC";
        internal static Dictionary<string, int> layers = new Dictionary<string, int>();
        internal static List<string> openedUrls = new List<string>();
        internal static List<string> errors = new List<string>();
        internal static bool quitRequested;
        static List<string> lastLabels = new List<string>();
        static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static bool releaseMouseAfterFrame;

        /// <summary>Where printed lines go (log lines, url:, quit, scene:).</summary>
        public static Action<string> Output = Console.WriteLine;

        static Host() { Reset(); }

        // ---- host controls ----

        /// <summary>Forgets every object, scene, prefab, preference and input: a fresh engine.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) DestroyNow(go);
            objects.Clear(); coroutines.Clear(); pendingDestroy.Clear(); scenes.Clear();
            Resources.assets.Clear(); PlayerPrefs.values.Clear(); openedUrls.Clear(); errors.Clear(); lastLabels.Clear();
            layers = new Dictionary<string, int> { { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 } };
            frameCount = 0; building = 0; quitRequested = false;
            platform = RuntimePlatform.LinuxPlayer; deviceModel = "PC";
            Application.pendingLevel = null; Application.levelName = "";
            RenderSettings.fog = false; RenderSettings.fogColor = Color.gray; RenderSettings.fogMode = FogMode.ExponentialSquared;
            RenderSettings.fogDensity = 0.01f; RenderSettings.fogStartDistance = 0f; RenderSettings.fogEndDistance = 300f;
            Physics.Reset();
            Input.keysHeld.Clear(); Input.keysDown.Clear(); Input.buttonsDown.Clear(); Input.axes.Clear();
            Input.mouseHeld = new bool[3]; Input.mouseDown = new bool[3]; Input.mouse = Vector3.zero;
            Input.touchList.Clear(); Input.joysticks = new string[0];
            // A fixed seed gives the same random sequence after every reset, whereas Unity seeds
            // its generator differently on each run.
            Random.seed = 0;
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }
        public static void RegisterPrefab(string resourcePath, Object prefab) { Resources.assets[resourcePath] = prefab; }

        /// <summary>An object kept out of the scene: no messages, not found, survives loads. Children parented to it join it.</summary>
        public static GameObject CreatePrefab(string name)
        {
            GameObject go = new GameObject(name);
            MakePrefab(go);
            return go;
        }

        public static void SetPlatform(RuntimePlatform value) { platform = value; }
        public static void SetDeviceModel(string value) { deviceModel = value; }
        public static void SetLayer(string name, int index) { layers[name] = index; }

        public static void PressKey(KeyCode key) { Input.keysDown.Add(key); }
        public static void HoldKey(KeyCode key, bool held) { if (held) Input.keysHeld.Add(key); else Input.keysHeld.Remove(key); }
        public static void PressButton(string name) { Input.buttonsDown.Add(name); }
        public static void SetAxis(string name, float value) { Input.axes[name] = value; }
        public static void SetMousePosition(Vector3 position) { Input.mouse = position; }
        /// <summary>The button goes down this frame and stays held until MouseUp.</summary>
        public static void MouseDown(int button) { Input.mouseDown[button] = true; Input.mouseHeld[button] = true; }
        public static void MouseUp(int button) { Input.mouseHeld[button] = false; }
        /// <summary>A left click at a screen point for one frame.</summary>
        public static void Tap(Vector3 position) { Input.mouse = position; Input.mouseDown[0] = true; releaseMouseAfterFrame = true; }
        public static void SetTouches(params Touch[] touches) { Input.touchList = touches.ToList(); }
        public static void SetJoystickNames(params string[] names) { Input.joysticks = names; }

        public static IList<string> OpenedUrls { get { return openedUrls; } }
        public static IList<string> Errors { get { return errors; } }
        public static bool QuitRequested { get { return quitRequested; } }
        public static IList<string> GuiLabels { get { return lastLabels; } }
        public static IReadOnlyDictionary<string, object> Prefs { get { return PlayerPrefs.values; } }

        /// <summary>Any scene object by name or "a/b" path, inactive ones too.</summary>
        public static GameObject FindAny(string name)
        {
            string[] path = name.Split('/');
            return objects.FirstOrDefault(go => go.HasPath(path));
        }
        public static IEnumerable<GameObject> SceneObjects { get { return objects.ToArray(); } }

        /// <summary>Loads a scene now: every object not kept by DontDestroyOnLoad goes, then the scene's builder runs.</summary>
        public static void LoadScene(string name)
        {
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.keepOnLoad) DestroyNow(go);
            coroutines.RemoveAll(c => !c.owner);
            Physics.Reset();
            Application.levelName = name;
            Print("scene: " + name);
            building++;
            try { build(); }
            finally { building--; }
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy && !go.isPrefab) foreach (Component c in go.components.ToArray()) WakeComponent(c);
        }

        public static void Run(float seconds) { int n = (int)Math.Round(seconds / FrameTime); for (int i = 0; i < n; i++) Step(); }

        /// <summary>One frame of 0.02 s.</summary>
        public static void Step()
        {
            StartPass();
            // FixedUpdate runs exactly once per frame, at the same 0.02 s step as Update; in Unity
            // it may run zero or several times in a frame, depending on how long the frame took.
            foreach (MonoBehaviour mb in Behaviours()) if (Live(mb) && mb.started) Call(mb, "FixedUpdate", null);
            Physics.Step(FrameTime);
            if (Input.mouseDown[0] && Camera.main)
            {
                RaycastHit hit;
                if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mouse), out hit)) SendToAll(hit.collider.gameObject, "OnMouseDown", null);
            }
            foreach (MonoBehaviour mb in Behaviours()) if (Live(mb) && mb.started) Call(mb, "Update", null);
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                Animator a = go.GetComponent<Animator>();
                // Nothing here applies root motion to the transform, which moves only where an
                // OnAnimatorMove handler moves it; Unity moves the object by the root motion
                // itself when no such handler exists and root motion is applied.
                if (a && a.enabled)
                {
                    a.Step(FrameTime);
                    foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray()) if (Live(mb) && mb.started) Call(mb, "OnAnimatorMove", null);
                }
                Animation an = go.GetComponent<Animation>();
                if (an && an.enabled) an.Step(FrameTime);
            }
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.startFrame == frameCount || (c.waitingFor != null && !c.waitingFor.done) || Time.time + 1e-4f < c.resumeAt) continue;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
            GUI.labels = new List<string>();
            // OnGUI is called once per frame to collect labels, whereas Unity calls it several
            // times a frame, once for each GUI event such as layout, repaint and input.
            foreach (MonoBehaviour mb in Behaviours()) if (Live(mb) && mb.started) Call(mb, "OnGUI", null);
            lastLabels = GUI.labels;
            EndOfFrame();
        }

        static void EndOfFrame()
        {
            List<KeyValuePair<Object, float>> due = pendingDestroy.Where(p => p.Value <= Time.time + 1e-4f).ToList();
            pendingDestroy.RemoveAll(p => p.Value <= Time.time + 1e-4f);
            foreach (var p in due) DestroyNow(p.Key);
            if (Application.pendingLevel != null)
            {
                string level = Application.pendingLevel;
                Application.pendingLevel = null;
                LoadScene(level);
            }
            Input.keysDown.Clear();
            Input.buttonsDown.Clear();
            Input.mouseDown = new bool[3];
            if (releaseMouseAfterFrame) { Input.mouseHeld[0] = false; releaseMouseAfterFrame = false; }
            frameCount++;
        }

        // ---- engine internals ----

        internal static void Print(string line) { if (Output != null) Output(line); }

        static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.awoken && mb.gameObject.activeInHierarchy; }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components) if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
            return list;
        }

        static void StartPass()
        {
            for (int round = 0; round < 20; round++)
            {
                List<MonoBehaviour> pending = Behaviours().Where(mb => Live(mb) && !mb.started).ToList();
                if (pending.Count == 0) return;
                foreach (MonoBehaviour mb in pending)
                {
                    if (!Live(mb) || mb.started) continue;
                    mb.started = true;
                    Call(mb, "Start", null);
                }
            }
        }

        static MethodInfo Method(Type type, string name, bool withArg)
        {
            string key = type.FullName + ":" + name + ":" + withArg;
            MethodInfo found;
            if (methods.TryGetValue(key, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                MethodInfo[] candidates = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
                found = candidates.FirstOrDefault(m => m.GetParameters().Length == (withArg ? 1 : 0)) ?? candidates.FirstOrDefault();
            }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls the named method if the behaviour has one; an exception is logged, as Unity does.</summary>
        internal static bool Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = Method(mb.GetType(), name, arg != null);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator) mb.StartCoroutine((IEnumerator)result);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static void SendToAll(GameObject go, string name, object arg)
        {
            foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour && !c.destroyed) Call((MonoBehaviour)c, name, arg);
        }

        internal static void WakeComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
            if (mb.enabled && !mb.enableSent && mb.gameObject.activeInHierarchy) { mb.enableSent = true; Call(mb, "OnEnable", null); }
        }

        internal static void Wake(GameObject go)
        {
            if (building > 0 || go.isPrefab || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray()) WakeComponent(c);
            foreach (Transform child in go.transform.children.ToArray()) Wake(child.gameObject);
        }

        internal static void Sleep(GameObject go)
        {
            if (!go.activeSelf && go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable", null); }
            }
            foreach (Transform child in go.transform.children.ToArray()) if (child.gameObject.activeSelf) Sleep(child.gameObject);
        }

        internal static void MakePrefab(GameObject go)
        {
            go.isPrefab = true;
            objects.Remove(go);
            foreach (Transform child in go.transform.children) MakePrefab(child.gameObject);
        }

        /// <summary>
        /// Destroying here only marks and unlinks objects and components, without sending OnDisable
        /// or OnDestroy, which Unity sends to the behaviours it destroys.
        /// </summary>
        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            GameObject go = o as GameObject;
            Component comp = o as Component;
            if (comp is Transform) go = comp.gameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
                objects.Remove(go);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
            else if (comp != null)
            {
                comp.destroyed = true;
                comp.gameObject.components.Remove(comp);
            }
            else o.destroyed = true;
        }

        internal static void Step(Coroutine c)
        {
            c.resumeAt = 0f;
            c.waitingFor = null;
            while (c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (!moved) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is WaitForSeconds) { c.resumeAt = Time.time + ((WaitForSeconds)y).seconds; return; }
                if (y is Coroutine) { c.waitingFor = (Coroutine)y; return; }
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                // Values that Unity treats specially, such as WaitForEndOfFrame or
                // WaitForFixedUpdate, only wait one frame here, just as null does, and resume
                // after Update; Unity resumes them after rendering or after the physics step.
                return;
            }
            c.done = true;
        }

        // ---- Instantiate: copies a whole hierarchy ----

        internal static Object Instantiate(Object original)
        {
            GameObject src = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy;
            building++;
            try
            {
                copy = Clone(src, null, map);
                foreach (var pair in map.ToList()) if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
                copy.name = src.name + "(Clone)";
                copy.transform.position = src.transform.position;
                copy.transform.rotation = src.transform.rotation;
                copy.transform.localScale = src.transform.lossyScale;
            }
            finally { building--; }
            Wake(copy);
            return original is GameObject ? (Object)copy : map[original];
        }

        static GameObject Clone(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.activeFlag = src.activeFlag;
            map[src] = go;
            if (parent != null) { go.transform.parent = parent; }
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                if (c is Transform) { map[c] = go.transform; continue; }
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.transform.children) Clone(child.gameObject, go.transform, map);
            return go;
        }

        static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Namespace == "UnityEngine";
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (!ReferenceEquals(o, null)) { Object m; return map.TryGetValue(o, out m) ? m : o; }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            // Any other value, including an instance of a plain class or a dictionary, is shared
            // by reference between the original and the clone; Unity gives the clone its own copy
            // of a serializable class and does not copy fields it cannot serialize.
            return value;
        }
    }
}
