/*
 * Drives a data-virtualized grid whose rows are computed rather than stored. The row count comes
 * from a slider, and each row's key is worked out from the requested index, the active sort and
 * the group being expanded. Slider changes are merged into one collection-view refresh queued on
 * the dispatcher. Item requests go to the thread pool, which sleeps for the simulated latency,
 * builds BusinessObject instances for the requested range and finishes the query through EndQuery
 * unless it was aborted. Group requests report two groups, true and false, each half the row
 * count.
 */
using System;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Threading;
using System.ComponentModel;
using System.Windows.Data;

namespace Xceed.Wpf.DataGrid.Samples.DataVirtualization
{
  public partial class MainPage : Page
  {
    /// <summary>
    /// Row count taken from the slider; read on the UI thread by the count and group queries and on
    /// thread-pool threads by AsyncQueryItems.
    /// </summary>
    private Int32 m_itemCount;
    /// <summary>
    /// Non-null while a refresh is queued on the dispatcher, so repeated slider changes schedule
    /// only one refresh.
    /// </summary>
    private Action m_refreshDataGridVirtualizingCollectionViewAction;
    private static Random Randomizer = new Random();

    public MainPage()
    {
      InitializeComponent();
    }

    private void sliderRecordsCount_ValueChanged( object sender, System.Windows.RoutedPropertyChangedEventArgs<double> e )
    {
      // Stored on every change, even when no refresh gets scheduled, so a refresh that is already
      // pending picks up the latest value.
      m_itemCount = Convert.ToInt32( e.NewValue );

      if( !IsInitialized ||
        m_refreshDataGridVirtualizingCollectionViewAction != null )
        return;

      m_refreshDataGridVirtualizingCollectionViewAction = RefreshCollectionView;
      // ContextIdle runs the refresh after higher-priority dispatcher work, letting a burst of
      // slider moves collapse into a single Refresh.
      this.Dispatcher.BeginInvoke( DispatcherPriority.ContextIdle, m_refreshDataGridVirtualizingCollectionViewAction );
    }

    private void RefreshCollectionView()
    {
      // Cleared before refreshing so the next slider change can queue another refresh.
      m_refreshDataGridVirtualizingCollectionViewAction = null;
      ( ( DataGridVirtualizingCollectionView )this.grid.ItemsSource ).Refresh();
    }

    private void DataGridVirtualizingCollectionViewSource_QueryItemCount( object sender, QueryItemCountEventArgs e )
    {
      e.Count = m_itemCount;
    }

    private void DataGridVirtualizingCollectionViewSource_QueryItems( object sender, QueryItemsEventArgs e )
    {
      // The latency slider is read here on the UI thread and passed along, because the worker
      // thread cannot touch the WPF control.
      ThreadPool.QueueUserWorkItem( AsyncQueryItems, new object[] { e, Convert.ToInt32( sliderSimulatedLatency.Value ) } );
    }

    private void DataGridVirtualizingCollectionViewSource_QueryGroups( object sender, QueryGroupsEventArgs e )
    {
      // The true group comes first unless the first sort is Even descending; each group gets
      // m_itemCount / 2 rows, so 7 rows report 3 and 3.
      if( e.CollectionView.SortDescriptions.Count > 0
        && e.CollectionView.SortDescriptions[ 0 ].PropertyName == "Even"
        && e.CollectionView.SortDescriptions[ 0 ].Direction == ListSortDirection.Descending )
      {
        e.ChildGroupNameCountPairs.Add( new GroupNameCountPair( false, m_itemCount / 2 ) );
        e.ChildGroupNameCountPairs.Add( new GroupNameCountPair( true, m_itemCount / 2 ) );
      }
      else
      {
        e.ChildGroupNameCountPairs.Add( new GroupNameCountPair( true, m_itemCount / 2 ) );
        e.ChildGroupNameCountPairs.Add( new GroupNameCountPair( false, m_itemCount / 2 ) );
      }
    }

    private void AsyncQueryItems( object state )
    {
      var args = ( ( object[] )state );
      var dataVirtualizationParams = args[ 0 ] as QueryItemsEventArgs;
      Int32 simulatedLatency = ( Int32 )args[ 1 ];

      // Random.Next excludes its upper bound, so this always sleeps exactly simulatedLatency
      // milliseconds.
      Thread.Sleep( Randomizer.Next( simulatedLatency, simulatedLatency + 1 ) );

      // A request the grid abandoned during the wait is dropped without calling EndQuery.
      if( dataVirtualizationParams.AsyncQueryInfo.ShouldAbort )
        return;

      var retItems = new BusinessObject[ dataVirtualizationParams.AsyncQueryInfo.RequestedItemCount ];

      var sortDescriptions = dataVirtualizationParams.CollectionView.SortDescriptions;
      Boolean isGroupPathPrincipalColumnNamePresent;

      if( dataVirtualizationParams.GroupPath.Count > 0 )
      {
        // Grouped by Even: the flag is true when the first sort is descending and not on Even,
        // which reverses the key order inside the group.
        isGroupPathPrincipalColumnNamePresent = ( sortDescriptions.Count > 0 && sortDescriptions[ 0 ].PropertyName != "Even" && sortDescriptions[ 0 ].Direction == ListSortDirection.Descending );

        Int32 i = 0;
        if( ( Boolean )dataVirtualizationParams.GroupPath[ 0 ].Value )
        {
          if( !isGroupPathPrincipalColumnNamePresent )
          {
            // Even group ascending: StartIndex 3 with 4 items yields keys 6, 8, 10, 12.
            Int32 startIndex = dataVirtualizationParams.AsyncQueryInfo.StartIndex * 2;
            Int32 endIndex = startIndex + ( dataVirtualizationParams.AsyncQueryInfo.RequestedItemCount * 2 ) - 2;
            for( Int32 x = startIndex; x <= endIndex; x += 2 )
            {
              retItems[ i ] = new BusinessObject( x );
              i++;
            }
          }
          else //isGroupPathPrincipalColumnNamePresent
          {
            // Even group descending from the top even key: with 10 rows, StartIndex 0 and 3 items
            // yields 8, 6, 4.
            Int32 invertedStartIndex = ( ( ( m_itemCount / 2 ) * 2 ) - ( ( dataVirtualizationParams.AsyncQueryInfo.StartIndex + 1 ) * 2 ) );
            Int32 invertedEndIndex = ( invertedStartIndex - ( dataVirtualizationParams.AsyncQueryInfo.RequestedItemCount * 2 ) ) + 2;
            for( Int32 x = invertedStartIndex; x >= invertedEndIndex; x -= 2 )
            {
              retItems[ i ] = new BusinessObject( x );
              i++;
            }
          }
        }
        else
        {
          Int32 i2 = 0;
          if( !isGroupPathPrincipalColumnNamePresent )
          {
            // Odd group ascending: row n maps to key 2n + 1.
            Int32 startIndex2 = ( dataVirtualizationParams.AsyncQueryInfo.StartIndex * 2 ) + 1;
            Int32 endIndex2 = startIndex2 + ( dataVirtualizationParams.AsyncQueryInfo.RequestedItemCount * 2 ) - 2;
            for( Int32 x = startIndex2; x <= endIndex2; x += 2 )
            {
              retItems[ i2 ] = new BusinessObject( x );
              i2++;
            }
          }
          else //isGroupPathPrincipalColumnNamePresent
          {
            // Odd group descending: with 10 rows, StartIndex 0 and 3 items yields 9, 7, 5.
            Int32 invertedStartIndex = ( ( ( m_itemCount / 2 ) * 2 ) - ( dataVirtualizationParams.AsyncQueryInfo.StartIndex * 2 ) ) - 1;
            Int32 invertedEndIndex = ( invertedStartIndex - ( dataVirtualizationParams.AsyncQueryInfo.RequestedItemCount * 2 ) ) + 2;
            for( Int32 x = invertedStartIndex; x >= invertedEndIndex; x = x - 2 )
            {
              retItems[ i2 ] = new BusinessObject( x );
              i2++;
            }
          }
        }

        dataVirtualizationParams.AsyncQueryInfo.EndQuery( retItems );
        return;
      }
      else //GroupPath.Count == 0
      {
        Int32 startIndex = dataVirtualizationParams.AsyncQueryInfo.StartIndex;
        Int32 requestedItemCount = dataVirtualizationParams.AsyncQueryInfo.RequestedItemCount;
        BusinessObject[] retItems2 = new BusinessObject[ requestedItemCount ];

        Boolean isGroupPathPrincipalColumnNamePresent2 = dataVirtualizationParams.GroupPath.Count > 0;
        // When the first sort is not on Even, rows map straight to keys: ascending or unsorted
        // gives startIndex + x, and descending counts down, so 10 rows at index 0 give key 9.
        if( !isGroupPathPrincipalColumnNamePresent2 && !( sortDescriptions.Count > 0 && sortDescriptions[ 0 ].PropertyName == "Even" ) )
        {
          if( ( sortDescriptions.Count > 0 && sortDescriptions[ 0 ].Direction == ListSortDirection.Ascending ) || ( sortDescriptions.Count == 0 ) )
          {
            for( Int32 x = 0; x < requestedItemCount; x++ )
            {
              retItems2[ x ] = new BusinessObject( startIndex + x );
            }
          }
          else
          {
            for( Int32 x = 0; x < requestedItemCount; x++ )
            {
              retItems2[ x ] = new BusinessObject( m_itemCount - ( startIndex + x ) - 1 );
            }
          }
        }
        else
        {
          // Sorted on Even first: rows split into an odd-key half and an even-key half.
          // startWithTrue records whether the row count is even, and a descending second sort
          // reverses the keys within each half.
          Boolean startWithTrue = ( m_itemCount % 2 == 0 );
          Boolean startWithTrueInverted = false;

          if( sortDescriptions.Count > 1 )
            startWithTrueInverted = ( sortDescriptions[ 1 ].Direction == ListSortDirection.Descending );

          Int32 evenOddSplit = m_itemCount / 2;

          // With an odd count and Even descending, the even-key half comes first and is the larger
          // one, so 7 rows split into 0, 2, 4, 6 then 1, 3, 5.
          if( sortDescriptions.Count > 0 && sortDescriptions[ 0 ].Direction == ListSortDirection.Descending && !startWithTrue )
            evenOddSplit++;

          if( startWithTrueInverted )
          {
            for( Int32 x = 0; x < requestedItemCount; x++ )
            {
              Int32 value;

              if( startIndex + x < evenOddSplit )
              {
                // Keys count down from the top: 10 rows with Even ascending give 9, 7, 5, 3, 1
                // then 8, 6, 4, 2, 0.
                value = m_itemCount - ( ( startIndex + x ) * 2 ) - 2;

                if( ( startWithTrue && sortDescriptions[ 0 ].Direction == ListSortDirection.Ascending )
                  || ( !startWithTrue && sortDescriptions[ 0 ].Direction == ListSortDirection.Descending ) )
                  value++;
              }
              else
              {
                value = m_itemCount - ( ( ( startIndex + x ) - evenOddSplit ) * 2 ) - 2;

                if( ( startWithTrue && sortDescriptions[ 0 ].Direction == ListSortDirection.Descending )
                  || ( !startWithTrue && sortDescriptions[ 0 ].Direction == ListSortDirection.Ascending ) )
                  value++;
              }

              retItems2[ x ] = new BusinessObject( value );
            }
            //End of startWithTrueInverted
          }
          else
          {
            for( Int32 x = 0; x < requestedItemCount; x++ )
            {
              Int32 value;

              if( startIndex + x < evenOddSplit )
              {
                // Keys count up: 10 rows with Even ascending give 1, 3, 5, 7, 9 then 0, 2, 4, 6,
                // 8; with Even descending the even half comes first.
                value = ( startIndex + x ) * 2;
                if( ( !isGroupPathPrincipalColumnNamePresent2 || Equals( dataVirtualizationParams.GroupPath[ 0 ].Value, false ) )
                  && ( sortDescriptions.Count == 0 || sortDescriptions[ 0 ].Direction == ListSortDirection.Ascending ) )
                  value++;
              }
              else
              {
                value = ( ( startIndex + x - evenOddSplit ) * 2 );
                if( sortDescriptions[ 0 ].Direction == ListSortDirection.Descending )
                  value++;
              }

              retItems2[ x ] = new BusinessObject( value );
            }
          }
        }

        // Unlike the grouped path, abort is checked again after the items are built, so a request
        // cancelled during construction is not completed.
        if( !dataVirtualizationParams.AsyncQueryInfo.ShouldAbort )
          dataVirtualizationParams.AsyncQueryInfo.EndQuery( retItems2 );

      }
    }
  }
}
