/*
 * A TopMenuForm opened for a toolbar item; it differs from its base only in setting
 * ShadowedParentItem to false once the base constructor has run.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Xceed.SmartUI;
using Xceed.SmartUI.Controls;

using Xceed.SmartUI.Controls.MenuBar;
using Xceed.SmartUI.Utils.Drawing;

using Xceed.Utils;
using Xceed.Utils.Drawing;
using Xceed.Utils.Collections;
using Xceed.Drawing;
using Xceed.Utils.Win32;

namespace Xceed.SmartUI.Controls.ToolBar
{
  internal class TopMenuToolForm : TopMenuForm
  {
    public TopMenuToolForm(
      Form owner,
      SmartItem parentItem
      )
      : base( owner, parentItem )
    {
      this.ShadowedParentItem = false;
    }
  }
}
