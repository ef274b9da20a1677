// Stand-in for OpenCVForUnity's Core operations (flip, bitwise_not, minMaxLoc), in managed code.
using System;

namespace OpenCVForUnity.CoreModule
{
    public static class Core
    {
        public class MinMaxLocResult
        {
            public double maxVal; // the game reads no minVal
        }

        /// <summary>flipCode 0 turns the rows upside down, a positive one mirrors the columns, a negative one both.</summary>
        public static void flip(Mat src, Mat dst, int flipCode)
        {
            int ch = src.Channels;
            var r = new float[src.data.Length];
            for (int y = 0; y < src.rows; y++)
                for (int x = 0; x < src.cols; x++)
                {
                    int sy = flipCode <= 0 ? src.rows - 1 - y : y, sx = flipCode != 0 ? src.cols - 1 - x : x;
                    Array.Copy(src.data, (sy * src.cols + sx) * ch, r, (y * src.cols + x) * ch, ch);
                }
            dst.Set(src.rows, src.cols, src.type, r);
        }

        /// <summary>Inverts every bit of 8-bit values.</summary>
        public static void bitwise_not(Mat src, Mat dst)
        {
            var r = new float[src.data.Length];
            for (int i = 0; i < r.Length; i++) r[i] = 255 - src.data[i];
            dst.Set(src.rows, src.cols, src.type, r);
        }

        /// <summary>The greatest value of a single-channel Mat.</summary>
        public static MinMaxLocResult minMaxLoc(Mat src)
        {
            if (src.Channels != 1 || src.data.Length == 0) throw new ArgumentException("minMaxLoc takes a non-empty single-channel Mat");
            var r = new MinMaxLocResult { maxVal = double.MinValue };
            foreach (float v in src.data) r.maxVal = Math.Max(r.maxVal, v);
            return r;
        }
    }
}
