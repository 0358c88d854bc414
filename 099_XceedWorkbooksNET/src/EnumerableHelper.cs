/*
 * Flattens a value into one sequence of objects. Two-dimensional arrays and other collections are
 * opened up, and strings and single values stay whole. FlattenedList applies Flatten to each entry
 * of a list and joins the results in order.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.Workbooks.NET
{
  internal static class EnumerableHelper
  {
    internal static IEnumerable<object> Flatten( object item )
    {
      // Sequences typed as IEnumerable<object> are opened one level only, so a list nested inside
      // them comes out as a single item.
      if( item is IEnumerable<object> )
      {
        foreach( object subItem in ( item as IEnumerable<object> ) )
        {
          yield return subItem;
        }
      }
      else if( item is object[,] )
      {
        var data = item as object[,];

        int upperBoundDataRow = data.GetUpperBound( 0 );
        int upperBoundDataColumn = data.GetUpperBound( 1 );

        // Items come out row by row, so {{a,b},{c,d}} yields a, b, c, d. The bounds are read from
        // the array itself, so arrays whose index does not start at zero still work.
        for( int dataRow = data.GetLowerBound( 0 ); dataRow <= upperBoundDataRow; dataRow++ )
        {
          for( int dataColumn = data.GetLowerBound( 1 ); dataColumn <= upperBoundDataColumn; dataColumn++ )
          {
            object subItem = data[dataRow, dataColumn];
            yield return subItem;
          }
        }
      }
      else if( item is IEnumerable && !( item is string ) )
      {
        foreach( object subItem in ( item as IEnumerable ) )
        {
          foreach( var flattenedItem in Flatten( subItem ) )
          {
            yield return flattenedItem;
          }
        }
      }
      else
      {
        // Single values, including null, are yielded as one item.
        yield return item;
      }
    }

    internal static List<object> FlattenedList( IList<object> values )
    {
      return values.SelectMany( item => Flatten( item ) ).ToList();
    }
  }
}
