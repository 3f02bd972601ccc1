// Stand-in for UnityEngine's objects and built-in components, with the members that src/ calls.
// Built-in components keep their state in public fields, so that Instantiate copies it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Models the object tree: every GameObject registers itself with Host when created and keeps
    /// its components in a list that starts with its Transform, while activating, adding and
    /// copying components hand them to Host, which runs Awake and OnEnable.
    /// </summary>
    public class Object
    {
        public string name;

        /// <summary>Copies the whole hierarchy of the original with its components' public fields.</summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Host.Copy(original, position, rotation);
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform = new Transform();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform.gameObject = this;
            components.Add(transform);
            Host.objects.Add(this);
        }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            // Deactivating calls nothing here, where Unity sends OnDisable to the object's enabled
            // behaviours.
            activeSelf = value;
            if (!was && activeInHierarchy) Host.Activate(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            if (activeInHierarchy) Host.Wake(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>This object, then its active children, depth first.</summary>
        public T[] GetComponentsInChildren<T>() => Tree().SelectMany(g => g.components.OfType<T>()).ToArray();

        internal IEnumerable<GameObject> Tree()
        {
            yield return this;
            foreach (Transform child in transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    foreach (GameObject g in child.gameObject.Tree()) yield return g;
        }

        /// <summary>
        /// A tag that no object uses just gives null here; Unity throws when the tag is not defined
        /// in its tag list.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Host.objects.FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        /// <summary>Runs the routine to its first yield at once.</summary>
        public void StartCoroutine(IEnumerator routine) => Host.Run(this, routine);

        public void StartCoroutine(string methodName) =>
            StartCoroutine((IEnumerator)GetType().GetMethod(methodName, Host.Members).Invoke(this, null));

        public void StopAllCoroutines() => Host.Stop(this);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Transform : Component
    {
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>Setting it keeps the world position and rotation.</summary>
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 worldPosition = position;
                Quaternion worldRotation = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = worldPosition;
                rotation = worldRotation;
            }
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 up => rotation * Vector3.up;

        internal float largestScale => Math.Max(localScale.x, Math.Max(localScale.y, localScale.z)) * (parentTransform?.largestScale ?? 1);

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localRotation * Vector3.Scale(localScale, point) + localPosition;
            return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            if (parentTransform != null) point = parentTransform.InverseTransformPoint(point);
            Vector3 local = Quaternion.Inverse(localRotation) * (point - localPosition);
            return new Vector3(local.x / localScale.x, local.y / localScale.y, local.z / localScale.z);
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// The screen is always 720 by 1280 here, while Unity's ScreenPointToRay uses the real
        /// screen size.
        /// </summary>
        public const float ScreenWidth = 720, ScreenHeight = 1280;
        public float fieldOfView = 60;

        /// <summary>
        /// The first camera on an active MainCamera object counts here whether it is enabled or
        /// not; Unity only takes an enabled camera.
        /// </summary>
        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        public Ray ScreenPointToRay(Vector3 position)
        {
            float height = MathF.Tan(fieldOfView * MathF.PI / 360f);
            Vector3 direction = new Vector3((position.x * 2 / ScreenWidth - 1) * height * ScreenWidth / ScreenHeight, (position.y * 2 / ScreenHeight - 1) * height, 1);
            return new Ray(transform.position, transform.rotation * direction);
        }
    }

    public class Collider : Component { }

    /// <summary>Taken as a sphere of radius times the largest scale.</summary>
    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;

        internal float worldRadius => radius * transform.largestScale;
    }

    public class Rigidbody : Component { }

    public class AudioClip : Object { }

    /// <summary>Plays nothing: the clip that is set is the one that played last.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play() { }
    }

    public class Material : Object { }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class Light : Behaviour
    {
        public Color color = new Color(1, 1, 1);
    }
}
