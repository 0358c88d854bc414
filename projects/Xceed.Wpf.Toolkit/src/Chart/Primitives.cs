using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit.Chart
{
  /// <summary>What a chart primitive shows: its templates bind to these values.</summary>
  public class PrimitiveInfoBase : INotifyPropertyChanged
  {
    private object m_content;
    private DataPoint m_dataPoint;
    private double m_h;
    private double m_w;
    private Brush m_interior;
    private bool m_useAnimations;
    private DataRange m_xRange;
    private DataRange m_yRange;

    public event PropertyChangedEventHandler PropertyChanged;

    public object Content
    {
      get { return m_content; }
      // The comparison on object is by reference, so an equal value in a new instance (a boxed
      // number, or a string held as object) still raises PropertyChanged.
      set { if( value != m_content ) { m_content = value; this.OnPropertyChanged( new PropertyChangedEventArgs( "Content" ) ); } }
    }

    public DataPoint DataPoint
    {
      get { return m_dataPoint; }
      set { if( value != m_dataPoint ) { m_dataPoint = value; this.OnPropertyChanged( new PropertyChangedEventArgs( "DataPoint" ) ); } }
    }

    /// <summary>
    /// A double compares by value, but NaN never equals itself, so setting NaN over NaN raises
    /// PropertyChanged every time.
    /// </summary>
    public double H
    {
      get { return m_h; }
      set { if( value != m_h ) { m_h = value; this.OnPropertyChanged( new PropertyChangedEventArgs( "H" ) ); } }
    }

    public double W
    {
      get { return m_w; }
      set { if( value != m_w ) { m_w = value; this.OnPropertyChanged( new PropertyChangedEventArgs( "W" ) ); } }
    }

    public Brush Interior
    {
      get { return m_interior; }
      set { if( value != m_interior ) { m_interior = value; this.OnPropertyChanged( new PropertyChangedEventArgs( "Interior" ) ); } }
    }

    public bool UseAnimations
    {
      get { return m_useAnimations; }
      set { if( value != m_useAnimations ) { m_useAnimations = value; this.OnPropertyChanged( new PropertyChangedEventArgs( "UseAnimations" ) ); } }
    }

    public DataRange XRange
    {
      get { return m_xRange; }
      set { if( value != m_xRange ) { m_xRange = value; this.OnPropertyChanged( new PropertyChangedEventArgs( "XRange" ) ); } }
    }

    public DataRange YRange
    {
      get { return m_yRange; }
      set { if( value != m_yRange ) { m_yRange = value; this.OnPropertyChanged( new PropertyChangedEventArgs( "YRange" ) ); } }
    }

    protected virtual void OnPropertyChanged( PropertyChangedEventArgs e )
    {
      // The handler is read once so that one removed between the null check and the call cannot
      // leave a null to invoke.
      PropertyChangedEventHandler handler = this.PropertyChanged;
      if( handler != null )
        handler( this, e );
    }
  }

  public class ColumnPrimitiveInfo : PrimitiveInfoBase
  {
  }

  /// <summary>A straight line (grid lines, ticks) from (XStart, YStart) to (XEnd, YEnd), or along Points.</summary>
  public class LinePrimitiveInfo : PrimitiveInfoBase
  {
    private PointCollection m_points;
    private double m_xStart, m_xEnd, m_yStart, m_yEnd;

    /// <summary>
    /// Unlike the base class, these setters raise PropertyChanged on every set, even with the same
    /// value or the same PointCollection instance.
    /// </summary>
    public PointCollection Points
    {
      get { return m_points; }
      set { m_points = value; this.OnPropertyChanged( new PropertyChangedEventArgs( "Points" ) ); }
    }

    public double XStart
    {
      get { return m_xStart; }
      set { m_xStart = value; this.OnPropertyChanged( new PropertyChangedEventArgs( "XStart" ) ); }
    }

    public double XEnd
    {
      get { return m_xEnd; }
      set { m_xEnd = value; this.OnPropertyChanged( new PropertyChangedEventArgs( "XEnd" ) ); }
    }

    public double YStart
    {
      get { return m_yStart; }
      set { m_yStart = value; this.OnPropertyChanged( new PropertyChangedEventArgs( "YStart" ) ); }
    }

    public double YEnd
    {
      get { return m_yEnd; }
      set { m_yEnd = value; this.OnPropertyChanged( new PropertyChangedEventArgs( "YEnd" ) ); }
    }
  }

  public class LabelPrimitiveInfo : PrimitiveInfoBase
  {
    private string m_text;

    public string Text
    {
      get { return m_text; }
      // Strings compare by value here, so assigning equal text held in another instance raises
      // nothing.
      set { if( value != m_text ) { m_text = value; this.OnPropertyChanged( new PropertyChangedEventArgs( "Text" ) ); } }
    }
  }

  /// <summary>One visual piece of a series (a column, a line, a slice, a hint): its Info is its content.</summary>
  public class ChartPrimitive : ContentControl
  {
    public ChartPrimitive()
    {
    }

    public ChartPrimitive( PrimitiveInfoBase info )
    {
      // Info is a plain property: setting it raises no change notice and does not set Content.
      this.Info = info;
    }

    /// <summary>
    /// This is kept apart from Info.DataPoint, and nothing here keeps the two the same.
    /// </summary>
    public DataPoint DataPoint { get; set; }

    public PrimitiveInfoBase Info { get; set; }
  }
}
