namespace Xceed.Drawing
{
  /// <summary>
  /// Mutable value type: setting X on a copy leaves the original unchanged.
  /// </summary>
  public struct PointF
  {
    public PointF( float x, float y )
    {
      m_x = x;
      m_y = y;
    }

    public float X { get { return m_x; } set { m_x = value; } }
    public float Y { get { return m_y; } set { m_y = value; } }

    private float m_x;
    private float m_y;
  }
}
