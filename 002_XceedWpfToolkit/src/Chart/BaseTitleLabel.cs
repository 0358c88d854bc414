/*
 * A chart primitive that shows text placed by its center point rather than its top-left corner.
 * The text lives in a LabelPrimitiveInfo that the parameterless constructor puts in Info. Setting
 * Text runs PerformLayout, which measures the label with unbounded space and then arranges it so
 * its desired size is centered on the stored center. Setting CenterLocation, X, Y or Orientation
 * does not lay out again, so change those first and then set Text or call PerformLayout.
 */
namespace Xceed.Wpf.Toolkit.Chart
{
  using System.Windows;
  using System.Windows.Media;
  using System.Windows.Automation.Peers;
  using System.Windows.Controls;

  #region public class BaseTitleLabel : ChartPrimitive
  public class BaseTitleLabel : ChartPrimitive
  {
    #region Members

    /// <summary>
    /// Center the label is arranged around. X and Y change its coordinates in place, which works
    /// because this is a field and not a copy returned by a property.
    /// </summary>
    private Point m_centerLocation;
    private TitleOrientation m_titleOrientation;

    #endregion

    #region Public Properties

    #region public Point CenterLocation {get; set;}
    public Point CenterLocation
    {
      get
      {
        return m_centerLocation;
      }
      set
      {
        if( value != m_centerLocation )
        {
          m_centerLocation = value;
        }
      }
    }
    #endregion

    #region public Point Location {get;}
    public Point Location
    {
      get
      {
        // Top-left corner worked out from the center and the rendered size. For example, center
        // (100, 50) with a 40 x 20 label gives (80, 40). Before the first arrange, ActualWidth and
        // ActualHeight are zero, so this equals the center.
        return new Point( m_centerLocation.X - (this.ActualWidth / 2), m_centerLocation.Y - (this.ActualHeight / 2) );
      }
    }
    #endregion

    #region public double X {get; set;}
    public double X
    {
      get
      {
        return m_centerLocation.X;
      }
      set
      {
        m_centerLocation.X = value;
      }
    }
    #endregion

    #region public double Y {get; set;}
    public double Y
    {
      get
      {
        return m_centerLocation.Y;
      }
      set
      {
        m_centerLocation.Y = value;
      }
    }
    #endregion

    #region public string Text {get; set;}
    public string Text
    {
      get
      {
        string text = string.Empty;
        LabelPrimitiveInfo info = this.Info as LabelPrimitiveInfo;
        if( info != null )
        {
          text = info.Text;
        }
        return text;
      }
      set
      {
        LabelPrimitiveInfo info = this.Info as LabelPrimitiveInfo;
        if( ( info != null ) && ( info.Text != value ) )
        {
          info.Text = value;
        }

        // Layout runs even when the text is unchanged or Info is not a LabelPrimitiveInfo, so
        // assigning Text also refreshes placement.
        this.PerformLayout();
      }
    }
    #endregion

    #region public double RealWidth {get;}
    public double RealWidth
    {
      get
      {
        return this.ActualWidth;
      }
    }
    #endregion

    #region public double RealHeight {get;}
    public double RealHeight
    {
      get
      {
        return this.ActualHeight;
      }
    }
    #endregion

    #region public TitleOrientation Orientation {get; set;}
    public TitleOrientation Orientation
    {
      get
      {
        return m_titleOrientation;
      }
      set
      {
        if( m_titleOrientation != value )
        {
          m_titleOrientation = value;
        }
      }
    }
    #endregion

    #endregion

    #region Constructors

    #region public BaseTitleLabel( string text )
    public BaseTitleLabel( string text )
      : this()
    {
      // The Text setter already runs PerformLayout here, during construction.
      this.Text = text;
    }
    #endregion

    #region public BaseTitleLabel()
    public BaseTitleLabel()
    {
      this.Info = new LabelPrimitiveInfo();
    }
    #endregion

    #endregion

    #region Public Methods

    #region public virtual void PerformLayout()
    public virtual void PerformLayout()
    {
      // Rotating through LayoutTransform makes Measure report the rotated footprint, so a vertical
      // title's width and height are swapped before it is centered.
      if( this.Orientation == TitleOrientation.Vertical )
      {
        this.LayoutTransform = new RotateTransform( 90 );
      }

      // Unbounded space lets DesiredSize be the label's natural size.
      this.Measure( new Size( double.MaxValue, double.MaxValue ) );

      Rect newPosition = new Rect( this.Location, this.DesiredSize );
      // The starting location comes from ActualWidth and ActualHeight, which may be stale. It is
      // replaced with one computed from DesiredSize, so centering uses the size that was just
      // measured.
      newPosition.Location = this.GetLocationFromSize( newPosition.Size );
      this.Arrange( newPosition );
    }
    #endregion

    #endregion

    #region Private Methods

    #region private Point GetLocationFromSize(Size size)
    private Point GetLocationFromSize( Size size )
    {
      return new Point( m_centerLocation.X - ( size.Width / 2 ), m_centerLocation.Y - ( size.Height / 2 ) );
    }
    #endregion

    #endregion
  }
  #endregion
}
