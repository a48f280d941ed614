// Part of the stand-in for Emgu CV (see README.md): a plain stand-in for the camera. The environment
// variable CAPTURE_FRAMES names a folder of image files; each QueryFrame returns the next one in name
// order, looping, and the place is kept from one Capture to the next. With no such folder or no file
// in it, the camera can't be opened and the constructor throws. It holds no device, so Dispose has
// nothing to release.
using System;
using System.Drawing;
using System.IO;

namespace Emgu.CV
{
    public class Capture : IDisposable
    {
        private static int next;
        private readonly string[] frames;

        public Capture()
        {
            string folder = Environment.GetEnvironmentVariable("CAPTURE_FRAMES");
            frames = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
            Array.Sort(frames, StringComparer.Ordinal);
            if (frames.Length == 0)
                throw new InvalidOperationException("Unable to open the camera: CAPTURE_FRAMES names no folder of frames.");
        }

        public Image<Structure.Bgr, byte> QueryFrame()
        {
            using (Bitmap bmp = new Bitmap(frames[next++ % frames.Length]))
                return new Image<Structure.Bgr, byte>(IplImage.FromBitmap(bmp));
        }

        public void Dispose()
        {
        }
    }
}
