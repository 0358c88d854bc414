using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit.Chart
{
  /// <summary>
  /// A plotting area of a Chart: holds series, shows their primitives, and on each arrange runs
  /// their layout engines (PerformLayout, then ArrangePrimitives) over the united data ranges.
  /// </summary>
  public class Area : Panel
  {
    private readonly SeriesList<Series> m_series = new SeriesList<Series>();
    private readonly TitleLabel m_titleLabel = new TitleLabel();

    public Area()
    {
      // The AxesGrid must exist before SyncChildren, which reads its grid lines, ticks and labels.
      this.AxesGrid = new AxesGrid( this );
      this.YAxis = new Axis();
      // Subscribed before any series arrives, so every added series gets its Area set.
      m_series.ListChanged += this.OnSeriesListChanged;
      this.SyncChildren();
    }

    public event EventHandler LegendRefresh;

    public SeriesList<Series> Series
    {
      get { return m_series; }
    }

    /// <summary>Shown centred at the top of the area; the legend groups the area's series under it.</summary>
    public string Title
    {
      get
      {
        return m_titleLabel.Text;
      }
      set
      {
        m_titleLabel.Text = value;
        // The getter reads Text, while Content is what the label displays, so both are set.
        m_titleLabel.Content = value;
        this.InvalidateArrange();
        this.RaiseLegendRefresh();
      }
    }

    /// <summary>Whether the grid lines, ticks and value labels are shown (not for a doughnut).</summary>
    internal bool ShowAxesGrid
    {
      // True for an area with no series, since All over an empty list is true.
      get { return m_series.All( s => s.Layout.LayoutType != PredefinedLayoutTypes.Doughnut ); }
    }

    public AxesGrid AxesGrid { get; private set; }

    public Axis YAxis { get; private set; }

    public Rect LayoutBounds { get; private set; }

    public Point GetActualPoint( Point point )
    {
      return this.AxesGrid.GetActualPoint( point );
    }

    public Rect GetSeriesLayoutBounds()
    {
      return this.LayoutBounds;
    }

    /// <summary>
    /// For a series laid out side by side: X, the distance from a point's X to its column's left
    /// edge, and Y, the column width (0.8 of a unit shared by the side-by-side series). Others get 0, 0.
    /// </summary>
    public DataPoint GetSideBySideSeriesInfo( Series series )
    {
      // The order of the side-by-side series in the list sets each one's column index.
      Series[] sideBySide = m_series.Where( s => s.Layout.LayoutMode == LayoutMode.SideBySide ).ToArray();
      int index = Array.IndexOf( sideBySide, series );
      if( index < 0 )
        return new DataPoint( 0, 0 );

      const double groupWidth = 0.8;
      double width = groupWidth / sideBySide.Length;
      // For example, with two series the width is 0.4 and X is 0.4 and 0. With three, the width is
      // about 0.267 and X is 0.4, 0.133 and -0.133.
      return new DataPoint( groupWidth / 2 - index * width, width );
    }

    internal void OnSeriesRefreshed( Series series )
    {
      this.SyncChildren();
      this.InvalidateMeasure();
      this.RaiseLegendRefresh();
    }

    protected override Size MeasureOverride( Size availableSize )
    {
      foreach( UIElement child in this.InternalChildren )
        child.Measure( availableSize );

      // An infinite dimension is reported as 0, because a measured size may not be infinite.
      double width = double.IsInfinity( availableSize.Width ) ? 0 : availableSize.Width;
      double height = double.IsInfinity( availableSize.Height ) ? 0 : availableSize.Height;
      return new Size( width, height );
    }

    protected override Size ArrangeOverride( Size finalSize )
    {
      Rect bounds = new Rect( finalSize );
      this.LayoutBounds = bounds;
      this.AxesGrid.LayoutBounds = bounds;

      m_titleLabel.Visibility = string.IsNullOrEmpty( this.Title ) ? Visibility.Collapsed : Visibility.Visible;
      // The title is measured without limits, so its full height sets the centre Y of the title.
      m_titleLabel.Measure( new Size( double.PositiveInfinity, double.PositiveInfinity ) );
      m_titleLabel.CenterLocation = new Point( finalSize.Width / 2, m_titleLabel.DesiredSize.Height / 2 );
      m_titleLabel.PerformLayout();

      DataRange xRange = null;
      DataRange yRange = null;
      foreach( Series series in m_series )
      {
        // The ranges are reset first so that PerformLayout recomputes them; xRange and yRange
        // start at null.
        series.XRange = null;
        series.YRange = null;
        series.Layout.PerformLayout( series );
        xRange += series.XRange;
        yRange += series.YRange;
      }

      // All PerformLayout calls run before any ArrangePrimitives, so primitives are placed against
      // the ranges of every series.
      this.AxesGrid.XRange = xRange;
      this.AxesGrid.YRange = yRange;
      this.AxesGrid.ArrangeLevels( this.ShowAxesGrid );

      foreach( Series series in m_series )
        series.Layout.ArrangePrimitives( series );

      return finalSize;
    }

    private void OnSeriesListChanged( object sender, ListChangedEventArgs<Series> e )
    {
      // Old series are detached before new ones are attached, so setting an item to the same
      // series leaves it attached.
      if( e.OldItems != null )
      {
        foreach( Series series in e.OldItems )
        {
          if( series != null )
            series.Area = null;
        }
      }

      if( e.NewItems != null )
      {
        foreach( Series series in e.NewItems )
        {
          if( series != null )
          {
            series.Area = this;
            series.Refresh();
          }
        }
      }

      this.SyncChildren();
      this.InvalidateMeasure();
      this.RaiseLegendRefresh();
    }

    private void SyncChildren()
    {
      // The children are rebuilt from scratch in a fixed order: grid lines, ticks, labels, title,
      // then each series' primitives and hints. Later children draw on top.
      this.InternalChildren.Clear();
      foreach( GridLine line in this.AxesGrid.GridLines )
        this.InternalChildren.Add( line );

      foreach( Tick tick in this.AxesGrid.Ticks )
        this.InternalChildren.Add( tick );

      foreach( LevelLabel label in this.AxesGrid.Labels )
        this.InternalChildren.Add( label );

      this.InternalChildren.Add( m_titleLabel );
      foreach( Series series in m_series )
      {
        foreach( ChartPrimitive primitive in series.LayoutPrimitives )
          this.InternalChildren.Add( primitive );

        foreach( ChartPrimitive hint in series.LayoutHints )
          this.InternalChildren.Add( hint );
      }
    }

    private void RaiseLegendRefresh()
    {
      // A local copy keeps the null check and the call on the same handler.
      EventHandler handler = this.LegendRefresh;
      if( handler != null )
        handler( this, EventArgs.Empty );
    }
  }
}
