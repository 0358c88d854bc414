/*
 * A short tick mark at a grid position that reuses GridLine's line info and AxesGrid conversion.
 * Its Length is a dependency property that defaults to 10. CalculatePoints centers a segment of
 * that length on the converted GridPoint, along X for horizontal ticks and along Y for vertical
 * ones.
 */
namespace Xceed.Wpf.Toolkit.Chart
{
  using System.Windows;
  using System.Windows.Automation.Peers;
  using System.Windows.Controls;

  #region public class Tick : GridLine
  public class Tick : GridLine
  {
    #region Constructors

    #region public Tick()
    /// <summary>
    /// The base GridLine constructor creates the LinePrimitiveInfo.
    /// </summary>
    public Tick()
    { }
    #endregion

    #region public Tick( Orientation orientation )
    public Tick( Orientation orientation )
      : this()
    {
      this.Orientation = orientation;
    }
    #endregion

    #endregion

    #region Public Properties

    #region public double Length {get; set;}
    public double Length
    {
      get
      {
        return ( double )this.GetValue( Tick.LengthProperty );
      }
      set
      {
        this.SetValue( Tick.LengthProperty, value );
      }
    }
    #endregion

    #endregion

    #region Internal Methods

    #region internal override void CalculatePoints(Rect layoutRect)
    /// <summary>
    /// Unlike GridLine, this ignores the layout rectangle and sets only the start and end
    /// coordinates, not Points. For example, converted (50, 120) with Length 10 and vertical
    /// orientation gives (50, 115)-(50, 125).
    /// </summary>
    internal override void CalculatePoints( Rect layoutRect )
    {
      LinePrimitiveInfo info = this.Info as LinePrimitiveInfo;

      Point startPoint = this.AxesGrid.GetActualPoint( this.GridPoint );
      Point endPoint = this.AxesGrid.GetActualPoint( this.GridPoint );
      Point point1 = new Point();
      Point point2 = new Point();

      if( info != null )
      {
        if( this.Orientation == Orientation.Horizontal )
        {
          point1 = new Point( endPoint.X - ( this.Length / 2 ), startPoint.Y );
          point2 = new Point( endPoint.X + ( this.Length / 2 ), startPoint.Y );
        }
        else
        {
          point1 = new Point( startPoint.X, endPoint.Y - ( this.Length / 2 ) );
          point2 = new Point( startPoint.X, endPoint.Y + ( this.Length / 2 ) );
        }

        info.XStart = point1.X;
        info.YStart = point1.Y;
        info.XEnd = point2.X;
        info.YEnd = point2.Y;
      }
    }
    #endregion

    #endregion

    #region Dependency Properties

    #region LengthProperty
    public static readonly DependencyProperty LengthProperty =
        DependencyProperty.Register( "Length", typeof( double ), typeof( Tick ),
        new UIPropertyMetadata( c_TickLength ) );
    #endregion

    #endregion

    #region Constants

    #region TickLength
    private const double c_TickLength = 10;
    #endregion

    #endregion
  }
  #endregion
}
