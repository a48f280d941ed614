using System;
using System.Text;
using System.Windows.Forms;

using Emgu.CV;
using Emgu.CV.UI;
using Emgu.CV.Structure;  //Para el tipo BGR

namespace Reader3D
{
    class Preprocesamiento
    {
        //Para mostrar la imagen pasada por parámetro ver un tipo Gray
        public static void visualizar(Image<Gray, Byte> img)
        {
            ImageViewer visor = new ImageViewer();
            visor.Image = img;
            visor.ShowDialog();
        }


        /// <summary>
        /// PyrDown followed by PyrUp smooths the frame and brings it back to the original scale, so
        /// circle coordinates found on it match the colour frame. An odd dimension comes back one
        /// pixel shorter.
        /// </summary>
        public static Image<Gray, Byte> quita_ruido(Image<Bgr, byte> img)
        {
            Image<Gray, Byte> imgPrep = img.Convert<Gray, Byte>().PyrDown().PyrUp();
            return imgPrep;
        }
    }
}
