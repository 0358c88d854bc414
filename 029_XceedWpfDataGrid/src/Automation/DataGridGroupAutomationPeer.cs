/*
 * Exposes a grid Group to UI Automation through the ExpandCollapse pattern, which sets
 * Group.IsExpanded, and the ItemContainer pattern. The peer listens to the group's property
 * changes and to change notifications from the group generator node's header, footer and item
 * collections; EnsureCollections re-resolves these on every children request. Children come in
 * order: header peers, then data-row or subgroup peers obtained from the context peer, then footer
 * peers. The name, help text, item type, item status and automation id are first requested from
 * the application through routed query events raised on the DataGridControl. The name and
 * automation id fall back to values built from the group's Value. Header and footer peers are
 * cached per item, and their type and index are reapplied on every request.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Data;
using Xceed.Utils.Collections;
using Xceed.Wpf.DataGrid.Automation;
using Xceed.Wpf.DataGrid.Markup;

namespace Xceed.Wpf.DataGrid.Automation
{
  public class DataGridGroupAutomationPeer : ContextualDataGridContentAutomationPeer, IExpandCollapseProvider, IItemContainerProvider
  {
    public DataGridGroupAutomationPeer( Group owner )
    {
      if( owner == null )
        throw new ArgumentNullException( "owner" );

      this.Group = owner;

      // An empty property name subscribes to every property change of the group;
      // OnReceiveWeakEvent forwards these to OnGroupPropertyChanged.
      PropertyChangedEventManager.AddListener( owner, this, string.Empty );
    }

    public Group Group
    {
      get;
    }

    /// <summary>
    /// Reuses one peer per header or footer item across children requests, so peer identity stays
    /// stable. A factory that returns null leaves nothing cached.
    /// </summary>
    private readonly WeakDictionary<object, DataGridHeaderFooterAutomationPeer> m_headerPeers = new WeakDictionary<object, DataGridHeaderFooterAutomationPeer>();
    private readonly WeakDictionary<object, DataGridHeaderFooterAutomationPeer> m_footerPeers = new WeakDictionary<object, DataGridHeaderFooterAutomationPeer>();

    /// <summary>
    /// Starts as Collapsed until Initialize reads the group's real state.
    /// </summary>
    private static readonly DataGridAutomationProperty ExpansionStateProperty = DataGridAutomationPropertyManager
      .Register<System.Windows.Automation.ExpandCollapseState>( System.Windows.Automation.ExpandCollapseState.Collapsed, new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( false, true, new AutomationProperty[] { ExpandCollapsePatternIdentifiers.ExpandCollapseStateProperty } ) ) );

    private ExpandCollapseState ExpansionState
    {
      get { return ( ExpandCollapseState )this.GetValue( ExpansionStateProperty ); }
      set { this.SetValue( ExpansionStateProperty, value ); }
    }

    protected override object GetPatternOverride( PatternInterface patternInterface )
    {
      if( patternInterface == PatternInterface.ExpandCollapse || patternInterface == PatternInterface.ItemContainer )
      {
        return this;
      }

      // Every other pattern returns null rather than the base result.
      return null;
    }

    protected override AutomationControlType GetAutomationControlTypeOverride()
    {
      return AutomationControlType.Custom;
    }

    protected override List<AutomationPeer> GetChildrenOverride()
    {
      this.EnsureCollections();

      var children = new List<AutomationPeer>();

      children.AddRange( this.GetHeadersPeer() );
      children.AddRange( this.GetItemsPeer() );
      children.AddRange( this.GetFootersPeer() );

      if( children.Count <= 0 )
        return null;

      return children;
    }

    protected override string GetClassNameOverride()
    {
      return "DataGridCollectionViewGroup";
    }

    protected override string GetHelpTextOverride()
    {
      var dataGridContext = this.DataGridContext;
      if( dataGridContext == null )
      {
        return string.Empty;
      }

      // An unhandled query gives an empty string, and so does a handled query whose HelpText is
      // null. The item status and item type queries below behave the same way.
      var helpTextArgs = new QueryHelpTextRoutedEventArgs( AutomationQueryEvents.QueryHelpTextForGroupEvent, this.Group );
      dataGridContext.DataGridControl.RaiseEvent( helpTextArgs );

      if( helpTextArgs.Handled )
      {
        return helpTextArgs.HelpText ?? string.Empty;
      }

      return string.Empty;
    }

    protected override string GetItemStatusOverride()
    {
      var dataGridContext = this.DataGridContext;
      if( dataGridContext == null )
      {
        return string.Empty;
      }

      var itemStatusArgs = new QueryItemStatusRoutedEventArgs( AutomationQueryEvents.QueryItemStatusForGroupEvent, this.Group );
      dataGridContext.DataGridControl.RaiseEvent( itemStatusArgs );

      if( itemStatusArgs.Handled )
      {
        return itemStatusArgs.ItemStatus ?? string.Empty;
      }

      return string.Empty;
    }

    protected override string GetItemTypeOverride()
    {
      var dataGridContext = this.DataGridContext;
      if( dataGridContext == null )
      {
        return string.Empty;
      }

      var itemTypeArgs = new QueryItemTypeRoutedEventArgs( AutomationQueryEvents.QueryItemTypeForGroupEvent, this.Group );
      dataGridContext.DataGridControl.RaiseEvent( itemTypeArgs );

      if( itemTypeArgs.Handled )
      {
        return itemTypeArgs.ItemType ?? string.Empty;
      }

      return string.Empty;
    }

    protected override string GetLocalizedControlTypeOverride()
    {
      return ControlType.Group.LocalizedControlType;
    }

    protected override string GetNameOverride()
    {
      var dataGridContext = this.DataGridContext;
      if( dataGridContext == null )
      {
        return string.Empty;
      }

      var helpTextArgs = new QueryNameRoutedEventArgs( AutomationQueryEvents.QueryNameForGroupEvent, this.Group );
      dataGridContext.DataGridControl.RaiseEvent( helpTextArgs );

      if( helpTextArgs.Handled )
      {
        return helpTextArgs.Name ?? string.Empty;
      }

      // Fallback name: Group.Value formatted with the invariant culture, so a value of 42 gives
      // "42". A null value gives an empty name.
      if( this.Group.Value != null )
      {
        return string.Format( CultureInfo.InvariantCulture, "{0}", this.Group.Value );
      }

      return string.Empty;
    }

    protected override bool IsContentElementOverride()
    {
      return true;
    }

    protected override bool IsControlElementOverride()
    {
      return true;
    }

    protected override bool IsOffscreenOverride()
    {
      var dataGridContext = this.DataGridContext;
      if( dataGridContext == null )
        return true;

      // Counts as offscreen when there is no context or when the generator has not realized the
      // group.
      return !dataGridContext.CustomItemContainerGenerator.IsGroupRealized( this.Group );
    }

    protected override string GetAutomationIdOverride()
    {
      var dataGridContext = this.DataGridContext;
      if( dataGridContext == null )
      {
        return string.Empty;
      }

      var helpTextArgs = new QueryAutomationIdRoutedEventArgs( AutomationQueryEvents.QueryAutomationIdForGroupEvent, this.Group );
      dataGridContext.DataGridControl.RaiseEvent( helpTextArgs );

      if( helpTextArgs.Handled )
      {
        // A handled query that leaves AutomationId null falls through to the generated id.
        string automationId = helpTextArgs.AutomationId;
        if( automationId != null )
        {
          return automationId;
        }
      }

      if( this.Group.Value != null )
      {
        // For example, Level 1, GroupBy "Country" and Value "Canada" give
        // "Group_1:Country_Canada". A null Value gives an empty id.
        return string.Format( CultureInfo.InvariantCulture, "Group_{0}:{1}_{2}", this.Group.Level, this.Group.GroupBy, this.Group.Value );
      }

      return string.Empty;
    }

    protected override void Initialize()
    {
      base.Initialize();

      // Runs after base.Initialize, so the expansion state reflects the group at the moment the
      // peer is set up.
      this.RefreshExpansionState();
    }

    protected virtual DataGridHeaderFooterAutomationPeer CreatePeerForHeader( object item )
    {
      return new DataGridHeaderFooterAutomationPeer( item );
    }

    protected virtual DataGridHeaderFooterAutomationPeer CreatePeerForFooter( object item )
    {
      return new DataGridHeaderFooterAutomationPeer( item );
    }

    protected override bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      bool hasProcessedEvent = base.OnReceiveWeakEvent( managerType, sender, e );

      // Notifications from the group go to OnGroupPropertyChanged. A change in the items, headers
      // or footers collection schedules both a children-cache refresh and a peer refresh. Both
      // managers return true even when the sender is not matched, and any other manager returns
      // the base result.
      if( typeof( PropertyChangedEventManager ) == managerType )
      {
        if( sender == this.Group )
        {
          this.OnGroupPropertyChanged( sender, ( PropertyChangedEventArgs )e );
        }
      }
      else if( typeof( System.Collections.Specialized.CollectionChangedEventManager ) == managerType )
      {
        if( sender == m_itemsCollection || sender == m_headersCollection || sender == m_footersCollection )
        {
          this.ScheduleRefreshChildrenCache();
          this.ScheduleRefreshPeer();
        }
      }
      else
      {
        return hasProcessedEvent;
      }

      return true;
    }

    #region Private Fields

    private IEnumerable m_headersCollection;
    private IEnumerable m_footersCollection;
    private IEnumerable m_itemsCollection;
    /// <summary>
    /// True when the item collection is the group's full item list, so positions map to source data
    /// indexes. False when it holds only realized items, in which case rows get an ItemIndex of -1.
    /// </summary>
    private bool m_itemsCollectionIsAllItems;

    #endregion

    private static ExpandCollapseState GetGroupExpansionState( Group group )
    {
      // A null group reports LeafNode; otherwise the state follows IsExpanded.
      if( group == null )
        return ExpandCollapseState.LeafNode;

      if( group.IsExpanded )
      {
        return ExpandCollapseState.Expanded;
      }

      return ExpandCollapseState.Collapsed;
    }

    private void OnGroupPropertyChanged( object sender, PropertyChangedEventArgs e )
    {
      var propertyName = e.PropertyName;

      // GroupBy feeds the generated automation id, so the id and the peer are refreshed. An empty
      // name runs both branches.
      if( string.IsNullOrEmpty( propertyName ) || propertyName == "GroupBy" )
      {
        this.RefreshAutomationId();
        this.RefreshPeer();
      }

      if( string.IsNullOrEmpty( propertyName ) || propertyName == "IsExpanded" )
      {
        this.RefreshExpansionState();
      }
    }

    #region EnsureCollections Functions

    private void RegisterCollectionChanged( IEnumerable collection )
    {
      var noticyCollectionChangedCollection = collection as System.Collections.Specialized.INotifyCollectionChanged;

      if( noticyCollectionChangedCollection == null )
        return;

      System.Collections.Specialized.CollectionChangedEventManager.AddListener( noticyCollectionChangedCollection, this );
    }

    private void UnregisterCollectionChanged( IEnumerable collection )
    {
      var noticyCollectionChangedCollection = collection as System.Collections.Specialized.INotifyCollectionChanged;

      if( noticyCollectionChangedCollection == null )
        return;

      System.Collections.Specialized.CollectionChangedEventManager.RemoveListener( noticyCollectionChangedCollection, this );
    }

    /// <summary>
    /// All three collections resolve to null when there is no context or no generator node, and
    /// items also resolve to null while the node is collapsed; a null collection drops its
    /// subscription. When the node is expanded, the group is bottom-level, the ItemContainer
    /// pattern exists and the items host is a DataGridItemsHost, only realized data items are
    /// exposed. Otherwise all of the group's items are exposed. The all-items flag is updated only
    /// when the items reference changes.
    /// </summary>
    private void EnsureCollections()
    {
      GroupGeneratorNode groupGeneratorNode = this.Group.GeneratorNode;
      DataGridContext dataGridContext = this.DataGridContext;

      IEnumerable headersCollection = null;
      IEnumerable footersCollection = null;
      IEnumerable itemsCollection = null;
      bool itemsCollectionIsAllItems = false;

      if( ( dataGridContext != null ) && ( groupGeneratorNode != null ) )
      {
        headersCollection = groupGeneratorNode.GetHeaderNode()?.Items;
        footersCollection = groupGeneratorNode.GetFooterNode()?.Items;

        if( groupGeneratorNode.IsExpanded )
        {
          if( ItemContainerPatternIdentifiers.Pattern != null && this.Group.IsBottomLevel && dataGridContext.DataGridControl.ItemsHost is DataGridItemsHost )
          {
            itemsCollection = dataGridContext.CustomItemContainerGenerator.GetRealizedDataItemsForGroup( groupGeneratorNode );
            itemsCollectionIsAllItems = false;
          }
          else
          {
            itemsCollection = this.Group.GetItems();
            itemsCollectionIsAllItems = true;
          }
        }
      }

      if( !ReferenceEquals( m_headersCollection, headersCollection ) )
      {
        this.UnregisterCollectionChanged( m_headersCollection );

        m_headersCollection = headersCollection;

        this.RegisterCollectionChanged( m_headersCollection );
      }

      if( !ReferenceEquals( m_footersCollection, footersCollection ) )
      {
        this.UnregisterCollectionChanged( m_footersCollection );

        m_footersCollection = footersCollection;

        this.RegisterCollectionChanged( m_footersCollection );
      }

      if( !ReferenceEquals( m_itemsCollection, itemsCollection ) )
      {
        this.UnregisterCollectionChanged( m_itemsCollection );

        m_itemsCollection = itemsCollection;
        m_itemsCollectionIsAllItems = itemsCollectionIsAllItems;

        this.RegisterCollectionChanged( m_itemsCollection );
      }
    }

    #endregion

    #region GetChildrenOverride Functions

    /// <summary>
    /// When the collection holds all items, the group's starting source index is computed once from
    /// the generator node and then advanced per data item; subgroups do not advance it. For
    /// example, if the group's first item is at source index 10, its third data item gets ItemIndex
    /// 12. A CollectionViewGroup is mapped through the generator to a Group and then to that
    /// Group's peer.
    /// </summary>
    private IEnumerable<AutomationPeer> GetItemsPeer()
    {
      if( m_itemsCollection == null )
        yield break;

      var dataGridContext = this.DataGridContext;

      if( dataGridContext == null )
        yield break;

      var groupGeneratorNode = this.Group.GeneratorNode;
      var i = 0;

      // Reverse calculated the index only once to avoid doing too much calculation...
      if( ( groupGeneratorNode != null ) && m_itemsCollectionIsAllItems )
      {
        var index = new GeneratorNodeHelper( groupGeneratorNode, 0, 0 );
        index.ReverseCalculateIndex();

        i = index.SourceDataIndex;
      }

      var dataGridContextPeer = this.DataGridContextPeer;

      foreach( var item in m_itemsCollection )
      {
        var collectionViewGroup = item as CollectionViewGroup;

        if( collectionViewGroup == null )
        {
          var action = dataGridContextPeer.GetItemPeer( item );

          if( action != null )
          {
            var dataRowPeer = action as IDataRowAutomationPeer;

            if( dataRowPeer != null )
            {
              dataRowPeer.ItemIndex = ( m_itemsCollectionIsAllItems ) ? i : -1;
            }

            yield return action;
          }

          // Advances even when no peer was returned, so later rows keep their positions.
          i++;
        }
        else
        {
          var group = dataGridContext.CustomItemContainerGenerator.GetGroupFromCollectionViewGroup( collectionViewGroup );

          if( group != null )
          {
            var action = dataGridContextPeer.GetGroupPeer( group );
            if( action != null )
            {
              yield return action;
            }
          }
        }
      }
    }

    private IEnumerable<DataGridHeaderFooterAutomationPeer> GetHeadersPeer()
    {
      // The tracked collection only gates this method. The count and the items are read fresh from
      // the header node, and null items produce no peer.
      if( m_headersCollection == null )
        yield break;

      var groupGeneratorNode = this.Group.GeneratorNode;
      var targetNode = groupGeneratorNode?.GetHeaderNode();
      var count = targetNode?.Items?.Count ?? 0;

      for( int i = 0; i < count; i++ )
      {
        var peer = this.CreatePeerForHeader( targetNode.GetAt( i ), i );

        if( peer != null )
        {
          yield return peer;
        }
      }
    }

    private IEnumerable<DataGridHeaderFooterAutomationPeer> GetFootersPeer()
    {
      if( m_footersCollection == null )
        yield break;

      var groupGeneratorNode = this.Group.GeneratorNode;
      var targetNode = groupGeneratorNode?.GetFooterNode();
      var count = targetNode?.Items?.Count ?? 0;

      for( int i = 0; i < count; i++ )
      {
        var peer = this.CreatePeerForFooter( targetNode.GetAt( i ), i );

        if( peer != null )
        {
          yield return peer;
        }
      }
    }

    /// <summary>
    /// On a cache miss the virtual factory is called. A null factory result is not cached and is
    /// returned as null, which PreparePeer ignores.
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
        {
          m_headerPeers.Add( item, peer );
        }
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
        {
          m_footerPeers.Add( item, peer );
        }
      }

      this.PreparePeer( peer, DataGridHeaderFooterAutomationPeer.HeaderFooterType.Footer, index );

      return peer;
    }

    /// <summary>
    /// Runs on every request because a cached peer's position can change. A peer that implements
    /// IContextualAutomationPeer also receives the current context peer.
    /// </summary>
    private void PreparePeer( DataGridHeaderFooterAutomationPeer peer, DataGridHeaderFooterAutomationPeer.HeaderFooterType type, int index )
    {
      if( peer == null )
        return;

      var contextualContentPeer = peer as IContextualAutomationPeer;
      if( contextualContentPeer != null )
      {
        contextualContentPeer.SetDataGridContextPeer( this.DataGridContextPeer );
      }

      peer.Type = type;
      peer.Index = index;
    }

    #endregion

    #region ExpandCollapse Functions

    private void RefreshExpansionState()
    {
      this.ExpansionState = GetGroupExpansionState( this.Group );
    }

    ExpandCollapseState IExpandCollapseProvider.ExpandCollapseState
    {
      get
      {
        // Makes sure the peer is initialized, so the stored state has been read from the group
        // before it is returned.
        this.EnsureInitialized();
        return ( ExpandCollapseState )this.GetValue( ExpansionStateProperty, true );
      }
    }

    void IExpandCollapseProvider.Collapse()
    {
      this.Group.IsExpanded = false;
    }

    void IExpandCollapseProvider.Expand()
    {
      this.Group.IsExpanded = true;
    }

    #endregion

    #region IItemContainerProvider Members

    IRawElementProviderSimple IItemContainerProvider.FindItemByProperty( IRawElementProviderSimple startAfter, int propertyId, object value )
    {
      // A non-null startAfter is turned into its peer before FindItem runs. A found peer is turned
      // back into a provider, and null is returned when nothing matches.
      var startAfterPeer = ( startAfter != null ) ? this.PeerFromProvider( startAfter ) : null;

      var foundPeer = this.FindItem( startAfterPeer, propertyId, value );
      if( foundPeer != null )
      {
        return this.ProviderFromPeer( foundPeer );
      }

      return null;
    }

    #endregion
  }
}
