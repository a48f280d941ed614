// Part of the stand-in for Emgu CV, which no registry here serves (see README.md): a window that shows
// an image (its region of interest) at its size.
using System.Windows.Forms;

namespace Emgu.CV.UI
{
    public class ImageViewer : Form
    {
        private readonly PictureBox box = new PictureBox();
        private IImage image;

        public ImageViewer()
        {
            box.Dock = DockStyle.Fill;
            Controls.Add(box);
        }

        public IImage Image
        {
            get { return image; }
            set
            {
                box.Image = value.Bitmap;
                ClientSize = box.Image.Size;
                image = value;
            }
        }
    }
}
