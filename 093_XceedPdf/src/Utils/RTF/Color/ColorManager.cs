/*
 * Pairs a growable list of colors with one active color, which starts null; the setter does not
 * check that the color is in the list.
 */
namespace Xceed.Pdf.Utils.RTF.Color
{
	internal class ColorManager
	{
		internal ColorManager()
		{
			_colors		= new ColorCollection();
			_activeColor	= null;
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
			get
			{
				return _activeColor;
			}
			set
			{
				_activeColor = value;
			}
		}

		private	ColorCollection	_colors;
		private	Color			_activeColor;
	}
}
