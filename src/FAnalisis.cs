/*
 * Turns a camera feed into a record of shooting practice. It finds the aiming laser's dot in each
 * frame, and finds the new hole a shot leaves by comparing each frame with a reference frame. It
 * keeps a laser trace and a shot position for every shot and replays them later. Frames from a
 * Touchless camera or a host-supplied camera are passed to the window thread and go through
 * ProcesaImagenLaser and ProcesaImagenTiro, which share the pixel arrays m_iFondo and m_iBmp and
 * send each candidate blob through a chain of threshold neurons whose on/off pattern must match a
 * stored list. A timer runs the start, finish and replay steps through flags set by the buttons
 * and the frame handler, while a background worker plays queued sounds and switches the signal
 * light.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using Touchless.Vision.Camera;
using Touchless.Vision.Contracts;
using AnalisisTiro.AddOn.Properties;
using AnalisisTiro.AddOn.Utiles;
namespace AnalisisTiro.AddOn
{
    public partial class FAnalisis : Form, E_Sniper.AddOns.Interfaces.IExtensionForm, E_Sniper.AddOns.Interfaces.ICameraUser
    {
        /// <summary>
        /// The identifier and the menu caption both come from resource strings, so the host sees
        /// whatever the resources hold for them.
        /// </summary>
        public string UID { get { return AnalisisTiro.AddOn.Properties.Resources.FORM_ID; } }

        // This name will be shown on the menu item on E-Sniper
        public string MenuOption { get { return AnalisisTiro.AddOn.Properties.RecursosUI.TTL_FORM; } }

        /// <summary>
        /// Replaces the list of extension camera types; a null argument leaves the list empty.
        /// FAnalisis_Load creates instances of these types, so the list must be set before the form
        /// loads if the cameras are to appear in the camera box.
        /// </summary>
        public void SetExtensionCameras(IEnumerable<Type> cameras)
        {
            m_ExtensionCameras.Clear();
            if (cameras != null)
            {
                foreach (var item in cameras)
                {
                    m_ExtensionCameras.Add(item);
                }
            }
        }

        #region nested struct Impacto
        /// <summary>
        /// A detected hit kept only for painting: Camara_Paint draws a 16-pixel crosshair in color
        /// at the centre of rect.
        /// </summary>
        private struct Impacto
        {
            public Rectangle rect;
            public Color color;
            public Impacto(Rectangle r, Color c)
            {
                rect = r;
                color = c;
            }
        }
        #endregion

        #region propiedades
        /// <summary>
        /// Types handed in by SetExtensionCameras; each is created through its parameterless
        /// constructor when the form loads.
        /// </summary>
        private List<Type> m_ExtensionCameras = new List<Type>();

        /// <summary>
        /// Accepted activation patterns, one character per input neuron in m_lNEntradas order,
        /// loaded from a ';'-separated resource.
        /// </summary>
        private List<string> m_lCorrectos = new List<string>();
        /// <summary>
        /// Input neurons. Their order decides which character of the pattern string each neuron
        /// writes, so reordering or inserting entries invalidates every stored pattern.
        /// </summary>
        private List<NeuronaBase> m_lNEntradas = new List<NeuronaBase>();
        /// <summary>
        /// Expected shot area in pixels, the square of TBCalibre's value; 144 matches the initial
        /// value 12 set in the constructor.
        /// </summary>
        private int m_nTamMedio = 144;
        /// <summary>
        /// Expected laser area, the square of TBLaser's value, given to laser candidates before the
        /// neurons see them.
        /// </summary>
        private int m_nTamMedioLaser = 144;
        private Utiles.ArchivoAnalisis m_Archivo;
        private Utiles.PuntoImpacto m_pImpacto;
        private Utiles.PuntoImpacto m_pImpactoLaser;
        /// <summary>
        /// Frame size. 640 × 480 = 307200, which is the length of m_iFondo and m_iBmp, and every
        /// camera is asked for this size.
        /// </summary>
        private Size m_szBitmap = new Size(640, 480);
        /// <summary>
        /// One int per pixel in Format32bppRgb: red in bits 16–23, green in 8–15, blue in 0–7.
        /// During a session it holds the newest frame; in framing mode it holds the current frame.
        /// </summary>
        private int[] m_iFondo = new int[307200];
        /// <summary>
        /// Pixels of the reference frame. ProcesaImagenTiro overwrites them with the per-channel
        /// difference image, which FillPixelTiro then floods.
        /// </summary>
        private int[] m_iBmp = new int[307200];
        /// <summary>
        /// Laser brightness threshold. FillPixelLaser needs five samples summing to 5 × 250 = 1250,
        /// and ProcesaImagenLaser checks the seed pixel against 250.
        /// </summary>
        private int m_nUmbralLaser = 250;
        /// <summary>
        /// Shot threshold. ProcesaImagenTiro derives 25 + 15 = 40 for seeds and 25 + 5 = 30 for
        /// BMedio; FillPixelTiro derives 4 × 25 = 100 for the flood.
        /// </summary>
        private int m_nUmbral = 25;
        private List<Impacto> m_lTiros = new List<Impacto>();
        /// <summary>
        /// Sound paths and marker strings consumed by BGWSonido_DoWork; every Enqueue and Dequeue
        /// runs between WaitOne and Release on m_sSonido.
        /// </summary>
        private Queue<string> m_qSonidos = new Queue<string>();
        private Semaphore m_sSonido;
        private string m_strIdioma = "en";
        /// <summary>
        /// These bitmaps rotate inside OnImageCapturedBmp. m_bmp and m_bmpFondo hold frames only
        /// during one call, while m_bmpOldFondo is the reference kept between calls.
        /// </summary>
        private Bitmap m_bmp;
        private Bitmap m_bmpFondo;
        private Bitmap m_bmpOldFondo;
        /// <summary>
        /// First captured frame of the session. It is redrawn as the background before each replay
        /// step and saved next to the analysis file.
        /// </summary>
        private Bitmap m_bmpFirstFrame;
        /// <summary>
        /// Commands read by Temporizador_Tick: m_bIniciar selects the start branch and m_bFinalizar
        /// the finish branch.
        /// </summary>
        private bool m_bIniciar;
        private bool m_bFinalizar;
        private bool m_bEncuadrando;
        private bool m_bDisparando;
        private int m_nFrame;
        /// <summary>
        /// Set while a frame is being processed, so frames that arrive meanwhile are dropped.
        /// </summary>
        private bool m_bProcesando;
        private DateTime m_dtCuentaEstabilizar = DateTime.Now;
        /// <summary>
        /// Remaining settling time after a hit, in tenths of a second; while it is non-zero, both
        /// detectors return at once.
        /// </summary>
        private int m_nCuentaEstabilizar;
        /// <summary>
        /// 15 tenths, so detection resumes about 1.5 s after each accepted shot.
        /// </summary>
        private int cCuentaEstabilizar = 15;
        /// <summary>
        /// Border margin in pixels for both scans, copied from TBLaser at session start and raised
        /// to at least 3 where used.
        /// </summary>
        private int m_nAjusteLaser = 12;
        private Color m_cSemaforo = SystemColors.Control;
        /// <summary>
        /// Shots still expected in this session; the session ends when this reaches 0.
        /// </summary>
        private int m_nDisparosDiana;
        /// <summary>
        /// Index into m_Archivo.Tiradas of the shot being recorded or replayed.
        /// </summary>
        private int m_nDisparoActual;
        private int m_nRepFondo;
        private bool m_bTrazando;
        /// <summary>
        /// Replay position within the current shot's laser list; -1 makes PintaRastro draw the
        /// whole list.
        /// </summary>
        private int m_nPosicionActual = -1;
        /// <summary>
        /// Laser centre found in framing mode, or Point.Empty when there is none.
        /// </summary>
        private Point m_pLaser = Point.Empty;
        #endregion

        #region inicializacion del formulario
        
        /// <summary>
        /// Sets the resource culture before any text is read, so TraduceTextos uses the thread's
        /// language; the two-letter language code selects the sound and help folders. Setting
        /// TBCalibre and TBLaser in code does not raise Scroll, and the 144 defaults of the size
        /// fields already equal 12².
        /// </summary>
        public FAnalisis()
        {            
            RecursosUI.Culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            m_strIdioma = System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;
            InitializeComponent();
            TraduceTextos();
            CrearNeuronas();
            CargarPatrones();
            TBCalibre.Value = 12;
            TBLaser.Value = 12;
            // Centres PMarco once, before any resize event.
            PTiro_SizeChanged(null, null);
        }

        private Touchless.Vision.Camera.CameraFrameSource _frameSource;
        /// <summary>
        /// Sound to queue when settling ends after a hit; an empty value means nothing is queued
        /// then.
        /// </summary>
        private String m_strIndicacionDiana = "";

        private void TraduceTextos()
        {
            // Localización de los textos de los controles
            Text = RecursosUI.TTL_FORM;
            OpArchivo.Text = RecursosUI.OP_APLICACION;
            OpNuevo.Text = RecursosUI.OP_NUEVO;
            OpAbrir.Text = RecursosUI.OP_ABRIR;
            OpGuardar.Text = RecursosUI.OP_GUARDAR;
            OpGuardarComo.Text = RecursosUI.OP_GUARDARCOMO;
            OpAyuda.Text = RecursosUI.OP_AYUDA;
            OpAyudaAnalisis.Text = RecursosUI.OP_AYUDAANALISIS;

            LNDisparos.Text = RecursosUI.LAB_NDISPAROS;
            LCalibre.Text = RecursosUI.LAB_CALIBRE;
            LLaser.Text = RecursosUI.LAB_LASER;
            LComentario.Text = RecursosUI.LAB_COMENTARIO;

            LCamara.Text = RecursosUI.LAB_CAMARA;
            BDisparar.ToolTipText = RecursosUI.LAB_DISPARAR;
            BStop.ToolTipText = RecursosUI.LAB_STOP;
            BEncuadre.ToolTipText = RecursosUI.LAB_ENCUADRE;
            BFinEncuadre.ToolTipText = RecursosUI.LAB_FINENCUADRE;

            LFecha.Text = RecursosUI.LAB_FECHA;
            LDisparo.Text = RecursosUI.LAB_DISPARO;
            LVelocidad.Text = RecursosUI.LAB_VELOCIDAD;
            CBRastro.Text = RecursosUI.LAB_RASTRO;
            LComDisparo.Text = RecursosUI.LAB_COMDISPARO;

        }
        private void CargarPatrones()
        {
            // Patrones correctos para las neuronas
            m_lCorrectos.Clear();
            // Patterns are compared as whole strings with Contains, so each entry needs exactly
            // one 0 or 1 per neuron, in list order.
            m_lCorrectos.AddRange(Properties.Resources.ID_PATRONESOK.Split(';'));
        }
        /// <summary>
        /// Builds the twelve inputs in a fixed order: five on TamRelP with cut points 0.27, 0.4,
        /// 3.5 and 8; one on BMedio at 40; five on RelAnchoAlto cut at 0.2, 0.4, 2.5 and 4; and one
        /// on RelCuenta at 0.3. Each candidate therefore yields a 12-character string of 0s and 1s
        /// in this order.
        /// </summary>
        private void CrearNeuronas()
        {
            // Creamos las neuronas de entrada
            NeuronaInferior nTamRelP1 = new NeuronaInferior(0.27, "TamRelP");
            m_lNEntradas.Add(nTamRelP1);
            NeuronaIntervalo nTamRelP2 = new NeuronaIntervalo(0.27, 0.4, "TamRelP");
            m_lNEntradas.Add(nTamRelP2);
            NeuronaIntervalo nTamRelP3 = new NeuronaIntervalo(0.4, 3.5, "TamRelP");
            m_lNEntradas.Add(nTamRelP3);
            NeuronaIntervalo nTamRelP4 = new NeuronaIntervalo(3.5, 8, "TamRelP");
            m_lNEntradas.Add(nTamRelP4);
            NeuronaSuperior nTamRelP5 = new NeuronaSuperior(8, "TamRelP");
            m_lNEntradas.Add(nTamRelP5);
            NeuronaSuperior nBMedio = new NeuronaSuperior(40, "BMedio");
            m_lNEntradas.Add(nBMedio);
            NeuronaInferior nRelAnchoAlto1 = new NeuronaInferior(0.2, "RelAnchoAlto");
            m_lNEntradas.Add(nRelAnchoAlto1);
            NeuronaIntervalo nRelAnchoAlto2 = new NeuronaIntervalo(0.2, 0.4, "RelAnchoAlto");
            m_lNEntradas.Add(nRelAnchoAlto2);
            NeuronaIntervalo nRelAnchoAlto3 = new NeuronaIntervalo(0.4, 2.5, "RelAnchoAlto");
            m_lNEntradas.Add(nRelAnchoAlto3);
            NeuronaIntervalo nRelAnchoAlto4 = new NeuronaIntervalo(2.5, 4, "RelAnchoAlto");
            m_lNEntradas.Add(nRelAnchoAlto4);
            NeuronaSuperior nRelAnchoAlto5 = new NeuronaSuperior(4, "RelAnchoAlto");
            m_lNEntradas.Add(nRelAnchoAlto5);
            NeuronaSuperior nRelCuenta = new NeuronaSuperior(0.3, "RelCuenta");
            m_lNEntradas.Add(nRelCuenta);
        }
        #endregion

        #region utilidades
        [System.Runtime.InteropServices.DllImport("winmm.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern int PlaySound(string wav, uint handle, uint fdwSound);
        private const uint SND_RESOURCE = 0x40004;
        private string PathSonido(string wav)
        {
            // Builds <exe folder>/Sonido/<language>/<wav>; with language "es" and "a.wav" the path
            // ends in Sonido\es\a.wav on Windows.
            return Path.Combine(Path.Combine(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Sonido"), m_strIdioma), wav);
        }
        /// <summary>
        /// Grows the blob around (x, y) in m_iFondo with a stack-based 4-connected flood fill and
        /// adds every accepted pixel to p. It then returns the mean red of up to four reddish
        /// pixels just outside p's bounding box, or 0 if none qualify. A pixel is accepted when
        /// max(green, blue) at the pixel plus at its four diagonal neighbours two pixels away sums
        /// to at least 5 × m_nUmbralLaser. Neighbours outside the image add nothing, so pixels near
        /// the edge need brighter values.
        /// </summary>
        private int FillPixelLaser(int x, int y, Utiles.PuntoImpacto p)
        {
            long nSuma = 0;
            long nCuenta=0;
            int inicio = (x + y * m_szBitmap.Width);
            int pix = 0;
            Stack<int> nstack = new Stack<int>();
            nstack.Push(inicio);
            // Visited map for the fill. A pixel may sit on the stack more than once, but the check
            // made when it is popped keeps it from being added twice.
            BitArray bPix = new BitArray(m_szBitmap.Width * m_szBitmap.Height);
            int nCuenta2 = 0;
            int dosFilas = 2 * m_szBitmap.Width;
            int nUmb = 5*m_nUmbralLaser;
            while (nstack.Count > 0)
            {
                pix = nstack.Pop();
                Point pxy = new Point(pix % m_szBitmap.Width, pix / m_szBitmap.Width);
                int vMedio = (m_iFondo[pix] & 0x00FF0000) >> 16;
                int vMedioMax = Math.Max((m_iFondo[pix] & 0x0000FF00) >> 8, m_iFondo[pix] & 0x000000FF);
                // Each diagonal sample lies two rows and two columns away, and these bounds tests
                // keep the index inside the array. Example: at (1, 5) the X > 1 test fails, so
                // only the two right-hand samples count.
                if ((pxy.X>1)&&(pxy.Y>1))
                {
                    vMedioMax += Math.Max((m_iFondo[pix - dosFilas - 2] & 0x0000FF00) >> 8, m_iFondo[pix - dosFilas - 2] & 0x000000FF);
                }
                if ((pxy.X > 1) && (pxy.Y < m_szBitmap.Height-2))
                {
                    vMedioMax += Math.Max((m_iFondo[pix + dosFilas-2] & 0x0000FF00) >> 8, m_iFondo[pix + dosFilas-2] & 0x000000FF);
                }
                if ((pxy.X < m_szBitmap.Width-2) && (pxy.Y > 1))
                {
                    vMedioMax += Math.Max((m_iFondo[pix - dosFilas + 2] & 0x0000FF00) >> 8, m_iFondo[pix - dosFilas + 2] & 0x000000FF);
                }
                if ((pxy.X < m_szBitmap.Width-2) && (pxy.Y < m_szBitmap.Height - 2))
                {
                    vMedioMax += Math.Max((m_iFondo[pix + dosFilas + 2] & 0x0000FF00) >> 8, m_iFondo[pix + dosFilas + 2] & 0x000000FF);
                }
                if ((!bPix.Get(pix)) && (vMedioMax >= nUmb))
                {
                    bPix.Set(pix, true);
                    nCuenta2++;
                    // More than 2000 pixels is too large for a dot: p is reset to (x, y) and 0 is
                    // returned, which fails the nValido ≥ 100 test in ProcesaImagenLaser.
                    if (nCuenta2 > 2000)
                    {
                        p.Clear(x, y);
                        return 0;
                    }
                    p.NuevoPunto(pxy.X, pxy.Y, vMedio, (m_iFondo[pix] & 0x0000FF00) >> 8, (m_iFondo[pix] & 0x000000FF));
                    // A neighbour is pushed only if it lies inside the image and has not been
                    // visited yet.
                    if ((pxy.X > 0) && (!bPix.Get(pix - 1)))
                        nstack.Push(pix - 1);
                    if ((pxy.Y > 0) && (!bPix.Get(pix - m_szBitmap.Width)))
                        nstack.Push(pix - m_szBitmap.Width);
                    if ((pxy.X + 1 < m_szBitmap.Width) && (!bPix.Get(pix + 1)))
                        nstack.Push(pix + 1);
                    if ((pxy.Y + 1 < m_szBitmap.Height) && (!bPix.Get(pix + m_szBitmap.Width)))
                        nstack.Push(pix + m_szBitmap.Width);
                }
            }
            #region calculo del fondo
            // Samples up to four pixels just outside p.rect near its corners; only samples whose
            // red exceeds both green and blue enter the average.
            int r, g, b;
            if ((p.rect.X - 1 > 1) && (p.rect.Y - 1 > 1))
            {
                pix = p.rect.X - 1 + (p.rect.Y - 1) * m_szBitmap.Width;
                r = (m_iFondo[pix] & 0x00FF0000) >> 16;
                g = (m_iFondo[pix] & 0x0000FF00) >> 8;
                b = (m_iFondo[pix] & 0x000000FF);
                if (r > Math.Max(g, b))
                {
                    nSuma += r;
                    nCuenta++;
                }
            }
            if ((p.rect.X - 1 > 1) && (p.rect.Bottom + 1 < m_szBitmap.Height - 2))
            {
                pix = p.rect.X - 1 + (p.rect.Bottom + 1) * m_szBitmap.Width;
                r = (m_iFondo[pix] & 0x00FF0000) >> 16;
                g = (m_iFondo[pix] & 0x0000FF00) >> 8;
                b = (m_iFondo[pix] & 0x000000FF);
                if (r > Math.Max(g, b))
                {
                    nSuma += r;
                    nCuenta++;
                }
            }
            if ((p.rect.Right + 1 < m_szBitmap.Width - 2) && (p.rect.Y - 1 > 1))
            {
                pix = p.rect.Right + 1 + (p.rect.Y - 1) * m_szBitmap.Width;
                r = (m_iFondo[pix] & 0x00FF0000) >> 16;
                g = (m_iFondo[pix] & 0x0000FF00) >> 8;
                b = (m_iFondo[pix] & 0x000000FF);
                if (r > Math.Max(g, b))
                {
                    nSuma += r;
                    nCuenta++;
                }
            }
            if ((p.rect.X + 1 < m_szBitmap.Width - 2) && (p.rect.Bottom + 1 < m_szBitmap.Height - 2))
            {
                pix = p.rect.X + 1 + (p.rect.Bottom + 1) * m_szBitmap.Width;
                r = (m_iFondo[pix] & 0x00FF0000) >> 16;
                g = (m_iFondo[pix] & 0x0000FF00) >> 8;
                b = (m_iFondo[pix] & 0x000000FF);
                if (r > Math.Max(g, b))
                {
                    nSuma += r;
                    nCuenta++;
                }
            }
            // Example: two qualifying samples with red 120 and 140 give (120 + 140) / 2 = 130.
            if (nCuenta > 0)
                return (int)(nSuma / nCuenta);
            return 0;
            #endregion
        }
        /// <summary>
        /// Searches m_iFondo for the laser dot and leaves the result in m_pImpactoLaser, with
        /// Valoracion set when the dot is accepted. For each window origin it tests 8 pixels along
        /// the row and 8 down the column, at offsets 4 to 11, counting pixels whose red exceeds
        /// green by 50–110 and blue by 20–50. Three such pixels in the row make the pixel at offset
        /// (6, 6) a seed, provided its green or blue reaches m_nUmbralLaser. The seed is flooded,
        /// and the scan stops at the first blob that passes the size, brightness and neuron tests.
        /// </summary>
        private void ProcesaImagenLaser()
        {
            // Cleared first so that an acceptance left from the previous frame never survives a
            // frame that is skipped or finds nothing.
            if (m_pImpactoLaser!=null)
                m_pImpactoLaser.Valoracion = false ;
            // No search happens while the image settles after a shot.
            if (m_nCuentaEstabilizar != 0)
                return;
            Point p= new Point(0,0);
            int nUmb=m_nUmbralLaser;
            // The scan keeps at least 3 pixels of margin, and at least 12 on the right and bottom
            // so that offsets up to 11 stay inside the frame.
            int nSep = Math.Max(m_nAjusteLaser, 3);
            int[] rojos = new int[8];
            int[] verdes = new int[8];
            for (int i = 0; i < 8; i++)
            {
                rojos[i] = 4+i;
                verdes[i] = (4+i)*m_szBitmap.Width;
            }
            // Index offset of the seed pixel: six columns right of and six rows below the window
            // origin.
            int centro = 6 + 6 * m_szBitmap.Width;
            for(int y=nSep;y<m_szBitmap.Height-Math.Max(nSep,12);y++)
            {
                for(int x=nSep;x<m_szBitmap.Width-Math.Max(nSep,12);x++)
                {
                    int inicio = x + (y * m_szBitmap.Width);
                    int cuentaR = 0;
                    int cuentaV = 0;
                    for (int d = 0; d < 8; d++)
                    {
                        int rMax = (m_iFondo[inicio + rojos[d]] & 0x00FF0000) >> 16;
                        int rMed= (m_iFondo[inicio + rojos[d]] & 0x0000FF00) >> 8;
                        int rMin = m_iFondo[inicio + rojos[d]] & 0x000000FF;
                        int vMax = (m_iFondo[inicio + verdes[d]] & 0x00FF0000) >> 16;
                        int vMed = (m_iFondo[inicio + verdes[d]] & 0x0000FF00) >> 8;
                        int vMin = m_iFondo[inicio + verdes[d]] & 0x000000FF;
                        if ((rMax - rMed >= 50) && (rMax-rMed <=110) && (rMax - rMin >= 20) && (rMax-rMin <=50))
                            cuentaR++;
                        if ((vMax - vMed >= 50) && (vMax - vMed <= 110) && (vMax - vMin >= 20) && (vMax - vMin <= 50))
                            cuentaV++;
                        // Once both counts reach 3, later samples cannot change the decision, so
                        // they are skipped; only cuentaR is tested below.
                        if (Math.Min(cuentaR, cuentaV) >= 3)
                            break;
                    }
                    if (cuentaR >= 3)
                    {
                        int vMax = (m_iFondo[inicio + centro] & 0x00FF0000) >> 16;
                        int vMed = (m_iFondo[inicio + centro] & 0x0000FF00) >> 8;
                        int vMin = m_iFondo[inicio + centro] & 0x000000FF;

                        if (Math.Max(vMed,vMin) >= nUmb)
                        {
                            p.X = x + 6;
                            p.Y = y + 6;
                            
                            m_pImpactoLaser = new Utiles.PuntoImpacto(p.X, p.Y, vMax, vMed, vMin);
                            // nValido is the background average returned by FillPixelLaser; 0
                            // means the blob overflowed or had no reddish surround.
                            int nValido = FillPixelLaser(p.X, p.Y, m_pImpactoLaser);
                            // The relative-size test uses the calibre area m_nTamMedio; TamMedio
                            // is set to the laser area only afterwards, for the neurons. Example:
                            // a blob with BMedio 45 and background 120 reaches the neurons only if
                            // its relative size exceeds 0.18.
                            if ((m_pImpactoLaser.BMedio >= 30) && (m_pImpactoLaser.TamRel(m_nTamMedio) > 0.18f) && (nValido >= 100))
                            {
                                m_pImpactoLaser.TamMedio = m_nTamMedioLaser;
                                // Each neuron reads the point through Entrada and adds "1" or "0";
                                // the whole string must equal one stored pattern.
                                string sits = "";
                                foreach (NeuronaBase nBase in m_lNEntradas)
                                {
                                    nBase.Entrada(m_pImpactoLaser);
                                    sits += (nBase.Activa ? "1" : "0");
                                }
                                m_pImpactoLaser.Valoracion = m_lCorrectos.Contains(sits);
                            }
                            else
                                m_pImpactoLaser.Valoracion = false;
                            // The first accepted blob ends the scan. A rejected blob stays in
                            // m_pImpactoLaser with Valoracion false, and the scan goes on.
                            if (m_pImpactoLaser.Valoracion)
                                return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns true if any pixel of rect, used as a flood seed in m_iFondo, grows into a blob
        /// that passes the laser brightness and size tests and matches a stored neuron pattern.
        /// ProcesaImagenTiro calls it on a shot candidate's box so that a laser dot seen as a
        /// change is not taken for a hit. Unlike ProcesaImagenLaser it ignores the background
        /// value, and it can run one flood per pixel of rect, so large boxes cost many fills.
        /// </summary>
        private bool CompruebaLaser(Rectangle rect)
        {
            for (int y = rect.Y; y < rect.Bottom; y++)
            {
                for (int x = rect.X; x < rect.Right; x++)
                {
                    int inicio = x + (y * m_szBitmap.Width);
                    int vMax = (m_iFondo[inicio] & 0x00FF0000) >> 16;
                    int vMed = (m_iFondo[inicio] & 0x0000FF00) >> 8;
                    int vMin = m_iFondo[inicio] & 0x000000FF;
                    Utiles.PuntoImpacto pLaser = new Utiles.PuntoImpacto(x, y, vMax, vMed, vMin);
                    FillPixelLaser(x, y, pLaser);
                    if ((pLaser.BMedio >= 30) && (pLaser.TamRel(m_nTamMedio) > 0.18f))
                    {
                        pLaser.TamMedio = m_nTamMedioLaser;
                        string sits = "";
                        foreach (NeuronaBase nBase in m_lNEntradas)
                        {
                            nBase.Entrada(pLaser);
                            sits += (nBase.Activa ? "1" : "0");
                        }
                        if (m_lCorrectos.Contains(sits))
                            return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Floods the candidate hit in m_iBmp, which holds the difference image at this point, adds
        /// the pixels to p and returns the mean red of reddish samples just outside p.rect. A pixel
        /// is accepted when its four diagonal samples two pixels away add up max(green, blue) to at
        /// least 4 × m_nUmbral, counting only samples whose red does not exceed max(green, blue).
        /// The pixel's own value is not part of the sum.
        /// </summary>
        private int FillPixelTiro(int x, int y, Utiles.PuntoImpacto p)
        {
            int inicio = (x + y * m_szBitmap.Width);
            Stack<int> nstack = new Stack<int>();
            nstack.Push(inicio);
            long nSuma = 0;
            long nCuenta = 0;
            int pix = 0;
            BitArray bPix = new BitArray(m_szBitmap.Width * m_szBitmap.Height);
            int nCuenta2 = 0;
            int dosFilas = 2 * m_szBitmap.Width;
            int nUmb = 4*m_nUmbral;
            while (nstack.Count > 0)
            {
                pix = nstack.Pop();
                Point pxy = new Point(pix % m_szBitmap.Width, pix / m_szBitmap.Width);
                int vMedio = (m_iBmp[pix] & 0x00FF0000) >> 16;
                int vMedioMax = 0;
                if ((pxy.X > 1) && (pxy.Y > 1))
                {
                    int vMedio2 = (m_iBmp[pix - dosFilas - 2] & 0x00FF0000) >> 16;
                    int vMedioMax2 = Math.Max((m_iBmp[pix - dosFilas - 2] & 0x0000FF00) >> 8, m_iBmp[pix - dosFilas - 2] & 0x000000FF);
                    // Red is at most vMedioMax2 here, so Math.Max returns vMedioMax2, and samples
                    // where red dominates add nothing. Example: (r, g, b) = (10, 40, 30) adds 40,
                    // while (60, 40, 30) adds 0.
                    if (vMedio2 <= vMedioMax2)
                        vMedioMax += Math.Max(vMedio2, vMedioMax2);
                }
                if ((pxy.X > 1) && (pxy.Y < m_szBitmap.Height - 2))
                {
                    int vMedio2 = (m_iBmp[pix + dosFilas - 2] & 0x00FF0000) >> 16;
                    int vMedioMax2 = Math.Max((m_iBmp[pix + dosFilas - 2] & 0x0000FF00) >> 8, m_iBmp[pix + dosFilas - 2] & 0x000000FF);
                    if (vMedio2 <= vMedioMax2)
                        vMedioMax += Math.Max(vMedio2, vMedioMax2);
                }
                if ((pxy.X < m_szBitmap.Width - 2) && (pxy.Y > 1))
                {
                    int vMedio2 = (m_iBmp[pix - dosFilas + 2] & 0x00FF0000) >> 16;
                    int vMedioMax2 = Math.Max((m_iBmp[pix - dosFilas + 2] & 0x0000FF00) >> 8, m_iBmp[pix - dosFilas + 2] & 0x000000FF);
                    if (vMedio2 <= vMedioMax2)
                        vMedioMax += Math.Max(vMedio2, vMedioMax2);
                }
                if ((pxy.X < m_szBitmap.Width - 2) && (pxy.Y < m_szBitmap.Height - 2))
                {
                    int vMedio2 = (m_iBmp[pix + dosFilas + 2] & 0x00FF0000) >> 16;
                    int vMedioMax2 = Math.Max((m_iBmp[pix + dosFilas + 2] & 0x0000FF00) >> 8, m_iBmp[pix + dosFilas + 2] & 0x000000FF);
                    if (vMedio2 <= vMedioMax2)
                        vMedioMax += Math.Max(vMedio2, vMedioMax2);
                }
                if ((!bPix.Get(pix))&&(vMedioMax>=nUmb))
                {
                    bPix.Set(pix, true);
                    nCuenta2++;
                    // Blobs over 2000 pixels are discarded: p is reset and 0 is returned.
                    if (nCuenta2 > 2000)
                    {
                        p.Clear(x, y);
                        return 0;
                    }
                    p.NuevoPunto(pxy.X, pxy.Y, vMedio, (m_iBmp[pix] & 0x0000FF00) >> 8, (m_iBmp[pix] & 0x000000FF));
                    if ((pxy.X > 0) && (!bPix.Get(pix - 1)))
                        nstack.Push(pix - 1);
                    if ((pxy.Y > 0) && (!bPix.Get(pix - m_szBitmap.Width)))
                        nstack.Push(pix - m_szBitmap.Width);
                    if ((pxy.X + 1 < m_szBitmap.Width) && (!bPix.Get(pix + 1)))
                        nstack.Push(pix + 1);
                    if ((pxy.Y + 1 < m_szBitmap.Height) && (!bPix.Get(pix + m_szBitmap.Width)))
                        nstack.Push(pix + m_szBitmap.Width);
                }
            }
            #region calculo del fondo
            int r, g, b;
            if ((p.rect.X - 1 > 1) && (p.rect.Y - 1 > 1))
            {
                pix = p.rect.X - 1 + (p.rect.Y - 1) * m_szBitmap.Width;
                r = (m_iBmp[pix] & 0x00FF0000) >> 16;
                g = (m_iBmp[pix] & 0x0000FF00) >> 8;
                b = (m_iBmp[pix] & 0x000000FF);
                if (r > Math.Max(g, b))
                {
                    nSuma += r;
                    nCuenta++;
                }
            }
            if ((p.rect.X - 1 > 1) && (p.rect.Bottom + 1 < m_szBitmap.Height - 2))
            {
                pix = p.rect.X - 1 + (p.rect.Bottom + 1) * m_szBitmap.Width;
                r = (m_iBmp[pix] & 0x00FF0000) >> 16;
                g = (m_iBmp[pix] & 0x0000FF00) >> 8;
                b = (m_iBmp[pix] & 0x000000FF);
                if (r > Math.Max(g, b))
                {
                    nSuma += r;
                    nCuenta++;
                }
            }
            if ((p.rect.Right + 1 < m_szBitmap.Width - 2) && (p.rect.Y - 1 > 1))
            {
                pix = p.rect.Right + 1 + (p.rect.Y - 1) * m_szBitmap.Width;
                r = (m_iBmp[pix] & 0x00FF0000) >> 16;
                g = (m_iBmp[pix] & 0x0000FF00) >> 8;
                b = (m_iBmp[pix] & 0x000000FF);
                if (r > Math.Max(g, b))
                {
                    nSuma += r;
                    nCuenta++;
                }
            }
            if ((p.rect.X + 1 < m_szBitmap.Width - 2) && (p.rect.Bottom + 1 < m_szBitmap.Height - 2))
            {
                pix = p.rect.X + 1 + (p.rect.Bottom + 1) * m_szBitmap.Width;
                r = (m_iBmp[pix] & 0x00FF0000) >> 16;
                g = (m_iBmp[pix] & 0x0000FF00) >> 8;
                b = (m_iBmp[pix] & 0x000000FF);
                if (r > Math.Max(g, b))
                {
                    nSuma += r;
                    nCuenta++;
                }
            }
            // Returns the background average; ProcesaImagenTiro rejects the candidate when this
            // value exceeds 100.
            if (nCuenta>0)
                return (int)(nSuma / nCuenta);
            return 0; 
            #endregion
        }
        /// <summary>
        /// Turns m_iBmp into a difference image against m_iFondo, picks the strongest change as the
        /// shot candidate, then floods, filters and classifies it into m_pImpacto. Each pixel keeps
        /// its absolute per-channel difference unless at least two channels changed by less than
        /// 40, in which case it becomes black. Scoring runs three rows behind the differencing,
        /// over a diagonal cross of 13 pixels weighted 1 to 4 by distance, and the highest score
        /// wins.
        /// </summary>
        private void ProcesaImagenTiro()
        {
            if (m_pImpacto != null)
                m_pImpacto.Valoracion = false;
            if (m_nCuentaEstabilizar != 0)
                return;
            // Uses the same border margin as the laser scan.
            int sepa = Math.Max(m_nAjusteLaser, 3);
            int inicia = sepa + sepa * m_szBitmap.Width;
            int dif=0;
            Point p = new Point(0, 0);
            int dosFilas=(m_szBitmap.Width<<1);
            int tresFilas = 3 * m_szBitmap.Width;
            int mr = 0;
            int mg = 0;
            int mb = 0;
            // Example: with m_nUmbral 25, the pixel three rows up must have some channel
            // difference of at least 40 to be scored.
            int nUmb = m_nUmbral + 15;
            for(int y=sepa;y<m_szBitmap.Height-sepa;y++)
            {
                int yinicia = inicia;
                for(int x=sepa;x<m_szBitmap.Width-sepa;x++)
                {
                    int rnuevo = (m_iBmp[inicia] & 0x00FF0000) >> 16;
                    int gnuevo = (m_iBmp[inicia] & 0x0000FF00) >> 8;
                    int bnuevo = (m_iBmp[inicia] & 0x000000FF);

                    int rfond = (m_iFondo[inicia] & 0x00FF0000) >> 16;
                    int gfond = (m_iFondo[inicia] & 0x0000FF00) >> 8;
                    int bfond = (m_iFondo[inicia] & 0x000000FF);

                    // Example: previous (200, 100, 90) and new (180, 160, 30) give differences
                    // (20, 60, 60); only red is under 40, so the pixel keeps (20, 60, 60). With
                    // new (185, 110, 150) the differences are (15, 10, 60), two are under 40, and
                    // the pixel becomes 0.
                    int rt = rnuevo > rfond ? rnuevo - rfond : rfond - rnuevo;
                    int gt = gnuevo > gfond ? gnuevo - gfond : gfond - gnuevo;
                    int bt = bnuevo > bfond ? bnuevo - bfond : bfond - bnuevo;
                    int nUm = 0;
                    if (rt < 40)
                        nUm++;
                    if (gt < 40)
                        nUm++;
                    if (bt < 40)
                        nUm++;
                    if (nUm >= 2)
                    {
                        rt = 0;
                        gt = 0;
                        bt = 0;
                    }
                    // The difference replaces the reference pixel in place, so after this call
                    // m_iBmp no longer holds the reference.
                    m_iBmp[inicia] = (rt << 16) + (gt << 8) + bt;
                    // The candidate ns lies three rows above the current pixel. Requiring y ≥ sepa
                    // + 6 keeps the cross's top row, y − 6, inside the differenced area, and the
                    // column test keeps ±3 columns inside it.
                    if ((y >= sepa+6)&&(x>=sepa+3)&&(x<m_szBitmap.Width-(sepa+3)))
                    {
                        int ns=inicia-3*m_szBitmap.Width;
                        int vMedioMax = Math.Max(m_iBmp[ns] & 0x000000FF, Math.Max((m_iBmp[ns] & 0x0000FF00) >> 8, (m_iBmp[ns] & 0x00FF0000) >> 16));
                        
                        if (vMedioMax >= nUmb)
                        {
                            #region Cálculo de la puntuación
                            int ns1=ns-1-m_szBitmap.Width;
                            int ns2= ns - 1 + m_szBitmap.Width;
                            int ns3 = ns + 1 - m_szBitmap.Width;
                            int ns4 = ns + 1 + m_szBitmap.Width;
                            int ns5 = ns - 2 - dosFilas;
                            int ns6 = ns - 2 + dosFilas;
                            int ns7 = ns + 2 - dosFilas;
                            int ns8 = ns + 2 + dosFilas;
                            int ns9 = ns - 3 - tresFilas;
                            int ns10 = ns - 3 + tresFilas;
                            int ns11 = ns + 3 - tresFilas;
                            int ns12 = ns + 3 + tresFilas;

                            // Weights: centre 1, the four diagonals at distance 1 weigh 2, at
                            // distance 2 weigh 3, and at distance 3 weigh 4, each applied to the
                            // pixel's largest channel. Example: a centre of 50 with every other
                            // pixel 0 scores 50, while a uniform patch of 50 scores 50 + 400 + 600
                            // + 800 = 1850.
                            int nPuntuacion = 
                                Math.Max(m_iBmp[ns] & 0x000000FF, Math.Max((m_iBmp[ns] & 0x0000FF00) >> 8, (m_iBmp[ns] & 0x00FF0000) >> 16)) +
                                2 * Math.Max(m_iBmp[ns1] & 0x000000FF, Math.Max((m_iBmp[ns1] & 0x0000FF00) >> 8, (m_iBmp[ns1] & 0x00FF0000) >> 16)) +
                                2 * Math.Max(m_iBmp[ns2] & 0x000000FF, Math.Max((m_iBmp[ns2] & 0x0000FF00) >> 8, (m_iBmp[ns2] & 0x00FF0000) >> 16)) +
                                2 * Math.Max(m_iBmp[ns3] & 0x000000FF, Math.Max((m_iBmp[ns3] & 0x0000FF00) >> 8, (m_iBmp[ns3] & 0x00FF0000) >> 16)) +
                                2 * Math.Max(m_iBmp[ns4] & 0x000000FF, Math.Max((m_iBmp[ns4] & 0x0000FF00) >> 8, (m_iBmp[ns4] & 0x00FF0000) >> 16)) +
                                3 * Math.Max(m_iBmp[ns5] & 0x000000FF, Math.Max((m_iBmp[ns5] & 0x0000FF00) >> 8, (m_iBmp[ns5] & 0x00FF0000) >> 16)) +
                                3 * Math.Max(m_iBmp[ns6] & 0x000000FF, Math.Max((m_iBmp[ns6] & 0x0000FF00) >> 8, (m_iBmp[ns6] & 0x00FF0000) >> 16)) +
                                3 * Math.Max(m_iBmp[ns7] & 0x000000FF, Math.Max((m_iBmp[ns7] & 0x0000FF00) >> 8, (m_iBmp[ns7] & 0x00FF0000) >> 16)) +
                                3 * Math.Max(m_iBmp[ns8] & 0x000000FF, Math.Max((m_iBmp[ns8] & 0x0000FF00) >> 8, (m_iBmp[ns8] & 0x00FF0000) >> 16)) +
                                4 * Math.Max(m_iBmp[ns9] & 0x000000FF, Math.Max((m_iBmp[ns9] & 0x0000FF00) >> 8, (m_iBmp[ns9] & 0x00FF0000) >> 16)) +
                                4 * Math.Max(m_iBmp[ns10] & 0x000000FF, Math.Max((m_iBmp[ns10] & 0x0000FF00) >> 8, (m_iBmp[ns10] & 0x00FF0000) >> 16)) +
                                4 * Math.Max(m_iBmp[ns11] & 0x000000FF, Math.Max((m_iBmp[ns11] & 0x0000FF00) >> 8, (m_iBmp[ns11] & 0x00FF0000) >> 16)) +
                                4 * Math.Max(m_iBmp[ns12] & 0x000000FF, Math.Max((m_iBmp[ns12] & 0x0000FF00) >> 8, (m_iBmp[ns12] & 0x00FF0000) >> 16));
                            #endregion
                            // The strict > means the first maximum in scan order wins. If no pixel
                            // qualifies, p stays at (0, 0) with zero colour, and that point is
                            // flooded anyway.
                            if (nPuntuacion > dif)
                            {
                                dif = nPuntuacion;
                                mr = (m_iBmp[ns] & 0x00FF0000) >> 16;
                                mg = (m_iBmp[ns] & 0x0000FF00) >> 8;
                                mb = (m_iBmp[ns] & 0x000000FF);
                                p.X = x;
                                p.Y = y - 3;
                            }
                        }
                    }
                    inicia++;
                }
                // Each row restarts from the saved row start plus one width.
                inicia = yinicia + m_szBitmap.Width;
            }
            m_pImpacto = new Utiles.PuntoImpacto(p.X, p.Y, mr, mg, mb);
            // Floods from the winning pixel; the returned surround average is the last rejection
            // test.
            int nValido = FillPixelTiro(p.X, p.Y, m_pImpacto);
            // Rejected when the blob is dim (BMedio below m_nUmbral + 5), small (relative size at
            // most 0.18), has a bright red surround (above 100), or contains something
            // CompruebaLaser takes for the laser. Only candidates that survive reach the neurons.
            if ((m_pImpacto.BMedio < m_nUmbral + 5) || (m_pImpacto.TamRel(m_nTamMedio) <= 0.18f) || (nValido > 100) || 
                (CompruebaLaser(m_pImpacto.rect)))
                m_pImpacto.Valoracion = false;
            else
            {
                // TamMedio is set before Entrada so that the size neurons compare against the
                // calibre area.
                m_pImpacto.TamMedio = m_nTamMedio;
                string sits = "";
                foreach (NeuronaBase nBase in m_lNEntradas)
                {
                    nBase.Entrada(m_pImpacto);
                    sits += (nBase.Activa ? "1" : "0");
                }
                m_pImpacto.Valoracion = m_lCorrectos.Contains(sits);
            }
        }

        /// <summary>
        /// Stops the live source, chosen by the current selection in CBCamara. An extension camera
        /// is closed and its events released; otherwise the Touchless frame source releases its
        /// events, its camera is disposed and _frameSource becomes null.
        /// </summary>
        private void thrashOldCamera()
        {
            if (CBCamara.SelectedItem is E_Sniper.AddOns.Interfaces.IEsniperCamera)
            {
                ((E_Sniper.AddOns.Interfaces.IEsniperCamera)(CBCamara.SelectedItem)).Close();
                ((E_Sniper.AddOns.Interfaces.IEsniperCamera)(CBCamara.SelectedItem)).ReleaseEvents();
            }
            else if (_frameSource!=null)
            {
                _frameSource.ReleaseEvents();
                _frameSource.Camera.Dispose();
                setFrameSource(null);
            }
        }
        /// <summary>
        /// Assigns the frame source only when it differs; no events are detached and nothing is
        /// disposed here.
        /// </summary>
        private void setFrameSource(CameraFrameSource cameraFrameSource)
        {
            if (_frameSource == cameraFrameSource)
                return;
            _frameSource = cameraFrameSource;
        }
        /// <summary>
        /// Starts shooting capture on the selected camera at 640 × 480 and 10 frames per second,
        /// matching m_szBitmap and the pixel arrays; frames go to OnImageCaptured or
        /// OnImageCapturedBmp. Any exception is shown in a message box, and capture does not start.
        /// </summary>
        private void startCapturing()
        {
            try
            {
                this.m_bmpFondo = null;
                if (CBCamara.SelectedItem is Touchless.Vision.Camera.Camera)
                {
                    Touchless.Vision.Camera.Camera oCamera = (Touchless.Vision.Camera.Camera)CBCamara.SelectedItem;

                    setFrameSource(new CameraFrameSource(oCamera));

                    _frameSource.Camera.CaptureWidth = 640;
                    _frameSource.Camera.CaptureHeight = 480;
                    _frameSource.Camera.Fps = 10;
                    _frameSource.NewFrame += OnImageCaptured;
                    _frameSource.StartFrameCapture();
                }
                else if (CBCamara.SelectedItem is E_Sniper.AddOns.Interfaces.IEsniperCamera)
                {
                    E_Sniper.AddOns.Interfaces.IEsniperCamera oCamera = (E_Sniper.AddOns.Interfaces.IEsniperCamera)CBCamara.SelectedItem;

                    oCamera.Width = 640;
                    oCamera.Height = 480;
                    oCamera.Fps = 10;

                    oCamera.OnNewImage += OnImageCapturedBmp;

                    oCamera.Start();
                }                
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
        /// <summary>
        /// Starts framing with the same camera setup as startCapturing, but frames go to the
        /// laser-only handlers. The Touchless properties dialog opens on a new thread, so
        /// StartFrameCapture runs without waiting for it. For an extension camera the parameter
        /// dialog appears only when NeedsParameters is true, then the configuration dialog, whose
        /// errors are ignored.
        /// </summary>
        private void startEncuadre()
        {
            try
            {
                if (CBCamara.SelectedItem is Touchless.Vision.Camera.Camera)
                {
                    Touchless.Vision.Camera.Camera oCamera = (Touchless.Vision.Camera.Camera)CBCamara.SelectedItem;

                    setFrameSource(new CameraFrameSource(oCamera));

                    _frameSource.Camera.CaptureWidth = 640;
                    _frameSource.Camera.CaptureHeight = 480;
                    _frameSource.Camera.Fps = 10;
                    _frameSource.NewFrame += OnImageLeida;
                    try
                    {
                        new System.Threading.Thread(_frameSource.Camera.ShowPropertiesDialog).Start();
                    }
                    catch { }
                    _frameSource.StartFrameCapture();
                }
                else if (CBCamara.SelectedItem is E_Sniper.AddOns.Interfaces.IEsniperCamera)
                {
                    E_Sniper.AddOns.Interfaces.IEsniperCamera oCamera = (E_Sniper.AddOns.Interfaces.IEsniperCamera)CBCamara.SelectedItem;

                    oCamera.Width = 640;
                    oCamera.Height = 480;
                    oCamera.Fps = 10;

                    oCamera.OnNewImage += OnImageLeidaBmp;

                    if (oCamera.NeedsParameters)
                        oCamera.ShowParameterDialog();

                    try
                    {
                        oCamera.ShowCameraConfiguration();
                    }
                    catch { }

                    oCamera.Start();
                }                
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// Enables or disables the replay and comment controls. With h true and an analysis loaded,
        /// the shot selector runs from 1 to the number of shots (0 to 0 when there are none) and
        /// the date label shows the analysis date; otherwise the selector is pinned to 0.
        /// </summary>
        private void HabilitarArchivo(bool h)
        {
            LFecha.Enabled = h;
            LDisparo.Enabled = h;
            UDDisparo.Enabled = h;
            if (h&&(m_Archivo!=null))
            {
                // Example: with three shots the selector gets Minimum 1, Value 1 and Maximum 3.
                UDDisparo.Minimum = (m_Archivo.Tiradas.Count> 0) ? 1 : 0;
                UDDisparo.Value = UDDisparo.Minimum;
                UDDisparo.Maximum = m_Archivo.Tiradas.Count;
                LFecha.Text = RecursosUI.LAB_FECHA + " " + m_Archivo.Fecha.ToLongDateString();
            }
            else
            {
                UDDisparo.Minimum = 0;
                UDDisparo.Value = UDDisparo.Minimum;
                UDDisparo.Maximum = 0;
            }
            BPlay.Enabled = h;
            LVelocidad.Enabled = h;
            TBVelocidad.Enabled = h;
            LComDisparo.Enabled = h;
            TxtComDisparo.Enabled = h;
            TxtComentario.Enabled = h;
            HSPosicion.Enabled = h;
        }
        #endregion

        #region eventos de controles
        /// <summary>
        /// The slider sets a diameter and the expected area is its square, so 12 gives 144; the
        /// preview circle is then redrawn.
        /// </summary>
        private void TBCalibre_Scroll(object sender, EventArgs e)
        {
            m_nTamMedio = TBCalibre.Value * TBCalibre.Value;
            PCalibre.Invalidate();
        }

        private void PCalibre_Paint(object sender, PaintEventArgs e)
        {
            // Draws a filled circle of the chosen diameter, centred at (24, 24) in the preview
            // box.
            e.Graphics.FillEllipse(Brushes.Black, new Rectangle(24 - TBCalibre.Value / 2, 24 - TBCalibre.Value / 2, TBCalibre.Value, TBCalibre.Value));
        }

        private void TBLaser_Scroll(object sender, EventArgs e)
        {
            // The same square rule applies to the laser: a value of 8 gives 64.
            m_nTamMedioLaser = TBLaser.Value*TBLaser.Value;
            PLaser.Invalidate();
        }

        private void PLaser_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.FillEllipse(Brushes.Black, new Rectangle(24 - TBLaser.Value / 2, 24 - TBLaser.Value / 2, TBLaser.Value, TBLaser.Value));
        }

        /// <summary>
        /// Fills the camera box with the Touchless cameras first, then one new instance of each
        /// extension type, and selects the first entry. Each extension type needs a public
        /// parameterless constructor and must implement the camera interface, or the call or the
        /// cast throws here. Nothing is listed in design mode.
        /// </summary>
        private void FAnalisis_Load(object sender, EventArgs e)
        {
            this.Icon = (Icon)Icon.Clone();

            if (!this.DesignMode)
            {
                CBCamara.Items.Clear();
                foreach (Touchless.Vision.Camera.Camera oCamera in Touchless.Vision.Camera.CameraService.AvailableCameras)
                {
                    CBCamara.Items.Add(oCamera);
                }

                // Cámaras de extensión de E-Sniper
                foreach (var item in m_ExtensionCameras)
                {
                    E_Sniper.AddOns.Interfaces.IEsniperCamera oCamera = (E_Sniper.AddOns.Interfaces.IEsniperCamera)item.GetConstructor(Type.EmptyTypes).Invoke(null);
                    if (oCamera != null)
                        CBCamara.Items.Add(oCamera);
                }
                
                if (CBCamara.Items.Count > 0)
                {
                    CBCamara.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Runs on the background worker until it is cancelled or the final marker arrives, polling
        /// the queue in a loop. Each entry is taken under the semaphore. The green marker switches
        /// the signal light, and any other entry is played with PlaySound and flags 0, which plays
        /// synchronously. Queued sounds therefore play one after another, and a green marker that
        /// follows a sound takes effect only when the sound ends.
        /// </summary>
        private void BGWSonido_DoWork(object sender, DoWorkEventArgs e)
        {
            while (true)
            {
                if (BGWSonido.CancellationPending)
                {
                    e.Cancel = true;
                    return;
                }
                if (m_qSonidos.Count > 0)
                {
                    m_sSonido.WaitOne();
                    string sDir = m_qSonidos.Dequeue();
                    m_sSonido.Release();
                    if (sDir == Properties.Resources.ID_FINAL)
                    {
                        // The final marker disposes the semaphore before the worker ends; the
                        // start branch of Temporizador_Tick creates a new one.
                        m_sSonido.Close();
                        m_sSonido.Dispose();
                        return;
                    }
                    if (sDir == Properties.Resources.ID_VERDE)
                    {
                        m_cSemaforo = Color.Lime;
                        PSemaforo.Invalidate();
                    }
                    else
                        PlaySound(sDir, 0, 0);
                }
            }
        }

        /// <summary>
        /// Runs one of three steps chosen by flags: the start branch for m_bIniciar, the finish
        /// branch for m_bFinalizar, and otherwise one replay step when m_bTrazando is set. The
        /// start and finish branches disable the timer, so each runs once per request. Any
        /// exception is shown, with its inner message when there is one.
        /// </summary>
        private void Temporizador_Tick(object sender, EventArgs e)
        {
            try
            {
                #region iniciar los disparos
                if (m_bIniciar)
                {
                    m_nFrame = 1;
                    m_bIniciar = false;
                    m_bFinalizar = false;
                    m_bTrazando = false;
                    m_bmpFondo = null;
                    m_bmpOldFondo = null;
                    // Disabled at once so the start runs only on the first tick after
                    // BDisparar_Click.
                    Temporizador.Enabled = false;
                    TBCalibre.Enabled = false;
                    TBLaser.Enabled = false;
                    UdNDisparos.Enabled = false;
                    m_bProcesando = false;
                    m_qSonidos.Clear();
                    // Each session gets a fresh semaphore, because the final marker disposes the
                    // previous one.
                    m_sSonido = new Semaphore(1, 1);
                    BGWSonido.RunWorkerAsync();

                    // Fire sound first, then the green marker, so the light turns green only after
                    // the sound finishes.
                    m_sSonido.WaitOne();
                    m_qSonidos.Enqueue(PathSonido(RecursosUI.WAV_FUEGO));
                    m_qSonidos.Enqueue(Properties.Resources.ID_VERDE);
                    m_sSonido.Release();

                    // Settling is cleared so detection starts with the first compared frame; the
                    // laser margin is copied from the slider for the whole session.
                    m_nCuentaEstabilizar = 0;
                    m_nAjusteLaser = TBLaser.Value;
                    m_nRepFondo = 0;
                    m_strIndicacionDiana = "";

                    // A new analysis with one empty shot record, which OnImageCapturedBmp fills in
                    // and extends after each hit.
                    m_Archivo = new AnalisisTiro.AddOn.Utiles.ArchivoAnalisis();
                    m_Archivo.Tiradas.Add(new Utiles.Tirada());
                    HabilitarArchivo(false);
                    m_pLaser = Point.Empty;
                    startCapturing();
                }
                #endregion

                #region finalizar los disparos
                else if (m_bFinalizar)
                {
                    m_bFinalizar = false;
                    m_bDisparando = false;
                    m_bEncuadrando = false;
                    TBCalibre.Enabled = true;
                    TBLaser.Enabled = true;
                    UdNDisparos.Enabled = true;
                    // Releases the camera before queueing the closing sounds; the final marker
                    // stops the sound worker once the finished sound has played.
                    thrashOldCamera();
                    BStop.Enabled = false;
                    Temporizador.Enabled = false;
                    m_cSemaforo = SystemColors.Control;
                    PSemaforo.BackColor = SystemColors.Control;
                    if (m_sSonido != null)
                    {
                        m_sSonido.WaitOne();
                        m_qSonidos.Enqueue(PathSonido(RecursosUI.WAV_TERMINADO));
                        m_qSonidos.Enqueue(Properties.Resources.ID_FINAL);
                        m_sSonido.Release();
                    }
                    m_bProcesando = false;
                    // Zero makes the user choose a shot count before the next session, because
                    // BDisparar_Click refuses 0.
                    UdNDisparos.Value = 0;
                    // Shows the last reference frame and frees it, so the next session starts with
                    // no reference and its first frame becomes one.
                    if (m_bmpOldFondo != null)
                    {
                        Graphics gr = Graphics.FromImage(Camara.Image);
                        gr.DrawImage(m_bmpOldFondo, 0, 0);
                        m_bmpOldFondo.Dispose();
                        m_bmpOldFondo = null;
                    }
                    GC.Collect();
                    Camara.Invalidate();
                    BDisparar.Enabled = true;
                    BEncuadre.Enabled = true;
                    BFinEncuadre.Enabled = false;
                    UDDisparo.Enabled = true;
                    HabilitarArchivo(true);
                    OpGuardar.Enabled =  true;
                    OpGuardarComo.Enabled = true;
                }
                #endregion

                else if (m_bTrazando)
                {
                    // One replay step: advance the position and, while it is inside the trace,
                    // redraw the base image so Camara_Paint draws the trace up to the new
                    // position.
                    m_nPosicionActual++;
                    if (m_nPosicionActual < m_Archivo.Tiradas[m_nDisparoActual].Laser.Count)
                    {
                        Graphics g = Graphics.FromImage(Camara.Image);
                        g.DrawImage(m_bmpFirstFrame, 0, 0);
                        Camara.Invalidate();
                    }
                    else
                    {
                        // At the end the position steps back to the last sample and the playback
                        // controls are restored.
                        m_nPosicionActual--;
                        Temporizador.Enabled = false;
                        BPlay.Enabled = true;
                        BParar.Enabled = false;
                        HSPosicion.Enabled = true;
                    }
                }
            }
            catch (Exception a)
            {
                if (a.InnerException != null)
                    MessageBox.Show(a.Message + "\n" + a.InnerException.Message);
                else
                    MessageBox.Show(a.Message);
            }
        }

        /// <summary>
        /// The panel takes m_cSemaforo on each paint, so other code changes the light by setting
        /// the field and invalidating the panel.
        /// </summary>
        private void PSemaforo_Paint(object sender, PaintEventArgs e)
        {
            PSemaforo.BackColor = m_cSemaforo;
        }

        /// <summary>
        /// Offers to save unsaved work, refuses a shot count of 0 with a five-second balloon, and
        /// ignores the click if the selected Touchless camera is already running. Otherwise it
        /// releases the old camera, prepares a 640 × 480 canvas, clears the drawn hits, sets the
        /// session flags and enables the timer; the start branch runs on the first tick, about a
        /// second later.
        /// </summary>
        private void BDisparar_Click(object sender, EventArgs e)
        {
            if ((m_Archivo != null) && (!m_Archivo.Guardado))
            {
                if (MessageBox.Show(RecursosUI.MSG_GUARDARDATOS, RecursosUI.CAP_AVISO,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk) == DialogResult.Yes)
                    OpGuardar_Click(null, null);
            }
            if (UdNDisparos.Value == 0)
            {
                ToolTip oTip = new ToolTip();
                oTip.IsBalloon = true;
                oTip.ToolTipIcon = ToolTipIcon.Error;
                oTip.ToolTipTitle = RecursosUI.TTL_SELDISPAROS;
                oTip.Show(RecursosUI.MSG_DEFDISPAROS, UdNDisparos, 10, -60, 5000);
                return;
            }

            // Cámara ya en uso
            if (_frameSource!=null && _frameSource.Camera == CBCamara.SelectedItem) return;

            try
            {
                thrashOldCamera();
                if (Camara.Image == null) Camara.Image = new Bitmap(640, 480);

                m_lTiros.Clear();
                Temporizador.Interval = 1000;
                BDisparar.Enabled = false;
                BStop.Enabled = true;
                BEncuadre.Enabled = false;
                BFinEncuadre.Enabled = false;
                m_nDisparosDiana = (int)UdNDisparos.Value;
                m_bIniciar = true;
                m_bEncuadrando = false;
                m_bDisparando = true;
                // -1 so the live trace is drawn whole.
                m_nPosicionActual = -1;
                m_nDisparoActual = 0;
                Temporizador.Enabled = true;
            }
            catch (Exception a)
            {
                if (a.InnerException!=null)
                    MessageBox.Show(a.Message + "\n" + a.InnerException.Message);
                else
                    MessageBox.Show(a.Message);
            }
        }

        /// <summary>
        /// When Fichero is not empty the analysis is serialized over that file and marked saved;
        /// the first-frame image is not written again. Otherwise it falls back to Save As.
        /// </summary>
        private void OpGuardar_Click(object sender, EventArgs e)
        {
            if (m_Archivo.Fichero != "")
            {
                m_Archivo.Guardado = true;
                m_Archivo.Comentario = TxtComentario.Text;
                FileStream f = new FileStream(m_Archivo.Fichero, FileMode.Create);
                BinaryFormatter b = new BinaryFormatter();
                b.Serialize(f, m_Archivo);
                f.Close();
                MessageBox.Show(RecursosUI.MSG_GUARDADO);
            }
            else
                OpGuardarComo_Click(sender, e);
        }

        /// <summary>
        /// Asks for a file name, writes m_bmpFirstFrame next to it as a bitmap, then serializes the
        /// analysis to the chosen file and marks it saved.
        /// </summary>
        private void OpGuardarComo_Click(object sender, EventArgs e)
        {
            SFile.Filter = RecursosUI.FIL_ANALISIS;
            SFile.FileName = "";
            if (SFile.ShowDialog() == DialogResult.OK)
            {
                m_Archivo.Guardado = true;
                m_Archivo.Comentario = TxtComentario.Text;
                m_Archivo.Fichero = SFile.FileName;
                // The image path is the chosen path with its extension replaced by .bmp, so
                // shots.xyz gives shots.bmp. It is stored as a full path inside the analysis, and
                // OpAbrir loads the image from there.
                m_Archivo.Imagen = SFile.FileName.Replace(Path.GetExtension(SFile.FileName), ".bmp");
                // m_bmpFirstFrame must exist here; the first captured frame, OpNuevo or OpAbrir
                // sets it.
                m_bmpFirstFrame.Save(m_Archivo.Imagen);
                FileStream f = new FileStream(SFile.FileName, FileMode.Create);
                BinaryFormatter b = new BinaryFormatter();
                b.Serialize(f, m_Archivo);
                f.Close();
                MessageBox.Show(RecursosUI.MSG_GUARDADO);
            }
        }

        /// <summary>
        /// Requests the finish branch, which runs on the next timer tick about a second later.
        /// </summary>
        private void BStop_Click(object sender, EventArgs e)
        {
            m_bFinalizar = true;
            m_bIniciar = false;
            Temporizador.Interval = 1000;
            Temporizador.Enabled = true;
        }


        /// <summary>
        /// On the camera's thread, hands the frame to tratar on the window's thread, which also paints
        /// it, and returns true; a closed window takes none, and the frame is disposed of. On the window's
        /// thread, returns false.
        /// </summary>
        private bool EnviarAlHiloDeLaVentana(Action<Bitmap> tratar, Bitmap frame)
        {
            if (!InvokeRequired)
                return false;
            try
            {
                // Invoke waits until tratar returns, so frames are handled one at a time on the
                // window thread.
                Invoke(tratar, frame);
            }
            catch (InvalidOperationException)
            {
                frame.Dispose();
            }
            return true;
        }
        /// <summary>
        /// Touchless callback for framing. The bitmap is passed on and then detached from the
        /// Frame, so only the handler's Dispose releases it.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming")]
        public void OnImageLeida(IFrameSource frameSource, Frame frame, double fps)
        {
            OnImageLeidaBmp(frame.Image);
            frame.Image = null;
        }
        /// <summary>
        /// Framing handler. On the window thread it shows the frame, copies its pixels into
        /// m_iFondo, runs the laser search, stores the dot centre in m_pLaser for Camara_Paint and
        /// disposes the frame. No reference frame or shot search is involved, and on any failure
        /// the bits are unlocked if still locked and the frame is dropped.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming")]
        public void OnImageLeidaBmp(Bitmap frame)
        {
            if (EnviarAlHiloDeLaVentana(OnImageLeidaBmp, frame))
                return;
            
            #region Tratamos el frame como laser

            // A frame that arrives while m_bProcesando is set is skipped, and the flag is cleared.
            if (m_bProcesando)
            {
                m_bProcesando = false;
                return;
            }
            m_bProcesando = true;
            BitmapData iBmpFrame = null;
            try
            {
                Graphics gr = Graphics.FromImage(Camara.Image);
                gr.DrawImage(frame, 0, 0);
                gr.Dispose();
                // LockBits with Format32bppRgb gives one int per pixel in the layout the channel
                // masks expect; the rectangle assumes a 640 × 480 frame.
                iBmpFrame = frame.LockBits(new Rectangle(0, 0, m_szBitmap.Width, m_szBitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppRgb);
                Marshal.Copy(iBmpFrame.Scan0, m_iFondo, 0, m_szBitmap.Width * m_szBitmap.Height);

                ProcesaImagenLaser();
                frame.UnlockBits(iBmpFrame);
                iBmpFrame = null;
                // Centro is truncated to whole pixels for drawing.
                if ((m_pImpactoLaser != null) && (m_pImpactoLaser.Valoracion))
                    this.m_pLaser = new Point((int)m_pImpactoLaser.Centro.X, (int)m_pImpactoLaser.Centro.Y);
                else
                    this.m_pLaser = Point.Empty;
                frame.Dispose();
                Camara.Invalidate();
            }
            catch
            {
                try
                {
                    if ((frame != null) && (iBmpFrame != null))
                    {
                        frame.UnlockBits(iBmpFrame);
                        iBmpFrame = null;
                    }
                }
                catch
                {
                }
                finally
                {
                    frame = null;
                }
            }            
            m_bProcesando = false;
            #endregion
        }
        /// <summary>
        /// Touchless callback for shooting, with the same hand-off as OnImageLeida.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming")]
        public void OnImageCaptured(IFrameSource frameSource, Frame frame, double fps)
        {
            OnImageCapturedBmp(frame.Image);
            frame.Image = null;
        }
        /// <summary>
        /// Shooting handler. The first frame becomes the reference and the replay background. Each
        /// later frame is compared with the reference: the laser is searched in the new frame and
        /// added to the current shot's trace, then ProcesaImagenTiro looks for a new hole. An
        /// accepted hole records the shot, makes the new frame the reference and starts the
        /// settling delay. Otherwise the reference is kept, except while settling, when it follows
        /// each new frame.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming")]
        public void OnImageCapturedBmp(Bitmap frame)
        {
            if (EnviarAlHiloDeLaVentana(OnImageCapturedBmp, frame))
                return;
            if (m_bProcesando)
            {
                // Frames that arrive while another is being processed are disposed unprocessed.
                frame.Dispose();
                return;
            }
            m_bProcesando = true;
            m_bmp = frame;
            bool bMostrarFondo = true;
            BitmapData iBmpFondo = null;
            BitmapData iBmp = null;
            Bitmap bmpFondoLaser = null;
            // First frame of the session: it is cloned into m_bmpFirstFrame, kept as the reference
            // and shown, and nothing is analysed.
            if (m_bmpOldFondo == null)
            {
                m_bmpFirstFrame = (Bitmap)frame.Clone();
                m_bmpOldFondo = m_bmp;
                Graphics gr = Graphics.FromImage(Camara.Image);
                gr.DrawImage(m_bmpOldFondo, 0, 0);
                gr.Dispose();
                Camara.Invalidate();
                m_nFrame++;
                m_bProcesando = false;
                return;
            }
            try
            {
                Graphics gr = null;
                // After the swap, m_bmpFondo is the new frame and m_bmp is the reference.
                // bmpFondoLaser is an untouched copy of the reference, because the reference
                // bitmap is overwritten with the difference image below.
                m_bmpFondo = m_bmp;
                m_bmp = m_bmpOldFondo;
                bmpFondoLaser = (Bitmap)(m_bmpOldFondo.Clone());
                m_szBitmap = new Size(640, 480);
                iBmpFondo = m_bmpFondo.LockBits(new Rectangle(0, 0, m_szBitmap.Width, m_szBitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppRgb);
                iBmp = m_bmp.LockBits(new Rectangle(0, 0, m_szBitmap.Width, m_szBitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppRgb);
                // m_iBmp receives the reference and m_iFondo the new frame, which are the two
                // inputs ProcesaImagenTiro compares.
                Marshal.Copy(iBmp.Scan0, m_iBmp, 0, m_szBitmap.Width * m_szBitmap.Height);
                Marshal.Copy(iBmpFondo.Scan0, m_iFondo, 0, m_szBitmap.Width * m_szBitmap.Height);

                ProcesaImagenLaser();
                if ((m_pImpactoLaser != null) && (m_pImpactoLaser.Valoracion))
                {
                    // From the first laser sighting on, the trace stores one entry per processed
                    // frame. A 0 marks a frame without a dot, which keeps positions aligned with
                    // time and lets PintaRastro skip them; frames before the first sighting add
                    // nothing.
                    m_Archivo.Tiradas[m_nDisparoActual].Laser.Add(m_pImpactoLaser.UCentro);
                    bMostrarFondo = true;
                }
                else if (m_Archivo.Tiradas[m_nDisparoActual].Laser.Count>0)
                    m_Archivo.Tiradas[m_nDisparoActual].Laser.Add(0);

                ProcesaImagenTiro();

                // Writes the difference image into the reference bitmap before unlocking it; that
                // bitmap is disposed later without being shown.
                Marshal.Copy(m_iBmp, 0, iBmp.Scan0, m_szBitmap.Width * m_szBitmap.Height);
                m_bmpFondo.UnlockBits(iBmpFondo);
                iBmpFondo = null;
                m_bmp.UnlockBits(iBmp);
                iBmp = null;
                // The new frame becomes the reference, and m_bmpFondo now refers to the difference
                // bitmap.
                m_bmpOldFondo = m_bmpFondo;
                m_bmpFondo = m_bmp;
                m_bmp = null;
                if (m_pImpacto.Valoracion)
                {
                    Rectangle rect = m_pImpacto.rect;
                    m_lTiros.Add(new Impacto(rect, Color.Red));
                    m_cSemaforo = Color.Red;
                    // The shot position is stored as UCentro, and m_nDisparoActual moves on to the
                    // next record.
                    m_Archivo.Tiradas[m_nDisparoActual].Disparo = m_pImpacto.UCentro;
                    m_nDisparoActual++;

                    // Starts the 1.5 s settling period and queues the accepted sound; the fire cue
                    // waits in m_strIndicacionDiana until settling ends.
                    m_nCuentaEstabilizar = cCuentaEstabilizar;    
                    m_dtCuentaEstabilizar = DateTime.Now;
                    m_sSonido.WaitOne();
                    m_qSonidos.Enqueue(PathSonido(RecursosUI.WAV_VALE));
                    m_sSonido.Release();

                    m_strIndicacionDiana = PathSonido(RecursosUI.WAV_FUEGO);
                    m_nDisparosDiana--;
                    // After the last shot, m_bFinalizar is set and the method returns without
                    // clearing m_bProcesando. Later frames are therefore disposed unprocessed
                    // until the finish branch clears the flag; Camara_Paint starts the timer for
                    // that branch.
                    if (m_nDisparosDiana <= 0)
                    {
                        m_bFinalizar = true;
                        m_bmpFondo.Dispose();
                        m_bmpFondo = null;
                        gr = Graphics.FromImage(Camara.Image);
                        gr.DrawImage(m_bmpOldFondo, 0, 0);
                        gr.Dispose();
                        Camara.Invalidate();
                        bmpFondoLaser.Dispose();
                        return;
                    }
                    // A new empty record for the next shot.
                    m_Archivo.Tiradas.Add(new Utiles.Tirada());
                    m_bmpFondo.Dispose();
                    m_bmpFondo = null;
                    gr = Graphics.FromImage(Camara.Image);
                    gr.DrawImage(m_bmpOldFondo, 0, 0);
                    gr.Dispose();
                    Camara.Invalidate();
                    bmpFondoLaser.Dispose();
                }
                else
                {
                    if (m_nCuentaEstabilizar > 0)
                    {
                        TimeSpan ts = DateTime.Now.Subtract(m_dtCuentaEstabilizar);
                        // Example: 1.6 s after the hit, (1 · 1000 + 600) / 100 = 16 ≥ 15, so
                        // settling ends, the fire sound and the green light are queued once and
                        // the cue is cleared.
                        if ((ts.Seconds * 1000 + ts.Milliseconds) / 100 >= m_nCuentaEstabilizar)
                        {
                            m_nCuentaEstabilizar = 0;
                            if (m_strIndicacionDiana != "")
                            {
                                m_sSonido.WaitOne();
                                m_qSonidos.Enqueue(m_strIndicacionDiana);
                                m_qSonidos.Enqueue(Properties.Resources.ID_VERDE);
                                m_sSonido.Release();
                                m_strIndicacionDiana = "";
                            }
                            Camara.Invalidate();
                        }
                        // While settling, the copy is dropped and the new frame stays the
                        // reference, so the reference follows the target as it steadies.
                        bmpFondoLaser.Dispose();
                    }
                    else
                    {
                        if (bMostrarFondo)
                        {
                            gr = Graphics.FromImage(Camara.Image);
                            gr.DrawImage(m_bmpOldFondo, 0, 0);
                            gr.Dispose();
                            Camara.Invalidate();
                        }
                        // Outside settling, the new frame is discarded and the untouched copy of
                        // the old reference takes its place, so every frame is compared with the
                        // same reference until a hit.
                        m_bmpOldFondo.Dispose();
                        m_bmpOldFondo = bmpFondoLaser;
                    }
                    m_bmpFondo.Dispose();
                    m_bmpFondo = null;
                }
            }
            catch (Exception)
            {
                // On failure the locks are released, both working bitmaps are disposed and the
                // copy of the old reference is restored, so the next frame is compared against it
                // again.
                try
                {
                    if (m_bmpFondo != null)
                    {
                        if (iBmpFondo != null)
                        {
                            m_bmpFondo.UnlockBits(iBmpFondo);
                            iBmpFondo = null;
                        }
                        m_bmpFondo.Dispose();
                    }
                    if (m_bmp != null)
                    {
                        if (iBmp != null)
                        {
                            m_bmp.UnlockBits(iBmp);
                            iBmp = null;
                        }
                        m_bmp.Dispose();
                    }
                    m_bmpOldFondo = bmpFondoLaser;
                    bmpFondoLaser = null;
                }
                catch
                {
                }
                finally
                {
                    m_bmpFondo = null;
                    m_bmp = null;
                }
            }
            m_nFrame++;
            m_bProcesando = false;
        }
        #region metodos de encuadre y trazado
        /// <summary>
        /// Takes X from the upper 16 bits and Y from the lower 16, so 0x00640032 gives (100, 50).
        /// </summary>
        private Point DecodePoint(uint p)
        {
            return new Point((int)(p >> 16), (int)(p & 0xFFFF));
        }
        /// <summary>
        /// Draws the laser trace of shot tiro up to the replay position, or all of it when the
        /// position is negative. With CBRastro checked, it joins the non-zero samples with a
        /// translucent red line starting at the first sample; otherwise it finds the last non-zero
        /// sample. A 16-pixel red dot marks the final point reached.
        /// </summary>
        private void PintaRastro(int tiro, Graphics gr)
        {
            Point pFin = Point.Empty;
            if ((m_Archivo != null) && (m_Archivo.Tiradas.Count > tiro) && (m_Archivo.Tiradas[tiro].Laser.Count > 0))
            {
                // Example: position 4 limits drawing to samples 0 to 4.
                int nLimite = (m_nPosicionActual < 0) ? m_Archivo.Tiradas[tiro].Laser.Count : m_nPosicionActual +1;
                if (CBRastro.Checked)
                {
                    Pen p = new Pen(Color.FromArgb(128, Color.Red), 3);
                    // Laser[0] is never 0, because zeros are appended only after a first sighting.
                    Point pInicio = DecodePoint(m_Archivo.Tiradas[tiro].Laser[0]);
                    for (int i = 1; i < nLimite; i++)
                    {
                        if (m_Archivo.Tiradas[tiro].Laser[i] != 0)
                        {
                            pFin = DecodePoint(m_Archivo.Tiradas[tiro].Laser[i]);
                            gr.DrawLine(p, pInicio, pFin);
                            pInicio = pFin;
                        }
                    }
                    p.Dispose();
                }
                else
                {
                    // Example: with samples [A, 0, B, 0] and no position, the backward search
                    // skips index 3 and stops at B.
                    for (int i = nLimite - 1; i >= 0; i--)
                    {
                        if (m_Archivo.Tiradas[tiro].Laser[i] != 0)
                        {
                            pFin = DecodePoint(m_Archivo.Tiradas[tiro].Laser[i]);
                            break;
                        }
                    }
                }
                // When the line is drawn from a single sample, pFin stays empty and no dot is
                // drawn.
                if (pFin != Point.Empty)
                {
                    Rectangle rLaser = new Rectangle(pFin.X - 8, pFin.Y - 8, 16, 16);
                    gr.FillEllipse(Brushes.Red, rLaser);
                }
            }
        }
        #endregion
        /// <summary>
        /// Draws the overlays for three modes. In framing it draws the laser dot. During and right
        /// after shooting it draws every hit as a crosshair plus the current trace. In replay it
        /// draws the trace up to the current position and, at the last sample, the recorded shot as
        /// a filled crosshair. Paint also starts the finish timer when m_bFinalizar is set, because
        /// the frame handler only sets the flag.
        /// </summary>
        private void Camara_Paint(object sender, PaintEventArgs e)
        {
            try
            {
                if (!m_bEncuadrando)
                {
                    if (!m_bTrazando)
                    {
                        PSemaforo.BackColor = m_cSemaforo;
                        PSemaforo.Invalidate();
                        SmoothingMode oSave = e.Graphics.SmoothingMode;
                        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        foreach (Impacto i in m_lTiros)
                        {
                            // Each hit's box is replaced by a 16-pixel square around its centre.
                            Rectangle rect = new Rectangle((i.rect.Right + i.rect.Left) / 2 - 8, (i.rect.Bottom + i.rect.Top) / 2 - 8, 16, 16);
                            Pen pBurda = new Pen(i.color);
                            Pen pFina = new Pen(i.color, 3);
                            e.Graphics.DrawEllipse(pFina, rect);
                            e.Graphics.DrawLine(pBurda, (rect.Left + rect.Right) / 2, rect.Top - 3, (rect.Left + rect.Right) / 2, rect.Bottom + 3);
                            e.Graphics.DrawLine(pBurda, rect.Left - 3, (rect.Top + rect.Bottom) / 2, rect.Right + 3, (rect.Top + rect.Bottom) / 2);
                            pBurda.Dispose();
                            pFina.Dispose();
                        }
                        PintaRastro(m_nDisparoActual, e.Graphics);
                        e.Graphics.SmoothingMode = oSave;
                        if (m_bFinalizar)
                        {
                            Temporizador.Interval = 1000;
                            Temporizador.Enabled = true;
                        }
                        // When no session is running, this paint switches to replay mode, so later
                        // paints draw the selected shot instead of the live hits.
                        m_bTrazando = !m_bDisparando;
                    }
                    else
                    {
                        SmoothingMode s = e.Graphics.SmoothingMode;
                        PintaRastro(m_nDisparoActual, e.Graphics);
                        // The shot mark appears only once replay reaches the last trace sample.
                        if (m_nPosicionActual >= m_Archivo.Tiradas[m_nDisparoActual].Laser.Count - 1)
                        {
                            Point pImpacto = DecodePoint(m_Archivo.Tiradas[m_nDisparoActual].Disparo);
                            Impacto iDisparo = new Impacto(new Rectangle(pImpacto.X - 8, pImpacto.Y - 8, 16, 16), Color.Azure);
                            Rectangle rect = new Rectangle((iDisparo.rect.Right + iDisparo.rect.Left) / 2 - 8, (iDisparo.rect.Bottom + iDisparo.rect.Top) / 2 - 8, 16, 16);
                            Pen pBurda = new Pen(iDisparo.color);
                            Pen pFina = new Pen(iDisparo.color, 3);
                            e.Graphics.FillEllipse(Brushes.Black, rect);
                            e.Graphics.DrawEllipse(pFina, rect);
                            e.Graphics.DrawLine(pBurda, (rect.Left + rect.Right) / 2, rect.Top - 3, (rect.Left + rect.Right) / 2, rect.Bottom + 3);
                            e.Graphics.DrawLine(pBurda, rect.Left - 3, (rect.Top + rect.Bottom) / 2, rect.Right + 3, (rect.Top + rect.Bottom) / 2);
                            pBurda.Dispose();
                            pFina.Dispose();
                        }
                        e.Graphics.SmoothingMode = s;
                    }
                }
                else
                {
                    SmoothingMode s = e.Graphics.SmoothingMode;
                    if (m_pLaser != Point.Empty)
                    {
                        Rectangle rLaser = new Rectangle(m_pLaser.X - 8, m_pLaser.Y - 8, 16, 16);
                        e.Graphics.FillEllipse(Brushes.Red, rLaser);
                    }
                    e.Graphics.SmoothingMode = s;
                }
            }
            catch (Exception)
            {
                // Even when drawing fails, a pending finish still gets its timer.
                if (m_bFinalizar)
                {
                    Temporizador.Interval = 1000;
                    Temporizador.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Offers to save, then drops the analysis and shows a blank 640 × 480 canvas, which also
        /// serves as the replay background.
        /// </summary>
        private void OpNuevo_Click(object sender, EventArgs e)
        {
            if ((m_Archivo != null) && (!m_Archivo.Guardado))
            {
                if (MessageBox.Show(RecursosUI.MSG_GUARDARDATOS, RecursosUI.CAP_AVISO,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                    OpGuardar_Click(sender, e);
            }
            m_Archivo = null;
            m_bmpFirstFrame = new Bitmap(640, 480);
            HabilitarArchivo(false);
            m_bTrazando = true;
            TxtComentario.Text = "";
            TxtComDisparo.Text = "";
            Camara.Image = m_bmpFirstFrame;
            Camara.Invalidate();
        }

        /// <summary>
        /// Deserializes an analysis through the EnlaceArchivoAnalisis binder, loads its image from
        /// the stored path and selects the first shot for replay. On failure the stream is closed
        /// and the message is shown.
        /// </summary>
        private void OpAbrir_Click(object sender, EventArgs e)
        {
            if ((m_Archivo != null) && (!m_Archivo.Guardado))
            {
                if (MessageBox.Show(RecursosUI.MSG_GUARDARDATOS, RecursosUI.CAP_AVISO,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                    OpGuardar_Click(sender, e);
            }
            OFile.Filter = RecursosUI.FIL_ANALISIS;
            if (OFile.ShowDialog() == DialogResult.OK)
            {
                FileStream f = null;
                try
                {
                    f = new FileStream(OFile.FileName, FileMode.Open);
                    BinaryFormatter b = new BinaryFormatter();
                    b.Binder = new Utiles.EnlaceArchivoAnalisis();
                    m_Archivo = (Utiles.ArchivoAnalisis)b.Deserialize(f);
                    f.Close();
                    f = null;
                    TxtComentario.Text = m_Archivo.Comentario;
                    m_bmpFirstFrame = new Bitmap(m_Archivo.Imagen);
                    Camara.Image = m_bmpFirstFrame;
                    Camara.Invalidate();
                    m_nDisparoActual = 0;
                    HabilitarArchivo(true);
                    // Tiradas[0] is read directly, so an analysis with no shots throws here and
                    // the catch reports it.
                    TxtComDisparo.Text = m_Archivo.Tiradas[m_nDisparoActual].Comentario;
                    OpGuardar.Enabled = true;
                    OpGuardarComo.Enabled = true;
                    m_bTrazando = true;
                }
                catch (Exception a)
                {
                    if (f != null) f.Close();
                    MessageBox.Show(a.Message);
                }
            }
        }

        /// <summary>
        /// Switches to framing, where the laser dot is searched for and shown in every frame
        /// without being recorded. Settling is cleared so ProcesaImagenLaser does not skip frames.
        /// The click is ignored when the selected Touchless camera is already running.
        /// </summary>
        private void BEncuadre_Click(object sender, EventArgs e)
        {
            // Cámara ya en uso
            if (_frameSource!= null && _frameSource.Camera == CBCamara.SelectedItem) return;
            try
            {
                BEncuadre.Enabled = false;
                BDisparar.Enabled = false;
                BFinEncuadre.Enabled = true;
                BStop.Enabled = false;
                m_bEncuadrando = true;
                m_pLaser = Point.Empty;
                if (Camara.Image == null) Camara.Image = new Bitmap(640, 480);
                Camara.Invalidate();
                m_nCuentaEstabilizar = 0;
                m_bmpFondo = null;
                thrashOldCamera();
                startEncuadre();
            }
            catch (Exception a)
            {
                if (a.InnerException!=null)
                    MessageBox.Show(a.InnerException.Message);
                else
                    MessageBox.Show(a.Message);
            }
        }

        /// <summary>
        /// Leaves framing and releases the camera; the framing flag is cleared only after
        /// thrashOldCamera.
        /// </summary>
        private void BFinEncuadre_Click(object sender, EventArgs e)
        {
            try
            {
                m_pLaser = Point.Empty;
                Camara.Invalidate();
                BFinEncuadre.Enabled = false;
                BEncuadre.Enabled = true;
                BDisparar.Enabled = true;
                thrashOldCamera();
                m_bEncuadrando = false;
            }
            catch (Exception a)
            {
                MessageBox.Show(a.Message);
            }
        }

        /// <summary>
        /// Starts replay of the selected shot from position 0. The tick interval is 100 × (6 −
        /// speed) ms, so speed 1 steps every 500 ms and speed 5 every 100 ms.
        /// </summary>
        private void BPlay_Click(object sender, EventArgs e)
        {
            BPlay.Enabled = false;
            BParar.Enabled = true;
            HSPosicion.Enabled = false;
            // UDDisparo counts from 1 and Tiradas from 0.
            m_nDisparoActual = (int)UDDisparo.Value - 1;
            m_nPosicionActual = 0;
            HSPosicion.Value = 0;
            Temporizador.Interval = 100 * (6 - TBVelocidad.Value);
            Graphics g = Graphics.FromImage(Camara.Image);
            g.DrawImage(m_bmpFirstFrame, 0, 0);
            Camara.Invalidate();
            Temporizador.Enabled = true;
        }

        /// <summary>
        /// Selecting shot n shows the comment of record n − 1 and sizes the position bar to the
        /// trace length, with a maximum of 0 for an empty trace.
        /// </summary>
        private void UDDisparo_ValueChanged(object sender, EventArgs e)
        {
            if ((m_Archivo!=null)&&((int)UDDisparo.Value>0)&&(m_Archivo.Tiradas.Count>(int)UDDisparo.Value-1))
            {
                m_nDisparoActual = (int)UDDisparo.Value - 1;
                TxtComDisparo.Text = m_Archivo.Tiradas[m_nDisparoActual].Comentario;
                HSPosicion.Minimum = 0;
                HSPosicion.Maximum = Math.Max(m_Archivo.Tiradas[m_nDisparoActual].Laser.Count - 1, 0);
                HSPosicion.Value = 0;
            }
        }

        /// <summary>
        /// Moving the bar sets the replay position and redraws the base image; Camara_Paint then
        /// draws the trace up to that position.
        /// </summary>
        private void HSPosicion_ValueChanged(object sender, EventArgs e)
        {
            if (m_bmpFirstFrame != null)
            {
                m_nPosicionActual = HSPosicion.Value;
                Graphics g = Graphics.FromImage(Camara.Image);
                g.DrawImage(m_bmpFirstFrame, 0, 0);
                Camara.Invalidate();
            }
        }

        /// <summary>
        /// Edits go straight into the current shot's record and mark the analysis unsaved.
        /// </summary>
        private void TxtComDisparo_TextChanged(object sender, EventArgs e)
        {
            if ((m_Archivo != null) && (m_Archivo.Tiradas.Count > m_nDisparoActual))
            {
                m_Archivo.Tiradas[m_nDisparoActual].Comentario = TxtComDisparo.Text;
                m_Archivo.Guardado = false;
            }
        }

        private void TxtComentario_TextChanged(object sender, EventArgs e)
        {
            if (m_Archivo!=null)
            {
                m_Archivo.Comentario = TxtComentario.Text;
                m_Archivo.Guardado = false;
            }
        }

        /// <summary>
        /// Stops replay where it is and moves the bar to that position.
        /// </summary>
        private void BParar_Click(object sender, EventArgs e)
        {
            Temporizador.Enabled = false;
            BPlay.Enabled = true;
            BParar.Enabled = false;
            HSPosicion.Enabled = true;
            HSPosicion.Value = m_nPosicionActual;
        }

        /// <summary>
        /// Opens the help PDF from &lt;exe folder&gt;/Ayuda/&lt;language&gt;.
        /// </summary>
        private void OpAyudaAnalisis_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            p.StartInfo.FileName = Path.Combine(Path.Combine(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Ayuda"), m_strIdioma), "AnalisisTiro.AddOn.pdf");
            // Mono's shell execute hands no document to a viewer: there xdg-open opens it.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                p.StartInfo.Arguments = "\"" + p.StartInfo.FileName + "\"";
                p.StartInfo.FileName = "xdg-open";
            }
            p.Start();
        }
        #endregion

        /// <summary>
        /// Keeps PMarco centred in PTiro; for example, a client width of 800 and a frame width of
        /// 640 give a left edge of 80.
        /// </summary>
        private void PTiro_SizeChanged(object sender, EventArgs e)
        {
            PMarco.Left = (PTiro.ClientSize.Width - PMarco.Width) / 2;
            PMarco.Top = (PTiro.ClientSize.Height - PMarco.Height) / 2;
        }
    }
}
