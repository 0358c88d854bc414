using System;

namespace Xceed.Workbooks.NET.Parser
{
  internal class DateParser
  {
    /// <summary>
    /// This is day 0, so serial 1 is 1900-01-01.
    /// </summary>
    private static DateTime EXCEL_START_DATE = new DateTime( 1899, 12, 31 );

    /// <summary>
    /// Parses with the current culture, so the same text can be a date on one machine and not on
    /// another.
    /// </summary>
    internal static bool IsDate( string input )
    {
      DateTime dummy;
      return DateTime.TryParse( input, out dummy );
    }

    internal static bool TryParseDate( string input, out DateTime dateValue )
    {
      return DateTime.TryParse( input, out dateValue );
    }

    //18-8-2016: With the use NativeExcel dates(serialdates) are calculated from to the date 1899-12-31
    //Therefore if serialDates for dates before 1900-03-01 is calculated differently (by one day back) one is substracted.
    //You can find more extensive explanation on this page:
    //https://www.ibm.com/developerworks/community/blogs/10f46343-ecaa-4ac4-ae6b-ca834891361b/entry/do_not_use_dbmsexcelexportbeans_api_with_excel_files?lang=en
    internal static DateTime FromExcelSerialDate( double serialDate )
    {
      // Serial 59 gives 1900-02-28 and serial 61 gives 1900-03-01. Serial 60 is also reduced to 59
      // days, so it gives 1900-02-28 as well.
      var compensationInDays = ( serialDate > 59 ) ? 1 : 0;
      return EXCEL_START_DATE.AddDays( serialDate - compensationInDays );
    }

    internal static double ToExcelSerialDate( DateTime date )
    {
      // The fractional part keeps the time of day. For example, 1900-03-01 is 60 days after the
      // start, so it becomes 61.
      var excelDays = ( date - EXCEL_START_DATE ).TotalDays;

      var compensationInDays = ( excelDays > 59 ) ? 1 : 0;
      return excelDays + compensationInDays;
    }

    /// <summary>
    /// The format is checked but not the calendar, so "99/99/9999" passes. A null token throws.
    /// </summary>
    internal static bool IsDateCustomCheck( string token )
    {
      //The max. lengh of a date is 22/10/2014 (or "date:med like" --> 22 Oct 2014 (3 characters for the month and 4 digits for the year)
      //We check for 6 (1 digit for the day and the month and 4 for the year).
      if( ( token.Length < 8 ) || ( token.Length > 10 ) )
        return false;

      var digitsCount = 0;
      var slashesCount = 0;

      for( int i = 0; i < token.Length; ++i )
      {
        if( char.IsDigit( token[ i ] ) )
        {
          digitsCount += 1;
        }
        else if( token[ i ] == '/' )
        {
          slashesCount += 1;
        }
        else
        {
          return false;
        }
      }

      // For example, "1/2/2014" has 6 digits and 2 slashes and passes.
      if( ( digitsCount > 5 ) && ( digitsCount < 9 ) &&
          ( slashesCount == 2 ) )
        return true;

      return false;
    }
  }
}
