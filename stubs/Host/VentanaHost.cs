// Stand-in for the host program that loads the add-on (the program itself is not here): an MDI
// window with the host's own Archivo and Ayuda menus and one item that opens the add-on.
using System;
using System.Windows.Forms;
using AnalisisTiro.AddOn;

namespace Host
{
    public class VentanaHost : Form
    {
        private readonly MenuStrip m_menu = new MenuStrip();

        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new VentanaHost());
        }

        public VentanaHost()
        {
            string opcion;
            using (FAnalisis analisis = new FAnalisis())
                opcion = analisis.MenuOption;
            Text = "Anfitrión";
            IsMdiContainer = true;
            Size = new System.Drawing.Size(1400, 900);
            m_menu.Items.Add(new ToolStripMenuItem("Archivo"));
            m_menu.Items.Add(opcion, null, (s, e) => AbrirAnalisis());
            m_menu.Items.Add(new ToolStripMenuItem("Ayuda"));
            MainMenuStrip = m_menu;
            Controls.Add(m_menu);
        }

        /// <summary>Opens the add-on as a child, with the host's camera, and merges its menu into the host's.</summary>
        private void AbrirAnalisis()
        {
            FAnalisis analisis = new FAnalisis();
            analisis.SetExtensionCameras(new[] { typeof(CamaraCarpeta) });
            analisis.MdiParent = this;
            ToolStripManager.Merge(analisis.MainMenuStrip, m_menu);
            analisis.FormClosed += (s, e) => ToolStripManager.RevertMerge(m_menu, analisis.MainMenuStrip);
            analisis.Show();
        }
    }
}
