using System;
using System.Globalization;
using System.Windows.Forms;
using Xunit;

namespace Xceed.Editors.Tests
{
  public class DatePickerTests
  {
    [Fact]
    public void E4_DatePickerTakesTypedDateDropsDownItsCalendarAndHoldsTheNullDate()
    {
      Harness.Unlock();
      WinDatePicker picker = new WinDatePicker();
      picker.Width = 200;
      // Invariant formats fix the mask to MM/dd/yyyy whatever culture runs the test.
      picker.EditFormatProvider = CultureInfo.InvariantCulture.DateTimeFormat;
      picker.DisplayFormatProvider = CultureInfo.InvariantCulture.DateTimeFormat;

      using( Form form = Harness.Show( picker ) )
      {
        // Invariant short date: MM/dd/yyyy
        Harness.Type( picker, "03152024" );
        Assert.Equal( new DateTime( 2024, 3, 15 ), picker.Value );

        picker.DroppedDown = true;
        Harness.Pump();
        WinCalendar calendar = picker.DropDownControl;
        Assert.True( calendar.Visible );
        // The dropped calendar shows the picker's value as its selection.
        Assert.Equal( new DateTime( 2024, 3, 15 ), calendar.SelectedDate );
        picker.DroppedDown = false;
        Harness.Pump();

        picker.Value = picker.NullDate;
        Harness.Pump();
        Assert.Equal( picker.NullDate, picker.Value );
        Assert.Equal( picker.NullDateString, picker.TextBoxArea.Text );
      }
    }
  }
}
