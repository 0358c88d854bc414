namespace Xceed.Drawing
{
  public struct Point
  {
    public Point( int x, int y )
    {
      m_x = x;
      m_y = y;
    }

    public int X { get { return m_x; } set { m_x = value; } }
    public int Y { get { return m_y; } set { m_y = value; } }

    public override string ToString()
    {
      // Formats as "{X=3,Y=4}".
      return "{X=" + m_x + ",Y=" + m_y + "}";
    }

    private int m_x;
    private int m_y;
  }
}
