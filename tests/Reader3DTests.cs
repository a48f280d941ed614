using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Emgu.CV;
using Emgu.CV.UI;
using Reader3D;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Form1 as Program joins it, shown under Xvfb in a working folder of its own, bin/Debug beside
/// ../../textures, with the camera stand-in reading the frames that each test draws.
/// </summary>
public class Reader3DTests : IDisposable
{
    static readonly string[] Steps = { "FOTO 1", "FOTO 2", "FOTO 3", "FOTO 4" };
    readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    readonly string frames;
    readonly List<Form> closed = new List<Form>();
    readonly Form1 form = new Form1();

    public Reader3DTests()
    {
        Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(root, "bin", "Debug")).FullName;
        Directory.CreateDirectory(Path.Combine(root, "textures"));
        frames = Directory.CreateDirectory(Path.Combine(root, "frames")).FullName;
        Environment.SetEnvironmentVariable("CAPTURE_FRAMES", frames);
        form.Show();
    }

    public void Dispose()
    {
        foreach (Form open in Application.OpenForms.Cast<Form>().ToList())
            open.Close();
        Environment.CurrentDirectory = Path.GetTempPath();
        Directory.Delete(root, true);
    }

    /// <summary>A white frame with a red ball for each (x, y, radius).</summary>
    void Frame(string name, params int[] balls)
    {
        using (Bitmap bmp = new Bitmap(320, 240))
        using (Graphics g = Graphics.FromImage(bmp))
        {
            g.Clear(Color.White);
            for (int i = 0; i < balls.Length; i += 3)
                g.FillEllipse(Brushes.Red, balls[i] - balls[i + 2], balls[i + 1] - balls[i + 2], 2 * balls[i + 2], 2 * balls[i + 2]);
            bmp.Save(Path.Combine(frames, name), ImageFormat.Png);
        }
    }

    Button Button(string text)
    {
        return form.Controls.OfType<Button>().Single(b => b.Text == text);
    }

    void Click(string text)
    {
        Modal(Button(text).PerformClick);
    }

    /// <summary>
    /// Runs act, closing each modal window it opens, which it keeps, once the window's loop is idle.
    /// A timer could wait for ever while idle handlers keep the loop busy.
    /// </summary>
    void Modal(Action act)
    {
        EventHandler close = delegate
        {
            foreach (Form modal in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
            {
                closed.Add(modal);
                modal.Close();
            }
        };
        Application.Idle += close;
        act();
        Application.Idle -= close;
    }

    /// <summary>The text of each closed message box, and the type of each other closed window.</summary>
    IEnumerable<string> Dialogs()
    {
        // Mono's message box keeps its text in the field msgbox_text.
        return closed.Select(modal => (string)modal.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(modal)
            ?? modal.GetType().Name);
    }

    string[] Enabled()
    {
        return Steps.Where(t => Button(t).Enabled).ToArray();
    }

    [Fact]
    public void PhotoStepSavesTheBallsSquareCropAndEnablesTheNextStep()
    {
        Frame("a.png", 150, 110, 60);
        Click("FOTO 1");
        using (Bitmap crop = new Bitmap("img1.jpg"))
        {
            Assert.InRange(crop.Width, 114, 126);
            Assert.Equal(crop.Width, crop.Height);
        }
        Assert.Equal(new[] { "FOTO 2" }, Enabled());
        Assert.Contains("ImageViewer", Dialogs());
    }

    [Fact]
    public void FourStepsJoinTheCropsIntoTheTexture()
    {
        int[] radii = { 50, 60, 70, 55 };
        for (int i = 0; i < 4; i++)
            Frame("f" + i + ".png", 160, 120, radii[i]);
        foreach (string step in Steps)
            Click(step);
        using (Bitmap mosaic = new Bitmap("Mosaico.jpg"))
        {
            Assert.InRange(mosaic.Width, 2 * radii.Sum() - 16, 2 * radii.Sum() + 16);
            Assert.InRange(mosaic.Height, 2 * radii.Max() - 6, 2 * radii.Max() + 6);
        }
        using (Bitmap texture = new Bitmap("../../textures/earth.jpg"))
            Assert.Equal(new Size(1024, 1024), texture.Size);
        Assert.Equal(new[] { "FOTO 1" }, Enabled());
    }

    [Fact]
    public void FrameWithNoBallShowsTheMessage()
    {
        Frame("vacio.png");
        Click("FOTO 1");
        Assert.Contains(Dialogs(), d => d.Contains("NO SE HA ENCONTRADO CIRCULO ALGUNO, VUELVA A INTENTARLO!"));
        Assert.False(File.Exists("img1.jpg"));
    }

    [Fact]
    public void OfSeveralBallsTheOneWhoseRadiusIsNearestTheMeanIsCut()
    {
        Frame("tres.png", 50, 60, 25, 150, 130, 45, 255, 120, 60);
        Click("FOTO 1");
        using (Bitmap crop = new Bitmap("img1.jpg"))
            Assert.InRange(crop.Width, 84, 96);
    }

    [Fact]
    public void ClosedPreviewReadsTheCameraNoMore()
    {
        Frame("a.png", 150, 110, 60);
        Modal(() => typeof(Form1).Assembly.GetType("Reader3D.MetodosCaptura").GetMethod("CapturaCamara").Invoke(null, null));
        ImageViewer preview = (ImageViewer)closed.Single();
        IImage shown = preview.Image;
        Click("FOTO 1");
        Assert.Same(shown, preview.Image);
    }

    [Fact]
    public void RepeatEnablesOnlyItsStepAndResetOnlyTheFirst()
    {
        for (int n = 1; n <= 4; n++)
        {
            Click("REPETIR " + n);
            Assert.Equal(new[] { "FOTO " + n }, Enabled());
        }
        Click("RESET");
        Assert.Equal(new[] { "FOTO 1" }, Enabled());
    }

    [Fact]
    public void Ver3DStartsTheViewer()
    {
        Environment.CurrentDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../Reader3D/src/bin/Debug");
        int[] before = Process.GetProcesses().Select(p => p.Id).ToArray();
        Click("VER 3D");
        // Under Mono the stand-in runs as mono-sgen, with tutorial.exe on its command line once its exec is done.
        Process viewer = null;
        for (int waited = 0; viewer == null && waited < 100; waited++, System.Threading.Thread.Sleep(100))
            viewer = Process.GetProcesses().SingleOrDefault(p => !before.Contains(p.Id) && CommandLine(p.Id).Contains("tutorial.exe"));
        Assert.NotNull(viewer);
        viewer.Kill();
    }

    static string CommandLine(int id)
    {
        try { return File.ReadAllText("/proc/" + id + "/cmdline"); }
        catch (IOException) { return ""; } // gone since it was listed
    }
}
