using System;
using System.ComponentModel;

namespace Xceed.Wpf.Toolkit.Chart
{
  /// <summary>One value of a series: X, Y, the label shown in the legend and the content given to its template.</summary>
  public class DataPoint : INotifyPropertyChanged
  {
    private double m_x;
    private double m_y;
    private string m_label;
    private object m_content;

    public DataPoint()
    {
    }

    public DataPoint( double x, double y )
    {
      m_x = x;
      m_y = y;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    public double X
    {
      get { return m_x; }
      set { if( value != m_x ) { m_x = value; this.OnPropertyChanged( "X" ); } }
    }

    public double Y
    {
      get { return m_y; }
      set { if( value != m_y ) { m_y = value; this.OnPropertyChanged( "Y" ); } }
    }

    public string Label
    {
      get { return m_label; }
      set { if( value != m_label ) { m_label = value; this.OnPropertyChanged( "Label" ); } }
    }

    public object Content
    {
      get { return m_content; }
      set { if( value != m_content ) { m_content = value; this.OnPropertyChanged( "Content" ); } }
    }

    protected virtual void OnPropertyChanged( string propertyName )
    {
      PropertyChangedEventHandler handler = this.PropertyChanged;
      if( handler != null )
        handler( this, new PropertyChangedEventArgs( propertyName ) );
    }
  }

  /// <summary>
  /// A closed interval of data values. The sum of two ranges is the smallest range holding both
  /// (a null range adds nothing); two ranges are equal when their ends are.
  /// </summary>
  public class DataRange
  {
    public DataRange( double start, double end )
    {
      this.Start = start;
      this.End = end;
    }

    public double Start { get; private set; }

    public double End { get; private set; }

    public double Length
    {
      get { return this.End - this.Start; }
    }

    public static DataRange operator +( DataRange first, DataRange second )
    {
      if( ( object )first == null )
        return second;

      if( ( object )second == null )
        return first;

      return new DataRange( Math.Min( Math.Min( first.Start, first.End ), Math.Min( second.Start, second.End ) ),
                            Math.Max( Math.Max( first.Start, first.End ), Math.Max( second.Start, second.End ) ) );
    }

    public static bool operator ==( DataRange first, DataRange second )
    {
      if( ( object )first == null || ( object )second == null )
        return ( object )first == ( object )second;

      return first.Start == second.Start && first.End == second.End;
    }

    public static bool operator !=( DataRange first, DataRange second )
    {
      return !( first == second );
    }

    public override bool Equals( object obj )
    {
      return this == ( obj as DataRange );
    }

    public override int GetHashCode()
    {
      return this.Start.GetHashCode() ^ this.End.GetHashCode();
    }

    public override string ToString()
    {
      return "[" + this.Start + ", " + this.End + "]";
    }
  }

  /// <summary>A binding of a series' data points to a property of the source objects; BindingsList keys it by PropertyName.</summary>
  public class BindingInfo
  {
    public BindingInfo( string propertyName )
    {
      this.PropertyName = propertyName;
    }

    public string PropertyName { get; private set; }
  }
}
