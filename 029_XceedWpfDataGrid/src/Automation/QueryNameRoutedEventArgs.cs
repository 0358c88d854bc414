/*
 * Carries the answer to a name query routed event; Name starts null, and handlers can assign it.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.DataGrid.Automation
{
  public class QueryNameRoutedEventArgs : RoutedEventArgs
  {
    public QueryNameRoutedEventArgs( RoutedEvent routedEvent, object source )
      : base( routedEvent, source )
    {
    }

    public string Name
    {
      get;
      set;
    }
  }
}
