// Stand-in for Unity's player loop (UnityEngine): frames, messages by name, coroutines, Invoke,
// deferred Destroy, Time, Input, Camera, Screen, Cursor, Application, RenderSettings, Random, Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;
        public static int frame;
        public static bool quit;
        internal static bool loading;
        public static readonly List<string> output = new List<string>();
        public static Action<string> print = Console.WriteLine;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static readonly List<Coroutine> routines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour target, string method, float due, int frame)> invokes = new List<(MonoBehaviour, string, float, int)>();
        private static readonly List<(Object target, float due)> destroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static IReadOnlyList<GameObject> SceneObjects
        {
            get { return objects; }
        }

        // The components of type T on active scene objects, oldest object first, as a list that
        // messages sent while going through it can't change.
        internal static List<T> Active<T>()
        {
            var found = new List<T>();
            foreach (var go in objects)
            {
                if (!go.destroyed && go.activeInHierarchy)
                {
                    foreach (var c in go.components)
                    {
                        if (c is T t && !c.destroyed)
                        {
                            found.Add(t);
                        }
                    }
                }
            }
            return found;
        }

        public static void Log(string message)
        {
            string line = "[" + frame + "] " + message;
            output.Add(line);
            print(line);
        }

        internal static void LogException(Exception e)
        {
            // Points at the first frame in the game's scripts, as Unity's console does.
            var frames = new StackTrace(e).GetFrames();
            var top = Array.Find(frames, f => f.GetMethod()?.DeclaringType?.Assembly is Assembly a && a != typeof(object).Assembly && a != typeof(Engine).Assembly)?.GetMethod()
                ?? (frames.Length > 0 ? frames[0].GetMethod() : null);
            Log(e.GetType().Name + ": " + e.Message + (top == null ? "" : "\n  at " + top.DeclaringType?.Name + "." + top.Name + " ()"));
        }

        // Builds objects without messages; Awake and OnEnable follow once the build is done.
        public static void Build(Action build)
        {
            loading = true;
            try
            {
                build();
            }
            finally
            {
                loading = false;
            }
            foreach (var go in objects.ToArray())
            {
                if (!go.destroyed && !go.prefab && go.transform.parent == null && go.activeSelf)
                {
                    Awaken(go);
                }
            }
            FlushDestroys();
        }

        // A template that is not in the scene and gets no messages.
        public static GameObject MakePrefab(GameObject go)
        {
            go.prefab = true;
            objects.Remove(go);
            foreach (var c in go.components)
            {
                if (c is MonoBehaviour mb)
                {
                    behaviours.Remove(mb);
                }
            }
            foreach (Transform child in go.transform)
            {
                MakePrefab(child.gameObject);
            }
            return go;
        }

        public static void Reset()
        {
            foreach (var go in objects.ToArray())
            {
                DestroyNow(go);
            }
            objects.Clear();
            behaviours.Clear();
            pendingStart.Clear();
            routines.Clear();
            invokes.Clear();
            destroys.Clear();
            output.Clear();
            frame = 0;
            quit = false;
            Time.Reset();
            Input.Hold(new string[0], new Dictionary<string, float>());
            Input.EndFrame();
            RenderSettings.fog = false;
            RenderSettings.fogDensity = 0f;
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Random.Reset();
            Physics.Reset();
            DG.Tweening.DOTween.Reset();
            SceneManagement.SceneManager.Reset();
        }

        public static void Frame()
        {
            frame++;
            Time.BeginFrame();
            RunStarts();
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.frameTime + 1e-5f)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                RunStarts();
                SendAll("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            RunStarts();
            SendAll("Update");
            RunRoutines();
            RunInvokes();
            Animator.TickAll(Time.deltaTime);
            RunStarts();
            SendAll("LateUpdate");
            DG.Tweening.DOTween.Tick(Time.deltaTime);
            Cinemachine.CinemachineBrain.UpdateCameras();
            FlushDestroys();
            SceneManagement.SceneManager.Process();
            Input.EndFrame();
        }

        private static void RunStarts()
        {
            foreach (var mb in pendingStart.ToArray())
            {
                if (mb.destroyed)
                {
                    pendingStart.Remove(mb);
                }
                else if (mb.enabledSelf && mb.owner.activeInHierarchy)
                {
                    pendingStart.Remove(mb);
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
        }

        private static void SendAll(string message)
        {
            foreach (var mb in behaviours.ToArray())
            {
                if (!mb.destroyed && mb.started && mb.enabledSelf && mb.owner.activeInHierarchy)
                {
                    Send(mb, message);
                }
            }
        }

        // Awake and OnEnable for an object that became active, then its active children.
        internal static void Awaken(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy)
                {
                    if (!mb.awoken)
                    {
                        mb.awoken = true;
                        pendingStart.Add(mb);
                        Send(mb, "Awake");
                    }
                    if (mb.enabledSelf && !mb.enableSent && !mb.destroyed)
                    {
                        mb.enableSent = true;
                        Send(mb, "OnEnable");
                    }
                }
            }
            foreach (Transform child in go.transformComponent.children.ToArray())
            {
                if (!child.destroyed && child.gameObject.activeSelf)
                {
                    Awaken(child.gameObject);
                }
            }
        }

        // OnDisable for an object that became inactive; its coroutines stop.
        internal static void Disable(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    StopRoutines(mb);
                    if (mb.enableSent)
                    {
                        mb.enableSent = false;
                        Send(mb, "OnDisable");
                    }
                }
            }
            foreach (Transform child in go.transformComponent.children.ToArray())
            {
                if (!child.destroyed && child.gameObject.activeSelf)
                {
                    Disable(child.gameObject);
                }
            }
        }

        // Sends a message to the most derived declaration of the method, private ones in base classes too.
        public static bool Send(MonoBehaviour target, string message, params object[] args)
        {
            var method = FindMethod(target.GetType(), message, args.Length);
            if (method == null && args.Length > 0)
            {
                method = FindMethod(target.GetType(), message, 0);
                args = new object[0];
            }
            if (method == null)
            {
                return false;
            }
            var parameters = method.GetParameters();
            for (int i = 0; i < args.Length; i++)
            {
                Type type = parameters[i].ParameterType;
                if (args[i] != null && !type.IsInstanceOfType(args[i]))
                {
                    args[i] = type.IsEnum ? (args[i] is string s ? Enum.Parse(type, s) : Enum.ToObject(type, args[i])) : Convert.ChangeType(args[i], type, System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            try
            {
                method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
            return true;
        }

        private static MethodInfo FindMethod(Type type, string name, int argc)
        {
            if (methods.TryGetValue((type, name, argc), out var found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argc && !m.ContainsGenericParameters)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[(type, name, argc)] = found;
            return found;
        }

        // A message to every script on the object, as SendMessage and animation events do.
        public static void SendToObject(GameObject go, string message, params object[] args)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    Send(mb, message, (object[])args.Clone());
                }
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            routines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour owner)
        {
            foreach (var c in routines)
            {
                if (c.owner == (object)owner)
                {
                    c.done = true;
                }
            }
        }

        private static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                LogException(e);
                c.done = true;
                return;
            }
            // null waits a frame; the waits for seconds count scaled or real time.
            c.yieldFrame = frame;
            c.realtime = c.routine.Current is WaitForSecondsRealtime;
            // Any other yielded value, a nested Coroutine or an AsyncOperation included, waits
            // only one frame here, while Unity waits until that coroutine or operation finishes.
            c.due = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds
                : c.routine.Current is WaitForSecondsRealtime r ? Time.unscaledTime + r.seconds : 0f;
        }

        private static void RunRoutines()
        {
            foreach (var c in routines.ToArray())
            {
                if (!c.done && (c.owner.destroyed || !c.owner.owner.activeInHierarchy))
                {
                    c.done = true;
                }
                if (!c.done && c.yieldFrame < frame && (c.realtime ? Time.unscaledTime : Time.time) + 1e-5f >= c.due)
                {
                    Advance(c);
                }
            }
            routines.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time)
        {
            invokes.Add((target, method, Time.time + time, frame));
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(call => call.target == (object)target && call.method == method);
        }

        private static void RunInvokes()
        {
            foreach (var call in invokes.ToArray())
            {
                if (call.target.destroyed)
                {
                    invokes.Remove(call);
                }
                else if (call.frame < frame && Time.time + 1e-5f >= call.due)
                {
                    invokes.Remove(call);
                    Send(call.target, call.method);
                }
            }
        }

        internal static void ScheduleDestroy(Object target, float delay)
        {
            destroys.Add((target, Time.time + delay));
        }

        private static void FlushDestroys()
        {
            foreach (var d in destroys.ToArray())
            {
                if (Time.time + 1e-5f >= d.due)
                {
                    destroys.Remove(d);
                    DestroyNow(d.target);
                }
            }
        }

        internal static void DestroyNow(Object target)
        {
            if (target.destroyed)
            {
                return;
            }
            if (target is GameObject go)
            {
                foreach (Transform child in go.transformComponent.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                if (go.activeInHierarchy)
                {
                    Disable(go);
                }
                foreach (var c in go.components.ToArray())
                {
                    DestroyNow(c);
                }
                go.transformComponent.parentTransform?.children.Remove(go.transformComponent);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (target is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    StopRoutines(mb);
                    if (mb.enableSent)
                    {
                        mb.enableSent = false;
                        Send(mb, "OnDisable");
                    }
                    if (mb.awoken)
                    {
                        Send(mb, "OnDestroy");
                    }
                    behaviours.Remove(mb);
                }
                if (!(c is Transform) || c.owner.destroyed)
                {
                    c.owner.components.Remove(c);
                }
                c.destroyed = true;
            }
            else
            {
                target.destroyed = true;
            }
        }

        // Objects that are not kept by DontDestroyOnLoad, for a scene change.
        internal static void DestroySceneObjects()
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.destroyed && go.transform.root.gameObject.keep == false && go.transform.parent == null)
                {
                    DestroyNow(go);
                }
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int yieldFrame;
        internal float due;
        internal bool realtime;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public class AsyncOperation
    {
        public float progress;
        public bool isDone;
    }

    public static class Time
    {
        internal static float frameTime;
        internal static float fixedTime;
        internal static bool inFixedStep;
        private static float frameDelta;
        public static float timeScale = 1f;
        public static float unscaledTime;
        public static int frameCount;

        public static float fixedDeltaTime
        {
            // Fixed at 0.02 with no setter; that is Unity's default, but Unity lets scripts change
            // it.
            get { return 0.02f; }
        }

        public static float fixedUnscaledDeltaTime
        {
            get { return 0.02f; }
        }

        public static float deltaTime
        {
            get { return inFixedStep ? fixedDeltaTime : frameDelta; }
        }

        public static float unscaledDeltaTime
        {
            // Always one sixtieth of a second, the step each Frame call adds; Unity measures the
            // real time between frames instead.
            get { return Engine.FrameTime; }
        }

        public static float time
        {
            get { return inFixedStep ? fixedTime : frameTime; }
        }

        internal static void BeginFrame()
        {
            frameCount++;
            frameDelta = Engine.FrameTime * timeScale;
            frameTime += frameDelta;
            unscaledTime += Engine.FrameTime;
        }

        internal static void Reset()
        {
            frameTime = fixedTime = unscaledTime = frameDelta = 0f;
            frameCount = 0;
            timeScale = 1f;
            inFixedStep = false;
        }
    }

    public enum KeyCode
    {
        /// <summary>
        /// The members are numbered from zero in this order, so their numbers differ from Unity's
        /// KeyCode values (where A is 97); only the names match.
        /// </summary>
        None, Backspace, Tab, Return, Escape, Space, LeftShift, RightShift, LeftControl, LeftAlt,
        UpArrow, DownArrow, LeftArrow, RightArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Mouse0, Mouse1, Mouse2
    }

    // The input device; play/ says each frame what is held.
    public static class Input
    {
        private static HashSet<string> held = new HashSet<string>();
        private static HashSet<string> before = new HashSet<string>();
        private static Dictionary<string, float> axes = new Dictionary<string, float>();

        public static void Hold(IEnumerable<string> keys, Dictionary<string, float> axisValues)
        {
            held = new HashSet<string>(keys);
            axes = axisValues;
        }

        internal static void EndFrame()
        {
            before = new HashSet<string>(held);
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key.ToString());
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return held.Contains(key.ToString()) && !before.Contains(key.ToString());
        }

        public static bool GetMouseButton(int button)
        {
            return held.Contains("Mouse" + button);
        }

        public static float GetAxis(string axisName)
        {
            // Returns the value handed to Hold unchanged, and zero for an unknown name; Unity's
            // GetAxis applies the Input Manager's smoothing and throws for an axis that is not set
            // up.
            return axes.TryGetValue(axisName, out float v) ? v : 0f;
        }
    }

    public enum CursorLockMode
    {
        None, Locked, Confined
    }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public static class Screen
    {
        /// <summary>
        /// Plain fields that scripts can overwrite; Unity reports the real window size through
        /// read-only properties.
        /// </summary>
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class Application
    {
        public static string streamingAssetsPath
        {
            // A StreamingAssets folder beside the running program; Unity points into the project's
            // Assets folder in the Editor and into the player's data folder in a build.
            get { return System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static void Quit()
        {
            Engine.Log("Application.Quit");
            Engine.quit = true;
        }
    }

    public static class RenderSettings
    {
        public static bool fog;
        public static float fogDensity;
    }

    public static class Random
    {
        /// <summary>
        /// Seeded with 1 and reseeded by Reset, so every run gives the same sequence; Unity seeds
        /// its generator differently on each launch.
        /// </summary>
        private static System.Random rng = new System.Random(1);

        internal static void Reset()
        {
            rng = new System.Random(1);
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            // NextDouble stays below 1, so maxInclusive itself is never returned, unlike Unity,
            // whose float Range can return the maximum.
            return minInclusive + (float)rng.NextDouble() * (maxInclusive - minInclusive);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : rng.Next(minInclusive, maxExclusive);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Log(message == null ? "Null" : message.ToString());
        }

        public static void LogError(object message)
        {
            // Goes into the same output list as Log, told apart only by the prefix; Unity records
            // it with error severity.
            Engine.Log("Error: " + message);
        }

        /// <summary>
        /// Draws nothing; Unity shows this line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }

    /// <summary>
    /// Both methods are empty, so nothing is drawn; Unity draws these shapes in the Scene view.
    /// </summary>
    public static class Gizmos
    {
        public static void DrawRay(Vector3 from, Vector3 direction)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        // The active camera tagged MainCamera.
        public static Camera main
        {
            get { return Engine.Active<Camera>().Find(cam => cam.enabledSelf && cam.owner.tag == "MainCamera"); }
        }

        // Perspective projection; z is the depth in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float depth = Mathf.Abs(local.z) < 1e-6f ? 1e-6f : local.z;
            float halfHeight = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * depth;
            float halfWidth = halfHeight * Screen.width / Screen.height;
            return new Vector3((local.x / halfWidth + 1f) * 0.5f * Screen.width, (local.y / halfHeight + 1f) * 0.5f * Screen.height, local.z);
        }
    }
}
