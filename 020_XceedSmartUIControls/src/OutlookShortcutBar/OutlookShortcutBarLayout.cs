/*
 * Lays out the top-level items of the shortcut bar in two passes. The first pass subtracts every
 * visible item's ideal height from the container height. It also subtracts the required height of
 * the children of each expanded non-group item, which leaves freeHeight as the space remaining for
 * groups. The second pass stacks each item at its ideal size. An expanded group receives the whole
 * freeHeight, so an open group fills the space between the headers. Collapsed items get
 * zero-height child bounds.
 */
using System.Drawing;
using Xceed.SmartUI.Controls;
using Xceed.SmartUI.Utils;
using Xceed.SmartUI.UIStyle;

namespace Xceed.SmartUI.Controls.OutlookShortcutBar
{
  public class OutlookShortcutBarLayout : SmartLayout
  {
    #region Layout Members

    protected override void Layout()
    {
      Point location = Point.Empty;
      int freeHeight = this.ContainerSize.Height;

      foreach( SmartItem item in this.VisibleSmartItems )
      {
        Size itemSize = item.IdealSize;
        freeHeight -= itemSize.Height;

        IExpandable expandableItem = item as IExpandable;

        if( ( expandableItem == null ) || ( ( expandableItem.Expanded ) && ( item is Group == false ) ) )
        {
          if( ( item.Items != null ) && ( item.Items.Layout != null ) && ( item.HasDropDown == false ) )
          {
            if( item.FitWidthToLayout )
              itemSize.Width = this.ContainerSize.Width;

            // The bounds are set and the child layout is refreshed first, so that the required
            // height subtracted below is measured at this width.
            this.SetSmartItemBounds( item, new Rectangle( Point.Empty, itemSize ) );
            item.Items.Layout.Refresh();

            freeHeight -= item.Items.GetRequiredSize().Height;
          }
        }
      }

      foreach( SmartItem item in this.VisibleSmartItems )
      {
        Size itemSize = item.IdealSize;

        if( item.FitWidthToLayout )
          itemSize.Width = this.ContainerSize.Width;

        this.SetSmartItemBounds( item, new Rectangle( location, itemSize ) );
        location.Y += itemSize.Height;

        IExpandable expandableItem = item as IExpandable;

        if( ( expandableItem == null ) || ( expandableItem.Expanded ) )
        {
          if( item is Group )
          {
            item.Items.Layout.Refresh();
            this.SetSmartItemsBounds( item,
                new Rectangle( location.X, location.Y, this.ContainerSize.Width, freeHeight ) );

            // Example: a 300 pixel bar holding two 25 pixel group headers leaves freeHeight at
            // 250. The expanded group receives all 250 pixels, and the other header follows below
            // it.
            location.Y += freeHeight;
          }
          else if( ( item.Items != null ) && ( item.Items.Layout != null ) && ( item.HasDropDown == false ) )
          {
             this.SetSmartItemsBounds( item,
                   new Rectangle( location.X, location.Y, this.ContainerSize.Width, item.Items.GetRequiredSize().Height ) );

             location.Y += item.Items.GetRequiredSize().Height;
          }
        }
        else
        {
          // Keep the items bounds of a collapsed item consistent with its bounds.
          this.SetSmartItemsBounds( item,
            new Rectangle( location.X, location.Y, this.ContainerSize.Width, 0 ) );
        }
      }
    }

    #endregion
  }
}
