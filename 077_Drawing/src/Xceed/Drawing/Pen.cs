using System;

namespace Xceed.Drawing
{
  public class Pen : IDisposable
  {
    public Pen( Color color )
      : this( color, 1f )
    {
    }

    public Pen( Color color, float width )
    {
      m_color = color;
      m_width = width;
    }

    public Color Color
    {
      get { return m_color; }
      set { m_color = value; }
    }

    public float Width
    {
      get { return m_width; }
      set { m_width = value; }
    }

    public DashStyle DashStyle
    {
      get { return m_dashStyle; }
      set { m_dashStyle = value; }
    }

    /// <summary>
    /// The array is stored and returned by reference, so later changes by the caller reach the pen.
    /// </summary>
    public float[] DashPattern
    {
      get { return m_dashPattern; }
      set { m_dashPattern = value; }
    }

    /// <summary>
    /// Nothing to release: the pen holds only managed values.
    /// </summary>
    public void Dispose()
    {
    }

    private Color m_color;
    private float m_width;
    private DashStyle m_dashStyle = DashStyle.Solid;
    private float[] m_dashPattern;
  }
}
