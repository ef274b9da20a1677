// Stand-in for OpenCVForUnity's core types (Mat, CvType, Point, Size, Scalar), in managed code: no served OpenCV package loads on both x86 and Arm.
using System;

namespace OpenCVForUnity.CoreModule
{
    public static class CvType
    {
        public const int CV_8UC4 = 24;
        internal const int CV_32FC1 = 5; // depth in the low 3 bits (8U = 0, 32F = 5), channels - 1 above
    }

    /// <summary>An image: rows x cols pixels of channels values each, kept row by row (8-bit values are whole numbers).</summary>
    public class Mat
    {
        internal int rows, cols, type;
        internal float[] data = Array.Empty<float>();

        public Mat() { }

        /// <summary>The values start at 0.</summary>
        public Mat(int rows, int cols, int type)
        {
            this.rows = rows; this.cols = cols; this.type = type;
            data = new float[rows * cols * Channels];
        }

        internal int Channels => (type >> 3) + 1;
        internal bool Is8U => (type & 7) == 0;

        internal void Set(int rows, int cols, int type, float[] data)
        {
            this.rows = rows; this.cols = cols; this.type = type; this.data = data;
        }

        internal static float Saturate(double v) => (float)Math.Clamp(Math.Round(v, MidpointRounding.ToEven), 0, 255);

        public int width() => cols;
        public int height() => rows;
        public long total() => (long)rows * cols;
        public int channels() => Channels;

        /// <summary>Copies values from (row, col) on into buffer; the count copied.</summary>
        public int get(int row, int col, byte[] buffer)
        {
            int start = (row * cols + col) * Channels, n = Math.Min(buffer.Length, data.Length - start);
            for (int i = 0; i < n; i++) buffer[i] = (byte)Saturate(data[start + i]);
            return n;
        }

        /// <summary>Copies buffer into the values from (row, col) on; the count copied.</summary>
        public int put(int row, int col, byte[] buffer)
        {
            int start = (row * cols + col) * Channels, n = Math.Min(buffer.Length, data.Length - start);
            for (int i = 0; i < n; i++) data[start + i] = buffer[i];
            return n;
        }
    }

    public class Point
    {
        internal double x, y;
        public Point(double x, double y) { this.x = x; this.y = y; }
    }

    public class Size
    {
        internal double width, height;
        public Size(double width, double height) { this.width = width; this.height = height; }
    }

    public class Scalar
    {
        internal double[] val;
        public Scalar(double v0, double v1, double v2, double v3) { val = new[] { v0, v1, v2, v3 }; }
    }
}
