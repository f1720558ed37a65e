using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using AnalisisTiro.AddOn;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace AnalisisTiro.AddOn.Tests
{
    /// <summary>FAnalisis as the host shows it, with its private parts reached by name.</summary>
    internal sealed class Ventana : IDisposable
    {
        private const BindingFlags Privado = BindingFlags.NonPublic | BindingFlags.Instance;
        internal readonly FAnalisis Form;

        internal Ventana(params Type[] camaras)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("es-ES");
            Form = new FAnalisis();
            Form.SetExtensionCameras(camaras);
            Form.Show();
            Application.DoEvents();
        }

        internal static object Leer(object objeto, string nombre)
        {
            Type tipo = objeto.GetType();
            while (tipo.GetField(nombre, Privado | BindingFlags.Public) == null)
                tipo = tipo.BaseType;
            return tipo.GetField(nombre, Privado | BindingFlags.Public).GetValue(objeto);
        }

        internal T Campo<T>(string nombre)
        {
            return (T)Leer(Form, nombre);
        }

        internal void Poner(string nombre, object valor)
        {
            typeof(FAnalisis).GetField(nombre, Privado).SetValue(Form, valor);
        }

        internal void Pulsar(string nombre)
        {
            ToolStripItem opcion = Leer(Form, nombre) as ToolStripItem;
            if (opcion != null)
                opcion.PerformClick();
            else
                Campo<Button>(nombre).PerformClick();
        }

        /// <summary>Pumps the window's messages until condicion holds; false after the time is up.</summary>
        internal static bool Esperar(Func<bool> condicion, int segundos = 30)
        {
            DateTime fin = DateTime.Now.AddSeconds(segundos);
            while (!condicion())
            {
                if (DateTime.Now > fin)
                    return false;
                Application.DoEvents();
                Thread.Sleep(5);
            }
            return true;
        }

        /// <summary>
        /// Runs accion and answers the modal windows that it opens: each message box with No, and the
        /// file dialog named dialogo with the path archivo. Returns the texts of the message boxes.
        /// </summary>
        internal List<string> Responder(Action accion, string dialogo = null, string archivo = null)
        {
            List<string> mensajes = new List<string>();
            FileDialog archivos = dialogo == null ? null : Campo<FileDialog>(dialogo);
            // Mono's dialog opens in the folder it last showed, which an earlier run may have left deleted.
            if (archivos != null)
                archivos.InitialDirectory = Path.GetDirectoryName(archivo);
            System.Windows.Forms.Timer reloj = new System.Windows.Forms.Timer();
            reloj.Interval = 50;
            reloj.Tick += (s, e) =>
            {
                foreach (Form abierta in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    mensajes.Add((string)Leer(abierta, "msgbox_text"));
                    abierta.DialogResult = DialogResult.No;
                }
                if (archivos != null && ((Form)Leer(archivos, "form")).Visible)
                {
                    ((Control)Leer(archivos, "fileNameComboBox")).Text = archivo;
                    ((Button)Leer(archivos, "openSaveButton")).PerformClick();
                }
            };
            reloj.Start();
            try
            {
                accion();
            }
            finally
            {
                reloj.Dispose();
            }
            return mensajes;
        }

        /// <summary>The picture as the window paints it.</summary>
        internal static Bitmap Pintado(Control control)
        {
            Bitmap imagen = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(imagen, new Rectangle(Point.Empty, control.Size));
            return imagen;
        }

        public void Dispose()
        {
            typeof(FAnalisis).GetMethod("thrashOldCamera", Privado).Invoke(Form, null);
            Campo<System.ComponentModel.BackgroundWorker>("BGWSonido").CancelAsync();
            Form.Close();
            Form.Dispose();
        }
    }
}
