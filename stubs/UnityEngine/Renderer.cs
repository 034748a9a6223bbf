// Stand-in for Unity's engine (UnityEngine): Renderer, MeshRenderer, Material, TextMesh, Mesh, MeshFilter,
// LineRenderer, ParticleEmitter. Nothing is drawn: they hold their values.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Keeps renderer, material, mesh, line and particle settings as plain values with nothing
    /// drawn; a renderer keeps one material, and reading material gives it its own copy once,
    /// tagged with that renderer.
    /// </summary>
    public class Material : Object
    {
        internal Renderer m_owner;                             // the renderer this copy was made for
        public Color color { get; set; } = Color.white;
        public int renderQueue { get; set; } = 2000;
        public Material() { name = "Default-Material"; }
        public Material(Material source) { name = source.name; color = source.color; renderQueue = source.renderQueue; }
    }

    public class Renderer : Component
    {
        bool m_enabled = true;
        Material m_material;
        public bool enabled { get => m_enabled; set => m_enabled = value; }
        public Material sharedMaterial { get => m_material; set => m_material = value; }
        // as Unity: the first use makes this renderer its own copy of the shared material
        public Material material
        {
            get
            {
                if (m_material == null || m_material.m_owner != this)
                {
                    m_material = m_material == null ? new Material() : new Material(m_material) { name = m_material.name + " (Instance)" };
                    m_material.m_owner = this;
                }
                return m_material;
            }
            set { m_material = value; if (value != null && value.m_owner == null) value.m_owner = this; }
        }
        /// <summary>
        /// Holds one material only: setting several keeps the first, unlike Unity, which keeps one
        /// per submesh.
        /// </summary>
        public Material[] sharedMaterials { get => m_material == null ? new Material[0] : new[] { m_material }; set => m_material = value.Length > 0 ? value[0] : null; }
        public Material[] materials { get => new[] { material }; set => material = value.Length > 0 ? value[0] : null; }
    }

    public class MeshRenderer : Renderer { }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] m_positions = new Vector3[2];                // Unity's line starts with two points
        public bool useWorldSpace { get; set; } = true;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public int positionCount { get => m_positions.Length; set => Array.Resize(ref m_positions, Math.Max(0, value)); }
        public void SetVertexCount(int count) => positionCount = count;
        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_positions.Length) { Debug.LogError($"LineRenderer.SetPosition index {index} out of bounds!"); return; }
            m_positions[index] = position;
        }
        public Vector3 GetPosition(int index) => m_positions[index];
        public Vector3[] positions => (Vector3[])m_positions.Clone();
        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
    }

    // The legacy particle emitter: nothing is simulated, it holds its settings.
    public class ParticleEmitter : Component
    {
        bool m_enabled = true;
        public bool enabled { get => m_enabled; set => m_enabled = value; }
        public bool emit { get; set; } = true;
        public float minEmission { get; set; } = 50f;
        public float maxEmission { get; set; } = 50f;
        public float minEnergy { get; set; } = 3f;
        public float maxEnergy { get; set; } = 3f;
    }
}
