/*
 * Groups the font table with an active font and a default index; none of the three is checked
 * against the others.
 */
namespace Xceed.Pdf.Utils.RTF.Font
{
	internal class FontManager
	{
		internal FontManager()
		{
			_fonts        = new FontCollection();
			_activeFont   = null;
			// Starts at -1 until a caller sets it.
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
				_activeFont = value;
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

		private FontCollection _fonts;
		private Font           _activeFont;
		private int            _defaultIndex;
	}
}
