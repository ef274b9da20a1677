// Stand-in for OpenCVForUnity's Utils: pixels between Unity textures (rows bottom up) or raw memory and Mats (rows top down), in managed code.
using System;
using System.Runtime.InteropServices;
using OpenCVForUnity.CoreModule;
using UnityEngine;

namespace OpenCVForUnity.UnityUtils
{
    public static class Utils
    {
        /// <summary>The texture's pixels into an RGBA Mat of its size; flip turns the rows upside down.</summary>
        public static void texture2DToMat(Texture2D texture2D, Mat mat, bool flip = true)
        {
            int w = texture2D.width, h = texture2D.height;
            if (mat.cols != w || mat.rows != h || mat.Channels != 4) throw new ArgumentException("The Mat has to be RGBA and of the texture's size");
            Color32[] pixels = texture2D.GetPixels32();
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 p = pixels[(flip ? h - 1 - y : y) * w + x];
                    int i = (y * w + x) * 4;
                    mat.data[i] = p.r; mat.data[i + 1] = p.g; mat.data[i + 2] = p.b; mat.data[i + 3] = p.a;
                }
        }

        /// <summary>The Mat's pixels (gray, RGB or RGBA) into a texture of its size; flip turns the rows upside down.</summary>
        public static void matToTexture2D(Mat mat, Texture2D texture2D, bool flip = true)
        {
            int w = mat.cols, h = mat.rows, ch = mat.Channels;
            if (texture2D.width != w || texture2D.height != h) throw new ArgumentException("The texture has to be of the Mat's size");
            var pixels = new Color32[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int i = (y * w + x) * ch;
                    byte r = (byte)Mat.Saturate(mat.data[i]);
                    byte g = ch >= 3 ? (byte)Mat.Saturate(mat.data[i + 1]) : r, b = ch >= 3 ? (byte)Mat.Saturate(mat.data[i + 2]) : r;
                    byte a = ch == 4 ? (byte)Mat.Saturate(mat.data[i + 3]) : (byte)255;
                    pixels[(flip ? h - 1 - y : y) * w + x] = new Color32(r, g, b, a);
                }
            texture2D.SetPixels32(pixels);
        }

        /// <summary>Fills an 8-bit Mat from raw memory, row by row.</summary>
        public static void copyToMat(IntPtr intPtr, Mat mat)
        {
            var bytes = new byte[mat.data.Length];
            Marshal.Copy(intPtr, bytes, 0, bytes.Length);
            for (int i = 0; i < bytes.Length; i++) mat.data[i] = bytes[i];
        }
    }
}
