using System;
using System.Collections;

namespace Xceed.Utils.Collections
{
  /// <summary>
  /// Stable in-place insertion sort: fast on the short, mostly sorted lists its callers pass.
  /// </summary>
  internal sealed class InsertionSort
  {
    private InsertionSort()
    {
    }

    public static void Sort( IList list, IComparer comparer )
    {
      for( int i = 1; i < list.Count; i++ )
      {
        object item = list[ i ];
        int j = i - 1;

        while( ( j >= 0 ) && ( comparer.Compare( list[ j ], item ) > 0 ) )
        {
          list[ j + 1 ] = list[ j ];
          j--;
        }

        list[ j + 1 ] = item;
      }
    }
  }
}
