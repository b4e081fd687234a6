// Plain stand-ins for the engine's cameras, lights, materials, textures, sprites, renderers, text
// assets and text meshes. Nothing is drawn: a Material keeps colours, floats and texture offsets, a camera
// projects screen points for real, and Graphics.Blit copies pixels (tinted by the material's
// colour when one is given). Written from the public scripting reference.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Rendering types reduced to data: a Camera maps screen, viewport and world points through its
    /// pixel rect, aspect, field of view or orthographic size and transform, and its Render hands a
    /// background-filled frame to OnRenderImage receivers. Materials keep named properties in
    /// dictionaries, and Blit copies pixels through a colour tint.
    /// </summary>
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public float depth;
        public int cullingMask = -1;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public RenderTexture targetTexture;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
        [SerializeField] float m_Aspect = -1f;

        public float aspect { get { return m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight; } set { m_Aspect = value; } }
        public int pixelWidth { get { return Mathf.Max(1, Mathf.RoundToInt((targetTexture != null ? targetTexture.width : Screen.width) * rect.width)); } }
        public int pixelHeight { get { return Mathf.Max(1, Mathf.RoundToInt((targetTexture != null ? targetTexture.height : Screen.height) * rect.height)); } }
        public Rect pixelRect { get { float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height; return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h); } }

        public static Camera main
        {
            get { return FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        public Vector3 ScreenToViewportPoint(Vector3 p)
        {
            Rect r = pixelRect;
            return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z);
        }
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            float halfHeight = orthographic ? orthographicSize : v.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * aspect;
            var local = new Vector3((v.x * 2f - 1f) * halfWidth, (v.y * 2f - 1f) * halfHeight, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(ScreenToViewportPoint(p)); }
        public Vector3 WorldToViewportPoint(Vector3 w)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (w - transform.position);
            float halfHeight = orthographic ? orthographicSize : local.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * aspect;
            return new Vector3((local.x / halfWidth + 1f) / 2f, (local.y / halfHeight + 1f) / 2f, local.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 v = WorldToViewportPoint(w); Rect r = pixelRect;
            return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
        }

        /// <summary>Renders nothing: hands a frame to the OnRenderImage messages of this camera's object.</summary>
        internal void Render()
        {
            // The frame is only made when something receives it: a screen-sized texture each frame
            // for every camera would make long runs very slow.
            var receivers = gameObject.GetComponents<MonoBehaviour>().Where(c => c.enabled && EngineLoop.HasMessage(c, "OnRenderImage", 2)).ToArray();
            if (receivers.Length == 0) return;
            var source = new RenderTexture(pixelWidth, pixelHeight, 0);
            source.Fill(backgroundColor);
            var destination = targetTexture;
            foreach (var c in receivers) EngineLoop.Invoke(c, "OnRenderImage", new object[] { source, destination });
        }
    }

    public enum LightType { Spot, Directional, Point, Area }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public LightType type = LightType.Point;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader here, and isSupported is always true; Unity's Find returns
        /// null for a shader it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
        public bool isSupported { get { return true; } }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public Shader shader;

        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }
        public Material(Material source)
        {
            shader = source.shader; name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
            offsets = new Dictionary<string, Vector2>(source.offsets);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public bool HasProperty(string name) { return colors.ContainsKey(name) || floats.ContainsKey(name) || textures.ContainsKey(name); }
        public Color GetColor(string name) { return colors.TryGetValue(name, out var c) ? c : Color.white; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out var f) ? f : 0f; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out var t) ? t : null; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Vector2 GetTextureOffset(string name) { return offsets.TryGetValue(name, out var o) ? o : Vector2.zero; }
        public void SetTextureOffset(string name, Vector2 value) { offsets[name] = value; }
    }

    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

    public class Texture : Object
    {
        [SerializeField] protected int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public class Texture2D : Texture
    {
        protected Color[] pixels;
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; pixels = new Color[width * height]; for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white; }
        /// <summary>
        /// Format and mip chain are ignored here, unlike Unity.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
        public Color GetPixel(int x, int y)
        {
            x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1);
            return pixels[y * m_Width + x];
        }
        public void SetPixel(int x, int y, Color color) { pixels[y * m_Width + x] = color; }
    }

    /// <summary>
    /// A RenderTexture is a Texture2D here, so Blit and Fill reach its pixels; in Unity it is not
    /// one and has no GetPixel.
    /// </summary>
    public class RenderTexture : Texture2D
    {
        public int depth;
        public RenderTexture(int width, int height, int depth) : base(width, height) { this.depth = depth; }
        internal void Fill(Color c) { for (int i = 0; i < pixels.Length; i++) pixels[i] = c; }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { Blit(source, dest, null); }
        /// <summary>Copies the source into the destination (the screen when null), through the
        /// material's colour as a tint when a material is given.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
            var src = source as Texture2D;
            // Unity draws to the screen for a null dest and runs the material's shader; here a
            // null dest does nothing, and pixels are copied at equal coordinates, clamped to the
            // source's edge, not stretched.
            if (dest == null || src == null) return;
            Color tint = mat != null ? mat.color : Color.white;
            for (int y = 0; y < dest.height; y++)
                for (int x = 0; x < dest.width; x++)
                    dest.SetPixel(x, y, src.GetPixel(x, y) * tint);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        /// <summary>
        /// The pivot is ignored, unlike Unity.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, name = texture != null ? texture.name : "Sprite" }; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_SharedMaterial;
        Material instance;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material sharedMaterial { get { return m_SharedMaterial; } set { m_SharedMaterial = value; instance = null; } }
        /// <summary>The renderer's own copy of its material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (instance == null) { instance = m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material(Shader.Find("Standard")); m_SharedMaterial = instance; }
                return instance;
            }
            set { m_SharedMaterial = value; instance = value; }
        }
        /// <summary>
        /// Always one element here; Unity returns a copy for each material slot.
        /// </summary>
        public Material[] materials { get { return new[] { material }; } }
    }

    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextAsset : Object
    {
        readonly string content;
        public TextAsset(string text) { content = text ?? ""; }
        public string text { get { return content; } }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public int fontSize;
        public TextAnchor anchor;
    }
}
