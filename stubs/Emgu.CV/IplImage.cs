// Part of the stand-in for Emgu CV, which no registry here serves (see README.md): the pixel store that
// every image and every IntPtr of this replacement stands for, and the pixel work done on it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    /// <summary>
    /// 8-bit pixels, channels interleaved in B, G, R order, with a region of interest. The indexer
    /// and every operation work on that region, in its own coordinates.
    /// </summary>
    internal class IplImage
    {
        public readonly int Width, Height, Channels;
        public readonly byte[] Data;
        public Rectangle Roi;

        public IplImage(int width, int height, int channels)
        {
            Width = width;
            Height = height;
            Channels = channels;
            Data = new byte[width * height * channels];
            ResetRoi();
        }

        public byte this[int x, int y, int c]
        {
            get { return Data[((Roi.Y + y) * Width + Roi.X + x) * Channels + c]; }
            set { Data[((Roi.Y + y) * Width + Roi.X + x) * Channels + c] = value; }
        }

        public static IplImage FromPtr(IntPtr ptr)
        {
            return (IplImage)GCHandle.FromIntPtr(ptr).Target;
        }

        public IntPtr NewPtr()
        {
            return GCHandle.ToIntPtr(GCHandle.Alloc(this));
        }

        public void SetRoi(Rectangle rect)
        {
            Roi = Rectangle.Intersect(rect, new Rectangle(0, 0, Width, Height));
        }

        public void ResetRoi()
        {
            Roi = new Rectangle(0, 0, Width, Height);
        }

        public static IplImage FromBitmap(Bitmap bmp)
        {
            IplImage img = new IplImage(bmp.Width, bmp.Height, 3);
            byte[] argb = new byte[bmp.Width * bmp.Height * 4];
            BitmapData data = bmp.LockBits(new Rectangle(Point.Empty, bmp.Size), ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(data.Scan0, argb, 0, argb.Length);
            bmp.UnlockBits(data);
            for (int i = 0; i < img.Data.Length; i++)
                img.Data[i] = argb[i / 3 * 4 + i % 3];
            return img;
        }

        /// <summary>The region as a bitmap; a grey image gives three equal channels.</summary>
        public Bitmap ToBitmap()
        {
            Bitmap bmp = new Bitmap(Roi.Width, Roi.Height, PixelFormat.Format32bppArgb);
            byte[] argb = new byte[Roi.Width * Roi.Height * 4];
            for (int i = 0; i < argb.Length; i++)
                argb[i] = i % 4 == 3 ? (byte)255 : this[i / 4 % Roi.Width, i / 4 / Roi.Width, Channels == 1 ? 0 : i % 4];
            BitmapData data = bmp.LockBits(new Rectangle(Point.Empty, bmp.Size), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            Marshal.Copy(argb, 0, data.Scan0, argb.Length);
            bmp.UnlockBits(data);
            return bmp;
        }

        /// <summary>
        /// A new image of the region with the given channels: grey from colour is the luminance
        /// 0.299 R + 0.587 G + 0.114 B, colour from grey repeats it.
        /// </summary>
        public IplImage Convert(int channels)
        {
            IplImage img = new IplImage(Roi.Width, Roi.Height, channels);
            for (int i = 0; i < img.Data.Length; i++)
            {
                int x = i / channels % Roi.Width, y = i / channels / Roi.Width;
                img.Data[i] = Channels == channels ? this[x, y, i % channels] : Channels == 1 ? this[x, y, 0]
                    : Saturate(0.114 * this[x, y, 0] + 0.587 * this[x, y, 1] + 0.299 * this[x, y, 2]);
            }
            return img;
        }

        /// <summary>Writes f of each value of src's region into this region, of the same size.</summary>
        public void Set(IplImage src, Func<byte, byte> f)
        {
            if (src.Roi.Size != Roi.Size || src.Channels != Channels)
                throw new ArgumentException("The images differ in size or channels.");
            for (int i = 0; i < Roi.Width * Roi.Height * Channels; i++)
            {
                int x = i / Channels % Roi.Width, y = i / Channels / Roi.Width, c = i % Channels;
                this[x, y, c] = f(src[x, y, c]);
            }
        }

        private float[] Plane(int c)
        {
            float[] p = new float[Roi.Width * Roi.Height];
            for (int i = 0; i < p.Length; i++)
                p[i] = this[i % Roi.Width, i / Roi.Width, c];
            return p;
        }

        /// <summary>Smooths with the 5x5 Gaussian and keeps every other row and column.</summary>
        public IplImage PyrDown()
        {
            int w = Roi.Width;
            IplImage img = new IplImage(w >> 1, Roi.Height >> 1, Channels);
            for (int c = 0; c < Channels; c++)
            {
                float[] p = Blur(Plane(c), w, Roi.Height);
                for (int i = 0; i < img.Width * img.Height; i++)
                    img[i % img.Width, i / img.Width, c] = Saturate(p[i / img.Width * 2 * w + i % img.Width * 2]);
            }
            return img;
        }

        /// <summary>Doubles the size with the new rows and columns empty, then smooths with the 5x5 Gaussian times four.</summary>
        public IplImage PyrUp()
        {
            int w = Roi.Width * 2, h = Roi.Height * 2;
            IplImage img = new IplImage(w, h, Channels);
            for (int c = 0; c < Channels; c++)
            {
                float[] src = Plane(c), p = new float[w * h];
                for (int i = 0; i < src.Length; i++)
                    p[i / Roi.Width * 2 * w + i % Roi.Width * 2] = 4 * src[i];
                p = Blur(p, w, h);
                for (int i = 0; i < p.Length; i++)
                    img[i % w, i / w, c] = Saturate(p[i]);
            }
            return img;
        }

        private static float[] Blur(float[] p, int w, int h)
        {
            float[] k = { 1, 4, 6, 4, 1 }, across = new float[p.Length], down = new float[p.Length];
            for (int i = 0; i < p.Length; i++)
                for (int j = -2; j <= 2; j++)
                    across[i] += k[j + 2] / 16 * p[i / w * w + Reflect(i % w + j, w)];
            for (int i = 0; i < p.Length; i++)
                for (int j = -2; j <= 2; j++)
                    down[i] += k[j + 2] / 16 * across[Reflect(i / w + j, h) * w + i % w];
            return down;
        }

        private static int Reflect(int i, int n)
        {
            return i < 0 ? Math.Min(-i, n - 1) : i >= n ? Math.Max(2 * n - 2 - i, 0) : i;
        }

        private static byte Saturate(double v)
        {
            return (byte)Math.Max(0, Math.Min(255, Math.Round(v)));
        }

        /// <summary>
        /// Canny on one channel of the region: 3x3 Sobel gradients, non-maximum suppression, then
        /// the edges above the upper threshold and those above the lower one joined to them. Edges
        /// are 255 in the grey image returned, the rest 0.
        /// </summary>
        public IplImage Canny(int c, double threshold1, double threshold2, out float[] dx, out float[] dy)
        {
            int w = Roi.Width, h = Roi.Height;
            float[] p = Plane(c), mag = new float[w * h];
            dx = new float[w * h];
            dy = new float[w * h];
            for (int i = 0; i < w * h; i++)
            {
                int x = i % w, y = i / w, l = Reflect(x - 1, w), r = Reflect(x + 1, w), u = Reflect(y - 1, h) * w, d = Reflect(y + 1, h) * w;
                dx[i] = p[u + r] + 2 * p[y * w + r] + p[d + r] - p[u + l] - 2 * p[y * w + l] - p[d + l];
                dy[i] = p[d + l] + 2 * p[d + x] + p[d + r] - p[u + l] - 2 * p[u + x] - p[u + r];
                mag[i] = Math.Abs(dx[i]) + Math.Abs(dy[i]);
            }
            double low = Math.Min(threshold1, threshold2), high = Math.Max(threshold1, threshold2);
            bool[] candidate = new bool[w * h];
            Stack<int> strong = new Stack<int>();
            for (int i = 0; i < w * h; i++)
            {
                int x = i % w, y = i / w;
                if (mag[i] <= low || x == 0 || y == 0 || x == w - 1 || y == h - 1)
                    continue;
                float ax = Math.Abs(dx[i]), ay = Math.Abs(dy[i]);
                int across = ay <= 0.4142f * ax ? 1 : ay >= 2.4142f * ax ? w : dx[i] * dy[i] > 0 ? w + 1 : w - 1;
                candidate[i] = mag[i] > mag[i - across] && mag[i] >= mag[i + across];
                if (candidate[i] && mag[i] > high)
                    strong.Push(i);
            }
            IplImage edges = new IplImage(w, h, 1);
            while (strong.Count > 0)
            {
                int i = strong.Pop();
                if (edges.Data[i] != 0)
                    continue;
                edges.Data[i] = 255;
                foreach (int n in new[] { i - w - 1, i - w, i - w + 1, i - 1, i + 1, i + w - 1, i + w, i + w + 1 })
                    if (candidate[n] && edges.Data[n] == 0)
                        strong.Push(n);
            }
            return edges;
        }

        /// <summary>
        /// Hough gradient method on one channel of the region. Each Canny edge pixel votes along its
        /// gradient line, both ways, over the radius range, into an accumulator dp times coarser than
        /// the image. Local maxima above the threshold are centres, strongest first, each at least
        /// minDist from those kept; a centre's radius is the distance that most edge pixels share
        /// (within dp), and the circle is kept when more than the threshold share it.
        /// </summary>
        public CircleF[] HoughCircles(int c, double cannyThreshold, double accumulatorThreshold, double dp, double minDist, int minRadius, int maxRadius)
        {
            int w = Roi.Width, h = Roi.Height, aw = (int)(w / dp) + 2, ah = (int)(h / dp) + 2;
            if (maxRadius <= 0)
                maxRadius = Math.Max(w, h);
            float[] dx, dy;
            IplImage edges = Canny(c, Math.Max(cannyThreshold / 2, 1), cannyThreshold, out dx, out dy);
            int[] acc = new int[aw * ah];
            List<int> points = new List<int>();
            for (int i = 0; i < w * h; i++)
            {
                double m = Math.Sqrt(dx[i] * dx[i] + dy[i] * dy[i]);
                if (edges.Data[i] == 0 || m == 0)
                    continue;
                points.Add(i);
                for (int sign = -1; sign <= 1; sign += 2)
                    for (int r = minRadius, last = -1; r <= maxRadius; r++)
                    {
                        double x = i % w + sign * r * dx[i] / m, y = i / w + sign * r * dy[i] / m;
                        if (x < 0 || y < 0 || x / dp >= aw || y / dp >= ah)
                            break;
                        int cell = (int)(y / dp) * aw + (int)(x / dp);
                        if (cell != last)
                            acc[last = cell]++;
                    }
            }
            List<int> centres = new List<int>();
            for (int i = aw + 1; i < aw * (ah - 1) - 1; i++)
                if (acc[i] > accumulatorThreshold && acc[i] > acc[i - 1] && acc[i] >= acc[i + 1] && acc[i] > acc[i - aw] && acc[i] >= acc[i + aw])
                    centres.Add(i);
            centres.Sort((a, b) => acc[b] != acc[a] ? acc[b].CompareTo(acc[a]) : a.CompareTo(b));
            List<CircleF> circles = new List<CircleF>();
            foreach (int centre in centres)
            {
                PointF p = new PointF((float)((centre % aw + 0.5) * dp), (float)((centre / aw + 0.5) * dp));
                if (circles.Exists(k => Math.Sqrt(Math.Pow(k.Center.X - p.X, 2) + Math.Pow(k.Center.Y - p.Y, 2)) < minDist))
                    continue;
                List<double> d = points.ConvertAll(i => Math.Sqrt(Math.Pow(i % w - p.X, 2) + Math.Pow(i / w - p.Y, 2)))
                    .FindAll(r => r >= minRadius && r <= maxRadius);
                d.Sort();
                int best = 0;
                double radius = 0;
                for (int to = 0, from = 0; to < d.Count; to++)
                {
                    while (d[to] - d[from] > dp)
                        from++;
                    if (to - from + 1 > best)
                    {
                        best = to - from + 1;
                        radius = d[(from + to) / 2];
                    }
                }
                if (best > accumulatorThreshold)
                    circles.Add(new CircleF(p, (float)radius));
            }
            return circles.ToArray();
        }

        /// <summary>The circle's outline, in the region's coordinates, thickness pixels wide.</summary>
        public void DrawCircle(CircleF circle, double[] color, int thickness)
        {
            for (double a = 0; a < 2 * Math.PI; a += 0.5 / Math.Max(circle.Radius, 1))
                for (int oy = -thickness / 2; oy < thickness - thickness / 2; oy++)
                    for (int ox = -thickness / 2; ox < thickness - thickness / 2; ox++)
                    {
                        int x = (int)Math.Round(circle.Center.X + circle.Radius * Math.Cos(a)) + ox;
                        int y = (int)Math.Round(circle.Center.Y + circle.Radius * Math.Sin(a)) + oy;
                        for (int c = 0; c < Channels && x >= 0 && y >= 0 && x < Roi.Width && y < Roi.Height; c++)
                            this[x, y, c] = Saturate(color[c]);
                    }
        }

        /// <summary>Bilinear resize of src's region into this region.</summary>
        public void ResizeFrom(IplImage src)
        {
            int sw = src.Roi.Width, sh = src.Roi.Height;
            for (int i = 0; i < Roi.Width * Roi.Height; i++)
            {
                int x = i % Roi.Width, y = i / Roi.Width;
                double fx = Math.Min(Math.Max((x + 0.5) * sw / Roi.Width - 0.5, 0), sw - 1);
                double fy = Math.Min(Math.Max((y + 0.5) * sh / Roi.Height - 0.5, 0), sh - 1);
                int x0 = (int)fx, y0 = (int)fy, x1 = Math.Min(x0 + 1, sw - 1), y1 = Math.Min(y0 + 1, sh - 1);
                fx -= x0;
                fy -= y0;
                for (int c = 0; c < Channels; c++)
                    this[x, y, c] = Saturate((src[x0, y0, c] * (1 - fx) + src[x1, y0, c] * fx) * (1 - fy)
                        + (src[x0, y1, c] * (1 - fx) + src[x1, y1, c] * fx) * fy);
            }
        }
    }
}
