namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// A point on the worksheet, from its top-left corner, in the given unit; used for pictures
  /// anchored to no cell.
  /// </summary>
  public class Position
  {
    /// <summary>
    /// isAbsolute: the position is measured from the sheet's corner, not from a cell.
    /// </summary>
    public Position( double x, double y, Units unit = Units.Inch, bool isAbsolute = true )
    {
      if( x < 0 || y < 0 )
        throw new System.ArgumentOutOfRangeException( "A position can't be negative." );

      this.X = x;
      this.Y = y;
      this.Unit = unit;
      this.IsAbsolute = isAbsolute;
    }

    public double X
    {
      get;
      private set;
    }

    public double Y
    {
      get;
      private set;
    }

    public Units Unit
    {
      get;
      private set;
    }

    internal bool IsAbsolute
    {
      get;
      private set;
    }
  }
}
