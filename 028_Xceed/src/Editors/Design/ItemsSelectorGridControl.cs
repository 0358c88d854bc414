/*
 * A grid control that overrides the Return key: it commits the current data row's edit, moves down
 * one row and leaves just that row selected.
 */
using System.Windows.Forms;
using Xceed.Grid;

namespace Xceed.Editors.Design
{
    class ItemsSelectorGridControl : GridControl
    {
        public ItemsSelectorGridControl() : base( typeof( ItemsSelectorGridControl ), new RowSelectorPane(), new FixedColumnSplitter() )
        {
        }

        protected override bool ProcessCmdKey( ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData )
        {
            // The base class handles every key first; its result is returned unchanged for any key
            // other than Return.
            bool pratProcessed = base.ProcessCmdKey( ref msg, keyData );

            if( keyData == Keys.Return)
            {
                DataRow currentRow = this.CurrentRow as DataRow;
                if( currentRow != null )
                {
                    ( this.CurrentRow as DataRow ).EndEdit();
                }

                this.MoveCurrentRow( VerticalDirection.Down );
                this.MoveCurrentColumn( HorizontalDirection.None );

                this.SelectedRows.Clear();

                if( this.CurrentRow.CanBeSelected )
                    this.SelectedRows.Add( this.CurrentRow );

                // Return is always reported as handled, whatever the base returned, so the key
                // goes no further.
                return true;
            }

            return pratProcessed;
        }
    }
}
