// Part of the Unity stand-in: the host API (not Unity's) that runs frames, loads scenes and prints the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Engine
    {
        // ---- settings ----
        /// <summary>Seconds of game time each frame moves the clock on (Time.deltaTime at timeScale 1).</summary>
        public static float FrameStep = 1f / 30f;
        /// <summary>Builders of each scene's root objects, by scene name; SceneManager.LoadScene runs them.</summary>
        public static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        /// <summary>Folder Resources.Load reads from.</summary>
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>Suppresses Debug.Log and Debug.LogWarning (errors still print).</summary>
        public static bool Quiet;
        /// <summary>Device state that UnityEngine.Input reads: a device lying still, no touch.</summary>
        public static InputState InputState = new InputState();
        /// <summary>Physics.Raycast asks this (ray, maxDistance, layerMask); null or a null answer is a miss.</summary>
        public static Func<Ray, float, int, RaycastHit?> RaycastHook;
        /// <summary>
        /// Animator.Play tells this (animator, state; SetTrigger: its trigger): no clip plays, so the
        /// host does what the end of a clip does where the game relies on it.
        /// </summary>
        public static Action<Animator, string> ClipPlayed;
        /// <summary>The account Social.localUser signs in as (null: sign-in fails).</summary>
        public static string SocialUserId = "local-test-user";

        static string persistentDataPath;
        /// <summary>Application.persistentDataPath: GAME_PERSISTENT_DATA_PATH, else a temporary folder made once per process.</summary>
        public static string PersistentDataPath
        {
            get
            {
                if (persistentDataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH");
                    persistentDataPath = !string.IsNullOrEmpty(env) ? env : Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.ProcessId);
                }
                Directory.CreateDirectory(persistentDataPath);
                return persistentDataPath;
            }
            set { persistentDataPath = value; }
        }

        // ---- state ----
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Task> webTasks = new List<Task>();
        internal static int fixedSteps;
        internal static bool inEndOfFrame;
        static string pendingScene;
        static AsyncOperation pendingSceneOp;
        internal static SceneManagement.Scene activeScene = new SceneManagement.Scene("", -1);

        class Invocation { public MonoBehaviour owner; public string method; public float time, rate; }

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static void Unregister(GameObject go) { objects.Remove(go); }
        internal static void Register(MonoBehaviour b) { behaviours.Add(b); }
        internal static IEnumerable<GameObject> SceneObjects() { return objects; }
        internal static List<GameObject> Roots() { return objects.Where(go => go.transform.m_Parent == null).ToList(); }
        internal static int RootIndex(GameObject go) { return Roots().IndexOf(go); }

        internal static void ScheduleDestroy(Object obj, float time)
        {
            if (!destroyQueue.Any(d => ReferenceEquals(d.obj, obj) && d.time <= time)) destroyQueue.Add((obj, time));
        }
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
        {
            invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, rate = rate });
        }
        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return invokes.Any(i => i.owner == (object)owner && i.method == method);
        }
        internal static void LoadScene(string name, AsyncOperation op)
        {
            pendingScene = name;
            pendingSceneOp = op;
        }

        // ---- running frames ----
        /// <summary>Runs the given number of frames.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Frame();
        }
        /// <summary>Runs frames until the given game time has passed.</summary>
        public static void RunSeconds(float seconds)
        {
            Step((int)Math.Ceiling(seconds / FrameStep - 1e-3));
        }
        /// <summary>Runs frames until the condition holds (true) or maxSeconds of game time pass (false).</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            int frames = (int)Math.Ceiling(maxSeconds / FrameStep - 1e-3);
            while (!condition())
            {
                if (frames-- <= 0) return false;
                Frame();
            }
            return true;
        }

        static void Frame()
        {
            WaitForWebRequests();
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameStep;
            Time.deltaTime = FrameStep * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += FrameStep;
            Time.realtimeSinceStartup += FrameStep;

            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.started && Live(b)) b.StartNow();

            while (Time.timeScale > 0f && Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                fixedSteps++;
                float dt = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                SendAll("FixedUpdate");
                RunCoroutines(Coroutine.Phase.Fixed);
                Time.deltaTime = dt;
            }

            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (!Live(b)) continue;
                if (!b.started) b.StartNow();
                if (Live(b)) Messages.Send(b, "Update");
            }
            RunInvokes();
            RunCoroutines(Coroutine.Phase.Update);
            SendAll("LateUpdate");
            SendAll("OnGUI");
            inEndOfFrame = true;
            RunCoroutines(Coroutine.Phase.EndOfFrame);
            inEndOfFrame = false;

            RunDestroys();
            if (pendingScene != null) DoLoadScene();
            behaviours.RemoveAll(b => b.destroyed);
        }

        static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabledState && b.isActiveAndEnabled; }

        static void SendAll(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (Live(b) && b.started && Messages.Has(b, message)) Messages.Send(b, message);
        }

        static void RunCoroutines(Coroutine.Phase phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.Ready(phase)) c.Step();
        }

        static void RunInvokes()
        {
            foreach (Invocation inv in invokes.ToArray())
            {
                if (inv.time > Time.time + 1e-5f || !invokes.Contains(inv)) continue;
                if (inv.rate > 0f) inv.time += inv.rate; else invokes.Remove(inv);
                if (inv.owner.destroyed) { invokes.Remove(inv); continue; }
                if (!inv.owner.gameObject.activeInHierarchy) continue;
                MethodInfo mi = Messages.Find(inv.owner.GetType(), inv.method);
                if (mi == null) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                else Messages.Call(inv.owner, mi);
            }
        }

        static void RunDestroys()
        {
            while (true)
            {
                var due = destroyQueue.Where(d => d.time <= Time.time + 1e-5f).ToList();
                if (due.Count == 0) return;
                destroyQueue.RemoveAll(d => d.time <= Time.time + 1e-5f);
                foreach (var d in due) if (!d.obj.destroyed) d.obj.DestroyNow();
            }
        }

        static void DoLoadScene()
        {
            string name = pendingScene;
            AsyncOperation op = pendingSceneOp;
            pendingScene = null;
            pendingSceneOp = null;
            foreach (GameObject root in Roots())
                if (!root.dontDestroyOnLoad && !root.destroyed) root.DestroyNow();
            activeScene = new SceneManagement.Scene(name, Scenes.Keys.ToList().IndexOf(name));
            if (Scenes.TryGetValue(name, out Action build))
            {
                try { build(); } catch (Exception e) { Debug.LogException(e); }
            }
            else Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to Engine.Scenes");
            if (op != null) op.finished = true;
            SceneManagement.SceneManager.RaiseSceneLoaded(activeScene);
        }

        static void WaitForWebRequests()
        {
            Task[] pending;
            lock (webTasks) { pending = webTasks.ToArray(); webTasks.Clear(); }
            foreach (Task t in pending)
            {
                try { t.Wait(TimeSpan.FromSeconds(60)); } catch (Exception) { }
            }
        }

        /// <summary>For tests: destroys every object, forgets coroutines, invokes and the loaded scene, and sets the clock to 0.</summary>
        public static void Reset()
        {
            // Destroy callbacks may make new objects (a window asked for on the way out); they go too.
            List<GameObject> roots;
            while ((roots = Roots()).Count > 0)
                foreach (GameObject root in roots)
                    if (!root.destroyed) root.DestroyNow();
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            lock (webTasks) webTasks.Clear();
            pendingScene = null;
            pendingSceneOp = null;
            activeScene = new SceneManagement.Scene("", -1);
            Time.ResetClock();
            fixedSteps = 0;
            Random.InitState(0);
            InputState = new InputState();
            RaycastHook = null;
            Resources.ClearCache();
            EventSystems.EventSystem.current = null;
            GameObject.ForgetCodeAdded();
        }

        // ---- input ----
        /// <summary>
        /// Plays a tap on the object: a finger goes down for a frame and lifts on the next, and a
        /// ray cast meanwhile hits the object's collider (one is added where its prefab would hold
        /// it) when the object's layer is in the ray's mask, at the given point or the object's.
        /// </summary>
        public static void Tap(GameObject target, Vector3? point = null)
        {
            Collider collider = target.GetComponentInChildren<Collider>() ?? target.AddComponent<BoxCollider>();
            Vector2 finger = new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f);
            InputState.touches = new List<Touch> { new Touch { position = finger, phase = TouchPhase.Began, tapCount = 1 } };
            Step();
            RaycastHook = (ray, distance, mask) => (mask & (1 << collider.gameObject.layer)) != 0
                ? new RaycastHit { collider = collider, point = point ?? collider.transform.position }
                : (RaycastHit?)null;
            InputState.touches = new List<Touch> { new Touch { position = finger, phase = TouchPhase.Ended, tapCount = 1 } };
            Step();
            RaycastHook = null;
            InputState.touches = new List<Touch>();
        }

        /// <summary>A blank prefab asset, as the project holds one: not in the scene; its copies are.</summary>
        public static GameObject Prefab(string name)
        {
            return new GameObject(name, true, false) { isPlaceholder = true };
        }

        /// <summary>
        /// Wires the event to a handler as a scene or prefab file does (a persistent call): it runs
        /// before the code's listeners, and Instantiate gives the copy's event the call on the copy's target.
        /// </summary>
        public static void AddPersistentListener(Events.UnityEvent unityEvent, Events.UnityAction call)
        {
            unityEvent.persistent.Add(call);
        }

        // ---- the screen ----
        /// <summary>The active objects as an indented tree, one line each with what it shows.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            foreach (GameObject root in Roots())
                if (root.activeSelf) Write(sb, root, 0);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, GameObject go, int depth)
        {
            sb.Append(' ', depth * 2).Append(go.name);
            foreach (Component c in go.components) sb.Append(Describe(c));
            sb.Append('\n');
            foreach (Transform child in go.transform.children)
                if (child.gameObject.activeSelf) Write(sb, child.gameObject, depth + 1);
        }

        static string Describe(Component c)
        {
            switch (c)
            {
                case UI.Text t: return t.enabled ? " [Text \"" + Escape(t.text) + "\"]" : "";
                case UI.InputField f: return " [InputField \"" + Escape(f.text) + "\"" + (f.interactable ? "" : " disabled") + "]";
                case UI.Toggle t: return " [Toggle " + (t.isOn ? "on" : "off") + (t.interactable ? "" : " disabled") + "]";
                case UI.Button b: return " [Button" + (b.interactable ? "" : " disabled") + "]";
                case UI.Slider s: return " [Slider " + s.value + "]";
                case UI.Image i: return i.enabled && i.sprite != null ? " [Image " + i.sprite.name + "]" : "";
                default: return "";
            }
        }
        static string Escape(string s) { return (s ?? "").Replace("\r", "").Replace("\n", "\\n"); }
    }
}
