using System.Drawing;

namespace AnalisisTiro.AddOn.Utiles
{
  public class PuntoImpacto
  {
    private long m_nR, m_nG, m_nB;
    private int m_nPuntos;
    private int m_nX0, m_nX1, m_nY, m_nY1, m_nLinea;
    private bool m_bValoracion;
    private int m_nTamMedio;

    private Rectangle m_rcPrueba = new Rectangle(0, 0, 0, 0);
    private PointF m_pPrueba = new PointF(-1, -1);

    /// <summary>
    /// Constructor de un punto de impacto indicando la posición x,y y su color iniial
    /// </summary>
    /// <param name="x">Pos x</param>
    /// <param name="y">Pos y</param>
    /// <param name="r">Color rojo</param>
    /// <param name="g">Color verde</param>
    /// <param name="b">Color azul</param>
    public PuntoImpacto(int x, int y, int r, int g, int b)
    {
      m_nX0 = x; m_nX1 = x; m_nY = y; m_nY1 = y;
      m_nR = r; m_nG = g; m_nB = b;
      m_nPuntos = 1; m_nLinea = 0;
    }

    /// <summary>
    /// Máximo de colores
    /// </summary>
    public long MaxRGB
    {
      get
      {
        return System.Math.Max(m_nR, System.Math.Max(m_nG, m_nB));
      }
    }

    /// <summary>
    /// Tamaño medio del impacto
    /// </summary>
    public int TamMedio
    {
      get { return m_nTamMedio; }
      set { m_nTamMedio = value; }
    }

    /// <summary>
    /// Valoración final del impacto.
    /// </summary>
    public bool Valoracion
    {
      get { return m_bValoracion; }
      set { m_bValoracion = value; }
    }

    /// <summary>
    /// Devuelve los colores medios del agujero
    /// </summary>
    public int[] ColorMedio
    {
      get
      {
        // Divides by the bounding-box area, not by the point count: a box 3 wide and 2 lines tall
        // gives pix 6, so an R sum of 600 gives 100.
        double pix = (m_nLinea + 1) * (1 + (m_nX1 - m_nX0));
        int[] C = new int[3];
        C[0] = (int)(m_nR / pix);
        C[1] = (int)(m_nG / pix);
        C[2] = (int)(m_nB / pix);
        return C;
      }
    }

    /// <summary>
    /// Máximo color medio del agujero
    /// </summary>
    public int BMedio
    {
      get
      {
        double pix = (m_nLinea + 1) * (1 + (m_nX1 - m_nX0));
        // Takes the largest channel sum, then divides by the box area, so it is not the largest of
        // the ColorMedio values taken separately.
        return (int)(System.Math.Max(m_nB, System.Math.Max(m_nR, m_nG)) / pix);
      }
    }

    /// <summary>
    /// Centro del impacto (PointF)
    /// </summary>
    public PointF Centro
    {
      get
      {
        // X of -1 means no centre was set through the setter; once one is set, it replaces the
        // computed centre.
        if (m_pPrueba.X == -1)
          return new PointF((m_nX0 + m_nX1) / 2f, m_nY + m_nLinea / 2f);
        else
          return m_pPrueba;
      }
      set
      {
        m_pPrueba = value;
      }
    }

    /// <summary>
    /// Centro del impacto empaquetado (x en los 16 bits altos, y en los bajos)
    /// </summary>
    public uint UCentro
    {
      get
      {
        // X goes in the high 16 bits and y in the low 16. Example: x0 10, x1 14, y 20, linea 4
        // gives (12 << 16) + 22. A y above 65535 would carry into x.
        return (uint)(((m_nX0 + m_nX1) / 2 << 16) + (m_nY + m_nY + m_nLinea) / 2);
      }
    }

    /// <summary>
    /// Rectangulo donde se halla el impacto
    /// </summary>
    public Rectangle rect
    {
      get
      {
        // A width of 0 means no rectangle was set; any set rectangle replaces the computed one.
        if (m_rcPrueba.Width == 0)
          return new Rectangle(m_nX0, m_nY, 1 + (m_nX1 - m_nX0), m_nLinea + 1);
        else
          return m_rcPrueba;
      }
      set
      {
        m_rcPrueba = value;
      }
    }
    
    /// <summary>
    /// Relacion entre el numero de pixel pintados y el rectangulo en que se halla el impacto
    /// </summary>
    public float RelCuenta
    {
      // The share of the box that is filled: 5 points in a 3 by 2 box give 0.83.
      get { return (float)m_nPuntos / ((float)(1 + (m_nX1 - m_nX0)) * (float)(1 + m_nLinea)); }
    }

    /// <summary>
    /// Relacion ancho alto del rectangulo
    /// </summary>
    public float RelAnchoAlto
    {
      get { return (float)(1 + (m_nX1 - m_nX0)) / (float)(1 + m_nLinea); }
    }

    /// <summary>
    /// Numero de pixel pintados
    /// </summary>
    public int Cuenta
    {
      get { return m_nPuntos; }
    }

    /// <summary>
    /// Relación del tamaño del rectangulo en relación al impacto medio
    /// </summary>
    public float TamRelP
    {
      get
      {
        return TamRel(TamMedio);
      }
    }

    /// <summary>
    /// Relación del tamaño del rectangulo en relación a una area medio proporcionada
    /// </summary>
    /// <param name="tm">Area de otro impacto</param>
    /// <returns>Tamaño en relación</returns>
    public float TamRel(float tm)
    {
      // A tm of 0 gives infinity. TamMedio starts at 0, so TamRelP is infinite until TamMedio is
      // set.
      return ((float)(1 + (m_nX1 - m_nX0)) * (float)(1 + m_nLinea)) / tm;
    }

    /// <summary>
    /// Número de lineas en el impacto
    /// </summary>
    public int Lineas
    {
      get { return m_nLinea + 1; }
    }

    /// <summary>
    /// Mover un impacto
    /// </summary>
    /// <param name="dx">Incremro en x</param>
    /// <param name="dy">Incremro en y</param>
    public void Mover(int dx, int dy)
    {
      // The line count is kept, so the box keeps its height.
      m_nY += dy;
      m_nY1 += dy;
      m_nX0 += dx;
      m_nX1 += dx;
    }

    /// <summary>
    /// Añadir un punto teniendolo caracterizado por sus posiciones x,y y su color Rojo,Verde,Azul
    /// </summary>
    /// <param name="x">Pos x</param>
    /// <param name="y">Pos y</param>
    /// <param name="r">Color rojo</param>
    /// <param name="g">Color verde</param>
    /// <param name="b">Color azul</param>
    public void NuevoPunto(int x, int y, int r, int g, int b)
    {
      // A point left of the midpoint can only widen x0, and one right of it only x1. A point on the
      // midpoint is counted as well, unless it is the one point that the impact holds so far: the
      // constructor has already counted it.
      int i = (m_nX1 + m_nX0) / 2;
      if (x < i)
      {
        if (m_nX0 > x)
          m_nX0 = x;

        m_nPuntos++;

        m_nB += b;
        m_nR += r;
        m_nG += g;
      }
      else if ((x > i) || (y != m_nY) || (m_nPuntos > 1))
      {
        if (m_nX1 < x)
          m_nX1 = x;

        m_nPuntos++;

        m_nB += b;
        m_nR += r;
        m_nG += g;
      }
      if (y < m_nY)
      {
        m_nY = y;
        // m_nLinea is the height minus 1.
        m_nLinea = m_nY1 - m_nY;
      }
      else if (y > m_nY1)
      {
        m_nY1 = y;
        m_nLinea = m_nY1 - m_nY;
      }
    }

    /// <summary>
    /// Reinicia el impacto con los puntos de inicio
    /// </summary>
    /// <param name="x">Pos x</param>
    /// <param name="y">Pos y</param>
    public void Clear(int x, int y)
    {
      m_nX0 = x; m_nX1 = x; m_nY = y; m_nY1 = y;
      // Unlike the constructor, the colour sums restart at 0 even though the count restarts at 1.
      m_nR = 0; m_nG = 0; m_nB = 0;
      m_nPuntos = 1; m_nLinea = 0;
    }
  }
}
