// Stand-in for Unity's Renderer, Material, Mesh, RenderSettings, Texture, Texture2D and TextAsset: they keep the values the scripts set; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width, height;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }
        public void Apply() { }
    }

    public class Material : Object
    {
        Dictionary<string, Color> colors = new Dictionary<string, Color>();
        Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : Color.white; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero; }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// Unity's Mesh.vertices returns a copy of the array. Here the array itself is shared, so
        /// writing into its elements changes the mesh directly.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public Bounds bounds;

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices)
            {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class Renderer : Component
    {
        Material[] materialsValue;

        public bool enabled = true;

        public Material material { get { return materials[0]; } }
        /// <summary>
        /// Unity's materials returns a copy of the array and needs to be assigned back after a
        /// change. Here the same stored array is returned each time, and writes into it take effect
        /// without any assignment.
        /// </summary>
        public Material[] materials { get { return materialsValue ?? (materialsValue = new[] { new Material() }); } }
    }

    public static class RenderSettings
    {
        public static Color ambientLight = Default;

        internal static readonly Color Default = new Color(0.2f, 0.2f, 0.2f, 1f);
    }

    public class TextAsset : Object
    {
        readonly string content;

        public TextAsset(string text) { content = text; }

        public string text { get { return content; } }
    }
}

namespace UnityEngine.Rendering
{
    // The scripts name only this namespace, in a using directive.
    public enum ShadowCastingMode { }
}
