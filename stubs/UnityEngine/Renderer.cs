// Stand-in for the Unity engine: Renderer and SpriteRenderer, holding what the scripts set (nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material m_Material;

        public Material sharedMaterial { get; set; }

        // As in Unity: the first read makes this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (m_Material == null)
                {
                    m_Material = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                    sharedMaterial = m_Material;
                }
                return m_Material;
            }
            set { m_Material = value; sharedMaterial = value; }
        }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }
}
