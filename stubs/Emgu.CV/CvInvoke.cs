// Part of the stand-in for Emgu CV, which no registry here serves (see README.md): the C-style calls
// that Reader3D makes. An IntPtr stands for an image of this replacement (Image.Ptr, or what
// cvCreateImage and cvLoadImage return, until cvReleaseImage).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using Emgu.CV.CvEnum;

namespace Emgu.CV
{
    public static class CvInvoke
    {
        /// <summary>Clipped to the image; a zero-size region is allowed.</summary>
        public static void cvSetImageROI(IntPtr image, Rectangle rect)
        {
            IplImage.FromPtr(image).SetRoi(rect);
        }

        public static void cvResetImageROI(IntPtr image)
        {
            IplImage.FromPtr(image).ResetRoi();
        }

        public static Size cvGetSize(IntPtr arr)
        {
            return IplImage.FromPtr(arr).Roi.Size;
        }

        public static IntPtr cvCreateImage(Size size, IPL_DEPTH depth, int channels)
        {
            return new IplImage(size.Width, size.Height, channels).NewPtr();
        }

        public static void cvReleaseImage(ref IntPtr image)
        {
            GCHandle.FromIntPtr(image).Free();
            image = IntPtr.Zero;
        }

        public static void cvCopy(IntPtr src, IntPtr des, IntPtr mask)
        {
            IplImage.FromPtr(des).Set(IplImage.FromPtr(src), v => v);
        }

        public static void cvNot(IntPtr src, IntPtr des)
        {
            IplImage.FromPtr(des).Set(IplImage.FromPtr(src), v => (byte)(255 - v));
        }

        public static void cvCanny(IntPtr image, IntPtr edges, double threshold1, double threshold2, int apertureSize)
        {
            float[] dx, dy;
            IplImage.FromPtr(edges).Set(IplImage.FromPtr(image).Canny(0, threshold1, threshold2, out dx, out dy), v => v);
        }

        public static void cvResize(IntPtr src, IntPtr dst, INTER interpolationType)
        {
            IplImage.FromPtr(dst).ResizeFrom(IplImage.FromPtr(src));
        }

        /// <summary>Writes the image's region, as PNG for a .png name and as JPEG otherwise.</summary>
        public static void cvSaveImage(string filename, IntPtr image)
        {
            using (Bitmap bmp = IplImage.FromPtr(image).ToBitmap())
                bmp.Save(filename, Path.GetExtension(filename).ToLowerInvariant() == ".png" ? ImageFormat.Png : ImageFormat.Jpeg);
        }

        /// <summary>Reads an image file by its content, whatever its name, as three channels.</summary>
        public static IntPtr cvLoadImage(string filename, LOAD_IMAGE_TYPE loadType)
        {
            using (Bitmap bmp = new Bitmap(filename))
                return IplImage.FromBitmap(bmp).NewPtr();
        }
    }
}
