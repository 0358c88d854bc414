/*
 * Exposes a DataGridControl to UI Automation. Most grid behavior is handed to one peer built in
 * Initialize for the control's root DataGridContext and kept in m_dataGridContextPeer. When that
 * peer exists, it serves the Selection, Grid, Table and ItemContainer patterns, and it supplies
 * the control type, help text, item type and item status. Children are built in a fixed order:
 * scrollbar peers taken from the ScrollViewer's own peer, then fixed header peers, then the
 * context peer's children, then fixed footer peers. EnsureCollections tracks the fixed header and
 * footer panels' child collections, so that a change to either schedules a refresh of the children
 * cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using Xceed.Utils.Collections;
using Xceed.Wpf.DataGrid.Markup;

namespace Xceed.Wpf.DataGrid.Automation
{
  public class DataGridControlAutomationPeer : DataGridElementAutomationPeer
  {
    /// <summary>
    /// Returns the cached peer for the context, or creates one through the overridable
    /// CreatePeerForDataGridContext and caches it. A null result from the factory is not cached, so
    /// a later call tries again. A null context, or one from another grid, throws inside
    /// GetDataGridContextAutomationPeer before any peer is created.
    /// </summary>
    internal DataGridContextAutomationPeer CreateDataGridContextAutomationPeer( DataGridContext dataGridContext )
    {
      DataGridContextAutomationPeer peer = this.GetDataGridContextAutomationPeer( dataGridContext );

      if( peer == null )
      {
        peer = this.CreatePeerForDataGridContext( dataGridContext );

        if( peer != null )
        {
          m_dataGridContextPeers.Add( dataGridContext, peer );
        }
      }

      return peer;
    }

    /// <summary>
    /// Lookup only: this method never creates a peer. It throws when the context is null or belongs
    /// to a DataGridControl other than this peer's owner, and returns null on a cache miss.
    /// </summary>
    internal DataGridContextAutomationPeer GetDataGridContextAutomationPeer( DataGridContext dataGridContext )
    {
      if( dataGridContext == null )
        throw new ArgumentNullException( "dataGridContext" );

      if( dataGridContext.DataGridControl != this.Owner )
        throw new ArgumentException( "The DataGridContext is not within the expected DataGridControl.", "dataGridContext" );

      DataGridContextAutomationPeer contextPeer;
      if( m_dataGridContextPeers.TryGetValue( dataGridContext, out contextPeer ) )
      {
        return contextPeer;
      }

      return null;
    }

    public DataGridControlAutomationPeer( DataGridControl owner )
      : base( owner )
    {
    }

    /// <summary>
    /// Context peers keyed by their DataGridContext, filled only by
    /// CreateDataGridContextAutomationPeer.
    /// </summary>
    private readonly WeakDictionary<DataGridContext, DataGridContextAutomationPeer> m_dataGridContextPeers = new WeakDictionary<DataGridContext, DataGridContextAutomationPeer>();
    /// <summary>
    /// Peer for the owner's root context, set in Initialize. It stays null when the factory returns
    /// null, and then every override in this class falls back to the base behavior.
    /// </summary>
    private DataGridContextAutomationPeer m_dataGridContextPeer;
    /// <summary>
    /// The fixed header and footer panels' Children collections currently subscribed to.
    /// OnReceiveWeakEvent compares senders against these references to filter notifications.
    /// </summary>
    private IEnumerable m_fixedHeadersCollection;
    private IEnumerable m_fixedFootersCollection;

    private static readonly DataGridAutomationProperty AllowUIAutomationProperty = DataGridAutomationPropertyManager
      .Register( true, new DataGridAutomationPropertyMetadata( new DataGridAutomationPropertyMetadataOptions( false, true ) ) );

    /// <summary>
    /// Mirrors DataGridControl.AllowUIAutomation. It is copied in Initialize and again whenever the
    /// owner reports that property, or all properties, as changed.
    /// </summary>
    private bool AllowUIAutomation
    {
      get { return ( bool )GetValue( AllowUIAutomationProperty ); }
      set { SetValue( AllowUIAutomationProperty, value ); }
    }

    protected override object GetPatternOverride( PatternInterface patternInterface )
    {
      // The Scroll pattern is served by the ScrollViewer's own peer, but only when that peer
      // implements IScrollProvider. Setting its EventsSource to this peer makes its events appear
      // to come from the grid. Without a usable scroll peer, Scroll falls through to the checks
      // below and finally to base.
      if( patternInterface == PatternInterface.Scroll )
      {
        var scrollViewer = ( ( DataGridControl )Owner ).ScrollViewer;

        if( scrollViewer != null )
        {
          var peer = UIElementAutomationPeer.CreatePeerForElement( scrollViewer );

          if( ( peer != null ) && ( peer is IScrollProvider ) )
          {
            peer.EventsSource = this;
            return peer;
          }
        }
      }

      if( ( m_dataGridContextPeer != null ) && ( patternInterface == PatternInterface.Selection || patternInterface == PatternInterface.Grid || patternInterface == PatternInterface.Table || patternInterface == PatternInterface.ItemContainer ) )
      {
        return m_dataGridContextPeer;
      }

      return base.GetPatternOverride( patternInterface );
    }

    protected override AutomationControlType GetAutomationControlTypeOverride()
    {
      if( m_dataGridContextPeer != null )
      {
        return m_dataGridContextPeer.GetAutomationControlType();
      }

      return AutomationControlType.DataGrid;
    }

    protected override string GetAutomationIdOverride()
    {
      string automationId = base.GetAutomationIdOverride();

      if( !string.IsNullOrEmpty( automationId ) )
      {
        return automationId;
      }

      return "DataGridControl";
    }

    protected override string GetClassNameOverride()
    {
      // Uses the runtime type, so a derived grid reports its own class name.
      return Owner.GetType().Name;
    }

    protected override string GetHelpTextOverride()
    {
      // The context peer's text is used only when it is non-empty; otherwise the base value is
      // returned. The item type and item status overrides below follow the same rule.
      if( m_dataGridContextPeer != null )
      {
        string helpText = m_dataGridContextPeer.GetHelpText();
        if( !string.IsNullOrEmpty( helpText ) )
        {
          return helpText;
        }
      }

      return base.GetHelpTextOverride();
    }

    protected override string GetItemTypeOverride()
    {
      if( m_dataGridContextPeer != null )
      {
        string itemType = m_dataGridContextPeer.GetItemType();
        if( !string.IsNullOrEmpty( itemType ) )
        {
          return itemType;
        }
      }

      return base.GetItemTypeOverride();
    }

    protected override string GetItemStatusOverride()
    {
      if( m_dataGridContextPeer != null )
      {
        string itemStatus = m_dataGridContextPeer.GetItemStatus();
        if( !string.IsNullOrEmpty( itemStatus ) )
        {
          return itemStatus;
        }
      }

      return base.GetItemStatusOverride();
    }

    protected override List<AutomationPeer> GetChildrenOverride()
    {
      // Runs before the AllowUIAutomation check, so the header and footer subscriptions stay
      // current even while automation is turned off and no children are reported.
      this.EnsureCollections();

      if( !this.AllowUIAutomation )
        return null;

      var children = new List<AutomationPeer>();

      // Add the scrollbars first
      children.AddRange( this.GetScrollBarPeers() );

      children.AddRange( this.GetHeaderPeers() );

      if( m_dataGridContextPeer != null )
      {
        var dataGridContextChildren = m_dataGridContextPeer.GetChildren();

        if( dataGridContextChildren != null )
        {
          children.AddRange( dataGridContextChildren );
        }
      }

      children.AddRange( this.GetFooterPeers() );

      // An empty result is reported as null rather than as an empty list.
      if( children.Count <= 0 )
        return null;

      return children;
    }

    protected override void OnOwnerPropertyChanged( System.ComponentModel.PropertyChangedEventArgs e )
    {
      base.OnOwnerPropertyChanged( e );

      var dataGridControl = ( DataGridControl )this.Owner;
      var propertyName = e.PropertyName;

      // A null or empty property name means every property may have changed, so the flag is
      // resynced in that case too.
      if( string.IsNullOrEmpty( propertyName ) || propertyName == DataGridControl.AllowUIAutomationProperty.Name )
      {
        this.AllowUIAutomation = dataGridControl.AllowUIAutomation;
      }
    }

    protected override bool OnReceiveWeakEvent( Type managerType, object sender, EventArgs e )
    {
      // Collection-change notifications are reported as handled even when the sender is neither
      // tracked collection; only a tracked sender schedules a children refresh. Events from any
      // other manager return the base result.
      bool hasProcessedEvent = base.OnReceiveWeakEvent( managerType, sender, e );

      if( typeof( System.Collections.Specialized.CollectionChangedEventManager ) == managerType )
      {
        if( ( sender == m_fixedHeadersCollection ) || ( sender == m_fixedFootersCollection ) )
        {
          this.ScheduleRefreshChildrenCache();
        }
      }
      else
      {
        return hasProcessedEvent;
      }

      return true;
    }

    /// <summary>
    /// Sealed, so derived peers customize the context peer through CreatePeerForDataGridContext
    /// instead. The context peer and the AllowUIAutomation flag are both set before base.Initialize
    /// runs.
    /// </summary>
    protected sealed override void Initialize()
    {
      var dataGridControl = ( DataGridControl )this.Owner;

      m_dataGridContextPeer = this.CreateDataGridContextAutomationPeer( dataGridControl.DataGridContext );

      if( m_dataGridContextPeer != null )
      {
        m_dataGridContextPeer.EventsSource = this;
      }

      this.AllowUIAutomation = dataGridControl.AllowUIAutomation;

      base.Initialize();
    }

    /// <summary>
    /// Override point for the context peer. Returning null leaves the grid with no context peer,
    /// which disables pattern delegation and leaves no header, footer or data children.
    /// </summary>
    protected virtual DataGridContextAutomationPeer CreatePeerForDataGridContext( DataGridContext dataGridContext )
    {
      return new DataGridContextAutomationPeer( dataGridContext );
    }

    #region Private Function

    /// <summary>
    /// A null collection, or one that does not implement INotifyCollectionChanged, is skipped.
    /// Notifications arrive through OnReceiveWeakEvent via CollectionChangedEventManager.
    /// </summary>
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
    /// Either panel may be missing, which gives a null collection. Subscriptions change only when a
    /// collection reference changes: the old one is unsubscribed before the new one is subscribed,
    /// and an unchanged reference does nothing, so repeated calls never add duplicate listeners.
    /// </summary>
    private void EnsureCollections()
    {
      var dataGridControl = ( DataGridControl )this.Owner;

      var headersCollection = dataGridControl.FixedHeadersHostPanel?.Children;
      var footersCollection = dataGridControl.FixedFootersHostPanel?.Children;

      if( !ReferenceEquals( m_fixedHeadersCollection, headersCollection ) )
      {
        this.UnregisterCollectionChanged( m_fixedHeadersCollection );

        m_fixedHeadersCollection = headersCollection;

        this.RegisterCollectionChanged( m_fixedHeadersCollection );
      }

      if( !ReferenceEquals( m_fixedFootersCollection, footersCollection ) )
      {
        this.UnregisterCollectionChanged( m_fixedFootersCollection );

        m_fixedFootersCollection = footersCollection;

        this.RegisterCollectionChanged( m_fixedFootersCollection );
      }
    }

    /// <summary>
    /// The index counts every panel child, including those that give no peer, so indexes match
    /// panel positions. For example, three children where the second yields null produce peers at
    /// indexes 0 and 2. A child that is not a HeaderFooterItem is passed as null.
    /// </summary>
    private IEnumerable<DataGridHeaderFooterAutomationPeer> GetHeaderPeers()
    {
      if( ( m_fixedHeadersCollection != null ) && ( m_dataGridContextPeer != null ) )
      {
        int i = 0;
        foreach( object item in m_fixedHeadersCollection )
        {
          var peer = m_dataGridContextPeer.CreatePeerForFixedHeader( item as HeaderFooterItem, i );
          if( peer != null )
          {
            yield return peer;
          }

          i++;
        }
      }
    }

    private IEnumerable<DataGridHeaderFooterAutomationPeer> GetFooterPeers()
    {
      if( ( m_fixedFootersCollection != null ) && ( m_dataGridContextPeer != null ) )
      {
        int i = 0;
        foreach( object item in m_fixedFootersCollection )
        {
          var peer = m_dataGridContextPeer.CreatePeerForFixedFooter( item as HeaderFooterItem, i );
          if( peer != null )
          {
            yield return peer;
          }

          i++;
        }
      }
    }

    /// <summary>
    /// Keeps only the ScrollViewer peer's children whose control type is ScrollBar. The result is
    /// empty when there is no scroll viewer, no peer, or no children.
    /// </summary>
    private IEnumerable<AutomationPeer> GetScrollBarPeers()
    {
      var scrollViewer = ( ( DataGridControl )this.Owner ).ScrollViewer;
      var peer = scrollViewer != null ? UIElementAutomationPeer.CreatePeerForElement( scrollViewer ) : null;
      var peers = ( peer != null ) ? peer.GetChildren() : null;

      if( peers == null )
        return Enumerable.Empty<AutomationPeer>();

      return peers.Where( p => p.GetAutomationControlType() == AutomationControlType.ScrollBar );
    }

    #endregion
  }
}
