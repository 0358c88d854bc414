/*
 * Stacks the visible items top to bottom in one column. After each item, its sub-items are laid
 * out beneath it through LayoutVerticalSubItems, and the height that call returns moves the
 * position down.
 */
using System;
using System.Drawing;
using Xceed.SmartUI.Utils.Drawing;
using Xceed.SmartUI;
using Xceed.Utils;
using Xceed.Utils.Collections;

namespace Xceed.SmartUI.Controls.TreeView
{
	public class TreeViewLayout : SmartLayout
	{
    protected override void Layout()
    {
      Point clientPos = Point.Empty;

      SmartItem parentItem = this.SmartItems.ParentItem;
      // For a child collection, the left inner margin is the parent's image width plus 4, or 20
      // when the parent has no image; a 16-pixel image also gives 20.
      if( parentItem != null )
      {
        int imgw = parentItem.ImageSize.Width;
        int clientx = ( imgw == 0 ) ? 20 : (imgw + 4);
        this.SmartItems.InnerMargins = new Xceed.SmartUI.UIStyle.Margins( clientx, 0, 0, 0);
      }

      foreach( SmartItem smartItem in this.VisibleSmartItems )
      {
        Size size = smartItem.IdealSize;

        if( smartItem.FitWidthToLayout == true )
        {
          // A stretching item takes the width to the right of X, clamped at zero; a zero result
          // falls back to the ideal width so the item keeps a size.
          size.Width = Math.Max( this.ContainerSize.Width - clientPos.X, 0 );

          if( size.Width == 0 )
            size.Width = smartItem.IdealSize.Width;
        }

        this.SetSmartItemBounds( smartItem, new Rectangle( clientPos, size ) );
        clientPos.Y += size.Height;

        // if this SmartItem contains other SmartItems, then lay them out as well
        clientPos.Y += this.LayoutVerticalSubItems( smartItem, 
          clientPos.Y, clientPos.X, 0 );
      }
    }

  }
}
