/*
 * Extends the grid paint event data with a list of visible rows; every other constructor argument
 * passes unchanged to the GridPaintEventArgs base constructor.
 */
using System;
using System.Security.Permissions;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Xceed.Utils.Collections;
using Xceed.Grid.Collections;

namespace Xceed.Grid
{
    internal class FixedColumnSplitterPaintEventArgs : GridPaintEventArgs
    {
        public FixedColumnSplitterPaintEventArgs(
           Graphics graphics,
           Point clientPosition,
           Rectangle clientRectangle,
           Rectangle displayRectangle,
           StatelessVisualGridElementStyle displayVisualStyle,
           int bottomBorderWidth,
           bool printing,
           GridControl gridControl,
           VisibleRowList affectedRows)
           : base(graphics,
              clientPosition,
              clientRectangle,
              displayRectangle,
              displayVisualStyle,
              bottomBorderWidth,
              printing,
              gridControl)
        {
            // The base constructor runs first, so a null list is rejected only after it; this
            // check ensures AffectedRows never returns null.
            if (affectedRows == null)
            {
                throw new ArgumentNullException("affectedRows");
            }

            m_affectedRows = affectedRows;
        }

        public VisibleRowList AffectedRows
        {
            get
            {
                return m_affectedRows;
            }
        }

        /// <summary>
        /// Construction either assigns this field or throws, so no caller ever sees this null
        /// initializer.
        /// </summary>
        private VisibleRowList m_affectedRows = null;
    }
}
