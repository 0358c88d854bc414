using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.SmartUI;

namespace Xceed.SmartUI.Controls.MenuBar
{
  public class PopupMenuLayout : SmartLayout
  {
    protected override bool AutoHeight
    {
      get
      {
        return false;
      }
    }

    protected override bool AutoWidth
    {
      get
      {
        return true;
      }
    }

    protected override void Layout()
    {
      Point origin = Point.Empty;
      // Fill entries get at least 100 pixels: if the widest entry is 80 wide, they stretch to 100.
      int width = Math.Max( this.MaxIdealSize.Width, 100 );

      foreach( SmartItem item in this.VisibleSmartItems )
      {
        Size size = item.IdealSize;

        //the size of the item will depend on the layout it is displayed in.
        if( item.FitWidthToLayout )
          size.Width = width;

        this.SetSmartItemBounds( item, new Rectangle( origin, size ) );

        //set the origin for the next item.
        origin.Y += size.Height;
        // Nested entries go right under their parent, and the returned height pushes the next
        // entry below them.
        origin.Y += this.LayoutVerticalSubItems( item, origin.Y, 0, 0 );
      }
    }
  }
}
