/*
 * Pairs a drawing color with a brush; the parameterless constructor gives a transparent color with
 * no brush, and Equals compares by color only.
 */
namespace Xceed.Pdf.Utils.Resources
{
	/// <summary>
	/// Summary description for BrushLink.
	/// </summary>
	internal class BrushLink
	{
		internal BrushLink()
			: this( Xceed.Drawing.Color.Transparent, null )
		{
		}

		internal BrushLink( Xceed.Drawing.Color color, Xceed.Drawing.Brush brush )
		{
			_color = color;
			_brush = brush;
		}

		internal Xceed.Drawing.Color	Color
		{
			get
			{
				return _color;
			}
			set
			{
				_color = value;
			}
		}

		internal Xceed.Drawing.Brush	Brush
		{
			get
			{
				return _brush;
			}
			set
			{
				_brush = value;
			}
		}

		// Do the 2 colors match exactly
		internal bool	Equals( Xceed.Drawing.Color color )
		{
			// Alpha is ignored: a color with alpha 0 and one with alpha 255 match when R, G and B
			// are equal.
			if( _color.R == color.R &&
				_color.G == color.G &&
				_color.B == color.B )
				return true;
			return false;
		}

		private Xceed.Drawing.Color		_color;
		private Xceed.Drawing.Brush		_brush;
	}
}
