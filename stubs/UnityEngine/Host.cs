// Not Unity API: the host side of the Unity stand-in. It keeps the scene's objects, sends the messages,
// runs the frame loop, feeds input, loads scenes by name and records Application.Quit.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Every frame lasts exactly 1/60 s here, so Time.time and the frame delta never vary,
        /// unlike Unity, where they follow the real time each frame takes.
        /// </summary>
        const float frameTime = 1f / 60f;

        /// <summary>Scene builders by scene name; a name with no builder loads as an empty scene.</summary>
        public static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        /// <summary>Legacy Input Manager buttons: name to keys.</summary>
        public static Dictionary<string, KeyCode[]> buttons = new Dictionary<string, KeyCode[]>();
        /// <summary>Legacy Input Manager axes: name to (negative key, positive key).</summary>
        public static Dictionary<string, KeyCode[]> axes = new Dictionary<string, KeyCode[]>();
        /// <summary>Where Debug output goes, one line a call.</summary>
        public static Action<string> log = Console.WriteLine;
        /// <summary>Exceptions thrown by messages and coroutines; Unity logs them and goes on.</summary>
        public static List<Exception> exceptions = new List<Exception>();
        /// <summary>Called after each fixed step's FixedUpdate, for physics.</summary>
        internal static Action physicsStep;
        /// <summary>Set by Application.Quit.</summary>
        public static bool quit;
        /// <summary>What GUI.DrawTexture drew in the last frame: the rectangle and its colour.</summary>
        public static List<KeyValuePair<Rect, Color>> drawn = new List<KeyValuePair<Rect, Color>>();

        static List<GameObject> objects = new List<GameObject>();
        static bool loading;
        static List<Component> pendingWake = new List<Component>();
        static List<Object> pendingDestroy = new List<Object>();
        static List<Invocation> invokes = new List<Invocation>();
        static List<KeyValuePair<KeyCode, bool>> keyQueue = new List<KeyValuePair<KeyCode, bool>>();
        static string sceneToLoad;
        static List<AsyncOperation> asyncLoads = new List<AsyncOperation>();
        static double clock, fixedClock;
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        class Invocation { public MonoBehaviour target; public string method; public float at; }

        // ---- setup ----

        /// <summary>Destroys everything and clears time, input, scenes, invokes and the engine's settings.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            pendingWake.Clear();
            pendingDestroy.Clear();
            invokes.Clear();
            keyQueue.Clear();
            asyncLoads.Clear();
            drawn.Clear();
            exceptions.Clear();
            scenes.Clear();
            buttons.Clear();
            axes.Clear();
            sceneToLoad = null;
            loading = false;
            quit = false;
            physicsStep = null;
            clock = fixedClock = 0;
            Time.Reset();
            Input.Reset();
            SceneManager.Reset();
            PlayerPrefs.Reset();
            Screen.Reset();
            QualitySettings.Reset();
            AudioListener.volume = 1f;
            RenderSettings.ambientLight = RenderSettings.Default;
            Cursor.visible = true;
            Application.targetFrameRate = -1;
        }

        // ---- input ----

        /// <summary>The key goes down at the start of the next frame and stays held until released.</summary>
        public static void Press(KeyCode key) { keyQueue.Add(new KeyValuePair<KeyCode, bool>(key, true)); }

        public static void Release(KeyCode key) { keyQueue.Add(new KeyValuePair<KeyCode, bool>(key, false)); }

        /// <summary>Presses the key for one frame and releases it in the next.</summary>
        public static void Tap(KeyCode key)
        {
            Press(key);
            Frame();
            Release(key);
            Frame();
        }

        // ---- frames ----

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n && !quit; i++) Frame();
        }

        public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / frameTime - 1e-4)); }

        /// <summary>One 1/60 s frame: Start, fixed steps, Update, Invoke, coroutines, LateUpdate, OnGUI, then destroys and scene loads.</summary>
        public static void Frame()
        {
            Time.frameCount++;
            clock += frameTime;
            Time.frameDelta = frameTime;
            Time.time = (float)clock;

            List<Event> frameEvents = new List<Event>();
            Input.BeginFrame(keyQueue, frameEvents);
            keyQueue.Clear();

            foreach (Behaviour b in Live())
                if (!b.started && b.awoken && b.isActiveAndEnabled) { b.started = true; Send(b, "Start"); }

            Time.inFixedStep = true;
            while (fixedClock + Time.fixedDeltaTime <= clock + 1e-9)
            {
                fixedClock += Time.fixedDeltaTime;
                foreach (Behaviour b in Live()) if (b.started && b.isActiveAndEnabled) Send(b, "FixedUpdate");
                if (physicsStep != null) physicsStep();
            }
            Time.inFixedStep = false;

            foreach (Behaviour b in Live()) if (b.started && b.isActiveAndEnabled) Send(b, "Update");
            RunInvokes();
            foreach (Behaviour b in Live())
            {
                if (b is MonoBehaviour mb)
                    foreach (Coroutine c in mb.coroutines.ToArray())
                        if (c.Ready()) Guard(c.Step);
            }
            foreach (Behaviour b in Live()) if (b.started && b.isActiveAndEnabled) Send(b, "LateUpdate");

            drawn.Clear();
            // Only the key events and one Repaint reach OnGUI here; no Layout event is sent,
            // unlike Unity, which calls OnGUI with a Layout event ahead of the others.
            frameEvents.Add(new Event(EventType.Repaint, KeyCode.None));
            foreach (Event e in frameEvents)
            {
                Event.current = e;
                foreach (Behaviour b in Live()) if (b.isActiveAndEnabled && b.awoken) Send(b, "OnGUI");
            }
            Event.current = null;

            ProcessDestroys();
            foreach (AsyncOperation op in asyncLoads.ToArray())
                if (op.allowSceneActivation) { asyncLoads.Remove(op); LoadScene(op.sceneName); }
            if (sceneToLoad != null)
            {
                string name = sceneToLoad;
                sceneToLoad = null;
                LoadScene(name);
            }
        }

        // ---- scenes ----

        internal static void RequestLoad(string name) { sceneToLoad = name; }

        internal static AsyncOperation RequestLoadAsync(string name)
        {
            AsyncOperation op = new AsyncOperation(name);
            asyncLoads.Add(op);
            return op;
        }

        /// <summary>Destroys the objects not kept by DontDestroyOnLoad, runs the scene's builder, wakes its objects, then fires sceneLoaded.</summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null && !go.keptOnLoad) DestroyNow(go);
            loading = true;
            // A name with no builder still loads here, as an empty scene, unlike Unity, which logs
            // an error for a scene not in the build and loads nothing.
            if (scenes.TryGetValue(name, out Action build)) build();
            loading = false;
            foreach (Component c in pendingWake.ToArray())
                if (c is Behaviour b && !b.awoken && c.gameObject.activeInHierarchy) WakeOne(b);
            pendingWake.Clear();
            SceneManager.SetLoaded(name);
            ProcessDestroys();
        }

        // ---- objects and messages ----

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static IEnumerable<GameObject> Objects()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed) yield return go;
        }

        static List<Behaviour> Live()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is Behaviour b && !b.destroyed) list.Add(b);
            return list;
        }

        internal static void Wake(Component c)
        {
            if (loading) { pendingWake.Add(c); return; }
            if (c is Behaviour b && c.gameObject.activeInHierarchy) WakeOne(b);
        }

        static void WakeOne(Behaviour b)
        {
            if (b.destroyed) return;
            b.awoken = true;
            Send(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void WakeTree(GameObject go)
        {
            if (loading) return;
            foreach (Transform t in Tree(go.transform))
            {
                if (!t.gameObject.activeInHierarchy) continue;
                foreach (Component c in t.gameObject.components.ToArray())
                {
                    if (!(c is Behaviour b) || b.destroyed) continue;
                    if (!b.awoken) WakeOne(b);
                    else if (b.enabled) Send(b, "OnEnable");
                }
            }
        }

        /// <summary>Children that were already inactive got their OnDisable then, so they are passed over.</summary>
        internal static void DeactivateTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                if (c is Behaviour b && b.awoken && b.enabled && !b.destroyed) Send(b, "OnDisable");
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) DeactivateTree(child.gameObject);
        }

        static List<Transform> Tree(Transform root)
        {
            List<Transform> list = new List<Transform> { root };
            for (int i = 0; i < list.Count; i++) list.AddRange(list[i].children);
            return list;
        }

        internal static void QueueDestroy(Object obj) { pendingDestroy.Add(obj); }

        /// <summary>Destroys what was queued before this call; what they queue while being destroyed waits for the next call.</summary>
        static void ProcessDestroys()
        {
            Object[] now = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (Object obj in now) DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.destroyed) return;
            if (obj is GameObject go)
            {
                List<Transform> tree = Tree(go.transform);
                // An inactive tree runs no coroutines: deactivating it stopped them, and none start while it is inactive.
                if (go.activeInHierarchy) DeactivateTree(go);
                foreach (Transform t in tree)
                    foreach (Component c in t.gameObject.components.ToArray())
                    {
                        if (c is Behaviour b && b.awoken && !b.destroyed) Send(b, "OnDestroy");
                        c.destroyed = true;
                        if (c is MonoBehaviour m) CancelInvoke(m);
                    }
                go.transform.SetParentRaw(null);
                foreach (Transform t in tree)
                {
                    t.gameObject.destroyed = true;
                    objects.Remove(t.gameObject);
                }
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
                // refuses to destroy a Transform and logs an error.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb) { mb.StopAllCoroutines(); CancelInvoke(mb); }
                if (c is Behaviour b && b.awoken && b.enabled && c.gameObject.activeInHierarchy) Send(b, "OnDisable");
                if (c is Behaviour b2 && b2.awoken) Send(b2, "OnDestroy");
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        /// <summary>Sends a message as Unity does: the most-derived method of that name, public or private.</summary>
        internal static void Send(Behaviour target, string message)
        {
            MethodInfo m = FindMethod(target.GetType(), message);
            if (m == null) return;
            Guard(() => m.Invoke(target, null));
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            string key = type.FullName + ":" + name;
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name) { found = m; break; }
                if (found != null) break;
            }
            methods[key] = found;
            return found;
        }

        /// <summary>Runs a script's code; an exception it throws is logged and kept, and the frame goes on.</summary>
        internal static void Guard(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                exceptions.Add(e);
                log("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            invokes.Add(new Invocation { target = target, method = method, at = Time.time + time });
        }

        static void CancelInvoke(MonoBehaviour target)
        {
            invokes.RemoveAll(i => i.target == (object)target);
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.at > Time.time || !invokes.Contains(i)) continue;
                invokes.Remove(i);
                MethodInfo m = FindMethod(i.target.GetType(), i.method);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called."); continue; }
                Guard(() => m.Invoke(i.target, null));
            }
        }
    }
}
