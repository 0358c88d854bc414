/*
 * Places tabs left to right with no gap, capping every tab's width at one shared value. If the
 * ideal widths fit, the cap is the widest ideal width, so no tab shrinks. Otherwise the cap is
 * lowered until the capped widths fit, falling back to 4 if no larger cap does. Tabs fill the
 * tallest ideal height or are centered in it.
 */
using System;
using System.Drawing;

namespace Xceed.SmartUI.Controls.TabStrip
{
  public class TabStripLayout : SmartLayout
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
      int controlWidth = 4;
      int controlWidthDefault = controlWidth;
      int width = 0;

      SmartItemList visibleSmartItems = this.VisibleSmartItems;
      foreach( SmartItem item in visibleSmartItems )
      {
        width += item.IdealSize.Width;
      }

      if( width > this.ContainerSize.Width )
      {
        // The search starts at the widest ideal width minus the average overflow per tab and steps
        // down by one. Example: container 200 and tabs of 80, 80 and 60 total 220. The start is 80
        // - 20/3 = 74, and caps 74 down to 71 still overflow. Cap 70 gives 70 + 70 + 60 = 200,
        // which fits.
        for( int controlWidthTest = this.MaxIdealSize.Width - ( ( width - this.ContainerSize.Width ) / visibleSmartItems.Count ); controlWidthTest > controlWidth; controlWidthTest-- )
        {
          int widthTest = 0;
          foreach( SmartItem item in visibleSmartItems )
          {
            widthTest += Math.Min( controlWidthTest, item.IdealSize.Width );
          }

          if( widthTest <= this.ContainerSize.Width )
          {
            controlWidthDefault = controlWidthTest;
            break;
          }
        }
      }
      else
      {
        controlWidthDefault = this.MaxIdealSize.Width;
      }

      int xBound = 0;

      Size smartItemSize;
      foreach( SmartItem item in visibleSmartItems )
      {
        smartItemSize = item.IdealSize;
        smartItemSize.Width = Math.Min( smartItemSize.Width, controlWidthDefault );

        int verticalMargin = 0;
        if( item.FitHeightToLayout == true )
        {
          smartItemSize.Height = this.MaxIdealSize.Height;
        }
        else
        {
          verticalMargin = ( this.MaxIdealSize.Height - smartItemSize.Height ) / 2;
        }

        this.SetSmartItemBounds( item, new Rectangle( xBound, verticalMargin, smartItemSize.Width, smartItemSize.Height ) );
        xBound = xBound + smartItemSize.Width;
      }
    }

    #endregion Methods
  }
}
