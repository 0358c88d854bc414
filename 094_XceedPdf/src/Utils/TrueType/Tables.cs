using System;

namespace Xceed.Pdf.Utils.TrueType
{
  /// <summary>
  /// maxp - maximum profile; only the glyph count is used.
  /// </summary>
  internal class MaxP
  {
    /// <summary>
    /// A new MaxP reports version 0 and 0 glyphs until Load is called.
    /// </summary>
    internal MaxP()
    {
      _version = 0;
      _numGlyphs = 0;
    }

    internal int Version
    {
      get
      {
        return _version;
      }
    }

    internal ushort NumGlyphs
    {
      get
      {
        return _numGlyphs;
      }
    }

    internal void Load( InputStream stream )
    {
      // maxp begins with a 32-bit version, and the glyph count follows it at once. The stream must
      // therefore stand at the start of the table.
      _version = stream.ReadInt();
      _numGlyphs = stream.ReadUnsignedShort();
    }

    private int _version;
    private ushort _numGlyphs;
  }

  /// <summary>
  /// name - naming table. Names[id] holds the string of name id 0 to MaxNameRecords - 1, taken
  /// from the Windows Unicode records (English first) or else the Macintosh Roman ones; missing
  /// names are empty.
  /// </summary>
  internal class Name
  {
    internal Name()
    {
      _names = new string[ Defs.MaxNameRecords ];
      for( int i = 0; i < _names.Length; i++ )
        _names[ i ] = string.Empty;
    }

    internal string[] Names
    {
      get
      {
        return _names;
      }
    }

    internal void Load( InputStream stream )
    {
      // String offsets are relative to the storage area, and the storage offset is relative to the
      // table start. The stream must therefore stand on the table's first byte here.
      int start = stream.Position;

      stream.ReadUnsignedShort();                 // format
      int count = stream.ReadUnsignedShort();
      int storage = start + stream.ReadUnsignedShort();
      // Each name id starts at rank 0. A record must score above the rank already stored to
      // replace the text, so records from other platforms (score 0) are never used.
      int[] rank = new int[ _names.Length ];

      for( int i = 0; i < count; i++ )
      {
        int platformId = stream.ReadUnsignedShort();
        int encodingId = stream.ReadUnsignedShort();
        int languageId = stream.ReadUnsignedShort();
        int nameId = stream.ReadUnsignedShort();
        int length = stream.ReadUnsignedShort();
        int offset = stream.ReadUnsignedShort();

        // The six fields were already read, so skipping here still leaves the stream on the next
        // 12-byte record.
        if( nameId >= _names.Length )
          continue;

        int score = 0;

        // Windows Unicode records (encoding 1, or symbol encoding 0) rank 3 for language 0x409 and
        // 2 for any other language. Macintosh Roman ranks 1.
        if( platformId == Defs.FontPlatform.Win && ( encodingId == 1 || encodingId == 0 ) )
          score = ( languageId == 0x409 ) ? 3 : 2;
        else if( platformId == Defs.FontPlatform.Mac && encodingId == 0 )
          score = 1;

        // An equal score keeps the earlier text, so the first record of the best rank wins.
        if( score <= rank[ nameId ] )
          continue;

        int position = stream.Position;
        byte[] buffer = stream.Buffer;

        // A string running past the buffer is skipped and its rank is left unchanged. Later
        // records of the same or lower rank can still fill the name.
        if( storage + offset + length > buffer.Length )
          continue;

        // Windows strings are UTF-16 big-endian. Macintosh bytes above 0x7F come out as '?'
        // because they are decoded as ASCII.
        string text = ( platformId == Defs.FontPlatform.Win )
          ? System.Text.Encoding.BigEndianUnicode.GetString( buffer, storage + offset, length )
          : System.Text.Encoding.ASCII.GetString( buffer, storage + offset, length );

        _names[ nameId ] = text;
        rank[ nameId ] = score;
        stream.Position = position;
      }
    }

    private string[] _names;
  }

  /// <summary>
  /// OS/2 - metrics and classification of the font.
  /// </summary>
  internal class OS2
  {
    internal OS2()
    {
      // The two words always exist, so callers can index them. They stay 0 when the table is
      // version 0.
      _ulCodePageRange = new uint[ 2 ];
    }

    internal ushort Version { get { return _version; } }
    internal ushort USWeightClass { get { return _usWeightClass; } }
    internal ushort FSSelection { get { return _fsSelection; } }
    internal short STypoAscender { get { return _sTypoAscender; } }
    internal short STypoDescender { get { return _sTypoDescender; } }
    internal short STypoLineGap { get { return _sTypoLineGap; } }
    internal ushort USWinAscent { get { return _usWinAscent; } }
    internal ushort USWinDescent { get { return _usWinDescent; } }
    internal uint[] ULCodePageRange { get { return _ulCodePageRange; } }
    internal short SxHeight { get { return _sxHeight; } }
    internal short SCapHeight { get { return _sCapHeight; } }

    internal void Load( InputStream stream )
    {
      // Every field up to usWinDescent is read or skipped in table order. Each skip must match the
      // field sizes exactly, or every later value is misread.
      _version = stream.ReadUnsignedShort();
      stream.ReadShort();                         // xAvgCharWidth
      _usWeightClass = stream.ReadUnsignedShort();
      stream.ReadUnsignedShort();                 // usWidthClass
      stream.ReadUnsignedShort();                 // fsType
      // 20 bytes are the ten 16-bit subscript, superscript and strikeout fields.
      stream.Position += 20;                      // sub/superscript and strikeout metrics
      stream.ReadShort();                         // sFamilyClass
      stream.Position += 10;                      // panose
      stream.Position += 16;                      // ulUnicodeRange1-4
      stream.Position += 4;                       // achVendID
      _fsSelection = stream.ReadUnsignedShort();
      stream.ReadUnsignedShort();                 // usFirstCharIndex
      stream.ReadUnsignedShort();                 // usLastCharIndex
      _sTypoAscender = stream.ReadShort();
      _sTypoDescender = stream.ReadShort();
      _sTypoLineGap = stream.ReadShort();
      _usWinAscent = stream.ReadUnsignedShort();
      _usWinDescent = stream.ReadUnsignedShort();
      // A version 0 table ends after usWinDescent.
      if( _version >= 1 )
      {
        _ulCodePageRange[ 0 ] = stream.ReadUnsignedInt();
        _ulCodePageRange[ 1 ] = stream.ReadUnsignedInt();
      }
      // The x-height and cap height exist only from version 2. Before that they stay 0.
      if( _version >= 2 )
      {
        _sxHeight = stream.ReadShort();
        _sCapHeight = stream.ReadShort();
      }
    }

    private ushort _version;
    private ushort _usWeightClass;
    private ushort _fsSelection;
    private short _sTypoAscender;
    private short _sTypoDescender;
    private short _sTypoLineGap;
    private ushort _usWinAscent;
    private ushort _usWinDescent;
    private uint[] _ulCodePageRange;
    private short _sxHeight;
    private short _sCapHeight;
  }

  /// <summary>
  /// post - PostScript information: italic angle (16.16 fixed) and fixed pitch.
  /// </summary>
  internal class Post
  {
    internal Post()
    {
    }

    internal int Version { get { return _version; } }
    internal int ItalicAngle { get { return _italicAngle; } }
    internal short UnderlinePosition { get { return _underlinePosition; } }
    internal short UnderlineThickness { get { return _underlineThickness; } }
    internal uint IsFixedPitch { get { return _isFixedPitch; } }

    internal void Load( InputStream stream )
    {
      // Version and italic angle are 16.16 fixed. For example, an angle of -12.5 degrees is stored
      // as -12.5 * 65536 = -819200.
      _version = stream.ReadInt();
      _italicAngle = stream.ReadInt();
      _underlinePosition = stream.ReadShort();
      _underlineThickness = stream.ReadShort();
      // Zero means proportional spacing; any other value means monospaced.
      _isFixedPitch = stream.ReadUnsignedInt();
    }

    private int _version;
    private int _italicAngle;
    private short _underlinePosition;
    private short _underlineThickness;
    private uint _isFixedPitch;
  }

  /// <summary>
  /// One horizontal metric of hmtx.
  /// </summary>
  internal class Metric
  {
    internal Metric()
    {
    }

    internal int AdvanceWidth
    {
      get
      {
        return _advanceWidth;
      }
      set
      {
        _advanceWidth = value;
      }
    }

    internal short Lsb
    {
      get
      {
        return _lsb;
      }
      set
      {
        _lsb = value;
      }
    }

    private int _advanceWidth;
    private short _lsb;
  }

  internal class MetricCollection
  {
    internal MetricCollection()
    {
      _list = new System.Collections.Generic.List<Metric>();
    }

    internal int Size
    {
      get
      {
        return _list.Count;
      }
    }

    internal Metric this[ int index ]
    {
      get
      {
        return _list[ index ];
      }
    }

    /// <summary>
    /// Returns the new item's index, which equals the number of items added before it.
    /// </summary>
    internal int Add( Metric value )
    {
      _list.Add( value );
      return _list.Count - 1;
    }

    private System.Collections.Generic.List<Metric> _list;
  }

  internal static class Utils
  {
    internal static bool Equal( byte[] a, byte[] b )
    {
      // A null on either side gives false, even when both are null.
      if( a == null || b == null || a.Length != b.Length )
        return false;
      for( int i = 0; i < a.Length; i++ )
      {
        if( a[ i ] != b[ i ] )
          return false;
      }
      return true;
    }

    /// <summary>
    /// Table checksum: the sum of the big-endian 32-bit words, the last one padded with zeros.
    /// </summary>
    internal static uint Checksum( byte[] table )
    {
      uint sum = 0;

      // Example: the 5 bytes 01 02 03 04 05 give the words 0x01020304 and 0x05000000, which sum to
      // 0x06020304.
      for( int i = 0; i < table.Length; i += 4 )
      {
        uint word = 0;

        for( int j = 0; j < 4; j++ )
          word = ( word << 8 ) | ( ( i + j < table.Length ) ? table[ i + j ] : 0u );
        // In the default unchecked context the sum wraps modulo 2^32.
        sum += word;
      }
      return sum;
    }
  }

  /// <summary>
  /// Big-endian writer of a font file.
  /// </summary>
  internal class OutputStream
  {
    internal OutputStream()
    {
      _stream = new System.IO.MemoryStream();
    }

    internal byte[] Buffer
    {
      get
      {
        // GetBuffer returns the stream's backing array, which can be longer than Size. Only the
        // first Size bytes were written.
        return _stream.GetBuffer();
      }
    }

    internal int Size
    {
      get
      {
        return ( int )_stream.Length;
      }
    }

    internal void WriteUnsignedShort( ushort value )
    {
      // The high byte is written first (big-endian), as font files require.
      _stream.WriteByte( ( byte )( value >> 8 ) );
      _stream.WriteByte( ( byte )value );
    }

    internal void WriteUnsignedInt( uint value )
    {
      _stream.WriteByte( ( byte )( value >> 24 ) );
      _stream.WriteByte( ( byte )( value >> 16 ) );
      _stream.WriteByte( ( byte )( value >> 8 ) );
      _stream.WriteByte( ( byte )value );
    }

    internal void WriteBlock( byte[] buffer )
    {
      _stream.Write( buffer, 0, buffer.Length );
    }

    private System.IO.MemoryStream _stream;
  }

  /// <summary>
  /// Glyph names of the Adobe Glyph List for the characters text usually needs beyond ASCII
  /// (Latin-1, the Windows code page 1252 extras and Latin Extended-A).
  /// </summary>
  internal static class UnicodeDefs
  {
    internal class AGLItem
    {
      internal AGLItem( char glyphCode, string glyphName )
      {
        _glyphCode = glyphCode;
        _glyphName = glyphName;
      }

      internal char GlyphCode
      {
        get
        {
          return _glyphCode;
        }
      }

      internal string GlyphName
      {
        get
        {
          return _glyphName;
        }
      }

      private char _glyphCode;
      private string _glyphName;
    }

    /// <summary>
    /// The list is pairs of a hexadecimal code and a glyph name, separated by spaces. 00A0 and 0020
    /// both map to space, and 00AD and 002D both map to hyphen, so a name can belong to two codes.
    /// </summary>
    internal static readonly AGLItem[] AGLMap = Make(
      "0020 space 0021 exclam 0022 quotedbl 0023 numbersign 0024 dollar 0025 percent 0026 ampersand 0027 quotesingle " +
      "0028 parenleft 0029 parenright 002A asterisk 002B plus 002C comma 002D hyphen 002E period 002F slash " +
      "0030 zero 0031 one 0032 two 0033 three 0034 four 0035 five 0036 six 0037 seven 0038 eight 0039 nine " +
      "003A colon 003B semicolon 003C less 003D equal 003E greater 003F question 0040 at " +
      "005B bracketleft 005C backslash 005D bracketright 005E asciicircum 005F underscore 0060 grave " +
      "007B braceleft 007C bar 007D braceright 007E asciitilde " +
      "00A0 space 00A1 exclamdown 00A2 cent 00A3 sterling 00A4 currency 00A5 yen 00A6 brokenbar 00A7 section " +
      "00A8 dieresis 00A9 copyright 00AA ordfeminine 00AB guillemotleft 00AC logicalnot 00AD hyphen 00AE registered " +
      "00AF macron 00B0 degree 00B1 plusminus 00B2 twosuperior 00B3 threesuperior 00B4 acute 00B5 mu 00B6 paragraph " +
      "00B7 periodcentered 00B8 cedilla 00B9 onesuperior 00BA ordmasculine 00BB guillemotright 00BC onequarter " +
      "00BD onehalf 00BE threequarters 00BF questiondown 00C0 Agrave 00C1 Aacute 00C2 Acircumflex 00C3 Atilde " +
      "00C4 Adieresis 00C5 Aring 00C6 AE 00C7 Ccedilla 00C8 Egrave 00C9 Eacute 00CA Ecircumflex 00CB Edieresis " +
      "00CC Igrave 00CD Iacute 00CE Icircumflex 00CF Idieresis 00D0 Eth 00D1 Ntilde 00D2 Ograve 00D3 Oacute " +
      "00D4 Ocircumflex 00D5 Otilde 00D6 Odieresis 00D7 multiply 00D8 Oslash 00D9 Ugrave 00DA Uacute 00DB Ucircumflex " +
      "00DC Udieresis 00DD Yacute 00DE Thorn 00DF germandbls 00E0 agrave 00E1 aacute 00E2 acircumflex 00E3 atilde " +
      "00E4 adieresis 00E5 aring 00E6 ae 00E7 ccedilla 00E8 egrave 00E9 eacute 00EA ecircumflex 00EB edieresis " +
      "00EC igrave 00ED iacute 00EE icircumflex 00EF idieresis 00F0 eth 00F1 ntilde 00F2 ograve 00F3 oacute " +
      "00F4 ocircumflex 00F5 otilde 00F6 odieresis 00F7 divide 00F8 oslash 00F9 ugrave 00FA uacute 00FB ucircumflex " +
      "00FC udieresis 00FD yacute 00FE thorn 00FF ydieresis " +
      "0100 Amacron 0101 amacron 0102 Abreve 0103 abreve 0104 Aogonek 0105 aogonek 0106 Cacute 0107 cacute " +
      "010C Ccaron 010D ccaron 010E Dcaron 010F dcaron 0110 Dcroat 0111 dcroat 0112 Emacron 0113 emacron " +
      "0118 Eogonek 0119 eogonek 011A Ecaron 011B ecaron 011E Gbreve 011F gbreve 0130 Idotaccent 0131 dotlessi " +
      "0139 Lacute 013A lacute 013D Lcaron 013E lcaron 0141 Lslash 0142 lslash 0143 Nacute 0144 nacute " +
      "0147 Ncaron 0148 ncaron 0150 Ohungarumlaut 0151 ohungarumlaut 0152 OE 0153 oe 0154 Racute 0155 racute " +
      "0158 Rcaron 0159 rcaron 015A Sacute 015B sacute 015E Scedilla 015F scedilla 0160 Scaron 0161 scaron " +
      "0162 uni0162 0163 uni0163 0164 Tcaron 0165 tcaron 016E Uring 016F uring 0170 Uhungarumlaut 0171 uhungarumlaut " +
      "0178 Ydieresis 0179 Zacute 017A zacute 017B Zdotaccent 017C zdotaccent 017D Zcaron 017E zcaron 0192 florin " +
      "02C6 circumflex 02C7 caron 02D8 breve 02D9 dotaccent 02DA ring 02DB ogonek 02DC tilde 02DD hungarumlaut " +
      "2013 endash 2014 emdash 2018 quoteleft 2019 quoteright 201A quotesinglbase 201C quotedblleft 201D quotedblright " +
      "201E quotedblbase 2020 dagger 2021 daggerdbl 2022 bullet 2026 ellipsis 2030 perthousand 2039 guilsinglleft " +
      "203A guilsinglright 20AC Euro 2122 trademark 2212 minus" );

    private static AGLItem[] Make( string list )
    {
      string[] parts = list.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
      // An odd trailing token is dropped by the integer division.
      AGLItem[] items = new AGLItem[ parts.Length / 2 ];

      for( int i = 0; i < items.Length; i++ )
        items[ i ] = new AGLItem( ( char )Convert.ToInt32( parts[ 2 * i ], 16 ), parts[ 2 * i + 1 ] );
      return items;
    }
  }
}
