using System;
using System.Runtime.CompilerServices;

namespace Xceed.Pdf.Utils.RTF.State
{
  /// <summary>
  /// Contains document definitions/formatting information.
  /// </summary>
  internal class CharacterProperties
  {
    private bool _bold;
    private bool _italic;
    private bool _underline;
    private bool _capital;
    private bool _subscript;
    private bool _superscript;
    private int _fontIndex;
    private int _fontSize;
    private int _color;
    private int _backColor;
    private bool _changed;

    /// <summary>
    /// Initializes and member variables not covered above.
    /// </summary>
    internal CharacterProperties()
    {
      _bold = false;
      _italic = false;
      _underline = false;
      _capital = false;
      _subscript = false;
      _superscript = false;
      // -1 marks the font index, size and both colors as not set by the document, which keeps them
      // apart from a real index 0.
      _fontIndex = -1;
      _fontSize = -1;
      _color = -1;
      _backColor = -1;
      _changed = false;
    }

    /// <summary>
    /// Character bold flag.
    /// </summary>
    internal bool Bold
    {
      get
      {
        return _bold;
      }

      set
      {
        // The setters only store the new value; none of them sets Changed, which the caller has to
        // raise itself.
        _bold = value;
      }
    }

    /// <summary>
    /// Character italic flag.
    /// </summary>
    internal bool Italic
    {
      get
      {
        return _italic;
      }

      set
      {
        _italic = value;
      }
    }

    /// <summary>
    /// Character underline flag.
    /// </summary>
    internal bool Underline
    {
      get
      {
        return _underline;
      }

      set
      {
        _underline = value;
      }
    }

    /// <summary>
    /// Character capitialized text flag.
    /// </summary>
    internal bool Capital
    {
      get
      {
        return _capital;
      }

      set
      {
        _capital = value;
      }
    }

    /// <summary>
    /// Character subscript flag.
    /// </summary>
    internal bool Subscript
    {
      get
      {
        return _subscript;
      }

      set
      {
        _subscript = value;
      }
    }

    /// <summary>
    /// Character superscript flag.
    /// </summary>
    internal bool Superscript
    {
      get
      {
        return _superscript;
      }

      set
      {
        _superscript = value;
      }
    }

    /// <summary>
    /// Index of the font to use.  The index corresponds to an
    /// index in the fonttbl defined at the beginning of the
    /// RTF document.
    /// </summary>
    internal int FontIndex
    {
      get
      {
        return _fontIndex;
      }

      set
      {
        _fontIndex = value;
      }
    }

    /// <summary>
    /// Size of the font to use.  The size is in half points.  Thus
    /// a font of size 10 points would be recorded here as an integer
    /// size of 20.
    /// </summary>
    internal int FontSize
    {
      get
      {
        return _fontSize;
      }

      set
      {
        // Half points: a value of 24 is a 12 point font.
        _fontSize = value;
      }
    }

    /// <summary>
    /// This integer color value corresponds to an index in the colortbl.
    /// </summary>
    internal int Color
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

    /// <summary>
    /// This integer color value corresponds to an index in the colortbl.
    /// </summary>
    internal int BackColor
    {
      get
      {
        return _backColor;
      }

      set
      {
        _backColor = value;
      }
    }

    /// <summary>
    /// Flag representing whether or not any of the props above have
    /// changed.
    /// </summary>
    internal bool Changed
    {
      get
      {
        return _changed;
      }

      set
      {
        _changed = value;
      }
    }

    /// <summary>
    /// Allows assigning the current object to another object.
    /// </summary>
    internal CharacterProperties Value
    {
      get
      {
        // The getter hands back this same instance, not a copy, so changes made through it reach
        // the original.
        return this;
      }

      set
      {
        // A null source leaves every field as it was. Otherwise all fields are copied, including
        // Changed, so the copy is independent of its source afterwards.
        if (value != null)
        {
          _bold = value.Bold;
          _italic = value.Italic;
          _underline = value.Underline;
          _capital = value.Capital;
          _subscript = value.Subscript;
          _superscript = value.Superscript;
          _fontIndex = value.FontIndex;
          _fontSize = value.FontSize;
          _color = value.Color;
          _backColor = value.BackColor;
          _changed = value.Changed;
        } // value != null
      } // Value
    }
  }


  /// <summary>
  /// Contains document definitions/formatting information.
  /// </summary>
  internal class DocumentProperties
  {
    private int _tabWidth;
    private int _paperWidth;
    private int _paperHeight;
    private int _leftMargin;
    private int _topMargin;
    private int _rightMargin;
    private int _bottomMargin;
    private bool _landscape;
    private bool _changed;

    /// <summary>
    /// Initializes and member variables not covered above.
    /// </summary>
    internal DocumentProperties()
    {
      // 720 twips is half an inch, since 1440 twips make one inch.
      _tabWidth = 720;
      // 12240 by 15840 twips is 8.5 by 11 inches.
      _paperWidth = 12240;
      _paperHeight = 15840;
      // The left and right margins are 1800 twips, or 1.25 inches; the top and bottom margins are
      // 1440 twips, or 1 inch.
      _leftMargin = 1800;
      _topMargin = 1440;
      _rightMargin = 1800;
      _bottomMargin = 1440;
      _landscape = false;
      _changed = false;
    }

    /// <summary>
    /// Width of the document tab in twips(1/20th of a point).
    /// </summary>
    internal int TabWidth
    {
      get
      {
        return _tabWidth;
      }

      set
      {
        _tabWidth = value;
      }
    }

    /// <summary>
    /// Width of the document paper in twips(1/20th of a point).
    /// </summary>
    internal int PaperWidth
    {
      get
      {
        return _paperWidth;
      }

      set
      {
        _paperWidth = value;
      }
    }

    /// <summary>
    /// Height of the document paper in twips(1/20th of a point).
    /// </summary>
    internal int PaperHeight
    {
      get
      {
        return _paperHeight;
      }

      set
      {
        _paperHeight = value;
      }
    }

    /// <summary>
    /// Width of the document left margin in twips(1/20th of a point).
    /// </summary>
    internal int LeftMargin
    {
      get
      {
        return _leftMargin;
      }

      set
      {
        _leftMargin = value;
      }
    }

    /// <summary>
    /// Width of the document top margin in twips(1/20th of a point).
    /// </summary>
    internal int TopMargin
    {
      get
      {
        return _topMargin;
      }

      set
      {
        _topMargin = value;
      }
    }

    /// <summary>
    /// Width of the document right margin in twips(1/20th of a point).
    /// </summary>
    internal int RightMargin
    {
      get
      {
        return _rightMargin;
      }

      set
      {
        _rightMargin = value;
      }
    }

    /// <summary>
    /// Width of the document bottom margin in twips(1/20th of a point).
    /// </summary>
    internal int BottomMargin
    {
      get
      {
        return _bottomMargin;
      }

      set
      {
        _bottomMargin = value;
      }
    }

    /// <summary>
    /// Landscape is only a flag; nothing here swaps PaperWidth and PaperHeight when it is set.
    /// </summary>
    internal bool Landscape
    {
      get
      {
        return _landscape;
      }

      set
      {
        _landscape = value;
      }
    }

    /// <summary>
    /// Flag representing whether or not any of the props above have
    /// changed.
    /// </summary>
    internal bool Changed
    {
      get
      {
        return _changed;
      }

      set
      {
        _changed = value;
      }
    }

    /// <summary>
    /// Allows assigning the current object to another object.
    /// </summary>
    internal DocumentProperties Value
    {
      get
      {
        return this;
      }

      set
      {
        if (value != null)
        {
          _tabWidth = value.TabWidth;
          _paperWidth = value.PaperWidth;
          _paperHeight = value.PaperHeight;
          _leftMargin = value.LeftMargin;
          _topMargin = value.TopMargin;
          _rightMargin = value.RightMargin;
          _bottomMargin = value.BottomMargin;
          _landscape = value.Landscape;
          _changed = value.Changed;
        } // value != null
      } // Value
    }
  }


  /// <summary>
  /// Contains document definitions/formatting information.
  /// </summary>
  internal class ParagraphProperties
  {
    private bool _inTable;
    private ParagraphAlignment _alignment;
    private int _firstIndent;
    private int _leftIndent;
    private int _rightIndent;
    private bool _changed;

    /// <summary>
    /// Initializes and member variables not covered above.
    /// </summary>
    internal ParagraphProperties()
    {
      _inTable = false;
      // Indents start at 0, and alignment starts left-aligned until a QC, QJ, QR or QD word
      // changes it.
      _alignment = ParagraphAlignment.LeftAligned;
      _firstIndent = 0;
      _leftIndent = 0;
      _rightIndent = 0;
      _changed = false;
    }

    /// <summary>
    /// Paragraph in table flag.
    /// </summary>
    internal bool InTable
    {
      get
      {
        return _inTable;
      }

      set
      {
        _inTable = value;
      }
    }


    internal ParagraphAlignment Alignment
    {
      get
      {
        return _alignment;
      }

      set
      {
        _alignment = value;
      }
    }

    internal int FirstIndent
    {
      get
      {
        return _firstIndent;
      }

      set
      {
        _firstIndent = value;
      }
    }

    internal int LeftIndent
    {
      get
      {
        return _leftIndent;
      }

      set
      {
        _leftIndent = value;
      }
    }

    internal int RightIndent
    {
      get
      {
        return _rightIndent;
      }

      set
      {
        _rightIndent = value;
      }
    }

    /// <summary>
    /// Flag representing whether or not any of the props above have
    /// changed.
    /// </summary>
    internal bool Changed
    {
      get
      {
        return _changed;
      }

      set
      {
        _changed = value;
      }
    }

    /// <summary>
    /// Allows assigning the current object to another object.
    /// </summary>
    internal ParagraphProperties Value
    {
      get
      {
        return this;
      }

      set
      {
        if (value != null)
        {
          _inTable = value.InTable;
          _alignment = value.Alignment;
          _firstIndent = value.FirstIndent;
          _leftIndent = value.LeftIndent;
          _rightIndent = value.RightIndent;
          _changed = value.Changed;
        } // value != null
      } // Value
    }
  }


  /// <summary>
  /// Contains document definitions/formatting information.
  /// </summary>
  internal class SectionProperties
  {
    private int _pageWidth;
    private int _pageHeight;
    private int _leftMargin;
    private int _topMargin;
    private int _rightMargin;
    private int _bottomMargin;
    private bool _landscape;
    private bool _changed;

    /// <summary>
    /// Initializes and member variables not covered above.
    /// </summary>
    internal SectionProperties()
    {
      // The section defaults match the DocumentProperties defaults: a letter-size page with 1.25
      // inch side margins and 1 inch top and bottom margins, all in twips.
      _pageWidth = 12240;
      _pageHeight = 15840;
      _leftMargin = 1800;
      _topMargin = 1440;
      _rightMargin = 1800;
      _bottomMargin = 1440;
      _landscape = false;
      _changed = false;
    }

    /// <summary>
    /// Width of the section paper in twips(1/20th of a point).
    /// </summary>
    internal int PageWidth
    {
      get
      {
        return _pageWidth;
      }

      set
      {
        _pageWidth = value;
      }
    }

    /// <summary>
    /// Height of the section paper in twips(1/20th of a point).
    /// </summary>
    internal int PageHeight
    {
      get
      {
        return _pageHeight;
      }

      set
      {
        _pageHeight = value;
      }
    }

    /// <summary>
    /// Width of the section left margin in twips(1/20th of a point).
    /// </summary>
    internal int LeftMargin
    {
      get
      {
        return _leftMargin;
      }

      set
      {
        _leftMargin = value;
      }
    }

    /// <summary>
    /// Width of the section top margin in twips(1/20th of a point).
    /// </summary>
    internal int TopMargin
    {
      get
      {
        return _topMargin;
      }

      set
      {
        _topMargin = value;
      }
    }

    /// <summary>
    /// Width of the section right margin in twips(1/20th of a point).
    /// </summary>
    internal int RightMargin
    {
      get
      {
        return _rightMargin;
      }

      set
      {
        _rightMargin = value;
      }
    }

    /// <summary>
    /// Width of the section bottom margin in twips(1/20th of a point).
    /// </summary>
    internal int BottomMargin
    {
      get
      {
        return _bottomMargin;
      }

      set
      {
        _bottomMargin = value;
      }
    }

    internal bool Landscape
    {
      get
      {
        return _landscape;
      }

      set
      {
        _landscape = value;
      }
    }

    /// <summary>
    /// Flag representing whether or not any of the props above have
    /// changed.
    /// </summary>
    internal bool Changed
    {
      get
      {
        return _changed;
      }

      set
      {
        _changed = value;
      }
    }

    /// <summary>
    /// Allows assigning the current object to another object.
    /// </summary>
    internal SectionProperties Value
    {
      get
      {
        return this;
      }

      set
      {
        if (value != null)
        {
          _pageWidth = value.PageWidth;
          _pageHeight = value.PageHeight;
          _leftMargin = value.LeftMargin;
          _topMargin = value.TopMargin;
          _rightMargin = value.RightMargin;
          _bottomMargin = value.BottomMargin;
          _landscape = value.Landscape;
          _changed = value.Changed;
        } // value != null
      } // Value
    }
  }


  /// <summary>
  /// Contains document definitions/formatting information.
  /// </summary>
  internal class State
  {
    private int _unicodeCounter;
    private int _destination;
    private DocumentProperties _dp;
    private SectionProperties _sp;
    private ParagraphProperties _pp;
    private CharacterProperties _cp;
    private bool _changed;

    /// <summary>
    /// Initializes and member variables not covered above.
    /// </summary>
    internal State()
    {
      // Destination 0 matches no symbol code, because the codes in Symbols start at 1.
      _unicodeCounter = 0;
      _destination = 0;
      // The four property holders are created once here and never replaced; the properties below
      // are read-only, so any reference taken to them stays valid for the whole life of the State.
      _dp = new DocumentProperties();
      _sp = new SectionProperties();
      _pp = new ParagraphProperties();
      _cp = new CharacterProperties();
      _changed = false;
    }

    /// <summary>
    /// Internal counter used to determine how many characters to skip
    /// over when dealing with a unicode character rather than a regular
    /// unicode ASCII character.
    /// </summary>
    internal int UnicodeCounter
    {
      get
      {
        return _unicodeCounter;
      }

      set
      {
        _unicodeCounter = value;
      }
    }

    /// <summary>
    /// A destination is RTF control words that defines an object in the
    /// RTF.  For example, font tables and colortables define destinations.
    /// Basically, when an RTF keyword defines a destination it basically
    /// lets the so know what kind of text will be coming up.  See the 
    /// keywords and Defs classes for more info.
    /// </summary>
    internal int Destination
    {
      get
      {
        return _destination;
      }

      set
      {
        _destination = value;
      }
    }


    internal DocumentProperties DocumentProperties
    {
      get
      {
        return _dp;
      }
    }

    internal SectionProperties SectionProperties
    {
      get
      {
        return _sp;
      }
    }


    internal ParagraphProperties ParagraphProperties
    {
      get
      {
        return _pp;
      }
    }

    internal CharacterProperties CharacterProperties
    {
      get
      {
        return _cp;
      }
    }

    /// <summary>
    /// Flag representing whether or not any of the props above have
    /// changed.
    /// </summary>
    internal bool Changed
    {
      get
      {
        return _changed;
      }

      set
      {
        _changed = value;
      }
    }

    /// <summary>
    /// Allows assigning the current object to another object.
    /// </summary>
    internal State Value
    {
      get
      {
        return this;
      }

      set
      {
        if (value != null)
        {
          // Copying goes into the existing sub-objects through their Value setters rather than
          // sharing the source's objects. That way a saved State and the current State never alias
          // each other, and outside references to the sub-objects keep working.
          _unicodeCounter = value.UnicodeCounter;
          _destination = value.Destination;
          _dp.Value = value.DocumentProperties;
          _sp.Value = value.SectionProperties;
          _pp.Value = value.ParagraphProperties;
          _cp.Value = value.CharacterProperties;
          _changed = value.Changed;
        } // value != null
      } // Value
    }
  }
}
