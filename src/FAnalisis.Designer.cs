namespace AnalisisTiro.AddOn
{
    partial class FAnalisis
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de Windows Forms

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FAnalisis));
            this.PControles = new System.Windows.Forms.Panel();
            this.TxtComentario = new System.Windows.Forms.TextBox();
            this.LComentario = new System.Windows.Forms.Label();
            this.LLaser = new System.Windows.Forms.Label();
            this.PLaser = new System.Windows.Forms.Panel();
            this.TBLaser = new System.Windows.Forms.TrackBar();
            this.LCalibre = new System.Windows.Forms.Label();
            this.UdNDisparos = new System.Windows.Forms.NumericUpDown();
            this.LNDisparos = new System.Windows.Forms.Label();
            this.PCalibre = new System.Windows.Forms.Panel();
            this.TBCalibre = new System.Windows.Forms.TrackBar();
            this.Temporizador = new System.Windows.Forms.Timer(this.components);
            this.BGWSonido = new System.ComponentModel.BackgroundWorker();
            this.MenuAnalisis = new System.Windows.Forms.MenuStrip();
            this.OpArchivo = new System.Windows.Forms.ToolStripMenuItem();
            this.OpNuevo = new System.Windows.Forms.ToolStripMenuItem();
            this.OpAbrir = new System.Windows.Forms.ToolStripMenuItem();
            this.OpGuardar = new System.Windows.Forms.ToolStripMenuItem();
            this.OpGuardarComo = new System.Windows.Forms.ToolStripMenuItem();
            this.OpAyuda = new System.Windows.Forms.ToolStripMenuItem();
            this.OpAyudaAnalisis = new System.Windows.Forms.ToolStripMenuItem();
            this.OFile = new System.Windows.Forms.OpenFileDialog();
            this.SFile = new System.Windows.Forms.SaveFileDialog();
            this.PLateral = new System.Windows.Forms.Panel();
            this.BParar = new System.Windows.Forms.Button();
            this.TxtComDisparo = new System.Windows.Forms.TextBox();
            this.LComDisparo = new System.Windows.Forms.Label();
            this.CBRastro = new System.Windows.Forms.CheckBox();
            this.LVelocidad = new System.Windows.Forms.Label();
            this.TBVelocidad = new System.Windows.Forms.TrackBar();
            this.BPlay = new System.Windows.Forms.Button();
            this.UDDisparo = new System.Windows.Forms.NumericUpDown();
            this.LDisparo = new System.Windows.Forms.Label();
            this.LFecha = new System.Windows.Forms.Label();
            this.PSemaforo = new System.Windows.Forms.Panel();
            this.PTiro = new System.Windows.Forms.Panel();
            this.HSPosicion = new System.Windows.Forms.HScrollBar();
            this.PMarco = new System.Windows.Forms.Panel();
            this.Camara = new System.Windows.Forms.PictureBox();
            this.TSCamara = new System.Windows.Forms.ToolStrip();
            this.LCamara = new System.Windows.Forms.ToolStripLabel();
            this.CBCamara = new System.Windows.Forms.ToolStripComboBox();
            this.BEncuadre = new System.Windows.Forms.ToolStripButton();
            this.BFinEncuadre = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.BDisparar = new System.Windows.Forms.ToolStripButton();
            this.BStop = new System.Windows.Forms.ToolStripButton();
            this.PControles.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TBLaser)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.UdNDisparos)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TBCalibre)).BeginInit();
            this.MenuAnalisis.SuspendLayout();
            this.PLateral.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TBVelocidad)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.UDDisparo)).BeginInit();
            this.PTiro.SuspendLayout();
            this.PMarco.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Camara)).BeginInit();
            this.TSCamara.SuspendLayout();
            this.SuspendLayout();
            // 
            // PControles
            // 
            this.PControles.Controls.Add(this.TxtComentario);
            this.PControles.Controls.Add(this.LComentario);
            this.PControles.Controls.Add(this.LLaser);
            this.PControles.Controls.Add(this.PLaser);
            this.PControles.Controls.Add(this.TBLaser);
            this.PControles.Controls.Add(this.LCalibre);
            this.PControles.Controls.Add(this.UdNDisparos);
            this.PControles.Controls.Add(this.LNDisparos);
            this.PControles.Controls.Add(this.PCalibre);
            this.PControles.Controls.Add(this.TBCalibre);
            this.PControles.Dock = System.Windows.Forms.DockStyle.Top;
            this.PControles.Location = new System.Drawing.Point(0, 0);
            this.PControles.Name = "PControles";
            this.PControles.Size = new System.Drawing.Size(1322, 171);
            this.PControles.TabIndex = 0;
            // 
            // TxtComentario
            // 
            this.TxtComentario.Enabled = false;
            this.TxtComentario.Location = new System.Drawing.Point(492, 39);
            this.TxtComentario.MaxLength = 2000;
            this.TxtComentario.Multiline = true;
            this.TxtComentario.Name = "TxtComentario";
            this.TxtComentario.Size = new System.Drawing.Size(448, 116);
            this.TxtComentario.TabIndex = 27;
            this.TxtComentario.TextChanged += new System.EventHandler(this.TxtComentario_TextChanged);
            // 
            // LComentario
            // 
            this.LComentario.AutoSize = true;
            this.LComentario.Location = new System.Drawing.Point(489, 23);
            this.LComentario.Name = "LComentario";
            this.LComentario.Size = new System.Drawing.Size(63, 13);
            this.LComentario.TabIndex = 26;
            this.LComentario.Text = "Comentario:";
            // 
            // LLaser
            // 
            this.LLaser.AutoSize = true;
            this.LLaser.Location = new System.Drawing.Point(243, 105);
            this.LLaser.Name = "LLaser";
            this.LLaser.Size = new System.Drawing.Size(64, 13);
            this.LLaser.TabIndex = 25;
            this.LLaser.Text = "Ajuste láser:";
            // 
            // PLaser
            // 
            this.PLaser.BackColor = System.Drawing.Color.White;
            this.PLaser.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PLaser.Location = new System.Drawing.Point(386, 105);
            this.PLaser.Name = "PLaser";
            this.PLaser.Size = new System.Drawing.Size(50, 50);
            this.PLaser.TabIndex = 24;
            this.PLaser.Paint += new System.Windows.Forms.PaintEventHandler(this.PLaser_Paint);
            // 
            // TBLaser
            // 
            this.TBLaser.Location = new System.Drawing.Point(235, 122);
            this.TBLaser.Maximum = 35;
            this.TBLaser.Minimum = 5;
            this.TBLaser.Name = "TBLaser";
            this.TBLaser.Size = new System.Drawing.Size(145, 45);
            this.TBLaser.TabIndex = 23;
            this.TBLaser.TickFrequency = 2;
            this.TBLaser.Value = 12;
            this.TBLaser.Scroll += new System.EventHandler(this.TBLaser_Scroll);
            // 
            // LCalibre
            // 
            this.LCalibre.AutoSize = true;
            this.LCalibre.Location = new System.Drawing.Point(243, 23);
            this.LCalibre.Name = "LCalibre";
            this.LCalibre.Size = new System.Drawing.Size(73, 13);
            this.LCalibre.TabIndex = 22;
            this.LCalibre.Text = "Ajuste calibre:";
            // 
            // UdNDisparos
            // 
            this.UdNDisparos.Location = new System.Drawing.Point(129, 40);
            this.UdNDisparos.Maximum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.UdNDisparos.Name = "UdNDisparos";
            this.UdNDisparos.Size = new System.Drawing.Size(48, 20);
            this.UdNDisparos.TabIndex = 20;
            // 
            // LNDisparos
            // 
            this.LNDisparos.Location = new System.Drawing.Point(25, 43);
            this.LNDisparos.Name = "LNDisparos";
            this.LNDisparos.Size = new System.Drawing.Size(98, 13);
            this.LNDisparos.TabIndex = 19;
            this.LNDisparos.Text = "Disparos por diana:";
            this.LNDisparos.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // PCalibre
            // 
            this.PCalibre.BackColor = System.Drawing.Color.White;
            this.PCalibre.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.PCalibre.Location = new System.Drawing.Point(386, 23);
            this.PCalibre.Name = "PCalibre";
            this.PCalibre.Size = new System.Drawing.Size(50, 50);
            this.PCalibre.TabIndex = 18;
            this.PCalibre.Paint += new System.Windows.Forms.PaintEventHandler(this.PCalibre_Paint);
            // 
            // TBCalibre
            // 
            this.TBCalibre.Location = new System.Drawing.Point(235, 40);
            this.TBCalibre.Maximum = 35;
            this.TBCalibre.Minimum = 5;
            this.TBCalibre.Name = "TBCalibre";
            this.TBCalibre.Size = new System.Drawing.Size(145, 45);
            this.TBCalibre.TabIndex = 17;
            this.TBCalibre.TickFrequency = 2;
            this.TBCalibre.Value = 12;
            this.TBCalibre.Scroll += new System.EventHandler(this.TBCalibre_Scroll);
            // 
            // Temporizador
            // 
            this.Temporizador.Tick += new System.EventHandler(this.Temporizador_Tick);
            // 
            // BGWSonido
            // 
            this.BGWSonido.WorkerSupportsCancellation = true;
            this.BGWSonido.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BGWSonido_DoWork);
            // 
            // MenuAnalisis
            // 
            this.MenuAnalisis.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.OpArchivo,
            this.OpAyuda});
            this.MenuAnalisis.Location = new System.Drawing.Point(0, 0);
            this.MenuAnalisis.Name = "MenuAnalisis";
            this.MenuAnalisis.Size = new System.Drawing.Size(1322, 24);
            this.MenuAnalisis.TabIndex = 1;
            this.MenuAnalisis.Text = "menuStrip1";
            this.MenuAnalisis.Visible = false;
            // 
            // OpArchivo
            // 
            this.OpArchivo.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.OpNuevo,
            this.OpAbrir,
            this.OpGuardar,
            this.OpGuardarComo});
            this.OpArchivo.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.OpArchivo.MergeIndex = 0;
            this.OpArchivo.Name = "OpArchivo";
            this.OpArchivo.Size = new System.Drawing.Size(60, 20);
            this.OpArchivo.Text = "Archivo";
            // 
            // OpNuevo
            // 
            this.OpNuevo.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.OpNuevo.MergeIndex = 0;
            this.OpNuevo.Name = "OpNuevo";
            this.OpNuevo.Size = new System.Drawing.Size(159, 22);
            this.OpNuevo.Text = "Nuevo";
            this.OpNuevo.Click += new System.EventHandler(this.OpNuevo_Click);
            // 
            // OpAbrir
            // 
            this.OpAbrir.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.OpAbrir.MergeIndex = 0;
            this.OpAbrir.Name = "OpAbrir";
            this.OpAbrir.Size = new System.Drawing.Size(159, 22);
            this.OpAbrir.Text = "Abrir...";
            this.OpAbrir.Click += new System.EventHandler(this.OpAbrir_Click);
            // 
            // OpGuardar
            // 
            this.OpGuardar.Enabled = false;
            this.OpGuardar.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.OpGuardar.MergeIndex = 2;
            this.OpGuardar.Name = "OpGuardar";
            this.OpGuardar.Size = new System.Drawing.Size(159, 22);
            this.OpGuardar.Text = "Guardar";
            this.OpGuardar.Click += new System.EventHandler(this.OpGuardar_Click);
            // 
            // OpGuardarComo
            // 
            this.OpGuardarComo.Enabled = false;
            this.OpGuardarComo.MergeAction = System.Windows.Forms.MergeAction.Insert;
            this.OpGuardarComo.MergeIndex = 3;
            this.OpGuardarComo.Name = "OpGuardarComo";
            this.OpGuardarComo.Size = new System.Drawing.Size(159, 22);
            this.OpGuardarComo.Text = "Guardar como...";
            this.OpGuardarComo.Click += new System.EventHandler(this.OpGuardarComo_Click);
            // 
            // OpAyuda
            // 
            this.OpAyuda.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.OpAyudaAnalisis});
            this.OpAyuda.MergeAction = System.Windows.Forms.MergeAction.MatchOnly;
            this.OpAyuda.MergeIndex = 5;
            this.OpAyuda.Name = "OpAyuda";
            this.OpAyuda.Size = new System.Drawing.Size(53, 20);
            this.OpAyuda.Text = "Ayuda";
            // 
            // OpAyudaAnalisis
            // 
            this.OpAyudaAnalisis.Name = "OpAyudaAnalisis";
            this.OpAyudaAnalisis.Size = new System.Drawing.Size(151, 22);
            this.OpAyudaAnalisis.Text = "Análisis de tiro";
            this.OpAyudaAnalisis.Click += new System.EventHandler(this.OpAyudaAnalisis_Click);
            // 
            // PLateral
            // 
            this.PLateral.Controls.Add(this.BParar);
            this.PLateral.Controls.Add(this.TxtComDisparo);
            this.PLateral.Controls.Add(this.LComDisparo);
            this.PLateral.Controls.Add(this.CBRastro);
            this.PLateral.Controls.Add(this.LVelocidad);
            this.PLateral.Controls.Add(this.TBVelocidad);
            this.PLateral.Controls.Add(this.BPlay);
            this.PLateral.Controls.Add(this.UDDisparo);
            this.PLateral.Controls.Add(this.LDisparo);
            this.PLateral.Controls.Add(this.LFecha);
            this.PLateral.Controls.Add(this.PSemaforo);
            this.PLateral.Dock = System.Windows.Forms.DockStyle.Right;
            this.PLateral.Location = new System.Drawing.Point(911, 171);
            this.PLateral.Name = "PLateral";
            this.PLateral.Size = new System.Drawing.Size(411, 574);
            this.PLateral.TabIndex = 2;
            // 
            // BParar
            // 
            this.BParar.Enabled = false;
            this.BParar.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BParar.Location = new System.Drawing.Point(346, 255);
            this.BParar.Name = "BParar";
            this.BParar.Size = new System.Drawing.Size(36, 32);
            this.BParar.TabIndex = 27;
            this.BParar.Text = "| |";
            this.BParar.UseVisualStyleBackColor = true;
            this.BParar.Click += new System.EventHandler(this.BParar_Click);
            // 
            // TxtComDisparo
            // 
            this.TxtComDisparo.Enabled = false;
            this.TxtComDisparo.Location = new System.Drawing.Point(24, 349);
            this.TxtComDisparo.MaxLength = 2000;
            this.TxtComDisparo.Multiline = true;
            this.TxtComDisparo.Name = "TxtComDisparo";
            this.TxtComDisparo.Size = new System.Drawing.Size(362, 138);
            this.TxtComDisparo.TabIndex = 26;
            this.TxtComDisparo.TextChanged += new System.EventHandler(this.TxtComDisparo_TextChanged);
            // 
            // LComDisparo
            // 
            this.LComDisparo.AutoSize = true;
            this.LComDisparo.Enabled = false;
            this.LComDisparo.Location = new System.Drawing.Point(21, 332);
            this.LComDisparo.Name = "LComDisparo";
            this.LComDisparo.Size = new System.Drawing.Size(100, 13);
            this.LComDisparo.TabIndex = 25;
            this.LComDisparo.Text = "Comentario disparo:";
            // 
            // CBRastro
            // 
            this.CBRastro.AutoSize = true;
            this.CBRastro.Location = new System.Drawing.Point(230, 268);
            this.CBRastro.Name = "CBRastro";
            this.CBRastro.Size = new System.Drawing.Size(57, 17);
            this.CBRastro.TabIndex = 24;
            this.CBRastro.Text = "Rastro";
            this.CBRastro.UseVisualStyleBackColor = true;
            // 
            // LVelocidad
            // 
            this.LVelocidad.AutoSize = true;
            this.LVelocidad.Enabled = false;
            this.LVelocidad.Location = new System.Drawing.Point(73, 254);
            this.LVelocidad.Name = "LVelocidad";
            this.LVelocidad.Size = new System.Drawing.Size(57, 13);
            this.LVelocidad.TabIndex = 23;
            this.LVelocidad.Text = "Velocidad:";
            // 
            // TBVelocidad
            // 
            this.TBVelocidad.Enabled = false;
            this.TBVelocidad.Location = new System.Drawing.Point(73, 273);
            this.TBVelocidad.Maximum = 5;
            this.TBVelocidad.Minimum = 1;
            this.TBVelocidad.Name = "TBVelocidad";
            this.TBVelocidad.Size = new System.Drawing.Size(140, 45);
            this.TBVelocidad.TabIndex = 22;
            this.TBVelocidad.Value = 5;
            // 
            // BPlay
            // 
            this.BPlay.Enabled = false;
            this.BPlay.Font = new System.Drawing.Font("Arial Narrow", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.BPlay.Location = new System.Drawing.Point(21, 254);
            this.BPlay.Name = "BPlay";
            this.BPlay.Size = new System.Drawing.Size(37, 32);
            this.BPlay.TabIndex = 21;
            this.BPlay.Text = "►";
            this.BPlay.UseVisualStyleBackColor = true;
            this.BPlay.Click += new System.EventHandler(this.BPlay_Click);
            // 
            // UDDisparo
            // 
            this.UDDisparo.Enabled = false;
            this.UDDisparo.Location = new System.Drawing.Point(73, 211);
            this.UDDisparo.Name = "UDDisparo";
            this.UDDisparo.Size = new System.Drawing.Size(62, 20);
            this.UDDisparo.TabIndex = 20;
            this.UDDisparo.ValueChanged += new System.EventHandler(this.UDDisparo_ValueChanged);
            // 
            // LDisparo
            // 
            this.LDisparo.AutoSize = true;
            this.LDisparo.Enabled = false;
            this.LDisparo.Location = new System.Drawing.Point(18, 213);
            this.LDisparo.Name = "LDisparo";
            this.LDisparo.Size = new System.Drawing.Size(46, 13);
            this.LDisparo.TabIndex = 19;
            this.LDisparo.Text = "Disparo:";
            // 
            // LFecha
            // 
            this.LFecha.AutoSize = true;
            this.LFecha.Enabled = false;
            this.LFecha.Location = new System.Drawing.Point(18, 183);
            this.LFecha.Name = "LFecha";
            this.LFecha.Size = new System.Drawing.Size(40, 13);
            this.LFecha.TabIndex = 18;
            this.LFecha.Text = "Fecha:";
            // 
            // PSemaforo
            // 
            this.PSemaforo.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.PSemaforo.Dock = System.Windows.Forms.DockStyle.Top;
            this.PSemaforo.Location = new System.Drawing.Point(0, 0);
            this.PSemaforo.Name = "PSemaforo";
            this.PSemaforo.Size = new System.Drawing.Size(411, 136);
            this.PSemaforo.TabIndex = 17;
            this.PSemaforo.Paint += new System.Windows.Forms.PaintEventHandler(this.PSemaforo_Paint);
            // 
            // PTiro
            // 
            this.PTiro.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("PTiro.BackgroundImage")));
            this.PTiro.Controls.Add(this.HSPosicion);
            this.PTiro.Controls.Add(this.PMarco);
            this.PTiro.Controls.Add(this.TSCamara);
            this.PTiro.Dock = System.Windows.Forms.DockStyle.Fill;
            this.PTiro.Location = new System.Drawing.Point(0, 171);
            this.PTiro.Name = "PTiro";
            this.PTiro.Size = new System.Drawing.Size(911, 574);
            this.PTiro.TabIndex = 3;
            this.PTiro.SizeChanged += new System.EventHandler(this.PTiro_SizeChanged);
            // 
            // HSPosicion
            // 
            this.HSPosicion.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.HSPosicion.Enabled = false;
            this.HSPosicion.LargeChange = 1;
            this.HSPosicion.Location = new System.Drawing.Point(0, 557);
            this.HSPosicion.Name = "HSPosicion";
            this.HSPosicion.Size = new System.Drawing.Size(911, 17);
            this.HSPosicion.TabIndex = 7;
            this.HSPosicion.ValueChanged += new System.EventHandler(this.HSPosicion_ValueChanged);
            // 
            // PMarco
            // 
            this.PMarco.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.PMarco.Controls.Add(this.Camara);
            this.PMarco.Location = new System.Drawing.Point(104, 47);
            this.PMarco.Name = "PMarco";
            this.PMarco.Size = new System.Drawing.Size(644, 484);
            this.PMarco.TabIndex = 6;
            // 
            // Camara
            // 
            this.Camara.BackColor = System.Drawing.Color.Black;
            this.Camara.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Camara.Location = new System.Drawing.Point(0, 0);
            this.Camara.Name = "Camara";
            this.Camara.Size = new System.Drawing.Size(640, 480);
            this.Camara.TabIndex = 1;
            this.Camara.TabStop = false;
            this.Camara.Paint += new System.Windows.Forms.PaintEventHandler(this.Camara_Paint);
            // 
            // TSCamara
            // 
            this.TSCamara.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.LCamara,
            this.CBCamara,
            this.BEncuadre,
            this.BFinEncuadre,
            this.toolStripSeparator2,
            this.toolStripLabel1,
            this.toolStripSeparator1,
            this.BDisparar,
            this.BStop});
            this.TSCamara.Location = new System.Drawing.Point(0, 0);
            this.TSCamara.Name = "TSCamara";
            this.TSCamara.Size = new System.Drawing.Size(911, 25);
            this.TSCamara.TabIndex = 5;
            // 
            // LCamara
            // 
            this.LCamara.Name = "LCamara";
            this.LCamara.Size = new System.Drawing.Size(51, 22);
            this.LCamara.Text = "Cámara:";
            // 
            // CBCamara
            // 
            this.CBCamara.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CBCamara.Name = "CBCamara";
            this.CBCamara.Size = new System.Drawing.Size(300, 25);
            // 
            // BEncuadre
            // 
            this.BEncuadre.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.BEncuadre.Image = global::AnalisisTiro.AddOn.Properties.Resources.IMG_ENCUADRE;
            this.BEncuadre.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.BEncuadre.Name = "BEncuadre";
            this.BEncuadre.Size = new System.Drawing.Size(23, 22);
            this.BEncuadre.Click += new System.EventHandler(this.BEncuadre_Click);
            // 
            // BFinEncuadre
            // 
            this.BFinEncuadre.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.BFinEncuadre.Enabled = false;
            this.BFinEncuadre.Image = global::AnalisisTiro.AddOn.Properties.Resources.IMG_FINENCUADRE;
            this.BFinEncuadre.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.BFinEncuadre.Name = "BFinEncuadre";
            this.BFinEncuadre.Size = new System.Drawing.Size(23, 22);
            this.BFinEncuadre.Click += new System.EventHandler(this.BFinEncuadre_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            this.toolStripLabel1.Size = new System.Drawing.Size(31, 22);
            this.toolStripLabel1.Text = "        ";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // BDisparar
            // 
            this.BDisparar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.BDisparar.Image = global::AnalisisTiro.AddOn.Properties.Resources.IMG_DISPARO;
            this.BDisparar.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.BDisparar.Name = "BDisparar";
            this.BDisparar.Size = new System.Drawing.Size(23, 22);
            this.BDisparar.Click += new System.EventHandler(this.BDisparar_Click);
            // 
            // BStop
            // 
            this.BStop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.BStop.Enabled = false;
            this.BStop.Image = global::AnalisisTiro.AddOn.Properties.Resources.IMG_STOP;
            this.BStop.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.BStop.Name = "BStop";
            this.BStop.Size = new System.Drawing.Size(23, 22);
            this.BStop.Click += new System.EventHandler(this.BStop_Click);
            // 
            // FAnalisis
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1322, 745);
            this.Controls.Add(this.PTiro);
            this.Controls.Add(this.PLateral);
            this.Controls.Add(this.PControles);
            this.Controls.Add(this.MenuAnalisis);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.MenuAnalisis;
            this.Name = "FAnalisis";
            this.Text = "FAnalisis";
            this.Load += new System.EventHandler(this.FAnalisis_Load);
            this.PControles.ResumeLayout(false);
            this.PControles.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TBLaser)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.UdNDisparos)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TBCalibre)).EndInit();
            this.MenuAnalisis.ResumeLayout(false);
            this.MenuAnalisis.PerformLayout();
            this.PLateral.ResumeLayout(false);
            this.PLateral.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TBVelocidad)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.UDDisparo)).EndInit();
            this.PTiro.ResumeLayout(false);
            this.PTiro.PerformLayout();
            this.PMarco.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Camara)).EndInit();
            this.TSCamara.ResumeLayout(false);
            this.TSCamara.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel PControles;
        private System.Windows.Forms.NumericUpDown UdNDisparos;
        private System.Windows.Forms.Label LNDisparos;
        private System.Windows.Forms.Panel PCalibre;
        private System.Windows.Forms.TrackBar TBCalibre;
        private System.Windows.Forms.Label LCalibre;
        private System.Windows.Forms.Label LLaser;
        private System.Windows.Forms.Panel PLaser;
        private System.Windows.Forms.TrackBar TBLaser;
        private System.Windows.Forms.Label LComentario;
        private System.Windows.Forms.Timer Temporizador;
        private System.ComponentModel.BackgroundWorker BGWSonido;
        private System.Windows.Forms.MenuStrip MenuAnalisis;
        private System.Windows.Forms.ToolStripMenuItem OpArchivo;
        private System.Windows.Forms.ToolStripMenuItem OpNuevo;
        private System.Windows.Forms.ToolStripMenuItem OpAbrir;
        private System.Windows.Forms.OpenFileDialog OFile;
        private System.Windows.Forms.SaveFileDialog SFile;
        private System.Windows.Forms.ToolStripMenuItem OpGuardar;
        private System.Windows.Forms.ToolStripMenuItem OpGuardarComo;
        private System.Windows.Forms.ToolStripMenuItem OpAyuda;
        private System.Windows.Forms.ToolStripMenuItem OpAyudaAnalisis;
        private System.Windows.Forms.TextBox TxtComentario;
        private System.Windows.Forms.Panel PLateral;
        private System.Windows.Forms.Panel PTiro;
        private System.Windows.Forms.ToolStrip TSCamara;
        private System.Windows.Forms.ToolStripLabel LCamara;
        private System.Windows.Forms.ToolStripComboBox CBCamara;
        private System.Windows.Forms.ToolStripButton BDisparar;
        private System.Windows.Forms.ToolStripButton BStop;
        private System.Windows.Forms.Panel PMarco;
        private System.Windows.Forms.PictureBox Camara;
        private System.Windows.Forms.Panel PSemaforo;
        private System.Windows.Forms.Label LFecha;
        private System.Windows.Forms.HScrollBar HSPosicion;
        private System.Windows.Forms.Label LDisparo;
        private System.Windows.Forms.NumericUpDown UDDisparo;
        private System.Windows.Forms.Button BPlay;
        private System.Windows.Forms.TrackBar TBVelocidad;
        private System.Windows.Forms.Label LVelocidad;
        private System.Windows.Forms.CheckBox CBRastro;
        private System.Windows.Forms.Label LComDisparo;
        private System.Windows.Forms.TextBox TxtComDisparo;
        private System.Windows.Forms.ToolStripButton BEncuadre;
        private System.Windows.Forms.ToolStripButton BFinEncuadre;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripLabel toolStripLabel1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.Button BParar;
    }
}
