/*
 * Evaluates spreadsheet statistical functions over a list of argument objects. Each method first
 * replaces its list with the result of EnumerableHelper.FlattenedList, checks the argument count,
 * and then turns the values into doubles, mostly through MathTrig.CreateDoubleListFromValues,
 * which also reports a date flag through an out parameter. Where that flag is set, several methods
 * return the result through Parser.DateParser.FromExcelSerialDate instead of as a double. The
 * two-argument functions convert their first and second flattened items separately. No state is
 * shared, and validation failures raise InvalidDataException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.IO;

namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Stateless holder: every member is static and reads only the list passed to it, so calls can
  /// run in any order.
  /// </summary>
  internal static class Statistical
  {
    /// <summary>
    /// Arithmetic mean of the converted doubles, for example 2, 4 and 9 give 15 / 3 = 5. The 1 to
    /// 255 bound applies to the flattened item count, not to how many numbers survive conversion,
    /// so an empty numeric result is checked separately afterwards.
    /// </summary>
    internal static object Average( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      if( values.Count < 1 || values.Count > 255 )
        throw new InvalidDataException( "AVERAGE function must have between 1 and 255 arguments." );

      List<double> doubleValuesList;
      bool isDateFormat;
      doubleValuesList = MathTrig.CreateDoubleListFromValues( values, out isDateFormat );

      if( doubleValuesList.Count == 0 )
        throw new InvalidDataException( "AVERAGE must have more than 0 values to evaluate." );

      double sumOfValues = doubleValuesList.Sum();

      double average = sumOfValues / Convert.ToDouble( doubleValuesList.Count() );

      // A date flag from the conversion makes the mean come back as the result of
      // FromExcelSerialDate instead of a plain double.
      if( isDateFormat )
        return Parser.DateParser.FromExcelSerialDate( average );

      return average;
    }

    /// <summary>
    /// Pearson correlation from running sums. Worked example: X = 1,2,3 and Y = 2,4,6 give n = 3,
    /// sumX = 6, sumY = 12, sumX2 = 14, sumY2 = 56 and sumXY = 28. The numerator is 84 - 72 = 12
    /// and the denominator is sqrt((42 - 36) * (168 - 144)) = sqrt(144) = 12, so r = 1.
    /// </summary>
    internal static object Correl( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      if( values.Count != 2 )
        throw new InvalidDataException( "CORREL function must have 2 arguments." );

      bool is_dateFormatX;
      // Each argument is wrapped in its own one-item list so X and Y are converted independently
      // and keep their own lengths.
      List<double> values_X = MathTrig.CreateDoubleListFromValues( new List<Object>() { values[ 0 ] }, out is_dateFormatX );

      bool is_dateFormatY;
      List<double> values_Y = MathTrig.CreateDoubleListFromValues( new List<Object>() { values[ 1 ] }, out is_dateFormatY );

      if( values_X.Count == 0 || values_Y.Count == 0 )
        throw new InvalidDataException( "CORREL must have more than 0 values to evaluate." );

      // Zip pairs the values by position, so both series must have the same length for every X to
      // meet its matching Y.
      if( values_X.Count != values_Y.Count )
        throw new InvalidDataException( "CORREL must have the same number of values in both arguments." );

      double sumX = values_X.Sum();
      double sumY = values_Y.Sum();

      //https://en.wikipedia.org/wiki/Pearson_correlation_coefficient
      // Get Sum X^2.
      double sumX2 = values_X.Sum( x => x * x );
      // Get Sum Y^2.
      double sumY2 = values_Y.Sum( x => x * x );
      // Get Sum XY.
      double sumXY = values_X.Zip( values_Y, ( x, y ) => x * y ).Sum();
      // Get number of values.
      double n = values_X.Count();

      return ( n * sumXY - sumX * sumY ) / Math.Sqrt( ( n * sumX2 - sumX * sumX ) * ( n * sumY2 - sumY * sumY ) );
    }

    /// <summary>
    /// Counts flattened items whose runtime type is double, DateTime, int or bool, returned as a
    /// double. Strings, nulls and other types are skipped, so {1.0, "a", true, null} gives 2.
    /// </summary>
    internal static object Count( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      if( values.Count > 255 || values.Count == 0 )
        throw new InvalidDataException( "COUNT function must have less than 255 arguments and more than 0." );

      return Convert.ToDouble( values.Where( val => val is Double || val is DateTime || val is int || val is bool ).Count() );
    }

    /// <summary>
    /// Counts every non-null item except empty strings, so {0.0, "", "x", null} gives 2. A
    /// whitespace-only string still counts because only IsNullOrEmpty is tested.
    /// </summary>
    internal static object CountA( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      if( values.Count > 255 || values.Count == 0 )
        throw new InvalidDataException( "COUNTA function must have less than 255 arguments and more than 0." );

      values = values.Where( val => ( val != null ) && ( !( val is string ) || ( ( val is string ) && !string.IsNullOrEmpty( (string)val ) ) ) ).ToList();

      return Convert.ToDouble( values.Count() );
    }

    /// <summary>
    /// Counts only null entries; an empty string is not treated as blank here. There is no lower
    /// bound, so an empty list returns 0 instead of throwing.
    /// </summary>
    internal static object CountBlank( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      if( values.Count > 255 )
        throw new InvalidDataException( "COUNTBLANK function must have less than 255 arguments." );

      return Convert.ToDouble( values.Where( val => val == null ).Count() );
    }

    /// <summary>
    /// Covariance computed as (sumXY - sumX * sumY / n) / n. For X = 1,2,3 and Y = 2,4,6 that is
    /// (28 - 72 / 3) / 3 = 4 / 3, about 1.333.
    /// </summary>
    internal static object Covar( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      if( values.Count != 2 )
        throw new InvalidDataException( "COVAR function must have 2 arguments." );

      bool is_dateFormatX;
      List<double> values_X = MathTrig.CreateDoubleListFromValues( new List<Object>() { values[ 0 ] }, out is_dateFormatX );

      bool is_dateFormatY;
      List<double> values_Y = MathTrig.CreateDoubleListFromValues( new List<Object>() { values[ 1 ] }, out is_dateFormatY );

      if( values_X.Count == 0 || values_Y.Count == 0 )
        throw new InvalidDataException( "COVAR must have more than 0 values to evaluate." );

      if( values_X.Count != values_Y.Count )
        throw new InvalidDataException( "COVAR must have the same number of values in both arguments." );

      double sumX = values_X.Sum();
      double sumY = values_Y.Sum();

      double sumOfMultOfXandY = values_X.Zip( values_Y ,( x, y ) => x * y ).Sum();
      double numberOfValues = values_X.Count();

      return ( sumOfMultOfXandY - ( ( sumX * sumY ) / numberOfValues ) ) / ( numberOfValues );
    }

    /// <summary>
    /// Returns the k-th largest converted value of the first argument, with k taken from the
    /// second. For {5, 1, 9} and k = 2, the descending order is 9, 5, 1, so index 1 gives 5.
    /// </summary>
    internal static object Large( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      if( values.Count != 2 )
        throw new InvalidDataException( "LARGE function must have 2 arguments." );

      bool is_dateFormat;
      List<double> doubleValuesList = MathTrig.CreateDoubleListFromValues( new List<Object>() { values[ 0 ] }, out is_dateFormat );

      if( doubleValuesList.Count == 0 )
        throw new InvalidDataException( "LARGE must have more than 0 values to evaluate." );

      // Only a boxed double passes this test; a boxed int is rejected here.
      if( !( values[ 1 ] is Double ) )
        throw new InvalidDataException( "LARGE must have a number as the second argument." );

      double kthLargest = Convert.ToDouble( values[ 1 ] );

      if( kthLargest < 1 )
        throw new InvalidDataException( "LARGE must have a number greater than or equal to 1 as the second argument." );

      if( kthLargest > doubleValuesList.Count )
        throw new InvalidDataException( "LARGE must have a number less than or equal to the number of values as the second argument." );

      // Convert.ToInt32 rounds a fractional k to the nearest integer with ties to even, so k = 1.5
      // and k = 2.5 both select index 1. The range checks above use the unrounded k.
      double large = doubleValuesList.OrderByDescending( x => x ).ElementAt( Convert.ToInt32( kthLargest ) - 1 );

      if( is_dateFormat )
        return Parser.DateParser.FromExcelSerialDate( large );

      return large;
    }

    /// <summary>
    /// There is no lower bound on the flattened count, but an empty converted list throws before
    /// Max is called, because Enumerable.Max would fail on an empty sequence.
    /// </summary>
    internal static object Max( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      if( values.Count > 255 )
        throw new InvalidDataException( "MAX function must have less than 255 arguments." );

      IList<double> doubleValuesList;
      bool is_dateFormat;
      doubleValuesList = MathTrig.CreateDoubleListFromValues( values, out is_dateFormat );

      if( doubleValuesList.Count() == 0 )
        throw new InvalidDataException( "MAX must have more than 0 values to evaluate." );

      if( is_dateFormat )
        return Parser.DateParser.FromExcelSerialDate( doubleValuesList.Max() );

      return doubleValuesList.Max();
    }

    /// <summary>
    /// Uses its own conversion lambda instead of CreateDoubleListFromValues. Nulls and bools are
    /// dropped first. Ints and doubles keep their value, DateTime uses ToOADate, and any other type
    /// such as a string becomes 0 and still takes part in the ordering.
    /// </summary>
    internal static object Median( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      if( values.Count > 255 )
        throw new InvalidDataException( "MEDIAN function must have less than 255 arguments." );

      Func<Object, StatisticalValue<Object, double>> func =
      ( value ) =>
      {
        double num = 0;

        if( value is bool )
          num = ( (bool)value ) ? 1 : 0;
        else if( value is int )
          num = Convert.ToDouble( (int)value );
        else if( value is double )
          num = (double)value;
        else if( value is DateTime )
          num = ( (DateTime)value ).ToOADate();

        return new StatisticalValue<Object, double>( value, num );
      };

      // OrderBy is a stable sort, so items with equal keys keep their input order. The position
      // picked for the odd case is therefore deterministic.
      List<StatisticalValue<Object, double>> valueObjectList = values
        .Where( value => ( value != null ) && !( value is bool ) )
        .Select( func )
        .OrderBy( x => x.DoubleValue )
        .ToList<StatisticalValue<Object, double>>();

      int nbOfValues = valueObjectList.Count();

      if( nbOfValues == 0 )
        throw new InvalidDataException( "MEDIAN must have more than 0 values to evaluate." );

      // With an even count the two middle keys are averaged, for example 1, 2, 3, 8 gives (2 + 3)
      // / 2 = 2.5. With an odd count the middle item's original object is returned, so 1, 2, 3
      // yields the value 2 as it came in, which may be a DateTime.
      if( nbOfValues % 2 == 0 )
      {
        int middle_Index1 = ( nbOfValues / 2 ) - 1;
        int middle_Index2 = ( nbOfValues / 2 );
        return ( valueObjectList[ middle_Index1 ].DoubleValue + valueObjectList[ middle_Index2 ].DoubleValue ) / 2;
      }
      else
      {
        int middle_Index = ( nbOfValues - 1 ) / 2;
        return valueObjectList[ middle_Index ].OriginalValue;
      }
    }

    /// <summary>
    /// Median over the converted doubles after an in-place sort. For 1, 2, 4, 7, 9 the index Count
    /// / 2 = 2 gives 4. An even count averages indices Count / 2 - 1 and Count / 2.
    /// </summary>
    internal static object MedianA( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      if( values.Count > 255 )
        throw new InvalidDataException( "MEDIANA function must have less than 255 arguments." );

      bool is_dateFormat;
      List<double> doubleValuesList = MathTrig.CreateDoubleListFromValues( values, out is_dateFormat );

      if( doubleValuesList.Count() == 0 )
        throw new InvalidDataException( "MEDIANA must have more than 0 values to evaluate." );

      doubleValuesList.Sort();

      double resultMedianA = 0;

      if( doubleValuesList.Count % 2 == 0 )
        resultMedianA = ( doubleValuesList[ ( doubleValuesList.Count / 2 ) - 1 ] + doubleValuesList[ doubleValuesList.Count / 2 ] ) / 2;
      else
        resultMedianA = doubleValuesList[ doubleValuesList.Count / 2 ];

      if( is_dateFormat )
        return Parser.DateParser.FromExcelSerialDate( resultMedianA );

      return resultMedianA;
    }

    /// <summary>
    /// Nulls and bools are removed before conversion. When nothing numeric remains, for example
    /// {true, null}, the result is 0 instead of an exception.
    /// </summary>
    internal static object Min( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      if( values.Count > 255 || values.Count == 0 )
        throw new InvalidDataException( "MINA function must have between 1 and 255 arguments." );

      values = values.Where( x => ( x != null ) && !( x is bool ) ).ToList();

      IList<double> doubleValuesList;
      bool is_dateFormat;
      doubleValuesList = MathTrig.CreateDoubleListFromValues( values, out is_dateFormat );

      if( doubleValuesList.Count() == 0 )
        return 0d;

      if( is_dateFormat )
        return Parser.DateParser.FromExcelSerialDate( doubleValuesList.Min() );

      return doubleValuesList.Min();
    }

    /// <summary>
    /// Minimum where bools count as 1 or 0, strings as 0, and ints and doubles as themselves, with
    /// nulls skipped. DateTime values are ordered by their serial date but returned as the DateTime
    /// itself. For {5.0, "x", true} the keys are 5, 0 and 1, so the string's 0.0 wins.
    /// </summary>
    internal static object MinA( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      if( values.Count > 255 || values.Count == 0 )
        throw new InvalidDataException( "MINA function must have between 1 and 255 arguments." );

      Func<Object, StatisticalValue<Object, double>> func =
      ( value ) =>
      {
        double doubleValue = 0;
        object obj = (object)0d;

        if( value is bool )
        {
          doubleValue = ( (bool)value ) ? 1 : 0;
          obj = doubleValue;
        }
        else if( value is int )
        {
          obj = doubleValue = Convert.ToDouble( (int)value );
        }
        else if( value is double )
        {
          obj = doubleValue = (double)value;
        }
        else if( value is DateTime )
        {
          obj = (DateTime)value;
          doubleValue = Parser.DateParser.ToExcelSerialDate( (DateTime)value );
        }
        else if( value is string )
        {
          obj = value = (object)0.0;
        }

        return new StatisticalValue<Object, double>( obj, doubleValue );
      };

      // This is a deferred query, so Count() and First() each rerun the filter, projection and
      // sort. An input of only nulls leaves it empty and yields 0d.
      var statisticalValueObject = values
        .Where( value => ( value != null ) )
        .Select( func )
        .OrderBy( x => x.DoubleValue );

      if( statisticalValueObject.Count() == 0 )
        return 0d;

      return statisticalValueObject.First().OriginalValue;
    }

    /// <summary>
    /// Groups equal doubles, orders the groups by size descending and breaks ties by the smallest
    /// value. For {2, 3, 3, 2, 5} the values 2 and 3 both appear twice, so 2 is returned. When no
    /// value repeats, NaN is returned.
    /// </summary>
    internal static object Mode( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      List<double> doubleValuesList;
      bool is_dateFormat;
      doubleValuesList = MathTrig.CreateDoubleListFromValues( values, out is_dateFormat );

      if( doubleValuesList.Count == 0 )
        throw new InvalidDataException( "MODE must have more than 0 values to evaluate." );

      var grpValueList = doubleValuesList.GroupBy( number => number )
        .OrderByDescending( groupe => groupe.Count() )
        .ThenBy( groupe => groupe.Key );

      var mostFrequent = grpValueList.First();

      if( mostFrequent.Count() == 1 )
        return double.NaN;

      return mostFrequent.Key;
    }

    /// <summary>
    /// Returns every value that shares the highest frequency as a List&lt;double&gt;, or null when
    /// no value repeats. GroupBy keeps first-appearance order and OrderByDescending is stable, so
    /// {5, 2, 5, 2, 1} gives [5, 2].
    /// </summary>
    internal static object ModeMult( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      List<double> doubleValuesList;
      bool is_dateFormat;
      doubleValuesList = MathTrig.CreateDoubleListFromValues( values, out is_dateFormat );

      if( doubleValuesList.Count == 0 )
        throw new InvalidDataException( "MODE must have more than 0 values to evaluate." );

      var grpValueList = doubleValuesList
        .GroupBy( number => number )
        .OrderByDescending( groupe => groupe.Count() );

      double maxCount = grpValueList.First().Count();

      if( maxCount == 1 )
        return null;

      return grpValueList
        .Where( groupe => groupe.Count() == maxCount )
        .Select( groupe => groupe.Key )
        .ToList();
    }

    /// <summary>
    /// Inclusive percentile using the 1-based rank k * (n - 1) + 1, with linear interpolation
    /// between the floor and ceiling ranks. For {10, 20, 30, 40} and k = 0.25 the rank is 1.75,
    /// giving 10 + 0.75 * (20 - 10) = 17.5.
    /// </summary>
    internal static object Percentile( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      if( values.Count != 2 )
        throw new InvalidDataException( "PERCENTILE function must have 2 arguments." );

      bool is_dateFormat;
      List<double> doubleValuesList = MathTrig.CreateDoubleListFromValues( new List<Object>() { values[ 0 ] }, out is_dateFormat );

      if( doubleValuesList.Count == 0 )
        throw new InvalidDataException( "PERCENTILE must have more than 0 values to evaluate." );

      if( !( values[ 1 ] is Double ) )
        throw new InvalidDataException( "PERCENTILE must have a number as the second argument." );

      double nbK = Convert.ToDouble( values[ 1 ] );
      if( nbK < 0 || nbK > 1 )
        throw new InvalidDataException( "PERCENTILE must have a number between 0 and 1 as the second argument." );

      double percentile = 0;
      doubleValuesList.Sort();

      double nb_Values = doubleValuesList.Count;

      // k = 0 and k = 1 go straight to the minimum and maximum. A single value always gives rank 1
      // and so element 0.
      if( nbK == 0 )
        percentile = doubleValuesList[ 0 ];
      else if( nbK == 1 )
        percentile = doubleValuesList[ doubleValuesList.Count - 1 ];
      else
      {
        double calcul = ( nbK * ( nb_Values - 1 ) ) + 1;
        if( calcul == 1 )
          percentile = doubleValuesList[ 0 ];
        else if( calcul == nb_Values )
          percentile = doubleValuesList[ doubleValuesList.Count - 1 ];
        else
        {
          // When the rank is a whole number, floor and ceiling are equal and the interpolation
          // term is zero, so that element is returned unchanged.
          int nbFloor = Convert.ToInt32( Math.Floor( calcul ) );
          int nbCeiling = Convert.ToInt32( Math.Ceiling( calcul ) );
          percentile = doubleValuesList[ nbFloor - 1 ] + ( ( calcul - nbFloor ) * ( doubleValuesList[ nbCeiling - 1 ] - doubleValuesList[ nbFloor - 1 ] ) );
        }
      }

      if( is_dateFormat )
        return Parser.DateParser.FromExcelSerialDate( percentile );

      return percentile;
    }

    /// <summary>
    /// Exclusive percentile using the rank k * (n + 1), which must lie in 1..n, with k strictly
    /// between 0 and 1. For {10, 20, 30, 40} and k = 0.25 the rank is 1.25, giving 12.5. With k =
    /// 0.1 the rank is 0.5 and the call throws.
    /// </summary>
    internal static object PercentileExc( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      if( values.Count != 2 )
        throw new InvalidDataException( "PERCENTILE.EXC function must have 2 arguments." );

      bool is_dateFormat;
      List<double> doubleValuesList = MathTrig.CreateDoubleListFromValues( new List<Object>() { values[ 0 ] }, out is_dateFormat );

      if( doubleValuesList.Count == 0 )
        throw new InvalidDataException( "PERCENTILE.EXC must have more than 0 values to evaluate." );

      if( !( values[ 1 ] is Double ) )
        throw new InvalidDataException( "PERCENTILE.EXC must have a number as the second argument." );

      double nbK = Convert.ToDouble( values[ 1 ] );
      if( nbK < 0 || nbK > 1 )
        throw new InvalidDataException( "PERCENTILE.EXC must have a number between 0 and 1 as the second argument." );

      double percentileExc = 0;
      doubleValuesList.Sort();

      double nb_Values = doubleValuesList.Count;

      // The 0 to 1 check above still allows the endpoints, so they are rejected separately here
      // for the exclusive form.
      if( nbK == 0 )
        throw new InvalidDataException( "PERCENTILE.EXC must have a number greater than 0 and less than 1 as the second argument." );
      else if( nbK == 1 )
        throw new InvalidDataException( "PERCENTILE.EXC must have a number greater than 0 and less than 1 as the second argument." );
      else
      {
        // A rank of exactly n returns the maximum directly. Otherwise the floor and ceiling
        // indices stay within the list because the rank lies in the range 1 to n.
        double calcul = ( nbK * ( nb_Values + 1 ) );
        if( calcul < 1 || calcul > nb_Values )
          throw new InvalidDataException( "PERCENTILE.EXC second argument is out of range for the number of values." );
        else if( calcul == nb_Values )
          percentileExc = doubleValuesList[ doubleValuesList.Count - 1 ];
        else
        {
          int nbFloor = Convert.ToInt32( Math.Floor( calcul ) );
          int nbCeiling = Convert.ToInt32( Math.Ceiling( calcul ) );
          percentileExc = doubleValuesList[ nbFloor - 1 ] + ( ( calcul - nbFloor ) * ( doubleValuesList[ nbCeiling - 1 ] - doubleValuesList[ nbFloor - 1 ] ) );
        }
      }

      if( is_dateFormat )
        return Parser.DateParser.FromExcelSerialDate( percentileExc );

      return percentileExc;
    }

    /// <summary>
    /// Uses the same rank formula and interpolation as Percentile. For {1, 2, 3, 4} and k = 0.5 the
    /// rank is 2.5, giving 2 + 0.5 * (3 - 2) = 2.5.
    /// </summary>
    internal static object PercentileInc( IList<object> values )
    {
      values = EnumerableHelper.FlattenedList( values );

      if( values.Count != 2 )
        throw new InvalidDataException( "PERCENTILE.INC function must have 2 arguments." );

      bool is_dateFormat;
      List<double> doubleValuesList = MathTrig.CreateDoubleListFromValues( new List<Object>() { values[ 0 ] }, out is_dateFormat );

      if( doubleValuesList.Count == 0 )
        throw new InvalidDataException( "PERCENTILE.INC must have more than 0 values to evaluate." );

      if( !( values[ 1 ] is Double ) )
        throw new InvalidDataException( "PERCENTILE.INC must have a number as the second argument." );

      double nbK = Convert.ToDouble( values[ 1 ] );
      if( nbK < 0 || nbK > 1 )
        throw new InvalidDataException( "PERCENTILE.INC must have a number between 0 and 1 as the second argument." );

      double percentileInc = 0;
      doubleValuesList.Sort();

      double nb_Values = doubleValuesList.Count;

      if( nbK == 0 )
        percentileInc = doubleValuesList[ 0 ];
      else if( nbK == 1 )
        percentileInc = doubleValuesList[ doubleValuesList.Count - 1 ];
      else
      {
        double calcul = ( nbK * ( nb_Values - 1 ) ) + 1;
        if( calcul == 1 )
          percentileInc = doubleValuesList[ 0 ];
        else if( calcul == nb_Values )
          percentileInc = doubleValuesList[ doubleValuesList.Count - 1 ];
        else
        {
          int nbFloor = Convert.ToInt32( Math.Floor( calcul ) );
          int nbCeiling = Convert.ToInt32( Math.Ceiling( calcul ) );
          percentileInc = doubleValuesList[ nbFloor - 1 ] + ( ( calcul - nbFloor ) * ( doubleValuesList[ nbCeiling - 1 ] - doubleValuesList[ nbFloor - 1 ] ) );
        }
      }

      if( is_dateFormat )
        return Parser.DateParser.FromExcelSerialDate( percentileInc );

      return percentileInc;
    }
  }
}
