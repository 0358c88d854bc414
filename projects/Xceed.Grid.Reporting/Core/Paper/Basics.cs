using System;
using System.Collections;

namespace Xceed.Reporting.Paper
{
  /// <summary>
  /// Axes along which a layouter stacks its children or an element keeps its aspect.
  /// </summary>
  [Flags]
  internal enum Axis
  {
    None = 0,
    Horizontal = 1,
    Vertical = 2,
    /// <summary>
    /// Both is 1 | 2 = 3.
    /// </summary>
    Both = Horizontal | Vertical,
  }

  [Flags]
  internal enum RectangleFlags
  {
    None = 0,
    /// <summary>
    /// Each flag is its own bit, so X | Height is 9.
    /// </summary>
    X = 1,
    Y = 2,
    Width = 4,
    Height = 8,
  }

  internal enum LayoutPhase
  {
    AskSizeLimits,
    Layout,
  }

  /// <summary>
  /// How the size limits of a container are read: as the size of its box (margins included), of its
  /// content, or as constraints given to its children.
  /// </summary>
  internal enum SizeLimitsInterpretation
  {
    Box,
    Content,
    Constraints,
  }

  internal enum ElementsLayouting
  {
    Vertical,
    Horizontal,
    Layered,
  }

  /// <summary>
  /// When an expression property is evaluated during the rendering of a report.
  /// </summary>
  internal enum ExpressionSchedule
  {
    /// <summary>
    /// Default is 0, so an unset schedule reads as Default.
    /// </summary>
    Default = 0,
    Unspecified,
    Unknown,
    Inherit,
    DontCare,
    Never,
    OnCreation,
    OnSetup,
    Prepare,
    EveryPage,
  }

  internal enum ImageSizing
  {
    Flexible,
    Fixed,
  }

  internal enum ImageAreaSizing
  {
    ImageSize,
    Infinite,
    Zero,
    Ignore,
  }

  /// <summary>
  /// Anything that can be laid out: it has layout settings (Area), receives layout results
  /// (Results) and contributes its size limits to its parent.
  /// </summary>
  internal interface ILayoutable
  {
    Area Area { get; }
    AreaResults Results { get; }
    void GetMinMax( MinMax minmax, MinMax constraints, LayoutableCollection parentList, object context );
  }

  internal interface IGroup
  {
    IList Items { get; }
  }

  /// <summary>
  /// An element that holds one element (repeated or wrapped).
  /// </summary>
  internal interface IElementContainer
  {
    object Element { get; }
  }

  internal interface ILayeredLayouter
  {
  }

  internal interface I2DLayouter
  {
  }

  internal interface IHorizontalLayouter
  {
  }

  internal interface IVerticalLayouter
  {
  }

  internal interface IHorizontalBorder
  {
  }

  internal interface IVerticalBorder
  {
  }

  /// <summary>
  /// Binds a renderer member to the "…Expression" and "…ExpressionSchedule" properties of its element.
  /// </summary>
  [AttributeUsage( AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true )]
  internal class BindToElementExpressionAttribute : Attribute
  {
    public BindToElementExpressionAttribute( string expressionPropertyName, string expressionSchedulePropertyName )
    {
      this.ExpressionPropertyName = expressionPropertyName;
      this.ExpressionSchedulePropertyName = expressionSchedulePropertyName;
    }

    public readonly string ExpressionPropertyName;
    public readonly string ExpressionSchedulePropertyName;
  }

  /// <summary>
  /// Limit values and tests of the layout engine. NaN marks a value that is not set (invalid),
  /// positive infinity a size without bound.
  /// </summary>
  internal static class Limits
  {
    /// <summary>
    /// NaN marks "not set". Every comparison with NaN is false, so validity has to be tested with
    /// IsNaN, as the methods below do, not with == or &lt;.
    /// </summary>
    public const double InvalidWidth = double.NaN;
    public const double InvalidHeight = double.NaN;

    public static readonly PointD InvalidPosition = new PointD( double.NaN, double.NaN );
    public static readonly SizeD InvalidSize = new SizeD( double.NaN, double.NaN );
    public static readonly SizeD EmptySize = new SizeD( 0.0, 0.0 );
    public static readonly SizeD InfiniteSize = new SizeD( double.PositiveInfinity, double.PositiveInfinity );
    public static readonly RectangleD InvalidBounds = new RectangleD( double.NaN, double.NaN, double.NaN, double.NaN );
    public static readonly RectangleD EmptyBounds = new RectangleD( 0.0, 0.0, 0.0, 0.0 );
    public static readonly MinMax.Struct InvalidMinMax = new MinMax.Struct( double.NaN );
    /// <summary>
    /// Minimum 0 and maximum positive infinity: a size with no bound. InfiniteSizeLimits holds the
    /// same values.
    /// </summary>
    public static readonly MinMax.Struct InfiniteMinMax = new MinMax.Struct( 0.0, double.PositiveInfinity, 0.0 );
    public static readonly MinMax.Struct InfiniteSizeLimits = new MinMax.Struct( 0.0, double.PositiveInfinity, 0.0 );

    public static bool IsSizeValid( double size )
    {
      return !double.IsNaN( size );
    }

    public static bool IsSizeInvalid( double size )
    {
      return double.IsNaN( size );
    }

    public static bool IsSizeValidAndPositive( double size )
    {
      // Positive infinity passes this test, while NaN, 0 and negative sizes fail it.
      return !double.IsNaN( size ) && size > 0.0;
    }

    public static bool IsPositionValid( double position )
    {
      return !double.IsNaN( position );
    }

    public static bool IsPositionInvalid( double position )
    {
      return double.IsNaN( position );
    }

    public static bool IsWeightValid( double weight )
    {
      // NaN fails this test as well, since the comparison is false.
      return weight >= 0.0;
    }

    public static bool IsInfinite( double size )
    {
      // Only positive infinity counts as infinite. Negative infinity returns false.
      return double.IsPositiveInfinity( size );
    }
  }

  /// <summary>
  /// Double-precision rectangle, the twin of RectangleF over PointD and SizeD.
  /// </summary>
  [Serializable]
  internal struct RectangleD
  {
    public double X;
    public double Y;
    public double Width;
    public double Height;

    public static readonly RectangleD Empty = new RectangleD( 0.0, 0.0, 0.0, 0.0 );

    public RectangleD( RectangleD rectangle )
      : this( rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height )
    {
    }

    public RectangleD( PointD location, SizeD size )
      : this( location.X, location.Y, size.Width, size.Height )
    {
    }

    public RectangleD( double x, double y, double width, double height )
    {
      this.X = x;
      this.Y = y;
      this.Width = width;
      this.Height = height;
    }

    /// <summary>
    /// From one corner to the opposite one (the size is negative when the second corner lies
    /// left of or above the first).
    /// </summary>
    public RectangleD( PointD corner1, PointD corner2 )
      : this( corner1.X, corner1.Y, corner2.X - corner1.X, corner2.Y - corner1.Y )
    {
    }

    public RectangleD( System.Drawing.PointF corner1, System.Drawing.PointF corner2 )
      : this( new PointD( corner1 ), new PointD( corner2 ) )
    {
    }

    public RectangleD( System.Drawing.RectangleF rectangle )
      : this( rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height )
    {
    }

    public PointD Location
    {
      get { return new PointD( this.X, this.Y ); }
      set { this.X = value.X; this.Y = value.Y; }
    }

    public SizeD Size
    {
      get { return new SizeD( this.Width, this.Height ); }
      set { this.Width = value.Width; this.Height = value.Height; }
    }

    public double Left { get { return this.X; } }
    public double Top { get { return this.Y; } }
    public double Right { get { return this.X + this.Width; } }
    public double Bottom { get { return this.Y + this.Height; } }

    public void Offset( double x, double y )
    {
      this.X += x;
      this.Y += y;
    }

    public void Offset( PointD point )
    {
      this.Offset( point.X, point.Y );
    }

    /// <summary>
    /// Grows by the given amount on each side: (0, 0, 10, 10) inflated by (2, 3) becomes (-2, -3,
    /// 14, 16).
    /// </summary>
    public void Inflate( double x, double y )
    {
      this.X -= x;
      this.Y -= y;
      this.Width += 2 * x;
      this.Height += 2 * y;
    }

    /// <summary>
    /// Half-open: the right and bottom edges are excluded, so (0, 0, 10, 10) contains (0, 0) but
    /// not (10, 5).
    /// </summary>
    public bool Contains( double x, double y )
    {
      return x >= this.X && x < this.Right && y >= this.Y && y < this.Bottom;
    }

    /// <summary>
    /// The comparisons are strict, so rectangles that only share an edge do not intersect.
    /// </summary>
    public bool IntersectsWith( RectangleD rect )
    {
      return rect.X < this.Right && this.X < rect.Right && rect.Y < this.Bottom && this.Y < rect.Bottom;
    }

    public static RectangleD Intersect( RectangleD a, RectangleD b )
    {
      double x1 = Math.Max( a.X, b.X );
      double x2 = Math.Min( a.Right, b.Right );
      double y1 = Math.Max( a.Y, b.Y );
      double y2 = Math.Min( a.Bottom, b.Bottom );
      // Rectangles that touch give a zero-size rectangle: (0, 0, 10, 10) and (10, 0, 5, 10) give
      // (10, 0, 0, 10). Disjoint ones, and any NaN coordinate, give Empty at the origin.
      if( x2 >= x1 && y2 >= y1 )
        return new RectangleD( x1, y1, x2 - x1, y2 - y1 );
      return RectangleD.Empty;
    }

    /// <summary>
    /// Empty rectangles still count through their location: Empty combined with (5, 5, 1, 1) gives
    /// (0, 0, 6, 6).
    /// </summary>
    public static RectangleD Union( RectangleD a, RectangleD b )
    {
      double x1 = Math.Min( a.X, b.X );
      double x2 = Math.Max( a.Right, b.Right );
      double y1 = Math.Min( a.Y, b.Y );
      double y2 = Math.Max( a.Bottom, b.Bottom );
      return new RectangleD( x1, y1, x2 - x1, y2 - y1 );
    }

    /// <summary>
    /// Both sizes must be zero: a rectangle of 0 by 5 is not empty.
    /// </summary>
    public bool IsEmpty()
    {
      return this.Width == 0.0 && this.Height == 0.0;
    }

    public System.Drawing.RectangleF ToRectangleF()
    {
      return new System.Drawing.RectangleF( (float)this.X, (float)this.Y, (float)this.Width, (float)this.Height );
    }

    public System.Drawing.Rectangle ToRectangle()
    {
      return System.Drawing.Rectangle.Round( this.ToRectangleF() );
    }

    public static implicit operator RectangleD( System.Drawing.RectangleF rectangle )
    {
      return new RectangleD( rectangle );
    }

    /// <summary>
    /// Implicit even though double to float can lose precision. Conversion to Rectangle is explicit
    /// because it also rounds.
    /// </summary>
    public static implicit operator System.Drawing.RectangleF( RectangleD rectangle )
    {
      return rectangle.ToRectangleF();
    }

    public static implicit operator RectangleD( System.Drawing.Rectangle rectangle )
    {
      return new RectangleD( rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height );
    }

    public static explicit operator System.Drawing.Rectangle( RectangleD rectangle )
    {
      return rectangle.ToRectangle();
    }

    public static bool operator ==( RectangleD a, RectangleD b )
    {
      // double.Equals treats NaN as equal to NaN, so InvalidBounds == InvalidBounds is true,
      // unlike a comparison with double ==.
      return a.X.Equals( b.X ) && a.Y.Equals( b.Y ) && a.Width.Equals( b.Width ) && a.Height.Equals( b.Height );
    }

    public static bool operator !=( RectangleD a, RectangleD b )
    {
      return !( a == b );
    }

    public override bool Equals( object obj )
    {
      return ( obj is RectangleD ) && ( this == (RectangleD)obj );
    }

    public override int GetHashCode()
    {
      return this.X.GetHashCode() ^ this.Y.GetHashCode() ^ this.Width.GetHashCode() ^ this.Height.GetHashCode();
    }

    public override string ToString()
    {
      // Uses the invariant culture, so the decimal point never depends on the user's culture.
      // Doubled braces print literally: "{X=1,Y=2,Width=3,Height=4}".
      return string.Format( System.Globalization.CultureInfo.InvariantCulture, "{{X={0},Y={1},Width={2},Height={3}}}", this.X, this.Y, this.Width, this.Height );
    }
  }

  #region Layout events

  internal class BoundsAssignedEventArgs : RestartLayoutEventArgs
  {
    /// <summary>
    /// The phase is always Layout for this event.
    /// </summary>
    public BoundsAssignedEventArgs( ILayoutable layoutable, RectangleD bounds, bool fit, SizeD neededSpace, int failureCount, LayoutableCollection parentList, object context )
      : base( layoutable, LayoutPhase.Layout, parentList, context )
    {
      this.Bounds = bounds;
      this.Fit = fit;
      this.NeededSpace = neededSpace;
      this.FailureCount = failureCount;
    }

    /// <summary>
    /// Takes back what the handlers of a layout-results event changed.
    /// </summary>
    public void Use( LayoutResultsEventArgs eventArgs )
    {
      // Copies every field back, including those inherited from the base event arguments, so the
      // handlers' changes to the layoutable, restart flag, list and context are kept too.
      this.Bounds = eventArgs.Bounds;
      this.Fit = eventArgs.Fit;
      this.NeededSpace = eventArgs.NeededSpace;
      this.FailureCount = eventArgs.FailureCount;
      this.Layoutable = eventArgs.Layoutable;
      this.Restart = eventArgs.Restart;
      this.ParentList = eventArgs.ParentList;
      this.Context = eventArgs.Context;
    }

    public RectangleD Bounds;
    public bool Fit;
    public SizeD NeededSpace;
    public int FailureCount;
  }

  internal class ChildrenSizeLimitsPostedEventArgs : RestartLayoutEventArgs
  {
    /// <summary>
    /// The phase is always AskSizeLimits for this event.
    /// </summary>
    public ChildrenSizeLimitsPostedEventArgs( ILayoutable layoutable, ILayoutable cutOffPoint, SizeD neededSpace, LayoutableCollection parentList, object context )
      : base( layoutable, LayoutPhase.AskSizeLimits, parentList, context )
    {
      this.CutOffPoint = cutOffPoint;
      this.NeededSpace = neededSpace;
    }

    public ILayoutable CutOffPoint;
    public SizeD NeededSpace;

    /// <summary>
    /// Axes on which space is missing (strictly positive needed space).
    /// </summary>
    public Axis NeededSpaceAxes
    {
      get
      {
        Axis axes = Axis.None;

        // Only strictly positive space counts: zero, negative and NaN values add no axis.
        if( this.NeededSpace.Width > 0.0 )
          axes |= Axis.Horizontal;

        if( this.NeededSpace.Height > 0.0 )
          axes |= Axis.Vertical;

        return axes;
      }
    }
  }

  internal delegate void SizeLimitsPostedEventHandler( AreaResults sender, SizeLimitsPostedEventArgs eventArgs );
  internal delegate void BoundsAssignedEventHandler( AreaResults sender, BoundsAssignedEventArgs eventArgs );
  internal delegate void LayoutResultsEventHandler( AreaResults sender, LayoutResultsEventArgs eventArgs );
  internal delegate void LayoutEventHandler( AreaResults sender, LayoutEventArgs eventArgs );
  /// <summary>
  /// Group events are sent by GroupAreaResults, the others by AreaResults. Only BreakValue takes a
  /// plain object as sender.
  /// </summary>
  internal delegate void ChildrenSizeLimitsPostedEventHandler( GroupAreaResults sender, ChildrenSizeLimitsPostedEventArgs eventArgs );
  internal delegate void KeepTogetherEventHandler( GroupAreaResults sender, KeepTogetherEventArgs eventArgs );
  internal delegate void IntermediateLayoutableEventHandler( GroupAreaResults sender, IntermediateLayoutableEventArgs eventArgs );
  internal delegate void BreakValueEventHandler( object sender, BreakValueEventArgs eventArgs );

  #endregion
}
