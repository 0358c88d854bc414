/*
 * Gives merged column header cells a column index taken from the merged header's visible merged
 * columns instead of the context's visible columns.
 */
namespace Xceed.Wpf.DataGrid.Automation
{
	public class MergedColumnManagerCellAutomationPeer : ColumnManagerCellAutomationPeer
	{
		public MergedColumnManagerCellAutomationPeer( MergedColumnManagerCell owner )
			: base( owner )
		{
		}

		/// <summary>
		/// Returns -1 when there is no context, the column is not a MergedColumn, or it has no
		/// parent header.
		/// </summary>
		internal override int GetNewColumnIndex()
		{
			var context = DataGridControl.GetDataGridContext( Owner );

			if( context != null )
			{
				var column = this.Column as MergedColumn;
				if( column != null )
				{
					var header = column.ParentMergedHeader;
					if( header != null )
					{
						return header.VisibleMergedColumns.IndexOf( column );
					}
				}
			}

			return -1;
		}
	}
}
