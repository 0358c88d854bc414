/*
 * Carries the answer to an automation ID query routed event; AutomationId starts null, and
 * handlers can assign it.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;

namespace Xceed.Wpf.DataGrid.Automation
{
  public class QueryAutomationIdRoutedEventArgs : RoutedEventArgs
  {
    public QueryAutomationIdRoutedEventArgs( RoutedEvent routedEvent, object source )
      : base( routedEvent, source )
    {
    }

    public string AutomationId
    {
      get;
      set;
    }
  }
}
