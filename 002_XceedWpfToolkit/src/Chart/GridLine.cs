/*
 * A chart primitive for a straight grid line that spans a layout rectangle at one grid position.
 * GridPoint holds the position in grid coordinates. CalculatePoints converts it through the owning
 * AxesGrid into drawing space, then writes the start, the end and a point collection into the
 * LinePrimitiveInfo made by the constructor. AxesGrid must be assigned before CalculatePoints
 * runs.
 */
namespace Xceed.Wpf.Toolkit.Chart
{
  using System.Windows;
  using System.Windows.Media;
  using System.Windows.Automation.Peers;
  using System.Windows.Controls;

  #region public class GridLine : ChartPrimitive
  public class GridLine : ChartPrimitive
  {
    #region Constructors

    #region public GridLine()
    public GridLine()
    {
      this.Info = new LinePrimitiveInfo();
    }
    #endregion

    #region public GridLine( Point point, Orientation orientation )
    public GridLine( Point point, Orientation orientation ) : this()
    {
      this.GridPoint = point;
      this.Orientation = orientation;
    }
    #endregion

    #region public GridLine( Orientation orientation )
    public GridLine( Orientation orientation )
      : this()
    {
      this.Orientation = orientation;
    }
    #endregion

    #endregion

    #region Public Properties

    #region public Point GridPoint {get; internal set;}
    public Point GridPoint
    {
      get
      {
        return m_gridPoint;
      }
      internal set
      {
        if( m_gridPoint != value )
        {
          m_gridPoint = value;
        }
      }
    }
    #endregion

    #region public Orientation Orientation {get; set;}
    public Orientation Orientation
    {
      get
      {
        return m_orientation;
      }
      set
      {
        if( m_orientation != value )
        {
          m_orientation = value;
          this.OnOrientationChanged();
        }
      }
    }
    #endregion

    #region internal AxesGrid AxesGrid {get; set;}
    /// <summary>
    /// The setter is internal. CalculatePoints uses this grid's GetActualPoint to map GridPoint to
    /// drawing coordinates.
    /// </summary>
    internal AxesGrid AxesGrid
    {
      get
      {
        return m_axesGrid;
      }
      set
      {
        if( m_axesGrid != value )
        {
          m_axesGrid = value;
        }
      }
    }
    #endregion

    #region internal virtual void CalculatePoints(Rect layoutRect)
    /// <summary>
    /// A horizontal line keeps the converted Y and runs from the rectangle's left edge to its right
    /// edge. A vertical line keeps X and runs from top to bottom. For example, converted point (30,
    /// 80) in rect (0, 0, 200, 100) gives (0, 80)-(200, 80) when horizontal.
    /// </summary>
    internal virtual void CalculatePoints( Rect layoutRect )
    {
      PointCollection points = new PointCollection();

      LinePrimitiveInfo info = this.Info as LinePrimitiveInfo;

      Point newPoint = m_axesGrid.GetActualPoint( GridPoint );
      Point point1 = new Point();
      Point point2 = new Point();

      if( info != null )
      {
        if( this.Orientation == Orientation.Horizontal )
        {
          point1 = new Point( layoutRect.Left, newPoint.Y );
          point2 = new Point( layoutRect.Right, newPoint.Y );
        }
        else
        {
          point1 = new Point( newPoint.X, layoutRect.Top );
          point2 = new Point( newPoint.X, layoutRect.Bottom );
        }
        points.Add( point1 );
        points.Add( point2 );
        info.XStart = point1.X;
        info.YStart = point1.Y;
        info.XEnd = point2.X;
        info.YEnd = point2.Y;
        info.Points = points;
      }
    }
    #endregion

    #endregion

    #region Protected Methods

    #region protected virtual void OnOrientationChanged()
    /// <summary>
    /// Called only when Orientation actually changes. It is empty here and left for subclasses.
    /// </summary>
    protected virtual void OnOrientationChanged()
    {
    }
    #endregion
    #endregion

    #region Member

    private Point m_gridPoint;
    /// <summary>
    /// Lines are horizontal unless set otherwise.
    /// </summary>
    private Orientation m_orientation = Orientation.Horizontal;
    private AxesGrid m_axesGrid;
    #endregion
  }
  #endregion
}
