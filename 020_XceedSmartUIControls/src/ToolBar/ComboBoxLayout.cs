/*
 * Stacks the drop-down list's visible items from top to bottom. Each item takes its ideal size, or
 * is stretched to the container width. The height follows the content only while the list holds no
 * more items than the drop-down limit.
 */
using System.Drawing;
using System.Windows.Forms;

using Xceed.SmartUI;
using Xceed.SmartUI.Controls;
using Xceed.SmartUI.Forms;
using Xceed.SmartUI.UIStyle;

namespace Xceed.SmartUI.Controls.ToolBar
{
  public class ComboBoxLayout : SmartLayout
  {
    protected override bool AutoHeight
    {
      get
      {
        ComboBoxTool comboBoxTool = ( ComboBoxTool )this.SmartControl.ParentItem;

        // Auto height holds only while the item count is at most MaxDropDownItems, so with a limit
        // of 8, eight items auto-size and nine do not.
        return ( ( comboBoxTool != null ) && !( comboBoxTool.Items.Count > comboBoxTool.MaxDropDownItems ) );
      }
    }

    protected override void Layout()
    {
      Point insertPoint = Point.Empty;
      Size size;

      foreach( SmartItem item in this.VisibleSmartItems )
      {
        size = item.IdealSize;

        if( item.FitWidthToLayout )
          size.Width = this.ContainerSize.Width;

        this.SetSmartItemBounds( item, new Rectangle( insertPoint, size ) );

        insertPoint.Y += size.Height;
        // Subitems are laid out below their parent, so the next item starts after both.
        insertPoint.Y += this.LayoutVerticalSubItems( item, insertPoint.Y, insertPoint.X, 0 );
      }
    }
  }
}
