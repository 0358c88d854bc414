using System;
using Xceed.Pdf.Layout;

namespace Xceed.Pdf.Layout.List
{
	/// <summary>
	/// Bullet settings shared by every item of a list; a null style falls back to the default text
	/// style when drawn.
	/// </summary>
	internal class Bullets
	{
		// declaring few private class members
		private BulletType _type;
		private Style _style;
		private int _glyph;
		private float _indent;
		private float _offsetX;
		private float _offsetY;

		// the default constructor
		internal Bullets ()
		{
			_type = BulletType.BlackCircle;
			_style = null;
			_glyph = 0;
			_indent = 0F;
			_offsetX = 0F;
			_offsetY = 0F;
		}

		// get and set the type of bullets
		internal BulletType Type
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}

		// get and set the style of bullets
		internal Style Style
		{
			get
			{
				return _style;
			}
			set
			{
				_style = value;
			}
		}

		// get and set the glyph bullets
		internal int Glyph
		{
			get
			{
				return _glyph;
			}
			set
			{
				_glyph = value;
			}
		}

		// get and set the indent of list
		internal float Indent
		{
			get
			{
				return _indent;
			}
			set
			{
				_indent = value;
			}
		}

		// get and set the X-offset of drawing
		internal float OffsetX
		{
			get
			{
				return _offsetX;
			}
			set
			{
				_offsetX = value;
			}
		}

		// get and set the Y-offset of drawing
		internal float OffsetY
		{
			get
			{
				return _offsetY;
			}
			set
			{
				_offsetY = value;
			}
		}

		// get and set the value of Bullets
		internal Bullets Value
		{
			get
			{
				return this;
			}
			set
			{
				if (value != null)
				{
					_type = value.Type;
					_style = value.Style;
					_glyph = value.Glyph;
					_indent = value.Indent;
					_offsetX = value.OffsetX;
					_offsetY = value.OffsetY;
				}
			}
		}
	}
}
