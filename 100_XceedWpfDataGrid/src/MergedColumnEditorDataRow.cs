/*
 * A row container for the editor grid. It creates a MergedColumnEditorDataCell for each column
 * and, on a left mouse press, moves focus to the first cell currently visible. Because of the
 * cells' visibility binding, that is a cell whose field name matches the row's item.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.DataGrid.Views;

namespace Xceed.Wpf.DataGrid
{
  [System.ComponentModel.Browsable( false )]
  [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
  public class MergedColumnEditorDataRow : DataRow
  {
    protected internal override void PrepareDefaultStyleKey( ViewBase view )
    {
      ViewBase.SetDefaultStyleKey( this, view, typeof( MergedColumnEditorDataRow ), FrameworkElement.DefaultStyleKeyProperty );
    }

    protected override Cell CreateCell( ColumnBase column )
    {
      return new MergedColumnEditorDataCell();
    }

    protected override void OnMouseLeftButtonDown( MouseButtonEventArgs e )
    {
      base.OnMouseLeftButtonDown( e );
      this.SetCellFocus();
    }

    internal void SetCellFocus()
    {
      // Cells are searched in view order. When no cell is visible, focus is left unchanged.
      Cell? cell = this.CellsInView.FirstOrDefault( cell => cell.Visibility == Visibility.Visible );
      if( cell == null )
        return;

      cell.Focus();
    }
  }
}
