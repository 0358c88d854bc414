/*
 * Models one block as a 40 by 20 rectangle outline and works out which side a point touching it
 * lies on. The constructor builds the closed five-point outline from the reference point, then
 * appends a 3-pixel-wide strip around each edge. Hit splits the rectangle into triangles meeting
 * at its center, one per edge, and returns the side of the first triangle that contains the point.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Xceed.Grid.Samples
{
  public class BlockPath
  {
    public BlockPath( Point referencePoint )
    {
      this.ReferencePoint = referencePoint;

      this.AddRectangles();
    }

    public Point ReferencePoint
    {
      get
      {
        // Index 0 is the reference point, because the outline starts and ends there.
        return Point.Round( m_path.PathData.Points[ 0 ] );
      }
      set
      {
        // Assigning a new value rebuilds the bare rectangle, without the widened edges the
        // constructor adds.
        m_path = GetBlockPath( value );
      }
    }

    // Check if the point is touching the ball and invert the direction.
    public HitPointSideEnum Hit( Point hitPoint )
    {
      // This function check the block's 4 sides to locate the segment where hitPoint is then invert the angle.  
      GraphicsPath GpDetectHit = new GraphicsPath();
      PathGradientBrush PgbHit = null;
      HitPointSideEnum hitPointSide = HitPointSideEnum.Up;
      Point hitPointReferencePoint = Point.Round( m_path.PathData.Points[ 0 ] );
      // Center of the block, taken from opposite corners 0 and 2; for reference point (100, 50) it
      // is (120, 60).
      Point hitPointMidPoint = Point.Round( new PointF( ( m_path.PathData.Points[ 0 ].X + m_path.PathData.Points[ 2 ].X ) / 2,
        ( m_path.PathData.Points[ 0 ].Y + m_path.PathData.Points[ 2 ].Y ) / 2 ) );

      // Indexes 1 to 4 give the top, right, bottom and left triangles; (120, 52) falls in the
      // first, giving Up. Higher indexes reach the appended strips and yield Up, as does a point
      // in no triangle.
      for( int i = 1; i < m_path.PathData.Points.Length - 1; i++ )
      {
        GpDetectHit.Reset();
        GpDetectHit.AddPolygon( new Point[] { hitPointReferencePoint, Point.Round( m_path.PathData.Points[ i ] ), 
          hitPointMidPoint } );
        PgbHit = new PathGradientBrush( GpDetectHit );

        if( GpDetectHit.IsVisible( hitPoint ) )
        {
          hitPointSide = GetInvert( i );
          break;
        }

        hitPointReferencePoint = Point.Round( m_path.PathData.Points[ i ] );
      }

      return hitPointSide;
    }

    // Add all rectangles of each row of blocks.
    private void AddRectangles()
    {
      GraphicsPath GpDetectHit = new GraphicsPath();

      // The count is taken once before the loop, so only the four original edges are widened even
      // though AddPath keeps lengthening the path.
      for( int i = 0, count = m_path.PathData.Points.Length - 1; i < count; i++ )
      {
        GpDetectHit.Reset();
        GpDetectHit.AddLine( m_path.PathData.Points[ i ], m_path.PathData.Points[ i + 1 ] );
        GpDetectHit.Widen( new Pen( Color.White, 3 ) );
        m_path.AddPath( GpDetectHit, true );
      }
    }

    // Make path of block and return it.
    public GraphicsPath GetBlockPath( Point referencePoint )
    {
      Point[] points = {  new Point( referencePoint.X, referencePoint.Y ),
                          new Point( ( referencePoint.X + BLOCK_WIDTH ), referencePoint.Y ),
                          new Point( ( referencePoint.X + BLOCK_WIDTH ), ( referencePoint.Y + BLOCK_HEIGHT ) ),
                          new Point( referencePoint.X, ( referencePoint.Y + BLOCK_HEIGHT ) ),
                          new Point( referencePoint.X, referencePoint.Y ) };

      GraphicsPath blockPath = new GraphicsPath();
      blockPath.AddLines( points );

      return blockPath;
    }

    private HitPointSideEnum GetInvert( int InvertSide )
    {
      HitPointSideEnum invertAngle = HitPointSideEnum.Up;

      switch( InvertSide )
      {
        case 2:
          invertAngle = HitPointSideEnum.Right;
          break;
        case 3:
          invertAngle = HitPointSideEnum.Down;
          break;
        case 4:
          invertAngle = HitPointSideEnum.Left;
          break;
      }
      return invertAngle;
    }

    private const int BLOCK_WIDTH = 40;
    private const int BLOCK_HEIGHT = 20;

    private GraphicsPath m_path;
  }
}
