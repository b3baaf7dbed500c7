// Stand-in for the Unity engine: objects, the hierarchy, components, behaviours, coroutines.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.All)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

    public class Object
    {
        string m_name = "";
        internal bool destroyed;

        public virtual string name { get => m_name; set => m_name = value; }
        internal virtual bool alive => !destroyed;
        internal Object ShallowCopy() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original) where T : Object => (T)EngineHost.Clone(original);
        public static void Destroy(Object obj) { if (obj is not null) EngineHost.pendingDestroy.Add(obj); }

        // A destroyed object equals null, as Unity's overloaded operators make it.
        public static implicit operator bool(Object o) => o is not null && o.alive;
        public static bool operator ==(Object a, Object b)
        {
            if (a is null) return b is null || !b.alive;
            if (b is null) return !a.alive;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object x ? this == x : o is null && !alive;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name + " (" + GetType().FullName + ")";
    }

    public class ScriptableObject : Object { }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isTemplate, m_active = true;
        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => m_active;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform();
            transform.Attach(this);
            components.Add(transform);
            EngineHost.rootList.Add(this);
        }

        // Active in the hierarchy: every object up the chain is active and the top one is a scene root.
        public bool activeInHierarchy
        {
            get
            {
                Transform t = transform;
                for (; ; t = t.m_parent)
                {
                    if (!t.gameObject.m_active) return false;
                    if (t.m_parent is null) break;
                }
                return !t.gameObject.isTemplate && !t.gameObject.destroyed;
            }
        }

        /// <summary>
        /// Deactivating here only clears the flag, while Unity also runs OnDisable on the object's
        /// enabled behaviours and those of its children.
        /// </summary>
        public void SetActive(bool value)
        {
            if (m_active == value) return;
            m_active = value;
            if (value) EngineHost.Awaken(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t && !c.destroyed) return t;
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components) if (c is T t && !c.destroyed) list.Add(t);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, list, includeInactive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;   // RectTransform replaces Transform
            var c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            if (activeInHierarchy) EngineHost.AwakeComponent(c);
            return c;
        }

        public static GameObject Find(string name) => EngineHost.Find(name);
    }

    public class Component : Object
    {
        GameObject m_gameObject;
        internal bool awakened;
        internal void Attach(GameObject go) => m_gameObject = go;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public override string name { get => m_gameObject.name; set => m_gameObject.name = value; }
        internal override bool alive => !destroyed && !m_gameObject.destroyed;
        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        internal virtual void OnAwake() { }
        internal virtual void Tick(float dt) { }
    }

    public class Behaviour : Component
    {
        bool m_enabled = true;
        /// <summary>
        /// Setting enabled only stores the flag in this stub, while Unity also runs the behaviour's
        /// OnEnable or OnDisable.
        /// </summary>
        public bool enabled { get => m_enabled; set => m_enabled = value; }
        public bool isActiveAndEnabled => m_enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);
    }

    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal int resumeFrame;
        internal double resumeTime;
        internal Coroutine waitFor;
        internal bool done;
    }

    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 m_localPosition, m_localScale = Vector3.one;
        Quaternion m_localRotation = Quaternion.identity;

        public Vector3 localPosition { get => m_localPosition; set => m_localPosition = value; }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = value; }
        public Vector3 lossyScale => m_parent is null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        public Vector3 position
        {
            get => m_parent is null ? m_localPosition
                : m_parent.position + m_parent.rotation * Vector3.Scale(m_parent.lossyScale, m_localPosition);
            set => m_localPosition = m_parent is null ? value
                : Divide(Quaternion.Inverse(m_parent.rotation) * (value - m_parent.position), m_parent.lossyScale);
        }
        public Quaternion rotation
        {
            get => m_parent is null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => m_localRotation = m_parent is null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        // Setting the parent keeps the world position, rotation and scale, as Unity does.
        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_parent)) return;
            for (Transform t = p; t is not null; t = t.m_parent) if (ReferenceEquals(t, this)) return;
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            if (m_parent is null) EngineHost.rootList.Remove(gameObject); else m_parent.children.Remove(this);
            m_parent = p;
            if (p is null) EngineHost.rootList.Add(gameObject); else p.children.Add(this);
            if (worldPositionStays)
            {
                rotation = rot;
                position = pos;
                m_localScale = p is null ? scale : Divide(scale, p.lossyScale);
            }
            EngineHost.Awaken(gameObject);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public void Rotate(float xAngle, float yAngle, float zAngle) => m_localRotation *= Quaternion.Euler(xAngle, yAngle, zAngle);

        static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }

    // Every GameObject's transform is a RectTransform; anchors are a point and the pivot is the centre.
    public class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Rect rect => new Rect(-sizeDelta.x * 0.5f, -sizeDelta.y * 0.5f, sizeDelta.x, sizeDelta.y);
        public Vector2 offsetMin
        {
            get => anchoredPosition - sizeDelta * 0.5f;
            set { Vector2 max = offsetMax; sizeDelta = max - value; anchoredPosition = (value + max) * 0.5f; }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + sizeDelta * 0.5f;
            set { Vector2 min = offsetMin; sizeDelta = value - min; anchoredPosition = (value + min) * 0.5f; }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size) =>
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
    }
}
