/*
 * A cell type for group rows that adds nothing to MergedColumnEditorDataCell.
 */
namespace Xceed.Wpf.DataGrid
{
	[System.ComponentModel.Browsable( false )]
	[System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
	public class MergedColumnEditorGroupDataCell : MergedColumnEditorDataCell
	{

	}
}
