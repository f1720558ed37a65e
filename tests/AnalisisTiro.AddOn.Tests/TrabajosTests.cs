/*
 * Drives FAnalisis through the Ventana helper as a user would: it presses buttons and menu items,
 * moves track bars and answers dialogs, then reads private fields by name to check what the window
 * did. Camera tests first write their frames with Fotogramas.Carpeta, and the file tests open an
 * analysis that Analisis writes, with its BMP, into the shared Carpeta folder. Sesion starts
 * shooting and pumps messages until BDisparar is enabled again, then returns m_Archivo. Points are
 * packed as X in the high 16 bits and Y in the low 16, and are compared with a tolerance of 2 px
 * on each axis.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using AnalisisTiro.AddOn.Properties;
using AnalisisTiro.AddOn.Utiles;
using Xunit;

namespace AnalisisTiro.AddOn.Tests
{
    /// <summary>One test for each job of the window, driven as a user drives it.</summary>
    public class TrabajosTests
    {
        /// <summary>
        /// Created once, when the class is first used, with a random name, and shared by every test
        /// that writes an analysis, a copy or the help viewer.
        /// </summary>
        private static readonly string Carpeta = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        /// <summary>
        /// Packs a point the way PuntoImpacto.UCentro does: X shifted 16 bits up plus Y, so (200,
        /// 150) gives 200 * 65536 + 150 = 13107350. This holds only while both coordinates are
        /// non-negative and below 65536.
        /// </summary>
        private static uint Codificar(Point p)
        {
            return (uint)((p.X << 16) + p.Y);
        }

        /// <summary>
        /// Unpacks both halves and accepts each within 2 px; for an expected point (100, 50), X may
        /// be 98 to 102 and Y may be 48 to 52.
        /// </summary>
        private static void AssertCerca(Point esperado, uint visto)
        {
            Assert.InRange((int)(visto >> 16), esperado.X - 2, esperado.X + 2);
            Assert.InRange((int)(visto & 0xFFFF), esperado.Y - 2, esperado.Y + 2);
        }

        /// <summary>
        /// Reads the same BinaryFormatter format that Analisis writes; the cast throws if the file
        /// holds some other object.
        /// </summary>
        private static ArchivoAnalisis Leer(string ruta)
        {
            using (FileStream f = File.OpenRead(ruta))
                return (ArchivoAnalisis)new BinaryFormatter().Deserialize(f);
        }

        /// <summary>A saved analysis of two shots: the laser stops 20 px left of each hole.</summary>
        private static string Analisis()
        {
            // Builds the data that FAnalisis saves, so the open, save, replay and comment tests
            // start from a known session of two shots.
            ArchivoAnalisis archivo = new ArchivoAnalisis();
            archivo.Comentario = "Sesión de prueba";
            foreach (Point agujero in new[] { Fotogramas.Agujero1, Fotogramas.Agujero2 })
            {
                Tirada tirada = new Tirada();
                tirada.Disparo = Codificar(agujero);
                // i runs from 4 down to 0, so the five points lie at X offsets of -60, -50, -40,
                // -30 and -20: the trace nears the hole from the left. Position 4 of the replay is
                // the last of these, at X - 20.
                for (int i = 4; i >= 0; i--)
                    tirada.Laser.Add(Codificar(new Point(agujero.X - 20 - 10 * i, agujero.Y)));
                archivo.Tiradas.Add(tirada);
            }
            archivo.Tiradas[0].Comentario = "primero";
            // A random name gives each call a file of its own. The image takes the same path with
            // .bmp, which is where GuardarComo is expected to write its image too.
            archivo.Fichero = Path.Combine(Carpeta, Path.GetRandomFileName() + ".pabi");
            archivo.Imagen = Path.ChangeExtension(archivo.Fichero, ".bmp");
            using (Bitmap imagen = Fotogramas.Diana(new[] { Fotogramas.Agujero1, Fotogramas.Agujero2 }))
                imagen.Save(archivo.Imagen, ImageFormat.Bmp);
            using (FileStream f = File.Create(archivo.Fichero))
                new BinaryFormatter().Serialize(f, archivo);
            return archivo.Fichero;
        }

        /// <summary>
        /// Presses OpAbrir, answers the OFile dialog with ruta, and expects no message box, so a
        /// failed load makes the calling test fail here.
        /// </summary>
        private static void Abrir(Ventana v, string ruta)
        {
            Assert.Empty(v.Responder(() => v.Pulsar("OpAbrir"), "OFile", ruta));
        }

        /// <summary>
        /// Setting Value raises only ValueChanged in WinForms, not Scroll. Invoking the protected
        /// OnScroll by reflection raises Scroll as a drag of the bar would.
        /// </summary>
        private static void Mover(Ventana v, string barra, int valor)
        {
            TrackBar control = v.Campo<TrackBar>(barra);
            control.Value = valor;
            typeof(TrackBar).GetMethod("OnScroll", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Counts the pixels with brightness below 0.25, leaving out a frame 2 px wide along each
        /// edge, to measure how much dark area a sample panel paints.
        /// </summary>
        private static int Negros(Bitmap imagen)
        {
            int n = 0;
            for (int y = 2; y < imagen.Height - 2; y++)
                for (int x = 2; x < imagen.Width - 2; x++)
                    if (imagen.GetPixel(x, y).GetBrightness() < 0.25f)
                        n++;
            return n;
        }

        /// <summary>Starts a session and pumps until it has ended by itself, calling cadaVuelta at each turn.</summary>
        private static ArchivoAnalisis Sesion(Ventana v, int disparos, Action cadaVuelta = null)
        {
            // The count must be set before the press; the Sesion test expects a press with no
            // shots set to start nothing.
            v.Campo<NumericUpDown>("UdNDisparos").Value = disparos;
            v.Pulsar("BDisparar");
            // A disabled button right after the press shows that the session has started.
            Assert.False(v.Campo<ToolStripButton>("BDisparar").Enabled);
            // Esperar pumps messages for up to 30 seconds. cadaVuelta runs before each check, so
            // tests can watch the window while the session runs.
            Assert.True(Ventana.Esperar(() =>
            {
                cadaVuelta?.Invoke();
                return v.Campo<ToolStripButton>("BDisparar").Enabled;
            }));
            return v.Campo<ArchivoAnalisis>("m_Archivo");
        }

        /// <summary>
        /// Expects two shots, each found within 2 px of the hole that Fotogramas drew.
        /// </summary>
        private static void AssertDosAgujeros(ArchivoAnalisis archivo)
        {
            Assert.Equal(2, archivo.Tiradas.Count);
            AssertCerca(Fotogramas.Agujero1, archivo.Tiradas[0].Disparo);
            AssertCerca(Fotogramas.Agujero2, archivo.Tiradas[1].Disparo);
            // The laser came to each hole before the shot.
            AssertCerca(Fotogramas.Agujero1, archivo.Tiradas[0].Laser.Last(l => l != 0));
            // Zero entries are left out because a zero value unpacks to the point (0, 0).
            AssertCerca(Fotogramas.Agujero2, archivo.Tiradas[1].Laser.Last(l => l != 0));
        }

        /// <summary>
        /// Merges the add-on's menu into a host menu, as VentanaHost does.
        /// </summary>
        [Fact]
        public void Anfitrion_RecibeElMenuDelAddOnEnElSuyo()
        {
            using (Ventana v = new Ventana())
            {
                MenuStrip anfitrion = new MenuStrip();
                anfitrion.Items.Add(new ToolStripMenuItem("Archivo"));
                anfitrion.Items.Add(new ToolStripMenuItem("Ayuda"));
                ToolStripManager.Merge(v.Form.MainMenuStrip, anfitrion);

                // Still two items: the add-on's entries join the host's Archivo and Ayuda menus
                // rather than adding top-level menus.
                Assert.Equal(2, anfitrion.Items.Count);
                // The texts are sorted, so the check does not depend on the order in which the
                // merge inserts them.
                Func<int, string[]> textos = i => ((ToolStripMenuItem)anfitrion.Items[i]).DropDownItems.Cast<ToolStripItem>().Select(o => o.Text).OrderBy(t => t).ToArray();
                Assert.Equal(new[] { "Abrir...", "Guardar", "Guardar como...", "Nuevo" }, textos(0));
                Assert.Equal(new[] { "Análisis de tiro" }, textos(1));
                Assert.Equal(RecursosUI.TTL_FORM, v.Form.Text);
                Assert.Equal(v.Form.Text, v.Form.MenuOption);
            }
        }

        /// <summary>
        /// Touchless finds a camera only when the folder holds an image, so one empty target is
        /// written first.
        /// </summary>
        [Fact]
        public void Camaras_ListaLasDeTouchlessYLasDelAnfitrion()
        {
            Fotogramas.Carpeta(new[] { Fotogramas.Diana(new Point[0]) });
            using (Ventana v = new Ventana(typeof(Host.CamaraCarpeta)))
            {
                ToolStripComboBox camaras = v.Campo<ToolStripComboBox>("CBCamara");
                // One Touchless camera and one instance of the host type; the Touchless camera
                // comes first and is selected.
                Assert.Equal(2, camaras.Items.Count);
                Assert.IsType<Touchless.Vision.Camera.Camera>(camaras.Items[0]);
                Assert.IsType<Host.CamaraCarpeta>(camaras.Items[1]);
                Assert.Equal(0, camaras.SelectedIndex);
            }
        }

        [Fact]
        public void CalibreYLaser_RedibujanLaMuestraYFijanLosTamanos()
        {
            using (Ventana v = new Ventana())
            {
                // A calibre of 30 gives a mean size of 900 and a laser of 6 gives 36: the square
                // of the bar value. The range of dark pixels is set around that area.
                Mover(v, "TBCalibre", 30);
                Assert.Equal(900, v.Campo<int>("m_nTamMedio"));
                using (Bitmap muestra = Ventana.Pintado(v.Campo<Panel>("PCalibre")))
                    Assert.InRange(Negros(muestra), 600, 800);

                Mover(v, "TBLaser", 6);
                Assert.Equal(36, v.Campo<int>("m_nTamMedioLaser"));
                using (Bitmap muestra = Ventana.Pintado(v.Campo<Panel>("PLaser")))
                    Assert.InRange(Negros(muestra), 16, 44);
            }
        }

        [Fact]
        public void Encuadre_PintaElLaserYAlTerminarSueltaLaCamara()
        {
            Point laser = new Point(200, 150);
            Fotogramas.Carpeta(new[] { Fotogramas.Diana(new Point[0], laser) });
            using (Ventana v = new Ventana())
            {
                v.Pulsar("BEncuadre");
                // m_pLaser stays Point.Empty until a frame with the laser has been handled.
                Assert.True(Ventana.Esperar(() => v.Campo<Point>("m_pLaser") != Point.Empty));
                Point visto = v.Campo<Point>("m_pLaser");
                AssertCerca(laser, Codificar(visto));
                using (Bitmap pintado = Ventana.Pintado(v.Campo<PictureBox>("Camara")))
                    Assert.Equal(Color.Red.ToArgb(), pintado.GetPixel(visto.X, visto.Y).ToArgb());

                // Ending the framing releases the frame source and enables shooting again.
                v.Pulsar("BFinEncuadre");
                Assert.Null(v.Campo<object>("_frameSource"));
                Assert.True(v.Campo<ToolStripButton>("BDisparar").Enabled);
            }
        }

        [Fact]
        public void Sesion_MarcaCadaAgujeroConSuRastroYTerminaSola()
        {
            Fotogramas.Carpeta(Fotogramas.Sesion());
            using (Ventana v = new Ventana())
            {
                // With no shots set there is no session.
                v.Pulsar("BDisparar");
                Assert.True(v.Campo<ToolStripButton>("BDisparar").Enabled);
                Assert.False(v.Campo<Timer>("Temporizador").Enabled);

                // The frames are handled on the window's thread, which paints them: none while it is busy.
                int visto = 0;
                // Esperar pumps on the test thread, which is also the window's thread. The check
                // runs only once, when the frame count first passes 3.
                AssertDosAgujeros(Sesion(v, 2, () =>
                {
                    if (visto == 0 && v.Campo<int>("m_nFrame") > 3)
                    {
                        visto = v.Campo<int>("m_nFrame");
                        System.Threading.Thread.Sleep(400);
                        Assert.Equal(visto, v.Campo<int>("m_nFrame"));
                    }
                }));
                // One mark for each detected shot, each drawn in red once its shot is done.
                IList tiros = v.Campo<IList>("m_lTiros");
                Assert.Equal(2, tiros.Count);
                Assert.All(tiros.Cast<object>(), t => Assert.Equal(Color.Red, Ventana.Leer(t, "color")));
                // Save As is expected to be enabled once the session ends.
                Assert.True(v.Campo<ToolStripMenuItem>("OpGuardarComo").Enabled);
            }
        }

        [Fact]
        public void Sesion_ConLaCamaraQueDaElAnfitrion()
        {
            Fotogramas.Carpeta(Fotogramas.Sesion());
            using (Ventana v = new Ventana(typeof(Host.CamaraCarpeta)))
            {
                // Index 1 is the host's camera, since Touchless cameras are listed first.
                v.Campo<ToolStripComboBox>("CBCamara").SelectedIndex = 1;
                // With a laser size below 12, the scan of a frame without the laser still ends.
                Mover(v, "TBLaser", 10);
                Host.CamaraCarpeta camara = (Host.CamaraCarpeta)v.Campo<ToolStripComboBox>("CBCamara").SelectedItem;
                List<Bitmap> cuadros = null;
                AssertDosAgujeros(Sesion(v, 2, () =>
                {
                    if (cuadros == null && v.Campo<int>("m_nFrame") > 1)
                    {
                        cuadros = new List<Bitmap>();
                        // This extra handler only keeps a reference to each Bitmap. The lock is
                        // needed because the camera raises OnNewImage from its own capture thread.
                        camara.OnNewImage += c => { lock (cuadros) cuadros.Add(c); };
                    }
                }));
                // Each frame that the camera hands over is disposed of; one may still be on its way as the camera stops.
                Func<Bitmap, bool> vivo = c => { try { return c.Width > 0; } catch (ArgumentException) { return false; } };
                lock (cuadros)
                {
                    // More than 30 frames makes sure that the check covers many frames, not only
                    // the last one.
                    Assert.True(cuadros.Count > 30);
                    Assert.InRange(cuadros.Count(vivo), 0, 1);
                }

                // So is each frame that comes after the window has closed.
                v.Pulsar("BEncuadre");
                List<Bitmap> tardios = new List<Bitmap>();
                // Framing restarts the camera. The handler is added before Close, so it sees the
                // frames that arrive after the window has closed.
                camara.OnNewImage += c => { lock (tardios) tardios.Add(c); };
                v.Form.Close();
                // Waits for more than five late frames; at most one of them may still be alive.
                Assert.True(Ventana.Esperar(() => { lock (tardios) return tardios.Count > 5; }));
                lock (tardios)
                {
                    Assert.InRange(tardios.Count(vivo), 0, 1);
                }
            }
        }

        [Fact]
        public void Detener_TerminaLaSesionComoElUltimoDisparo()
        {
            // An empty target has no holes, so the session can end only through BStop.
            Fotogramas.Carpeta(new[] { Fotogramas.Diana(new Point[0]) });
            using (Ventana v = new Ventana())
            {
                v.Campo<NumericUpDown>("UdNDisparos").Value = 5;
                v.Pulsar("BDisparar");
                Assert.True(Ventana.Esperar(() => v.Campo<int>("m_nFrame") > 3));

                // Stopping must leave the same state as the last shot: the camera released,
                // shooting off, Save enabled and the shot selector enabled.
                v.Pulsar("BStop");
                Assert.True(Ventana.Esperar(() => v.Campo<ToolStripButton>("BDisparar").Enabled));
                Assert.Null(v.Campo<object>("_frameSource"));
                Assert.False(v.Campo<bool>("m_bDisparando"));
                Assert.True(v.Campo<ToolStripMenuItem>("OpGuardar").Enabled);
                Assert.True(v.Campo<NumericUpDown>("UDDisparo").Enabled);
            }
        }

        [Fact]
        public void Senales_SemaforoAlRitmoDeLosDisparosYFinDelSonido()
        {
            Fotogramas.Carpeta(Fotogramas.Sesion());
            using (Ventana v = new Ventana())
            {
                Panel semaforo = v.Campo<Panel>("PSemaforo");
                // Starts with the panel's first color and adds a color only when it changes,
                // polled at each turn of the pump.
                List<Color> colores = new List<Color> { semaforo.BackColor };
                Sesion(v, 2, () =>
                {
                    if (semaforo.BackColor != colores.Last())
                        colores.Add(semaforo.BackColor);
                });
                // One green and red pair for each of the two shots, and the panel returns to the
                // system color at the end.
                Assert.Equal(new[] { SystemColors.Control, Color.Lime, Color.Red, Color.Lime, Color.Red, SystemColors.Control }, colores);
                // The worker plays terminado and stops at the end marker.
                Assert.True(Ventana.Esperar(() => !v.Campo<BackgroundWorker>("BGWSonido").IsBusy));
                Assert.Empty(v.Campo<Queue<string>>("m_qSonidos"));
            }
        }

        [Fact]
        public void GuardarComo_EscribeElAnalisisConSuImagen()
        {
            using (Ventana v = new Ventana())
            {
                Abrir(v, Analisis());
                string copia = Path.Combine(Carpeta, Path.GetRandomFileName() + ".pabi");
                // Save As answers the SFile dialog with the new path; the only message expected is
                // the confirmation.
                Assert.Equal(new[] { RecursosUI.MSG_GUARDADO }, v.Responder(() => v.Pulsar("OpGuardarComo"), "SFile", copia));

                ArchivoAnalisis guardado = Leer(copia);
                // The saved file records its new path, not the path it was opened from.
                Assert.Equal(copia, guardado.Fichero);
                Assert.Equal(2, guardado.Tiradas.Count);
                // The image is written beside the copy with the .bmp extension, and it keeps the
                // hole drawn in the target.
                using (Bitmap imagen = new Bitmap(Path.ChangeExtension(copia, ".bmp")))
                    Assert.Equal(Color.FromArgb(40, 40, 40), imagen.GetPixel(Fotogramas.Agujero1.X, Fotogramas.Agujero1.Y));
            }
        }

        [Fact]
        public void Abrir_CargaElAnalisisOAvisaDeQueNoLoEs()
        {
            using (Ventana v = new Ventana())
            {
                string otro = Path.Combine(Carpeta, "otro.pabi");
                File.WriteAllText(otro, "no es un análisis");
                // A text file is not an analysis: the window shows exactly one message and loads
                // nothing.
                Assert.Single(v.Responder(() => v.Pulsar("OpAbrir"), "OFile", otro));
                Assert.Null(v.Campo<ArchivoAnalisis>("m_Archivo"));

                Abrir(v, Analisis());
                Assert.Equal("Sesión de prueba", v.Campo<TextBox>("TxtComentario").Text);
                Assert.Equal("primero", v.Campo<TextBox>("TxtComDisparo").Text);
                // The shot selector goes up to the number of shots, here 2.
                Assert.Equal(2, v.Campo<NumericUpDown>("UDDisparo").Maximum);
                // Expects today's long date in the es-ES culture that Ventana sets.
                Assert.Equal(RecursosUI.LAB_FECHA + " " + DateTime.Now.ToLongDateString(), v.Campo<Label>("LFecha").Text);
                Assert.Equal(Color.FromArgb(40, 40, 40), ((Bitmap)v.Campo<PictureBox>("Camara").Image).GetPixel(Fotogramas.Agujero1.X, Fotogramas.Agujero1.Y));
            }
        }

        [Fact]
        public void Nuevo_PreguntaPorLoNoGuardadoYDejaLaVentanaEnBlanco()
        {
            using (Ventana v = new Ventana())
            {
                Abrir(v, Analisis());
                v.Campo<TextBox>("TxtComentario").Text = "sin guardar";

                // The only message is the offer to save, which Responder answers with No, so
                // nothing is saved before the window is cleared.
                Assert.Equal(new[] { RecursosUI.MSG_GUARDARDATOS }, v.Responder(() => v.Pulsar("OpNuevo")));
                Assert.Null(v.Campo<ArchivoAnalisis>("m_Archivo"));
                Assert.Equal("", v.Campo<TextBox>("TxtComentario").Text);
                Assert.False(v.Campo<NumericUpDown>("UDDisparo").Enabled);
                // A cleared window holds an image whose pixel is ARGB 0, with no target left in
                // it.
                Assert.Equal(0, ((Bitmap)v.Campo<PictureBox>("Camara").Image).GetPixel(Fotogramas.Agujero1.X, Fotogramas.Agujero1.Y).ToArgb());
            }
        }

        [Fact]
        public void Revision_ReproduceElRastroDelDisparoYMarcaElAgujero()
        {
            using (Ventana v = new Ventana())
            {
                Abrir(v, Analisis());
                PictureBox camara = v.Campo<PictureBox>("Camara");
                Point agujero = Fotogramas.Agujero2;
                // Selects the second shot, whose trace ends 20 px to the left of Agujero2.
                v.Campo<NumericUpDown>("UDDisparo").Value = 2;

                v.Pulsar("BPlay");
                Assert.True(v.Campo<Button>("BParar").Enabled);
                // Position 4 is the fifth and last laser point, at X - 20. The hole is marked in
                // black, which shows at (+4, +4) from its center.
                Assert.True(Ventana.Esperar(() => v.Campo<int>("m_nPosicionActual") == 4));
                using (Bitmap pintado = Ventana.Pintado(camara))
                {
                    Assert.Equal(Color.Red.ToArgb(), pintado.GetPixel(agujero.X - 20, agujero.Y).ToArgb());
                    Assert.Equal(Color.Black.ToArgb(), pintado.GetPixel(agujero.X + 4, agujero.Y + 4).ToArgb());
                }
                // BPlay is enabled again when the replay has ended by itself.
                Assert.True(Ventana.Esperar(() => v.Campo<Button>("BPlay").Enabled));
                // Once the replay has ended, a repaint still shows the hole mark.
                using (Bitmap pintado = Ventana.Pintado(camara))
                    Assert.Equal(Color.Black.ToArgb(), pintado.GetPixel(agujero.X + 4, agujero.Y + 4).ToArgb());

                // The position bar takes the dot back along the trace, and the trail box draws the path to it.
                v.Campo<HScrollBar>("HSPosicion").Value = 1;
                // Position 1 is the second point, at X - 50. The trail joins it to the first point
                // at X - 60, so the pixel at X - 55 is reddish, and no hole mark is drawn this
                // early.
                v.Campo<CheckBox>("CBRastro").Checked = true;
                using (Bitmap pintado = Ventana.Pintado(camara))
                {
                    Assert.Equal(Color.Red.ToArgb(), pintado.GetPixel(agujero.X - 50, agujero.Y).ToArgb());
                    Assert.True(pintado.GetPixel(agujero.X - 55, agujero.Y).R > 200);
                    Assert.NotEqual(Color.Black.ToArgb(), pintado.GetPixel(agujero.X + 4, agujero.Y + 4).ToArgb());
                }

                // Pause stops the replay where it is.
                v.Pulsar("BPlay");
                v.Pulsar("BParar");
                Assert.False(v.Campo<Timer>("Temporizador").Enabled);
                Assert.Equal(v.Campo<int>("m_nPosicionActual"), v.Campo<HScrollBar>("HSPosicion").Value);
            }
        }

        [Fact]
        public void Comentarios_DeLaSesionYDeCadaDisparoSeGuardan()
        {
            using (Ventana v = new Ventana())
            {
                string ruta = Analisis();
                Abrir(v, ruta);
                v.Campo<TextBox>("TxtComentario").Text = "viento de cara";
                // This comment goes to shot 1. Changing UDDisparo must store it before showing
                // shot 2, which then gets bajo.
                v.Campo<TextBox>("TxtComDisparo").Text = "alto";
                v.Campo<NumericUpDown>("UDDisparo").Value = 2;
                v.Campo<TextBox>("TxtComDisparo").Text = "bajo";
                // Save writes to the path that was opened, and shows one confirmation.
                Assert.Equal(new[] { RecursosUI.MSG_GUARDADO }, v.Responder(() => v.Pulsar("OpGuardar")));

                ArchivoAnalisis guardado = Leer(ruta);
                Assert.Equal("viento de cara", guardado.Comentario);
                Assert.Equal(new[] { "alto", "bajo" }, guardado.Tiradas.Select(t => t.Comentario));
            }
        }

        [Fact]
        public void Ayuda_AbreElPdfDelIdiomaEnElVisor()
        {
            string visor = Directory.CreateDirectory(Path.Combine(Carpeta, "visor")).FullName;
            string abierto = Path.Combine(visor, "abierto");
            // A shell script named xdg-open, put first on PATH, writes the path it was given to
            // the file abierto instead of opening a viewer. The ':' separator and chmod make this
            // test Unix-only.
            File.WriteAllText(Path.Combine(visor, "xdg-open"), "#!/bin/sh\necho \"$1\" > \"" + abierto + "\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(visor, "xdg-open")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", visor + ":" + path);
            try
            {
                using (Ventana v = new Ventana())
                {
                    v.Pulsar("OpAyudaAnalisis");
                    Assert.True(Ventana.Esperar(() => File.Exists(abierto) && File.ReadAllText(abierto).Length > 0));
                    // Expects the Spanish help PDF, under Ayuda/es beside the executable, and
                    // checks that the build has copied it there.
                    string pdf = Path.Combine("Ayuda", "es", "AnalisisTiro.AddOn.pdf");
                    Assert.Equal(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), pdf), File.ReadAllText(abierto).Trim());
                    Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pdf)));
                }
            }
            finally
            {
                // Restores PATH even when an assertion fails, so the fake viewer does not stay
                // first on PATH for later tests.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }
    }
}
