// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour, MonoBehaviour):
// it holds only what the game's scripts call, and runs their messages as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Object {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object a, Object b) {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        /// <summary>Destroys at the end of the frame.</summary>
        public static void Destroy(Object obj) { EngineHost.ScheduleDestroy(obj); }
        public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

        public static Object Instantiate(Object original) { return Cloner.Instantiate(original); }

        /// <summary>
        /// The rotation argument is ignored here, unlike Unity, which gives the clone that rotation
        /// as well as the position.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            Object clone = Cloner.Instantiate(original);
            (clone is Component c ? c.gameObject : (GameObject)clone).transform.position = position;
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object {
            foreach (GameObject go in EngineHost.SceneObjects()) {
                if (go.activeInHierarchy) {
                    T found = go.GetComponent<T>();
                    if (found != null) return found;
                }
            }
            return null;
        }
    }

    public sealed class GameObject : Object {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool isAsset;
        [NonSerialized] private bool active = true;
        [NonSerialized] private readonly Transform ownTransform;

        public GameObject() : this("New Game Object") {}

        public GameObject(string name) {
            this.name = name;
            ownTransform = new Transform();
            ownTransform.Attach(this);
            components.Add(ownTransform);
            EngineHost.AddRoot(this);
        }

        public Transform transform { get { return ownTransform; } }
        public int layer { get; set; }
        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy {
            get {
                if (!active || destroyed) return false;
                Transform parent = ownTransform.parent;
                return parent == null ? !isAsset : parent.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value) {
            if (active == value) return;
            List<GameObject> tree = ownTransform.Subtree();
            bool[] before = tree.Select(g => g.activeInHierarchy).ToArray();
            active = value;
            EngineHost.ApplyActivation(tree, before);
        }

        public void SetActiveRecursively(bool state) {
            List<GameObject> tree = ownTransform.Subtree();
            bool[] before = tree.Select(g => g.activeInHierarchy).ToArray();
            foreach (GameObject g in tree) g.active = state;
            EngineHost.ApplyActivation(tree, before);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type) {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            components.Add(c);
            if (activeInHierarchy) EngineHost.Awaken(c);
            return c;
        }

        public T GetComponent<T>() {
            foreach (Component c in components) if (!c.destroyed && c is T t) return t;
            return default(T);
        }

        public Component GetComponent(Type type) {
            foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public T[] GetComponents<T>() { return components.Where(c => !c.destroyed).OfType<T>().ToArray(); }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            return ownTransform.Subtree().Where(g => includeInactive || g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

        /// <summary>Finds an active object by name, or by a path such as "Parent/Child" or "/Root".</summary>
        public static GameObject Find(string name) {
            if (name.Contains("/")) {
                bool rootOnly = name.StartsWith("/");
                string[] parts = name.Trim('/').Split('/');
                foreach (GameObject root in EngineHost.Roots()) {
                    if (root.name != parts[0] && !rootOnly) {
                        GameObject inner = root.transform.Subtree().Skip(1).FirstOrDefault(g => g.name == parts[0]);
                        if (inner != null) return FindPath(inner, parts);
                    } else if (root.name == parts[0]) {
                        GameObject found = FindPath(root, parts);
                        if (found != null) return found;
                    }
                }
                return null;
            }
            return EngineHost.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        static GameObject FindPath(GameObject start, string[] parts) {
            Transform t = start.transform;
            for (int i = 1; i < parts.Length && t != null; ++i) t = t.FindChild(parts[i]);
            return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
        }
    }

    public class Component : Object {
        [NonSerialized] private GameObject owner;

        internal void Attach(GameObject go) { owner = go; }

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }
        public override string name { get { return owner.name; } set { owner.name = value; } }

        public T GetComponent<T>() { return owner.GetComponent<T>(); }
        public Component GetComponent(Type type) { return owner.GetComponent(type); }
        public T[] GetComponents<T>() { return owner.GetComponents<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled {
            get { return m_Enabled; }
            set {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && mb.awoken && gameObject.activeInHierarchy) {
                    EngineHost.Send(mb, value ? "OnEnable" : "OnDisable");
                }
            }
        }
    }

    public sealed class Coroutine {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal int startFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            this.routine = routine;
        }
    }

    public class MonoBehaviour : Behaviour {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        /// <summary>Runs the routine up to its first yield now, then one step a frame.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine coroutine = new Coroutine(this, routine);
            if (EngineHost.Step(routine)) EngineHost.AddCoroutine(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines() { EngineHost.StopCoroutines(this); }

        public void InvokeRepeating(string methodName, float time, float repeatRate) {
            EngineHost.AddInvoke(this, methodName, time, repeatRate);
        }
    }
}
