/*
 * Six orderings of day, month and year, plus Undetermined.
 */
namespace Xceed.Utils.Dates
{
  internal enum DateOrderStyles
  {
    DayMonthYear,
    DayYearMonth,
    MonthDayYear,
    MonthYearDay,
    YearMonthDay,
    YearDayMonth,
    Undetermined
  };
}
