using System;
using System.Collections.Specialized;
using System.Windows;
using Xceed.Wpf.Toolkit.Core.Utilities;
using Xunit;

namespace Xceed.Wpf.Toolkit.Tests
{
  /// <summary>The rules the controls' jobs rest on that take no WPF control: gauges' arcs, panel scrolling, calendar selection, time parsing.</summary>
  public class HelperTests
  {
    // MultiCalendar adds its dragged and non-selected dates in one AddRange: listeners (CalendarConfig)
    // see one Add with all of them.
    [Fact]
    public void AddRangeNotifiesOnceWithAllItems()
    {
      var dates = new RangeObservableCollection<DateTime>();
      dates.Add( new DateTime( 2026, 1, 1 ) );
      NotifyCollectionChangedEventArgs seen = null;
      int count = 0;
      dates.CollectionChanged += ( s, e ) => { seen = e; count++; };

      dates.AddRange( new[] { new DateTime( 2026, 1, 2 ), new DateTime( 2026, 1, 3 ) } );
      dates.AddRange( new DateTime[ 0 ] );

      Assert.Equal( 1, count );
      Assert.Equal( NotifyCollectionChangedAction.Add, seen.Action );
      Assert.Equal( 2, seen.NewItems.Count );
      Assert.Equal( 1, seen.NewStartingIndex );
      Assert.Equal( 3, dates.Count );
    }

    // AngleArc and GaugePie start at StartAngle - 90: 0 degrees is the right, 90 the bottom of the ellipse.
    [Fact]
    public void RadialIntersectionLiesOnTheEllipse()
    {
      Rect rect = new Rect( 10, 20, 100, 50 );

      Point top = EllipseHelper.PointOfRadialIntersection( rect, -90 );
      Point right = EllipseHelper.PointOfRadialIntersection( rect, 0 );
      Point diagonal = EllipseHelper.PointOfRadialIntersection( rect, 45 );

      Assert.Equal( 60, top.X, 6 );
      Assert.Equal( 20, top.Y, 6 );
      Assert.Equal( 110, right.X, 6 );
      Assert.Equal( 45, right.Y, 6 );
      // (x-cx)^2/a^2 + (y-cy)^2/b^2 = 1 on the ellipse.
      double dx = ( diagonal.X - 60 ) / 50, dy = ( diagonal.Y - 45 ) / 25;
      Assert.Equal( 1, dx * dx + dy * dy, 6 );
      Assert.True( DoubleHelper.AreVirtuallyEqual( diagonal.X - 60, diagonal.Y - 45 ) );
    }

    // StackedStackPanel.MakeVisible scrolls by the least amount, and compares offsets with AreVirtuallyEqual.
    [Fact]
    public void ScrollLeastAmountBringsTheItemIntoView()
    {
      Rect viewport = new Rect( 0, 0, 100, 100 );
      Vector offset;

      Assert.False( ScrollHelper.ScrollLeastAmount( viewport, new Rect( 10, 10, 20, 20 ), out offset ) );
      Assert.True( ScrollHelper.ScrollLeastAmount( viewport, new Rect( 10, 150, 20, 20 ), out offset ) );
      Assert.Equal( new Vector( 0, 70 ), offset );
      // An item taller than the viewport shows its start.
      Assert.True( ScrollHelper.ScrollLeastAmount( new Rect( 0, 50, 100, 100 ), new Rect( 0, 10, 100, 300 ), out offset ) );
      Assert.Equal( 10, offset.Y );

      Assert.True( DoubleHelper.AreVirtuallyEqual( 0.1 + 0.2, 0.3 ) );
      Assert.False( DoubleHelper.AreVirtuallyEqual( 1.0, 1.0001 ) );
      Assert.True( DoubleHelper.AreVirtuallyEqual( double.NaN, double.NaN ) );
      Assert.False( DoubleHelper.AreVirtuallyEqual( double.PositiveInfinity, double.MaxValue ) );
    }

    // StyleableWindow names its overridden properties through ReflectionHelper.
    [Fact]
    public void PropertyNameComesFromTheExpression()
    {
      var window = new { WindowStyleOverride = 1 };
      Assert.Equal( "WindowStyleOverride", ReflectionHelper.GetPropertyOrFieldName( () => window.WindowStyleOverride ) );
      Assert.Throws<InvalidOperationException>( () => ReflectionHelper.GetPropertyOrFieldName( () => 1 + 1 ) );
    }

    // TimeSpanMSUpDown reads its text through TimeSpanExt.ExtTryParse.
    [Fact]
    public void TimeTextParsesSecondsMinutesAndFraction()
    {
      TimeSpan value;

      Assert.True( TimeSpanExt.ExtTryParse( "7.5", out value ) );
      Assert.Equal( TimeSpan.FromMilliseconds( 7500 ), value );
      Assert.True( TimeSpanExt.ExtTryParse( "2:05.1234", out value ) );
      Assert.Equal( new TimeSpan( 0, 0, 2, 5, 123 ), value );
      Assert.True( TimeSpanExt.ExtTryParse( "1:02:03", out value ) );
      Assert.Equal( new TimeSpan( 1, 2, 3 ), value );
      Assert.False( TimeSpanExt.ExtTryParse( "75" ) );
      Assert.False( TimeSpanExt.ExtTryParse( "1:75" ) );
      Assert.False( TimeSpanExt.ExtTryParse( "1:2:3:4" ) );
    }

    // OnTextChanged gives the parsed value back as TimeSpan.ToString(), which has a day prefix from one day up.
    [Fact]
    public void TimeTextWithDayPrefixParses()
    {
      TimeSpan value;

      Assert.True( TimeSpanExt.ExtTryParse( "1.02:03:04", out value ) );
      Assert.Equal( new TimeSpan( 1, 2, 3, 4 ), value );
      Assert.True( TimeSpanExt.ExtTryParse( "1.02:03:04.5000000", out value ) );
      Assert.Equal( new TimeSpan( 1, 2, 3, 4, 500 ), value );
    }
  }
}
