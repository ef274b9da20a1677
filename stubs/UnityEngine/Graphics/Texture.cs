// Stand-in for UnityEngine.Texture, Texture2D, TextureFormat and RenderTexture: stored, not drawn. Pixels are kept row by row
// from the bottom as in Unity; LoadImage reads a PNG's or JPEG's size and keeps its bytes (a PNG's pixels are decoded when read).
using System;
using System.IO;
using System.Linq;
using BigGustave;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; internal set; }
        public int height { get; internal set; }
    }

    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, R8 = 63 }

    public sealed class Texture2D : Texture
    {
        Color32[] pixels;
        byte[] image;   // the encoded file LoadImage was given
        TextureFormat format;

        Texture2D() : this(16, 16) { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height; format = textureFormat;
        }

        /// <summary>Takes a PNG or JPEG: its size from the header, its bytes kept. Anything else gives false.</summary>
        public bool LoadImage(byte[] data)
        {
            if (!ImageSize(data, out int w, out int h, out bool png)) return false;
            width = w; height = h; image = data; pixels = null;
            format = png ? TextureFormat.RGBA32 : TextureFormat.RGB24;
            return true;
        }

        public Color32[] GetPixels32()
        {
            if (pixels == null && image != null && image[0] == 0x89) pixels = Decode(image, out _, out _);
            return (Color32[])(pixels ?? new Color32[width * height]).Clone();
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != width * height) throw new ArgumentException("Array size must be at least width*height");
            pixels = (Color32[])colors.Clone();
            image = null;
        }

        /// <summary>Uploads to the graphics card in Unity; nothing to do here.</summary>
        public void Apply() { }

        /// <summary>The pixels as the format lays them out (one byte a pixel for R8, three for RGB24, four for RGBA32).</summary>
        public byte[] GetRawTextureData()
        {
            var px = GetPixels32();
            switch (format)
            {
                case TextureFormat.R8: return px.Select(p => p.r).ToArray();
                case TextureFormat.RGB24: return px.SelectMany(p => new[] { p.r, p.g, p.b }).ToArray();
                default: return px.SelectMany(p => new[] { p.r, p.g, p.b, p.a }).ToArray();
            }
        }

        public byte[] EncodeToPNG()
        {
            var px = GetPixels32();
            var b = PngBuilder.Create(width, height, true);
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var p = px[(height - 1 - y) * width + x];
                    if (format == TextureFormat.R8) b.SetPixel(new Pixel(p.r, p.r, p.r, 255, false), x, y);   // one channel: written as grey
                    else b.SetPixel(new Pixel(p.r, p.g, p.b, format == TextureFormat.RGB24 ? (byte)255 : p.a, false), x, y);
                }
            using var s = new MemoryStream();
            b.Save(s);
            return s.ToArray();
        }

        /// <summary>A PNG's pixels, bottom row first.</summary>
        internal static Color32[] Decode(byte[] png, out int w, out int h)
        {
            var img = Png.Open(png);
            w = img.Width; h = img.Height;
            var px = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var p = img.GetPixel(x, y);
                    px[(h - 1 - y) * w + x] = new Color32(p.R, p.G, p.B, p.A);
                }
            return px;
        }

        static bool ImageSize(byte[] d, out int w, out int h, out bool png)
        {
            w = h = 0; png = false;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return png = true;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 9 < d.Length;)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte m = d[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)   // start of frame
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return true;
                }
                if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7) || m == 0xFF) { i += m == 0xFF ? 1 : 2; continue; }
                i += 2 + (d[i + 2] << 8 | d[i + 3]);
            }
            return false;
        }
    }

    public class RenderTexture : Texture
    {
        RenderTexture() { }
    }
}
