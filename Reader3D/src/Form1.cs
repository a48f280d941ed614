/*
 * Guides a four-step capture of a sphere from the camera and builds a texture from it. Each FOTO
 * button grabs a frame, finds a circle through Preprocesamiento and Segmentacion, and crops the
 * frame to the square around that circle. It saves the crop as img1.jpg to img4.jpg in the working
 * directory and shows the marked frame in a modal viewer. The buttons are enabled one at a time so
 * the steps run in order. The fourth step also joins the four saved crops side by side into
 * Mosaico.jpg, stretches the result to 1024 by 1024 and writes it as a texture file, while the
 * REPETIR and RESET buttons only change which step is enabled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Emgu.CV;
using Emgu.CV.Structure;
using Emgu.CV.UI;

namespace Reader3D
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Designer container for components; it is disposed together with the form in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Size s = new Size(256, 1024);

        public Form1()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. Only FOTO 1 starts enabled; FOTO 2 to 4 are disabled here and are
        /// switched on by the handler of the previous step, which is what keeps the steps in order.
        /// </summary>
        private void InitializeComponent()
        {
            this.dibuja_esfera = new System.Windows.Forms.Button();
            this.dibujar_esfera_2 = new System.Windows.Forms.Button();
            this.dibujar_esfera_3 = new System.Windows.Forms.Button();
            this.dibujar_esfera_4 = new System.Windows.Forms.Button();
            this.reset = new System.Windows.Forms.Button();
            this.repeat_1 = new System.Windows.Forms.Button();
            this.repeat_4 = new System.Windows.Forms.Button();
            this.repeat_3 = new System.Windows.Forms.Button();
            this.repeat_2 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // dibuja_esfera
            // 
            this.dibuja_esfera.Location = new System.Drawing.Point(12, 12);
            this.dibuja_esfera.Name = "dibuja_esfera";
            this.dibuja_esfera.Size = new System.Drawing.Size(191, 56);
            this.dibuja_esfera.TabIndex = 4;
            this.dibuja_esfera.Text = "FOTO 1";
            this.dibuja_esfera.UseVisualStyleBackColor = true;
            this.dibuja_esfera.Click += new System.EventHandler(this.dibuja_esfera_Click_1);
            // 
            // dibujar_esfera_2
            // 
            this.dibujar_esfera_2.Enabled = false;
            this.dibujar_esfera_2.Location = new System.Drawing.Point(12, 74);
            this.dibujar_esfera_2.Name = "dibujar_esfera_2";
            this.dibujar_esfera_2.Size = new System.Drawing.Size(191, 56);
            this.dibujar_esfera_2.TabIndex = 5;
            this.dibujar_esfera_2.Text = "FOTO 2";
            this.dibujar_esfera_2.UseVisualStyleBackColor = true;
            this.dibujar_esfera_2.Click += new System.EventHandler(this.dibujar_esfera_2_Click);
            // 
            // dibujar_esfera_3
            // 
            this.dibujar_esfera_3.Enabled = false;
            this.dibujar_esfera_3.Location = new System.Drawing.Point(13, 136);
            this.dibujar_esfera_3.Name = "dibujar_esfera_3";
            this.dibujar_esfera_3.Size = new System.Drawing.Size(191, 56);
            this.dibujar_esfera_3.TabIndex = 6;
            this.dibujar_esfera_3.Text = "FOTO 3";
            this.dibujar_esfera_3.UseVisualStyleBackColor = true;
            this.dibujar_esfera_3.Click += new System.EventHandler(this.dibujar_esfera_3_Click);
            // 
            // dibujar_esfera_4
            // 
            this.dibujar_esfera_4.Enabled = false;
            this.dibujar_esfera_4.Location = new System.Drawing.Point(13, 198);
            this.dibujar_esfera_4.Name = "dibujar_esfera_4";
            this.dibujar_esfera_4.Size = new System.Drawing.Size(191, 56);
            this.dibujar_esfera_4.TabIndex = 7;
            this.dibujar_esfera_4.Text = "FOTO 4";
            this.dibujar_esfera_4.UseVisualStyleBackColor = true;
            this.dibujar_esfera_4.Click += new System.EventHandler(this.dibujar_esfera_4_Click);
            // 
            // reset
            // 
            this.reset.Location = new System.Drawing.Point(73, 409);
            this.reset.Name = "reset";
            this.reset.Size = new System.Drawing.Size(191, 56);
            this.reset.TabIndex = 8;
            this.reset.Text = "RESET";
            this.reset.UseVisualStyleBackColor = true;
            this.reset.Click += new System.EventHandler(this.reset_Click);
            // 
            // repeat_1
            // 
            this.repeat_1.Location = new System.Drawing.Point(232, 12);
            this.repeat_1.Name = "repeat_1";
            this.repeat_1.Size = new System.Drawing.Size(87, 56);
            this.repeat_1.TabIndex = 9;
            this.repeat_1.Text = "REPETIR 1";
            this.repeat_1.UseVisualStyleBackColor = true;
            this.repeat_1.Click += new System.EventHandler(this.repeat_1_Click);
            // 
            // repeat_4
            // 
            this.repeat_4.Location = new System.Drawing.Point(232, 198);
            this.repeat_4.Name = "repeat_4";
            this.repeat_4.Size = new System.Drawing.Size(87, 56);
            this.repeat_4.TabIndex = 10;
            this.repeat_4.Text = "REPETIR 4";
            this.repeat_4.UseVisualStyleBackColor = true;
            this.repeat_4.Click += new System.EventHandler(this.repeat_4_Click);
            // 
            // repeat_3
            // 
            this.repeat_3.Location = new System.Drawing.Point(232, 136);
            this.repeat_3.Name = "repeat_3";
            this.repeat_3.Size = new System.Drawing.Size(87, 56);
            this.repeat_3.TabIndex = 11;
            this.repeat_3.Text = "REPETIR 3";
            this.repeat_3.UseVisualStyleBackColor = true;
            this.repeat_3.Click += new System.EventHandler(this.repeat_3_Click);
            // 
            // repeat_2
            // 
            this.repeat_2.Location = new System.Drawing.Point(232, 74);
            this.repeat_2.Name = "repeat_2";
            this.repeat_2.Size = new System.Drawing.Size(87, 56);
            this.repeat_2.TabIndex = 12;
            this.repeat_2.Text = "REPETIR 2";
            this.repeat_2.UseVisualStyleBackColor = true;
            this.repeat_2.Click += new System.EventHandler(this.repeat_2_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(73, 308);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(190, 54);
            this.button1.TabIndex = 13;
            this.button1.Text = "VER 3D";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(332, 477);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.repeat_2);
            this.Controls.Add(this.repeat_3);
            this.Controls.Add(this.repeat_4);
            this.Controls.Add(this.repeat_1);
            this.Controls.Add(this.reset);
            this.Controls.Add(this.dibujar_esfera_4);
            this.Controls.Add(this.dibujar_esfera_3);
            this.Controls.Add(this.dibujar_esfera_2);
            this.Controls.Add(this.dibuja_esfera);
            this.Name = "Form1";
            this.Text = "Form1";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// First step of a round. The circle found in a fresh frame decides the crop, which is
        /// saved as img1.jpg, and FOTO 2 is then enabled; the other three step handlers repeat the
        /// same sequence with their own file name.
        /// </summary>
        private void dibuja_esfera_Click_1(object sender, EventArgs e)
        {
            Image<Bgr, byte> captura = MetodosCaptura.CapturaImagen();
            Image<Gray, Byte> dato = Preprocesamiento.quita_ruido(captura);
            dato = Segmentacion.bordesCanny(dato);
            CircleF circulo_medio = Segmentacion.regionesCirculares(dato, captura);

            // Side and top-left corner of the square that encloses the circle. The casts truncate
            // before the arithmetic, so a circle at (320.4, 240.9) with radius 50.7 gives parejo
            // 100, x_diametro 270 and y_diametro 190, and the rectangle spans 270..369 by
            // 190..289.
            int parejo = (int)circulo_medio.Radius * 2;
            int x_diametro = (int)circulo_medio.Center.X - (int)circulo_medio.Radius;
            int y_diametro = (int)circulo_medio.Center.Y - (int)circulo_medio.Radius;

            Rectangle ROIesfera = new Rectangle(x_diametro, y_diametro, parejo, parejo);
            // With the ROI set, the later cvGetSize, cvCopy and cvNot calls on captura work only
            // on the square, so img_izq is created at the size of the crop, not of the full frame.
            // The frame already carries the red outline drawn by regionesCirculares, so whatever
            // part of it falls in the square is saved with the crop.
            CvInvoke.cvSetImageROI(captura, ROIesfera);
            IntPtr img_izq = CvInvoke.cvCreateImage(CvInvoke.cvGetSize(captura), captura.MIplImage.depth, captura.MIplImage.nChannels);

            //Conversion de la imagen y salvamento de la misma
            try
            {
                // Any exception from the copy or the save is swallowed, and the handler still
                // shows the frame and enables the next step.
                CvInvoke.cvCopy(captura, img_izq, IntPtr.Zero);
                CvInvoke.cvSaveImage("./img1.jpg", img_izq);

            }
            catch (Exception e1) { }

            try
            {
                // Runs after the save, so inverting the colours of the square changes only what
                // the viewer shows, not img1.jpg.
                CvInvoke.cvNot(captura.Ptr, captura.Ptr);
            }
            catch (Exception e2) { }

            // The viewer is modal, so the button states below change only after the user closes
            // it.
            MetodosCaptura.visualizar(captura);

            // Passes control to the next step and disables the current one, so this step can only
            // be run again through REPETIR or RESET.
            dibujar_esfera_2.Enabled = true;
            dibuja_esfera.Enabled = false;

            // Clears the ROI so captura again covers the whole frame, then frees the native image
            // made by cvCreateImage, which has to be released explicitly.
            CvInvoke.cvResetImageROI(captura);
            CvInvoke.cvResetImageROI(dato);
            CvInvoke.cvResetImageROI(img_izq);
            CvInvoke.cvReleaseImage(ref img_izq);
        }


        /// <summary>
        /// Second step; same sequence as the first, saving img2.jpg and enabling FOTO 3.
        /// </summary>
        private void dibujar_esfera_2_Click(object sender, EventArgs e)
        {
            Image<Bgr, byte> captura = MetodosCaptura.CapturaImagen();
            Image<Gray, Byte> dato = Preprocesamiento.quita_ruido(captura);
            dato = Segmentacion.bordesCanny(dato);
            CircleF circulo_medio = Segmentacion.regionesCirculares(dato, captura);

            int parejo = (int)circulo_medio.Radius * 2;
            int x_diametro = (int)circulo_medio.Center.X - (int)circulo_medio.Radius;
            int y_diametro = (int)circulo_medio.Center.Y - (int)circulo_medio.Radius;

            Rectangle ROIesfera = new Rectangle(x_diametro, y_diametro, parejo, parejo);
            CvInvoke.cvSetImageROI(captura, ROIesfera);
            IntPtr img_izq = CvInvoke.cvCreateImage(CvInvoke.cvGetSize(captura), captura.MIplImage.depth, captura.MIplImage.nChannels);

            //Conversion de la imagen y salvamento de la misma
            try
            {
                CvInvoke.cvCopy(captura, img_izq, IntPtr.Zero);
                CvInvoke.cvSaveImage("./img2.jpg", img_izq);

            }
            catch (Exception e1) { }

            try
            {
                CvInvoke.cvNot(captura.Ptr, captura.Ptr);
            }
            catch (Exception e2) { }

            MetodosCaptura.visualizar(captura);

            dibujar_esfera_3.Enabled = true;
            dibujar_esfera_2.Enabled = false;

            CvInvoke.cvResetImageROI(captura);
            CvInvoke.cvResetImageROI(dato);
            CvInvoke.cvResetImageROI(img_izq);
            CvInvoke.cvReleaseImage(ref img_izq);
        }

        /// <summary>
        /// Third step; same sequence, saving img3.jpg and enabling FOTO 4.
        /// </summary>
        private void dibujar_esfera_3_Click(object sender, EventArgs e)
        {
            Image<Bgr, byte> captura = MetodosCaptura.CapturaImagen();
            Image<Gray, Byte> dato = Preprocesamiento.quita_ruido(captura);
            dato = Segmentacion.bordesCanny(dato);
            CircleF circulo_medio = Segmentacion.regionesCirculares(dato, captura);

            int parejo = (int)circulo_medio.Radius * 2;
            int x_diametro = (int)circulo_medio.Center.X - (int)circulo_medio.Radius;
            int y_diametro = (int)circulo_medio.Center.Y - (int)circulo_medio.Radius;

            Rectangle ROIesfera = new Rectangle(x_diametro, y_diametro, parejo, parejo);
            CvInvoke.cvSetImageROI(captura, ROIesfera);
            IntPtr img_izq = CvInvoke.cvCreateImage(CvInvoke.cvGetSize(captura), captura.MIplImage.depth, captura.MIplImage.nChannels);

            //Conversion de la imagen y salvamento de la misma
            try
            {
                CvInvoke.cvCopy(captura, img_izq, IntPtr.Zero);
                CvInvoke.cvSaveImage("./img3.jpg", img_izq);

            }
            catch (Exception e1) { }

            try
            {
                CvInvoke.cvNot(captura.Ptr, captura.Ptr);
            }
            catch (Exception e2) { }

            MetodosCaptura.visualizar(captura);

            dibujar_esfera_4.Enabled = true;
            dibujar_esfera_3.Enabled = false;

            CvInvoke.cvResetImageROI(captura);
            CvInvoke.cvResetImageROI(dato);
            CvInvoke.cvResetImageROI(img_izq);
            CvInvoke.cvReleaseImage(ref img_izq);
        }

        /// <summary>
        /// Last step: it saves img4.jpg, enables FOTO 1 again for a new round, then builds the
        /// texture from all four crops read back from disk. If any of img1.jpg to img4.jpg is
        /// missing, Image.FromFile throws.
        /// </summary>
        private void dibujar_esfera_4_Click(object sender, EventArgs e)
        {
            Image<Bgr, byte> captura = MetodosCaptura.CapturaImagen();
            Image<Gray, Byte> dato = Preprocesamiento.quita_ruido(captura);
            dato = Segmentacion.bordesCanny(dato);
            CircleF circulo_medio = Segmentacion.regionesCirculares(dato, captura);

            int parejo = (int)circulo_medio.Radius * 2;
            int x_diametro = (int)circulo_medio.Center.X - (int)circulo_medio.Radius;
            int y_diametro = (int)circulo_medio.Center.Y - (int)circulo_medio.Radius;

            Rectangle ROIesfera = new Rectangle(x_diametro, y_diametro, parejo, parejo);
            CvInvoke.cvSetImageROI(captura, ROIesfera);
            IntPtr img_izq = CvInvoke.cvCreateImage(CvInvoke.cvGetSize(captura), captura.MIplImage.depth, captura.MIplImage.nChannels);

            //Conversion de la imagen y salvamento de la misma
            try
            {
                CvInvoke.cvCopy(captura, img_izq, IntPtr.Zero);
                CvInvoke.cvSaveImage("./img4.jpg", img_izq);

            }
            catch (Exception e1) { }

            try
            {
                CvInvoke.cvNot(captura.Ptr, captura.Ptr);
            }
            catch (Exception e2) { }

            MetodosCaptura.visualizar(captura);

            dibuja_esfera.Enabled = true;
            dibujar_esfera_4.Enabled = false;

            // CONVERSIÓN PARA TEXTURAS 
            System.Drawing.Image fuente1 = System.Drawing.Image.FromFile("./img1.jpg");
            System.Drawing.Image fuente2 = System.Drawing.Image.FromFile("./img2.jpg");
            System.Drawing.Image fuente3 = System.Drawing.Image.FromFile("./img3.jpg");
            System.Drawing.Image fuente4 = System.Drawing.Image.FromFile("./img4.jpg");

            //Creamos a partir de las cuatro fuentes anteriores, la imagen textura final
            System.Drawing.Image tmpFuente = fuente1;

            // Keeps the widest of the four crops, and its height becomes the height of the mosaic.
            // With widths 100, 120, 90 and 110, fuente2 is kept.
            if (tmpFuente.Width < fuente2.Width)
                tmpFuente = fuente2;
            if (tmpFuente.Width < fuente3.Width)
                tmpFuente = fuente3;
            if (tmpFuente.Width < fuente4.Width)
                tmpFuente = fuente4;

            //La nueva imagen debe tener la suma del ancho de las originales 
            //y el alto de la mayor de ellas

            Bitmap img1 = new Bitmap("./img1.jpg");
            Bitmap img2 = new Bitmap("./img2.jpg");
            Bitmap img3 = new Bitmap("./img3.jpg");
            Bitmap img4 = new Bitmap("./img4.jpg");

            // The width is the sum of all four widths, so with the widths above the mosaic is 420
            // pixels wide.
            Bitmap imgCombinada = new Bitmap(img1.Width + img2.Width + img3.Width + img4.Width, tmpFuente.Height);
            //En esta imagen de fondo vacío debemos incrustar las otras cuatro

            //Lo único que se hace es cargar las imágenes y colocarlas contiguas
            Graphics g = Graphics.FromImage(imgCombinada);  //Creamos un objeto Graphics

            // Each crop is drawn at the summed width of the crops before it, so with widths 100,
            // 120, 90 and 110 the x offsets are 0, 100, 220 and 310, with no gaps or overlaps.
            g.DrawImage(img1, 0, 0);
            g.DrawImage(img2, img1.Width, 0);
            g.DrawImage(img3, img2.Width + img1.Width , 0);
            g.DrawImage(img4, img3.Width + img2.Width  + img1.Width, 0);
            g.Save();

            //Guardamos la imagen final y la redimensionamos como textura
            imgCombinada.Save("./Mosaico.jpg");

            // Releases the crops, so the next round can write them again, and the mosaic.
            fuente1.Dispose();
            fuente2.Dispose();
            fuente3.Dispose();
            fuente4.Dispose();
            img1.Dispose();
            img2.Dispose();
            img3.Dispose();
            img4.Dispose();
            g.Dispose();
            imgCombinada.Dispose();

            //size:
            Size newsize = new Size(1024, 1024); // tamaño correcto

            // Reloads the saved mosaic and stretches it with linear interpolation to the square
            // size, whatever its aspect ratio: a 420 by 120 mosaic is widened about 2.4 times and
            // made about 8.5 times taller. The target takes its depth and channel count from the
            // captured frame, and the result is written under a path relative to the working
            // directory.
            IntPtr imgfinal_original = CvInvoke.cvLoadImage("./Mosaico.jpg", Emgu.CV.CvEnum.LOAD_IMAGE_TYPE.CV_LOAD_IMAGE_ANYCOLOR);
            IntPtr imgfinal = CvInvoke.cvCreateImage(newsize, captura.MIplImage.depth, captura.MIplImage.nChannels);
            CvInvoke.cvResize(imgfinal_original, imgfinal, Emgu.CV.CvEnum.INTER.CV_INTER_LINEAR);
            CvInvoke.cvSaveImage("../../textures/earth.jpg", imgfinal);
            CvInvoke.cvReleaseImage(ref imgfinal_original);
            CvInvoke.cvReleaseImage(ref imgfinal);

            // Same cleanup as in the other steps, done last because captura supplied the depth and
            // channels used above.
            CvInvoke.cvResetImageROI(captura);
            CvInvoke.cvResetImageROI(dato);
            CvInvoke.cvResetImageROI(img_izq);
            CvInvoke.cvReleaseImage(ref img_izq);
        }

        /// <summary>
        /// Enables only FOTO 1 so that step can be taken again; its file is overwritten, and the
        /// sequence goes on from there.
        /// </summary>
        private void repeat_1_Click(object sender, EventArgs e)
        {
            dibuja_esfera.Enabled = true;
            dibujar_esfera_2.Enabled = false;
            dibujar_esfera_3.Enabled = false;
            dibujar_esfera_4.Enabled = false;
        }

        /// <summary>
        /// Lets step 2 be repeated on its own; the crop already saved by step 1 is kept.
        /// </summary>
        private void repeat_2_Click(object sender, EventArgs e)
        {
            dibuja_esfera.Enabled = false;
            dibujar_esfera_2.Enabled = true;
            dibujar_esfera_3.Enabled = false;
            dibujar_esfera_4.Enabled = false;
        }

        /// <summary>
        /// Lets step 3 be repeated; the crops from steps 1 and 2 stay on disk.
        /// </summary>
        private void repeat_3_Click(object sender, EventArgs e)
        {
            dibuja_esfera.Enabled = false;
            dibujar_esfera_2.Enabled = false;
            dibujar_esfera_3.Enabled = true;
            dibujar_esfera_4.Enabled = false;
        }

        /// <summary>
        /// Lets step 4 be repeated, which rebuilds the mosaic and the texture from the crops
        /// already saved.
        /// </summary>
        private void repeat_4_Click(object sender, EventArgs e)
        {
            dibuja_esfera.Enabled = false;
            dibujar_esfera_2.Enabled = false;
            dibujar_esfera_3.Enabled = false;
            dibujar_esfera_4.Enabled = true;
        }

        /// <summary>
        /// Same effect as REPETIR 1: it returns to the first step with the others disabled, and no
        /// saved file is removed.
        /// </summary>
        private void reset_Click(object sender, EventArgs e)
        {
            dibuja_esfera.Enabled = true;
            dibujar_esfera_2.Enabled = false;
            dibujar_esfera_3.Enabled = false;
            dibujar_esfera_4.Enabled = false;
        }

        private System.Windows.Forms.Button dibuja_esfera;
        private System.Windows.Forms.Button dibujar_esfera_2;
        private System.Windows.Forms.Button dibujar_esfera_3;
        private System.Windows.Forms.Button dibujar_esfera_4;
        private System.Windows.Forms.Button reset;
        private System.Windows.Forms.Button repeat_1;
        private System.Windows.Forms.Button repeat_4;
        private System.Windows.Forms.Button repeat_3;
        private System.Windows.Forms.Button repeat_2;
        private System.Windows.Forms.Button button1;

        /// <summary>
        /// Starts the external 3D viewer. The path is relative, so it resolves against the working
        /// directory of the process, the same base the texture path is written under.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("../../../../tutorial-20/prj/vc6/tutorial___Win32_DirectX_Debug/tutorial.exe");
        }

    }
}
