// Stand-in for Unity's textures, Sprite, Graphics and ImageConversion: pixels kept bottom row first, PNG/JPEG decoding, PNG encoding.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, BC4 = 26, BC5 = 27, BC6H = 24, BC7 = 25, R8 = 63 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, ARGBFloat = 11, R8 = 16, DefaultHDR = 9 }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Texture : Object
    {
        internal Color32[] _pixels = Array.Empty<Color32>();
        internal int _width, _height;

        public int width => _width;
        public int height => _height;
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public virtual bool isReadable => true;

        internal void Resize(int w, int h)
        {
            if (w < 0 || h < 0) throw new ArgumentException("Texture dimensions must be positive.");
            _width = w;
            _height = h;
            _pixels = new Color32[w * h];
        }
    }

    public sealed class Texture2D : Texture
    {
        private static Texture2D? _black, _white;
        private bool _readable = true;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain, linear, false) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear, bool createUninitialized)
        {
            Resize(width, height);
            format = textureFormat;
            if (!createUninitialized) Array.Fill(_pixels, new Color32(205, 205, 205, 205));
        }

        public TextureFormat format { get; internal set; }
        public override bool isReadable => _readable;
        internal void MarkNonReadable() => _readable = false;

        public static Texture2D blackTexture => _black ??= BuiltIn("UnityBlack", new Color32(0, 0, 0, 0));
        public static Texture2D whiteTexture => _white ??= BuiltIn("UnityWhite", new Color32(255, 255, 255, 255));
        private static Texture2D BuiltIn(string name, Color32 c)
        {
            var t = new Texture2D(4, 4, TextureFormat.RGBA32, false) { name = name };
            Array.Fill(t._pixels, c);
            t.MarkAsAsset();
            return t;
        }

        public bool Reinitialize(int width, int height) { Resize(width, height); return true; }
        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap) { Resize(width, height); this.format = format; return true; }

        /// <summary>
        /// Always clamps out-of-range coordinates here. Unity wraps them when wrapMode is Repeat,
        /// the default, so GetPixel(-1, 0) on a 4-wide texture gives x=0 here but x=3 in Unity.
        /// </summary>
        public Color GetPixel(int x, int y) => _pixels.Length == 0 ? default : _pixels[Math.Clamp(y, 0, _height - 1) * _width + Math.Clamp(x, 0, _width - 1)];
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < _width && y < _height) _pixels[y * _width + x] = color; }
        /// <summary>
        /// Ignores isReadable here. Unity throws when the texture was made non-readable by Apply or
        /// LoadImage; GetPixels32, SetPixels and the others likewise skip that check in this stub.
        /// </summary>
        public Color[] GetPixels() => Array.ConvertAll(_pixels, c => (Color)c);
        public Color32[] GetPixels32() => (Color32[])_pixels.Clone();
        public void SetPixels(Color[] colors)
        {
            if (colors.Length != _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            for (int i = 0; i < colors.Length; i++) _pixels[i] = colors[i];
        }
        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != _pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, _pixels, colors.Length);
        }
        public void Apply() => Apply(true, false);
        public void Apply(bool updateMipmaps) => Apply(updateMipmaps, false);
        /// <summary>
        /// Only clears the readable flag here; pixels already live in _pixels. Unity uploads the
        /// changes to the GPU and, when updateMipmaps is true, rebuilds the mipmaps.
        /// </summary>
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { if (makeNoLongerReadable) _readable = false; }

        /// <summary>Copies pixels from RenderTexture.active into this texture.</summary>
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture? src = RenderTexture.active;
            if (src == null) { Debug.LogError("ReadPixels was called to read pixels from system frame buffer, while not inside drawing frame."); return; }
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (sx < src._width && sy < src._height && dx < _width && dy < _height)
                        _pixels[dy * _width + dx] = src._pixels[sy * src._width + sx];
                }
        }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture? active { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { Resize(width, height); this.depth = depth; this.format = format; }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public static RenderTexture GetTemporary(int width, int height) => GetTemporary(width, height, 0, RenderTextureFormat.Default);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) => new(width, height, depthBuffer, format);
        /// <summary>
        /// Destroys the texture at once, and GetTemporary always makes a new one. Unity keeps
        /// released temporaries in a pool for reuse.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp) => DestroyImmediate(temp);
    }

    public static class Graphics
    {
        /// <summary>Copies one texture's pixels into another of the same size.</summary>
        public static void CopyTexture(Texture src, Texture dst)
        {
            if (src._width != dst._width || src._height != dst._height)
            {
                Debug.LogError($"Graphics.CopyTexture called with mismatching texture sizes (src {src._width}x{src._height} dst {dst._width}x{dst._height})");
                return;
            }
            Array.Copy(src._pixels, dst._pixels, src._pixels.Length);
        }

        /// <summary>Draws the source into the target, scaled to its size; a material's shader is not run.</summary>
        public static void Blit(Texture source, RenderTexture dest) => Blit(source, dest, null);
        /// <summary>
        /// Leaves RenderTexture.active unchanged here, while Unity's Blit makes dest the active
        /// target. Scaling is nearest-pixel: a 4-high source into a 2-high target reads source rows
        /// 0 and 2.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest, Material? mat)
        {
            if (source._width == 0 || source._height == 0) return;
            for (int y = 0; y < dest._height; y++)
                for (int x = 0; x < dest._width; x++)
                    dest._pixels[y * dest._width + x] = source._pixels[y * source._height / dest._height * source._width + x * source._width / dest._width];
        }
    }

    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);
        public static bool LoadImage(this Texture2D tex, ReadOnlySpan<byte> data) => LoadImage(tex, data.ToArray(), false);
        public static bool LoadImage(this Texture2D tex, ReadOnlySpan<byte> data, bool markNonReadable) => LoadImage(tex, data.ToArray(), markNonReadable);

        /// <summary>Decodes a PNG or JPEG into the texture, which takes the image's size.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (tex == null) throw new NullReferenceException();
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            if (img?.Data == null) return false;
            tex.Resize(img.Width, img.Height);
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                {
                    int i = ((img.Height - 1 - y) * img.Width + x) * 4;
                    tex._pixels[y * img.Width + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
                }
            bool jpeg = data.Length > 2 && data[0] == 0xFF && data[1] == 0xD8;
            tex.format = jpeg ? TextureFormat.RGB24 : TextureFormat.RGBA32;
            if (markNonReadable) tex.MarkNonReadable();
            return true;
        }

        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            int w = tex.width, h = tex.height;
            var raw = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = tex._pixels[(h - 1 - y) * w + x];
                    int i = (y * w + x) * 4;
                    raw[i] = c.r; raw[i + 1] = c.g; raw[i + 2] = c.b; raw[i + 3] = c.a;
                }
            using var ms = new MemoryStream();
            new ImageWriter().WritePng(raw, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
            return ms.ToArray();
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; } = null!;
        public Rect rect { get; private set; }
        /// <summary>The pivot in pixels from the rect's corner.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }
    }
}
