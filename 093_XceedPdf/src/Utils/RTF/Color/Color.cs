/*
 * Holds one color as three byte channels, red, green and blue, each 0 to 255, with no checks on
 * get or set.
 */
namespace Xceed.Pdf.Utils.RTF.Color
{
	/// <summary>
	/// This defines an RTF color.
	/// </summary>
	internal class Color
	{
		/// <summary>
		/// A new color starts as black, with every channel zero.
		/// </summary>
		internal Color()
		{
			_red	= 0;
			_green	= 0;
			_blue	= 0;
		}

		internal byte	Red
		{
			get
			{
				return _red;
			}
			set
			{
				_red = value;
			}
		}

		internal byte	Green
		{
			get
			{
				return _green;
			}
			set
			{
				_green = value;
			}
		}

		internal byte	Blue
		{
			get
			{
				return _blue;
			}
			set
			{
				_blue = value;
			}
		}

		private byte	_red;
		private	byte	_green;
		private byte	_blue;
	}
}
