/*
 * Plays back a Windows metafile record by record, turning each drawing record into calls on an
 * ICallback. Playback reads an optional placeable header and the standard header, then walks the
 * records and converts logical coordinates through the current State into output coordinates,
 * offset by X and Y and sized by Scale. Created pens, brushes and fonts go into an object table
 * addressed by index, and SELECTOBJECT makes them current in the State. SAVEDC and RESTOREDC push
 * and pop copies of State in step with the callback's own SaveState and RestoreState. Stream and
 * Callback must be set before Playback.
 */
using System;
using Xceed.Drawing;

namespace Xceed.Pdf.Utils.WMF {

/// <exclude/>
internal class Metafile {

  /// <summary>
  /// Record function numbers are matched against the function word of each record in Playback;
  /// record kinds not listed here are skipped by jumping to the record's end.
  /// </summary>
  private const int _META_ARC = 0x0817;
  private const int _META_CHORD = 0x0830;
  private const int _META_CREATEBITMAP = 0x06FE;
  private const int _META_CREATEBITMAPINDIRECT = 0x02FD;
  private const int _META_CREATEBRUSHINDIRECT = 0x02FC;
  private const int _META_DIBCREATEPATTERNBRUSH = 0x0142;
  private const int _META_CREATEFONTINDIRECT = 0x02FB;
  private const int _META_CREATEPALETTE = 0x00F7;
  private const int _META_CREATEPATTERNBRUSH = 0x01F9;
  private const int _META_CREATEPENINDIRECT = 0x02FA;
  private const int _META_CREATEREGION = 0x06FF;
  private const int _META_DELETEOBJECT = 0x01F0;
  private const int _META_ELLIPSE = 0x0418;
  private const int _META_EXTTEXTOUT = 0x0A32;
  private const int _META_LINETO = 0x0213;
  private const int _META_MOVETO = 0x0214;
  private const int _META_PIE = 0x081A;
  private const int _META_POLYGON = 0x0324;
  private const int _META_POLYLINE = 0x0325;
  private const int _META_POLYPOLYGON = 0x0538;
  private const int _META_RECTANGLE = 0x041B;
  private const int _META_RESTOREDC = 0x0127;
  private const int _META_ROUNDRECT = 0x061C;
  private const int _META_SAVEDC = 0x001E;
  private const int _META_SELECTOBJECT = 0x012D;
  private const int _META_SETBKCOLOR = 0x0201;
  private const int _META_SETBKMODE = 0x0102;
  private const int _META_SETPIXEL = 0x041F;
  private const int _META_SETPOLYFILLMODE = 0x0106;
  private const int _META_SETTEXTALIGN = 0x012E;
  private const int _META_SETTEXTCHAREXTRA = 0x0108;
  private const int _META_SETTEXTCOLOR = 0x0209;
  private const int _META_OFFSETWINDOWORG = 0x020F;
  private const int _META_SETWINDOWEXT = 0x020C;
  private const int _META_SETWINDOWORG = 0x020B;
  private const int _META_STRETCHDIB = 0x0F43;
  private const int _META_TEXTOUT = 0x0521;

  private const int _TA_UPDATECP = 1;
  private const int _TA_RIGHT = 2;
  /// <summary>
  /// The TA_CENTER value (6) includes the TA_RIGHT bit (2), so DrawText must test for center first,
  /// or centered text would be treated as right-aligned.
  /// </summary>
  private const int _TA_CENTER = 6;
  /// <summary>
  /// These are ExtTextOut option bits; when either one is set, an 8-byte rectangle comes before the
  /// string.
  /// </summary>
  private const int _ETO_OPAQUE = 2;
  private const int _ETO_CLIPPED = 4;
  private const int _ALTERNATE = 1;
  private const int _OPAQUE = 2;

  private InputStream _stream;
  private ICallback _callback;
  private IFontMapper _fontMapper;
  private float _x;
  private float _y;
  /// <summary>
  /// Percentage applied to the derived scales; 100 keeps the natural size, and the setter ignores
  /// zero or negative values.
  /// </summary>
  private float _scale;

  /// <summary>
  /// Set once a placeable header or the first SETWINDOWEXT has fixed ScaleX and ScaleY, so later
  /// window extents no longer change those scales.
  /// </summary>
  private bool _measured;
  /// <summary>
  /// When true, DrawText draws whole strings even if per-character advances were read.
  /// </summary>
  private bool _ignoreDeltas;

  /// <summary>
  /// _state is the current drawing state; _states holds the saved copies pushed by SAVEDC.
  /// </summary>
  private State _state;
  private Xceed.Pdf.Utils.Collections.Stack _states;
  /// <summary>
  /// The object table, indexed the way the file numbers its objects; slots set to null by
  /// DELETEOBJECT are reused by the next created object.
  /// </summary>
  private Xceed.Pdf.Utils.Collections.Array _content;

  internal Metafile() {
    _stream = null;
    _callback = null;
    _fontMapper = null;
    _x = 0.0F;
    _y = 0.0F;
    _scale = 100.0F;
    _measured = false;
    _ignoreDeltas = false;
    // The state needs this back-reference because TranslateX and TranslateY read the metafile's X
    // and Y. The default font, brush and pen let drawing records work before any SELECTOBJECT.
    _state = new State();
    _state.Metafile = this;
    _state.Font = new Font();
    _state.Brush = new Brush();
    _state.Pen = new Pen();
    _states = new Xceed.Pdf.Utils.Collections.Stack();
    _content = new Xceed.Pdf.Utils.Collections.Array(50);
  }

  internal InputStream Stream {
    get {
      return _stream;
    }
    set {
      _stream = value;
    }
  }

  internal ICallback Callback {
    get {
      return _callback;
    }
    set {
      _callback = value;
    }
  }

  internal IFontMapper FontMapper {
    get {
      return _fontMapper;
    }
    set {
      _fontMapper = value;
    }
  }

  internal float X {
    get {
      return _x;
    }
    set {
      _x = value;
    }
  }

  internal float Y {
    get {
      return _y;
    }
    set {
      _y = value;
    }
  }

  internal float Scale {
    get {
      return _scale;
    }
    set {
      if (value > 0.0F) {
        _scale = value;
      }
    }
  }

  internal bool IgnoreDeltas {
    get {
      return _ignoreDeltas;
    }
    set {
      _ignoreDeltas = value;
    }
  }

  /// <summary>
  /// Reads from the current stream position to the end, so the stream must start at the metafile
  /// header. Playback ends quietly on a zero-sized placeable bounding box or units-per-inch value,
  /// or on a malformed record size.
  /// </summary>
  internal void Playback() {
    float left, top, right, bottom;
    float inch;
    float width, height;
    float x, y;
    int key;
    int recordOffset;
    int recordSize;
    int recordType;

    // This is an "Aldus Placeable Metafile".
    if (_stream.ReadUnsignedInt() == 0x9ac6cdd7) {
      // Skips the 2-byte handle; the bounding box and the units per inch follow it.
      _stream.Position += 2;
      left = _stream.ReadShort();
      top = _stream.ReadShort();
      right = _stream.ReadShort();
      bottom = _stream.ReadShort();
      width = right - left;
      height = bottom - top;
      inch = _stream.ReadShort();
      if (width == 0.0F || height == 0.0F || inch == 0.0F) {
        return;
      }
      _state.OffsetX = left;
      _state.OffsetY = top;
      _state.ExtentX = width;
      _state.ExtentY = height;
      // The scale maps the bounding-box extent to points. For a box of 0..1440 at 1440 units per
      // inch with Scale 100, ScaleX = 1440 / 1440 * 72 / 100 * 100 = 72, so TranslateX(1440) lands
      // 72 units right of X.
      _state.ScaleX = width / inch * 72.0F / 100.0F * _scale;
      _state.ScaleY = height / inch * 72.0F / 100.0F * _scale;
      _measured = true;
      // Skips the rest of the placeable header (6 bytes) and the first 4 bytes of the standard
      // header, which matches the 4 bytes the key check consumed when there is no placeable
      // header.
      _stream.Position += 10;
    }
    // Together with the 4 bytes already read, this lands just past the 18-byte standard header, at
    // the first record.
    _stream.Position += 14; // WmfFileHeader.
    while (_stream.Position < _stream.Length) {
      recordOffset = _stream.Position;
      recordSize = _stream.ReadInt();
      // Record sizes count 16-bit words and include the 4-byte size and the 2-byte function
      // fields, so 3 is the smallest valid record; a size that runs past the end of the stream
      // ends playback.
      if (recordSize < 3 || (long) recordSize * 2 > (long) _stream.Length - recordOffset) {
        break;
      }
      // recordType holds the offset just past this record, not a type: a record at offset 40 with
      // size 5 ends at 50. Handlers check their reads against this bound, and the loop jumps here
      // afterwards.
      recordType = recordOffset + (recordSize * 2);
      key = _stream.ReadShort();
      switch (key) {
      case _META_ARC :
        // Parameters are stored in reverse order, so the end point comes first; every coordinate
        // is converted to output space as soon as it is read.
        float endY = _state.TranslateY(_stream.ReadShort());
        float endX = _state.TranslateX(_stream.ReadShort());
        float startY = _state.TranslateY(_stream.ReadShort());
        float startX = _state.TranslateX(_stream.ReadShort());
        float y4 = _state.TranslateY(_stream.ReadShort());
        float x4 = _state.TranslateX(_stream.ReadShort());
        float y3 = _state.TranslateY(_stream.ReadShort());
        float x3 = _state.TranslateX(_stream.ReadShort());
        x = (x3 + x4) / 2.0F;
        y = (y3 + y4) / 2.0F;
        // Angles are measured from the center of the bounding box. The y difference is flipped
        // (center minus point) so that Utils.Angle sees y growing upward and returns
        // counterclockwise degrees.
        float angle1 = Utils.Angle(0.0F, 0.0F, startX - x, y - startY);
        float angle2 = Utils.Angle(0.0F, 0.0F, endX - x, y - endY);
        x = x3;
        y = y3;
        width = x4 - x3;
        height = y4 - y3;
        _callback.SelectPen(_state.Pen.InternalPen(_state));
        _callback.DrawArc(x, y, width, height, angle1, angle2);
        break;
      case _META_CHORD :
        startY = _state.TranslateY(_stream.ReadShort());
        startX = _state.TranslateX(_stream.ReadShort());
        endY = _state.TranslateY(_stream.ReadShort());
        endX = _state.TranslateX(_stream.ReadShort());
        y4 = _state.TranslateY(_stream.ReadShort());
        x4 = _state.TranslateX(_stream.ReadShort());
        y3 = _state.TranslateY(_stream.ReadShort());
        x3 = _state.TranslateX(_stream.ReadShort());
        x = (x3 + x4) / 2.0F;
        y = (y3 + y4) / 2.0F;
        // Here the first point read gives angle2 and the second gives angle1, the reverse of the
        // arc and pie cases.
        angle1 = Utils.Angle(0.0F, 0.0F, endX - x, y - endY);
        angle2 = Utils.Angle(0.0F, 0.0F, startX - x, y - startY);
        x = x3;
        y = y3;
        width = x4 - x3;
        height = y4 - y3;
        // Brushes built for a single record are disposed after the fill; a null brush is passed to
        // the callback as it is.
        Xceed.Drawing.Brush brush = _state.Brush.InternalBrush(_state);
        _callback.SelectBrush(brush);
        _callback.SelectPen(_state.Pen.InternalPen(_state));
        _callback.FillChord(x, y, width, height, angle1, angle2);
        if (brush != null) {
          brush.Dispose();
        }
        break;
      case _META_CREATEBITMAP :
        // Unsupported object kinds still take a table slot, so later SELECTOBJECT and DELETEOBJECT
        // indices stay aligned with the file's numbering.
        Add(new Object());
        break;
      case _META_CREATEBITMAPINDIRECT :
        Add(new Object());
        break;
      case _META_CREATEBRUSHINDIRECT :
        Brush indirectBrush = new Brush();
        indirectBrush.Load(_stream);
        Add(indirectBrush);
        break;
      case _META_DIBCREATEPATTERNBRUSH :
        Brush patternBrush = new Brush();
        patternBrush.Load(_stream);
        Add(patternBrush);
        break;
      case _META_CREATEFONTINDIRECT :
        Font font = new Font();
        font.Load(_stream);
        Add(font);
        break;
      case _META_CREATEPALETTE :
        Add(new Object());
        break;
      case _META_CREATEPATTERNBRUSH :
        Add(new Object());
        break;
      case _META_CREATEPENINDIRECT :
        Pen pen = new Pen();
        pen.Load(_stream);
        Add(pen);
        break;
      case _META_CREATEREGION :
        Add(new Object());
        break;
      case _META_DELETEOBJECT :
        Remove(_stream.ReadShort());
        break;
      case _META_ELLIPSE :
        startY = _state.TranslateY(_stream.ReadShort());
        startX = _state.TranslateX(_stream.ReadShort());
        y = _state.TranslateY(_stream.ReadShort());
        x = _state.TranslateX(_stream.ReadShort());
        width = startX - x;
        height = startY - y;
        Xceed.Drawing.Brush ellipseBrush = _state.Brush.InternalBrush(_state);
        _callback.SelectBrush(ellipseBrush);
        _callback.SelectPen(_state.Pen.InternalPen(_state));
        _callback.FillEllipse(x, y, width, height);
        if (ellipseBrush != null) {
          ellipseBrush.Dispose();
        }
        break;
      case _META_EXTTEXTOUT :
        float py = _stream.ReadShort();
        float px = _stream.ReadShort();
        // With TA_UPDATECP set, the stored current position, in logical units, replaces the
        // record's coordinates.
        if ((_state.TextAlignment & _TA_UPDATECP) == _TA_UPDATECP) {
          py = _state.Position.Y;
          px = _state.Position.X;
        }
        py = _state.TranslateY(py);
        px = _state.TranslateX(px);
        int charCount = _stream.ReadShort();
        if ((_stream.ReadShort() & (_ETO_OPAQUE | _ETO_CLIPPED)) != 0) {
          _stream.Position += 8; // WmfRect16.
        }
        // Rejects a negative count or a string longer than what remains in the record.
        if (!Fits(charCount, 1, recordType)) {
          break;
        }
        byte[] buffer = new byte[charCount];
        for (int i = 0; i < charCount; i++) {
          buffer[i] = _stream.ReadByte();
        }
        // The string is padded to an even byte count: 5 characters give (6 & ~1) - 5 = 1 byte of
        // padding, and 4 characters give 0.
        int padding = (((charCount + 1) & ~1) - charCount);
        _stream.Position += padding;
        int[] dx = null;
        // Per-character advances are optional; they are read only when bytes remain in the record
        // and a full array of charCount 16-bit values fits.
        if (_stream.Position < recordType && Fits(charCount, 2, recordType)) {
          dx = new int[charCount];
          for (int i = 0; i < charCount; i++) {
            dx[i] = _stream.ReadShort();
          }
        }
        DrawText(px, py, buffer, charCount, dx);
        break;
      case _META_LINETO  :
        int lineY = _stream.ReadShort();
        int lineX = _stream.ReadShort();
        // The line runs from the current position to the new point. The position is stored
        // untranslated, so later records translate it with whatever state is then in effect.
        y3 = _state.TranslateY(_state.Position.Y);
        x3 = _state.TranslateX(_state.Position.X);
        y4 = _state.TranslateY(lineY);
        x4 = _state.TranslateX(lineX);
        _callback.SelectPen(_state.Pen.InternalPen(_state));
        _callback.DrawLine(x3, y3, x4, y4);
        _state.Position = new PointF(lineX, lineY);
        break;
      case _META_MOVETO :
        py = _stream.ReadShort();
        px = _stream.ReadShort();
        _state.Position = new PointF(px, py);
        break;
      case _META_PIE :
        endY = _state.TranslateY(_stream.ReadShort());
        endX = _state.TranslateX(_stream.ReadShort());
        startY = _state.TranslateY(_stream.ReadShort());
        startX = _state.TranslateX(_stream.ReadShort());
        y4 = _state.TranslateY(_stream.ReadShort());
        x4 = _state.TranslateX(_stream.ReadShort());
        y3 = _state.TranslateY(_stream.ReadShort());
        x3 = _state.TranslateX(_stream.ReadShort());
        x = (x3 + x4) / 2.0F;
        y = (y3 + y4) / 2.0F;
        angle1 = Utils.Angle(0.0F, 0.0F, startX - x, y - startY);
        angle2 = Utils.Angle(0.0F, 0.0F, endX - x, y - endY);
        x = x3;
        y = y3;
        width = x4 - x3;
        height = y4 - y3;
        Xceed.Drawing.Brush pieBrush = _state.Brush.InternalBrush(_state);
        _callback.SelectBrush(pieBrush);
        _callback.SelectPen(_state.Pen.InternalPen(_state));
        _callback.FillArc(x, y, width, height, angle1, angle2);
        if (pieBrush != null) {
          pieBrush.Dispose();
        }
        break;
      case _META_POLYGON :
        int numSegs = _stream.ReadShort();
        // Each point takes 4 bytes (two 16-bit values), so numSegs * 4 must fit in the rest of the
        // record.
        if (!Fits(numSegs, 4, recordType)) {
          break;
        }
        PointF[] points = new PointF[numSegs];
        for (int i = 0; i < numSegs; i++) {
          int pointX = _stream.ReadShort();
          float pointY = _stream.ReadShort();
          if (i == 0) {
            _state.Position = new PointF(pointX, pointY);
          }
          points[i].X = _state.TranslateX(pointX);
          points[i].Y = _state.TranslateY(pointY);
        }
        Xceed.Drawing.Brush polygonBrush = _state.Brush.InternalBrush(_state);
        _callback.SelectBrush(polygonBrush);
        _callback.SelectPen(_state.Pen.InternalPen(_state));
        _callback.FillPolygon(points);
        if (polygonBrush != null) {
          polygonBrush.Dispose();
        }
        break;
      case _META_POLYLINE :
        int n = _stream.ReadShort();
        if (!Fits(n, 4, recordType)) {
          break;
        }
        PointF[] pts = new PointF[n];
        for (int i = 0; i < n; i++) {
          int pointX = _stream.ReadShort();
          int pointY = _stream.ReadShort();
          // Unlike the polygon cases, the last vertex becomes the current position.
          if (i == (n - 1)) {
            _state.Position = new PointF(pointX, pointY);
          }
          pts[i].X = _state.TranslateX(pointX);
          pts[i].Y = _state.TranslateY(pointY);
        }
        _callback.SelectPen(_state.Pen.InternalPen(_state));
        _callback.DrawLines(pts);
        break;
      case _META_POLYPOLYGON :
        numSegs = _stream.ReadShort();
        if (!Fits(numSegs, 2, recordType)) {
          break;
        }
        int[] counts = new int[numSegs];
        // The point total is summed in a long so a large sum cannot overflow before it is checked
        // against the remaining record bytes; any negative count rejects the whole record.
        long total = 0;
        bool valid = true;
        for (int i = 0; i < numSegs; i++) {
          counts[i] = _stream.ReadShort();
          if (counts[i] < 0) {
            valid = false;
          }
          else {
            total += counts[i];
          }
        }
        if (!valid || total * 4 > (long) recordType - _stream.Position) {
          break;
        }
        Xceed.Pdf.Utils.Collections.Array seg = new Xceed.Pdf.Utils.Collections.Array();
        for (int i = 0; i < numSegs; i++) {
          n = counts[i];
          points = new PointF[n];
          for (int j = 0; j < n; j++) {
            int pointX = _stream.ReadShort();
            float pointY = _stream.ReadShort();
            if (j == 0) {
              _state.Position = new PointF(pointX, pointY);
            }
            points[j].X = _state.TranslateX(pointX);
            points[j].Y = _state.TranslateY(pointY);
          }
          seg.Add(points);
        }
        Xceed.Drawing.Brush pathBrush = _state.Brush.InternalBrush(_state);
        _callback.SelectBrush(pathBrush);
        _callback.SelectPen(_state.Pen.InternalPen(_state));
        // The points are already in output space, so the path is filled with a zero offset, one
        // polygon for each entry of seg.
        _callback.FillPath(0, 0, seg);
        if (pathBrush != null) {
          pathBrush.Dispose();
        }
        break;
      case _META_RECTANGLE :
        bottom = _state.TranslateY(_stream.ReadShort());
        right = _state.TranslateX(_stream.ReadShort());
        top = _state.TranslateY(_stream.ReadShort());
        left = _state.TranslateX(_stream.ReadShort());
        x = left;
        y = top;
        width = right - left;
        height = bottom - top;
        Xceed.Drawing.Brush rectangleBrush = _state.Brush.InternalBrush(_state);
        _callback.SelectBrush(rectangleBrush);
        _callback.SelectPen(_state.Pen.InternalPen(_state));
        _callback.FillRectangle(x, y, width, height);
        if (rectangleBrush != null) {
          rectangleBrush.Dispose();
        }
        break;
      case _META_RESTOREDC :
        int nSavedDC = _stream.ReadShort();
        int count = 0;
        // A negative argument pops that many saved states, capped at the stack size; a
        // non-negative one restores to that absolute depth. With 3 saved states, -1 pops 1, 1 pops
        // 2, and 5 pops none.
        if (nSavedDC < 0) {
          count = Math.Min(-nSavedDC, _states.Size);
        }
        else {
          count = Math.Max(_states.Size - nSavedDC, 0);
        }
        if (count == 0) {
          break;
        }
        for (int i = 0; i < count; i++) {
          // Each pop is paired with a callback restore, mirroring the SaveState done for SAVEDC.
          _callback.RestoreState();
          _state = (State) _states.Pop();
        }
        break;
      case _META_ROUNDRECT :
        // Corner sizes are lengths, so they are scaled without the window origin or the X/Y
        // offset.
        float cornerHeight = _stream.ReadShort() * _state.ScaleY /_state.ExtentY;
        float cornerWidth = _stream.ReadShort() * _state.ScaleX / _state.ExtentX;
        bottom = _state.TranslateY(_stream.ReadShort());
        right = _state.TranslateX(_stream.ReadShort());
        top = _state.TranslateY(_stream.ReadShort());
        left = _state.TranslateX(_stream.ReadShort());
        x = left;
        y = top;
        width = right - left;
        height = bottom - top;
        Xceed.Drawing.Brush roundRectBrush = _state.Brush.InternalBrush(_state);
        _callback.SelectBrush(roundRectBrush);
        _callback.SelectPen(_state.Pen.InternalPen(_state));
        _callback.FillRoundRect(x, y, width, height, cornerWidth, cornerHeight);
        if (roundRectBrush != null) {
          roundRectBrush.Dispose();
        }
        break;
      case _META_SAVEDC :
        _callback.SaveState();
        // Pushes a copy of the current state; the Value setter copies the fields, while the Font,
        // Brush and Pen objects stay shared by reference.
        State state = new State();
        state.Value = _state;
        _states.Push(state);
        break;
      case _META_SELECTOBJECT :
        Select(_stream.ReadShort());
        break;
      case _META_SETBKCOLOR :
        _state.BackColor = _stream.ReadColor();
        break;
      case _META_SETBKMODE :
        _state.BackMode = _stream.ReadShort();
        break;
      case _META_SETPIXEL :
        Xceed.Drawing.Color color = _stream.ReadColor();
        py = _stream.ReadShort();
        px = _stream.ReadShort();
        _state.Position = new PointF(px, py);
        py = _state.TranslateY(py);
        px = _state.TranslateX(px);
        Xceed.Drawing.Brush pixelBrush = new SolidBrush(color);
        _callback.SelectBrush(pixelBrush);
        _callback.SelectPen(new Xceed.Drawing.Pen(color));
        // A pixel is drawn as a half-unit square in output space, filled and outlined in its
        // color.
        _callback.FillRectangle(px, py, 0.5F, 0.5F);
        if (pixelBrush != null) {
          pixelBrush.Dispose();
        }
        break;
      case _META_SETPOLYFILLMODE :
        // Any mode other than alternate is passed as non-alternate filling.
        if (_stream.ReadShort() == _ALTERNATE) {
          _callback.AlternateFill(true);
        }
        else {
          _callback.AlternateFill(false);
        }
        break;
      case _META_SETTEXTALIGN :
        _state.TextAlignment = _stream.ReadShort();
        break;
      case _META_SETTEXTCHAREXTRA :
        _state.CharacterExtra = _stream.ReadShort();
        break;
      case _META_SETTEXTCOLOR :
        _state.TextColor = _stream.ReadColor();
        break;
      case _META_OFFSETWINDOWORG :
        // Moves the window origin by the given deltas, reading y first as stored.
        _state.OffsetY += _stream.ReadShort();
        _state.OffsetX += _stream.ReadShort();
        break;
      case _META_SETWINDOWEXT :
        _state.ExtentY = _stream.ReadShort();
        _state.ExtentX = _stream.ReadShort();
        // Only the first extent fixes the scales, and only when no placeable header did. With
        // Scale 100, ScaleX equals that first extent, so one logical unit maps to one output unit.
        // A later extent of half that size then doubles the size of each unit.
        if (_measured == false) {
          _state.ScaleX = _state.ExtentX / 100.0F * _scale;
          _state.ScaleY = _state.ExtentY / 100.0F * _scale;
          _measured = true;
        }
        break;
      case _META_SETWINDOWORG :
        _state.OffsetY = _stream.ReadShort();
        _state.OffsetX = _stream.ReadShort();
        break;
      case _META_STRETCHDIB :
        // Skips the 14 bytes that come before the destination size and position; the bitmap
        // follows those fields.
        _stream.Position += 14;
        height = _stream.ReadShort();
        width = _stream.ReadShort();
        float vOffset = _stream.ReadShort();
        float hOffset = _stream.ReadShort();
        // Destination width and height are lengths, scaled like corner sizes, without any offset.
        height = height * _state.ScaleY / _state.ExtentY;
        width = width * _state.ScaleX / _state.ExtentX;
        vOffset = _state.TranslateY(vOffset);
        hOffset = _state.TranslateX(hOffset);
        Bitmap bitmap = new Bitmap();
        bitmap.Load(_stream);
        _callback.DrawImage(Xceed.Drawing.Image.FromBitmap(bitmap.InternalBitmap), hOffset, vOffset, width, height);
        break;
      case _META_TEXTOUT :
        // Unlike ExtTextOut, TextOut stores the string before its coordinates.
        charCount = _stream.ReadShort();
        if (!Fits(charCount, 1, recordType)) {
          break;
        }
        buffer = new byte[charCount];
        for (int i = 0; i < charCount; i++) {
          buffer[i] = _stream.ReadByte();
        }
        padding = (((charCount + 1) & ~1) - charCount);
        _stream.Position += padding;
        py = _stream.ReadShort();
        px = _stream.ReadShort();
        if ((_state.TextAlignment & _TA_UPDATECP) == _TA_UPDATECP) {
          py = _state.Position.Y;
          px = _state.Position.X;
        }
        py = _state.TranslateY(py);
        px = _state.TranslateX(px);
        DrawText(px, py, buffer, charCount, null);
        break;
      }
      // Jumping to the computed end keeps the stream aligned even when a handler stopped early or
      // the record kind is unhandled.
      _stream.Position = recordType;
    }
  }

  /// <summary>
  /// Checks that count items of size bytes fit between the current position and end, using long
  /// arithmetic so a large count cannot overflow; a negative count fails. For count 10 and size 4,
  /// 40 bytes must remain.
  /// </summary>
  private bool Fits(int count, int size, int end) {
    return count >= 0 && (long) count * size <= (long) end - _stream.Position;
  }

  /// <summary>
  /// Stores obj in the lowest free slot of the object table, or appends it when no slot is free:
  /// with slots [pen, null, font], a new brush goes to index 1.
  /// </summary>
  private void Add(Object obj) {
    int index = 0;
    int count = _content.Size;
    bool found = false;
    while (found == false && index < count) {
      if (_content[index] == null) {
        found = true;
      }
      else {
        index++;
      }
    }
    if (found) {
      _content[index] = obj;
    }
    else {
      _content.Add(obj);
    }
  }

  /// <summary>
  /// Frees a slot for reuse by Add; indices outside the table are ignored, and the object currently
  /// selected in the state is left as it is.
  /// </summary>
  private void Remove(int index) {
    if (index >= 0 && index < _content.Size) {
        _content[index] = null;
    }
  }

  /// <summary>
  /// Makes the object at index current in the state; empty slots and placeholder objects of the
  /// default type change nothing.
  /// </summary>
  private void Select(int index) {
    if (index >= 0 && index < _content.Size) {
      Object obj = (Object) _content[index];
      if (obj == null) {
        return;
      }
      switch (obj.Type) {
      case ObjectType.Font :
        _state.Font = (Font) obj;
        break;
      case ObjectType.Brush :
        _state.Brush = (Brush) obj;
        break;
      case ObjectType.Pen :
        _state.Pen = (Pen) obj;
        break;
      }
    }
  }

  /// <summary>
  /// Draws count bytes of text at an output-space point. It applies the state's font, charset,
  /// alignment, background mode, rotation and optional per-character advances, then disposes the
  /// font and brush it created.
  /// </summary>
  private void DrawText(float x, float y, byte[] buffer, int count, int[] dx) {
    Xceed.Drawing.Font font = _state.Font.InternalFont(_state);
    _callback.SelectFont(font);
    // Charsets not listed keep code page 0; in that case each byte becomes the char with the same
    // numeric value.
    int codePage = 0;
    switch (_state.Font.Charset) {
    case 161 : // Greek.
      codePage = 1253; // Windows 1253 - Greek.
      break;
    case 162 : // Turkish.
    case 163 : // Vietnamese.
      codePage = 1254; // Windows 1254 - Turkish.
      break;
    case 177 : // Hebrew.
      codePage = 1255; // Windows 1255 - Hebrew.
      break;
    case 178 : // Arabic.
      codePage = 1256; // Windows 1256 - Arabic.
      break;
    case 179 :
      codePage = 710;
      break;
    case 186 : // Baltic.
      codePage = 1257; // Windows 1257 - Baltic.
      break;
    case 204 : // Russian.
      codePage = 1251; // Windows 1251 - Cyrillic.
      break;
    case 238 : // Eastern European.
      codePage = 1250; // Windows 1250 - Central European.
      break;
    case 254 :
      codePage = 437; // PC 437 - OEM US.
      break;
    }
    char[] text = null;
    if (codePage != 0) {
      text = System.Text.Encoding.GetEncoding(codePage).GetString(buffer).ToCharArray();
    }
    else {
      text = new char[count];
      for (int i = 0; i < count; i++) {
        text[i] = (char) buffer[i];
      }
    }
    // Extra character spacing is a length in logical units, scaled by ScaleX over ExtentX like
    // other horizontal lengths.
    _callback.CharSpacing(_state.CharacterExtra * _state.ScaleX / _state.ExtentX);
    int alignment = _state.TextAlignment;
    float width = _callback.StringWidth(text, count);
    float height, ascent, descent;
    _callback.FontMetrics(out height, out ascent, out descent);
    // Centered text shifts left by half the measured width, so a width of 40 moves x back by 20;
    // right alignment moves it back by the full width.
    if ((alignment & _TA_CENTER) == _TA_CENTER) {
      x -= (float) (width / 2.0);
    }
    else if ((alignment & _TA_RIGHT) == _TA_RIGHT) {
      x -= width;
    }
    // The rotation below pivots at y + ascent, which is the y value before this subtraction.
    y -= ascent;

    Xceed.Drawing.Brush brush = null;
    Xceed.Drawing.Pen pen = null;

    // normalize the angle
    float angle = _state.Font.Angle;
    // Brings the angle into [0, 360): 450 becomes 90 and -90 becomes 270, so a result of zero
    // means the text is not rotated.
    while (angle > 0.0f) {
      angle -= 360.0f;
    }
    while (angle < 0.0f) {
      angle += 360.0f;
    }

    // In opaque mode, a background rectangle with the text's width and the font height is filled
    // first, using a transparent pen and the same rotation as the text.
    if (_state.BackMode == _OPAQUE) {
      brush = new Xceed.Drawing.SolidBrush(_state.BackColor);
      _callback.SelectBrush(brush);
      pen = new Xceed.Drawing.Pen(Xceed.Drawing.Color.Transparent);
      _callback.SelectPen(pen);
      if (angle == 0.0f) {
        _callback.FillRectangle(x, y, width, height);
      }
      else {
        _callback.SaveState();
        _callback.RotateAxes(x, y + ascent, angle);
        _callback.FillRectangle(x, y, width, height);
        _callback.RestoreState();
      }
      if (brush != null) {
        brush.Dispose();
      }
    }

    // The text brush replaces the background brush, which was already disposed, so the final
    // dispose handles only this one.
    brush = new Xceed.Drawing.SolidBrush(_state.TextColor);
    _callback.SelectBrush(brush);

    bool underline = false;
    unchecked
    {
      if (((int) font.Style & (int) FontStyle.Underline) == (int) FontStyle.Underline) {
        underline = true;
      }
    }

    // The whole string is drawn in one call when advances are ignored or absent, or when the text
    // is rotated; rotated text is drawn inside a saved state with rotated axes.
    if (_ignoreDeltas == true || dx == null || angle != 0.0f) {
      if (angle == 0.0f) {
        if (underline) {
          _callback.StartUnderline();
        }
        _callback.DrawString(x, y, text, count);
        if (underline) {
          _callback.EndUnderline();
        }
      }
      else {
        _callback.SaveState();
        _callback.RotateAxes(x, y + ascent, angle);
        if (underline) {
          _callback.StartUnderline();
        }
        _callback.DrawString(x, y, text, count);
        if (underline) {
          _callback.EndUnderline();
        }
        _callback.RestoreState();
      }
    }
    else {
      if (underline) {
        _callback.StartUnderline();
      }
      char[] ch = new char[1];
      float deltaWidth = 0.0F;
      // Each character is placed at the sum of the scaled advances of the characters before it.
      // With advances of 10 and 10 and a ScaleX/ExtentX ratio of 0.05, the second character sits
      // 0.5 to the right of x.
      for (int i = 0; i < count; i++) {
        ch[0] = text[i];
        _callback.DrawString(x + deltaWidth, y, ch, 1);
        deltaWidth += dx[i] * _state.ScaleX / _state.ExtentX;
      }
      if (underline) {
        _callback.EndUnderline();
      }
    }
    if (font != null) {
      font.Dispose();
    }
    if (brush != null) {
      brush.Dispose();
    }
  }
}
}
