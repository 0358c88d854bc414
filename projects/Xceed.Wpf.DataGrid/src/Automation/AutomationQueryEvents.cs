// The grid's automation plumbing beside the peer bases: the query events through which an application names,
// types and describes the group and detail peers (raised by 029's DataGridGroupAutomationPeer and
// DataGridContextAutomationPeer on the grid), the row peer interfaces, and the peer of a row container given
// directly.
using System;
using System.Windows;
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.DataGrid.Automation
{

  public static class AutomationQueryEvents
  {
    public static readonly RoutedEvent QueryNameForGroupEvent = Register( "QueryNameForGroup", typeof( RoutedEventHandler ) );
    public static readonly RoutedEvent QueryNameForDetailEvent = Register( "QueryNameForDetail", typeof( RoutedEventHandler ) );
    public static readonly RoutedEvent QueryItemTypeForGroupEvent = Register( "QueryItemTypeForGroup", typeof( RoutedEventHandler ) );
    public static readonly RoutedEvent QueryItemTypeForDetailEvent = Register( "QueryItemTypeForDetail", typeof( RoutedEventHandler ) );
    public static readonly RoutedEvent QueryItemStatusForGroupEvent = Register( "QueryItemStatusForGroup", typeof( RoutedEventHandler ) );
    public static readonly RoutedEvent QueryItemStatusForDetailEvent = Register( "QueryItemStatusForDetail", typeof( RoutedEventHandler ) );
    public static readonly RoutedEvent QueryHelpTextForGroupEvent = Register( "QueryHelpTextForGroup", typeof( RoutedEventHandler ) );
    public static readonly RoutedEvent QueryHelpTextForDetailEvent = Register( "QueryHelpTextForDetail", typeof( RoutedEventHandler ) );
    public static readonly RoutedEvent QueryAutomationIdForGroupEvent = Register( "QueryAutomationIdForGroup", typeof( RoutedEventHandler ) );
    public static readonly RoutedEvent QueryAutomationIdForDetailEvent = Register( "QueryAutomationIdForDetail", typeof( RoutedEventHandler ) );

    private static RoutedEvent Register( string name, Type handlerType )
    {
      return EventManager.RegisterRoutedEvent( name, RoutingStrategy.Bubble, handlerType, typeof( AutomationQueryEvents ) );
    }
  }

  // Peer of a data row container given directly (no item peer).
  internal static class DataRowContainerAutomationPeer
  {
    internal static AutomationPeer CreatePeerForContainer( FrameworkElement container )
    {
      return ( container != null ) ? UIElementAutomationPeer.CreatePeerForElement( container ) : null;
    }
  }

  internal interface IDataRowAutomationPeer
  {
    object Item { get; }
    bool IsSelected { get; set; }
    int ItemIndex { get; set; }
  }

  internal interface IContextualAutomationPeer
  {
    void SetDataGridContextPeer( DataGridContextAutomationPeer dataGridContextPeer );
  }
}
