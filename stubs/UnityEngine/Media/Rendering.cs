// Engine stand-in: renderers, meshes, materials, shaders, textures, sprites and graphics settings (they keep values and draw nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        MaterialPropertyBlock m_block;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])m_materials.Clone(); }
            set { m_materials = value != null ? (Material[])value.Clone() : new Material[0]; }
        }
        // As in the engine, reading material makes the renderer's own copy of its first shared material.
        public Material material
        {
            get
            {
                if (m_materials.Length == 0) return null;
                if (m_materials[0] != null && !m_materials[0].m_instance) m_materials[0] = Material.MakeInstance(m_materials[0]);
                return m_materials[0];
            }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < m_materials.Length; i++)
                    if (m_materials[i] != null && !m_materials[i].m_instance) m_materials[i] = Material.MakeInstance(m_materials[i]);
                return (Material[])m_materials.Clone();
            }
            set { sharedMaterials = value; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) { m_block = properties; }
    }

    public class MeshRenderer : Renderer { }

    // The legacy particle renderer.
    public class ParticleRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class ParticleSystemRenderer : Renderer
    {
        public float lengthScale { get; set; } = 2f;
    }

    public class Mesh : Object
    {
        Vector2[] m_uv = new Vector2[0];
        // The engine hands out a copy; the caller assigns the edited array back.
        public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }

        // The only data a mesh holds here is its UVs, which are joined in order.
        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector2> uvs = new List<Vector2>();
            if (combine != null)
                foreach (CombineInstance c in combine)
                    if (c.mesh != null) uvs.AddRange(c.mesh.m_uv);
            m_uv = uvs.ToArray();
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public class MeshFilter : Component
    {
        Mesh m_mesh;
        bool m_ownMesh;
        public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; m_ownMesh = false; } }
        // Reading mesh gives the filter its own copy of the shared mesh (or a new empty one).
        public Mesh mesh
        {
            get
            {
                if (!m_ownMesh)
                {
                    Mesh copy = new Mesh();
                    if (m_mesh != null)
                    {
                        copy.name = m_mesh.name + " Instance";
                        copy.uv = m_mesh.uv;
                    }
                    m_mesh = copy;
                    m_ownMesh = true;
                }
                return m_mesh;
            }
            set { m_mesh = value; m_ownMesh = true; }
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
        static readonly HashSet<string> s_keywords = new HashSet<string>();
        internal static readonly Dictionary<int, object> s_globals = new Dictionary<int, object>();

        internal Shader() { }

        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        public int maximumLOD { get; set; } = int.MaxValue;

        // Shaders are named assets; Find gives one object per name.
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (s_shaders)
            {
                Shader s;
                // Any name gives a shader here, made on its first use; Unity's Shader.Find answers
                // null for a shader it cannot find.
                if (!s_shaders.TryGetValue(name, out s)) { s = new Shader(); s.name = name; s_shaders[name] = s; }
                return s;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (s_ids)
            {
                int id;
                if (!s_ids.TryGetValue(name ?? "", out id)) { id = s_ids.Count + 1; s_ids[name ?? ""] = id; }
                return id;
            }
        }

        public static void EnableKeyword(string keyword) { lock (s_keywords) s_keywords.Add(keyword); }
        public static void DisableKeyword(string keyword) { lock (s_keywords) s_keywords.Remove(keyword); }
        public static bool IsKeywordEnabled(string keyword) { lock (s_keywords) return s_keywords.Contains(keyword); }

        static void SetGlobal(int id, object v) { lock (s_globals) s_globals[id] = v; }

        public static void SetGlobalFloat(string name, float value) { SetGlobal(PropertyToID(name), value); }
        public static void SetGlobalColor(string name, Color value) { SetGlobal(PropertyToID(name), value); }
        public static void SetGlobalVector(string name, Vector4 value) { SetGlobal(PropertyToID(name), value); }
        public static void SetGlobalMatrix(string name, Matrix4x4 value) { SetGlobal(PropertyToID(name), value); }
        public static void SetGlobalTexture(string name, Texture value) { SetGlobal(PropertyToID(name), value); }
    }

    public class Material : Object
    {
        internal readonly Dictionary<int, object> m_props = new Dictionary<int, object>();
        readonly HashSet<string> m_keywords = new HashSet<string>();
        internal bool m_instance;

        internal Material() { }
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            if (source == null) return;
            CopyPropertiesFromMaterial(source);
            shader = source.shader;
            name = source.name;
        }

        internal static Material MakeInstance(Material source)
        {
            Material m = new Material(source);
            m.name = source.name + " (Instance)";
            m.m_instance = true;
            return m;
        }

        public Shader shader { get; set; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) return;
            foreach (KeyValuePair<int, object> kv in mat.m_props) m_props[kv.Key] = kv.Value;
            m_keywords.UnionWith(mat.m_keywords);
        }

        T Get<T>(int id) { object v; return m_props.TryGetValue(id, out v) && v is T ? (T)v : default(T); }

        // A placeholder material answers for every property, as the authored shaders declare them.
        public bool HasProperty(string name) { return true; }
        public bool HasProperty(int nameID) { return true; }

        public void SetFloat(string name, float value) { m_props[Shader.PropertyToID(name)] = value; }
        public float GetFloat(int nameID) { return Get<float>(nameID); }
        public void SetColor(string name, Color value) { m_props[Shader.PropertyToID(name)] = value; }
        public Color GetColor(string name) { return Get<Color>(Shader.PropertyToID(name)); }
        public Color GetColor(int nameID) { return Get<Color>(nameID); }
        public void SetVector(string name, Vector4 value) { m_props[Shader.PropertyToID(name)] = value; }
        public void SetVector(int nameID, Vector4 value) { m_props[nameID] = value; }
        public void SetTexture(string name, Texture value) { m_props[Shader.PropertyToID(name)] = value; }
        public Texture GetTexture(string name) { return Get<Texture>(Shader.PropertyToID(name)); }

        public void EnableKeyword(string keyword) { m_keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_keywords.Contains(keyword); }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<int, object> m_props = new Dictionary<int, object>();
        public void Clear() { m_props.Clear(); }
        public void SetFloat(string name, float value) { m_props[Shader.PropertyToID(name)] = value; }
        public void SetFloat(int nameID, float value) { m_props[nameID] = value; }
        public void SetColor(int nameID, Color value) { m_props[nameID] = value; }
    }

    public enum TextureFormat { RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 = 0, ARGBHalf = 2, Default = 7 }
    public enum FilterMode { Point = 0, Bilinear = 1 }

    // Textures keep their size and settings; no pixels are stored or drawn.
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    }

    public class Texture2D : Texture
    {
        internal Texture2D() : this(2, 2) { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public void SetPixels(Color[] colors) { if (colors == null) throw new ArgumentNullException("colors"); }
        public void Apply() { }

        internal bool LoadImage(byte[] data) { return ImageInfo.Load(this, data); }

        // Places the textures on shelves within the size limit and answers their rects in 0..1
        // texture space; this texture takes the atlas size.
        public Rect[] PackTextures(Texture2D[] textures, int padding, int maximumAtlasSize, bool makeNoLongerReadable)
        {
            Rect[] rects = new Rect[textures.Length];
            int x = 0, y = 0, shelf = 0, maxW = 0;
            int[] px = new int[textures.Length], py = new int[textures.Length];
            for (int i = 0; i < textures.Length; i++)
            {
                Texture2D t = textures[i];
                int w = t != null ? t.width : 0, h = t != null ? t.height : 0;
                if (x > 0 && x + w > maximumAtlasSize) { x = 0; y += shelf + padding; shelf = 0; }
                px[i] = x; py[i] = y;
                x += w + padding;
                shelf = Math.Max(shelf, h);
                maxW = Math.Max(maxW, px[i] + w);
            }
            // Unity scales the textures down when they do not fit within the limit; here the atlas
            // size is only clamped to it, so rects can then reach past 1.
            width = Math.Max(1, Math.Min(maximumAtlasSize, maxW));
            height = Math.Max(1, Math.Min(maximumAtlasSize, y + shelf));
            for (int i = 0; i < textures.Length; i++)
                if (textures[i] != null)
                    rects[i] = new Rect((float)px[i] / width, (float)py[i] / height, (float)textures[i].width / width, (float)textures[i].height / height);
            return rects;
        }
    }

    public class Cubemap : Texture
    {
        internal Cubemap() : this(1, TextureFormat.RGBA32, false) { }
        public Cubemap(int width, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = width; }
        /// <summary>
        /// Stores nothing; Unity's Cubemap.SetPixel writes the pixel into that face.
        /// </summary>
        public void SetPixel(CubemapFace face, int x, int y, Color color) { }
    }

    public enum CubemapFace { PositiveX = 0, NegativeX = 1, PositiveY = 2, NegativeY = 3, PositiveZ = 4, NegativeZ = 5 }

    public class RenderTexture : Texture
    {
        static readonly List<RenderTexture> s_pool = new List<RenderTexture>();
        bool m_created;

        internal RenderTexture() : this(256, 256, 24, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public bool Create() { m_created = true; return true; }
        public bool IsCreated() { return m_created; }
        public void Release() { m_created = false; }

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            lock (s_pool)
            {
                for (int i = 0; i < s_pool.Count; i++)
                {
                    RenderTexture r = s_pool[i];
                    if (r.width == width && r.height == height && r.depth == depthBuffer && r.format == format)
                    {
                        s_pool.RemoveAt(i);
                        return r;
                    }
                }
            }
            RenderTexture rt = new RenderTexture(width, height, depthBuffer, format);
            rt.Create();
            return rt;
        }
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp == null) return;
            lock (s_pool) if (!s_pool.Contains(temp)) s_pool.Add(temp);
        }
    }

    public class Sprite : Object
    {
        Texture2D m_texture;
        internal Sprite() { }

        // A placeholder sprite stands on a blank texture of its own name.
        public Texture2D texture
        {
            get { if (m_texture == null) m_texture = new Texture2D(2, 2) { name = name }; return m_texture; }
            private set { m_texture = value; }
        }
        public Rect rect { get; private set; }
        public bool packed { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            if (texture == null) throw new ArgumentNullException("texture");
            Sprite s = new Sprite();
            s.texture = texture;
            s.rect = rect;
            s.name = texture.name;
            return s;
        }
    }

    public static class Graphics
    {
        // Nothing is drawn; the destination keeps its size and contents.
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
    }

    public static class QualitySettings
    {
        static int s_level = 2;
        /// <summary>
        /// The level names are fixed here; Unity reads them from the project's quality settings.
        /// </summary>
        public static string[] names { get; } = { "Low", "Medium", "High" };
        public static int antiAliasing { get; set; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { s_level = Math.Max(0, Math.Min(names.Length - 1, index)); }
    }

    public enum DepthTextureMode { None = 0, Depth = 1 }
}
