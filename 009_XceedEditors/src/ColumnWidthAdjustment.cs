using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Xceed.Grid;

namespace Xceed.Editors
{
	/// <summary>
	/// Identifies modifications to column position and size within the ListView when the intrinsic height of the ListView changes.
	/// </summary>
	public enum ColumnWidthAdjustment
	{
			/// <summary>
			/// Values are declared in this order, so FitToItems is zero and the default for an
			/// unset field.
			/// </summary>
			FitToItems,
			/// <summary>
			/// ExtendLastColumn, None and FitToItems are not flags and cannot be combined.
			/// </summary>
			ExtendLastColumn,
			None,
			/// <summary>
			/// Each visible column takes the width its title and cells need.
			/// </summary>
			FitToContent,
			/// <summary>
			/// A column narrower than its largest cell content is widened to it; none is narrowed.
			/// </summary>
			ExtendToFitLargestCellContent
	}
}
