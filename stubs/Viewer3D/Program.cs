// Stand-in for the outside DirectX 3D viewer (tutorial.exe) that Reader3D's VER 3D starts: a renderer
// is not rebuilt here. It shows, in a plain window, the texture that FOTO 4 writes, read from the
// working folder it is started in.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Viewer3D
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Form ventana = new Form();
            ventana.Text = "VER 3D";
            ventana.ClientSize = new Size(512, 512);
            PictureBox textura = new PictureBox();
            textura.Dock = DockStyle.Fill;
            textura.SizeMode = PictureBoxSizeMode.Zoom;
            textura.ImageLocation = "../../textures/earth.jpg";
            ventana.Controls.Add(textura);
            Application.Run(ventana);
        }
    }
}
