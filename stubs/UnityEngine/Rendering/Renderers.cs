// Stand-in for the engine's renderers (Renderer, MeshRenderer, SkinnedMeshRenderer,
// SpriteRenderer, ParticleSystemRenderer, LineRenderer): they draw nothing and keep their
// settings. As in the engine, reading `material` gives this renderer its own copy of the
// shared material.
namespace UnityEngine
{
    public class Renderer : Behaviour
    {
        private Material[] shared = new Material[0];
        private bool ownsMaterials;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set { shared = new[] { value }; ownsMaterials = false; }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = value ?? new Material[0]; ownsMaterials = false; }
        }

        public Material material
        {
            get { return materials.Length > 0 ? shared[0] : null; }
            set { shared = new[] { value }; ownsMaterials = true; }
        }

        public Material[] materials
        {
            get
            {
                if (!ownsMaterials)
                {
                    for (var i = 0; i < shared.Length; i++)
                        if (shared[i] != null) shared[i] = new Material(shared[i]);
                    ownsMaterials = true;
                }
                return (Material[])shared.Clone();
            }
            set { shared = value ?? new Material[0]; ownsMaterials = true; }
        }

        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        /// <summary>
        /// Only checks active and enabled, while the engine's is true only while some camera sees
        /// the renderer.
        /// </summary>
        public bool isVisible
        {
            get { return isActiveAndEnabled; }
        }

        /// <summary>
        /// A zero-size box at the transform's position, while the engine's encloses the drawn mesh
        /// or sprite in world space.
        /// </summary>
        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public Vector3 pivot { get; set; }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;

        public int positionCount
        {
            get { return points.Length; }
            set { System.Array.Resize(ref points, Mathf.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            points[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            return points[index];
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
