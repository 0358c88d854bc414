/*
 * Implements spreadsheet math and trigonometry functions; each one takes the call's argument list
 * and returns a boxed result. Most methods follow the same steps. They pass the arguments through
 * EnumerableHelper.FlattenedList, turn them into doubles with CreateDoubleListFromValues, and
 * check how many numbers came out, throwing InvalidDataException on a bad count. They then compute
 * with System.Math. Several methods return their result through DateParser.FromExcelSerialDate
 * whenever any argument was a DateTime. SubTotal dispatches to Sum or to Statistical functions
 * through a FormulaFunction delegate, and Rand reuses the lazily created m_random across calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xceed.Workbooks.NET.Parser;

namespace Xceed.Workbooks.NET
{
  internal static class MathTrig
  {
    /// <summary>
    /// Created on the first Rand call and kept for the life of the process, so successive RAND
    /// results come from one generator sequence instead of from fresh, time-seeded instances.
    /// </summary>
    static Random m_random;

    /// <summary>
    /// Converts arguments in order and silently drops any type it does not handle (text, null,
    /// long, decimal, float). For 2, true, "x" and a DateTime it yields 2.0, 1.0 and the date's
    /// serial number, and sets isDateTime. Callers' count checks therefore count only converted
    /// values, and positional indexes refer to converted values, not raw arguments.
    /// </summary>
    internal static List<double> CreateDoubleListFromValues( IList<object> values, out Boolean isDateTime )
    {
      var doubleValues = new List<double>();
      // Assigned before the loop so the out parameter is set even when the list is empty; once a
      // DateTime is seen it stays true.
      isDateTime = false;
      for( int i = 0; i < values.Count; i++ )
      {
        // Only exact double and int boxes match here; other numeric types fall through every
        // branch and are skipped.
        if( values[ i ] is double || values[ i ] is int )
        {
          doubleValues.Add( Convert.ToDouble( values[ i ] ) );
        }
        else if( values[ i ] is bool )
        {
          doubleValues.Add( (bool)values[ i ] ? 1 : 0 );
        }
        else if( values[ i ] is DateTime )
        {
          doubleValues.Add( DateParser.ToExcelSerialDate(
            (DateTime)values[ i ] ) );
          isDateTime = true;
        }
      }

      return doubleValues;
    }

    internal static Object Abs( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues(
        values, out isDateTime );
      // Text-only input converts to an empty list and fails this check, the same as passing no
      // argument at all.
      if( doubleValues.Count != 1 )
      {
        throw new InvalidDataException( 
          "ABS function must have 1 number argument." );
      }

      return Math.Abs( doubleValues[ 0 ] );
    }

    internal static Object Acos( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 )
      {
        throw new InvalidDataException( 
          "ACOS function must have 1 number argument." );
      }

      return Math.Acos( doubleValues[ 0 ] );
    }

    internal static Object Asin( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 )
      {
        throw new InvalidDataException( 
          "ASIN function must have 1 number argument." );
      }

      return Math.Asin( doubleValues[ 0 ] );
    }

    internal static Object Atan( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 )
      {
        throw new InvalidDataException( 
          "ATAN function must have 1 number argument." );
      }

      return Math.Atan( doubleValues[ 0 ] );
    }

    internal static Object Atan2( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      // The first value is passed to Math.Atan2 as x and the second as y.
      if( doubleValues.Count != 2 )
      {
        throw new InvalidDataException( 
          "ATAN2 function must have 2 number arguments." );
      }

      // Math.Atan2 returns an angle in radians between -π and π, so the second value acts as y and
      // the first as x.
      return Math.Atan2( doubleValues[ 1 ], doubleValues[ 0 ] );
    }

    internal static Object Cos( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 )
      {
        throw new InvalidDataException( 
          "COS function must have 1 number argument." );
      }

      // The argument is taken in radians; a DateTime argument is used as its serial number.
      return Math.Cos( doubleValues[ 0 ] );
    }

    internal static Object CosH( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 )
      {
        throw new InvalidDataException( 
          "COSH function must have 1 number argument." );
      }

      return Math.Cosh( doubleValues[ 0 ] );
    }

    internal static Object Sin( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 )
      {
        throw new InvalidDataException( 
          "SIN function must have 1 number argument." );
      }

      return Math.Sin( doubleValues[ 0 ] );
    }

    internal static Object Tan( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 )
      {
        throw new InvalidDataException( 
          "TAN function must have 1 number argument." );
      }

      return Math.Tan( doubleValues[ 0 ] );
    }

    internal static Object TanH( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 )
      {
        throw new InvalidDataException( 
          "TANH function must have 1 number argument." );
      }

      return Math.Tanh( doubleValues[ 0 ] );
    }

    internal static Object Degrees( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 )
      {
        throw new InvalidDataException( 
          "DEGREES function must have 1 number argument." );
      }

      // Converts radians to degrees, e.g. π gives 180.
      return ( doubleValues[ 0 ] * 180 ) / Math.PI;
    }

    internal static Object Ceiling( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 && doubleValues.Count != 2 )
      {
        throw new InvalidDataException( 
          "CEILING function must have 1 or 2 number arguments." );
      }

      if( doubleValues.Count == 1 )
      {
        return Math.Ceiling( doubleValues[ 0 ] );
      }

      // Rounds up to a multiple of the second value: 7 and 3 give Ceiling(2.33) * 3 = 9, while -7
      // and 3 give Ceiling(-2.33) * 3 = -6.
      return Math.Ceiling( doubleValues[ 0 ] / doubleValues[ 1 ] )
        * doubleValues[ 1 ];
    }

    internal static Object Floor( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 && doubleValues.Count != 2 )
      {
        throw new InvalidDataException( 
          "FLOOR function must have 1 or 2 number arguments." );
      }

      if( doubleValues.Count == 1 )
      {
        return Math.Floor( doubleValues[ 0 ] );
      }

      // Rounds down to a multiple of the second value: 7 and 3 give Floor(2.33) * 3 = 6, while -7
      // and 3 give Floor(-2.33) * 3 = -9.
      return Math.Floor( doubleValues[ 0 ] / doubleValues[ 1 ] )
        * doubleValues[ 1 ];
    }

    internal static Object Even( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 )
      {
        throw new InvalidDataException( 
          "EVEN function must have at least 1 number argument." );
      }

      var doubleValue = doubleValues[ 0 ];

      // Even whole numbers, including negative ones (-4 % 2 is -0, which equals 0), are returned
      // unchanged.
      if( doubleValue % 2 == 0 )
      {
        return doubleValue;
      }

      // Moves away from zero to the next even number: 3 gives Ceiling(1.5) * 2 = 4, -3 gives
      // Floor(-1.5) * 2 = -4, and 2.5 gives Ceiling(1.25) * 2 = 4.
      doubleValue = doubleValue < 0 ? Math.Floor( doubleValue / 2 )
        : Math.Ceiling( doubleValue / 2 );
      return doubleValue * 2;
    }

    internal static Object Odd( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 )
      {
        throw new InvalidDataException( 
          "ODD function must have 1 number argument." );
      }

      var doubleValue = doubleValues[ 0 ];

      // Rounds the magnitude up to an odd number and puts the sign back, so 2.5 becomes 3, 4
      // becomes 5 and -2.5 becomes -3.
      var magnitude = Math.Ceiling( Math.Abs( doubleValue ) );
      if( magnitude % 2 == 0 )
      {
        magnitude += 1;
      }
      // The sign test uses the original value, so 0 becomes magnitude 1 with a positive sign and
      // returns 1.
      return magnitude
        * ( doubleValue < 0 ? -1 : 1 );
    }

    internal static Object Exp( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 )
      {
        throw new InvalidDataException( 
          "EXP function must have 1 number argument." );
      }

      return Math.Exp( doubleValues[ 0 ] );
    }

    internal static Object Ln( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 )
      {
        throw new InvalidDataException( 
          "LN function must have 1 number argument." );
      }

      // Math.Log with one argument is the natural logarithm.
      return Math.Log( doubleValues[ 0 ] );
    }

    internal static Object Log( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 && doubleValues.Count != 2 )
      {
        throw new InvalidDataException(
          "LOG function must have 1 or 2 number arguments." );
      }

      if( doubleValues.Count == 1 )
      {
        // With one argument the base is 10, so 100 gives 2.
        return Math.Log10( doubleValues[ 0 ] );
      }

      // The second value is the base, so 8 and 2 give 3.
      return Math.Log( doubleValues[ 0 ], doubleValues[ 1 ] );
    }

    internal static Object Log10( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 )
      {
        throw new InvalidDataException( 
          "LOG10 function must have 1 number argument." );
      }

      return Math.Log10( doubleValues[ 0 ] );
    }

    internal static Object Mod( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 2 )
      {
        throw new InvalidDataException( 
          "MOD function must have 2 number arguments." );
      }

      // Uses floored division, so the result takes the sign of the divisor: -7 and 3 give -7 - 3 *
      // (-3) = 2, while 7 and -3 give 7 - (-3) * (-3) = -2.
      var result = ( doubleValues[ 0 ] - doubleValues[ 1 ]
        * Math.Floor( doubleValues[ 0 ] / doubleValues[ 1 ] ) );
      if( isDateTime )
      {
        return DateParser.FromExcelSerialDate( result );
      }

      return result;
    }

    internal static Object Pi( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      // Counts the flattened raw arguments, not the converted ones, so any argument, even text, is
      // rejected.
      if( values.Count != 0 )
      {
        throw new InvalidDataException( 
          "PI function must have 0 arguments." );
      }

      return Math.PI;
    }

    internal static Object Power( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 2 )
      {
        throw new System.IO.InvalidDataException( 
          "POWER function must have 2 number arguments." );
      }

      // POWER(2, 10) gives 1024; a DateTime in either position makes the result go through
      // FromExcelSerialDate.
      var result = Math.Pow( doubleValues[ 0 ], doubleValues[ 1 ] );
      if( isDateTime )
      {
        return DateParser.FromExcelSerialDate( result );
      }

      return result;
    }

    internal static Object Product( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      // The 255 limit applies to flattened raw arguments, before non-numeric ones are dropped.
      if( values.Count > 255 )
      {
        throw new InvalidDataException(
          "PRODUCT function must have between 1 and 255 arguments." );
      }

      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues(
        values, out isDateTime );
      if( doubleValues.Count == 0 )
      {
        // With no convertible values the result is 0, not the Aggregate seed of 1.
        return 0d;
      }

      // Multiplies left to right from 1.0, so 2, 3 and 4 give 24; unlike Sum, a DateTime argument
      // is not converted back.
      return doubleValues.Aggregate( 1.0,
        ( acc, val ) => acc * val );
    }

    internal static Object Quotient( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 2 )
      {
        throw new InvalidDataException( 
          "QUOTIENT function must have 2 number arguments." );
      }

      // Double division by zero yields Infinity instead of throwing, so a zero divisor has to be
      // rejected explicitly here.
      if( doubleValues[ 1 ] == 0 )
      {
        throw new InvalidDataException( 
          "QUOTIENT function's second argument must be different from 0." );
      }

      // Truncates the quotient toward zero, so -7 and 2 give -3.
      return Math.Truncate( doubleValues[ 0 ] / doubleValues[ 1 ] );
    }

    internal static Object Radians( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 )
      {
        throw new InvalidDataException( 
          "RADIANS function must have 1 number argument." );
      }

      // Converts degrees to radians, e.g. 180 gives π.
      var result = doubleValues[ 0 ] * Math.PI / 180;
      if( isDateTime )
      {
        return DateParser.FromExcelSerialDate( result );
      }

      return result;
    }

    internal static Object Rand( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      if( values.Count != 0 )
      {
        throw new InvalidDataException( 
          "RAND function must have 0 arguments." );
      }

      // Lazy creation means no generator exists until RAND is first evaluated.
      if( m_random == null )
      {
        m_random = new Random();
      }

      // NextDouble returns a value that is at least 0.0 and less than 1.0.
      return m_random.NextDouble();
    }

    internal static Object Round( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 2 )
      {
        throw new InvalidDataException( 
          "ROUND function must have 2 arguments." );
      }

      double result = 0.0;
      if( doubleValues[ 1 ] < 0 )
      {
        // A negative digit count rounds to the left of the decimal point. For -2 the factor is
        // 100, so 1234 becomes Math.Round(12.34) * 100 = 1200. Midpoints are rounded away from
        // zero, so 1250 gives 1300.
        var factor = Math.Pow( 10, -doubleValues[ 1 ] );
        result = Math.Round( doubleValues[ 0 ] / factor, MidpointRounding.AwayFromZero ) * factor;
      }
      else
      {
        // Convert.ToInt32 rounds a fractional digit count to the nearest integer. Math.Round
        // accepts only 0 to 15 digits and throws for more. Midpoints go away from zero, so 2.5
        // with 0 digits gives 3 and -2.5 gives -3.
        result = Math.Round( doubleValues[ 0 ],
          Convert.ToInt32( doubleValues[ 1 ] ), MidpointRounding.AwayFromZero );
      }

      // NaN is replaced by 0. With -400 digits, for example, the factor is Infinity, 1234 /
      // Infinity is 0, and 0 * Infinity is NaN, so the result is 0.
      if( Double.IsNaN( result ) )
      {
        result = 0.0;
      }

      if( isDateTime )
      {
        return DateParser.FromExcelSerialDate( result );
      }

      return result;
    }

    internal static Object RoundDown( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 2 )
      {
        throw new InvalidDataException( 
          "ROUNDDOWN function must have 2 number arguments." );
      }

      // Positive values are floored and zero or negative values are ceiled, so the result always
      // moves toward zero. For example, 3.789 with 2 digits gives Floor(378.9) / 100 = 3.78, and
      // -3.789 gives -3.78. With -2 digits the factor is 0.01, so 1234 gives 1200.
      var factor = Math.Pow( 10, doubleValues[ 1 ] );
      var result = doubleValues[ 0 ] > 0
        ? Math.Floor( doubleValues[ 0 ] * factor ) / factor
        : Math.Ceiling( doubleValues[ 0 ] * factor ) / factor;
      if( isDateTime )
      {
        return DateParser.FromExcelSerialDate( result );
      }

      return result;
    }

    internal static Object RoundUp( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 2 )
      {
        throw new InvalidDataException( 
          "ROUNDUP function must have 2 number arguments." );
      }

      // Rounds away from zero by reversing RoundDown's choice. For example, 3.781 with 2 digits
      // gives Ceiling(378.1) / 100 = 3.79, and -3.781 gives Floor(-378.1) / 100 = -3.79.
      var factor = Math.Pow( 10, doubleValues[ 1 ] );
      var result = doubleValues[ 0 ] > 0
        ? Math.Ceiling( doubleValues[ 0 ] * factor ) / factor
        : Math.Floor( doubleValues[ 0 ] * factor ) / factor;
      if( isDateTime )
      {
        return DateParser.FromExcelSerialDate( result );
      }

      return result;
    }

    internal static Object Sign( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 )
      {
        throw new InvalidDataException( 
          "SIGN function must have 1 number argument." );
      }

      // Starts at 0 so zero, and NaN (for which both comparisons are false), return 0.
      double result = 0.0;
      if( doubleValues[ 0 ] > 0 )
      {
        result = 1;
      }
      else if( doubleValues[ 0 ] < 0 )
      {
        result = -1;
      }

      if( isDateTime )
      {
        return DateParser.FromExcelSerialDate( result );
      }

      return result;
    }

    internal static Object Sqrt( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      if( doubleValues.Count != 1 )
      {
        throw new System.IO.InvalidDataException( 
          "SQRT function must have 1 number argument." );
      }

      // Math.Sqrt returns NaN for a negative input rather than throwing.
      var result = Math.Sqrt( doubleValues[ 0 ] );
      if( isDateTime )
      {
        return DateParser.FromExcelSerialDate( result );
      }

      return result;
    }

    internal static Object Sum( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      // The count check runs on raw arguments, so a call with only text passes and sums an empty
      // list to 0.
      if( values.Count < 1 || values.Count > 255 )
      {
        throw new InvalidDataException(
          "SUM function must have between 1 and 255 arguments." );
      }

      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues(
        values, out isDateTime );
      if( isDateTime )
      {
        // When any argument is a DateTime, all serial numbers and plain numbers are summed first
        // and the total goes through FromExcelSerialDate, e.g. a date plus 7 moves it by seven
        // days' worth of serial units.
        return DateParser.FromExcelSerialDate(
          doubleValues.Sum() );
      }

      return doubleValues.Sum();
    }

    internal static Object SumIf( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues(
        values, out isDateTime );
      // Checks the raw argument count, while the sum below works on converted values.
      if( values.Count < 2 || values.Count > 3 )
      {
        throw new InvalidDataException(
          "SUMIF function must have between 2 and 3 arguments." );
      }

      // Sums the converted values strictly greater than the second converted value; for 5, 2 and 7
      // that is 5 + 7 = 12.
      return doubleValues.Where( r => r > doubleValues[ 1 ] ).Sum();
    }

    internal static Object SubTotal( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      // Needs the function code plus at least one more argument, with at most 255 after
      // flattening.
      if( values.Count < 2 || values.Count > 255 )
      {
        throw new InvalidDataException(
          "SUBTOTAL function must have between 2 and 255 arguments." );
      }

      // Convert.ToInt32 rounds a double code to the nearest integer, so 9.0 becomes 9.
      var function = Convert.ToInt32( values.First() );
      // Only codes 1 to 11 and 101 to 111 get past this check; 0, 12 to 100 and anything above 111
      // are rejected.
      if( function <= 0 || ( function >= 12 && function <= 100 )
        || function > 111 )
      {
        throw new InvalidDataException(
          "SUBTOTAL function's first parameter must be a value from " +
          "1-11 or 101-111." );
      }

      if( values[ 1 ] == null )
      {
        throw new InvalidDataException(
          "SUBTOTAL function's second parameter must be " +
          "a range of cells." );
      }

      // Each 10x code maps to the same function as its 1-11 counterpart. Codes 3, 6, 7, 8, 10 and
      // 11 and their 10x partners pass the range check but reach the default case and throw.
      FormulaFunction functionPointer;
      switch( function )
      {
        case 1:
        case 101:
          functionPointer = Statistical.Average;
          break;
        case 2:
        case 102:
          functionPointer = Statistical.Count;
          break;
        case 4:
        case 104:
          functionPointer = Statistical.Max;
          break;
        case 5:
        case 105:
          functionPointer = Statistical.Min;
          break;
        case 9:
        case 109:
          functionPointer = MathTrig.Sum;
          break;
        default:
          throw new System.IO.InvalidDataException("SUBTOTAL function's first parameter " 
            + function + " is not supported yet." );
      }

      // Removes the function code so it is not averaged, counted or summed with the data.
      // SUBTOTAL(9, 1, 2, 3) therefore calls Sum on 1, 2, 3 and returns 6.
      values.RemoveAt( 0 );
      // Whatever the chosen function returns is converted to a double, so SubTotal always yields a
      // number when the call succeeds.
      return Convert.ToDouble( functionPointer.Invoke( values ) );
    }

    internal static Object Trunc( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );
      Boolean isDateTime;
      List<double> doubleValues = MathTrig.CreateDoubleListFromValues( 
        values, out isDateTime );
      // Text arguments are dropped before this check, so only numeric, boolean or date values
      // count toward the 1 or 2.
      if( doubleValues.Count < 1 || doubleValues.Count > 2 )
      {
        throw new InvalidDataException( 
          "TRUNC function must have 1 or 2 number argument." );
      }

      double result = 0.0;
      if( doubleValues.Count == 1 )
      {
        // Math.Truncate drops the fraction toward zero, so -3.7 gives -3.
        result = Math.Truncate( doubleValues[ 0 ] );
      }
      else
      {
        // Scales by 10 to the digit count, truncates and scales back. For example, 3.789 with 2
        // gives 378 / 100 = 3.78, and 1234 with -2 gives Truncate(12.34) / 0.01 = 1200.
        result = Math.Truncate( doubleValues[ 0 ] 
          * Math.Pow( 10, doubleValues[ 1 ] ) )
          / Math.Pow( 10, doubleValues[ 1 ] );
      }

      if( isDateTime )
      {
        return DateParser.FromExcelSerialDate( result );
      }

      return result;
    }
  }
}
