/*
 * Defines how a cell's value is painted and its fitted width and height.
 */
using System.ComponentModel;

namespace Xceed.Grid
{ 
	[EditorBrowsable( EditorBrowsableState.Never )]
	public interface ICellViewer
	{
		bool PaintCellValue( GridPaintEventArgs e, Cell cell );
		int GetFittedWidth( Cell cell ) ;
		int GetFittedHeight( Cell cell, AutoHeightMode mode );
	}
}
