// Stand-in for the Touchless webcam library, a device that can't run here: only the members that
// FAnalisis calls. A camera plays the image files (PNG or BMP, in file-name order) of the folder
// that the environment variable FRAMES_DIR names, one frame each 1/Fps seconds from a thread of
// its own, as a capture device does, and goes on sending the last one after the last file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Touchless.Vision.Contracts;

namespace Touchless.Vision.Contracts
{
    public interface IFrameSource
    {
    }

    public class Frame
    {
        public Frame(Bitmap image)
        {
            Image = image;
        }

        public Bitmap Image { get; set; }
    }
}

namespace Touchless.Vision.Camera
{
    public static class CameraService
    {
        /// <summary>One camera for the folder that FRAMES_DIR names; none when it is unset.</summary>
        public static IList<Camera> AvailableCameras
        {
            get
            {
                List<Camera> camaras = new List<Camera>();
                string carpeta = Environment.GetEnvironmentVariable("FRAMES_DIR");
                if (!string.IsNullOrEmpty(carpeta) && Directory.Exists(carpeta))
                    camaras.Add(new Camera(carpeta));
                return camaras;
            }
        }
    }

    public class Camera : IDisposable
    {
        private readonly string m_strCarpeta;
        private ManualResetEvent m_eParar;

        internal Camera(string carpeta)
        {
            m_strCarpeta = carpeta;
            CaptureWidth = 640;
            CaptureHeight = 480;
            Fps = 10;
        }

        public int CaptureWidth { get; set; }
        public int CaptureHeight { get; set; }
        public int Fps { get; set; }

        /// <summary>There is no device, so there is no dialog.</summary>
        public void ShowPropertiesDialog()
        {
        }

        /// <summary>Sends each frame to alCapturar until Dispose; a new start stops the one before.</summary>
        internal void Start(Action<Bitmap> alCapturar)
        {
            Dispose();
            ManualResetEvent parar = new ManualResetEvent(false);
            m_eParar = parar;
            string[] archivos = Directory.GetFiles(m_strCarpeta)
                .Where(a => a.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || a.EndsWith(".bmp", StringComparison.OrdinalIgnoreCase))
                .OrderBy(a => a, StringComparer.Ordinal).ToArray();
            if (archivos.Length == 0)
                return;
            Thread hilo = new Thread(() =>
            {
                int periodo = 1000 / Math.Max(Fps, 1);
                for (int i = 0; !parar.WaitOne(i == 0 ? 0 : periodo); i++)
                {
                    Bitmap cuadro = new Bitmap(CaptureWidth, CaptureHeight);
                    using (Image imagen = Image.FromFile(archivos[Math.Min(i, archivos.Length - 1)]))
                    using (Graphics g = Graphics.FromImage(cuadro))
                        g.DrawImage(imagen, 0, 0, CaptureWidth, CaptureHeight);
                    alCapturar(cuadro);
                }
            });
            hilo.IsBackground = true;
            hilo.Start();
        }

        public void Dispose()
        {
            if (m_eParar != null)
                m_eParar.Set();
        }

        public override string ToString()
        {
            return "Touchless: " + Path.GetFileName(m_strCarpeta.TrimEnd(Path.DirectorySeparatorChar));
        }
    }

    public class CameraFrameSource : IFrameSource
    {
        public CameraFrameSource(Camera camera)
        {
            Camera = camera;
        }

        public Camera Camera { get; private set; }

        public event Action<IFrameSource, Frame, double> NewFrame;

        public void StartFrameCapture()
        {
            Camera.Start(imagen =>
            {
                Action<IFrameSource, Frame, double> nuevo = NewFrame;
                if (nuevo != null)
                    nuevo(this, new Frame(imagen), Camera.Fps);
                else
                    imagen.Dispose();
            });
        }

        public void ReleaseEvents()
        {
            NewFrame = null;
        }
    }
}
