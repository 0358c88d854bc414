/*
 * A row for group entries in the merged column editor that fills itself with
 * MergedColumnEditorGroupDataCell cells.
 */
namespace Xceed.Wpf.DataGrid
{
	[System.ComponentModel.Browsable( false )]
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class MergedColumnEditorGroupDataRow : MergedColumnEditorDataRow
	{
		protected override Cell CreateCell( ColumnBase column )
		{
			return new MergedColumnEditorGroupDataCell();
		}
	}
}
