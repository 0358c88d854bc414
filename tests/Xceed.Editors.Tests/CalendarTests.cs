using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Xceed.Editors.Tests
{
  public class CalendarTests
  {
    private static void Click( Control control )
    {
      Point point = control.PointToScreen( new Point( control.Width / 2, control.Height / 2 ) );
      Harness.Mouse( "mousemove", point.X, point.Y, "click", 1 );
    }

    [Fact]
    public void E5_CalendarSelectsTodayNoneAndPicksAMonthFromItsTitle()
    {
      Harness.Unlock();
      WinCalendar calendar = new WinCalendar( true, true );
      calendar.Size = new Size( 220, 200 );
      calendar.FirstMonth = new DateTime( 2024, 3, 1 );

      using( Form form = Harness.Show( calendar ) )
      {
        int changes = 0;
        calendar.SelectedDateChanged += delegate { changes++; };

        calendar.SelectedDate = new DateTime( 2024, 3, 20 );
        Assert.Equal( new DateTime( 2024, 3, 20 ), calendar.SelectedDate );
        Assert.False( calendar.GetDayRectangle( new DateTime( 2024, 3, 20 ) ).IsEmpty );

        Click( calendar.TodayButton );
        Assert.Equal( DateTime.Today, calendar.SelectedDate );

        Click( calendar.NoneButton );
        Assert.Equal( calendar.NullDate, calendar.SelectedDate );
        Assert.Equal( 3, changes );

        // The month list of the title: the title shows under the pointer; press on it, drag two
        // items down, release.
        calendar.FirstMonth = new DateTime( 2024, 3, 1 );
        Harness.Pump();
        WinButton title = calendar.MonthHeader.TitleButton;
        Point press = title.PointToScreen( new Point( title.Width / 2, title.Height / 2 ) );
        Harness.Mouse( "mousemove", press.X, press.Y );
        Harness.Mouse( "mousemove", press.X + 1, press.Y );
        Assert.True( title.Visible );
        Harness.Mouse( "mousedown", 1 );
        Harness.Mouse( "mousemove", press.X, press.Y + ( 2 * ( title.Font.Height + 2 ) ), "mouseup", 1 );

        Assert.Equal( new DateTime( 2024, 5, 1 ), calendar.FirstMonth );
      }
    }

    [Fact]
    public void E5_ClickOnADayRaisesDayMouseUpOnce()
    {
      Harness.Unlock();
      WinCalendar calendar = new WinCalendar( true, true );
      calendar.Size = new Size( 220, 200 );
      calendar.FirstMonth = new DateTime( 2024, 3, 1 );

      using( Form form = Harness.Show( calendar ) )
      {
        int ups = 0;
        calendar.DayMouseUp += delegate { ups++; };

        Rectangle day = calendar.GetDayRectangle( new DateTime( 2024, 3, 20 ) );
        Point point = calendar.PointToScreen( new Point( day.X + ( day.Width / 2 ), day.Y + ( day.Height / 2 ) ) );
        Harness.Mouse( "mousemove", point.X, point.Y, "click", 1 );

        Assert.Equal( new DateTime( 2024, 3, 20 ), calendar.SelectedDate );
        Assert.Equal( 1, ups );
      }
    }

    [Fact]
    public void E5_ClickOnANextMonthPreviewDayShowsItsMonth()
    {
      Harness.Unlock();
      WinCalendar calendar = new WinCalendar( true, true );
      calendar.Size = new Size( 110, 200 );
      calendar.FirstMonth = new DateTime( 2024, 3, 1 );

      using( Form form = Harness.Show( calendar ) )
      {
        // April 1 is shown one row below March 25.
        Rectangle day = calendar.GetDayRectangle( new DateTime( 2024, 3, 25 ) );
        Point point = calendar.PointToScreen( new Point( day.X + ( day.Width / 2 ), day.Bottom + ( day.Height / 2 ) ) );
        Harness.Mouse( "mousemove", point.X, point.Y, "click", 1 );

        Assert.Equal( new DateTime( 2024, 4, 1 ), calendar.SelectedDate );
        Assert.Equal( new DateTime( 2024, 4, 1 ), calendar.FirstMonth );
      }
    }
  }
}
