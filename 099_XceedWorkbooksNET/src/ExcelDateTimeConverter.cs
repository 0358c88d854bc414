using System;

namespace Xceed.Workbooks.NET
{
  internal class ExcelDateTimeConverter
  {
    internal static int DateTimeToDateExcel( DateTime dateTime )
    {
      TimeSpan timeSpanBetweenEpochAndDateTime = ( dateTime.Date - ExcelStartDate.Date );
      // Serial numbers count 1 January 1900 as day 1. For example, 2 January 1900 becomes 2. The
      // extra leap day the spreadsheet assumes for 1900 is added for dates from 1 March 1900.
      return (int)timeSpanBetweenEpochAndDateTime.TotalDays + ( dateTime.Date >= new DateTime( 1900, 3, 1 ) ? 2 : 1 );
    }

    internal static double DateTimeToTimeExcel( DateTime dateTime )
    {
      // Time is a fraction of a day. For example, 06:00 gives 21600 / 86400 = 0.25.
      return dateTime.TimeOfDay.TotalSeconds / 86400.0d;
    }

    internal static DateTime DateExcelToDateTime( int excelDate )
    {
      DateTime date = ExcelStartDate;
      date = date.AddDays( excelDate > 60 ? excelDate - 2 : excelDate - 1 );
      return date.Date;
    }

    internal static DateTime TimeExcelToDateTime( double excelTime )
    {
      var ts = TimeSpan.FromDays( excelTime );
      // Only the time part is kept, on day 1 of year 1. Milliseconds and whole days are dropped.
      return new DateTime( 1, 1, 1, ts.Hours, ts.Minutes, ts.Seconds );
    }

    static readonly DateTime ExcelStartDate = new DateTime( 1900, 1, 1 );
  }
}
