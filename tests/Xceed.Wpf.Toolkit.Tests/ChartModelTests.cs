using System;
using System.Collections.Generic;
using System.Linq;
using Xceed.Wpf.Toolkit.Chart;
using Xunit;

namespace Xceed.Wpf.Toolkit.Tests
{
  /// <summary>
  /// The chart's data model as the chart and its layout engines use it: the lists whose ListChanged
  /// drives Chart/Area (areas, series, bindings), the data points a series sorts and enumerates,
  /// and the ranges a layout unites. The engines and primitives themselves are WPF (compile-only).
  /// </summary>
  public class ChartModelTests
  {
    private static List<ListChangedEventArgs<T>> Record<T>( ListBase<T> list )
    {
      var events = new List<ListChangedEventArgs<T>>();
      list.ListChanged += ( sender, e ) => events.Add( e );
      return events;
    }

    // Chart.OnAreasListChanged reads ActionType and OldItems/NewItems: each change must say what
    // left and what came, once per call.
    [Fact]
    public void ListChangesCarryActionAndItems()
    {
      var list = new ListBase<string>();
      var events = Record( list );

      list.AddRange( new[] { "a", "b" } );
      list[ 1 ] = "c";
      list.Insert( 0, "z" );
      list.Remove( "a" );
      list.Clear();

      Assert.Equal( "Insert Set Insert Remove Clear", string.Join( " ", events.Select( e => e.ActionType ) ) );
      Assert.Equal( new[] { "a", "b" }, events[ 0 ].NewItems );
      Assert.Equal( new[] { "b" }, events[ 1 ].OldItems );
      Assert.Equal( new[] { "c" }, events[ 1 ].NewItems );
      Assert.Equal( 0, events[ 2 ].Index );
      Assert.Equal( new[] { "a" }, events[ 3 ].OldItems );
      Assert.Equal( new[] { "z", "c" }, events[ 4 ].OldItems );
      Assert.Empty( list );
    }

    [Fact]
    public void RemovingWhatIsNotThereChangesNothing()
    {
      var list = new ListBase<string>();
      list.Add( "a" );
      var events = Record( list );

      Assert.False( list.Remove( "b" ) );
      Assert.Throws<ArgumentOutOfRangeException>( () => list.RemoveAt( 1 ) );
      Assert.Empty( events );
    }

    // BindingsList (002) keeps one binding per property name over ListBase.
    [Fact]
    public void BindingsListKeepsOneBindingPerProperty()
    {
      var bindings = new BindingsList<BindingInfo>();
      var x = new BindingInfo( "X" );
      bindings.Add( x );

      var error = Assert.Throws<ArgumentException>( () => bindings.Add( new BindingInfo( "X" ) ) );
      Assert.Equal( "X", error.ParamName );

      // Removed (by item or index) or cleared, the name is free again.
      bindings.Remove( x );
      bindings.Add( new BindingInfo( "X" ) );
      bindings.RemoveAt( 0 );
      bindings.AddRange( new[] { new BindingInfo( "X" ), new BindingInfo( "Y" ) } );
      bindings.Clear();
      bindings.Add( new BindingInfo( "Y" ) );
      Assert.Single( bindings );
    }

    [Fact]
    public void BindingsListRangeWithADuplicateAddsNone()
    {
      var bindings = new BindingsList<BindingInfo>();
      var events = Record( bindings );

      Assert.Throws<ArgumentException>( () => bindings.AddRange( new[] { new BindingInfo( "A" ), new BindingInfo( "A" ) } ) );

      Assert.Empty( bindings );
      Assert.Empty( events );
      // The names checked before the duplicate stay taken (BindingsList.AddRange hashes first).
      Assert.Throws<ArgumentException>( () => bindings.Add( new BindingInfo( "A" ) ) );
    }

    // A series' points: DataPointsList enumerates through 002's DataPointEnumerator, and
    // GetSortedPoints orders them with DataPointComparer (by X; ties keep no order).
    [Fact]
    public void DataPointsEnumerateInOrderAndSortByX()
    {
      var points = new DataPointsList<DataPoint>();
      points.AddRange( new[] { new DataPoint( 3, 30 ), new DataPoint( 1, 10 ), new DataPoint( 2, 20 ) } );

      var enumerated = new List<double>();
      foreach( DataPoint point in points )
        enumerated.Add( point.X );

      Assert.Equal( new double[] { 3, 1, 2 }, enumerated );

      DataPoint[] sorted = points.ToArray();
      Array.Sort( sorted, new DataPointComparer() );
      Assert.Equal( new double[] { 10, 20, 30 }, sorted.Select( p => p.Y ) );

      using( DataPointEnumerator<DataPoint> enumerator = points.GetEnumerator() )
      {
        while( enumerator.MoveNext() )
        {
        }

        Assert.Null( enumerator.Current );
        enumerator.Reset();
        Assert.True( enumerator.MoveNext() );
        Assert.Equal( 3, enumerator.Current.X );
      }
    }

    // LayoutEngine.UniteWithSeriesRange: series.XRange += range, starting from null; a column's
    // range runs from 0 to a negative value.
    [Fact]
    public void RangesUniteFromNothingAndAcrossZero()
    {
      DataRange range = null;
      range += new DataRange( 0, -5 );
      range += null;
      range += new DataRange( 2, 3 );

      Assert.Equal( -5, range.Start );
      Assert.Equal( 3, range.End );
      Assert.Equal( 8, range.Length );
      Assert.True( range == new DataRange( -5, 3 ) );
      Assert.True( range != null );
      Assert.False( ( DataRange )null != null );
    }
  }
}
