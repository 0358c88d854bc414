/*
 * Exposes one data grid context, either the master level or a detail level, to UI Automation as a
 * DataGrid element that serves the Selection, Grid, Table and ItemContainer patterns itself.
 * Building the children starts with EnsureCollections, which picks the header, group and item
 * sources and subscribes to their change notifications; header, item or group, and footer peers
 * are then created on demand and cached per key. Row count, column count and the multi-select flag
 * are held in registered automation properties, filled by Initialize and refreshed from weak-event
 * notifications. Requests to rebuild descendant caches are batched per dispatcher in a static
 * queue flushed at Background priority, and selection changes are reported per item only when
 * every affected item already has a peer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Data;
using System.Windows.Threading;
using Xceed.Utils.Collections;

namespace Xceed.Wpf.DataGrid.Automation
{
  /// <summary>
  /// Returns itself as the provider for all four patterns it implements, so pattern calls land on
  /// the same instance that holds the caches and subscriptions.
  /// </summary>
  public class DataGridContextAutomationPeer : DataGridContentAutomationPeer, ISelectionProvider, IGridProvider, ITableProvider, IItemContainerProvider
  {
    /// <summary>
    /// The context is required and fixed for the life of the peer; every override below reads
    /// through it.
    /// </summary>
    public DataGridContextAutomationPeer( DataGridContext dataGridContext )
    {
      if( dataGridContext == null )
      {
        throw new ArgumentNullException( "dataGridContext" );
      }

      this.DataGridContext = dataGridContext;
    }


    public DataGridContext DataGridContext
    {
      get;
    }


    /// <summary>
    /// Backed by CanSelectMultipleProperty, whose metadata names
    /// SelectionPatternIdentifiers.CanSelectMultipleProperty; written only by
    /// RefreshCanSelectMultiple.
    /// </summary>
    private bool CanSelectMultiple
    {
      get
      {
        return ( bool )GetValue( DataGridContextAutomationPeer.CanSelectMultipleProperty );
      }
      set
      {
        SetValue( DataGridContextAutomationPeer.CanSelectMultipleProperty, value );
      }
    }


    /// <summary>
    /// Backed by RowCountProperty, whose metadata names the Grid pattern row count; kept equal to
    /// Items.Count by RefreshRowCount.
    /// </summary>
    private int RowCount
    {
      get
      {
        return ( int )GetValue( DataGridContextAutomationPeer.RowCountProperty );
      }
      set
      {
        SetValue( DataGridContextAutomationPeer.RowCountProperty, value );
      }
    }

    /// <summary>
    /// Backed by ColumnCountProperty, whose metadata names the Grid pattern column count; kept
    /// equal to the visible column count by RefreshColumnCount.
    /// </summary>
    private int ColumnCount
    {
      get
      {
        return ( int )GetValue( DataGridContextAutomationPeer.ColumnCountProperty );
      }
      set
      {
        SetValue( DataGridContextAutomationPeer.ColumnCountProperty, value );
      }
    }


    /// <summary>
    /// Each read builds a new wrapper, so callers that need Count and GetItemAt to agree keep one
    /// local instance, as IGridProvider.GetItem does.
    /// </summary>
    private CollectionViewWrapper Items
    {
      get
      {
        return new CollectionViewWrapper( this.DataGridContext?.Items );
      }
    }



    /// <summary>
    /// Answers only the four patterns implemented here and returns null for every other pattern
    /// instead of deferring to the base.
    /// </summary>
    protected override object GetPatternOverride( PatternInterface patternInterface )
    {
      switch( patternInterface )
      {
        case PatternInterface.Grid:
        case PatternInterface.Selection:
        case PatternInterface.Table:
        case PatternInterface.ItemContainer:
          return this;
      }

      return null;
    }

    protected override AutomationControlType GetAutomationControlTypeOverride()
    {
      return AutomationControlType.DataGrid;
    }

    /// <summary>
    /// EnsureCollections must run first because the three enumerators read the m_* source fields it
    /// sets. Children come out as headers, then groups or items, then footers; an empty result is
    /// returned as null.
    /// </summary>
    protected override List<AutomationPeer> GetChildrenOverride()
    {
      this.EnsureCollections();

      List<AutomationPeer> childrenPeers = new List<AutomationPeer>();

      childrenPeers.AddRange( this.GetHeaderPeers() );
      childrenPeers.AddRange( this.GetItemsPeer() );
      childrenPeers.AddRange( this.GetFooterPeers() );

      if( childrenPeers.Count > 0 )
        return childrenPeers;

      return null;
    }

    /// <summary>
    /// The class name is the literal text "DataGridContext", the same for master and detail levels.
    /// </summary>
    protected override string GetClassNameOverride()
    {
      return nameof( DataGridContext );
    }

    /// <summary>
    /// Only detail contexts raise the query event; a master context always reports empty help text,
    /// and a handled query with null text also gives empty.
    /// </summary>
    protected override string GetHelpTextOverride()
    {
      if( this.DataGridContext.SourceDetailConfiguration != null )
      {
        QueryHelpTextRoutedEventArgs eventArgs = new QueryHelpTextRoutedEventArgs( AutomationQueryEvents.QueryHelpTextForDetailEvent, this.DataGridContext );
        this.DataGridContext.DataGridControl.RaiseEvent( eventArgs );
        if( eventArgs.Handled )
          return eventArgs.HelpText ?? string.Empty;
      }

      return string.Empty;
    }

    /// <summary>
    /// Same query pattern as the help text: detail contexts only, and a null answer becomes empty.
    /// </summary>
    protected override string GetItemStatusOverride()
    {
      if( this.DataGridContext.SourceDetailConfiguration != null )
      {
        QueryItemStatusRoutedEventArgs eventArgs = new QueryItemStatusRoutedEventArgs( AutomationQueryEvents.QueryItemStatusForDetailEvent, this.DataGridContext );
        this.DataGridContext.DataGridControl.RaiseEvent( eventArgs );
        if( eventArgs.Handled )
          return eventArgs.ItemStatus ?? string.Empty;
      }

      return string.Empty;
    }

    protected override string GetItemTypeOverride()
    {
      if( this.DataGridContext.SourceDetailConfiguration != null )
      {
        QueryItemTypeRoutedEventArgs eventArgs = new QueryItemTypeRoutedEventArgs( AutomationQueryEvents.QueryItemTypeForDetailEvent, this.DataGridContext );
        this.DataGridContext.DataGridControl.RaiseEvent( eventArgs );
        if( eventArgs.Handled )
          return eventArgs.ItemType ?? string.Empty;
      }

      return string.Empty;
    }

    /// <summary>
    /// A detail context takes the handler's name when it is non-empty, else the configuration Title
    /// when that is a string, else empty. The master context is always named "Master".
    /// </summary>
    protected override string GetNameOverride()
    {
      if( this.DataGridContext.SourceDetailConfiguration != null )
      {
        QueryNameRoutedEventArgs eventArgs = new QueryNameRoutedEventArgs( AutomationQueryEvents.QueryNameForDetailEvent, this.DataGridContext );
        this.DataGridContext.DataGridControl.RaiseEvent( eventArgs );
        if( eventArgs.Handled )
        {
          string name = eventArgs.Name;
          if( !string.IsNullOrEmpty( name ) )
            return name;
        }

        return this.DataGridContext.SourceDetailConfiguration.Title as string ?? string.Empty;
      }
      else
      {
        return "Master";
      }                
    }

    /// <summary>
    /// Reporting false here and in IsControlElementOverride keeps the context out of the content
    /// and control views, so it appears only in the raw automation tree.
    /// </summary>
    protected override bool IsContentElementOverride()
    {
      return false;
    }

    protected override bool IsControlElementOverride()
    {
      return false;
    }

    /// <summary>
    /// The master context is never offscreen. A detail context is offscreen when its parent no
    /// longer maps this item and configuration to it, or when no child is onscreen. For example, a
    /// detail with three rows all scrolled out, or one with no children, reports true.
    /// </summary>
    protected override bool IsOffscreenOverride()
    {
      DataGridContext parentDataGridContext = this.DataGridContext.ParentDataGridContext;
      if( parentDataGridContext == null )
        return false;

      if( parentDataGridContext.GetChildContext( this.DataGridContext.ParentItem, this.DataGridContext.SourceDetailConfiguration ) != this.DataGridContext )
        return true;

      List<AutomationPeer> childrenPeers = this.GetChildrenCore();
      if( childrenPeers != null )
      {
        foreach( AutomationPeer childPeer in childrenPeers )
        {
          if( !childPeer.IsOffscreen() )
            return false;
        }
      }

      return true;
    }

    /// <summary>
    /// A detail context uses the handler's id when it is non-empty, else "Detail_" followed by the
    /// relation name; the master context is always "Master".
    /// </summary>
    protected override string GetAutomationIdOverride()
    {
      if( this.DataGridContext.SourceDetailConfiguration != null )
      {
        QueryAutomationIdRoutedEventArgs eventArgs = new QueryAutomationIdRoutedEventArgs( AutomationQueryEvents.QueryAutomationIdForDetailEvent, this.DataGridContext );
        this.DataGridContext.DataGridControl.RaiseEvent( eventArgs );
        if( eventArgs.Handled )
        {
          string automationId = eventArgs.AutomationId;
          if( !string.IsNullOrEmpty( automationId ) )
            return automationId;
        }

        return "Detail_" + this.DataGridContext.SourceDetailConfiguration.RelationName;
      }
      else
      {
        return "Master";
      }
    }


    /// <summary>
    /// The three snapshots are filled before the listeners are added, so the first pattern queries
    /// see current values. Weak event managers deliver the later changes through
    /// OnReceiveWeakEvent.
    /// </summary>
    protected override void Initialize()
    {
      base.Initialize();

      this.RefreshCanSelectMultiple();
      this.RefreshRowCount();
      this.RefreshColumnCount();

      ColumnsLayoutChangedEventManager.AddListener( this.DataGridContext.ColumnManager, this );

      CollectionChangedEventManager.AddListener( this.DataGridContext.Items, this );
      // Only changes to SelectionModeToUse are listened for here; OnReceiveWeakEvent also accepts
      // an empty property name.
      PropertyChangedEventManager.AddListener( this.DataGridContext.DataGridControl, this, nameof( DataGridControl.SelectionModeToUse ) );
    }


    /// <summary>
    /// The virtual factories let a derived peer supply its own peer types. A null result is allowed
    /// and is not cached by the callers.
    /// </summary>
    protected virtual DataGridGroupAutomationPeer CreatePeerForGroup( Group group )
    {
      return new DataGridGroupAutomationPeer( group );
    }

    protected virtual DataGridHeaderFooterAutomationPeer CreatePeerForFixedHeader( object item )
    {
      return new DataGridHeaderFooterAutomationPeer( item );
    }

    protected virtual DataGridHeaderFooterAutomationPeer CreatePeerForFixedFooter( object item )
    {
      return new DataGridHeaderFooterAutomationPeer( item );
    }

    protected virtual DataGridHeaderFooterAutomationPeer CreatePeerForHeader( object item )
    {
      return new DataGridHeaderFooterAutomationPeer( item );
    }

    protected virtual DataGridHeaderFooterAutomationPeer CreatePeerForFooter( object item )
    {
      return new DataGridHeaderFooterAutomationPeer( item );
    }


    /// <summary>
    /// Any change to the context's Items refreshes the row count. A change to one of the subscribed
    /// child sources schedules a refresh of the children cache and the peer instead of rebuilding
    /// inline. A single notification can match both checks. The method returns true for the three
    /// managers handled here and the base result for any other manager.
    /// </summary>
    protected override bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      bool handled = base.OnReceiveWeakEvent( managerType, sender, e );

      if( typeof( CollectionChangedEventManager ) == managerType )
      {
        if( sender == this.DataGridContext.Items )
        {
          this.RefreshRowCount();
        }

        if( sender == m_itemsCollection || sender == m_groupsCollection || sender == m_headersCollection || sender == m_footersCollection )
        {
          this.ScheduleRefreshChildrenCache();
          this.ScheduleRefreshPeer();
        }
      }
      else if( typeof( PropertyChangedEventManager ) == managerType )
      {
        if( sender == this.DataGridContext.DataGridControl )
        {
          string propertyName = ( e as PropertyChangedEventArgs ).PropertyName;
          // An empty property name means every property may have changed, so the flag is refreshed
          // then as well.
          if( string.IsNullOrEmpty( propertyName ) || propertyName == nameof( DataGridControl.SelectionModeToUse ) )
          {
            this.RefreshCanSelectMultiple();
          }
        }
      }
      else if( typeof( ColumnsLayoutChangedEventManager ) == managerType )
      {
        if( sender == this.DataGridContext.ColumnManager )
        {
          this.RefreshColumnCount();
        }
      }
      else
      {
        return handled;
      }

      return true;
    }


    /// <summary>
    /// CreatePeerForElement creates the grid control's peer if it has none, whereas
    /// GetPeerForDataGridContext below uses FromElement and only finds an existing one. Both return
    /// null when the grid's peer is not a DataGridControlAutomationPeer.
    /// </summary>
    internal static DataGridContextAutomationPeer CreatePeerForDataGridContext( DataGridContext dataGridContext )
    {
      if( dataGridContext == null )
        return null;

      DataGridControlAutomationPeer dataGridControlPeer = UIElementAutomationPeer.CreatePeerForElement( dataGridContext.DataGridControl ) as DataGridControlAutomationPeer;
      if( dataGridControlPeer == null )
        return null;

      return dataGridControlPeer.CreateDataGridContextAutomationPeer( dataGridContext );
    }

    internal static DataGridContextAutomationPeer GetPeerForDataGridContext( DataGridContext dataGridContext )
    {
      if( dataGridContext == null )
        return null;

      DataGridControlAutomationPeer dataGridControlPeer = UIElementAutomationPeer.FromElement( dataGridContext.DataGridControl ) as DataGridControlAutomationPeer;
      if( dataGridControlPeer == null )
        return null;

      return dataGridControlPeer.GetDataGridContextAutomationPeer( dataGridContext );
    }

    /// <summary>
    /// Looks up without creating. A realized Row supplies its existing peer through FromElement;
    /// otherwise the item cache is consulted. Any peer found is pointed back at this context peer,
    /// and the result is false when neither source has one.
    /// </summary>
    internal bool TryGetItemPeer( object item, out AutomationPeer peer )
    {
      peer = null;

      if( item == null )
        return false;

      // If there is a realized container, use this.
      Row row = this.DataGridContext.GetContainerFromItem( item ) as Row;
      if( row != null )
      {
        peer = UIElementAutomationPeer.FromElement( row );
      }
      else
      {
        IDataRowAutomationPeer itemPeer;
        if( m_itemPeers.TryGetValue( item, out itemPeer ) )
          peer = itemPeer as AutomationPeer;
        else
          peer = null;
      }

      IContextualAutomationPeer contextPeer = peer as IContextualAutomationPeer;
      if( contextPeer != null )
      {
        contextPeer.SetDataGridContextPeer( this );
      }

      return( peer != null );
    }


    /// <summary>
    /// Creates the peer when TryGetItemPeer finds none. A realized Row gets a new container peer;
    /// an item that is its own container gets a container peer; a plain data item gets an item
    /// peer. Only peers without a Row are cached. The Add cannot meet an existing key, because for
    /// a null row TryGetItemPeer already looked in the cache and missed.
    /// </summary>
    internal AutomationPeer GetItemPeer( object item )
    {
      if( item == null )
        return null;

      AutomationPeer peer;
      if( this.TryGetItemPeer( item, out peer ) )
        return peer;

      // If there is a realized container, use this.
      Row row = this.DataGridContext.GetContainerFromItem( item ) as Row;
      if( row != null )
      {
        peer = UIElementAutomationPeer.CreatePeerForElement( row );
      }
      else
      {
        if( this.DataGridContext.DataGridControl.IsItemItsOwnContainer( item ) )
        {
          peer = DataRowContainerAutomationPeer.CreatePeerForContainer( item as FrameworkElement );
        }
        else
        {
          peer = DataRowItemAutomationPeer.CreatePeerForItem( item );
        }
      }

      if( row == null )
      {
        IDataRowAutomationPeer itemPeer = peer as IDataRowAutomationPeer;
        if( itemPeer != null )
          m_itemPeers.Add( item, itemPeer );
      }

      IContextualAutomationPeer contextPeer = peer as IContextualAutomationPeer;
      if( contextPeer != null )
      {
        contextPeer.SetDataGridContextPeer( this );
      }

      return peer;
    }

    /// <summary>
    /// Caches one peer per Group and re-points it at this context peer on every call.
    /// </summary>
    internal DataGridGroupAutomationPeer GetGroupPeer( Group group )
    {
      if( group == null )
        return null;

      DataGridGroupAutomationPeer peer;
      if( !m_groupPeers.TryGetValue( group, out peer ) )
      {
        peer = this.CreatePeerForGroup( group );

        if( peer != null )
          m_groupPeers.Add( group, peer );
      }

      IContextualAutomationPeer contextPeer = peer;
      if( contextPeer != null )
      {
        contextPeer.SetDataGridContextPeer( this );
      }

      return peer;
    }

    /// <summary>
    /// Cached per item, but PreparePeer rewrites the type and index on every call, so a reused peer
    /// follows the item's current position.
    /// </summary>
    internal DataGridHeaderFooterAutomationPeer CreatePeerForFixedHeader( object item, int index )
    {
      if( item == null )
        return null;

      DataGridHeaderFooterAutomationPeer peer;
      if( !m_fixedHeaderPeers.TryGetValue( item, out peer ) )
      {
        peer = this.CreatePeerForFixedHeader( item );
        if( peer != null )
          m_fixedHeaderPeers.Add( item, peer );
      }

      this.PreparePeer( peer, DataGridHeaderFooterAutomationPeer.HeaderFooterType.FixedHeader, index );
      return peer;
    }

    internal DataGridHeaderFooterAutomationPeer CreatePeerForFixedFooter( object item, int index )
    {
      if( item == null )
        return null;

      DataGridHeaderFooterAutomationPeer peer;
      if( !m_fixedFooterPeers.TryGetValue( item, out peer ) )
      {
        peer = this.CreatePeerForFixedFooter( item );
        if( peer != null )
          m_fixedFooterPeers.Add( item, peer );
      }

      this.PreparePeer( peer, DataGridHeaderFooterAutomationPeer.HeaderFooterType.FixedFooter, index );
      return peer;
    }


    /// <summary>
    /// Reads Count from a fresh Items wrapper; this is the value IGridProvider.RowCount reports.
    /// </summary>
    internal void RefreshRowCount()
    {
      this.RowCount = Items.Count;
    }

    /// <summary>
    /// Coalesces reset requests per dispatcher. The first request creates the queue and schedules
    /// one Background flush. Later requests before the flush walk the queued peers from the end;
    /// the first one that shares an ancestor with this peer is replaced by that ancestor, and
    /// nothing is added. Otherwise this peer is appended. The lock is needed because the static
    /// table is shared across dispatchers.
    /// </summary>
    internal void ResetDescendantsCache()
    {
      lock( ( ( ICollection )s_resetDescendantsCache ).SyncRoot )
      {
        Dispatcher dispatcher = this.Dispatcher;
        IList<AutomationPeer> queue;
        if( !s_resetDescendantsCache.TryGetValue( dispatcher, out queue ) )
        {
          queue = new List<AutomationPeer>();
          s_resetDescendantsCache.Add( dispatcher, queue );

          dispatcher.BeginInvoke( ( Action<ICollection<AutomationPeer>> )DataGridContextAutomationPeer.ResetDescendantAutomationPeers,
                                  DispatcherPriority.Background,
                                  queue );
        }

        // Replace queued peers with their closest ancestor shared with the current peer, if any.
        if( queue.Count > 0 )
        {
          HashSet<AutomationPeer> parentPeers = new HashSet<AutomationPeer>();

          // The set includes this peer itself, so a queued descendant of this peer is replaced by
          // this peer, while a queued ancestor of this peer is kept as it is.
          AutomationPeer parent = this;
          while( parent != null )
          {
            parentPeers.Add( parent );
            parent = parent.GetParent();
          }

          for( int i = queue.Count - 1; i >= 0; i-- )
          {
            parent = queue[ i ];

            while( parent != null )
            {
              if( parentPeers.Contains( parent ) )
              {
                break;
              }

              parent = parent.GetParent();
            }

            if( parent != null )
            {
              queue[ i ] = parent;

              return;
            }
          }
        }

        // If the peer was not added to the queue through replacing one of the queued peers, add it now.
        queue.Add( this );
      }
    }

    /// <summary>
    /// Uses only TryGetItemPeer, so no peers are created while raising events. When exactly one
    /// item is selected afterwards, that item gets ElementSelected. In every other case, including
    /// zero selected, per-item Added or Removed events are raised only when all changed items
    /// resolve to peers; otherwise a single Invalidated is raised.
    /// </summary>
    internal void RaiseSelectionEvents( IList<object> unselectedItems, IList<object> selectedItems )
    {
      int selectedItemsCount = this.DataGridContext.SelectedItemsStore.ItemsCount;

      int addedCount = ( selectedItems != null ) ? selectedItems.Count : 0;
      int removedCount = ( unselectedItems != null ) ? unselectedItems.Count : 0;

      if( selectedItemsCount == 1 )
      {
        // Single item is selected after changing selection, raise selection event
        object selectedItem;

        // Reading the store can throw; any failure is treated as having no selected item and leads
        // to Invalidated.
        try
        {
          SelectionRangeWithItems selection = this.DataGridContext.SelectedItemsStore[ 0 ];
          selectedItem = selection.GetItem( this.DataGridContext, 0 );
        }
        catch
        {
          selectedItem = null;
        }

        AutomationPeer peer;
        if( selectedItem != null && this.TryGetItemPeer( selectedItem, out peer ) )
        {
          peer.RaiseAutomationEvent( AutomationEvents.SelectionItemPatternOnElementSelected );
        }
        else
        {
          // No peer has been created for the selected item, raise the event at the data grid context level (even if error prone).
          this.RaiseAutomationEvent( AutomationEvents.SelectionPatternOnInvalidated );
        }
      }
      else
      {
        // Avoid raising too many automation events...
        const int maxEventCount = 20;
        // For example, 15 added and 10 removed gives 25, which is over 20, so one Invalidated
        // replaces 25 item events. With 3 added and 2 removed, the peers are resolved and then 3
        // Added and 2 Removed events are raised.
        if( ( addedCount + removedCount ) > maxEventCount )
        {
          this.RaiseAutomationEvent( AutomationEvents.SelectionPatternOnInvalidated );

          return;
        }

        // All peers are resolved before any event is raised, so one missing peer gives only
        // Invalidated and never a partial set of item events.
        List<AutomationPeer> addedPeers = new List<AutomationPeer>();
        List<AutomationPeer> removedPeers = new List<AutomationPeer>();

        for( int i = 0; i < addedCount; i++ )
        {
          object selectedItem;

          try
          {
            selectedItem = selectedItems[ i ];
          }
          catch
          {
            selectedItem = null;
          }

          AutomationPeer peer;
          if( selectedItem != null && this.TryGetItemPeer( selectedItem, out peer ) )
          {
            addedPeers.Add( peer );
          }
          else
          {
            this.RaiseAutomationEvent( AutomationEvents.SelectionPatternOnInvalidated );

            return;
          }
        }

        for( int i = 0; i < removedCount; i++ )
        {
          object unselectedItem;

          try
          {
            unselectedItem = unselectedItems[ i ];
          }
          catch
          {
            unselectedItem = null;
          }

          AutomationPeer peer;
          if( unselectedItem != null && this.TryGetItemPeer( unselectedItem, out peer ) )
          {
            removedPeers.Add( peer );
          }
          else
          {
            this.RaiseAutomationEvent( AutomationEvents.SelectionPatternOnInvalidated );

            return;
          }
        }

        foreach( AutomationPeer addedPeer in addedPeers )
        {
          addedPeer.RaiseAutomationEvent( AutomationEvents.SelectionItemPatternOnElementAddedToSelection );
        }

        foreach( AutomationPeer removedPeer in removedPeers )
        {
          removedPeer.RaiseAutomationEvent( AutomationEvents.SelectionItemPatternOnElementRemovedFromSelection );
        }
      }
    }


    /// <summary>
    /// Runs on the dispatcher the flush was scheduled on, so CurrentDispatcher is the key whose
    /// queue is passed in. The entry is removed under the lock before the work starts, so requests
    /// made during the flush start a new queue and schedule a new flush.
    /// </summary>
    private static void ResetDescendantAutomationPeers( ICollection<AutomationPeer> queue )
    {
      lock( ( ( ICollection )s_resetDescendantsCache ).SyncRoot )
      {
        s_resetDescendantsCache.Remove( Dispatcher.CurrentDispatcher );
      }

      foreach( AutomationPeer peer in queue )
      {
        ResetDescendantAutomationPeersOnPeer( peer );
      }
    }

    /// <summary>
    /// Walks depth first and refreshes children before their parent. A null peer is ignored.
    /// </summary>
    private static void ResetDescendantAutomationPeersOnPeer( AutomationPeer peer )
    {
      if( peer == null )
        return;

      List<AutomationPeer> children = peer.GetChildren();
      if( children != null )
      {
        foreach( AutomationPeer child in children )
        {
          DataGridContextAutomationPeer.ResetDescendantAutomationPeersOnPeer( child );
        }
      }

      peer.RefreshChildrenCache();
    }


    /// <summary>
    /// Sources that do not raise collection notifications, including null, are skipped;
    /// UnregisterCollectionChanged below follows the same rule.
    /// </summary>
    private void RegisterCollectionChanged( IEnumerable collection )
    {
      INotifyCollectionChanged notifyCollectionChanged = collection as INotifyCollectionChanged;
      if( notifyCollectionChanged == null )
        return;

      CollectionChangedEventManager.AddListener( notifyCollectionChanged, this );
    }

    private void UnregisterCollectionChanged( IEnumerable collection )
    {
      INotifyCollectionChanged notifyCollectionChanged = collection as INotifyCollectionChanged;
      if( notifyCollectionChanged == null )
        return;

      CollectionChangedEventManager.RemoveListener( notifyCollectionChanged, this );
    }

    /// <summary>
    /// Non-empty groups win: the items source stays null because group peers supply the items.
    /// Otherwise, when the ItemContainer pattern identifier is available and the items host is a
    /// DataGridItemsHost, only realized data items are used and their positions are not real
    /// indexes. Otherwise the whole Items wrapper is used. A subscription is swapped only when the
    /// chosen source is a different instance from the stored one.
    /// </summary>
    private void EnsureCollections()
    {
      // Check for group peers
      ReadOnlyObservableCollection<object> groups = this.Items.Groups;

      IEnumerable headersSource = this.DataGridContext.CustomItemContainerGenerator.Header?.Items;
      IEnumerable footersSource = this.DataGridContext.CustomItemContainerGenerator.Footer?.Items;

      IEnumerable itemsSource = null;
      bool itemsCollectionIsAllItems = false;

      // If there are groups, use them instead.
      // If items are groups, stop here as items will be provided as group children.
      if( ( groups == null ) || !groups.Any() )
      {
        if( ( ItemContainerPatternIdentifiers.Pattern != null ) && ( this.DataGridContext.DataGridControl.ItemsHost is DataGridItemsHost ) )
        {
          itemsSource = this.DataGridContext.CustomItemContainerGenerator.GetRealizedDataItems();
          itemsCollectionIsAllItems = false;
        }
        else
        {
          itemsSource = this.Items;
          itemsCollectionIsAllItems = true;
        }
      }

      if( m_headersCollection != headersSource )
      {
        this.UnregisterCollectionChanged( m_headersCollection );
        m_headersCollection = headersSource;
        this.RegisterCollectionChanged( m_headersCollection );
      }

      if( m_footersCollection != footersSource )
      {
        this.UnregisterCollectionChanged( m_footersCollection );
        m_footersCollection = footersSource;
        this.RegisterCollectionChanged( m_footersCollection );
      }

      if( m_groupsCollection != groups )
      {
        this.UnregisterCollectionChanged( m_groupsCollection );
        m_groupsCollection = groups;
        this.RegisterCollectionChanged( m_groupsCollection );
      }

      if( m_itemsCollection != itemsSource )
      {
        this.UnregisterCollectionChanged( m_itemsCollection );
        m_itemsCollection = itemsSource;
        m_itemsCollectionIsAllItems = itemsCollectionIsAllItems;
        this.RegisterCollectionChanged( m_itemsCollection );
      }
    }

    /// <summary>
    /// The iterator runs lazily, each time it is enumerated. Groups take precedence; group entries
    /// that are not CollectionViewGroup or have no matching Group are skipped. For items, the index
    /// counts every item, including those without a peer, so with [a, b, c] and no peer for b, a
    /// gets 0 and c gets 2. Realized-only sources give -1.
    /// </summary>
    private IEnumerable<AutomationPeer> GetItemsPeer()
    {
      CustomItemContainerGenerator itemGenerator = this.DataGridContext.CustomItemContainerGenerator;
      if( ( m_groupsCollection != null ) && m_groupsCollection.Cast<object>().Any() )
      {
        foreach( object item in m_groupsCollection )
        {
          CollectionViewGroup group = item as CollectionViewGroup;
          if( group != null )
          {
            Group g = itemGenerator.GetGroupFromCollectionViewGroup( group );
            if( g != null )
            {
              DataGridGroupAutomationPeer peer = this.GetGroupPeer( g );
              if( peer != null )
                yield return peer;
            }
          }
        }
      }
      else if( m_itemsCollection != null )
      {
        int index = 0;

        foreach( object item in m_itemsCollection )
        {
          AutomationPeer peer = this.GetItemPeer( item );
          if( peer != null )
          {
            IDataRowAutomationPeer dataRowPeer = peer as IDataRowAutomationPeer;
            if( dataRowPeer != null )
            {
              dataRowPeer.ItemIndex = ( m_itemsCollectionIsAllItems ) ? index : -1;
            }

            yield return peer;
          }

          index++;
        }
      }
    }

    /// <summary>
    /// A non-null stored header source only gates this method; the count and the items come from
    /// the generator's Header node, and each item's position there becomes the peer's index. Null
    /// items yield no peer.
    /// </summary>
    private IEnumerable<DataGridHeaderFooterAutomationPeer> GetHeaderPeers()
    {
      if( m_headersCollection != null )
      {
        var targetNode = this.DataGridContext.CustomItemContainerGenerator.Header;
        var count = targetNode?.Items?.Count ?? 0;
        for( int i = 0; i < count; i++ )
        {
          var peer = this.CreatePeerForHeader( targetNode.GetAt( i ), i );
          if( peer != null )
            yield return peer;
        }
      }
    }

    /// <summary>
    /// Mirrors GetHeaderPeers for the generator's Footer node.
    /// </summary>
    private IEnumerable<DataGridHeaderFooterAutomationPeer> GetFooterPeers()
    {
      if( m_footersCollection != null )
      {
        var targetNode = this.DataGridContext.CustomItemContainerGenerator.Footer;
        var count = targetNode?.Items?.Count ?? 0;
        for( int i = 0; i < count; i++ )
        {
          var peer = this.CreatePeerForFooter( targetNode.GetAt( i ), i );
          if( peer != null )
            yield return peer;
        }
      }
    }

    /// <summary>
    /// This two-argument overload caches and prepares; the one-argument virtual overload only
    /// creates. A null item returns null before any lookup.
    /// </summary>
    private DataGridHeaderFooterAutomationPeer CreatePeerForHeader( object item, int index )
    {
      if( item == null )
        return null;

      DataGridHeaderFooterAutomationPeer peer;
      if( !m_headerPeers.TryGetValue( item, out peer ) )
      {
        peer = this.CreatePeerForHeader( item );
        if( peer != null )
          m_headerPeers.Add( item, peer );
      }

      this.PreparePeer( peer, DataGridHeaderFooterAutomationPeer.HeaderFooterType.Header, index );
      return peer;
    }

    private DataGridHeaderFooterAutomationPeer CreatePeerForFooter( object item, int index )
    {
      if( item == null )
        return null;

      DataGridHeaderFooterAutomationPeer peer;
      if( !m_footerPeers.TryGetValue( item, out peer ) )
      {
        peer = this.CreatePeerForFooter( item );
        if( peer != null )
          m_footerPeers.Add( item, peer );
      }

      this.PreparePeer( peer, DataGridHeaderFooterAutomationPeer.HeaderFooterType.Footer, index );
      return peer;
    }

    /// <summary>
    /// Tolerates null. Context, type and index are set on every call because cached peers can be
    /// reused at a new position.
    /// </summary>
    private void PreparePeer( DataGridHeaderFooterAutomationPeer peer, DataGridHeaderFooterAutomationPeer.HeaderFooterType type, int index )
    {
      if( peer == null )
        return;

      IContextualAutomationPeer contextPeer = peer;
      if( contextPeer != null )
      {
        contextPeer.SetDataGridContextPeer( this );
      }

      peer.Type = type;
      peer.Index = index;
    }


    /// <summary>
    /// True for every selection mode other than Single.
    /// </summary>
    private void RefreshCanSelectMultiple()
    {
      this.CanSelectMultiple = this.DataGridContext.DataGridControl.SelectionModeToUse != System.Windows.Controls.SelectionMode.Single;
    }


    private void RefreshColumnCount()
    {
      this.ColumnCount = this.DataGridContext.VisibleColumns.Count;
    }



    /// <summary>
    /// EnsureInitialized makes sure Initialize has filled the snapshot and added the listeners
    /// before the value is read.
    /// </summary>
    bool ISelectionProvider.CanSelectMultiple
    {
      get
      {
        this.EnsureInitialized();

        return ( bool )GetValue( DataGridContextAutomationPeer.CanSelectMultipleProperty, true );
      }
    }

    /// <summary>
    /// Returns null rather than an empty array when nothing is selected. GetItemPeer may create
    /// peers here, and items whose peer yields no provider are left out.
    /// </summary>
    IRawElementProviderSimple[] ISelectionProvider.GetSelection()
    {
      this.EnsureInitialized();

      IList<object> selectedItems = this.DataGridContext.SelectedItems;
      if( selectedItems.Count <= 0 )
        return null;

      List<IRawElementProviderSimple> providers = new List<IRawElementProviderSimple>( selectedItems.Count );

      foreach( object selectedItem in selectedItems )
      {
        IRawElementProviderSimple provider = this.ProviderFromPeer( this.GetItemPeer( selectedItem ) );
        if( provider != null )
        {
          providers.Add( provider );
        }
      }

      return providers.ToArray();
    }

    /// <summary>
    /// A selection is never required, so clients may clear it.
    /// </summary>
    bool ISelectionProvider.IsSelectionRequired
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Collects header and footer peers whose control type is Header; other header and footer rows
    /// are skipped.
    /// </summary>
    IRawElementProviderSimple[] ITableProvider.GetColumnHeaders()
    {
      this.EnsureInitialized();
      this.EnsureCollections();

      return this.GetHeaderPeers().Concat( this.GetFooterPeers() ).Where( item => item.GetAutomationControlType() == AutomationControlType.Header )
          .Select( item => this.ProviderFromPeer( item ) ).Where( item => item != null ).ToArray();
    }

    /// <summary>
    /// Rows have no headers, so this is always an empty array.
    /// </summary>
    IRawElementProviderSimple[] ITableProvider.GetRowHeaders()
    {
      return new IRawElementProviderSimple[ 0 ];
    }


    /// <summary>
    /// Cells are reported row by row.
    /// </summary>
    RowOrColumnMajor ITableProvider.RowOrColumnMajor
    {
      get
      {
        return RowOrColumnMajor.RowMajor;
      }
    }


    int IGridProvider.ColumnCount
    {
      get
      {
        this.EnsureInitialized();

        return ( int )GetValue( DataGridContextAutomationPeer.ColumnCountProperty, true );
      }
    }


    int IGridProvider.RowCount
    {
      get
      {
        this.EnsureInitialized();

        return ( int )GetValue( DataGridContextAutomationPeer.RowCountProperty, true );
      }
    }

    /// <summary>
    /// Both indexes are checked first; for example, row 5 with 3 items, or a negative column,
    /// returns null. A row peer yields the cell in that visible column, or null if the row has
    /// none. A peer that is itself an ITableItemProvider is returned whole, whatever the column.
    /// Any other peer gives null.
    /// </summary>
    IRawElementProviderSimple IGridProvider.GetItem( int row, int column )
    {
      this.EnsureInitialized();

      CollectionViewWrapper items = this.Items;
      if( ( row < 0 ) || ( row >= items.Count ) )
        return null;

      ReadOnlyColumnCollection visibleColumns = this.DataGridContext.VisibleColumns;
      if( ( column < 0 ) || ( column >= visibleColumns.Count ) )
        return null;

      object item = items.GetItemAt( row );
      AutomationPeer peer = this.GetItemPeer( item );
      if( peer == null )
        return null;

      RowAutomationPeer rowPeer = peer as RowAutomationPeer;
      if( rowPeer != null )
      {
        Cell cell = rowPeer.GetCell( visibleColumns[ column ] );
        if( cell == null )
          return null;

        return this.ProviderFromPeer( UIElementAutomationPeer.CreatePeerForElement( cell ) );
      }

      if( peer is ITableItemProvider )
      {
        return this.ProviderFromPeer( peer );
      }

      return null;
    }

    /// <summary>
    /// Converts startAfter to a peer, or uses null when none is given, before delegating to
    /// FindItem, and converts a found peer back to a provider.
    /// </summary>
    IRawElementProviderSimple IItemContainerProvider.FindItemByProperty( IRawElementProviderSimple startAfter, int propertyId, object value )
    {
      AutomationPeer startAfterPeer = ( startAfter != null ) ? this.PeerFromProvider( startAfter ) : null;
      AutomationPeer foundInItem = this.FindItem( startAfterPeer, propertyId, value );
      if( foundInItem != null )
        return this.ProviderFromPeer( foundInItem );

      return null;
    }


    /// <summary>
    /// Peer caches, each keyed by the item, group or header/footer object that owns the peer, so
    /// repeated child queries reuse one peer per key.
    /// </summary>
    private readonly WeakDictionary<object, IDataRowAutomationPeer> m_itemPeers = new WeakDictionary<object, IDataRowAutomationPeer>();
    private readonly WeakDictionary<Group, DataGridGroupAutomationPeer> m_groupPeers = new WeakDictionary<Group, DataGridGroupAutomationPeer>();
    private readonly WeakDictionary<object, DataGridHeaderFooterAutomationPeer> m_fixedHeaderPeers = new WeakDictionary<object, DataGridHeaderFooterAutomationPeer>();
    private readonly WeakDictionary<object, DataGridHeaderFooterAutomationPeer> m_fixedFooterPeers = new WeakDictionary<object, DataGridHeaderFooterAutomationPeer>();
    private readonly WeakDictionary<object, DataGridHeaderFooterAutomationPeer> m_headerPeers = new WeakDictionary<object, DataGridHeaderFooterAutomationPeer>();
    private readonly WeakDictionary<object, DataGridHeaderFooterAutomationPeer> m_footerPeers = new WeakDictionary<object, DataGridHeaderFooterAutomationPeer>();

    /// <summary>
    /// The sources subscribed by EnsureCollections; OnReceiveWeakEvent compares them by reference
    /// to recognise the sender.
    /// </summary>
    private IEnumerable m_headersCollection = null;
    private IEnumerable m_footersCollection = null;
    private IEnumerable m_groupsCollection = null;
    private IEnumerable m_itemsCollection = null;
    /// <summary>
    /// True only when m_itemsCollection is the whole Items wrapper, which decides whether
    /// GetItemsPeer reports real item indexes or -1.
    /// </summary>
    private bool m_itemsCollectionIsAllItems = false;

    /// <summary>
    /// Pending reset queues, one per dispatcher, guarded by the dictionary's SyncRoot and emptied
    /// by ResetDescendantAutomationPeers.
    /// </summary>
    private static readonly WeakDictionary<Dispatcher, IList<AutomationPeer>> s_resetDescendantsCache = new WeakDictionary<Dispatcher, IList<AutomationPeer>>();

    /// <summary>
    /// Each registration ties a private value to the UI Automation pattern property named in its
    /// metadata.
    /// </summary>
    private static readonly DataGridAutomationProperty CanSelectMultipleProperty = DataGridAutomationPropertyManager.Register<bool>( new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( new AutomationProperty[] { SelectionPatternIdentifiers.CanSelectMultipleProperty } ) ) );
    private static readonly DataGridAutomationProperty RowCountProperty = DataGridAutomationPropertyManager.Register<int>( new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( true, true, new AutomationProperty[] { GridPatternIdentifiers.RowCountProperty } ) ) );
    private static readonly DataGridAutomationProperty ColumnCountProperty = DataGridAutomationPropertyManager.Register<int>( new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( new AutomationProperty[] { GridPatternIdentifiers.ColumnCountProperty } ) ) );
  }
}
