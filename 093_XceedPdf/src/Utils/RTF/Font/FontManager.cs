/*
 * Holds a font list, an active font and a default index in one object; the active font starts null
 * and no setter checks values against the list.
 */
namespace Xceed.Pdf.Utils.RTF.Font
{
	internal class FontManager
	{
		internal FontManager()
		{
			_fonts		= new FontCollection();
			_activeFont	= null;
			// Starts at -1 until a caller sets a value; the setter accepts any int.
			_defaultIndex = -1;
		}

		internal FontCollection Fonts
		{
			get
			{
				return _fonts;
			}
		}

		internal Font ActiveFont
		{
			get
			{
				return _activeFont;
			}
			set
			{
				_activeFont = (Font)value;
			}
		}

		internal int DefaultIndex
		{
			get
			{
				return _defaultIndex;
			}
			set
			{
				_defaultIndex = value;
			}
		}

		private FontCollection	_fonts;
		private Font			_activeFont;
		private int				_defaultIndex;
	}
}
