// Stand-in for the host's own extension camera: it plays the image files of FRAMES_DIR through
// the Touchless stand-in and hands each frame over as a Bitmap.
using System;
using System.Drawing;
using System.Linq;
using E_Sniper.AddOns.Interfaces;
using Touchless.Vision.Camera;

namespace Host
{
    public class CamaraCarpeta : IEsniperCamera
    {
        private CameraFrameSource m_fuente;

        public int Width { get; set; }
        public int Height { get; set; }
        public int Fps { get; set; }
        public event Action<Bitmap> OnNewImage;

        public bool NeedsParameters
        {
            get { return false; }
        }

        public void Start()
        {
            Close();
            Camera camara = CameraService.AvailableCameras.FirstOrDefault();
            if (camara == null)
                throw new InvalidOperationException("FRAMES_DIR no indica una carpeta de imágenes.");
            camara.CaptureWidth = Width;
            camara.CaptureHeight = Height;
            camara.Fps = Fps;
            m_fuente = new CameraFrameSource(camara);
            m_fuente.NewFrame += (fuente, frame, fps) =>
            {
                Action<Bitmap> nuevaImagen = OnNewImage;
                if (nuevaImagen != null)
                    nuevaImagen(frame.Image);
                else
                    frame.Image.Dispose();
            };
            m_fuente.StartFrameCapture();
        }

        public void Close()
        {
            if (m_fuente == null)
                return;
            m_fuente.ReleaseEvents();
            m_fuente.Camera.Dispose();
            m_fuente = null;
        }

        public void ReleaseEvents()
        {
            OnNewImage = null;
        }

        public void ShowParameterDialog()
        {
        }

        public void ShowCameraConfiguration()
        {
        }

        public override string ToString()
        {
            return "Cámara del anfitrión";
        }
    }
}
