// Stand-in for Unity's engine (UnityEngine): GameObject — name, tag, layer, Unity 3 style `active`,
// components, lookups and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new();
        internal bool m_active = true, m_prefab, m_keep_on_load;
        readonly Transform m_transform;

        /// <summary>
        /// The tag is a plain field that takes any string. Unity accepts only tags defined in the
        /// project and raises an error for others.
        /// </summary>
        public string tag = "Untagged";
        /// <summary>
        /// The layer takes any int here. Unity requires 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            m_transform = (Transform)AddComponentRaw(typeof(Transform));
            if (register) Runtime.Register(this);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;

        // Unity 3: each object has its own active flag; SetActiveRecursively sets the whole tree
        public bool active
        {
            get => m_active;
            set
            {
                if (m_active == value) return;
                m_active = value;
                if (value) Runtime.Activated(this); else Runtime.Deactivated(this);
            }
        }
        public void SetActiveRecursively(bool state)
        {
            foreach (Transform c in transform.m_children.ToArray()) c.gameObject.SetActiveRecursively(state);
            active = state;
        }
        public bool CompareTag(string t) => tag == t;

        // ---- components ----
        internal Component AddComponentRaw(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_game_object = this;
            m_components.Add(c);
            return c;
        }

        /// <summary>
        /// No check is made for a component the object cannot hold twice, such as a second
        /// Transform, which Unity refuses with an error.
        /// </summary>
        public Component AddComponent(Type type)
        {
            if (type.IsAbstract) throw new ArgumentException($"Cannot add component of abstract type {type.Name}");
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && GetComponent(req) == null && req != type) AddComponent(req);
            Component c = AddComponentRaw(type);
            Runtime.Added(c);
            return c;
        }
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => m_components.FirstOrDefault(c => !c.m_destroyed && type.IsInstanceOfType(c));
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component[] GetComponents(Type type) => m_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c)).ToArray();
        public T[] GetComponents<T>() => m_components.Where(c => !c.m_destroyed).OfType<T>().ToArray();

        // this object and its children, depth first; inactive objects only when asked (Unity 3: each object's own flag)
        internal IEnumerable<GameObject> Tree(bool include_inactive)
        {
            if (m_destroyed) yield break;
            if (include_inactive || m_active) yield return this;
            foreach (Transform c in transform.m_children.ToArray())
                foreach (GameObject g in c.gameObject.Tree(include_inactive)) yield return g;
        }
        public Component GetComponentInChildren(Type type) => GetComponentsInChildren(type, false).FirstOrDefault();
        public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T));
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
            Tree(includeInactive).SelectMany(g => g.GetComponents(type)).ToArray();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => Tree(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();

        // ---- shortcuts ----
        public Renderer renderer => GetComponent<Renderer>();
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Collider collider => GetComponent<Collider>();
        public Animation animation => GetComponent<Animation>();
        public Camera camera => GetComponent<Camera>();
        public ParticleEmitter particleEmitter => GetComponent<ParticleEmitter>();

        // ---- messages ----
        public void SendMessage(string methodName) => SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, object value) => SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
        // to every script on this object (disabled ones too); not to an inactive object, as in Unity
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!(m_active && Runtime.Dispatch(this, methodName, value)) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError($"SendMessage {methodName} has no receiver!");
        }

        // ---- finding (live scene objects only, not prefabs) ----
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                string[] parts = name.TrimStart('/').Split('/', 2);
                foreach (GameObject g in Runtime.Live())
                    if (g.m_active && g.name == parts[0] && g.transform.parent == null)
                    {
                        Transform t = g.transform.Find(parts[1]);
                        if (t && t.gameObject.m_active) return t.gameObject;
                    }
                return null;
            }
            return Runtime.Live().FirstOrDefault(g => g.m_active && g.name == name);
        }
    }
}
