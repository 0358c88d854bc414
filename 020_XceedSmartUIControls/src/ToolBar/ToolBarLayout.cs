/*
 * Flows the visible toolbar items left to right in rows as tall as the tallest ideal height, and
 * wraps when an item would reach the container's right edge. At a wrap, it searches back to the
 * previous wrap for a separator. If one is found, the row breaks there instead: the separator
 * becomes a full-width horizontal bar between the rows, and the items after it move down to the
 * new row. The total height of all rows is reported at the end.
 */
using System;
using System.Drawing;
using Xceed.SmartUI;
using Xceed.Utils.Collections;

namespace Xceed.SmartUI.Controls.ToolBar
{
	public class ToolBarLayout : SmartLayout
	{
    protected override bool AutoHeight
    {
      get { return true; }
    }

    protected override void Layout( )
    {
      Point clientPos = Point.Empty;

      // Index of the item that caused the last wrap; the backward separator search stops there, so
      // items that were already moved are not moved again.
      int lastChecked = 0;
      foreach( SmartItem smartItem in this.VisibleSmartItems )
      {
        Size size = smartItem.IdealSize;

        // A wrap needs at least one item already on the row, so an item wider than the container
        // still sits alone at X 0; the >= test also wraps an item that would end exactly on the
        // edge.
        if( ( clientPos.X > 0 ) &&
          ( ( clientPos.X + size.Width ) >= this.ContainerSize.Width )
          )
        {
          // goto previous SmartItem to check for a separator

          SmartItem prevItem = smartItem;
          SmartItem verticalSeparator = null;
          for( ; prevItem != null; prevItem = prevItem.ContainingCollection.GetPreviousItem(
            prevItem, SmartItemState.Visible ) )
          {
            if( lastChecked >= prevItem.Index )
              break;

            // The current item counts as a separator candidate too, so a separator that overflows
            // is picked at once; otherwise the walk continues to earlier visible items.
            if( ! ( smartItem is SeparatorTool ) && ! ( prevItem is SeparatorTool ) )
              continue;

            if( smartItem is SeparatorTool )
              verticalSeparator = smartItem;
            else
              verticalSeparator = prevItem;

            clientPos.X = 0;
            // The separator's ideal width is used as the bar's thickness. E.g. with row height 20,
            // separator width 4 and a row starting at Y 0, the new row starts at Y 24 and the bar
            // fills Y 20 to 24.
            clientPos.Y += this.MaxIdealSize.Height + verticalSeparator.IdealSize.Width;

            this.SetSmartItemBounds( verticalSeparator,
              new Rectangle(
                clientPos.X,
                clientPos.Y - verticalSeparator.IdealSize.Width,
                this.ContainerSize.Width,
                verticalSeparator.IdealSize.Width )
              );

            for( SmartItem nextItem = verticalSeparator.ContainingCollection.GetNextItem(
              verticalSeparator, SmartItemState.Visible ); nextItem != null; 
              nextItem = nextItem.ContainingCollection.GetNextItem( nextItem, 
              SmartItemState.Visible ) )
            {
              // Only items between the separator and the current item are moved here; the current
              // item is placed after the loop.
              if( nextItem.Index >= smartItem.Index )
                break;

              {
                Size vertSize = nextItem.IdealSize;
                int height = 0;
                if( nextItem.FitHeightToLayout == true )
                {
                  vertSize.Height = this.MaxIdealSize.Height;
                }
                else
                {
                  height = ( this.MaxIdealSize.Height - vertSize.Height ) / 2;
                }

                this.SetSmartItemBounds( nextItem,
                  new Rectangle(
                  clientPos.X,
                  clientPos.Y + height,
                  vertSize.Width,
                  vertSize.Height ) );

                clientPos.X += vertSize.Width;
              }
            }

            // If the current item still does not fit after the moved items, it starts yet another
            // row.
            if( ( ( clientPos.X + smartItem.IdealSize.Width ) <=
              this.ContainerSize.Width ) || ( clientPos.X == 0 ) )
              break;

            clientPos.Y += this.MaxIdealSize.Height;
            clientPos.X = 0;
            break;
          }

          if( ( verticalSeparator == null ) && ( clientPos.X > 0 ) )
          {
            clientPos.Y += this.MaxIdealSize.Height;
            clientPos.X = 0;
          }

          lastChecked = smartItem.Index;
        }

        int top = 0;
        if( smartItem.FitHeightToLayout == true )
        {
          size.Height = this.MaxIdealSize.Height;
        }
        else
        {
          top = ( this.MaxIdealSize.Height - size.Height ) / 2;
        }

        this.SetSmartItemBounds( smartItem, new Rectangle(
          clientPos.X,
          clientPos.Y + top,
          size.Width,
          size.Height
          ) );

        clientPos.X += size.Width;
      }

      // A partly filled last row still adds its height, so the reported size covers it.
      if( clientPos.X > 0 )
      {
        clientPos.Y += this.MaxIdealSize.Height;
      }

      this.SetSizeForDrawingSmartItems( new Size( this.ContainerSize.Width, clientPos.Y ) );
    }
  }
}
