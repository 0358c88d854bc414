namespace Xceed.Drawing
{
  public struct RectangleF
  {
    public RectangleF( float x, float y, float width, float height )
    {
      m_x = x;
      m_y = y;
      m_width = width;
      m_height = height;
    }

    public float X { get { return m_x; } set { m_x = value; } }
    public float Y { get { return m_y; } set { m_y = value; } }
    public float Width { get { return m_width; } set { m_width = value; } }
    public float Height { get { return m_height; } set { m_height = value; } }

    public bool IntersectsWith( RectangleF rect )
    {
      // The comparisons are strict, so rectangles sharing only an edge do not intersect. For
      // example, (0,0,10,10) and (10,0,5,5).
      return ( rect.X < m_x + m_width ) && ( m_x < rect.X + rect.Width )
          && ( rect.Y < m_y + m_height ) && ( m_y < rect.Y + rect.Height );
    }

    private float m_x;
    private float m_y;
    private float m_width;
    private float m_height;
  }
}
