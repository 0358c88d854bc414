/*
 * Carries the answer to a help text query routed event; HelpText starts null, and handlers can
 * assign it.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.DataGrid.Automation
{
  public class QueryHelpTextRoutedEventArgs : RoutedEventArgs
  {
    public QueryHelpTextRoutedEventArgs( RoutedEvent routedEvent, object source )
      : base( routedEvent, source )
    {
    }

    public string HelpText
    {
      get;
      set;
    }
  }
}
