/*
 * Carries the answer to an item status query routed event; ItemStatus starts null, and handlers
 * can assign it.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.DataGrid.Automation
{
  public class QueryItemStatusRoutedEventArgs : RoutedEventArgs
  {
    public QueryItemStatusRoutedEventArgs( RoutedEvent routedEvent, object source )
      : base( routedEvent, source )
    {
    }

    public string ItemStatus
    {
      get;
      set;
    }
  }
}
