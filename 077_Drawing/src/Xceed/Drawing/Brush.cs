using System;

namespace Xceed.Drawing
{
  /// <summary>
  /// Base of the brushes; a brush fills with its Color.
  /// </summary>
  public abstract class Brush : IDisposable
  {
    protected Brush( Color color )
    {
      m_color = color;
    }

    public Color Color
    {
      get { return m_color; }
      set { m_color = value; }
    }

    public void Dispose()
    {
    }

    private Color m_color;
  }
}
