// Part of the stand-in for Emgu CV, which no registry here serves (see README.md): the image class,
// with the members that Reader3D calls.
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

namespace Emgu.CV
{
    /// <summary>What an ImageViewer shows.</summary>
    public interface IImage
    {
        Bitmap Bitmap { get; }
    }

    /// <summary>An image of TColor (Bgr or Gray) pixels of 8 bits; its members work on its region of interest.</summary>
    public class Image<TColor, TDepth> : IImage where TColor : struct
    {
        private readonly IplImage ipl;
        private IntPtr ptr;

        internal Image(IplImage ipl)
        {
            this.ipl = ipl;
        }

        public Image(Size size) : this(new IplImage(size.Width, size.Height, Channels<TColor>()))
        {
        }

        ~Image()
        {
            if (ptr != IntPtr.Zero)
                GCHandle.FromIntPtr(ptr).Free();
        }

        private static int Channels<T>()
        {
            return ((IColor)default(T)).Values.Length;
        }

        public Size Size
        {
            get { return ipl.Roi.Size; }
        }

        public IntPtr Ptr
        {
            get { return ptr != IntPtr.Zero ? ptr : (ptr = ipl.NewPtr()); }
        }

        public MIplImage MIplImage
        {
            get { return new MIplImage { depth = IPL_DEPTH.IPL_DEPTH_8U, nChannels = ipl.Channels }; }
        }

        public Bitmap Bitmap
        {
            get { return ipl.ToBitmap(); }
        }

        public static implicit operator IntPtr(Image<TColor, TDepth> image)
        {
            return image.Ptr;
        }

        public Image<TOtherColor, TOtherDepth> Convert<TOtherColor, TOtherDepth>() where TOtherColor : struct
        {
            return new Image<TOtherColor, TOtherDepth>(ipl.Convert(Channels<TOtherColor>()));
        }

        public Image<TColor, TDepth> Clone()
        {
            return Convert<TColor, TDepth>();
        }

        public Image<TColor, TDepth> PyrDown()
        {
            return new Image<TColor, TDepth>(ipl.PyrDown());
        }

        public Image<TColor, TDepth> PyrUp()
        {
            return new Image<TColor, TDepth>(ipl.PyrUp());
        }

        /// <summary>Circles by the Hough gradient method, one array per channel (see IplImage.HoughCircles).</summary>
        public CircleF[][] HoughCircles(TColor cannyThreshold, TColor accumulatorThreshold, double dp, double minDist, int minRadius, int maxRadius)
        {
            CircleF[][] circles = new CircleF[ipl.Channels][];
            for (int c = 0; c < circles.Length; c++)
                circles[c] = ipl.HoughCircles(c, ((IColor)cannyThreshold).Values[c], ((IColor)accumulatorThreshold).Values[c], dp, minDist, minRadius, maxRadius);
            return circles;
        }

        public void Draw(CircleF circle, TColor color, int thickness)
        {
            ipl.DrawCircle(circle, ((IColor)color).Values, thickness);
        }
    }
}
