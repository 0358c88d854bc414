/*
 * Exposes a tree Node to accessibility clients as an outline item whose default action toggles it
 * between expanded and collapsed.
 */
using System.Windows.Forms;

using Xceed.SmartUI.Controls.TreeView;

namespace Xceed.SmartUI.Controls.TreeView
{
  internal class NodeAccessibleObject : SmartItemAccessibleObject
  {
    public NodeAccessibleObject( Node owner )
      : base( owner )
    {
    }

    protected override void DoDefaultActionCore()
    {
      // With the as cast, an owner that is not a Node makes the default action do nothing.
      Node node = this.Owner as Node;

      if( node != null )
      {
        node.Expanded = !node.Expanded;
      }
    }

    protected override AccessibleRole GetRoleCore()
    {
      return AccessibleRole.OutlineItem;
    }
  }
}
