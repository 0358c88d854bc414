using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.Chart
{
  /// <summary>The chart's legend: lists its LegendItems, grouped by area and series title.</summary>
  public class Legend : ItemsControl
  {
  }

  public class LegendItemBase
  {
    public string AreaTitle { get; protected set; }

    public string SeriesTitle { get; protected set; }
  }

  public class LegendItem : LegendItemBase
  {
    public LegendItem( string text, string areaTitle, string seriesTitle, Brush color )
    {
      this.Text = text;
      this.AreaTitle = areaTitle;
      this.SeriesTitle = seriesTitle;
      this.Color = color;
    }

    public string Text { get; private set; }

    public Brush Color { get; private set; }
  }

  /// <summary>The chart's panel: the legend on the right at its desired width, the other children (the LayoutGrid) in the rest.</summary>
  public class LayoutPanel : Panel
  {
    private Legend m_legend;

    public LayoutPanel( Legend legend )
    {
      this.Legend = legend;
    }

    public Legend Legend
    {
      get
      {
        return m_legend;
      }
      set
      {
        // The previous legend is removed first, so the panel never holds two legends.
        if( m_legend != null )
          this.Children.Remove( m_legend );

        m_legend = value;
        if( m_legend != null )
          this.Children.Add( m_legend );

        this.ResetLegendSize();
      }
    }

    public void ResetLegendSize()
    {
      this.InvalidateMeasure();
    }

    protected override Size MeasureOverride( Size availableSize )
    {
      double legendWidth = 0;
      // A collapsed legend takes no width.
      if( m_legend != null && m_legend.Visibility != Visibility.Collapsed )
      {
        m_legend.Measure( availableSize );
        legendWidth = m_legend.DesiredSize.Width;
      }

      // Max keeps the remaining width from going negative when the legend is wider than the space.
      Size rest = new Size( Math.Max( 0, availableSize.Width - legendWidth ), availableSize.Height );
      foreach( UIElement child in this.Children )
      {
        if( child != m_legend )
          child.Measure( rest );
      }

      return availableSize;
    }

    protected override Size ArrangeOverride( Size finalSize )
    {
      // The legend is clamped to the final width. For example, desired 150 with final 100 gives a
      // legend of 100 and 0 for the rest.
      double legendWidth = ( m_legend != null && m_legend.Visibility != Visibility.Collapsed ) ? Math.Min( m_legend.DesiredSize.Width, finalSize.Width ) : 0;
      // Arranged even when collapsed, with a width of 0.
      if( m_legend != null )
        m_legend.Arrange( new Rect( finalSize.Width - legendWidth, 0, legendWidth, finalSize.Height ) );

      foreach( UIElement child in this.Children )
      {
        if( child != m_legend )
          child.Arrange( new Rect( 0, 0, finalSize.Width - legendWidth, finalSize.Height ) );
      }

      return finalSize;
    }
  }

  /// <summary>Stacks the chart's areas top to bottom, each the same height.</summary>
  public class LayoutGrid : Panel
  {
    protected override Size MeasureOverride( Size availableSize )
    {
      // Max with 1 avoids dividing by zero when there are no children.
      int count = Math.Max( 1, this.Children.Count );
      // An infinite height is passed on as is, because dividing it would still be infinite.
      Size each = new Size( availableSize.Width, double.IsInfinity( availableSize.Height ) ? availableSize.Height : availableSize.Height / count );
      foreach( UIElement child in this.Children )
        child.Measure( each );

      return new Size( double.IsInfinity( availableSize.Width ) ? 0 : availableSize.Width, double.IsInfinity( availableSize.Height ) ? 0 : availableSize.Height );
    }

    protected override Size ArrangeOverride( Size finalSize )
    {
      int count = Math.Max( 1, this.Children.Count );
      // For example, a height of 300 with three areas gives rows 100 high at 0, 100 and 200.
      double height = finalSize.Height / count;
      for( int i = 0; i < this.Children.Count; i++ )
        this.Children[ i ].Arrange( new Rect( 0, i * height, finalSize.Width, height ) );

      return finalSize;
    }
  }
}

namespace Xceed.Wpf.Toolkit.Core
{
  /// <summary>A resource dictionary loaded from a XAML file of the given assembly (pack URI).</summary>
  public class VersionResourceDictionary : ResourceDictionary
  {
    public VersionResourceDictionary( string assemblyName, string sourcePath )
    {
      // For example, "Asm" and "Themes/A.xaml" give "/Asm;component/Themes/A.xaml".
      this.Source = new Uri( "/" + assemblyName + ";component/" + sourcePath, UriKind.Relative );
    }
  }
}
