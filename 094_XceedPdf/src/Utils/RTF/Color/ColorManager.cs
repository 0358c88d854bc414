/*
 * Holds a color table, empty with room for ten, beside an active color that starts null and is set
 * separately from the table.
 */
namespace Xceed.Pdf.Utils.RTF.Color
{
	internal class ColorManager
	{
		internal ColorManager()
		{
			_colors      = new ColorCollection();
			_activeColor = null;
		}

		internal ColorCollection Colors
		{
			get
			{
				return _colors;
			}
		}

		internal Color ActiveColor
		{
			set
			{
				_activeColor = value;
			}

			get
			{
				return _activeColor;
			}
		}

		private ColorCollection _colors;
		private Color           _activeColor;
	}
}
