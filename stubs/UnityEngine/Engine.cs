// Stand-in for UnityEngine's engine services (Time, Input, Application, Resources, Physics,
// PlayerPrefs) with the members that src/ calls, and Host: the host's own part, no Unity API,
// that runs frames, sends messages and unloads the scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's engine services on a fixed clock and runs the frame loop itself in Host.
    /// Unlike Unity, which measures real time, deltaTime is always 1/60 here and timeSinceLevelLoad
    /// is the frame count times that, so waits and speeds depend only on how many frames run.
    /// </summary>
    public static class Time
    {
        static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float deltaTime => 1f / 60f;
        public static float timeSinceLevelLoad => Host.frame * deltaTime;
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
    }

    public enum KeyCode { Escape = 27, Space = 32 }

    /// <summary>Reads the keys and mouse that the host holds this frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition => Host.mousePosition;
        public static bool GetKey(KeyCode key) => Host.keys.Contains(key);
        public static bool GetKeyUp(KeyCode key) => Host.lastKeys.Contains(key) && !Host.keys.Contains(key);
        /// <summary>
        /// Only button 0 is known here; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && Host.mouse;
        public static bool GetMouseButtonDown(int button) => GetMouseButton(button) && !Host.lastMouse;
    }

    public static class Application
    {
        public static int targetFrameRate;
    }

    public static class Resources
    {
        /// <summary>A file of that path under Resources/ beside the program, else null.</summary>
        public static T Load<T>(string path) where T : Object, new()
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            string name = Path.GetFileName(path);
            // Only checks that a file with that name exists and returns an empty object named
            // after it, where Unity loads the asset's content.
            return Directory.Exists(folder) && Directory.GetFiles(folder, name + ".*").Any() ? new T { name = name } : null;
        }
    }

    public static class Physics
    {
        /// <summary>The nearest active collider that the ray meets.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = default;
            foreach (CapsuleCollider collider in Host.Colliders())
            {
                Vector3 toCentre = collider.transform.position - ray.origin;
                float along = Vector3.Dot(toCentre, ray.direction);
                float radius = collider.worldRadius;
                float off = toCentre.sqrMagnitude - along * along;
                if (off > radius * radius) continue;
                float distance = along - MathF.Sqrt(radius * radius - off);
                // A ray that starts inside a collider still hits its far side here, while Unity
                // ignores colliders that contain the origin; every collider is also taken as a
                // sphere.
                if (distance < 0) distance = along + MathF.Sqrt(radius * radius - off);
                if (distance >= 0 && (hit.collider == null || distance < hit.distance))
                    hit = new RaycastHit { collider = collider, distance = distance };
            }
            return hit.collider != null;
        }
    }

    /// <summary>Kept in a file beside the program, so the next launch sees them.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;

        static string FilePath => Path.Combine(AppContext.BaseDirectory, "PlayerPrefs");

        static Dictionary<string, int> Values => values ??= File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => int.Parse(pair[1]))
            : new Dictionary<string, int>();

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static int GetInt(string key) => Values.TryGetValue(key, out int value) ? value : 0;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // Each SetInt writes the file at once, where Unity keeps values in memory until Save
            // or quit.
            File.WriteAllLines(FilePath, Values.Select(pair => pair.Key + "=" + pair.Value));
        }

        internal static void Forget() => values = null;
    }

    class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator steps;
        public int frame;
        public float until;
    }

    /// <summary>The host's own part, no Unity API: it plays the scene that a program composes.</summary>
    public static class Host
    {
        internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Routine> routines = new List<Routine>();
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>Frames run since the scene was loaded, 60 a second.</summary>
        public static int frame;
        /// <summary>The keys and mouse button held this frame, and where the mouse is.</summary>
        public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static bool mouse;
        public static Vector3 mousePosition;
        internal static HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();
        internal static bool lastMouse;

        /// <summary>
        /// Start for behaviours not yet started, Update, due coroutines, then OnTriggerEnter to the
        /// behaviours of an object with a Rigidbody whose collider starts to overlap another.
        /// </summary>
        public static void Frame()
        {
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => !b.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in Behaviours().Where(b => b.started)) Call(behaviour, "Update");
            foreach (Routine routine in routines.ToArray())
                if (routines.Contains(routine) && frame >= routine.frame && Time.timeSinceLevelLoad >= routine.until) Step(routine);
            // Triggers are checked after Update and coroutines, and only the object with the
            // Rigidbody hears OnTriggerEnter; Unity runs them in its physics step before Update
            // and tells both objects.
            Triggers();
            lastKeys = new HashSet<KeyCode>(keys);
            lastMouse = mouse;
            frame++;
        }

        /// <summary>Sends a message such as OnApplicationPause(bool) to every behaviour.</summary>
        public static void Send(string message, object argument)
        {
            foreach (MonoBehaviour behaviour in Behaviours()) Call(behaviour, message, argument);
        }

        public static void Unload()
        {
            objects.Clear();
            routines.Clear();
            touching.Clear();
            keys.Clear();
            lastKeys.Clear();
            mouse = lastMouse = false;
            frame = 0;
            PlayerPrefs.Forget();
        }

        static List<T> Active<T>() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

        static List<MonoBehaviour> Behaviours() => Active<MonoBehaviour>().Where(b => b.enabled).ToList();

        internal static List<CapsuleCollider> Colliders() => Active<CapsuleCollider>();

        static void Call(object target, string method, params object[] arguments) =>
            target.GetType().GetMethod(method, Members)?.Invoke(target, arguments);

        static void Triggers()
        {
            List<CapsuleCollider> colliders = Colliders();
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            foreach (CapsuleCollider body in colliders.Where(c => c.GetComponent<Rigidbody>() != null))
                foreach (CapsuleCollider other in colliders)
                {
                    float reach = body.worldRadius + other.worldRadius;
                    if (other.gameObject == body.gameObject || (other.transform.position - body.transform.position).sqrMagnitude >= reach * reach) continue;
                    now.Add((body, other));
                    if (!touching.Contains((body, other)))
                        foreach (MonoBehaviour behaviour in body.gameObject.components.OfType<MonoBehaviour>().ToList()) Call(behaviour, "OnTriggerEnter", other);
                }
            touching = now;
        }

        internal static void Wake(Component component)
        {
            if (component is not MonoBehaviour behaviour) return;
            if (!behaviour.awoken)
            {
                behaviour.awoken = true;
                Call(behaviour, "Awake");
            }
            if (behaviour.enabled) Call(behaviour, "OnEnable");
        }

        internal static void Activate(GameObject root)
        {
            foreach (GameObject g in root.Tree())
                foreach (Component component in g.components.ToList()) Wake(component);
        }

        internal static void Run(MonoBehaviour owner, IEnumerator steps)
        {
            Routine routine = new Routine { owner = owner, steps = steps };
            routines.Add(routine);
            Step(routine);
        }

        static void Step(Routine routine)
        {
            if (!routine.steps.MoveNext())
            {
                routines.Remove(routine);
                return;
            }
            routine.frame = frame + 1;
            routine.until = routine.steps.Current is WaitForSeconds wait ? Time.timeSinceLevelLoad + wait.seconds : 0;
        }

        internal static void Stop(MonoBehaviour owner) => routines.RemoveAll(r => r.owner == owner);

        internal static T Copy<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject root = Clone(original as GameObject ?? (original as Component).gameObject, null, copies);
            // Only public fields without NonSerialized are carried over, while Unity also copies
            // private fields marked SerializeField.
            foreach (KeyValuePair<Object, Object> pair in copies.Where(p => p.Key is Component && p.Key is not Transform))
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public).Where(f => (f.Attributes & FieldAttributes.NotSerialized) == 0))
                    field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), copies));
            root.transform.position = position;
            root.transform.rotation = rotation;
            if (root.activeSelf) Activate(root);
            return (T)copies[original];
        }

        static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> copies)
        {
            // The copy keeps the source's name, where Unity adds "(Clone)" to the name of the root
            // copy.
            GameObject copy = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
            copies[source] = copy;
            copies[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.parentTransform = parent;
            parent?.children.Add(copy.transform);
            foreach (Component component in source.components.Where(c => c is not Transform))
            {
                Component made = (Component)Activator.CreateInstance(component.GetType());
                made.gameObject = copy;
                copy.components.Add(made);
                copies[component] = made;
            }
            foreach (Transform child in source.transform.children) Clone(child.gameObject, copy.transform, copies);
            return copy;
        }

        /// <summary>References into the copied hierarchy point at the copies; lists and arrays are copied.</summary>
        static object Remap(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object original) return copies.TryGetValue(original, out Object copy) ? copy : original;
            if (value is not IList list) return value;
            IList copied = value is Array array ? (IList)array.Clone() : (IList)Activator.CreateInstance(value.GetType());
            for (int i = 0; i < list.Count; i++)
            {
                if (value is Array) copied[i] = Remap(list[i], copies);
                else copied.Add(Remap(list[i], copies));
            }
            return copied;
        }
    }
}
