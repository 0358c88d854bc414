using System.Windows;

namespace Xceed.Wpf.DataGrid.Automation
{
  // Base of the peers that stand for an item rather than for a live element (rows, which virtualization may
  // recycle): 029's ContextualDataGridContentAutomationPeer (its context's peer, the ...Core members forwarded
  // to the ...Override ones once Initialize has run), knowing also the element that shows the item.
  public abstract class ContextualDataGridElementAutomationPeer : ContextualDataGridContentAutomationPeer
  {
    protected ContextualDataGridElementAutomationPeer( FrameworkElement owner )
    {
      this.Owner = owner;
    }

    public new FrameworkElement Owner { get; private set; }
  }
}
