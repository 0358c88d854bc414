/*
 * A rectangle element placed in a shape, stored as a position and size relative to its site. It
 * reports that box with its rotation as its Location, which Shape.Draw uses to rotate it. It
 * paints itself filled, outlined, both, or not at all, using the fill and stroke flags and its
 * style.
 */
using Xceed.Pdf.Layout;

namespace Xceed.Pdf.Layout.Shape
{
	public class Rectangle : Element
	{
		private float _x;
		private float _y;
		private float _width;
		private float _height;

		internal Rectangle ()
			: this (0F, 0F, 0F, 0F)
		{
		}

		internal Rectangle (float x, float y, float width, float height)
		{
			_x = x;
			_y = y;
			_width = width;
			_height = height;
		}

		public float X
		{
			get
			{
				return _x;
			}
			set
			{
				_x = value;
			}
		}

		public float Y
		{
			get
			{
				return _y;
			}
			set
			{
				_y = value;
			}
		}

		public float Width
		{
			get
			{
				return _width;
			}
			set
			{
				_width = value;
			}
		}

		public float Height
		{
			get
			{
				return _height;
			}
			set
			{
				_height = value;
			}
		}

		internal override Location Location
		{
			get
			{
				return new Location (_x, _y, _width, _height, _rotationAngle, _rotationBase);
			}
		}

		public override void Draw (Graphics graphics)
		{
			// The site's origin in view coordinates; the rectangle's x and y are offsets from it.
			Xceed.Drawing.PointF viewPosition = _site.SiteToView (0, 0);
			float viewX = viewPosition.X;
			float viewY = viewPosition.Y;

			// When both flags are set, FillRectangle also draws the outline with the style pen;
			// with fill only, a transparent pen hides the outline.
			if (_fill)
			{
				if (_stroke)
				{
					graphics.Pen = _style.Pen;
				}
				else
				{
					graphics.Pen = new Xceed.Drawing.Pen (Xceed.Drawing.Color.Transparent);
				}
				graphics.Brush = _style.Brush;
				graphics.FillRectangle (_x + viewX, _y + viewY, _width, _height);
			}

			// Outline only; with neither flag set nothing is drawn.
			if (!_fill && _stroke)
			{
				graphics.Pen = _style.Pen;
				graphics.DrawRectangle (_x + viewX, _y + viewY, _width, _height);
			}
		}
	}
}
