using System;
using System.Collections.Generic;


namespace AnalisisTiro.AddOn.Utiles
{
  [Serializable]
  public class ArchivoAnalisis
  {
    /// <summary>
    /// A new record is dated now, marked unsaved, and starts with empty strings rather than null
    /// and no shots.
    /// </summary>
    public ArchivoAnalisis()
    {
      Fecha = DateTime.Now;
      Tiradas = new List<Tirada>();
      Guardado = false;
      Fichero = "";
      Imagen = "";
      Comentario = "";
    }

    public bool Guardado { get; set; }
    public DateTime Fecha { get; set; }
    public string Imagen { get; set; }
    public string Fichero { get; set; }
    public string Comentario { get; set; }
    public List<Tirada> Tiradas { get; set; }
  }

  [Serializable]
  public class Tirada
  {
    public Tirada()
    {
      Disparo = 0;
      Comentario = "";
      Laser = new List<uint>();
    }

    public uint Disparo { get; set; }
    public string Comentario { get; set; }
    public List<uint> Laser { get; set; }
  }
}
