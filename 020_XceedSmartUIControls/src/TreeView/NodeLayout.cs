/*
 * A tree layout that differs from TreeViewLayout only by reporting AutoHeight as true.
 */
using Xceed.SmartUI.Utils.Drawing;
using Xceed.SmartUI;
using Xceed.Utils;
using Xceed.Utils.Collections;

namespace Xceed.SmartUI.Controls.TreeView
{
  public class NodeLayout : TreeViewLayout
  {
    protected override bool AutoHeight
    {
      get { return true; }
    }

  }
}
