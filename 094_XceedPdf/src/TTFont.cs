using System;
using System.Text;

using Xceed.Drawing;
using Xceed.Pdf.Atoms;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf
{
  /// <summary>
  /// TrueType font read from the font file of a drawing font (or a local font file). Text is
  /// written with one-byte codes: ASCII through the first font reference (F1), every other
  /// character through further references (F1R1...) whose Encoding gives each of 52 codes a glyph
  /// name. Embed writes the font file (subset with DocumentOption.SubsetFonts).
  /// </summary>
  internal class TTFont : Font
  {
    internal TTFont() : this( 0 )
    {
    }

    internal TTFont( int index ) : base( index )
    {
      _ttf = null;
      _descriptor = null;
      _codes = new System.Collections.Generic.List<char[]>();
    }

    /// <summary>
    /// Fills the metrics and the name either from the parsed TrueType file or, when it cannot be
    /// parsed, from the drawing font alone.
    /// </summary>
    internal override void Init()
    {
      string sourceName = null;

      if( _localFont != null )
      {
        sourceName = _localFont.Name;
        _localName = _localFont.Name;
        _localStyle = _localFont.Style;
        _size = _localFont.Size;
        // An unreadable local font file is not an error. The font is then treated as corrupted and
        // only named.
        try
        {
          _ttf = new Xceed.Pdf.Utils.TrueType.Font( _localFont.FullName );
        }
        catch( System.IO.IOException )
        {
          _ttf = null;
        }
      }
      else if( _internalFont != null )
      {
        sourceName = _internalFont.Name;
        _size = _internalFont.Size;
        _ttf = new Xceed.Pdf.Utils.TrueType.Font( _internalFont );
      }

      // A file that parses but lacks a table it needs counts as corrupted too.
      _corrupted = ( _ttf == null ) || _ttf.Corrupted;

      if( !_corrupted )
      {
        _symbolic = _ttf.Symbolic;
        _ascent = _ttf.Ascent;
        _descent = _ttf.Descent;
        _height = _ttf.Height;
        _internalStyle = _ttf.Style;
        _name = PostScriptName( _ttf.Name );
      }
      else
      {
        // Not embedded: the reader finds the face by its name, which carries the style (",Bold",
        // ",Italic", ",BoldItalic"); the widths are measured with the drawing font (GlyphWidth).
        _ascent = 0.8f;
        _descent = 0.2f;
        _height = 1.0f;
        _internalStyle = ( ( _internalFont != null ) ? _internalFont.Style : _localStyle ) & ( FontStyle.Bold | FontStyle.Italic );
        // Bold italic "Arial" gives "Arial,BoldItalic". A regular face gets no suffix.
        _name = PostScriptName( sourceName ) + ( ( _internalStyle == 0 ) ? "" : "," + _internalStyle.ToString().Replace( ", ", "" ) );
        _measureName = sourceName;
      }

      // Falls back first to the source name, then to "Font" and the index, e.g. "Font4".
      if( string.IsNullOrEmpty( _name ) )
        _name = PostScriptName( sourceName );
      if( string.IsNullOrEmpty( _name ) )
        _name = "Font" + _index.ToString();
      _internalName = _name;
    }

    internal override int GlyphWidth( char ch )
    {
      if( ch == '\0' )
        return 0;
      if( _corrupted )
      {
        // 1000 pixels at 96 dpi: one em in thousandths.
        int width;
        // Each character is measured once and then served from the cache.
        if( !_measuredWidths.TryGetValue( ch, out width ) )
          _measuredWidths[ ch ] = width = ( int )Math.Round( Xceed.Drawing.Font.GetTextWidth( ch.ToString(), _measureName, 750f, _internalStyle ) );
        return width;
      }
      return _ttf.GlyphWidth( ch );
    }

    internal override int GlyphId( char ch )
    {
      if( _corrupted )
        return 0;
      return _ttf.GlyphId( ch );
    }

    /// <summary>
    /// The one-byte code of a character; ReferenceIndex tells which font reference holds it.
    /// </summary>
    internal override int CharCode( char ch )
    {
      FontReference reference = null;
      int code = 0;

      // Characters below DEL, every character of a symbolic font and all text of a corrupted font
      // go through reference 0. A symbolic font keeps the low byte, so U+F041 writes 0x41.
      // Otherwise a character above 0xFF has no one-byte code there and becomes '?'.
      if( ch < 0x7F || _symbolic || _corrupted )
      {
        reference = GetReference( 0 );
        code = _symbolic ? ( ch & 0xFF ) : ch;
        if( ch > 0xFF && !_symbolic )
          code = '?';
        _referenceIndex = 0;
      }
      else
      {
        // A character that already has a code in some reference reuses it.
        for( int i = 1; i < _references.Size && reference == null; i++ )
        {
          if( _references[ i ].Encoding.Contains( ch ) )
          {
            reference = _references[ i ];
            code = reference.Encoding.CharCode( ch );
            _referenceIndex = i;
          }
        }

        if( reference == null )
        {
          int last = _references.Size - 1;

          // GetReference(0) makes sure reference 0 exists, so an encoded reference never takes
          // index 0. A new one is added when there is none yet or the last one is full.
          if( last < 1 || _references[ last ].Encoding.Full )
          {
            GetReference( 0 );
            last = _references.Size;
            CreateReference( last );
          }
          reference = _references[ last ];
          code = reference.Encoding.Add( ch, _ttf.AGLName( ch ) );
          // Records the code for CharOf, which feeds Widths and UnicodeMap.
          _codes[ last ][ code ] = ch;
          _referenceIndex = last;
        }
      }

      // Used glyphs are collected for Subset. A glyph not recorded here is dropped from a subset
      // font.
      if( !_corrupted )
      {
        int glyphId = _ttf.GlyphId( ch );

        if( !_ttf.ActiveGlyphs.Contains( glyphId ) )
          _ttf.ActiveGlyphs.Add( glyphId, glyphId );
      }
      return code;
    }

    /// <summary>
    /// The character written with a code of a reference ('\0' when none).
    /// </summary>
    internal char CharOf( int referenceIndex, int code )
    {
      // Reference 0 uses the character value itself as its code.
      if( referenceIndex == 0 )
        return ( char )code;
      if( referenceIndex < _codes.Count && code >= 0 && code < 256 )
        return _codes[ referenceIndex ][ code ];
      return '\0';
    }

    internal override void Embed()
    {
      // Nothing is embedded for a corrupted font or for one that was never used.
      if( _corrupted || _references.Size == 0 )
        return;

      if( ( _document.Options & DocumentOption.SubsetFonts ) == DocumentOption.SubsetFonts )
      {
        // Subset replaces Image and ImageSize, so it must run before they are copied below.
        _ttf.Subset();
        // A subset font is named with a tag of six capitals made from its index.
        StringBuilder tag = new StringBuilder();
        // Base-26 digits, least significant first: index 27 gives "BBAAAA", index 0 gives
        // "AAAAAA".
        int value = _index;

        for( int i = 0; i < 6; i++ )
        {
          tag.Append( ( char )( 'A' + value % 26 ) );
          value /= 26;
        }
        _internalName = tag.ToString() + "+" + _name;
        _descriptor.FontName = _internalName;
      }

      Stream file = new Stream();

      file.Content.WriteUnchecked( _ttf.Image, 0, _ttf.ImageSize );
      file.Entries.Add( new Name( "Length1" ), new Integer( _ttf.ImageSize ) );
      _document.Add( file );
      _descriptor.FontFile2 = file;
    }

    private FontReference GetReference( int index )
    {
      if( _references.Size == 0 )
        CreateReference( 0 );
      return _references[ index ];
    }

    private void CreateReference( int index )
    {
      // One descriptor is shared by every reference of the font.
      if( _descriptor == null )
      {
        _descriptor = new FontDescriptor();
        _descriptor.FontName = _internalName;
        if( !_corrupted )
        {
          Xceed.Pdf.Utils.TrueType.Descriptor source = _ttf.Descriptor;

          _descriptor.FontAscent = source.FontAscent;
          _descriptor.FontDescent = source.FontDescent;
          _descriptor.FontCapHeight = source.FontCapHeight;
          _descriptor.FontFlags = source.FontFlags;
          _descriptor.FontBBox = source.FontBBox;
          _descriptor.FontItalicAngle = source.FontItalicAngle;
          _descriptor.FontStemVertical = source.FontStemVertical;
          _descriptor.FontStemHorizontal = source.FontStemHorizontal;
        }
        _document.Add( _descriptor );
      }

      FontReference reference = new FontReference( index );

      reference.Font = this;
      reference.FontDescriptor = _descriptor;
      // Reference 0 has no Encoding and relies on the font's built-in one.
      if( index > 0 )
      {
        reference.Encoding = new Encoding();
        _document.Add( reference.Encoding );
      }
      reference.Widths = new Widths( this, index );
      if( ( _document.Options & DocumentOption.AddUnicodeMap ) == DocumentOption.AddUnicodeMap )
        reference.UnicodeMap = new UnicodeMap( this, index );

      _references.Add( reference );
      _codes.Add( new char[ 256 ] );
      _document.Add( reference );
      _document.Add( reference.Widths );
      _document.Add( reference.UnicodeMap );
    }

    /// <summary>
    /// A PostScript font name: the name without spaces and characters a name cannot hold.
    /// </summary>
    private static string PostScriptName( string name )
    {
      if( name == null )
        return null;

      StringBuilder result = new StringBuilder();

      foreach( char ch in name )
      {
        // Keeps printable ASCII except space and PDF delimiters, so "Times New Roman" becomes
        // "TimesNewRoman".
        if( ch > ' ' && ch < 0x7F && "()<>[]{}/%#".IndexOf( ch ) < 0 )
          result.Append( ch );
      }
      return result.ToString();
    }

    private Xceed.Pdf.Utils.TrueType.Font _ttf;
    private FontDescriptor _descriptor;
    private System.Collections.Generic.List<char[]> _codes;
    private string _measureName;
    private System.Collections.Generic.Dictionary<char, int> _measuredWidths = new System.Collections.Generic.Dictionary<char, int>();
  }

  /// <summary>
  /// Widths of the codes of one font reference, in thousandths of the font size.
  /// </summary>
  internal class Widths : Object
  {
    internal Widths( TTFont font, int referenceIndex )
    {
      _font = font;
      _referenceIndex = referenceIndex;
    }

    protected override void WriteBody( IOutputStream stream )
    {
      FontReference reference = _font.References[ _referenceIndex ];
      int first = 0;
      int last = 255;

      // Reference 0 and symbolic fonts cover all 256 codes. An encoded reference covers only its
      // range of codes.
      if( !_font.Symbolic && reference.Encoding != null )
      {
        first = reference.Encoding.FirstIndex;
        last = reference.Encoding.LastIndex;
      }

      Xceed.Pdf.Atoms.Array a = new Xceed.Pdf.Atoms.Array();
      a.WrapBound = 16;

      for( int code = first; code <= last; code++ )
      {
        char ch = _font.CharOf( _referenceIndex, code );

        // Codes without a character get width 0.
        a.Content.Add( new Integer( ( ch == '\0' ) ? 0 : _font.GlyphWidth( ch ) ) );
      }
      a.Write( stream );
    }

    private TTFont _font;
    private int _referenceIndex;
  }

  /// <summary>
  /// ToUnicode CMap of one font reference: each code used to its character.
  /// </summary>
  internal class UnicodeMap : Stream
  {
    internal UnicodeMap( TTFont font, int referenceIndex )
    {
      _font = font;
      _referenceIndex = referenceIndex;
      _prepared = false;
    }

    internal override void Prepare()
    {
      // The map is built only once. Codes added after the first Prepare are not in it.
      if( _prepared )
        return;
      _prepared = true;

      System.Collections.Generic.List<string> pairs = new System.Collections.Generic.List<string>();

      for( int code = 0; code < 256; code++ )
      {
        char ch = _font.CharOf( _referenceIndex, code );

        // For reference 0, only printable ASCII from 0x20 to 0x7E is mapped.
        if( ch == '\0' || ( _referenceIndex == 0 && ( code < 0x20 || code >= 0x7F ) ) )
          continue;
        pairs.Add( "<" + code.ToString( "X2" ) + "> <" + ( ( int )ch ).ToString( "X4" ) + ">" );
      }

      StringBuilder s = new StringBuilder();

      s.Append( "/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n" );
      s.Append( "/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def\n" );
      s.Append( "/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n" );
      s.Append( "1 begincodespacerange\n<00> <FF>\nendcodespacerange\n" );
      // At most 100 entries go in one bfchar block, the CMap limit: 230 pairs give blocks of 100,
      // 100 and 30.
      for( int i = 0; i < pairs.Count; i += 100 )
      {
        int count = Math.Min( 100, pairs.Count - i );

        s.Append( count ).Append( " beginbfchar\n" );
        for( int j = i; j < i + count; j++ )
          s.Append( pairs[ j ] ).Append( '\n' );
        s.Append( "endbfchar\n" );
      }
      s.Append( "endcmap\nCMapName currentdict /CMap defineresource pop\nend\nend" );

      _content.Clear();
      _content.Write( s.ToString() );
    }

    private TTFont _font;
    private int _referenceIndex;
    private bool _prepared;
  }
}
