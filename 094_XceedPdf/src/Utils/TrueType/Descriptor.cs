/*
 * Holds font metrics, a name, flags, a bounding box, the italic angle and stem widths as a mutable
 * value bag. The constructor fills in fixed defaults, so a descriptor has usable metrics before
 * any font data is copied in. The setters store values without checking them.
 */
using Xceed.Drawing;

namespace Xceed.Pdf.Utils.TrueType
{
  internal class Descriptor
  {
    #region Private Fields

    private string _fontName;
    private int _fontAscent;
    private int _fontDescent;
    private int _fontCapHeight;
    private ulong _fontFlags;
    private RectangleF _fontBBox;
    private float _fontItalicAngle;
    private int _fontStemVertical;
    private int _fontStemHorizontal;

    #endregion

    #region Constructor (1)

    internal Descriptor()
    {
      // The name stays null until a caller assigns it.
      _fontName     = null;
      // The default metrics are ascent 800, descent -200 and cap height 700, used when a font
      // supplies none.
      _fontAscent   = 800;
      _fontDescent  = -200;
      _fontCapHeight = 700;
      // Script | Nonsymbolic is 0x08 | 0x20 = 0x28; the uint result widens to the ulong field.
      _fontFlags    = Defs.Script | Defs.Nonsymbolic;
      _fontBBox     = new RectangleF( -50f, -200f, 1050f, 1200f );
      _fontItalicAngle = 0;
      // Stem widths start at zero until they are set from outside.
      _fontStemVertical = 0;
      _fontStemHorizontal = 0;
    }

    #endregion

    #region Public Properties (9)

    internal string FontName
    {
      get
      {
        return _fontName;
      }
      set
      {
        _fontName = value;
      }
    }

    internal int FontAscent
    {
      get
      {
        return _fontAscent;
      }
      set
      {
        _fontAscent = value;
      }
    }

    internal int FontDescent
    {
      get
      {
        return _fontDescent;
      }
      set
      {
        _fontDescent = value;
      }
    }

    internal int FontCapHeight
    {
      get
      {
        return _fontCapHeight;
      }
      set
      {
        _fontCapHeight = value;
      }
    }

    internal ulong FontFlags
    {
      get
      {
        return _fontFlags;
      }
      set
      {
        _fontFlags = value;
      }
    }

    internal RectangleF FontBBox
    {
      get
      {
        return _fontBBox;
      }
      set
      {
        _fontBBox = value;
      }
    }

    internal float FontItalicAngle
    {
      get
      {
        return _fontItalicAngle;
      }
      set
      {
        _fontItalicAngle = value;
      }
    }

    internal int FontStemVertical
    {
      get
      {
        return _fontStemVertical;
      }
      set
      {
        _fontStemVertical = value;
      }
    }

    internal int FontStemHorizontal
    {
      get
      {
        return _fontStemHorizontal;
      }
      set
      {
        _fontStemHorizontal = value;
      }
    }

    #endregion
  }
}
