// Stand-in for Unity's asset types: Sprite, textures, Material (keeps the properties set on it),
// Shader, Mesh (vertex lists as values), Font, AnimationCurve (real Hermite evaluation) and Gradient.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp
    }

    public partial class Texture : Object
    {
        public virtual int width { get; set; } = 256;
        public virtual int height { get; set; } = 256;
        public FilterMode filterMode { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public partial class Texture2D : Texture
    {
        private Color[] m_pixels;

        public Texture2D() { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            m_pixels = new Color[width * height];
        }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;

        public static Texture2D whiteTexture
        {
            get
            {
                var t = new Texture2D(4, 4);
                for (int i = 0; i < t.m_pixels.Length; i++) t.m_pixels[i] = Color.white;
                return t;
            }
        }

        private Color[] Pixels
        {
            get
            {
                if (m_pixels == null || m_pixels.Length != width * height) m_pixels = new Color[width * height];
                return m_pixels;
            }
        }

        public Color GetPixel(int x, int y) { return Pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color color) { Pixels[y * width + x] = color; }
        public Color[] GetPixels() { return (Color[])Pixels.Clone(); }
        public void SetPixels(Color[] colors) { Array.Copy(colors, Pixels, Math.Min(colors.Length, Pixels.Length)); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
        public byte[] EncodeToPNG() { return new byte[0]; }
        public byte[] EncodeToJPG() { return new byte[0]; }
        public void ReadPixels(Rect source, int destX, int destY) { }
        public bool Resize(int w, int h) { width = w; height = h; m_pixels = null; return true; }
    }

    public partial class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }

        public bool Create() { return true; }
        public void Release() { }
    }

    public sealed partial class Sprite : Object
    {
        private Texture2D m_texture;

        public Texture2D texture
        {
            get
            {
                if (m_texture == null) m_texture = new Texture2D(100, 100) { name = name };
                return m_texture;
            }
        }

        public Rect rect { get { return new Rect(0, 0, texture.width, texture.height); } }
        public Rect textureRect { get { return rect; } }
        public Vector2 pivot { get; private set; }
        public Vector4 border { get; private set; }
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / 100f, rect.height / 100f, 0f)); } }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { m_texture = texture, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture != null ? texture.name : string.Empty };
        }
    }

    public sealed partial class Shader : Object
    {
        private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            int id;
            if (!s_ids.TryGetValue(name, out id))
            {
                id = s_ids.Count + 1;
                s_ids[name] = id;
            }
            return id;
        }

        internal static string NameOf(int id)
        {
            foreach (var pair in s_ids)
            {
                if (pair.Value == id) return pair.Key;
            }
            return id.ToString();
        }

        public static Shader Find(string name) { return new Shader { name = name }; }

        public static void SetGlobalFloat(string name, float value) { }
        public static void SetGlobalColor(string name, Color value) { }
    }

    /// <summary>Keeps every property set on it, so what a script wrote can be read back.</summary>
    public partial class Material : Object
    {
        private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();
        private readonly HashSet<string> m_keywords = new HashSet<string>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_properties = new Dictionary<string, object>(source.m_properties);
            m_keywords = new HashSet<string>(source.m_keywords);
        }

        private Material() { }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public bool HasProperty(string name) { return m_properties.ContainsKey(name); }
        public bool HasProperty(int nameID) { return HasProperty(Shader.NameOf(nameID)); }

        public void SetColor(string name, Color value) { m_properties[name] = value; }
        public void SetColor(int nameID, Color value) { SetColor(Shader.NameOf(nameID), value); }
        public Color GetColor(string name) { object v; return m_properties.TryGetValue(name, out v) && v is Color ? (Color)v : Color.white; }
        public Color GetColor(int nameID) { return GetColor(Shader.NameOf(nameID)); }

        public void SetFloat(string name, float value) { m_properties[name] = value; }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.NameOf(nameID), value); }
        public float GetFloat(string name) { object v; return m_properties.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public float GetFloat(int nameID) { return GetFloat(Shader.NameOf(nameID)); }

        public void SetInt(string name, int value) { SetFloat(name, value); }
        public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }

        public void SetVector(string name, Vector4 value) { m_properties[name] = value; }
        public void SetVector(int nameID, Vector4 value) { SetVector(Shader.NameOf(nameID), value); }
        public Vector4 GetVector(string name) { object v; return m_properties.TryGetValue(name, out v) && v is Vector4 ? (Vector4)v : Vector4.zero; }

        public void SetTexture(string name, Texture value) { m_properties[name] = value; }
        public void SetTexture(int nameID, Texture value) { SetTexture(Shader.NameOf(nameID), value); }
        public Texture GetTexture(string name) { object v; return m_properties.TryGetValue(name, out v) ? v as Texture : null; }
        public Texture GetTexture(int nameID) { return GetTexture(Shader.NameOf(nameID)); }

        public void SetTextureOffset(string name, Vector2 value) { m_properties[name + "_ST_Offset"] = value; }
        public void SetTextureScale(string name, Vector2 value) { m_properties[name + "_ST_Scale"] = value; }

        public void EnableKeyword(string keyword) { m_keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { m_keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return m_keywords.Contains(keyword); }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (var p in mat.m_properties) m_properties[p.Key] = p.Value;
        }
    }

    public sealed partial class MaterialPropertyBlock
    {
        private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();

        public void SetColor(string name, Color value) { m_properties[name] = value; }
        public void SetColor(int nameID, Color value) { SetColor(Shader.NameOf(nameID), value); }
        public void SetFloat(string name, float value) { m_properties[name] = value; }
        public void SetFloat(int nameID, float value) { SetFloat(Shader.NameOf(nameID), value); }
        public void SetTexture(string name, Texture value) { m_properties[name] = value; }
        public void SetTexture(int nameID, Texture value) { SetTexture(Shader.NameOf(nameID), value); }
        public void SetVector(string name, Vector4 value) { m_properties[name] = value; }
        public void SetVector(int nameID, Vector4 value) { SetVector(Shader.NameOf(nameID), value); }
        public Color GetColor(string name) { object v; return m_properties.TryGetValue(name, out v) && v is Color ? (Color)v : Color.clear; }
        public Color GetColor(int nameID) { return GetColor(Shader.NameOf(nameID)); }
        public float GetFloat(string name) { object v; return m_properties.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public bool isEmpty { get { return m_properties.Count == 0; } }
        public void Clear() { m_properties.Clear(); }
    }

    public sealed partial class Mesh : Object
    {
        private readonly List<Vector3> m_vertices = new List<Vector3>();
        private readonly List<Color32> m_colors = new List<Color32>();
        private readonly List<Vector2> m_uv = new List<Vector2>();
        private readonly List<int> m_triangles = new List<int>();

        public Vector3[] vertices { get { return m_vertices.ToArray(); } set { m_vertices.Clear(); m_vertices.AddRange(value); } }
        public Color32[] colors32 { get { return m_colors.ToArray(); } set { m_colors.Clear(); m_colors.AddRange(value); } }
        public Color[] colors
        {
            get { return m_colors.ConvertAll(c => (Color)c).ToArray(); }
            set { m_colors.Clear(); foreach (var c in value) m_colors.Add(c); }
        }
        public Vector2[] uv { get { return m_uv.ToArray(); } set { m_uv.Clear(); m_uv.AddRange(value); } }
        public int[] triangles { get { return m_triangles.ToArray(); } set { m_triangles.Clear(); m_triangles.AddRange(value); } }
        public int vertexCount { get { return m_vertices.Count; } }
        public Bounds bounds { get; set; }

        public void Clear()
        {
            m_vertices.Clear();
            m_colors.Clear();
            m_uv.Clear();
            m_triangles.Clear();
        }

        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        public void SetColors(List<Color32> inColors) { colors32 = inColors.ToArray(); }
        public void SetColors(List<Color> inColors) { colors = inColors.ToArray(); }
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); }
        public void SetTriangles(List<int> inTriangles, int submesh) { triangles = inTriangles.ToArray(); }
        public void SetTriangles(int[] inTriangles, int submesh) { triangles = inTriangles; }
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void MarkDynamic() { }
    }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic
    }

    public sealed partial class Font : Object
    {
        public int fontSize { get; set; } = 14;
        public bool dynamic { get { return true; } }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font { name = fontname, fontSize = size }; }
    }

    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }

    [Serializable]
    public partial struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time;
            this.value = value;
            this.inTangent = inTangent;
            this.outTangent = outTangent;
        }
    }

    [Serializable]
    public partial class AnimationCurve
    {
        [SerializeField] private List<Keyframe> m_keys = new List<Keyframe>();

        public AnimationCurve() { }

        public AnimationCurve(params Keyframe[] keys)
        {
            m_keys.AddRange(keys);
            m_keys.Sort((a, b) => a.time.CompareTo(b.time));
        }

        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }

        public Keyframe[] keys
        {
            get { return m_keys.ToArray(); }
            set { m_keys = new List<Keyframe>(value); m_keys.Sort((a, b) => a.time.CompareTo(b.time)); }
        }

        public int length { get { return m_keys.Count; } }

        public Keyframe this[int index] { get { return m_keys[index]; } }

        public int AddKey(float time, float value) { return AddKey(new Keyframe(time, value)); }

        public int AddKey(Keyframe key)
        {
            m_keys.Add(key);
            m_keys.Sort((a, b) => a.time.CompareTo(b.time));
            return m_keys.IndexOf(key);
        }

        public float Evaluate(float time)
        {
            if (m_keys.Count == 0) return 0f;
            if (time <= m_keys[0].time) return m_keys[0].value;
            Keyframe last = m_keys[m_keys.Count - 1];
            if (time >= last.time) return last.value;
            for (int i = 0; i < m_keys.Count - 1; i++)
            {
                Keyframe a = m_keys[i], b = m_keys[i + 1];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0f) return b.value;
                float t = (time - a.time) / dt;
                if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
                float t2 = t * t, t3 = t2 * t;
                float h00 = 2 * t3 - 3 * t2 + 1, h10 = t3 - 2 * t2 + t, h01 = -2 * t3 + 3 * t2, h11 = t3 - t2;
                return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
            }
            return last.value;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }

        public static AnimationCurve Constant(float timeStart, float timeEnd, float value)
        {
            return new AnimationCurve(new Keyframe(timeStart, value), new Keyframe(timeEnd, value));
        }
    }

    [Serializable]
    public partial struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public partial struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public partial class Gradient
    {
        [SerializeField] private GradientColorKey[] m_colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] private GradientAlphaKey[] m_alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys { get { return m_colorKeys; } set { m_colorKeys = value; } }
        public GradientAlphaKey[] alphaKeys { get { return m_alphaKeys; } set { m_alphaKeys = value; } }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            m_colorKeys = colorKeys;
            m_alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Color.white;
            if (m_colorKeys.Length > 0)
            {
                c = m_colorKeys[0].color;
                for (int i = 0; i < m_colorKeys.Length - 1; i++)
                {
                    var a = m_colorKeys[i];
                    var b = m_colorKeys[i + 1];
                    if (time >= a.time && time <= b.time) c = Color.Lerp(a.color, b.color, b.time > a.time ? (time - a.time) / (b.time - a.time) : 0f);
                    else if (time > b.time) c = b.color;
                }
            }
            float alpha = 1f;
            if (m_alphaKeys.Length > 0)
            {
                alpha = m_alphaKeys[0].alpha;
                for (int i = 0; i < m_alphaKeys.Length - 1; i++)
                {
                    var a = m_alphaKeys[i];
                    var b = m_alphaKeys[i + 1];
                    if (time >= a.time && time <= b.time) alpha = Mathf.Lerp(a.alpha, b.alpha, b.time > a.time ? (time - a.time) / (b.time - a.time) : 0f);
                    else if (time > b.time) alpha = b.alpha;
                }
            }
            c.a = alpha;
            return c;
        }
    }
}
