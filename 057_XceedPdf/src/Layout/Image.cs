/*
 * Picture block that loads its bitmap from the Source file path on the first Measure or Draw,
 * unless InternalImage was already supplied. Measure falls back to the natural pixel size, or to a
 * ratio-preserving height, for whatever layout has not set. Draw places the picture inside the
 * borders and padding, passing it through the chosen compressor or the default one.
 */
namespace Xceed.Pdf.Layout
{
  using System.Drawing;

  using Xceed.Pdf.Utils;

  public class Image : Block
  {
    #region Constructors and destructor

    // cannot be inherited
    internal Image() : base()
    {
      _source = null;
      _internalImage = null;
      _keepRatio = false;
      _compressor = null;
      // This default is used whenever Compressor is null at draw time.
      _defaultCompressor = new JPEGImageCompressor(75);
      _transparentColor = Color.Transparent;
      _duplicate = false;
    }

    #endregion Constructors and destructor

    #region Properties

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

    internal System.Drawing.Image InternalImage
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

    internal Color TransparentColor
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

    // permet d'utiliser la même image dans plusieurs endroits en évitant ainsi
    // "object currently in use elsewhere" si on essayait de l'utiliser dans plusieurs endroits en même temps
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

    #endregion Properties
    #region Methods

    public override void Draw( Graphics graphics )
    {
      float left, top, width, height;

      GraphicsState savedState = graphics.State;
      PointF viewPosition = this.ClientToView(0, 0);
      left = viewPosition.X;
      top = viewPosition.Y;

      graphics.SaveClip(left, top, _width, _height);
      Block.DrawBackground(graphics, left, top, _width, _height, _backColor);
      
      // The picture fills the inner box: half of each border width plus the padding is taken off
      // every side, while the background and borders still use the outer box.
      left += _borders.Left.Width / 2 + _paddings.Left;
      top += _borders.Top.Width / 2 + _paddings.Top;
      width = _width - _borders.Left.Width / 2 - _borders.Right.Width / 2 - _paddings.Left - _paddings.Right;
      height = _height - _borders.Top.Width / 2 - _borders.Bottom.Width / 2 - _paddings.Top - _paddings.Bottom;
      
      if (_internalImage == null)
        _internalImage = System.Drawing.Image.FromFile(_source);

      System.Drawing.Image image = _internalImage;

      // With Duplicate set, each draw works on a fresh Clone of the loaded bitmap rather than on
      // the shared instance.
      if( this._duplicate )
        image = (System.Drawing.Image)_internalImage.Clone();
      
      if (_compressor == null)
        graphics.DrawImage(image, _defaultCompressor, left, top, width, height, _transparentColor);
      else
        graphics.DrawImage(image, _compressor, left, top, width, height, _transparentColor);

      Block.DrawBorders( graphics, viewPosition.X, viewPosition.Y, _width, _height, _borders );
      graphics.RestoreClip();
      graphics.State = savedState;
    }

    /// <summary>
    /// A fixed width of 0, or an unfixed block with WidthPercentage 0, takes the bitmap's pixel
    /// width; otherwise the width already assigned is kept. Height is recomputed only while it is
    /// 0.
    /// </summary>
    public override void Measure(Graphics graphics)
    {
      if (_internalImage == null)
        _internalImage = System.Drawing.Image.FromFile(_source);

      if (_widthIsFixed)
      {
        if (_width == 0)
          _width = _internalImage.Width;
      }
      else
      {
        if (_widthPercentage == 0)
          _width = _internalImage.Width;
      }

      if (_height == 0)
      {
        // Example: a 400 by 300 bitmap at width 200 with KeepRatio gives a height of 300 / 400 *
        // 200 = 150. The float cast avoids integer division, and a bitmap width of zero falls back
        // to the pixel height.
        if (_keepRatio && _internalImage.Width != 0)
          _height = (float)_internalImage.Height / _internalImage.Width * _width;
        else
          _height = _internalImage.Height;
      }
    }

    #endregion Methods

    #region Members

    private string _source;
    private System.Drawing.Image _internalImage;
    private bool _keepRatio;
    private ImageCompressor _compressor;
    private ImageCompressor _defaultCompressor;
    private Color _transparentColor;
    private bool _duplicate; 

    #endregion Members
  }
}
