/*
 * Builds camera frames of a paper target and writes them to disk for the folder camera to play.
 * Diana paints one 640×480 frame, Sesion yields a lazy sequence of such frames, and Carpeta saves
 * each as a numbered PNG and points FRAMES_DIR at the folder, so CameraService.AvailableCameras
 * then offers a camera over it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace AnalisisTiro.AddOn.Tests
{
    /// <summary>Frames of a paper target as a camera sees it: holes are dark dots, the laser a white spot with a pink rim.</summary>
    internal static class Fotogramas
    {
        internal static readonly Point Agujero1 = new Point(320, 120);
        internal static readonly Point Agujero2 = new Point(420, 300);

        internal static Bitmap Diana(Point[] agujeros, Point? laser = null)
        {
            Bitmap imagen = new Bitmap(640, 480, PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(imagen))
            using (Pen anillo = new Pen(Color.Black, 3))
            using (Brush agujero = new SolidBrush(Color.FromArgb(40, 40, 40)))
            using (Brush borde = new SolidBrush(Color.FromArgb(255, 170, 220)))
            {
                g.Clear(Color.FromArgb(230, 230, 225));
                foreach (int r in new[] { 60, 180, 220 })
                    g.DrawEllipse(anillo, 320 - r, 240 - r, 2 * r, 2 * r);
                g.FillEllipse(Brushes.Black, 290, 210, 60, 60);
                foreach (Point a in agujeros)
                    g.FillEllipse(agujero, a.X - 4, a.Y - 4, 8, 8);
                if (laser.HasValue)
                {
                    // The 28-pixel pink disc goes first and the 14-pixel white one over it, which
                    // leaves a 7-pixel pink rim.
                    g.FillEllipse(borde, laser.Value.X - 14, laser.Value.Y - 14, 28, 28);
                    g.FillEllipse(Brushes.White, laser.Value.X - 7, laser.Value.Y - 7, 14, 14);
                }
            }
            return imagen;
        }

        /// <summary>A session of two shots: the laser comes to each hole, and the first hole is held for 2 s.</summary>
        internal static IEnumerable<Bitmap> Sesion()
        {
            // 10 blank frames, 5 with the laser closing on Agujero1, 22 with that hole alone, 5
            // with the laser closing on Agujero2, then both holes: 43 frames.
            Point[] ninguno = new Point[0], uno = { Agujero1 };
            for (int i = 0; i < 10; i++)
                yield return Diana(ninguno);
            // i counts down, so each approach ends exactly on its hole; at i = 4 the spot starts
            // at (288, 140).
            for (int i = 4; i >= 0; i--)
                yield return Diana(ninguno, new Point(Agujero1.X - 8 * i, Agujero1.Y + 5 * i));
            for (int i = 0; i < 22; i++)
                yield return Diana(uno);
            for (int i = 4; i >= 0; i--)
                yield return Diana(uno, new Point(Agujero2.X + 6 * i, Agujero2.Y + 6 * i));
            yield return Diana(new[] { Agujero1, Agujero2 });
        }

        /// <summary>Writes the frames to a new folder and points FRAMES_DIR at it.</summary>
        internal static string Carpeta(IEnumerable<Bitmap> cuadros)
        {
            string carpeta = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(carpeta);
            int n = 0;
            foreach (Bitmap cuadro in cuadros)
                using (cuadro)
                    cuadro.Save(Path.Combine(carpeta, (n++).ToString("000") + ".png"), ImageFormat.Png);
            // The variable is set for the whole process.
            Environment.SetEnvironmentVariable("FRAMES_DIR", carpeta);
            return carpeta;
        }
    }
}
