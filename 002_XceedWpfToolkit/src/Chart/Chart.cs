/*
 * A WPF control that hosts chart areas inside a layout panel with a legend, and keeps the areas
 * list, the visual tree and the legend contents in step. Changes to Areas reach
 * OnAreasListChanged, which hooks or unhooks each area's series and legend-refresh events. Once
 * the template is applied, it also adds the area to the grid or removes it. OnApplyTemplate
 * attaches the panel as a visual child, puts the grid in it and moves areas added earlier into the
 * grid. Measure and arrange pass to the panel, with infinite sizes replaced; RefreshLegendItems
 * rebuilds legend entries from the areas and their series.
 */
namespace Xceed.Wpf.Toolkit.Chart
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Media;
  using System.Windows.Data;
  using System.Windows.Automation.Peers;
  using Xceed.Wpf.Toolkit.Core.UIAutomation;

  #region public class Chart : Control
  public class Chart : Control
  {
    #region Constants

    private const int c_default_size = 100;

    #endregion

    #region Private Members

    /// <summary>
    /// Set by OnApplyTemplate. Until then, areas are only wired to events and are not put in the
    /// grid, because the panel is attached as a visual child only there.
    /// </summary>
    private bool m_bIsTemplateLoaded;
    private LayoutPanel m_panel;
    private LayoutGrid m_grid;
    private AreasList<Area> m_lstAreas;
    private ObservableCollection<LegendItem> m_legendItems = new ObservableCollection<LegendItem>();
    /// <summary>
    /// Copy of the visual children reported through OnVisualChildrenChanged. VisualChildrenCount
    /// and GetVisualChild read from it, so a child added with AddVisualChild is visible to WPF only
    /// through that override.
    /// </summary>
    private ListBase<Visual> m_lstVisualChildren = new ListBase<Visual>();

    #endregion

    #region Public Properties

    #region Public Areas

    public AreasList<Area> Areas
    {
      get
      {
        return m_lstAreas;
      }
    }

    #endregion

    #region public Legend Legend {get; set;}
    public Legend Legend
    {
      get
      {
        return m_panel.Legend;
      }
      set
      {
        m_panel.Legend = value;
      }
    }
    #endregion

    #region public bool ShowLegend {get; set;}
    public bool ShowLegend
    {
      get
      {
        // Both accessors go through the panel's Legend, so they need that Legend to be non-null.
        return this.m_panel.Legend.Visibility == Visibility.Visible;
      }

      set
      {
        this.m_panel.Legend.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
      }
    }
    #endregion

    #endregion

    #region Events

    #region public event ListChangedEventHandler<Series> SeriesChanged;
    public event ListChangedEventHandler<Series> SeriesChanged;

    #endregion

    #endregion

    #region Static Contructor

    static Chart()
    {
      // Points the default style key at Chart so the theme's Chart style supplies the template.
      DefaultStyleKeyProperty.OverrideMetadata( typeof( Chart ), new FrameworkPropertyMetadata( typeof( Chart ) ) );
    }

    #endregion

    #region Public Constructor

    #region public Chart()
    public Chart()
    {
      // Unlocks the license when running inside a designer.
      if( LicenseManager.UsageMode == LicenseUsageMode.Designtime )
      {
        Licenser.Unlock();
      }

      this.Loaded += new RoutedEventHandler( Chart_Loaded );

      m_lstAreas = new AreasList<Area>();
      m_lstAreas.ListChanged += new ListChangedEventHandler<Area>( OnAreasListChanged );

      #region Set up the Legend and LayoutPanel

      Legend legend = new Legend();
      // The legend is created here and held by the panel, and the Legend property reads and writes
      // it through the panel.
      m_panel = new LayoutPanel( legend );

      #endregion

      #region Set up the LayoutGrid 

      m_grid = new LayoutGrid();

      #endregion

      #region Create the CollectionViewSource
      CollectionViewSource legendCollection = new CollectionViewSource();
      legendCollection.Source = m_legendItems;
      // Legend items are grouped first by area title, then by series title. These strings must
      // match property names on LegendItem.
      legendCollection.GroupDescriptions.Add( new PropertyGroupDescription( "AreaTitle" ) );
      legendCollection.GroupDescriptions.Add( new PropertyGroupDescription( "SeriesTitle" ) );
      // The view is live over m_legendItems, so RefreshLegendItems only has to change that
      // collection.
      this.Legend.ItemsSource = legendCollection.View;
      #endregion

    }
    #endregion

    #endregion

    #region Events Procedures

    #region private void Chart_Loaded( object sender, RoutedEventArgs e)
    private void Chart_Loaded( object sender, RoutedEventArgs e )
    {
      // License verification is queued on the dispatcher rather than run inside the Loaded
      // handler.
      this.Dispatcher.BeginInvoke( new Action( Licenser.VerifyLicense ) );
    }
    #endregion

    #region private void OnSeriesChanged(object sender, ListChangedEventArgs<Series> e)
    /// <summary>
    /// Passes a series list change from any hooked area on to listeners, with the chart as sender.
    /// </summary>
    private void OnSeriesChanged( object sender, ListChangedEventArgs<Series> e )
    {
      if( this.SeriesChanged != null )
      {
        this.SeriesChanged( this, e );
      }
    }
    #endregion

    #region private void OnAreasListChanged(object sender, ListChangedEventArgs<Area> e)
    private void OnAreasListChanged( object sender, ListChangedEventArgs<Area> e )
    {
      // Set replaces items, so the old areas are unhooked before the new ones are hooked. Remove
      // and Clear carry the affected areas in OldItems. Any other action type changes nothing here
      // but still reaches the arrange check below.
      switch( e.ActionType )
      {
        case ListActionType.Set:
          ProcessAreas( e.OldItems, false );
          ProcessAreas( e.NewItems, true );
          break;

        case ListActionType.Insert:
          ProcessAreas( e.NewItems, true );
          break;

        case ListActionType.Remove:
        case ListActionType.Clear:
          ProcessAreas( e.OldItems, false );
          break;
      }

      // A new arrange is requested only once the control has loaded.
      if( this.IsLoaded )
      {
        this.InvalidateArrange();
      }
    }
    #endregion

    #endregion

    #region Overrides

    #region MeasureOverride

    #region protected override int VisualChildrenCount
    protected override int VisualChildrenCount
    {
      get
      {
        return m_lstVisualChildren.Count;
      }
    }
    #endregion

    #region protected override Visual GetVisualChild( int index )
    protected override Visual GetVisualChild( int index )
    {
      return m_lstVisualChildren[ index ];
    }
    #endregion

    #region protected override void OnVisualChildrenChanged( DependencyObject visualAdded, DependencyObject visualRemoved )
    /// <summary>
    /// Keeps m_lstVisualChildren in the order WPF reports additions, which is the order
    /// GetVisualChild returns them in.
    /// </summary>
    protected override void OnVisualChildrenChanged( DependencyObject visualAdded, DependencyObject visualRemoved )
    {
      if( visualAdded != null )
      {
        m_lstVisualChildren.Add( (Visual) visualAdded );
      }

      if( visualRemoved != null )
      {
        m_lstVisualChildren.Remove( (Visual) visualRemoved );
      }

      base.OnVisualChildrenChanged( visualAdded, visualRemoved );
    }
    #endregion

    #region protected override Size ArrangeOverride( Size arrangeBounds )
    protected override Size ArrangeOverride( Size arrangeBounds )
    {
      // Infinite bounds become real sizes before the panel is arranged at the origin. The chart
      // still reports the bounds it was given.
      Size measureSize = CorrectSize( arrangeBounds );

      Rect rectCoord = new Rect( new Point( 0, 0 ), measureSize );
      m_panel.Arrange( rectCoord );

      return arrangeBounds;
    }
    #endregion

    #region protected override Size MeasureOverride(Size constraint)
    protected override Size MeasureOverride( Size constraint )
    {
      // The panel is measured with the corrected size, but the chart's own desired size comes from
      // the base Control measure.
      Size measureSize = CorrectSize( constraint );
      m_panel.Measure( measureSize );

      return base.MeasureOverride( constraint );
    }
    #endregion

    #endregion

    #region OnApplyTemplate
    public override void OnApplyTemplate()
    {
      m_bIsTemplateLoaded = true;

      if( m_panel != null )
      {
        // Adding the panel as a visual child goes through OnVisualChildrenChanged and so lands in
        // m_lstVisualChildren.
        this.AddVisualChild( m_panel );

        if( m_grid != null )
        {
          m_panel.Children.Add( m_grid );

          // Areas added before the template was applied were only hooked to events. They join the
          // grid here and are measured again.
          foreach( Area area in m_lstAreas )
          {
            m_grid.Children.Add( area );
            area.InvalidateMeasure();
          }
        }
      }

      base.OnApplyTemplate();
    }
    #endregion

    #endregion

    #region Public Methods

    public virtual void RefreshLegendItems()
    {
      // Entries are rebuilt from scratch on each call, so the grouped view matches the current
      // areas and series.
      m_legendItems.Clear();

      Brush seriesColor = null;
      foreach( Area area in m_lstAreas )
      {
        foreach( Series series in area.Series )
        {
          // A series gets one entry in its default interior color. When ShowPointsInLegend is set,
          // it gets one entry per layout primitive instead, labeled by that primitive's data
          // point.
          if( series.ShowPointsInLegend == false )
          {
            seriesColor = series.DefaultInterior;
            m_legendItems.Add( new LegendItem( series.Title,
              area.Title, series.Title, seriesColor ) );
          }
          else
          {
            foreach( ChartPrimitive prim in series.LayoutPrimitives )
            {
              m_legendItems.Add( new LegendItem( prim.DataPoint.Label,
                area.Title, series.Title, prim.Info.Interior ) );
            }
          }
        }
      }
      // The panel recomputes the legend's size after its items change.
      m_panel.ResetLegendSize();
    }

    /// <summary>
    /// Subscribed to each area's LegendRefresh in ProcessAreas.
    /// </summary>
    protected virtual void OnLegendRefresh( object sender, EventArgs e )
    {
      this.RefreshLegendItems();
    }

    #region protected override AutomationPeer OnCreateAutomationPeer()
    protected override AutomationPeer OnCreateAutomationPeer()
    {
      return new GenericAutomationPeer( this );
    }
    #endregion

    #endregion

    #region Protected Methods

    #region protected Size CorrectSize( Size size )
    /// <summary>
    /// Replaces only a dimension that is infinite: a positive Width or Height is used, otherwise
    /// c_default_size. For example, (Infinity, 250) with Width unset (NaN, which is not &gt; 0)
    /// gives (100, 250); with Width 400 it gives (400, 250).
    /// </summary>
    protected Size CorrectSize( Size size )
    {
      if( size.Width == double.PositiveInfinity )
      {
        if( this.Width > 0 )
        {
          size.Width = this.Width;
        }
        else
        {
          size.Width = c_default_size;
        }
      }

      if( size.Height == double.PositiveInfinity )
      {
        if( this.Height > 0 )
        {
          size.Height = this.Height;
        }
        else
        {
          size.Height = c_default_size;
        }
      }

      return size;
    }

    #endregion

    #endregion

    #region Private Methods

    /// <summary>
    /// Hooks (bAdding true) or unhooks each area's series and legend-refresh events, and after the
    /// template is applied adds the area to the grid or removes it. A null or empty array returns
    /// at once, and null entries are skipped.
    /// </summary>
    private void ProcessAreas( Area[] arrAreas, bool bAdding )
    {
      if( ( arrAreas == null ) || ( arrAreas.Length == 0 ) )
      {
        return;
      }

      Area objArea = null;
      for( int n = 0, nCount = arrAreas.Length; n < nCount; n++ )
      {
        objArea = arrAreas[ n ];

        if( objArea == null )
        {
          continue;
        }

        if( bAdding )
        {
          if( m_bIsTemplateLoaded )
          {
            m_grid.Children.Add( objArea );
          }
          objArea.Series.ListChanged += new ListChangedEventHandler<Series>( OnSeriesChanged );
          objArea.LegendRefresh += new EventHandler( OnLegendRefresh );
          ListChangedEventArgs<Series> e = new ListChangedEventArgs<Series>( 0, null, objArea.Series.ToArray(), ListActionType.Insert );
        }
        else
        {
          if( m_bIsTemplateLoaded )
          {
            m_grid.Children.Remove( objArea );
          }
          // Unsubscribing with a new delegate works because delegate removal matches on target and
          // method, not on the delegate instance.
          objArea.Series.ListChanged -= new ListChangedEventHandler<Series>( OnSeriesChanged );
          objArea.LegendRefresh -= new EventHandler( OnLegendRefresh );
          ListChangedEventArgs<Series> e = new ListChangedEventArgs<Series>( 0, objArea.Series.ToArray(), null, ListActionType.Insert );
        }
      }
    }
    #endregion
  }
  #endregion
}
