/*
 * Holds four edge thicknesses and uses their horizontal and vertical sums to shrink or grow
 * rectangles and to extend a MinMax; Frame inherits all of it unchanged.
 */
namespace Xceed.Reporting.Paper
{
  internal class MarginFrame
  {
    public readonly static MarginFrame Empty = new MarginFrame( 0, 0, 0, 0 );

    public double Left;
    public double Right;
    public double Top;

    public double Bottom;

		public MarginFrame() : this ( 0, 0, 0, 0 )
		{
		}

		public MarginFrame( double left, double right, double top, double bottom )
		{
			this.Left = left;
			this.Right = right;
			this.Top = top;
			this.Bottom = bottom;
		}

		public void Clear()
		{
			Left = 0;
			Top = 0;
			Right = 0;
			Bottom = 0;
		}

		public RectangleD ToRectangleD()
		{
			return new RectangleD( Left, Top, Right, Bottom );
		}

		public SizeD ToSizeD()
		{
			return new SizeD( Left + Right, Top + Bottom );
		}

		/// <summary>
		/// Shrinks width and height by the opposite edge sums, then moves the origin by Left and
		/// Top. For example, 100 wide with Left 10 and Right 5 gives 85 wide starting at X+10.
		/// </summary>
		public RectangleD DeflateRectangle( RectangleD rectangle )
		{
			rectangle.Width -= Left + Right;
			rectangle.Height -= Top + Bottom;
			rectangle.Offset( Left, Top );
      return rectangle;
		}

		/// <summary>
		/// Exact inverse of DeflateRectangle for the same margins.
		/// </summary>
		public RectangleD InflateRectangle( RectangleD rectangle )
		{
			rectangle.Width += Left + Right;
			rectangle.Height += Top + Bottom;
			rectangle.Offset( -Left, -Top );
			return rectangle;
		}

		/// <summary>
		/// Passes the horizontal total, then the vertical total, to minmax.Add.
		/// </summary>
		public void Apply( MinMax minmax )
		{
			minmax.Add ( Left + Right, Top + Bottom );
		}
	}

  internal class Frame : MarginFrame
  {
    public Frame()
    {
    }
  }
}
