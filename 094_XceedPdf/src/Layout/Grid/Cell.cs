/*
 * A grid cell: a Group that keeps a link to its grid and the number of columns and rows it covers,
 * with both spans kept at 1 or more.
 */
using Xceed.Pdf.Layout;

namespace Xceed.Pdf.Layout.Grid
{
	internal class Cell : Group
	{
		private Grid _grid;
		private int _colSpan;
		private int _rowSpan;

		internal Cell ()
		{
			_grid = null;
			_colSpan = 1;
			_rowSpan = 1;
		}

		internal Grid Grid
		{
			get
			{
				return _grid;
			}
			set
			{
				_grid = value;
			}
		}

		internal int ColSpan
		{
			get
			{
				return _colSpan;
			}
			set
			{
				_colSpan = value;
				// Any value below 1, such as 0 or -3, is stored as 1, so a span can never hide the
				// cell.
				if (_colSpan < 1)
				{
					_colSpan = 1;
				}
			}
		}

		internal int RowSpan
		{
			get
			{
				return _rowSpan;
			}
			set
			{
				_rowSpan = value;
				if (_rowSpan < 1)
				{
					_rowSpan = 1;
				}
			}
		}
	}
}
