// Stand-in for OpenCVForUnity's Imgproc (resize, cvtColor, threshold, GaussianBlur, matchTemplate, circle, rectangle), in managed code.
using System;
using OpenCVForUnity.CoreModule;

namespace OpenCVForUnity.ImgprocModule
{
    public static class Imgproc
    {
        public const int COLOR_RGB2GRAY = 7, COLOR_RGBA2GRAY = 11;
        public const int THRESH_BINARY = 0;
        public const int TM_CCOEFF_NORMED = 5;

        /// <summary>Bilinear resize to dsize (whole pixels), pixel centres aligned.</summary>
        public static void resize(Mat src, Mat dst, Size dsize)
        {
            int w = (int)dsize.width, h = (int)dsize.height, ch = src.Channels;
            if (src.data.Length == 0 || w <= 0 || h <= 0) throw new ArgumentException("resize needs a non-empty source and size");
            var r = new float[w * h * ch];
            double fx = (double)src.cols / w, fy = (double)src.rows / h;
            for (int y = 0; y < h; y++)
            {
                double sy = Math.Clamp((y + 0.5) * fy - 0.5, 0, src.rows - 1);
                int y0 = (int)sy, y1 = Math.Min(y0 + 1, src.rows - 1);
                double ay = sy - y0;
                for (int x = 0; x < w; x++)
                {
                    double sx = Math.Clamp((x + 0.5) * fx - 0.5, 0, src.cols - 1);
                    int x0 = (int)sx, x1 = Math.Min(x0 + 1, src.cols - 1);
                    double ax = sx - x0;
                    for (int c = 0; c < ch; c++)
                    {
                        double top = At(src, y0, x0, c) * (1 - ax) + At(src, y0, x1, c) * ax;
                        double bottom = At(src, y1, x0, c) * (1 - ax) + At(src, y1, x1, c) * ax;
                        double v = top * (1 - ay) + bottom * ay;
                        // OpenCV weighs 8-bit pixels in fixed point, so its results can differ
                        // from these by one level.
                        r[(y * w + x) * ch + c] = src.Is8U ? Mat.Saturate(v) : (float)v;
                    }
                }
            }
            dst.Set(h, w, src.type, r);
        }

        /// <summary>RGB(A) to gray with the BT.601 weights, in OpenCV's fixed point.</summary>
        public static void cvtColor(Mat src, Mat dst, int code)
        {
            if ((code != COLOR_RGB2GRAY && code != COLOR_RGBA2GRAY) || src.Channels < 3) throw new ArgumentException("cvtColor converts RGB or RGBA to gray");
            int ch = src.Channels, n = src.rows * src.cols;
            var r = new float[n];
            for (int i = 0; i < n; i++)
            {
                float red = src.data[i * ch], green = src.data[i * ch + 1], blue = src.data[i * ch + 2];
                r[i] = src.Is8U ? ((int)red * 4899 + (int)green * 9617 + (int)blue * 1868 + (1 << 13)) >> 14 : red * 0.299f + green * 0.587f + blue * 0.114f;
            }
            dst.Set(src.rows, src.cols, src.type & 7, r);
        }

        /// <summary>THRESH_BINARY: maxval where the value is above thresh (whole for 8-bit), else 0.</summary>
        public static double threshold(Mat src, Mat dst, double thresh, double maxval, int type)
        {
            if (type != THRESH_BINARY) throw new ArgumentException("threshold supports THRESH_BINARY");
            double t = src.Is8U ? Math.Floor(thresh) : thresh;
            float high = src.Is8U ? Mat.Saturate(maxval) : (float)maxval;
            var r = new float[src.data.Length];
            for (int i = 0; i < r.Length; i++) r[i] = src.data[i] > t ? high : 0;
            dst.Set(src.rows, src.cols, src.type, r);
            // OpenCV returns the floored threshold for 8-bit input, while this stub returns thresh
            // as passed.
            return thresh;
        }

        /// <summary>Separable Gaussian blur; sigma 0 is taken from the kernel size; borders reflect (BORDER_REFLECT_101).</summary>
        public static void GaussianBlur(Mat src, Mat dst, Size ksize, double sigmaX)
        {
            // Unlike OpenCV, which needs odd sizes and derives a size of 0 from sigma, this stub
            // checks no size: size 0 gives an all-zero image, and an even size puts its kernel
            // half a pixel off centre.
            double[] kx = Kernel((int)ksize.width, sigmaX), ky = Kernel((int)ksize.height, sigmaX);
            int ch = src.Channels, w = src.cols, h = src.rows;
            var tmp = new double[src.data.Length];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    for (int c = 0; c < ch; c++)
                    {
                        double s = 0;
                        for (int k = 0; k < kx.Length; k++) s += kx[k] * src.data[(y * w + Reflect(x + k - kx.Length / 2, w)) * ch + c];
                        tmp[(y * w + x) * ch + c] = s;
                    }
            var r = new float[src.data.Length];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    for (int c = 0; c < ch; c++)
                    {
                        double s = 0;
                        for (int k = 0; k < ky.Length; k++) s += ky[k] * tmp[(Reflect(y + k - ky.Length / 2, h) * w + x) * ch + c];
                        r[(y * w + x) * ch + c] = src.Is8U ? Mat.Saturate(s) : (float)s;
                    }
            dst.Set(h, w, src.type, r);
        }

        /// <summary>TM_CCOEFF_NORMED: for each place of templ on image, the correlation of the two with their means taken off.</summary>
        public static void matchTemplate(Mat image, Mat templ, Mat result, int method)
        {
            if (method != TM_CCOEFF_NORMED || image.Channels != 1 || templ.Channels != 1) throw new ArgumentException("matchTemplate supports TM_CCOEFF_NORMED on single-channel Mats");
            int tw = templ.cols, th = templ.rows, rw = image.cols - tw + 1, rh = image.rows - th + 1, n = tw * th;
            if (n == 0 || rw <= 0 || rh <= 0) throw new ArgumentException("the template must fit in the image");
            double tMean = 0, tNorm = 0;
            foreach (float v in templ.data) tMean += v;
            tMean /= n;
            foreach (float v in templ.data) tNorm += (v - tMean) * (v - tMean);
            var r = new float[rw * rh];
            for (int oy = 0; oy < rh; oy++)
                for (int ox = 0; ox < rw; ox++)
                {
                    double sum = 0, sum2 = 0, cross = 0;
                    for (int y = 0; y < th; y++)
                        for (int x = 0; x < tw; x++)
                        {
                            double v = image.data[(oy + y) * image.cols + ox + x];
                            sum += v; sum2 += v * v;
                            cross += v * (templ.data[y * tw + x] - tMean);
                        }
                    double denom = Math.Sqrt(Math.Max(sum2 - sum * sum / n, 0) * tNorm);
                    // as OpenCV: a flat window or template gives 0, a value just past +-1 from rounding is +-1
                    r[oy * rw + ox] = (float)(Math.Abs(cross) < denom ? cross / denom : Math.Abs(cross) < denom * 1.125 ? Math.Sign(cross) : 0);
                }
            result.Set(rh, rw, CvType.CV_32FC1, r);
        }

        /// <summary>A filled circle around center; the game draws no outlines (thickness is negative).</summary>
        public static void circle(Mat img, Point center, int radius, Scalar color, int thickness)
        {
            // OpenCV draws an outline of this thickness, where this stub throws.
            if (thickness >= 0) throw new ArgumentException("circle draws filled circles (thickness < 0)");
            int cx = (int)center.x, cy = (int)center.y;
            for (int y = Math.Max(0, cy - radius); y <= Math.Min(img.rows - 1, cy + radius); y++)
                for (int x = Math.Max(0, cx - radius); x <= Math.Min(img.cols - 1, cx + radius); x++)
                    if ((x - cx) * (x - cx) + (y - cy) * (y - cy) <= radius * radius) Paint(img, y, x, color);
        }

        /// <summary>The filled rectangle between two corners; the game draws no outlines (thickness is negative).</summary>
        public static void rectangle(Mat img, Point pt1, Point pt2, Scalar color, int thickness)
        {
            if (thickness >= 0) throw new ArgumentException("rectangle draws filled rectangles (thickness < 0)");
            int x0 = (int)Math.Min(pt1.x, pt2.x), x1 = (int)Math.Max(pt1.x, pt2.x), y0 = (int)Math.Min(pt1.y, pt2.y), y1 = (int)Math.Max(pt1.y, pt2.y);
            for (int y = Math.Max(0, y0); y <= Math.Min(img.rows - 1, y1); y++)
                for (int x = Math.Max(0, x0); x <= Math.Min(img.cols - 1, x1); x++) Paint(img, y, x, color);
        }

        static double At(Mat m, int y, int x, int c) => m.data[(y * m.cols + x) * m.Channels + c];

        static void Paint(Mat m, int y, int x, Scalar color)
        {
            int ch = m.Channels;
            for (int c = 0; c < ch; c++) m.data[(y * m.cols + x) * ch + c] = m.Is8U ? Mat.Saturate(color.val[c]) : (float)color.val[c];
        }

        /// <summary>BORDER_REFLECT_101: gfedcb|abcdefgh|gfedcba</summary>
        static int Reflect(int i, int n)
        {
            if (n == 1) return 0;
            while (i < 0 || i >= n) i = i < 0 ? -i : 2 * n - 2 - i;
            return i;
        }

        static double[] Kernel(int size, double sigma)
        {
            // Size 5 gives sigma 0.3 × (2 − 1) + 0.8 = 1.1. For sigma 0 or less with an odd size
            // up to 7, OpenCV takes fixed kernels from a table rather than this formula, so
            // results there differ slightly.
            if (sigma <= 0) sigma = 0.3 * ((size - 1) * 0.5 - 1) + 0.8;
            var k = new double[size];
            double sum = 0;
            for (int i = 0; i < size; i++) sum += k[i] = Math.Exp(-(i - (size - 1) / 2.0) * (i - (size - 1) / 2.0) / (2 * sigma * sigma));
            for (int i = 0; i < size; i++) k[i] /= sum;
            return k;
        }
    }
}
