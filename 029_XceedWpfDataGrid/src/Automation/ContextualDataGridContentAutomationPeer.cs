/*
 * Base class for automation peers that reach a DataGridContext through a stored
 * DataGridContextAutomationPeer, kept in a data grid automation property. The peer can only be
 * assigned through the explicit IContextualAutomationPeer.SetDataGridContextPeer; setting it
 * invokes the registered change callbacks, which call the virtual hooks and raise property-change
 * notifications. DataGridContext is not stored but read through the current context peer each
 * time.
 */
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.DataGrid.Automation
{
  /// <summary>
  /// Provides a base class for AutomationPeers that aren't original DataGridContext automation peers,
  /// but have access to the DataGridContext via the <see cref="DataGridContextPeer"/> property.
  /// </summary>
  public abstract class ContextualDataGridContentAutomationPeer : DataGridContentAutomationPeer, IContextualAutomationPeer
  {
    internal const string DataGridContextPeerPropertyName = "DataGridContextPeer";
    internal const string DataGridContextPropertyName = "DataGridContext";

    /// <summary>
    /// Registered with two callbacks: one that reacts to the change and raises notifications, and
    /// one that only forwards to the OnNotifyDataGridContextPeerChanged hook.
    /// </summary>
    private static readonly DataGridAutomationProperty DataGridContextPeerProperty = DataGridAutomationPropertyManager.Register<DataGridContextAutomationPeer>(
      new DataGridAutomationPropertyMetadata(
        new DataGridAutomationPropertyMetadataOptions( true, true ),
        new DataGridAutomationPropertyChangedCallback( OnDataGridContextPeerChanged ),
        new DataGridAutomationPropertyChangedCallback( OnNotifyDataGridContextPeerChanged ) ) );

    /// <summary>
    /// Gets the <see cref="DataGridContextAutomationPeer"/> that represents the peer of the main <see cref="DataGridContext"/>
    /// </summary>
    /// <value>The data grid context peer.</value>
    public DataGridContextAutomationPeer DataGridContextPeer
    {
      get
      {
        return ( DataGridContextAutomationPeer )GetValue( DataGridContextPeerProperty );
      }
      private set
      {
        SetValue( DataGridContextPeerProperty, value );
      }
    }

    private static void OnDataGridContextPeerChanged( AutomationPeer sender, DataGridAutomationPropertyChangedEventArgs e )
    {
      // The property is typed on the base peer, so senders that are not this class are ignored.
      ContextualDataGridContentAutomationPeer peer = sender as ContextualDataGridContentAutomationPeer;
      if( peer == null )
        return;

      DataGridContextAutomationPeer oldValue = ( DataGridContextAutomationPeer )e.OldValue;
      DataGridContextAutomationPeer newValue = ( DataGridContextAutomationPeer )e.NewValue;

      // The peer hook and notification always run, while the context hook and notification run
      // only when the underlying context differs. Example: switching between two context peers
      // that wrap the same DataGridContext raises only the DataGridContextPeer notification.
      peer.OnDataGridContextPeerChanged( oldValue, newValue );
      peer.OnPropertyChanged( DataGridContextPeerPropertyName );

      DataGridContext oldContext = oldValue?.DataGridContext;
      DataGridContext newContext = newValue?.DataGridContext;

      // The object casts force a reference comparison, bypassing any operator overload on
      // DataGridContext; null on both sides counts as unchanged.
      if( ( object )oldContext != ( object )newContext )
      {
        peer.OnDataGridContextChanged( oldContext, newContext );
        peer.OnPropertyChanged( DataGridContextPropertyName );
      }
    }

    private static void OnNotifyDataGridContextPeerChanged( AutomationPeer sender, DataGridAutomationPropertyChangedEventArgs e )
    {
      ContextualDataGridContentAutomationPeer peer = sender as ContextualDataGridContentAutomationPeer;
      if( peer == null )
        return;

      DataGridContextAutomationPeer oldValue = ( DataGridContextAutomationPeer )e.OldValue;
      DataGridContextAutomationPeer newValue = ( DataGridContextAutomationPeer )e.NewValue;

      // Only forwards to the virtual hook; no property-change notification is raised here.
      peer.OnNotifyDataGridContextPeerChanged( oldValue, newValue );
    }

    /// <summary>
    /// Get the <see cref="DataGridContext"/> associated with this automation peer
    /// </summary>
    /// <value>The data grid context.</value>
    public DataGridContext DataGridContext
    {
      // Null while no context peer is assigned.
      get
      {
        DataGridContextAutomationPeer dataGridContextAutomationPeer = this.DataGridContextPeer;
        if( dataGridContextAutomationPeer != null )
          return dataGridContextAutomationPeer.DataGridContext;

        return null;
      }
    }

    protected virtual void OnDataGridContextPeerChanged( DataGridContextAutomationPeer oldValue, DataGridContextAutomationPeer newValue )
    {
    }

    protected virtual void OnNotifyDataGridContextPeerChanged( DataGridContextAutomationPeer oldValue, DataGridContextAutomationPeer newValue )
    {
    }

    protected virtual void OnDataGridContextChanged( DataGridContext oldValue, DataGridContext newValue )
    {
    }

    /// <summary>
    /// Explicit implementation keeps the setter reachable only through the interface, since the
    /// property's own setter is private.
    /// </summary>
    void IContextualAutomationPeer.SetDataGridContextPeer( DataGridContextAutomationPeer dataGridContextPeer )
    {
      this.DataGridContextPeer = dataGridContextPeer;
    }
  }
}
