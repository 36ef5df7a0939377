// Stand-in for the Unity engine (UnityEngine.dll), which is not rebuilt: objects, components and
// transforms, only the members the game's scripts call. The lifecycle and cloning live in Headless.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        internal virtual bool dead => destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.dead, bNull = b is null || b.dead;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        /// <summary>
        /// Unity's Equals also treats a destroyed object as null; this one compares references
        /// only.
        /// </summary>
        public override bool Equals(object other) => ReferenceEquals(this, other);

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>
        /// Unity adds the type in parentheses after the name.
        /// </summary>
        public override string ToString() => name;

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Headless.Clone(original, parent, null, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Headless.Clone(original, null, position, rotation);
        }

        /// <summary>
        /// Unlike Unity, this does not wait for the frame's end, and a component becomes null here
        /// rather than being removed.
        /// </summary>
        public static void Destroy(Object obj) => Headless.Destroy(obj as GameObject);

        public static void DestroyImmediate(Object obj) => Headless.Destroy(obj as GameObject);

        /// <summary>
        /// A component throws here, while Unity keeps that component's GameObject.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Headless.objects.Where(o => o.live).SelectMany(o => o.components).OfType<T>().ToArray();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept, prefab;

        public Transform transform { get; }
        public bool activeSelf { get; internal set; } = true;
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Headless.objects.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal bool isPrefab => transform.parent == null ? prefab : transform.parent.gameObject.isPrefab;

        // In the frame loop: not a prefab, not destroyed, active in the hierarchy.
        internal bool live => !destroyed && !isPrefab && activeInHierarchy;

        public void SetActive(bool value)
        {
            if (value == activeSelf)
                return;
            bool was = live;
            activeSelf = value;
            if (Headless.building || isPrefab)
                return;
            if (!was && live)
                Headless.Activate(this);
            else if (was && !live)
                Headless.Deactivate(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            Headless.Defaults(component, 0);
            if (!Headless.building && live)
                Headless.Activate(this);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
                Headless.behaviours.Add(behaviour);
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // Itself first, then its active children.
        public T GetComponentInChildren<T>()
        {
            // Checked even when inactive; Unity's default overload skips inactive objects, this
            // one included.
            T found = GetComponent<T>();
            foreach (Transform child in transform.children)
            {
                if (found != null)
                    break;
                if (child.gameObject.activeSelf)
                    found = child.gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToArray())
                Headless.Call(component, methodName);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public new string name => gameObject.name;

        internal override bool dead => gameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field, so changing it calls no OnEnable or OnDisable, unlike Unity.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            Headless.Step(coroutine);
            return coroutine;
        }

        public void Invoke(string methodName, float time)
        {
            Headless.invokes.Add((this, methodName, Time.time + time));
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;

        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent => _parent;

        // Parents carry their children along; rotation and scale are not inherited here.
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        /// <summary>
        /// Keeps localPosition, so the world position moves; Unity's SetParent keeps the world
        /// position by default.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            _parent?.children.Remove(this);
            _parent = newParent;
            _parent?.children.Add(this);
        }
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal int frame;
    }
}
