// Stand-in for Unity's player loop and services (Unity itself is not rebuilt): MonoBehaviour's life
// cycle and coroutines, time, keys, box raycasts, PlayerPrefs and the small services that the game's
// scripts call. Engine is this stand-in's own frame loop, driven by the host program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Run(new Coroutine { owner = this, routine = routine });

        public Coroutine StartCoroutine(string methodName) =>
            Engine.Run(new Coroutine { owner = this, routine = (IEnumerator)Call(methodName), name = methodName });

        public void StopCoroutine(string methodName) => Engine.coroutines.RemoveAll(c => c.owner == this && c.name == methodName);

        /// <summary>Calls a message method by name, as Unity does; nothing when the class has none.</summary>
        internal object Call(string methodName, params object[] args)
        {
            var key = (GetType(), methodName);
            if (!methods.TryGetValue(key, out var method))
                methods[key] = method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string name;
        internal object wait;
        internal float until;
        internal int frame;

        /// <summary>Runs the routine to its next yield; false when it has ended.</summary>
        internal bool Advance()
        {
            frame = Engine.frame;
            if (!routine.MoveNext())
                return false;
            wait = routine.Current;
            if (wait is WaitForSeconds seconds)
                until = Time.time + seconds.seconds;
            return true;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class WaitForFixedUpdate
    {
    }

    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static int frame;

        /// <summary>Set by Application.Quit: the host stops its loop.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// One frame: Awake and OnEnable of new behaviours, then their Start; one physics step
        /// (none while the time scale is 0); Update; then the coroutines that wait a frame or
        /// whose WaitForSeconds has run out in scaled time.
        /// </summary>
        public static void Step(float seconds)
        {
            frame++;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            down.Clear();
            down.UnionWith(pressed);
            pressed.Clear();
            Each(b => !b.awoken, b =>
            {
                b.awoken = true;
                b.Call("Awake");
                if (b.enabled)
                    b.Call("OnEnable");
            });
            Each(b => b.awoken && !b.started && b.enabled, b =>
            {
                b.started = true;
                b.Call("Start");
            });
            // Unity also sends FixedUpdate to enabled behaviours on each physics step. This stub
            // sends none and moves no body, so here a physics step only resumes coroutines waiting
            // on WaitForFixedUpdate.
            if (Time.timeScale > 0)
                Resume(c => c.wait is WaitForFixedUpdate);
            // Unity follows Update with LateUpdate, which this stub never sends.
            Each(b => b.started && b.enabled, b => b.Call("Update"));
            Resume(c => c.wait == null || (c.wait is WaitForSeconds && Time.time >= c.until));
        }

        /// <summary>Input.GetKeyDown(key) is true during the next frame.</summary>
        public static void PressKey(KeyCode key) => pressed.Add(key);

        public static void ApplicationPause(bool paused) => Each(b => b.awoken, b => b.Call("OnApplicationPause", paused));

        /// <summary>
        /// Unloads the scene and resets time and the random sequence; PlayerPrefs are read again, as at
        /// a new start.
        /// </summary>
        public static void Clear()
        {
            objects.Clear();
            coroutines.Clear();
            pressed.Clear();
            down.Clear();
            Time.time = Time.deltaTime = 0f;
            Time.timeScale = 1f;
            QuitRequested = false;
            PlayerPrefs.Unload();
            Random.generator = new System.Random(0);
        }

        internal static Coroutine Run(Coroutine coroutine)
        {
            coroutines.Add(coroutine);
            if (!coroutine.Advance())
                coroutines.Remove(coroutine);
            return coroutine;
        }

        private static void Resume(Func<Coroutine, bool> due)
        {
            foreach (var c in coroutines.ToList())
                if (c.frame < frame && coroutines.Contains(c) && due(c) && !c.Advance())
                    coroutines.Remove(c);
        }

        /// <summary>The components of type T on active objects.</summary>
        internal static IEnumerable<T> Active<T>() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>());

        private static void Each(Func<MonoBehaviour, bool> when, Action<MonoBehaviour> act)
        {
            foreach (var b in objects.SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                if (!b.destroyed && b.gameObject.activeInHierarchy && when(b))
                    act(b);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public enum KeyCode
    {
        Escape,
        Space
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);
    }

    public static class Screen
    {
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Application
    {
        public static string bundleIdentifier { get; set; } = "";

        /// <summary>
        /// Unity opens the link in the system browser. This stub only prints it.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("url: " + url);

        public static void Quit()
        {
            PlayerPrefs.Save();
            Console.WriteLine("quit");
            Engine.QuitRequested = true;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Unity writes to its console and player log. This stub writes to standard error.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine("error: " + message);
    }

    public static class Random
    {
        internal static System.Random generator = new System.Random();

        /// <summary>
        /// Unity's float Range can return max. Here NextDouble stays below 1, so max is never
        /// returned.
        /// </summary>
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);

        /// <summary>max is excluded.</summary>
        public static int Range(int min, int max) => generator.Next(min, max);
    }

    /// <summary>Kept in playerprefs.txt in the working directory: read on first use, written by Save.</summary>
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.txt";
        private static Dictionary<string, int> values;

        private static Dictionary<string, int> Values => values ??= File.Exists(FileName)
            ? File.ReadAllLines(FileName).Select(line => line.Split('\t')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void Save() => File.WriteAllLines(FileName, Values.Select(p => p.Key + "\t" + p.Value));

        public static void DeleteAll()
        {
            values = new Dictionary<string, int>();
            File.Delete(FileName);
        }

        internal static void Unload() => values = null;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest enabled box on an active object along the ray, within maxDistance; boxes
        /// that hold the origin are skipped.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = new RaycastHit();
            // Only enabled box colliders are tested, unlike Unity, which casts against every
            // collider type. This stub also takes no layer mask.
            foreach (var box in Engine.Active<BoxCollider>().Where(b => b.enabled))
            {
                var min = box.transform.position + box.center - box.size * 0.5f;
                var max = min + box.size;
                float near = 0f, far = maxDistance;
                bool inside = true;
                for (int axis = 0; axis < 3; axis++)
                {
                    bool within = origin[axis] >= min[axis] && origin[axis] <= max[axis];
                    inside &= within;
                    if (direction[axis] == 0)
                    {
                        if (!within)
                            far = -1f;
                        continue;
                    }
                    float t1 = (min[axis] - origin[axis]) / direction[axis], t2 = (max[axis] - origin[axis]) / direction[axis];
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (!inside && near <= far)
                {
                    maxDistance = near;
                    hitInfo = new RaycastHit { point = origin + direction * near, collider = box };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
    }

    public class AudioSource : Behaviour
    {
        /// <summary>
        /// Unity plays the clip. This stub only prints its name.
        /// </summary>
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
    }

    public class AudioClip : Object
    {
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }

    public class Camera : Behaviour
    {
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }

    public class Sprite : Object
    {
    }

    public class Texture : Object
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
