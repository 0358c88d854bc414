/*
 * Lays out status bar items in one row, left to right, with a 2-pixel gap between them. Fixed
 * items take their ideal width. The width left in the container is split among SpringPanel items,
 * or given to the last visible item when there are none. Heights follow the tallest ideal height:
 * items are either filled to it or centered in it. AutoHeight is true.
 */
using System;
using System.Drawing;

namespace Xceed.SmartUI.Controls.StatusBar
{
  public class StatusBarLayout : SmartLayout
  {
      #region Properties...
      protected override bool AutoHeight
      {
          get
          {
              return true;
          }
      }

      #endregion

      #region Methods...

    protected override void Layout()
    {
      if( this.VisibleSmartItems.Count > 0 )
      {
        const int m_focusRectangleWidth = 2;

        int numberOfSpringPanels = 0;
        int combinedWidthsOfSmartItems = 0;
        bool hasOnlyOneVisibleItem = false;
        SmartItem lastSmartItem = null;

        #region Calculate the combined width of all the smart items in the collection.

        foreach( SmartItem smartItem in this.VisibleSmartItems )
        {
          if( smartItem is SpringPanel )
          {
            numberOfSpringPanels++;
          }
          else
          {
            combinedWidthsOfSmartItems += smartItem.IdealSize.Width;
          }

          lastSmartItem = smartItem;
        }

        // Subtract the width of the last visible smart item from
        // the total width because the last item is stretched 
        // when the StatusBar contains no spring panel.
        if( ( numberOfSpringPanels == 0 ) && ( lastSmartItem != null ) )
        {
          // The last item is removed from the fixed total and counted as the single share.
          // hasOnlyOneVisibleItem flags this stretch-the-last-item case for the second loop.
          combinedWidthsOfSmartItems -= lastSmartItem.IdealSize.Width;
          numberOfSpringPanels = 1;

          hasOnlyOneVisibleItem = true;
        }

        // Take into account the margins between the smart items.
        combinedWidthsOfSmartItems += ( this.VisibleSmartItems.Count - 1 ) * m_focusRectangleWidth;

        #endregion

        #region Calculate the amount of space available for the spring panels.

        // This is integer division per share, floored at 0 when the fixed items already fill or
        // overflow the container.
        int extraWidthForSpringPanel = Math.Max( 0, ( this.ContainerSize.Width - combinedWidthsOfSmartItems ) / numberOfSpringPanels );

        #endregion

        #region Assign the bounds of all the visible smart items according to the widths calculated above.

        // The division leftover goes to the first stretched item. Example: container 301, a fixed
        // item of 100 and two springs give a combined width of 100 + 2*2 = 104. The share is 197/2
        // = 98, and the remaining width is 301 - 104 - 98 = 99. So the first spring gets 99 and
        // the second 98.
        int extraWidthForSpringPanelRemaining = this.ContainerSize.Width - combinedWidthsOfSmartItems - ( extraWidthForSpringPanel * ( numberOfSpringPanels - 1 ) );
        int xBound = 0;

        Size smartItemSize;

        foreach( SmartItem smartItem in this.VisibleSmartItems )
        {
          smartItemSize = smartItem.IdealSize;

          // Stretched items are every SpringPanel or, in the no-spring case, the last visible item
          // of its collection.
          if( ( smartItem is SpringPanel ) ||
            ( ( hasOnlyOneVisibleItem == true ) && ( smartItem.ContainingCollection != null ) && ( smartItem.ContainingCollection.GetLastItem( SmartItemState.Visible ) == smartItem ) ) )
          {
            if( extraWidthForSpringPanelRemaining > 0 )
            {
              smartItemSize = new Size( extraWidthForSpringPanelRemaining, smartItem.IdealSize.Height );
              extraWidthForSpringPanelRemaining = 0;
            }
            else
            {
              smartItemSize = new Size( extraWidthForSpringPanel, smartItem.IdealSize.Height );
            }
          }

          int verticalMargin = 0;
          if( smartItem.FitHeightToLayout == true )
          {
            smartItemSize.Height = this.MaxIdealSize.Height;
          }
          else
          {
            // A non-filling item is centered in the row; for example, height 16 in a row 22 high
            // gets a top margin of 3.
            verticalMargin = ( this.MaxIdealSize.Height - smartItemSize.Height ) / 2;
          }

          this.SetSmartItemBounds( smartItem, new Rectangle( xBound, verticalMargin, smartItemSize.Width, smartItemSize.Height ) );
          // A zero-width item advances xBound by nothing, so it does not add a second gap.
          if( smartItemSize.Width > 0 )
            xBound += smartItemSize.Width + m_focusRectangleWidth;
        }
        #endregion
      }
    }

    #endregion Methods
  }
}
