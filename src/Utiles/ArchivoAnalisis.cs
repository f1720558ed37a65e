/*
 * Defines the serializable record of an analysis: its creation time, a saved flag, file, image and
 * comment strings, and a list of shots, each with a number, a comment and a list of uint values.
 * The binder maps an incoming name to one of five types and rejects all other names.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;


namespace AnalisisTiro.AddOn.Utiles
{
  [Serializable]
  public class ArchivoAnalisis
  {
    /// <summary>
    /// Every string starts empty and the list starts empty, so a new record has no null members;
    /// Fecha is the local time at creation.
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

  /// <summary>
  /// Lets a BinaryFormatter build only the types that an analysis file holds, so that opening a
  /// file can't create objects of any other type.
  /// </summary>
  public sealed class EnlaceArchivoAnalisis : SerializationBinder
  {
    public override Type BindToType(string assemblyName, string typeName)
    {
      // Only the full type name is compared; assemblyName is never checked.
      foreach (Type tipo in new Type[] { typeof(ArchivoAnalisis), typeof(Tirada), typeof(Tirada[]), typeof(List<Tirada>), typeof(List<uint>) })
      {
        if (tipo.FullName == typeName)
          return tipo;
      }
      // Any name not in the list, null included, stops deserialization with an exception that
      // carries that name.
      throw new SerializationException(typeName);
    }
  }
}
