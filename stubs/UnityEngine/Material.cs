// Stand-in for the Unity engine: Material, shader properties stored by name (nothing is rendered).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only colors and vectors set by name are kept; there is no shader, nothing can be read back,
    /// and nothing is drawn.
    /// </summary>
    public class Material : Object
    {
        private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector4> m_Vectors = new Dictionary<string, Vector4>();

        public Material() { }

        public Material(Material source)
        {
            name = source.name;
            m_Colors = new Dictionary<string, Color>(source.m_Colors);
            m_Vectors = new Dictionary<string, Vector4>(source.m_Vectors);
        }

        public void SetColor(string name, Color value) => m_Colors[name] = value;
        public void SetVector(string name, Vector4 value) => m_Vectors[name] = value;
    }
}
