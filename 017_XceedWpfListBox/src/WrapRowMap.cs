/*
 * Maps the rows of a wrapped layout, and any group headers between them, to data indexes. Build
 * walks the enumerator once from index 0 and records the start index of each header and each row
 * in an ascending array. For example, with 3 items per row, 7 items and a group break reported at
 * index 4, the array is [0, 3, 4, 4] with 3 rows and 1 header. Offsets come from a binary search
 * over that array. WrapExtentHelper turns the counts into an extent per item, and Build returns
 * the shared enumerator to the position it found it at.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Xceed.Wpf.Data;

namespace Xceed.Wpf.ListBox
{
  internal sealed class WrapRowMap
  {
    /// <summary>
    /// Non-decreasing start indexes. A group header and the first row after it share the same
    /// value.
    /// </summary>
    private readonly long[] m_visualUnitStartIndex;

    internal WrapRowMap( long[] visualUnitStartIndex, int totalDataRows, int groupHeaderCount )
    {
      m_visualUnitStartIndex = visualUnitStartIndex;
      this.TotalDataRows = totalDataRows;
      // Counts headers and rows together.
      this.TotalScrollUnits = visualUnitStartIndex.Length;
      this.GroupHeaderCount = groupHeaderCount;
    }

    internal int TotalDataRows { get; }
    internal int TotalScrollUnits { get; }
    internal int GroupHeaderCount { get; }

    /// <summary>
    /// Clamps out-of-range rows: a negative row gives 0, and a row past the end gives the last
    /// unit's start, or 0 when there are none.
    /// </summary>
    internal long GetDataIndexForRow( int row )
    {
      if( row < 0 )
        return 0L;
      if( row >= m_visualUnitStartIndex.Length )
        return m_visualUnitStartIndex.Length > 0 ? m_visualUnitStartIndex[ m_visualUnitStartIndex.Length - 1 ] : 0L;

      return m_visualUnitStartIndex[ row ];
    }

    /// <summary>
    /// Returns the unit index as a scroll offset. With [0, 3, 4, 4], index 5 gives 3 and index 3
    /// gives 1. Index 4 gives 3, the row and not the header, because the search keeps the last
    /// equal entry.
    /// </summary>
    internal double GetOffsetForDataIndex( long index )
    {
      if( m_visualUnitStartIndex.Length == 0 )
        return 0;

      return this.FindVisualUnitForDataIndex( index );
    }

    /// <summary>
    /// Returns null for null inputs, a panel without a parent list box, or a count of zero or less.
    /// If the enumerator cannot advance, the map covers only the items visited.
    /// </summary>
    internal static WrapRowMap Build( EnumeratorHelper enumerator, PanelBase panel, int itemsPerRow )
    {
      if( enumerator == null || panel == null || panel.ParentListBox == null )
        return null;

      long totalCount = panel.ParentListBox.DataSourceEnumeratorWrapper.ItemCount;
      if( totalCount <= 0 )
        return null;

      bool hasGroups = panel.ParentListBox.GroupDescriptions.Count > 0;
      // Saved so that both the failure path and the normal path put the enumerator back where it
      // was.
      long savedIndex = enumerator.CurrentIndex;

      // Move to the beginning.
      if( savedIndex > 0 && !enumerator.MoveSilent( -savedIndex ) )
      {
        TryRestore( enumerator, savedIndex );
        return null;
      }

      var visualUnits = new List<long>();
      int totalDataRows = 0;
      int groupHeaderCount = 0;
      int itemsInCurrentRow = 0;
      Xceed.Wpf.Data.DataPath previousDataPath = null;

      for( long i = 0; i < totalCount; i++ )
      {
        DataPath currentDataPath = enumerator.CurrentDataPath;

        // The group break is checked first, so the header entry precedes its group's first row.
        // The reset also makes that group start on a new row.
        if( hasGroups && panel.IsDataPathAGroupBreak( previousDataPath, currentDataPath ) )
        {
          visualUnits.Add( i );
          itemsInCurrentRow = 0;
          groupHeaderCount++;
        }

        if( itemsInCurrentRow == 0 )
        {
          visualUnits.Add( i );
          totalDataRows++;
        }

        itemsInCurrentRow++;
        // Wraps after itemsPerRow items. With itemsPerRow of 1 or less, every item starts its own
        // row.
        if( itemsInCurrentRow >= itemsPerRow )
          itemsInCurrentRow = 0;

        previousDataPath = currentDataPath;

        if( !enumerator.MoveSilent( 1 ) )
          break;
      }

      // Restore enumerator.
      TryRestore( enumerator, savedIndex );

      return new WrapRowMap( visualUnits.ToArray(), totalDataRows, groupHeaderCount );
    }

    /// <summary>
    /// Moves by the difference from the saved index and ignores whether the move succeeds.
    /// </summary>
    private static void TryRestore( EnumeratorHelper enumerator, long savedIndex )
    {
      long delta = savedIndex - enumerator.CurrentIndex;
      if( delta != 0 )
        enumerator.MoveSilent( delta );
    }

    // Binary search: largest visual unit index whose startIndex <= index.
    private int FindVisualUnitForDataIndex( long index )
    {
      // Any index of zero or less maps to the first unit.
      if( index <= 0 )
        return 0;

      int low = 0;
      int high = m_visualUnitStartIndex.Length - 1;
      int result = 0;

      while( low <= high )
      {
        // Written as low + (high - low) / 2 so the sum cannot overflow an int.
        int mid = low + ( ( high - low ) / 2 );

        if( m_visualUnitStartIndex[ mid ] <= index )
        {
          result = mid;
          low = mid + 1;
        }
        else
        {
          high = mid - 1;
        }
      }

      return result;
    }
  }

  internal static class WrapExtentHelper
  {
    /// <summary>
    /// Returns total units divided by item count, but never less than 1/totalCount. For example, 4
    /// units over 7 items gives about 0.571. When scrolling is vertical and there are headers, each
    /// header counts as at least one row. With 3 rows, 1 header and a header size of 1.5 rows, the
    /// extent is 4.5/7, about 0.643.
    /// </summary>
    internal static double ComputeExtentDistance( WrapRowMap rowMap, long totalCount, PanelBase panel )
    {
      if( rowMap == null || totalCount <= 0 )
        return 1.0;

      double totalUnits = rowMap.TotalScrollUnits;

      if( panel != null && panel.GetScrollingOrientation() == Orientation.Vertical && rowMap.GroupHeaderCount > 0 )
      {
        double groupHeaderUnits = Math.Max( 1.0, WrapExtentHelper.GetGroupHeaderSizeInRowUnits( panel ) );
        totalUnits = rowMap.TotalDataRows + ( rowMap.GroupHeaderCount * groupHeaderUnits );
      }

      return Math.Max( 1.0 / totalCount, totalUnits / totalCount );
    }

    /// <summary>
    /// Converts the header's share p into its size relative to the rest: p / (1 - p), so p = 0.6
    /// gives 1.5. A missing positioning function, or a p outside the open range 0 to 1, gives 1.
    /// </summary>
    private static double GetGroupHeaderSizeInRowUnits( PanelBase panel )
    {
      if( panel == null || panel.PositioningFunction == null )
        return 1.0;

      double p = panel.PositioningFunction.GetGroupHeaderProportion();
      if( p <= 0.0 || p >= 1.0 )
        return 1.0;

      return p / ( 1.0 - p );
    }
  }
}
