// Stand-in for the Unity engine: meshes, materials and textures held in memory, with nothing rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh
    {
        /// <summary>
        /// A field here, so reading it returns the mesh's own array, whereas Unity's vertices
        /// property returns a copy.
        /// </summary>
        public Vector3[] vertices;
        public Vector2[] uv;
        public int[] triangles;
        public Color[] colors;
        public Rendering.IndexFormat indexFormat;

        /// <summary>
        /// Does nothing here, whereas Unity computes normals from the vertices.
        /// </summary>
        public void RecalculateNormals()
        {
        }

        public void RecalculateTangents()
        {
        }

        public void RecalculateBounds()
        {
        }
    }

    public class Material
    {
        private Dictionary<string, Texture2D> Textures;

        public Material()
        {
            Textures = new Dictionary<string, Texture2D>();
        }

        public Material(Material source)
        {
            Textures = new Dictionary<string, Texture2D>(source.Textures);
        }

        public void SetTexture(string name, Texture2D texture)
        {
            Textures[name] = texture;
        }

        public Texture2D GetTexture(string name)
        {
            Texture2D texture;
            Textures.TryGetValue(name, out texture);
            return texture;
        }
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public class Texture2D
    {
        private Color[] Pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            Pixels = new Color[width * height];
        }

        public int width { get; private set; }
        public int height { get; private set; }
        public TextureWrapMode wrapMode;

        public void SetPixel(int x, int y, Color color)
        {
            Pixels[y * width + x] = color;
        }

        public Color GetPixel(int x, int y)
        {
            return Pixels[y * width + x];
        }

        public void Apply()
        {
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum IndexFormat
    {
        UInt16,
        UInt32
    }
}
