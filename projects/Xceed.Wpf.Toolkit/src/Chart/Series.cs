using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.Chart
{
  /// <summary>
  /// A set of data points drawn by one layout engine (columns by default) in an Area. Refresh
  /// rebuilds its primitives through the engine; the Area lays them out.
  /// </summary>
  public class Series
  {
    private readonly DataPointsList<DataPoint> m_dataPoints = new DataPointsList<DataPoint>();
    private readonly ChartPrimitivesList<ChartPrimitive> m_layoutPrimitives = new ChartPrimitivesList<ChartPrimitive>();
    private readonly ChartPrimitivesList<ChartPrimitive> m_layoutHints = new ChartPrimitivesList<ChartPrimitive>();
    private LayoutEngine m_layout;
    private DataTemplate m_hintLineTemplate;
    private DataTemplate m_hintLabelTemplate;

    public Series()
    {
      this.DefaultInterior = new SolidColorBrush( Colors.SteelBlue );
      this.HintLineLength = 10d;
      m_dataPoints.ListChanged += ( sender, e ) => this.Refresh();
    }

    public Area Area { get; internal set; }

    public DataPointsList<DataPoint> DataPoints
    {
      get { return m_dataPoints; }
    }

    public ChartPrimitivesList<ChartPrimitive> LayoutPrimitives
    {
      get { return m_layoutPrimitives; }
    }

    public ChartPrimitivesList<ChartPrimitive> LayoutHints
    {
      get { return m_layoutHints; }
    }

    /// <summary>The engine that draws the series; a ColumnLayout until another is set.</summary>
    public LayoutEngine Layout
    {
      get
      {
        if( m_layout == null )
          m_layout = new ColumnLayout();

        return m_layout;
      }
      set
      {
        m_layout = value;
        this.Template = null;
        this.Refresh();
      }
    }

    public string Title { get; set; }

    public SolidColorBrush DefaultInterior { get; set; }

    public bool UseGradientBackground { get; set; }

    public bool UseAnimations { get; set; }

    public bool IsSmooth { get; set; }

    public bool ShowHintLabels { get; set; }

    public bool ShowPointsInLegend { get; set; }

    public double HintLineLength { get; set; }

    /// <summary>Room left between doughnut slices.</summary>
    public double Spacing { get; set; }

    public DataTemplate Template { get; set; }

    public DataTemplate MarkerTemplate { get; set; }

    /// <summary>The hint's line template; NativeHintLineTemplate of the chart's resources until one is set.</summary>
    public DataTemplate HintLineTemplate
    {
      get { return m_hintLineTemplate ?? ( DataTemplate )LayoutEngine.DefaultResources[ "NativeHintLineTemplate" ]; }
      set { m_hintLineTemplate = value; }
    }

    /// <summary>The hint's label template; NativeHintLabelTemplate of the chart's resources until one is set.</summary>
    public DataTemplate HintLabelTemplate
    {
      get { return m_hintLabelTemplate ?? ( DataTemplate )LayoutEngine.DefaultResources[ "NativeHintLabelTemplate" ]; }
      set { m_hintLabelTemplate = value; }
    }

    /// <summary>The data range the layout covered; united by the engine in PerformLayout.</summary>
    public DataRange XRange { get; set; }

    public DataRange YRange { get; set; }

    public DataPoint[] GetSortedPoints()
    {
      DataPoint[] points = m_dataPoints.ToArray();
      Array.Sort( points, new DataPointComparer() );
      return points;
    }

    /// <summary>Rebuilds the primitives and hints through the layout engine and has the area lay them out again.</summary>
    public void Refresh()
    {
      LayoutEngine layout = this.Layout;

      if( this.Template == null )
        layout.ApplyDefaultTemplate( this );

      m_layoutPrimitives.Clear();
      m_layoutHints.Clear();
      layout.CreateElements( this, m_layoutPrimitives );
      layout.CreateHints( this, m_layoutHints );

      if( this.Area != null )
        this.Area.OnSeriesRefreshed( this );
    }
  }

  /// <summary>An axis of an area: Reversed runs its values the other way (Y down).</summary>
  public class Axis
  {
    public bool Reversed { get; set; }
  }

  /// <summary>
  /// The grid of an area: maps data values to points of its LayoutBounds over its X and Y ranges,
  /// and draws a horizontal grid line and a value label at each of Divisions + 1 levels of the Y
  /// range, a tick and a value label at each level of the X range.
  /// </summary>
  public class AxesGrid
  {
    internal const int Divisions = 5;

    private readonly GridPrimitivesList<GridLine> m_gridLines = new GridPrimitivesList<GridLine>();
    private readonly TicksList<Tick> m_ticks = new TicksList<Tick>();
    private readonly LabelsList<LevelLabel> m_labels = new LabelsList<LevelLabel>();

    internal AxesGrid( Area area )
    {
      this.Area = area;

      for( int level = 0; level <= Divisions; level++ )
      {
        GridLine line = new GridLine( Orientation.Horizontal );
        line.AxesGrid = this;
        line.Info.Interior = Brushes.LightGray;
        m_gridLines.Add( line );

        Tick tick = new Tick( Orientation.Vertical );
        tick.AxesGrid = this;
        tick.Info.Interior = Brushes.Gray;
        m_ticks.Add( tick );

        m_labels.Add( new LevelLabel() { Level = level } );
        m_labels.Add( new LevelLabel() { Level = level } );
      }
    }

    internal Area Area { get; private set; }

    public Rect LayoutBounds { get; internal set; }

    public DataRange XRange { get; internal set; }

    public DataRange YRange { get; internal set; }

    public GridPrimitivesList<GridLine> GridLines
    {
      get { return m_gridLines; }
    }

    public TicksList<Tick> Ticks
    {
      get { return m_ticks; }
    }

    /// <summary>The Y value labels (even indexes) and the X value labels (odd indexes) of each level.</summary>
    public LabelsList<LevelLabel> Labels
    {
      get { return m_labels; }
    }

    public Point GetActualPoint( DataPoint point )
    {
      return this.GetActualPoint( new Point( point.X, point.Y ) );
    }

    public Point GetActualPoint( Point point )
    {
      Rect bounds = this.LayoutBounds;
      DataRange x = AxesGrid.NonEmpty( this.XRange );
      DataRange y = AxesGrid.NonEmpty( this.YRange );
      double px = bounds.Left + ( point.X - x.Start ) / x.Length * bounds.Width;
      double fy = ( point.Y - y.Start ) / y.Length * bounds.Height;
      double py = this.Area.YAxis.Reversed ? bounds.Top + fy : bounds.Bottom - fy;
      return new Point( px, py );
    }

    /// <summary>Places the lines, ticks and labels of each level over the current ranges and bounds.</summary>
    internal void ArrangeLevels( bool showGrid )
    {
      Rect bounds = this.LayoutBounds;
      DataRange x = AxesGrid.NonEmpty( this.XRange );
      DataRange y = AxesGrid.NonEmpty( this.YRange );
      DataTemplate lineTemplate = ( DataTemplate )LayoutEngine.DefaultResources[ "NativeGridLineTemplate" ];

      for( int level = 0; level <= Divisions; level++ )
      {
        double yValue = y.Start + level * y.Length / Divisions;
        double xValue = x.Start + level * x.Length / Divisions;

        GridLine line = m_gridLines[ level ];
        line.GridPoint = new Point( x.Start, yValue );
        line.CalculatePoints( bounds );
        line.ContentTemplate = lineTemplate;
        line.Content = line.Info;
        line.Visibility = showGrid ? Visibility.Visible : Visibility.Collapsed;
        line.Arrange( new Rect( bounds.Size ) );

        Tick tick = m_ticks[ level ];
        tick.GridPoint = new Point( xValue, y.Start );
        tick.CalculatePoints( bounds );
        tick.ContentTemplate = lineTemplate;
        tick.Content = tick.Info;
        tick.Visibility = line.Visibility;
        tick.Arrange( new Rect( bounds.Size ) );

        // Inside the grid: Y values along the left edge, X values along the bottom (top when reversed).
        AxesGrid.PlaceLabel( m_labels[ level * 2 ], yValue, line.Visibility, label => new Point( bounds.Left + label.DesiredSize.Width / 2, this.GetActualPoint( line.GridPoint ).Y ) );
        AxesGrid.PlaceLabel( m_labels[ level * 2 + 1 ], xValue, line.Visibility, label =>
        {
          Point at = this.GetActualPoint( tick.GridPoint );
          double offset = tick.Length / 2 + label.DesiredSize.Height / 2;
          return new Point( at.X, this.Area.YAxis.Reversed ? at.Y + offset : at.Y - offset );
        } );
      }
    }

    internal static DataRange NonEmpty( DataRange range )
    {
      if( range == null )
        return new DataRange( 0, 1 );

      if( range.Length == 0 )
        return new DataRange( range.Start - 0.5, range.End + 0.5 );

      return range;
    }

    private static void PlaceLabel( LevelLabel label, double value, Visibility visibility, Func<LevelLabel, Point> center )
    {
      string text = value.ToString( "G4", System.Globalization.CultureInfo.CurrentCulture );
      label.Text = text;
      label.Content = text;
      label.Visibility = visibility;
      label.Measure( new Size( double.PositiveInfinity, double.PositiveInfinity ) );
      label.CenterLocation = center( label );
      label.PerformLayout();
    }
  }
}
