/*
 * Holds a metafile pen's style, width and color, read from its creation record, and turns it into
 * a drawing pen scaled to output space.
 */
using System;
using Xceed.Drawing;

namespace Xceed.Pdf.Utils.WMF {

/// <exclude/>
internal class Pen: Object {

  private const int _PS_SOLID = 0;
  private const int _PS_DASH = 1;
  private const int _PS_DOT = 2;
  private const int _PS_DASHDOT = 3;
  private const int _PS_DASHDOTDOT = 4;
  private const int _PS_NULL = 5;

  private int _style;
  private float _width;
  private Xceed.Drawing.Color _color;

  internal Pen() {
    _type = ObjectType.Pen;
    _style = _PS_SOLID;
    _width = 0.0F;
    _color = Xceed.Drawing.Color.Black;
  }

  internal int Style {
    get {
      return _style;
    }
    set {
      _style = value;
    }
  }

  internal float Width {
    get {
      return _width;
    }
    set {
      _width = value;
    }
  }

  internal Xceed.Drawing.Color Color {
    get {
      return _color;
    }
    set {
      _color = value;
    }
  }

  internal override void Load(InputStream stream) {
    _style = stream.ReadShort();
    // Only the x part of the width is kept; the 2 bytes skipped next are not used.
    _width = stream.ReadShort();
    stream.Position += 2;
    _color = stream.ReadColor();
  }

  internal Xceed.Drawing.Pen InternalPen(State state) {
    // A null-style pen yields null, which callers pass to the callback as it is.
    if (_style == _PS_NULL) {
      return null;
    }
    // Width is scaled like other horizontal lengths and clamped to at least 0.01 so zero-width
    // pens still draw; width 20 with ScaleX 72 and ExtentX 1440 gives 1.0.
    float widthF = Math.Abs((float) _width * state.ScaleX / state.ExtentX);
   if (widthF < 0.01)
      widthF = 0.01f;
    Xceed.Drawing.Pen pen = new Xceed.Drawing.Pen(_color,widthF);
    switch (_style) {
    case _PS_SOLID:
      pen.DashStyle = Xceed.Drawing.DashStyle.Solid;
      break;
    case _PS_DASH:
      pen.DashStyle = Xceed.Drawing.DashStyle.Dash;
      break;
    case _PS_DOT:
      pen.DashStyle = Xceed.Drawing.DashStyle.Dot;
      break;
    case _PS_DASHDOT:
      pen.DashStyle = Xceed.Drawing.DashStyle.DashDot;
      break;
    case _PS_DASHDOTDOT:
      pen.DashStyle = Xceed.Drawing.DashStyle.DashDotDot;
      break;
    }
    return pen;
  }
}
}
