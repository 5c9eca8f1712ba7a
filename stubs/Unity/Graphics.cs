// Stand-in for the Unity engine's graphics assets: Camera and Ray, Texture/Texture2D, Sprite,
// SpriteAtlas, Material/Shader and TextAsset, and the texture download (UnityWebRequestTexture),
// which reads an image's real size from its PNG or JPEG header. Nothing is drawn or decoded.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            var length = direction.magnitude;
            m_Direction = length > 1e-5f ? direction / length : Vector3.zero;
        }

        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value; }
        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
    }

    /// <summary>A camera looking along +z without rotation; it renders nothing.</summary>
    public sealed class Camera : Behaviour
    {
        [SerializeField] private float m_FieldOfView = 60;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000;
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5;

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public float nearClipPlane { get => m_NearClipPlane; set => m_NearClipPlane = value; }
        public float farClipPlane { get => m_FarClipPlane; set => m_FarClipPlane = value; }
        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float aspect => Screen.height == 0 ? 1 : (float)Screen.width / Screen.height;

        /// <summary>The ray from the near plane through a screen point (pixels, origin bottom-left).</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            var nx = Screen.width == 0 ? 0 : pos.x / Screen.width * 2 - 1;
            var ny = Screen.height == 0 ? 0 : pos.y / Screen.height * 2 - 1;
            var eye = transform.position;
            if (m_Orthographic)
                return new Ray(eye + new Vector3(nx * m_OrthographicSize * aspect, ny * m_OrthographicSize, m_NearClipPlane), Vector3.forward);
            var tan = (float)Math.Tan(m_FieldOfView * Math.PI / 360);
            var dir = new Vector3(nx * tan * aspect, ny * tan, 1);
            return new Ray(eye + dir * m_NearClipPlane, dir);
        }
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public class Texture : Object
    {
        private readonly int m_Width;
        private readonly int m_Height;

        protected Texture() { }
        internal Texture(int width, int height) { m_Width = width; m_Height = height; }

        public virtual int width => m_Width;
        public virtual int height => m_Height;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public float mipMapBias { get; set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) : base(width, height) { }
        /// <summary>
        /// Apply does nothing in this stub; in Unity it uploads pixel changes to the GPU.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

        /// <summary>The size of a PNG (IHDR) or JPEG (SOF) image; null for anything else.</summary>
        internal static (int width, int height)? ReadImageSize(byte[] data)
        {
            if (data == null) return null;
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G' &&
                Encoding.ASCII.GetString(data, 12, 4) == "IHDR")
                return (BigEndian(data, 16, 4), BigEndian(data, 20, 4));
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8) return null;
            var i = 2;
            while (i + 3 < data.Length)
            {
                if (data[i] != 0xFF)
                {
                    i++;
                    continue;
                }
                var marker = data[i + 1];
                if (marker == 0xFF)
                {
                    i++;
                    continue;
                }
                if (marker == 0xD8 || marker == 0x01 || (marker >= 0xD0 && marker <= 0xD7))
                {
                    i += 2;
                    continue;
                }
                if (marker == 0xD9 || marker == 0xDA) return null;
                var length = BigEndian(data, i + 2, 2);
                bool sof = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
                if (sof && i + 8 < data.Length) return (BigEndian(data, i + 7, 2), BigEndian(data, i + 5, 2));
                i += 2 + length;
            }
            return null;
        }

        private static int BigEndian(byte[] data, int offset, int count)
        {
            var value = 0;
            for (var k = 0; k < count; k++) value = (value << 8) | data[offset + k];
            return value;
        }
    }

    public sealed class Sprite : Object
    {
        private Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect => rect;
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;

        /// <summary>pivot is relative to the rect (0..1), as in the engine; the pivot property reports pixels.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100) =>
            new Sprite
            {
                texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height)
            };
    }

    public sealed class Shader : Object
    {
        private Shader() { }

        /// <summary>Every shader is taken to be in the build.</summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();

        public Material(Shader shader)
        {
            this.shader = shader ?? throw new ArgumentNullException(nameof(shader));
            name = shader.name;
        }

        public Material(Material source)
        {
            if (source is null) throw new ArgumentNullException(nameof(source));
            shader = source.shader;
            name = source.name;
            foreach (var c in source._colors) _colors[c.Key] = c.Value;
            foreach (var f in source._floats) _floats[f.Key] = f.Value;
        }

        public Shader shader { get; set; }
        public void SetColor(string name, Color value) => _colors[name] = value;
        public Color GetColor(string name) => _colors.TryGetValue(name, out var c) ? c : Color.clear;
        public void SetFloat(string name, float value) => _floats[name] = value;
        public float GetFloat(string name) => _floats.TryGetValue(name, out var f) ? f : 0;
    }

    public class TextAsset : Object
    {
        private readonly string _text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _text = text ?? ""; }
        public string text => _text;
        public byte[] bytes => Encoding.UTF8.GetBytes(_text);
        public override string ToString() => _text;
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        private Sprite[] _sprites = Array.Empty<Sprite>();

        public int spriteCount => _sprites.Length;

        /// <summary>
        /// The stored sprites themselves are copied into the array, whereas Unity fills it with
        /// clones of the atlas's sprites.
        /// </summary>
        public int GetSprites(Sprite[] sprites)
        {
            var n = Math.Min(sprites.Length, _sprites.Length);
            Array.Copy(_sprites, sprites, n);
            return n;
        }

        /// <summary>
        /// This gives back the stored sprite itself, whereas Unity returns a clone of the first
        /// sprite with that name.
        /// </summary>
        public Sprite GetSprite(string name) => _sprites.FirstOrDefault(s => s.name == name);

        /// <summary>Host: the sprites packed in the atlas (the engine reads them from the asset).</summary>
        public void SetSprites(params Sprite[] sprites) => _sprites = sprites?.ToArray() ?? Array.Empty<Sprite>();
    }
}

namespace UnityEngine.Networking
{
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        public DownloadHandlerTexture() { }
        /// <summary>
        /// The readable flag is ignored, so the resulting texture is the same whatever is passed,
        /// while Unity uses the flag to decide whether the texture's pixels stay readable from
        /// script.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }

        public Texture2D texture { get; private set; }

        /// <summary>The engine gives an 8x8 stand-in texture for data that is not an image.</summary>
        internal override void Complete(UnityWebRequest request)
        {
            var size = Texture2D.ReadImageSize(bytes) ?? (8, 8);
            texture = new Texture2D(size.width, size.height);
        }

        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);

        public static UnityWebRequest GetTexture(string uri, bool nonReadable) =>
            new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
    }
}
