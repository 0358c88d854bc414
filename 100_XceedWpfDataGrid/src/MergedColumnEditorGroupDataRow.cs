/*
 * A row that creates a MergedColumnEditorGroupDataCell for every column and otherwise behaves like
 * MergedColumnEditorDataRow, including focusing a visible cell on click.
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
