/*
 * Places one picture inside a block. Measure loads it from Source when no InternalImage was set,
 * then fills in a missing width or height from the picture's own size. Draw paints the background,
 * the picture and the borders inside a clip that it removes afterwards. Draw also loads the
 * picture itself, so it still works when Measure was skipped. A Compressor set on the image
 * replaces the JPEG compressor built in the constructor.
 */
using Xceed.Drawing;
using Xceed.Pdf;
using Xceed.Pdf.Utils;


namespace Xceed.Pdf.Layout
{
	public class Image : Block
	{
		private string _source;

		private Xceed.Drawing.Image _internalImage;

		private bool _keepRatio;

		private ImageCompressor _compressor;
		/// <summary>
		/// Used by Draw whenever Compressor is null.
		/// </summary>
		private ImageCompressor _defaultCompressor;

		private Xceed.Drawing.Color _transparentColor;

		private bool _duplicate;


		internal Image()
		{
			_source = null;
			_internalImage = null;
			_keepRatio = false;
			_compressor = null;
			_defaultCompressor = new JPEGImageCompressor(75);
			_transparentColor = Xceed.Drawing.Color.Transparent;
			_duplicate = false;
		}


		internal string Source
		{
			get
			{
				return _source;
			}

			set
			{
				_source = value;
			}
		}

		internal Xceed.Drawing.Image InternalImage
		{
			get
			{
				return _internalImage;
			}

			set
			{
				_internalImage = value;
			}
		}

		internal bool KeepRatio
		{
			get
			{
				return _keepRatio;
			}

			set
			{
				_keepRatio = value;
			}
		}

		internal ImageCompressor Compressor
		{
			get
			{
				return _compressor;
			}

			set
			{
				_compressor = value;
			}
		}

		internal Xceed.Drawing.Color TransparentColor
		{
			get
			{
				return _transparentColor;
			}

			set
			{
				_transparentColor = value;
			}
		}

		internal bool Duplicate
		{
			get
			{
				return _duplicate;
			}

			set
			{
				_duplicate = value;
			}
		}


		//*** class Image: Block's members ***

		public override void Draw(Graphics graphics)
		{
			// The state is captured here and reassigned at the very end, after RestoreClip, so
			// settings changed while drawing do not carry over.
			GraphicsState graphicsState = graphics.State;

			Xceed.Drawing.PointF location = ClientToView(0.0F, 0.0F);
			float x = location.X;
			float y = location.Y;

			graphics.SaveClip(x, y, _width, _height);

			DrawBackground(graphics, x, y, _width, _height, _backColor);

			//Variation due to the borders and the paddings of the image.
			x += _borders.Left.Width / 2.0F + _paddings.Left;
			y += _borders.Top.Width / 2.0F + _paddings.Top;
			// The picture box is the block minus half of each border width and the padding on each
			// side; e.g. width 100 with borders of width 2 and paddings of 5 gives 100 - 1 - 1 - 5
			// - 5 = 88.
			float width = _width - _borders.Left.Width / 2.0F - _borders.Right.Width / 2.0F - _paddings.Left - _paddings.Right;
			float height = _height - _borders.Top.Width / 2.0F - _borders.Bottom.Width / 2.0F - _paddings.Top - _paddings.Bottom;

			if (_internalImage == null)
				_internalImage = Xceed.Drawing.Image.FromFile(_source);

			Xceed.Drawing.Image image = _internalImage;

			if (_duplicate == true)
				image = Xceed.Drawing.Image.Clone(_internalImage);

			if (_compressor == null)
				graphics.DrawImage(image, _defaultCompressor, x, y, width, height, _transparentColor);
			else
				graphics.DrawImage(image, _compressor, x, y, width, height, _transparentColor);

			// Borders use the untouched block origin and size, not the inset picture box.
			DrawBorders(graphics, location.X, location.Y, _width, _height, _borders);

			graphics.RestoreClip();

			graphics.State = graphicsState;
		}

		public override void Measure(Graphics graphics)
		{
			if (_internalImage == null)
				_internalImage = Xceed.Drawing.Image.FromFile(_source);

			//Resolution of the missing width and/or height.
			if (_widthIsFixed == true)
			{
				// A fixed width of zero means none was given, so the picture's own width is taken.
				if (_width == 0.0F)
					_width = (float) _internalImage.Width;
			}
			else
			{
				// A width without a percentage falls back to the picture width as well; any other
				// percentage leaves _width unchanged.
				if (_widthPercentage == 0.0F)
					_width = (float) _internalImage.Width;
			}

			// Only a zero height is computed; a height that is already set wins, even over
			// KeepRatio.
			if (_height == 0.0F)
			{
				// Keep the image's ratio into account when requested.
				if ((_keepRatio == true) && (_internalImage.Width != 0))
				{
					// The height follows the width in the picture's proportions; e.g. a 200 x 100
					// picture at width 300 gets 100 / 200 * 300 = 150. The zero-width check above
					// keeps this from dividing by zero.
					_height = (((float) _internalImage.Height / (float) _internalImage.Width) * _width);
				}
				else
					_height = (float) _internalImage.Height;
			}
		}
	}
}
