/*
 * Bundles what a cell viewer needs to paint one cell: the base paint arguments (graphics, client
 * position and rectangles, display style, bottom border width, printing flag) plus the Cell being
 * drawn, which is exposed read-only.
 */
using System.Drawing;

namespace Xceed.Grid.Viewers
{
   public class CellViewerPaintEventArgs : GridPaintEventArgs
   {
      private Cell m_cell;

      /// <summary>
      /// Chains to the full constructor with a newly created StatelessVisualGridElementStyle, so
      /// callers that have no display style still give the base class a non-null one.
      /// </summary>
      public CellViewerPaintEventArgs( Cell cell, Graphics graphics, Point clientPosition,
          Rectangle clientRectangle, Rectangle displayRectangle, int bottomBorderWidth, bool printing )
         : this( cell, graphics, clientPosition, clientRectangle, displayRectangle,
         new StatelessVisualGridElementStyle(), bottomBorderWidth, printing )
      {
      }

      public CellViewerPaintEventArgs( Cell cell, Graphics graphics, Point clientPosition,
         Rectangle clientRectangle, Rectangle displayRectangle, StatelessVisualGridElementStyle displayVisualStyle,
         int bottomBorderWidth, bool printing )
         : base( graphics, clientPosition, clientRectangle, displayRectangle, displayVisualStyle, bottomBorderWidth, printing )
      {
         m_cell = cell;
      }

      public Cell Cell
      {
         get
         {
            return m_cell;
         }
      }
   }
}
