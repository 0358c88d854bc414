/*
 * Stacks the visible children of a group from top to bottom, laying out each child's vertical
 * sub-items directly below it. A group whose text sits to the right gets left-aligned items one
 * pixel apart. Any other parent gets horizontally centered items ten pixels apart. In both modes,
 * an item wider than the container, or one marked to fit the layout width, is clamped to the
 * container width.
 */
using System.Drawing;
using Xceed.SmartUI.Controls;
using Xceed.SmartUI.Utils;
using Xceed.SmartUI.UIStyle;

namespace Xceed.SmartUI.Controls.OutlookShortcutBar
{
  public class GroupLayout : SmartLayout
  {
    #region Layout Members

    protected override void Layout()
    {
      Point location = Point.Empty;

      SmartItem parent = this.SmartItems.ParentItem;
      // Text-right groups pack items flush left with a 1 pixel gap, others center each item with a
      // 10 pixel gap.
      if( parent is Group && ( ( Group ) parent ).TextPosition == TextPosition.Right )
      {
        foreach( SmartItem childItem in this.VisibleSmartItems )
        {
          Size idealSize = childItem.IdealSize;

          if( childItem.FitWidthToLayout || idealSize.Width > this.ContainerSize.Width )
            idealSize.Width = this.ContainerSize.Width;

          this.SetSmartItemBounds( childItem, new Rectangle( location, idealSize ) );
          location.Y += idealSize.Height;

          location.Y += this.LayoutVerticalSubItems( childItem, location.Y, location.X, 0 );

          location.Y += 1;
        }
      }
      else
      {
        foreach( SmartItem childItem in this.VisibleSmartItems )
        {
          Size idealSize = childItem.IdealSize;

          if( childItem.FitWidthToLayout || idealSize.Width > this.ContainerSize.Width )
            idealSize.Width = this.ContainerSize.Width;

          // Centers the item horizontally: with a 100 pixel container and a 60 pixel item, left is
          // 20.
          int left = ( this.ContainerSize.Width - idealSize.Width ) / 2;
          this.SetSmartItemBounds( childItem, new Rectangle( left, location.Y, idealSize.Width, idealSize.Height ) );
          location.Y += idealSize.Height;

          // The returned sub-item height is added so that the next item starts below this item's
          // sub-items, not just below the item itself.
          location.Y += this.LayoutVerticalSubItems( childItem, location.Y, left, this.ContainerSize.Width - idealSize.Width );

          location.Y += 10;
        }
      }
    }

    #endregion
  }
}
