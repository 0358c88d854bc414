/*
 * Carries the current drawing state during metafile playback: the selected objects, the current
 * position, the text settings and the mapping from logical to output coordinates. Value copies
 * another state field by field, which SAVEDC uses to push snapshots. TranslateX and TranslateY map
 * logical values using the window origin, extent and scale, plus the owning metafile's X and Y.
 */
using Xceed.Drawing;

namespace Xceed.Pdf.Utils.WMF {
/// <exclude/>
internal class State {

  private const int _OPAQUE = 2;

  private Metafile _metafile;
  private Font _font;
  private Brush _brush;
  private Pen _pen;
  /// <summary>
  /// The current position is kept in logical units and translated only when it is used.
  /// </summary>
  private PointF _position;
  private Xceed.Drawing.Color _textColor;
  private Xceed.Drawing.Color _backColor;
  private int _backMode;
  private int _textAlignment;
  private int _characterExtra;
  private float _offsetX;
  private float _offsetY;
  /// <summary>
  /// Extents and scales start at 1, so until they are set, translation only subtracts the origin
  /// and adds the metafile offset.
  /// </summary>
  private float _extentX;
  private float _extentY;
  private float _scaleX;
  private float _scaleY;

  internal State() {
    _metafile = null;
    _font = null;
    _brush = null;
    _pen = null;
    _position = new PointF(0.0F, 0.0F);
    _textColor = Xceed.Drawing.Color.Black;
    _backColor = Xceed.Drawing.Color.White;
    _backMode = _OPAQUE;
    _textAlignment = 0;
    _characterExtra = 0;
    _offsetX = 0.0F;
    _offsetY = 0.0F;
    _extentX = 1.0F;
    _extentY = 1.0F;
    _scaleX = 1.0F;
    _scaleY = 1.0F;
  }

  internal Metafile Metafile {
    get {
      return _metafile;
    }
    set {
      _metafile = value;
    }
  }

  internal Font Font {
    get {
      return _font;
    }
    set {
      _font = value;
    }
  }

  internal Brush Brush {
    get {
      return _brush;
    }
    set {
      _brush = value;
    }
  }

  internal Pen Pen {
    get {
      return _pen;
    }
    set {
      _pen = value;
    }
  }

  internal PointF Position {
    get {
      return _position;
    }
    set {
      _position = value;
    }
  }

  internal Xceed.Drawing.Color TextColor {
    get {
      return _textColor;
    }
    set {
      _textColor = value;
    }
  }

  internal Xceed.Drawing.Color BackColor {
    get {
      return _backColor;
    }
    set {
      _backColor = value;
    }
  }

  internal int BackMode {
    get {
      return _backMode;
    }
    set {
      _backMode = value;
    }
  }

  internal int TextAlignment {
    get {
      return _textAlignment;
    }
    set {
      _textAlignment = value;
    }
  }

  internal int CharacterExtra {
    get {
      return _characterExtra;
    }
    set {
      _characterExtra = value;
    }
  }

  internal float OffsetX {
    get {
      return _offsetX;
    }
    set {
      _offsetX = value;
    }
  }

  internal float OffsetY {
    get {
      return _offsetY;
    }
    set {
      _offsetY = value;
    }
  }

  internal float ExtentX {
    get {
      return _extentX;
    }
    set {
      _extentX = value;
    }
  }

  internal float ExtentY {
    get {
      return _extentY;
    }
    set {
      _extentY = value;
    }
  }

  internal float ScaleX {
    get {
      return _scaleX;
    }
    set {
      _scaleX = value;
    }
  }

  internal float ScaleY {
    get {
      return _scaleY;
    }
    set {
      _scaleY = value;
    }
  }

  /// <summary>
  /// The getter returns this object itself. The setter copies every field from value, with Font,
  /// Brush, Pen and Metafile copied as references, so saved and current states share those objects;
  /// a null value changes nothing.
  /// </summary>
  internal State Value {
    get {
      return this;
    }
    set {
      if (value != null) {
        _metafile = value.Metafile;
        _font = value.Font;
        _brush = value.Brush;
        _pen = value.Pen;
        _position = value.Position;
        _textColor = value.TextColor;
        _backColor = value.BackColor;
        _backMode = value.BackMode;
        _textAlignment = value.TextAlignment;
        _characterExtra = value.CharacterExtra;
        _offsetX = value.OffsetX;
        _offsetY = value.OffsetY;
        _extentX = value.ExtentX;
        _extentY = value.ExtentY;
        _scaleX = value.ScaleX;
        _scaleY = value.ScaleY;
      }
    }
  }

  /// <summary>
  /// Maps a logical x to output space: with offset 0, ScaleX 72, ExtentX 1440 and a metafile X of
  /// 10, a value of 720 gives 10 + 720 * 72 / 1440 = 46. Metafile must be set first.
  /// </summary>
  internal float TranslateX(float value) {
    return _metafile.X + (value - _offsetX) * _scaleX / _extentX;
  }

  /// <summary>
  /// Applies the same mapping to y, using the vertical origin, scale and extent.
  /// </summary>
  internal float TranslateY(float value) {
    return _metafile.Y + (value - _offsetY) * _scaleY / _extentY;
  }
}
}
