/*
 * Groups the numeric codes that the metafile reader compares with record fields. They sit in
 * nested classes by kind, so a record value can be matched by name instead of by a bare literal.
 */
namespace Xceed.Pdf.Utils.WMF
{
  internal class Defs
  {
    internal const uint PlaceableKey = 0x9AC6CDD7;
    /// <summary>
    /// Font.Load compares the weight with the literal 600, the same value, and sets Bold at or
    /// above it.
    /// </summary>
    internal const int BoldThreshold = 600;

    internal class PenStyle
    {
      internal const int Solid = 0;
      internal const int Dash = 1;
      internal const int Dot = 2;
      internal const int DashDot = 3;
      internal const int DashDotDot = 4;
      internal const int Null = 5;
    }

    internal class BrushStyle
    {
      /// <summary>
      /// Brush.Load switches on the literals 0 to 5, which equal these values. Styles 6, 7 and 8
      /// reach its default case and read nothing more.
      /// </summary>
      internal const int Solid = 0;
      internal const int Null = 1;
      internal const int Hatched = 2;
      internal const int Pattern = 3;
      internal const int Indexed = 4;
      internal const int DIBPattern = 5;
      internal const int DIBPatternPt = 6;
      internal const int Pattern8x8 = 7;
      internal const int DIBPattern8x8 = 8;
    }

    internal class HatchStyle
    {
      internal const int Horizontal = 0;
      internal const int Vertical = 1;
      internal const int ForwardDiagonal = 2;
      internal const int BackwardDiagonal = 3;
      internal const int Cross = 4;
      internal const int DiagonalCross = 5;
    }

    internal class FillMode
    {
      /// <summary>
      /// Only 1 and 2 are defined, so 0 or any other value matches neither mode.
      /// </summary>
      internal const int Alternate = 1;
      internal const int Winding = 2;
    }

    internal class BackMode
    {
      internal const int Transparent = 1;
      internal const int Opaque = 2;
    }

    internal class TextOut
    {
      /// <summary>
      /// The values are separate single bits, so each can be tested with a bitwise AND on a
      /// combined options value.
      /// </summary>
      internal const int Opaque = 2;
      internal const int Clipped = 4;

    }

    internal class TextAlignment
    {
      internal const int Position = 1;
      internal const int Right = 2;
      /// <summary>
      /// 6 contains the Right bit (6 &amp; 2 == 2), so a bitwise test for Right also matches
      /// Center; testing Center first tells the two apart.
      /// </summary>
      internal const int Center = 6;

    }

    internal class FontCharset
    {
      /// <summary>
      /// Every value is below 256 and so fits Font.Charset, which is a byte read from a single
      /// stream byte.
      /// </summary>
      internal const int Greek = 161;
      internal const int Turkish = 162;
      internal const int Hebrew = 177;
      internal const int Arabic = 178;
      internal const int Baltic = 186;
      internal const int Russian = 204;
      internal const int EasternEuropean = 238;
      internal const int EasternPC437 = 254;
    }

    internal class Function
    {
      /// <summary>
      /// Each function number fits in 16 bits, the width that ReadShort and ReadUnsignedShort
      /// return.
      /// </summary>
      internal const int Arc = 0x0817;
      internal const int Chord = 0x0830;
      internal const int CreateBitmap = 0x06FE;
      internal const int CreateBitmapIndirect = 0x02FD;
      internal const int CreateBrushIndirect = 0x02FC;
      internal const int CreateDIBPatternBrush = 0x0142;
      internal const int CreateFontIndirect = 0x02FB;
      internal const int CreatePalette = 0x00F7;
      internal const int CreatePatternBrush = 0x01F9;
      internal const int CreatePenIndirect = 0x02FA;
      internal const int CreateRegion = 0x06FF;
      internal const int DeleteObject = 0x01F0;
      internal const int Ellipse = 0x0418;
      internal const int ExtTextOut = 0x0A32;
      internal const int LineTo = 0x0213;
      internal const int MoveTo = 0x0214;
      internal const int OffsetWindowOrg = 0x020F;
      internal const int Pie = 0x081A;
      internal const int Polygon = 0x0324;
      internal const int Polyline = 0x0325;
      internal const int PolyPolygon = 0x0538;
      internal const int Rectangle = 0x041B;
      internal const int RestoreDC = 0x0127;
      internal const int RoundRect = 0x061C;
      internal const int SaveDC = 0x001E;
      internal const int SelectObject = 0x012D;
      internal const int SetBkColor = 0x0201;
      internal const int SetBkMode = 0x0102;
      internal const int SetPixel = 0x041F;
      internal const int SetPolyFillMode = 0x0106;
      internal const int SetTextAlign = 0x012E;
      internal const int SetTextCharExtra = 0x0108;
      internal const int SetTextColor = 0x0209;
      internal const int SetWindowExt = 0x020C;
      internal const int SetWindowOrg = 0x020B;
      internal const int StretchDIBits = 0x0F43;
      internal const int TextOut = 0x0521;
    }
  }
}
