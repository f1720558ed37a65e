/*
 * Implements threshold units. Leaf units (interval, below, at-or-above) set a boolean output from
 * one number, taken either from a double array or from a PuntoImpacto property read by reflection.
 * A network unit weights the outputs of its input units, adds them and compares the sum with its
 * threshold. Weights start at zero and change only through the perceptron-style Aprende methods. A
 * leaf unit's Entrada must run before any network unit that uses it reads Activa.
 */
using System;
using System.Collections.Generic;
using System.Reflection;


namespace AnalisisTiro.AddOn.Utiles
{
  internal abstract class NeuronaBase
  {
    /// <summary>
    /// The 0.5 default survives only with the parameterless constructor, because the other two
    /// constructors overwrite it.
    /// </summary>
    protected double m_nUmbral = 0.5;

    protected double[] m_nPesos;
    protected bool m_bSalida;

    protected List<NeuronaBase> m_lEntradas;
    protected PropertyInfo m_piProp;

    internal NeuronaBase() { }

    internal NeuronaBase(int entradas, double umbral, string prop)
    {
      m_nPesos = new double[entradas];
      for (int i = 0; i < entradas; i++) m_nPesos[i] = 0.0;
      m_nUmbral = umbral;
      m_piProp = typeof(PuntoImpacto).GetProperty(prop);
    }

    /// <summary>
    /// With all weights at zero, a threshold of 0 makes the unit active from the start (0 &gt;= 0),
    /// while any positive threshold keeps it inactive until it is trained.
    /// </summary>
    internal NeuronaBase(List<NeuronaBase> entradas, double umbral)
    {
      m_lEntradas = entradas;
      m_nPesos = new double[entradas.Count];
      for (int i = 0; i < entradas.Count; i++) m_nPesos[i] = 0.0;
      m_nUmbral = umbral;
    }

    internal List<NeuronaBase> Entradas
    {
      get { return m_lEntradas; }
      set { m_lEntradas = value; }
    }

    internal string Propiedad
    {
      get { return m_piProp.Name; }
    }

    internal bool Salida
    {
      get { return m_bSalida; }
    }

    internal bool Activa
    {
      get
      {
        // A leaf returns the output stored by its last Entrada call.
        if (m_lEntradas == null) return m_bSalida;
        double aux = 0.0f;
        for (int i = 0; i < m_lEntradas.Count; i++)
          aux += Math.Round((m_lEntradas[i].Activa ? 1.0f : 0.0f) * m_nPesos[i], 10);
        m_bSalida = aux >= m_nUmbral;
        return m_bSalida;
      }
    }

    /// <summary>
    /// Only active inputs change their weight, by ritmo*(esp-actual). For example, with ritmo 0.1,
    /// esperado true and a false output, each active input gains 0.1. Nothing happens on a leaf or
    /// when the output already matches.
    /// </summary>
    internal void Aprende(double ritmo, bool esperado)
    {
      if (m_lEntradas != null)
      {
        double actual = Activa ? 1.0f : 0.0f;
        double esp = esperado ? 1.0f : 0.0f;
        if (actual != esp)
          for (int i = 0; i < m_lEntradas.Count; i++)
          {
            double ent = m_lEntradas[i].Activa ? 1.0f : 0.0f;
            m_nPesos[i] += Math.Round(ritmo * (esp - actual) * ent, 10);
          }
      }
    }

    internal void Aprende(double ritmo, bool esperado, double[] entradas)
    {
      if (m_lEntradas != null)
      {
        // The stored output is used, so Entrada or Activa must already have run with the same
        // inputs; entradas must not be longer than the weight array.
        double actual = m_bSalida ? 1.0f : 0.0f;
        double esp = esperado ? 1.0f : 0.0f;
        if (actual != esp)
          for (int i = 0; i < entradas.Length; i++)
          {
            double ent = entradas[i];
            m_nPesos[i] += Math.Round(ritmo * (esp - actual) * ent, 10);
          }
      }
    }

    internal abstract void Entrada(PuntoImpacto entrada);
    internal abstract void Entrada(double[] entrada);
  }

  internal class NeuronaIntervalo : NeuronaBase
  {
    protected double m_nMin;
    protected double m_nMax;

    internal NeuronaIntervalo(double min, double max, string prop)
      : base(1, 0, prop)
    {
      // Reversed bounds are swapped, and the interval is half-open: with bounds 2 and 5, 2 is
      // inside and 5 is outside.
      m_nMin = Math.Round(Math.Min(min, max), 10);
      m_nMax = Math.Round(Math.Max(min, max), 10);
    }

    internal override void Entrada(double[] entrada)
    {
      m_bSalida = entrada[0] >= m_nMin && entrada[0] < m_nMax;
    }

    internal override void Entrada(PuntoImpacto entrada)
    {
      double dif = Convert.ToDouble(m_piProp.GetValue(entrada, null));
      m_bSalida = dif >= m_nMin && dif < m_nMax;
    }
  }

  internal class NeuronaInferior : NeuronaBase
  {
    protected double m_nTrigger;

    internal NeuronaInferior(double trg, string prop)
      : base(1, 0, prop)
    {
      m_nTrigger = Math.Round(trg, 10);
    }

    internal override void Entrada(double[] entrada)
    {
      m_bSalida = entrada[0] < m_nTrigger;
    }

    internal override void Entrada(PuntoImpacto entrada)
    {
      double objeto = Convert.ToDouble(m_piProp.GetValue(entrada, null));
      m_bSalida = objeto < m_nTrigger;
    }
  }

  internal class NeuronaSuperior : NeuronaBase
  {
    protected double m_nTrigger;

    internal NeuronaSuperior(double trg, string prop)
      : base(1, 0, prop)
    {
      m_nTrigger = Math.Round(trg, 10);
    }

    internal double Trigger
    {
      get { return m_nTrigger; }
      set { m_nTrigger = value; }
    }

    internal override void Entrada(double[] entrada)
    {
      m_bSalida = entrada[0] >= m_nTrigger;
    }

    internal override void Entrada(PuntoImpacto entrada)
    {
      double objeto = Convert.ToDouble(m_piProp.GetValue(entrada, null));
      m_bSalida = objeto >= m_nTrigger;
    }
  }

  internal class NeuronaRed : NeuronaBase
  {
    internal NeuronaRed(List<NeuronaBase> entradas, double umbral) : base(entradas, umbral) { }

    internal override void Entrada(double[] entrada)
    {
      double val = 0.0f;
      // Only the first m_nPesos.Length values are read, so entrada must be at least that long;
      // input units are not consulted.
      for (int i = 0; i < m_nPesos.Length; i++)
        val += Math.Round(entrada[i] * m_nPesos[i], 10);
      m_bSalida = val >= m_nUmbral;
    }

    internal override void Entrada(PuntoImpacto entrada)
    {

    }
  }
}
