/*
 * Finds the sphere in a frame. bordesCanny turns a grayscale image into an edge map and shows it
 * in a window that does not block. regionesCirculares runs a Hough circle search on that map,
 * returns the circle whose radius is closest to the mean radius found, and draws it in red on the
 * colour frame it is given; Form1 calls them in that order.
 */
using System;
using System.Text;

using System.Drawing; //Para el Rectangle
using System.Windows.Forms;  //Para la MessageBox
using Emgu.CV;
using Emgu.CV.Structure;  
using Emgu.CV.UI;


namespace Reader3D
{
    class Segmentacion
    {
        public static Image<Gray, Byte> bordesCanny(Image<Gray, Byte> img)
        {
            Image<Gray, byte> imgCanny = new Image<Gray, byte>(img.Size);
            Image<Gray, Byte> imgPrep = img.Convert<Gray, Byte>(); 
            // Both hysteresis thresholds are 95, with a 3 by 3 Sobel aperture.
            CvInvoke.cvCanny(imgPrep, imgCanny, 95, 95, 3);

            ImageViewer visor = new ImageViewer();
            visor.Image = imgCanny;
            // Show does not block, so each call leaves another edge window open while the caller
            // carries on.
            visor.Show();

            CvInvoke.cvResetImageROI(imgCanny);
            CvInvoke.cvResetImageROI(img);
            CvInvoke.cvResetImageROI(imgPrep);

            return imgCanny;
        }


        public static CircleF regionesCirculares(Image<Gray, Byte> img, Image<Bgr, Byte> imgFondo)
        {
            Gray param1 = new Gray(180);
            Gray param2 = new Gray(120);

            // param1 is the Canny threshold and param2 the accumulator threshold. The remaining
            // values are dp 5, a minimum centre distance of 10, and a radius range from 1 to 0,
            // where 0 means no upper bound.
            CircleF[][] circles = img.HoughCircles(param1, param2, 5, 10.0, 1, 0);
            ImageViewer imgCir1 = new ImageViewer();

            double media_radio = 0;
            int suma_total = 0;
            CircleF circulo_medio = new CircleF();

            // Adds up the radii of the circles found in the single gray channel to get their mean.
            foreach (CircleF circle in circles[0])
            {
                media_radio = media_radio + circle.Radius;
                suma_total++;
            }

            // With no circles, suma_total is 0, the mean becomes NaN, and circles[0][0] below
            // throws; the catch reports it, and the default CircleF, with zero centre and radius,
            // is returned.
            media_radio = media_radio / suma_total;


            try
            {
                if (!circles[0][0].Equals(null))
                {
                    circulo_medio = circles[0][0];
                    foreach (CircleF circle in circles[0])
                    {
                        // Keeps the circle whose radius is nearest the mean; on a tie the earlier
                        // circle stays because the test is strict. For radii 40, 50 and 90 the
                        // mean is 60, and the circle of radius 50 is chosen.
                        double diferencia_med = circulo_medio.Radius - media_radio;
                        double valorabs_med = Math.Abs(diferencia_med);

                        double diferencia_act = circle.Radius - media_radio;
                        double valorabs_act = Math.Abs(diferencia_act);

                        if (valorabs_act < valorabs_med)
                            circulo_medio = circle;

                    }

                    // Draws on the caller's frame in place, one pixel thick.
                    imgFondo.Draw(circulo_medio, new Bgr(Color.Red), 1);

                }
            }
            catch (Exception e)
            {
                MessageBox.Show("NO SE HA ENCONTRADO CIRCULO ALGUNO, VUELVA A INTENTARLO! " + e);
            }

            imgCir1.Image = imgFondo;
            CvInvoke.cvResetImageROI(imgFondo);
            return circulo_medio;
        }
    }
}
