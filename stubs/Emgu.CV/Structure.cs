// Part of the stand-in for Emgu CV, which no registry here serves (see README.md): the colours, the
// circle and the image header that Reader3D uses, and the enumerations it names.
using System.Drawing;
using Emgu.CV.CvEnum;

namespace Emgu.CV.Structure
{
    /// <summary>A colour's channel values, in the order of the image's channels.</summary>
    internal interface IColor
    {
        double[] Values { get; }
    }

    public struct Bgr : IColor
    {
        public double Blue, Green, Red;

        public Bgr(Color color)
        {
            Blue = color.B;
            Green = color.G;
            Red = color.R;
        }

        double[] IColor.Values
        {
            get { return new[] { Blue, Green, Red }; }
        }
    }

    public struct Gray : IColor
    {
        public double Intensity;

        public Gray(double intensity)
        {
            Intensity = intensity;
        }

        double[] IColor.Values
        {
            get { return new[] { Intensity }; }
        }
    }

    public struct CircleF
    {
        public PointF Center;
        public float Radius;

        public CircleF(PointF center, float radius)
        {
            Center = center;
            Radius = radius;
        }
    }

    public struct MIplImage
    {
        public IPL_DEPTH depth;
        public int nChannels;
    }
}

namespace Emgu.CV.CvEnum
{
    public enum IPL_DEPTH
    {
        IPL_DEPTH_8U = 8
    }

    public enum LOAD_IMAGE_TYPE
    {
        CV_LOAD_IMAGE_ANYCOLOR = 4
    }

    public enum INTER
    {
        CV_INTER_LINEAR = 1
    }
}
