/*
 * Reports a list box item to UI Automation with the ListItem control type, and all other behavior
 * comes from GenericAutomationPeer.
 */
using System.Windows.Automation.Peers;
using Xceed.Wpf.Toolkit.Core.UIAutomation;

namespace Xceed.Wpf.ListBox.UIAutomation
{
  public class ListBoxItemAutomationPeer : GenericAutomationPeer
  {
    public ListBoxItemAutomationPeer( ListBoxItem owner )
      : base( owner )
    {
    }

    protected override AutomationControlType GetAutomationControlTypeCore()
    {
      return AutomationControlType.ListItem;
    }
  }
}
