/*
 * Customizes the Return key for a grid with a row selector pane and fixed column splitter: after
 * normal key handling, it commits the current data row, moves down a row and makes that row the
 * only selection.
 */
using System.Data;
using Xceed.Grid;
using Xceed.Grid.Collections;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
   public class UnboundModeGridControl : GridControl
   {
      public UnboundModeGridControl()
         : base( new RowSelectorPane(), new FixedColumnSplitter() )
      {
      }

      protected override bool ProcessCmdKey( ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData )
      {
         bool bProcessed = base.ProcessCmdKey( ref msg, keyData );

         if( keyData == System.Windows.Forms.Keys.Return )
         {
            // May be in edition
            if( this.CurrentRow is DataRow )
            {
               // Throw any validation exceptions
               ( this.CurrentRow as DataRow ).EndEdit();
            }

            base.MoveCurrentRow( Xceed.Grid.VerticalDirection.Down );

            base.MoveCurrentColumn( Xceed.Grid.HorizontalDirection.Left );

            // In UnboundMode, SelectedRows is not automatically updated.
            this.SelectedRows.Clear();

            // Rows that cannot be selected leave the selection empty.
            if( this.CurrentRow.CanBeSelected )
               this.SelectedRows.Add( this.CurrentRow );

            // Reports Return as handled whatever the base call returned.
            return true;
         }

         return bProcessed;
      }
   }
}
