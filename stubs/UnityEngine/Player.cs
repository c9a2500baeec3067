// Stand-in for the Unity player loop: the scene's roots, script messages (Awake, Start, FixedUpdate,
// Update, triggers), coroutines, end-of-frame destruction, and Time, Application, Screen, SystemInfo,
// Debug. Player.Frame() is the one host-facing call outside Unity's API: the host advances the game with it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        /// <summary>Seconds of game time that one frame advances at time scale 1.</summary>
        public const float Step = 1f / 30f;

        private class Routine
        {
            public MonoBehaviour Owner;
            public IEnumerator Body;
        }

        private static readonly List<GameObject> roots = new List<GameObject>();
        private static List<Routine> routines = new List<Routine>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The scene's root objects, in creation order.</summary>
        public static IList<GameObject> Roots
        {
            get { return roots.AsReadOnly(); }
        }

        /// <summary>Empties the scene (a new scene load): every object is destroyed, time starts again.</summary>
        public static void Reset()
        {
            foreach (GameObject root in roots.ToArray())
                DestroyNow(root);
            roots.Clear();
            routines.Clear();
            destroyQueue.Clear();
            Time.time = 0;
            Time.timeScale = 1;
        }

        /// <summary>Advances the game by one frame.</summary>
        public static void Frame()
        {
            // Each frame advances by the fixed Step rather than real elapsed time. FixedUpdate
            // runs at most once per frame, instead of as many fixed steps as Unity's elapsed time
            // calls for.
            Time.deltaTime = Step * Time.timeScale;
            Time.time += Time.deltaTime;
            List<MonoBehaviour> scripts = activeScripts();
            foreach (MonoBehaviour script in scripts.Where(s => !s.started))
            {
                script.started = true;
                Invoke(script, "Start", null);
            }
            if (Time.timeScale > 0)
            {
                foreach (MonoBehaviour script in scripts.Where(running))
                    Invoke(script, "FixedUpdate", null);
                Physics.Simulate(Time.deltaTime);
            }
            foreach (MonoBehaviour script in scripts.Where(running))
                Invoke(script, "Update", null);
            stepRoutines(false);
            stepRoutines(true);
            foreach (Object obj in destroyQueue.ToArray())
                DestroyNow(obj);
            destroyQueue.Clear();
        }

        private static bool running(MonoBehaviour script)
        {
            return script && script.enabled && script.gameObject.activeInHierarchy;
        }

        private static List<MonoBehaviour> activeScripts()
        {
            var list = new List<MonoBehaviour>();
            foreach (Transform t in AllObjects())
            {
                if (t.gameObject.activeInHierarchy)
                    list.AddRange(t.gameObject.components.OfType<MonoBehaviour>().Where(s => s.enabled));
            }
            return list;
        }

        /// <summary>Every object of the scene, roots first, then level by level, inactive ones included.</summary>
        internal static IEnumerable<Transform> AllObjects()
        {
            var queue = new Queue<Transform>(roots.Select(r => r.transform));
            while (queue.Count > 0)
            {
                Transform t = queue.Dequeue();
                yield return t;
                foreach (Transform child in t.children)
                    queue.Enqueue(child);
            }
        }

        internal static void AddRoot(GameObject go)
        {
            if (!roots.Contains(go))
                roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            roots.Remove(go);
        }

        internal static void Awake(MonoBehaviour script)
        {
            if (!script.awoken)
            {
                script.awoken = true;
                Invoke(script, "Awake", null);
            }
        }

        internal static void Awaken(GameObject go)
        {
            if (!go.activeInHierarchy)
                return;
            foreach (MonoBehaviour script in go.components.OfType<MonoBehaviour>().ToArray())
                Awake(script);
            foreach (Transform child in go.transform.children.ToArray())
                Awaken(child.gameObject);
        }

        /// <summary>Calls a script's message by name, private and inherited ones too. Errors are logged, as Unity does.</summary>
        internal static void Invoke(MonoBehaviour script, string name, object argument)
        {
            MethodInfo method = find(script.GetType(), name);
            if (method == null)
                return;
            try
            {
                method.Invoke(script, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogError(ex.InnerException);
            }
        }

        private static MethodInfo find(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                methods[(type, name)] = method;
            }
            return method;
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
        {
            var routine = new Routine { Owner = owner, Body = body };
            if (advance(routine))
                routines.Add(routine);
        }

        // Moves a routine to its next yield; false once it has ended or failed.
        private static bool advance(Routine routine)
        {
            try
            {
                return routine.Body.MoveNext();
            }
            catch (Exception ex)
            {
                Debug.LogError(ex);
                return false;
            }
        }

        // A routine stops with its object; one waiting on a WWW resumes once the request is done.
        private static void stepRoutines(bool endOfFrame)
        {
            List<Routine> current = routines;
            routines = new List<Routine>();
            foreach (Routine routine in current)
            {
                object wait = routine.Body.Current;
                // Any yielded value other than a WWW or a WaitForEndOfFrame resumes on the next
                // frame. Unity, for example, waits for a yielded nested routine to finish.
                bool ready = wait is WWW www ? www.isDone : (wait is WaitForEndOfFrame) == endOfFrame;
                bool alive = routine.Owner && routine.Owner.gameObject.activeInHierarchy;
                if (alive && (!ready || advance(routine)))
                    routines.Add(routine);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            destroyQueue.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.components)
                    c.destroyed = true;
                if (go.transform.parent != null)
                    go.transform.parent.children.Remove(go.transform);
                roots.Remove(go);
            }
            else if (obj is Component c && c.gameObject != null)
            {
                c.gameObject.components.Remove(c);
            }
            // Unlike Unity, no OnDisable or OnDestroy message is sent to the destroyed scripts.
            obj.destroyed = true;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeScale { get; set; } = 1;
    }

    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        Japanese = 22,
        Thai = 36,
        Unknown = 42,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }

    public static class Application
    {
        /// <summary>The device language, from the environment's LANG.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? string.Empty;
                if (lang.StartsWith("en"))
                    return SystemLanguage.English;
                if (lang.StartsWith("ja"))
                    return SystemLanguage.Japanese;
                if (lang.StartsWith("zh_TW"))
                    return SystemLanguage.Chinese;
                if (lang.StartsWith("th"))
                    return SystemLanguage.Thai;
                return SystemLanguage.Unknown;
            }
        }

        public static NetworkReachability internetReachability
        {
            // This is a fixed value here, whereas Unity reports the device's actual connection.
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed sizes in this stub, whereas Unity gives the actual screen or window
        /// size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class SystemInfo
    {
        private static readonly string runId = Guid.NewGuid().ToString("N");

        /// <summary>DEVICE_ID from the environment when set (to try several devices), else one id per run.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string id = Environment.GetEnvironmentVariable("DEVICE_ID");
                // Unity's id stays the same for a device across runs; this one changes on each run
                // unless DEVICE_ID is set.
                return string.IsNullOrEmpty(id) ? runId : id;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message)
        {
        }
    }

    public sealed class WaitForEndOfFrame
    {
    }
}
