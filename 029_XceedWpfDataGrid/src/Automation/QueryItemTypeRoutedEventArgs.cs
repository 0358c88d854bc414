/*
 * Carries the answer to an item type query routed event; ItemType starts null, and handlers can
 * assign it.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.DataGrid.Automation
{
  public class QueryItemTypeRoutedEventArgs : RoutedEventArgs
  {
    public QueryItemTypeRoutedEventArgs( RoutedEvent routedEvent, object source )
      : base( routedEvent, source )
    {
    }

    public string ItemType
    {
      get;
      set;
    }
  }
}
