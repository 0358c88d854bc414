/*
 * A MergedColumnEditorDataCell subtype that adds no behavior and serves as the cell type created
 * by MergedColumnEditorGroupDataRow.
 */
namespace Xceed.Wpf.DataGrid
{
  [System.ComponentModel.Browsable( false )]
  [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
  public class MergedColumnEditorGroupDataCell : MergedColumnEditorDataCell
  {
  }
}
