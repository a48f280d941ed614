using System;
using System.Windows.Forms;

using Emgu.CV;
using Emgu.CV.UI;
using Emgu.CV.Structure;  //Para el tipo BGR

namespace Reader3D
{
    class MetodosCaptura
    {
        /// <summary>
        /// Live preview. While the modal viewer is open, each Idle event pulls a new frame into it.
        /// A frame that fails shows a message box. Closing the viewer stops the reads and releases
        /// the camera.
        /// </summary>
        public static void CapturaCamara()
        {
            Capture captura = new Emgu.CV.Capture();

            ImageViewer visor = new ImageViewer();
            EventHandler leerFrame =
            delegate(object sender, EventArgs e)
            {
                try
                {
                    visor.Image = captura.QueryFrame();
                }
                catch (Exception error)
                {
                    MessageBox.Show("Error, vuelva a intentarlo:\n" + error);
                }

            };
            Application.Idle += leerFrame;

            visor.ShowDialog();
            Application.Idle -= leerFrame;
            captura.Dispose();

        }


        public static Image<Bgr, byte> CapturaImagen()
        {

            // Opens a new capture on every call and takes a single frame from it. The frame is
            // copied, as it may point into the capture's buffer, before the capture is released.
            Image<Bgr, byte> captura;
            using (Capture camara = new Emgu.CV.Capture())
                captura = camara.QueryFrame().Clone();

            return captura;

        }

        /// <summary>
        /// Blocks until the viewer is closed. Any exception raised while showing it is swallowed.
        /// </summary>
        public static void visualizar(Image<Bgr, byte> img)
        {
            ImageViewer visor = new ImageViewer();
            try
            {
                visor.Image = img;
                visor.ShowDialog();
            }
            catch (Exception)
            {
            }
        }
    }
}
