// Stand-in for Unity's engine (UnityEngine): Transform — the parent/child tree with real
// position, rotation and scale math between local and world.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each transform's local position, rotation and scale with its parent and child list,
    /// and computes world values by walking up the parents; setting parent moves the node between
    /// child lists and recomputes the local values so the world pose stays the same.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Vector3 m_local_position, m_local_scale = Vector3.one;
        internal Quaternion m_local_rotation = Quaternion.identity;
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new();

        // ---- tree ----
        // Unity 3: setting the parent keeps the world position, rotation and scale
        public Transform parent
        {
            get => m_parent;
            set
            {
                if (value == m_parent) return;
                for (Transform a = value; a != null; a = a.m_parent)
                    if (a == this) { Debug.LogError("Cannot make a transform its own descendant"); return; }
                Vector3 pos = position, scale = lossyScale;
                Quaternion rot = rotation;
                SetParentRaw(value);
                if (value != null && value.gameObject.m_prefab != gameObject.m_prefab) Runtime.SetPrefab(gameObject, value.gameObject.m_prefab);
                position = pos;
                rotation = rot;
                Vector3 ps = value == null ? Vector3.one : value.lossyScale;
                m_local_scale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
        }
        internal void SetParentRaw(Transform p)
        {
            m_parent?.m_children.RemoveAll(c => ReferenceEquals(c, this));
            m_parent = p;
            p?.m_children.Add(this);
        }
        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount => m_children.Count;
        public int GetChildCount() => m_children.Count;
        public Transform GetChild(int index) => m_children[index];
        public IEnumerator GetEnumerator() => m_children.ToArray().GetEnumerator();
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_parent) if (t == p) return true; return false; }
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t.m_children) if (!c.m_destroyed && c.name == part) { found = c; break; }
                if (found == null) return null;
                t = found;
            }
            return t;
        }

        // ---- local ----
        public Vector3 localPosition { get => m_local_position; set => m_local_position = value; }
        public Quaternion localRotation { get => m_local_rotation; set => m_local_rotation = value; }
        public Vector3 localScale { get => m_local_scale; set => m_local_scale = value; }

        // ---- world ----
        public Vector3 position
        {
            get => m_parent == null ? m_local_position : m_parent.TransformPoint(m_local_position);
            set => m_local_position = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }
        public Quaternion rotation
        {
            get => m_parent == null ? m_local_rotation : m_parent.rotation * m_local_rotation;
            set => m_local_rotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => m_parent == null ? m_local_scale : Vector3.Scale(m_parent.lossyScale, m_local_scale);
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        // ---- conversions ----
        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = m_local_position + m_local_rotation * Vector3.Scale(m_local_scale, p);
            return m_parent == null ? v : m_parent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = (m_parent == null ? p : m_parent.InverseTransformPoint(p)) - m_local_position;
            v = Quaternion.Inverse(m_local_rotation) * v;
            return new Vector3(Div(v.x, m_local_scale.x), Div(v.y, m_local_scale.y), Div(v.z, m_local_scale.z));
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        static float Div(float a, float b) => b == 0f ? 0f : a / b;

        // ---- movement, relative to the transform's own axes ----
        public void Translate(float x, float y, float z) => position += TransformDirection(new Vector3(x, y, z));
        public void Rotate(float x, float y, float z) => m_local_rotation = m_local_rotation * Quaternion.Euler(x, y, z);
    }
}
