// Stand-in for Unity's engine (UnityEngine): Object — null once destroyed, Destroy at the end of the frame,
// Instantiate copying a whole object tree, DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int s_next_id;
        internal bool m_destroyed;
        readonly int m_id = ++s_next_id;
        string m_name = "";

        public virtual string name { get => m_name; set => m_name = value ?? ""; }
        public int GetInstanceID() => m_id;
        public override string ToString() => $"{name} ({GetType().FullName})";
        public override bool Equals(object o) => o is Object other ? this == other : o == null && !Alive(this);
        public override int GetHashCode() => m_id;

        static bool Alive(Object o) => o is not null && !o.m_destroyed;
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);

        // ---- destruction: queued, done at the end of the frame ----
        public static void Destroy(Object obj) { if (Alive(obj)) Runtime.QueueDestroy(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.m_keep_on_load = true;
        }

        // ---- Instantiate: copies the object's whole tree with its components' values ----
        public static Object Instantiate(Object original)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            // In both Instantiate overloads, only a GameObject or a Component can be copied; any
            // other live Object, such as a ScriptableObject, throws ArgumentException in this
            // stub, while Unity clones it.
            if (!Alive(original) || src == null) throw new ArgumentException("The thing you want to instantiate is null.");
            return Instantiate(original, src.transform.position, src.transform.rotation);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (!Alive(original) || src == null) throw new ArgumentException("The thing you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var made = new List<GameObject>();
            Runtime.s_hold++;
            try
            {
                GameObject copy = CopyTree(src, null, map, made);
                copy.name = src.name + "(Clone)";
                foreach (var kv in map)
                    if (kv.Key is Component c && c is not Transform) CopyFields(c, kv.Value, map);
                copy.transform.position = position;
                copy.transform.rotation = rotation;
            }
            finally { Runtime.s_hold--; }
            Runtime.Wake(made);
            return (Object)map[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map, List<GameObject> made)
        {
            var go = new GameObject(src.name, false) { tag = src.tag, layer = src.layer };
            go.m_active = src.m_active;
            Runtime.Register(go);
            made.Add(go);
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            t.SetParentRaw(parent);
            t.m_local_position = st.m_local_position;
            t.m_local_rotation = st.m_local_rotation;
            t.m_local_scale = st.m_local_scale;
            foreach (Component c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                Component n = go.AddComponentRaw(c.GetType());
                if (c is Behaviour b) ((Behaviour)n).m_enabled = b.m_enabled;
                map[c] = n;
            }
            foreach (Transform child in st.m_children.ToArray())
                if (!child.m_destroyed) CopyTree(child.gameObject, t, map, made);
            return go;
        }

        // Copied as Unity serializes: public or [SerializeField] fields of serializable types (numbers, strings, enums,
        // objects, engine values, arrays, List<T>, [Serializable] classes); the engine's and the other stand-ins' own
        // components also copy their private fields of those types, as the real ones keep their state.
        static readonly HashSet<string> s_engine_assemblies = new() { "UnityEngine", "EZGUI", "Plugins" };
        static readonly Dictionary<Type, FieldInfo[]> s_copied_fields = new();

        static FieldInfo[] CopiedFields(Type type)
        {
            if (s_copied_fields.TryGetValue(type, out var fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = s_engine_assemblies.Contains(t.Assembly.GetName().Name);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if ((engine || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType))
                        list.Add(f);
                }
            }
            return s_copied_fields[type] = list.ToArray();
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
            return PlainSerializable(t);
        }
        // the game's own [Serializable] classes and structs, copied by value
        static bool PlainSerializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsInterface && !t.IsGenericType
            && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (FieldInfo f in CopiedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        // references into the copied tree point at the copies; containers and plain serializable classes are copied
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : v;
            Type t = v.GetType();
            if (v is Array a)
            {
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) n.Add(CopyValue(e, map));
                return n;
            }
            if (t.Namespace == "UnityEngine" || !PlainSerializable(t)) return v;
            if (t.IsValueType && t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Length == 0) return v;
            object copy = t.IsValueType ? v : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            if (!t.IsValueType) try { copy = Activator.CreateInstance(t, true); } catch (MissingMethodException) { }
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsDefined(typeof(NonSerializedAttribute), false)) f.SetValue(copy, CopyValue(f.GetValue(v), map));
            return copy;
        }
    }
}
