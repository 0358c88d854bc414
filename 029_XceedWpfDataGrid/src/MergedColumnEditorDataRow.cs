/*
 * A data row for the merged column editor grid. It creates MergedColumnEditorDataCell cells and
 * takes its default style key from the current view. On a left click it moves focus to its first
 * visible cell in view.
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
			// Nothing is focused when no cell in view is visible.
			var cell = this.CellsInView.FirstOrDefault( ( cellObj ) => ( cellObj.Visibility == Visibility.Visible ) );
			if( cell == null )
				return;

			cell.Focus();
		}
	}
}
