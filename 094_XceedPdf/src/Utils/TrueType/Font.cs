/*
 * Parses a TrueType font image held in memory into table objects. It derives PDF font-descriptor
 * values plus per-character widths and glyph ids, and can rewrite the image as a subset holding
 * only the glyphs in use. Font loads the bytes from a file or from a drawing font, then Init walks
 * the table directory and hands an InputStream positioned at each table to that table's Load;
 * InputStream supplies bounds-checked big-endian reads. A missing table lookup sets the shared
 * _corrupted flag, which skips the metric analysis and makes a later Subset return at once. Subset
 * keeps the glyphs whose ids are keys of ActiveGlyphs, so they must be added before it runs, and
 * it then replaces Image and ImageSize with the reduced font.
 */
namespace Xceed.Pdf.Utils.TrueType
{
  #region Font

  internal class Font
  {
    /// <summary>
    /// Reads the whole file into _image; an empty file leaves no image and marks the font corrupted
    /// so Init skips all parsing.
    /// </summary>
    internal Font( string fileName )
    {
      _image = null;
      _imageSize = 0;
      _corrupted = false;

      System.IO.FileStream stream = new System.IO.FileStream( fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read );
      _imageSize = (int)stream.Length;
      if( _imageSize > 0 )
      {
        // Get font image
        _image = new byte[ _imageSize ];
        stream.Read( _image, 0, _imageSize );
      }
      else
      {
        _image = null;
        _imageSize = 0;
        _corrupted = true;
      }
      stream.Close();

      // Init must run after _image and _corrupted are set, since it parses from _image and returns
      // early on _corrupted.
      Init();
    }

    /// <summary>
    /// Takes the image, its size and the corrupted flag from the drawing font's GetFontImage
    /// instead of a file, then parses it the same way.
    /// </summary>
    internal Font( Xceed.Drawing.Font internalFont )
    {
      _image = null;
      _imageSize = 0;
      _corrupted = false;

      // Get font image
      Xceed.Drawing.Font.GetFontImage( internalFont, out _image, out _imageSize, out _corrupted );

      Init();
    }

    /// <summary>
    /// Resets every derived field to its default and then, unless the image is already corrupted,
    /// parses the directory and tables and derives the name, metrics, descriptor, flags and glyph
    /// maps. The defaults matter because a corrupted font returns early and callers still read
    /// these fields.
    /// </summary>
    private void Init()
    {
      _name = null;
      _ascent = 0.0f;
      _descent = 0.0f;
      _height = 0.0f;
      _style = Xceed.Drawing.FontStyle.Regular;

      // Glyph widths (in 1000-unit space) and glyph ids are keyed by character code; the
      // active-glyph hash is keyed and valued by glyph id and is read and extended by Subset.
      _glyphWidths = new Xceed.Pdf.Utils.Collections.IntHash( 256 );
      _glyphIds = new Xceed.Pdf.Utils.Collections.IntHash( 256 );
      _activeGlyphs = new Xceed.Pdf.Utils.Collections.IntHash( 256 );
      _descriptor = new Descriptor();
      _symbolic = false;

      _directories = null;
      _tableCMap = null;
      _tableHead = null;
      _tableLoca = null;
      _tableHHea = null;
      _tableMaxP = null;
      _tableHMtx = null;
      _tableName = null;
      _tableOS2 = null;
      _tablePost = null;

      if( _corrupted )
        return;

      InputStream stream = new InputStream();
      stream.Buffer = _image;
      stream.Position = 0;

      // Read TrueType header
      stream.ReadUnsignedInt();
      // The 4-byte sfnt version is read and discarded; the table count follows at offset 4.
      int tableCount = stream.ReadUnsignedShort();

      // Read TrueType directories
      _directories = new DirectoryCollection();
      Directory directory = null;
      // Directory entries start at offset 12, after the version, table count and three 16-bit
      // search fields.
      stream.Position = 12;
      for( int i = 0; i < tableCount; i++ )
      {
        directory = new Directory();
        directory.Load( stream );
        _directories.Add( directory );
      }

      //
      // Read TrueType tables
      //
      // cmap
      int position = FindTablePosition( Xceed.Pdf.Utils.TrueType.Defs.TagCMap );
      // Each lookup below sets _corrupted when its tag is absent, yet parsing continues so present
      // tables are still loaded; the analysis block later runs only if every lookup succeeded.
      if( position >= 0 )
      {
        stream.Position = position;
        _tableCMap = new CMap();
        _tableCMap.Load( stream );
      }

      // head
      position = FindTablePosition( Xceed.Pdf.Utils.TrueType.Defs.TagHead );
      if( position >= 0 )
      {
        stream.Position = position;
        _tableHead = new Head();
        _tableHead.Load( stream );
      }

      // loca
      directory = FindDirectory( Xceed.Pdf.Utils.TrueType.Defs.TagLoca );
      // Loca needs the directory length, not just its offset, and needs head first because
      // IndexToLocFormat picks the entry size: format 0 stores 2-byte entries, so a 1000-byte
      // table gives 500 offsets; any other value stores 4-byte entries, giving 250.
      if( directory != null && _tableHead != null )
      {
        stream.Position = (int)directory.Offset;
        _tableLoca = new Loca();
        if( _tableHead.IndexToLocFormat == 0 )
        {
          _tableLoca.Short = true;
          _tableLoca.Length = (int)( directory.Length / 2 );
        }
        else
        {
          _tableLoca.Short = false;
          _tableLoca.Length = (int)( directory.Length / 4 );
        }
        _tableLoca.Load( stream );
      }

      // hhea
      position = FindTablePosition( Xceed.Pdf.Utils.TrueType.Defs.TagHHea );
      if( position >= 0 )
      {
        stream.Position = position;
        _tableHHea = new HHea();
        _tableHHea.Load( stream );
      }

      // maxp
      position = FindTablePosition( Xceed.Pdf.Utils.TrueType.Defs.TagMaxP );
      if( position >= 0 )
      {
        stream.Position = position;
        _tableMaxP = new MaxP();
        _tableMaxP.Load( stream );
      }

      // hmtx
      position = FindTablePosition( Xceed.Pdf.Utils.TrueType.Defs.TagHMtx );
      if( position >= 0 )
      {
        stream.Position = position;
        _tableHMtx = new HMtx();
        // HMtx.Load sizes its reads from HHea.NumberOfHMetrics and MaxP.NumGlyphs, so hhea and
        // maxp must already be parsed and attached here; either being null leaves Metrics null.
        _tableHMtx.HHea = _tableHHea;
        _tableHMtx.MaxP = _tableMaxP;
        _tableHMtx.Load( stream );
      }

      // name
      position = FindTablePosition( Xceed.Pdf.Utils.TrueType.Defs.TagName );
      if( position >= 0 )
      {
        stream.Position = position;
        _tableName = new Name();
        _tableName.Load( stream );
      }

      // OS/2
      position = FindTablePosition( Xceed.Pdf.Utils.TrueType.Defs.TagOS2 );
      if( position >= 0 )
      {
        stream.Position = position;
        _tableOS2 = new OS2();
        _tableOS2.Load( stream );
      }

      // post
      position = FindTablePosition( Xceed.Pdf.Utils.TrueType.Defs.TagPost );
      if( position >= 0 )
      {
        stream.Position = position;
        _tablePost = new Post();
        _tablePost.Load( stream );
      }

      // Analise data
      if( !_corrupted )
      {
        // Font name
        if( _tableName.Names[ 6 ].Length > 0 )
        {
          // Entry 6 of the name table's Names becomes both Name and the descriptor's FontName, and
          // only when it is non-empty.
          _name = _tableName.Names[ 6 ];
          _descriptor.FontName = _name;
        }
        
        // Ascent, descent and height
        if (_tableHead.UnitsPerEm != 0)
        {
          // Win ascent and descent are divided by units per em to give fractions of the em: with
          // 2048 units per em, an ascent of 1854 gives about 0.905. The zero check leaves these at
          // 0 instead of dividing by zero.
          _ascent = (float)_tableOS2.USWinAscent / (float)_tableHead.UnitsPerEm;
          _descent = (float)_tableOS2.USWinDescent / (float)_tableHead.UnitsPerEm;
          _height = (float)( _tableOS2.USWinAscent + _tableOS2.USWinDescent ) / (float)_tableHead.UnitsPerEm;
        }

        // Descriptor
        _descriptor.FontAscent = ValueToPoints( _tableOS2.STypoAscender, true );
        _descriptor.FontDescent = ValueToPoints( _tableOS2.STypoDescender, true );
        // Only a positive cap height is copied; otherwise FontCapHeight keeps whatever Descriptor
        // holds.
        if( _tableOS2.SCapHeight > 0 )
          _descriptor.FontCapHeight = _tableOS2.SCapHeight;
        float weight = _tableOS2.USWeightClass / 65;
        // The vertical stem width is estimated from the OS/2 weight class as 50 plus the square of
        // the weight class over 65, rounded by adding 0.5 before truncation.
        _descriptor.FontStemVertical = (int)( 50.0f + weight * weight + 0.5f );
        // The head bounding box is scaled to 1000 units per em and turned into origin plus size:
        // an xMin of -200 and an xMax of 1000 give left -200 and width 1200.
        int left = ValueToPoints( _tableHead.XMin, true );
        int bottom = ValueToPoints( _tableHead.YMin, true );
        int width = ValueToPoints( _tableHead.XMax, true ) - left;
        int height = ValueToPoints( _tableHead.YMax, true ) - bottom;
        _descriptor.FontBBox = new Xceed.Drawing.RectangleF( (float)left, (float)bottom, (float)width, (float)height );
        // The post italic angle is a 16.16 fixed-point number, so dividing by 65536 gives degrees:
        // -786432 becomes -12.0.
        _descriptor.FontItalicAngle = (float)_tablePost.ItalicAngle / 65536.0f;

        bool isFixedPitch = ( _tablePost.IsFixedPitch != 0 );

        // Bits follow the PDF font descriptor flags: 1 fixed pitch, 4 symbolic, 32 nonsymbolic, 64
        // italic, 262144 force bold. A Windows cmap with encoding id 0, the symbol encoding, swaps
        // nonsymbolic for symbolic.
        uint flags = 32u; // Nonsymbolic
        if( _tableCMap.Win != null && _tableCMap.Win.EncodingId == 0 ) // Symbol
        {
          flags |= 4u; // Symbolic
          flags &= ~32u;
          _symbolic = true;
        }
        if( isFixedPitch )
          flags |= 1u; // Fixed pitch
        // OS/2 fsSelection bit 0 is italic and bit 5 is bold; bold is passed on as force bold.
        if( ( _tableOS2.FSSelection & 1 ) == 1 )
          flags |= 64u; // Italic
        if( ( _tableOS2.FSSelection & 32 ) == 32 )
          flags |= 262144u; // Force bold
        _descriptor.FontFlags = flags;

        // Glyph ids at or above this count have no hmtx entry of their own, so both loops below
        // clamp them to the last entry, which in TrueType carries the shared advance width; with a
        // count of 0 the clamp yields -1 and the character is skipped.
        int numberOfHMetrics = _tableHHea.NumberOfHMetrics;

        // Generate width table for win encoding
        if( _tableCMap.Win != null )
        {
          int i = 0;

          // SegCountX2 stores twice the segment count. The glyph id array is whatever follows the
          // 16-byte header and the four 2-byte-per-segment arrays: a 100-byte subtable with 4
          // segments leaves 100 - 48 = 52 bytes, or 26 entries, which bounds idx below.
          int segCount = _tableCMap.Win.SegCountX2 / 2;
          int array = _tableCMap.Win.Length - ( 16 + 8 * segCount );
          int elementCount = array / 2;

          // When the OS/2 table is version 0, or the top bit of its first code-page range word is
          // set, codes 0xF000 to 0xF0FF are folded onto 0x00 to 0xFF, so 0xF041 is stored under
          // 0x41 and single-byte text can reach glyphs mapped into that private-use block.
          bool handlePrivate = false;
          if( _tableOS2.Version == 0 )
            handlePrivate = true;
          else if( _tableOS2.Version > 0 && ( _tableOS2.ULCodePageRange[ 0 ] & 0x80000000 ) == 0x80000000 )
            handlePrivate = true;

          // Walks each format 4 segment and every code from its start to its end inclusive,
          // resolving a glyph id and recording a width and an id per character.
          for( ; i < segCount; i++ )
          {
            int beg = _tableCMap.Win.StartCount[ i ];
            int end = _tableCMap.Win.EndCount[ i ];

            for( int j = beg; j <= end; j++ )
            {
              int glyphId = 0;

              // With no range offset the glyph is the code plus the delta, modulo 65536: code 0x41
              // with delta -29 gives 36.
              if( _tableCMap.Win.IdRangeOffs[ i ] == 0 )
              {
                glyphId = ( j + _tableCMap.Win.IdDelta[ i ] ) & 0xFFFF;
              }
              else
              {
                // The range offset counts bytes from this segment's own IdRangeOffs slot; halving
                // it counts words, and subtracting the segCount - i slots still before
                // GlyphIdArray turns it into an index there. With segCount 3, i 1, offset 6 and a
                // code two past the start: 3 + 2 - 2 = 3.
                int idx = ( _tableCMap.Win.IdRangeOffs[ i ] / 2 + ( j - beg ) - ( segCount - i ) );

                // Out-of-range indexes and zero entries leave glyph 0; a non-zero entry still gets
                // the segment delta added.
                if( ( idx >= 0 ) && ( idx < elementCount ) && ( _tableCMap.Win.GlyphIdArray[ idx ] != 0 ) )
                  glyphId = ( _tableCMap.Win.GlyphIdArray[ idx ] + _tableCMap.Win.IdDelta[ i ] ) & 0xFFFF;
              }

              if( glyphId >= numberOfHMetrics )
                glyphId = numberOfHMetrics - 1;

              if( glyphId >= 0 )
              {
                char ch = (char)j;

                if( handlePrivate && ( j >= 0xF000 ) && ( j <= 0xF0FF ) )
                  ch = (char)( j - 0xF000 );

                // Widths are converted to 1000-unit space without rounding, and the id stored is
                // the clamped one.
                _glyphWidths.Add( ch, ValueToPoints( _tableHMtx.Metrics[ glyphId ].AdvanceWidth, false ) );
                _glyphIds.Add( ch, glyphId );
              }
            }
          }
        }

        // Generate width table for mac encoding
        if( _tableCMap.Mac != null )
        {
          // The Mac subtable is read as 256 byte-coded entries; it only fills characters the
          // Windows subtable did not already supply, so Windows mappings win.
          for( int i = 0; i < 256; i++ )
          {
            char ch = (char)i;
            int glyphId = _tableCMap.Mac.GlyphIdArray[ i ];

            if( glyphId >= numberOfHMetrics )
              glyphId = numberOfHMetrics - 1;

            if( glyphId >= 0 )
            {
              if( !_glyphWidths.Contains( ch ) )
                _glyphWidths.Add( ch, ValueToPoints( _tableHMtx.Metrics[ glyphId ].AdvanceWidth, false ) );

              if( !_glyphIds.Contains( ch ) )
                _glyphIds.Add( ch, glyphId );
            }
          }
        }

        // Font style
        if( ( flags & 262144u ) == 262144u )
          _style |= Xceed.Drawing.FontStyle.Bold;
        // Bold is set just above when force bold is in the flags, and Italic here when the italic
        // bit is; the symbolic and fixed-pitch bits do not affect the style.
        if( ( flags & 64u ) == 64u )
          _style |= Xceed.Drawing.FontStyle.Italic;
      }
    }

    /// <summary>
    /// Holds the parsed font bytes until Subset replaces them with the reduced font; the table
    /// objects keep describing the original bytes.
    /// </summary>
    internal byte[] Image
    {
      get
      {
        return _image;
      }
    }

    internal int ImageSize
    {
      get
      {
        return _imageSize;
      }
    }

    internal DirectoryCollection Directories
    {
      get
      {
        return _directories;
      }
    }

    internal CMap TableCMap
    {
      get
      {
        return _tableCMap;
      }
    }

    internal Head TableHead
    {
      get
      {
        return _tableHead;
      }
    }

    internal Loca TableLoca
    {
      get
      {
        return _tableLoca;
      }
    }

    internal HHea TableHHea
    {
      get
      {
        return _tableHHea;
      }
    }

    internal MaxP TableMaxP
    {
      get
      {
        return _tableMaxP;
      }
    }

    internal HMtx TableHMtx
    {
      get
      {
        return _tableHMtx;
      }
    }

    internal Name TableName
    {
      get
      {
        return _tableName;
      }
    }

    internal OS2 TableOS2
    {
      get
      {
        return _tableOS2;
      }
    }

    internal Post TablePost
    {
      get
      {
        return _tablePost;
      }
    }

    internal string Name
    {
      get
      {
        return _name;
      }
    }

    internal float Ascent
    {
      get
      {
        return _ascent;
      }
    }

    internal float Descent
    {
      get
      {
        return _descent;
      }
    }

    internal float Height
    {
      get
      {
        return _height;
      }
    }

    internal Xceed.Drawing.FontStyle Style
    {
      get
      {
        return _style;
      }
    }

    internal Xceed.Pdf.Utils.Collections.IntHash GlyphWidths
    {
      get
      {
        return _glyphWidths;
      }
    }

    internal Xceed.Pdf.Utils.Collections.IntHash GlyphIds
    {
      get
      {
        return _glyphIds;
      }
    }

    /// <summary>
    /// Glyph ids to keep when Subset runs; Subset adds glyph 0 and any composite components itself.
    /// </summary>
    internal Xceed.Pdf.Utils.Collections.IntHash ActiveGlyphs
    {
      get
      {
        return _activeGlyphs;
      }
    }

    internal Descriptor Descriptor
    {
      get
      {
        return _descriptor;
      }
    }

    internal bool Symbolic
    {
      get
      {
        return _symbolic;
      }
    }

    /// <summary>
    /// Set when the image is empty or when any FindTablePosition or FindDirectory lookup misses,
    /// including lookups made later by Subset.
    /// </summary>
    internal bool Corrupted
    {
      get
      {
        return _corrupted;
      }
    }

    /// <summary>
    /// Returns the table's byte offset in the image, or -1 when the tag is absent; a miss also sets
    /// _corrupted, so every lookup doubles as a required-table check.
    /// </summary>
    internal int FindTablePosition( byte[] tag )
    {
      int position = -1;

      int index = _directories.IndexOf( tag );
      if( index >= 0 )
      {
        position = (int)_directories[ index ].Offset;
      }
      else
      {
        _corrupted = true;
      }

      return position;
    }

    /// <summary>
    /// Like FindTablePosition but returns the whole directory entry, for callers that need the
    /// table length; returns null on a miss, which also sets _corrupted.
    /// </summary>
    internal Directory FindDirectory( byte[] tag )
    {
      Directory directory = null;

      int index = _directories.IndexOf( tag );
      if( index >= 0 )
      {
        directory = _directories[ index ];
      }
      else
      {
        _corrupted = true;
      }

      return directory;
    }

    /// <summary>
    /// Scales a value in font units to the 1000-unit em of PDF glyph space. With 2048 units per em,
    /// 1434 gives 700.2; rounding adds 0.5 away from zero before truncation, so 1434 gives 700 and
    /// -410 goes from -200.2 to -200.7, truncated to -200. Without rounding the fraction is
    /// truncated toward zero. Returns 0 when units per em is 0.
    /// </summary>
    internal int ValueToPoints( int value, bool round )
    {
      int points = 0;
      if (_tableHead.UnitsPerEm != 0)
      {
        float temp = (float)( value * 1000 ) / (float)_tableHead.UnitsPerEm;
        if( round )
        {
          if (temp < 0)
            temp -= 0.5f; // then truncate
          else
            temp += 0.5f;
        }
        points = (int)temp;
      }
      return points;
    }

    /// <summary>
    /// Rebuilds the image as a TrueType font that keeps only the glyf data of active glyphs and the
    /// ten listed tables. Dropped glyphs stay in loca as zero-length entries, so glyph ids, cmap
    /// and hmtx stay valid unchanged. Returns with the image untouched when the font is corrupted,
    /// glyf is absent, or the kept data would overflow an int.
    /// </summary>
    internal void Subset()
    {
      if( _corrupted )
        return;

      // Required tables
      // cmap
      // cvt
      // fpgm
      // glyf
      // head
      // hhea
      // hmtx
      // loca
      // maxp
      // prep

      int position = FindTablePosition( Defs.TagGlyf );
      if( position < 0 )
        return;

      // Keys() gives an array that the loop below also appends to; since glyphs.Size is reread
      // each pass, components found in composites are scanned in turn, and the Contains check
      // keeps each id once.
      Xceed.Pdf.Utils.Collections.IntArray glyphs = _activeGlyphs.Keys();

      // Always keep glyph 0
      int glyphId = 0;
      // Glyph 0 is the missing-glyph outline and is kept even when no character uses it.
      if( !_activeGlyphs.Contains( glyphId ) )
      {
        _activeGlyphs.Add( glyphId, glyphId );
        glyphs.Add( glyphId );
      }

      InputStream stream = new InputStream();
      stream.Buffer = _image;
      stream.Position = position;

      // Add the components of composite glyphs
      for( int i = 0; i < glyphs.Size; i++ )
      {
        glyphId = glyphs[ i ];
        // Ids with no valid loca entry are skipped here and again when copying.
        if( !IsGlyphInRange( glyphId, position ) )
          continue;

        int offset = _tableLoca.Offsets[ glyphId ];
        // Equal consecutive offsets mean an empty glyph with no outline data.
        if( offset == _tableLoca.Offsets[ glyphId + 1 ] )
          continue;

        stream.Position = position + offset;
        // The first short of a glyph is its contour count; a negative value marks a composite
        // glyph, whose components must be kept too.
        if( stream.ReadShort() >= 0 )
          continue;

        // Skip bounding box
        stream.Position += 8;

        bool moreComponents = true;
        while( moreComponents )
        {
          // Each component record starts with flags and a glyph id. Flag bit 0 makes the two
          // arguments words (4 bytes) instead of bytes (2); bits 3, 6 and 7 add a single scale (2
          // bytes), separate x and y scales (4) or a 2x2 matrix (8).
          int flags = stream.ReadUnsignedShort();
          int componentId = stream.ReadUnsignedShort();
          if( !_activeGlyphs.Contains( componentId ) )
          {
            _activeGlyphs.Add( componentId, componentId );
            glyphs.Add( componentId );
          }

          // Arguments are words or bytes
          if( ( flags & 1 ) != 0 )
            stream.Position += 4;
          else
            stream.Position += 2;

          // Scale, x/y scale or 2x2 transformation
          if( ( flags & 8 ) != 0 )
            stream.Position += 2;
          else if( ( flags & 64 ) != 0 )
            stream.Position += 4;
          else if( ( flags & 128 ) != 0 )
            stream.Position += 8;

          // Flag bit 5 says another component record follows.
          if( ( flags & 32 ) == 0 )
            moreComponents = false;
        }
      }

      // The copy loop below walks glyph indexes in order with a single pointer into this list, so
      // the list must be sorted.
      glyphs.Sort();

      // Build the glyf table
      long glyfTotal = 0;
      for( int i = 0, count = glyphs.Size; i < count; i++ )
      {
        glyphId = glyphs[ i ];
        if( IsGlyphInRange( glyphId, position ) )
          glyfTotal += _tableLoca.Offsets[ glyphId + 1 ] - _tableLoca.Offsets[ glyphId ];
      }
      // The total is summed as a long and must leave room for padding up to a 4-byte multiple;
      // otherwise the subset is abandoned.
      if( glyfTotal > int.MaxValue - 3 )
        return;
      int glyfLength = (int)glyfTotal;

      // (n + 3) & ~3 rounds up to a multiple of 4: 10 becomes 12 and 12 stays 12; the pad bytes
      // stay zero.
      byte[] glyf = new byte[ ( glyfLength + 3 ) & ~3 ];
      int[] offsets = new int[ _tableLoca.Length ];
      int nextGlyph = 0;
      int glyfOffset = 0;
      // Every original loca slot gets the current write position, so dropped glyphs become
      // zero-length: keeping only glyphs 0 and 2 with 20 and 30 bytes gives offsets 0, 20, 20, 50,
      // 50 and so on. The last slot ends up holding the copied total.
      for( int i = 0; i < offsets.Length; i++ )
      {
        offsets[ i ] = glyfOffset;
        if( nextGlyph < glyphs.Size && glyphs[ nextGlyph ] == i )
        {
          nextGlyph++;
          // nextGlyph advances before the range check so an invalid id cannot stall the walk.
          if( !IsGlyphInRange( i, position ) )
            continue;
          int offset = _tableLoca.Offsets[ i ];
          int length = _tableLoca.Offsets[ i + 1 ] - offset;
          if( length > 0 )
          {
            stream.Position = position + offset;
            stream.ReadBlock( glyf, glyfOffset, length );
            glyfOffset += length;
          }
        }
      }

      // Build the loca table
      int locaLength = 0;
      // The short format stores half the offset in 16 bits, so it relies on each offset being
      // even. That holds because short loca offsets were doubled on load and every copied length
      // is a difference of two such offsets.
      if( _tableLoca.Short )
        locaLength = offsets.Length * 2;
      else
        locaLength = offsets.Length * 4;

      byte[] loca = new byte[ ( locaLength + 3 ) & ~3 ];
      OutputStream locaStream = new OutputStream();
      for( int i = 0; i < offsets.Length; i++ )
      {
        if( _tableLoca.Short )
          locaStream.WriteUnsignedShort( (ushort)( offsets[ i ] / 2 ) );
        else
          locaStream.WriteUnsignedInt( (uint)offsets[ i ] );
      }
      // Copies the written entries into a buffer padded to 4 bytes, which is used for both the
      // checksum and the output.
      System.Array.Copy( locaStream.Buffer, 0, loca, 0, locaStream.Size );

      // These are the ten tables kept, listed in ascending tag order, which is the order their
      // directory entries are written.
      Xceed.Pdf.Utils.Collections.Array tags = new Xceed.Pdf.Utils.Collections.Array();
      tags.Add( Defs.TagCMap );
      tags.Add( Defs.TagCVT );
      tags.Add( Defs.TagFPGM );
      tags.Add( Defs.TagGlyf );
      tags.Add( Defs.TagHead );
      tags.Add( Defs.TagHHea );
      tags.Add( Defs.TagHMtx );
      tags.Add( Defs.TagLoca );
      tags.Add( Defs.TagMaxP );
      tags.Add( Defs.TagPrep );

      int tableCount = 0;
      // Counts which of these exist; FindDirectory also sets _corrupted for each absent tag, so a
      // font lacking cvt, fpgm or prep ends with Corrupted true after subsetting.
      for( int i = 0, count = tags.Size; i < count; i++ )
      {
        if( FindDirectory( (byte[])tags[ i ] ) != null )
          tableCount++;
      }

      // Write TrueType header
      OutputStream output = new OutputStream();
      // Writes the offset table: version 1.0 as 0x00010000, the table count, searchRange = 16 *
      // 2^entrySelector, entrySelector from the Defs lookup, and rangeShift = 16 * (count -
      // 2^entrySelector). With 10 tables and a selector of 3, these are 128, 3 and 32.
      output.WriteUnsignedInt( 0x00010000 );
      output.WriteUnsignedShort( (ushort)tableCount );
      int entrySelector = Defs.EntrySelector[ tableCount ];
      output.WriteUnsignedShort( (ushort)( ( 1 << entrySelector ) * 16 ) );
      output.WriteUnsignedShort( (ushort)entrySelector );
      output.WriteUnsignedShort( (ushort)( ( tableCount - ( 1 << entrySelector ) ) * 16 ) );

      // Write TrueType directories
      int tableOffset = 16 * tableCount + 12;
      // Table data starts right after the 12-byte header and the 16-byte entries, so 10 tables
      // start at 172. Each offset then advances by the table length padded to 4 bytes, matching
      // how the data is written below.
      for( int i = 0, count = tags.Size; i < count; i++ )
      {
        byte[] tag = (byte[])tags[ i ];
        Directory directory = FindDirectory( tag );
        if( directory == null )
          continue;

        int tableLength = 0;
        output.WriteBlock( tag );
        if( Utils.Equal( tag, Defs.TagGlyf ) )
        {
          // glyf and loca get the checksums and lengths of the new data, with the checksum taken
          // over the padded buffer; other tables reuse their original entry.
          output.WriteUnsignedInt( Utils.Checksum( glyf ) );
          tableLength = glyfLength;
        }
        else if( Utils.Equal( tag, Defs.TagLoca ) )
        {
          output.WriteUnsignedInt( Utils.Checksum( loca ) );
          tableLength = locaLength;
        }
        else
        {
          output.WriteUnsignedInt( directory.Checksum );
          tableLength = (int)directory.Length;
        }
        output.WriteUnsignedInt( (uint)tableOffset );
        output.WriteUnsignedInt( (uint)tableLength );
        tableOffset += ( tableLength + 3 ) & ~3;
      }

      // Write TrueType tables
      for( int i = 0, count = tags.Size; i < count; i++ )
      {
        byte[] tag = (byte[])tags[ i ];
        Directory directory = FindDirectory( tag );
        if( directory == null )
          continue;

        // Writing must follow the same tag order and padding as the directory so the offsets
        // written above land on each table.
        if( Utils.Equal( tag, Defs.TagGlyf ) )
        {
          output.WriteBlock( glyf );
          glyf = null;
        }
        else if( Utils.Equal( tag, Defs.TagLoca ) )
        {
          output.WriteBlock( loca );
          loca = null;
        }
        else
        {
          // Unchanged tables are read from the original image, which stream still points to, into
          // a zero-padded buffer of the padded length.
          byte[] table = new byte[ ( (int)directory.Length + 3 ) & ~3 ];
          stream.Position = (int)directory.Offset;
          stream.ReadBlock( table, (int)directory.Length );
          output.WriteBlock( table );
        }
      }

      // The image is swapped only now, after every read from the original bytes is done; the
      // parsed table objects still describe the original font.
      _image = output.Buffer;
      _imageSize = output.Size;
    }

    /// <summary>
    /// True when glyphId and the next id both index loca, the offsets do not run backward, and the
    /// end offset stays inside the image measured from the glyf start. A null Offsets array, which
    /// Loca leaves when it reads no entries, puts every id out of range.
    /// </summary>
    private bool IsGlyphInRange( int glyphId, int glyfPosition )
    {
      int[] offsets = _tableLoca.Offsets;
      if( offsets == null || glyphId < 0 || glyphId + 1 >= offsets.Length )
        return false;
      int offset = offsets[ glyphId ];
      int next = offsets[ glyphId + 1 ];
      return offset >= 0 && offset <= next && next <= _image.Length - glyfPosition;
    }

    /// <summary>
    /// Returns the name found for the character by a linear scan of UnicodeDefs.AGLMap. Otherwise
    /// it returns "g" plus the glyph id for characters above 0xFF, such as g123, and "bullet" for
    /// unmatched single-byte characters.
    /// </summary>
    internal string AGLName( char ch )
    {
      // Check AGL
      for( int i = 0, count = UnicodeDefs.AGLMap.Length; i < count; i++ )
      {
        UnicodeDefs.AGLItem aglItem = UnicodeDefs.AGLMap[ i ];
        if( aglItem.GlyphCode == ch )
        {
          return aglItem.GlyphName;
        }
      }

      // Return custom glyph name
      if( ch > 0xFF )
      {
        int glyphId = _glyphIds.Value( ch );
        return "g" + glyphId.ToString();
      }

      return "bullet";
    }

    /// <summary>
    /// Falls back to 1000, a full em in 1000-unit space, for characters that no cmap subtable
    /// mapped.
    /// </summary>
    internal int GlyphWidth( char ch )
    {
      if( _glyphWidths.Contains( ch ) )
        return _glyphWidths.Value( ch );
      return 1000;
    }

    internal int GlyphId( char ch )
    {
      return _glyphIds.Value( ch );
    }

    private byte[] _image;
    private int _imageSize;
    private DirectoryCollection _directories;
    private CMap _tableCMap;
    private Head _tableHead;
    private Loca _tableLoca;
    private HHea _tableHHea;
    private MaxP _tableMaxP;
    private HMtx _tableHMtx;
    private Name _tableName;
    private OS2 _tableOS2;
    private Post _tablePost;
    private string _name;
    private float _ascent;
    private float _descent;
    private float _height;
    private Xceed.Drawing.FontStyle _style;
    private Xceed.Pdf.Utils.Collections.IntHash _glyphWidths;
    private Xceed.Pdf.Utils.Collections.IntHash _glyphIds;
    private Xceed.Pdf.Utils.Collections.IntHash _activeGlyphs;
    private Descriptor _descriptor;
    private bool _symbolic;
    private bool _corrupted;
  }

  #endregion Font
}

namespace Xceed.Pdf.Utils.TrueType
{
  #region Head - Font header table

  /// <summary>
  /// Holds the TrueType head table fields, which Load reads in file order.
  /// </summary>
  internal class Head
  {
    internal Head()
    {
      _version = 0;
      _fontRevision = 0;
      _checkSumAdjustment = 0;
      _magicNumber = 0;
      _flags = 0;
      _unitsPerEm = 0;
      _created = new uint[ 2 ];
      _modified = new uint[ 2 ];
      _xMin = 0;
      _yMin = 0;
      _xMax = 0;
      _yMax = 0;
      _macStyle = 0;
      _lowestRecPPEM = 0;
      _fontDirectionHint = 0;
      _indexToLocFormat = 0;
      _glyphDataFormat = 0;
    }

    internal int Version
    {
      get
      {
        return _version;
      }
      set
      {
        _version = value;
      }
    }

    internal int FontRevision
    {
      get
      {
        return _fontRevision;
      }
      set
      {
        _fontRevision = value;
      }
    }

    internal uint CheckSumAdjustment
    {
      get
      {
        return _checkSumAdjustment;
      }
      set
      {
        _checkSumAdjustment = value;
      }
    }

    internal uint MagicNumber
    {
      get
      {
        return _magicNumber;
      }
      set
      {
        _magicNumber = value;
      }
    }

    internal ushort Flags
    {
      get
      {
        return _flags;
      }
      set
      {
        _flags = value;
      }
    }

    internal ushort UnitsPerEm
    {
      get
      {
        return _unitsPerEm;
      }
      set
      {
        _unitsPerEm = value;
      }
    }

    internal uint[] Created
    {
      get
      {
        return _created;
      }
      set
      {
        _created = value;
      }
    }

    internal uint[] Modified
    {
      get
      {
        return _modified;
      }
      set
      {
        _modified = value;
      }
    }

    internal short XMin
    {
      get
      {
        return _xMin;
      }
      set
      {
        _xMin = value;
      }
    }

    internal short YMin
    {
      get
      {
        return _yMin;
      }
      set
      {
        _yMin = value;
      }
    }

    internal short XMax
    {
      get
      {
        return _xMax;
      }
      set
      {
        _xMax = value;
      }
    }

    internal short YMax
    {
      get
      {
        return _yMax;
      }
      set
      {
        _yMax = value;
      }
    }

    internal ushort MacStyle
    {
      get
      {
        return _macStyle;
      }
      set
      {
        _macStyle = value;
      }
    }

    internal ushort LowestRecPPEM
    {
      get
      {
        return _lowestRecPPEM;
      }
      set
      {
        _lowestRecPPEM = value;
      }
    }

    internal short FontDirectionHint
    {
      get
      {
        return _fontDirectionHint;
      }
      set
      {
        _fontDirectionHint = value;
      }
    }

    internal short IndexToLocFormat
    {
      get
      {
        return _indexToLocFormat;
      }
      set
      {
        _indexToLocFormat = value;
      }
    }

    internal short GlyphDataFormat
    {
      get
      {
        return _glyphDataFormat;
      }
      set
      {
        _glyphDataFormat = value;
      }
    }

    /// <summary>
    /// Reads 54 bytes in the head table's field order; reads past the buffer end yield 0 rather
    /// than throwing. The 64-bit created and modified dates are read high word first into index 1,
    /// then the low word into index 0.
    /// </summary>
    internal void Load( InputStream stream )
    {
      _version = stream.ReadInt();
      _fontRevision = stream.ReadInt();
      _checkSumAdjustment = stream.ReadUnsignedInt();
      _magicNumber = stream.ReadUnsignedInt();
      _flags = stream.ReadUnsignedShort();
      // UnitsPerEm is the divisor for all of Font's scaling; a value of 0 makes those results 0.
      _unitsPerEm = stream.ReadUnsignedShort();
      _created[ 1 ] = stream.ReadUnsignedInt();
      _created[ 0 ] = stream.ReadUnsignedInt();
      _modified[ 1 ] = stream.ReadUnsignedInt();
      _modified[ 0 ] = stream.ReadUnsignedInt();
      _xMin = stream.ReadShort();
      _yMin = stream.ReadShort();
      _xMax = stream.ReadShort();
      _yMax = stream.ReadShort();
      _macStyle = stream.ReadUnsignedShort();
      _lowestRecPPEM = stream.ReadUnsignedShort();
      _fontDirectionHint = stream.ReadShort();
      // IndexToLocFormat decides whether Font reads loca as 2-byte or 4-byte entries.
      _indexToLocFormat = stream.ReadShort();
      _glyphDataFormat = stream.ReadShort();
    }

    private int _version;
    private int _fontRevision;
    private uint _checkSumAdjustment;
    private uint _magicNumber;
    private ushort _flags;
    private ushort _unitsPerEm;
    private uint[] _created;
    private uint[] _modified;
    private short _xMin;
    private short _yMin;
    private short _xMax;
    private short _yMax;
    private ushort _macStyle;
    private ushort _lowestRecPPEM;
    private short _fontDirectionHint;
    private short _indexToLocFormat;
    private short _glyphDataFormat;
  }

  #endregion Head - Font header table
}

namespace Xceed.Pdf.Utils.TrueType
{
  #region HHea - Horizontal header table

  /// <summary>
  /// Holds the hhea table fields, which Load reads in file order.
  /// </summary>
  internal class HHea
  {
    internal HHea()
    {
      _version = 0;
      _ascender = 0;
      _descender = 0;
      _lineGap = 0;
      _advanceWidthMax = 0;
      _minLeftSideBearing = 0;
      _minRightSideBearing = 0;
      _xMaxExtent = 0;
      _caretSlopeRise = 0;
      _caretSlopeRun = 0;
      _res1 = 0;
      _res2 = 0;
      _res3 = 0;
      _res4 = 0;
      _res5 = 0;
      _metricDataFormat = 0;
      _numberOfHMetrics = 0;
    }

    internal int Version
    {
      get
      {
        return _version;
      }
      set
      {
        _version = value;
      }
    }

    internal short Ascender
    {
      get
      {
        return _ascender;
      }
      set
      {
        _ascender = value;
      }
    }

    internal short Descender
    {
      get
      {
        return _descender;
      }
      set
      {
        _descender = value;
      }
    }

    internal short LineGap
    {
      get
      {
        return _lineGap;
      }
      set
      {
        _lineGap = value;
      }
    }

    internal ushort AdvanceWidthMax
    {
      get
      {
        return _advanceWidthMax;
      }
      set
      {
        _advanceWidthMax = value;
      }
    }

    internal short MinLeftSideBearing
    {
      get
      {
        return _minLeftSideBearing;
      }
      set
      {
        _minLeftSideBearing = value;
      }
    }

    internal short MinRightSideBearing
    {
      get
      {
        return _minRightSideBearing;
      }
      set
      {
        _minRightSideBearing = value;
      }
    }

    internal short XMaxExtent
    {
      get
      {
        return _xMaxExtent;
      }
      set
      {
        _xMaxExtent = value;
      }
    }

    internal short CaretSlopeRise
    {
      get
      {
        return _caretSlopeRise;
      }
      set
      {
        _caretSlopeRise = value;
      }
    }

    internal short CaretSlopeRun
    {
      get
      {
        return _caretSlopeRun;
      }
      set
      {
        _caretSlopeRun = value;
      }
    }

    internal short Res1
    {
      get
      {
        return _res1;
      }
      set
      {
        _res1 = value;
      }
    }

    internal short Res2
    {
      get
      {
        return _res2;
      }
      set
      {
        _res2 = value;
      }
    }

    internal short Res3
    {
      get
      {
        return _res3;
      }
      set
      {
        _res3 = value;
      }
    }

    internal short Res4
    {
      get
      {
        return _res4;
      }
      set
      {
        _res4 = value;
      }
    }

    internal short Res5
    {
      get
      {
        return _res5;
      }
      set
      {
        _res5 = value;
      }
    }

    internal short MetricDataFormat
    {
      get
      {
        return _metricDataFormat;
      }
      set
      {
        _metricDataFormat = value;
      }
    }

    internal ushort NumberOfHMetrics
    {
      get
      {
        return _numberOfHMetrics;
      }
      set
      {
        _numberOfHMetrics = value;
      }
    }

    /// <summary>
    /// Reads 36 bytes in the hhea field order, including five reserved shorts; out-of-range reads
    /// yield 0.
    /// </summary>
    internal void Load( InputStream stream )
    {
      _version = stream.ReadInt();
      _ascender = stream.ReadShort();
      _descender = stream.ReadShort();
      _lineGap = stream.ReadShort();
      _advanceWidthMax = stream.ReadUnsignedShort();
      _minLeftSideBearing = stream.ReadShort();
      _minRightSideBearing = stream.ReadShort();
      _xMaxExtent = stream.ReadShort();
      _caretSlopeRise = stream.ReadShort();
      _caretSlopeRun = stream.ReadShort();
      _res1 = stream.ReadShort();
      _res2 = stream.ReadShort();
      _res3 = stream.ReadShort();
      _res4 = stream.ReadShort();
      _res5 = stream.ReadShort();
      _metricDataFormat = stream.ReadShort();
      // NumberOfHMetrics sizes the hmtx table and is the clamp limit for glyph ids in Font.
      _numberOfHMetrics = stream.ReadUnsignedShort();
    }

    private int _version;
    private short _ascender;
    private short _descender;
    private short _lineGap;
    private ushort _advanceWidthMax;
    private short _minLeftSideBearing;
    private short _minRightSideBearing;
    private short _xMaxExtent;
    private short _caretSlopeRise;
    private short _caretSlopeRun;
    private short _res1;
    private short _res2;
    private short _res3;
    private short _res4;
    private short _res5;
    private short _metricDataFormat;
    private ushort _numberOfHMetrics;
  }

  #endregion HHea - Horizontal header table
}

namespace Xceed.Pdf.Utils.TrueType
{
  #region HMtx - Horizontal metrics

  /// <summary>
  /// Holds the hmtx table: one advance width and left side bearing per long metric, then bare left
  /// side bearings for the remaining glyphs.
  /// </summary>
  internal class HMtx
  {
    internal HMtx()
    {
      _hHea = null;
      _maxP = null;
      _metrics = null;
      _lsbs = null;
    }

    internal HHea HHea
    {
      get
      {
        return _hHea;
      }
      set
      {
        _hHea = value;
      }
    }

    internal MaxP MaxP
    {
      get
      {
        return _maxP;
      }
      set
      {
        _maxP = value;
      }
    }

    internal MetricCollection Metrics
    {
      get
      {
        return _metrics;
      }
      set
      {
        _metrics = value;
      }
    }

    internal short[] Lsbs
    {
      get
      {
        return _lsbs;
      }
      set
      {
        _lsbs = value;
      }
    }

    /// <summary>
    /// Needs HHea and MaxP attached first; without them, or with zero long metrics, it returns and
    /// leaves Metrics null. Each long metric takes 4 bytes: with 300 glyphs and 250 metrics, 250
    /// pairs are read and then 50 bearings.
    /// </summary>
    internal void Load( InputStream stream )
    {
      if( _hHea == null || _maxP == null )
        return;

      int numberOfHMetrics = _hHea.NumberOfHMetrics;
      // A glyph count below the metric count gives a negative value, and no bearings are read.
      int numberOfLSBs = _maxP.NumGlyphs - numberOfHMetrics;
      if( numberOfHMetrics == 0 )
        return;

      _metrics = new MetricCollection();
      for( int i = 0; i < numberOfHMetrics; i++ )
      {
        Metric metric = new Metric();
        metric.AdvanceWidth = stream.ReadUnsignedShort();
        metric.Lsb = stream.ReadShort();
        _metrics.Add( metric );
      }

      if( numberOfLSBs > 0 )
      {
        _lsbs = new short[ numberOfLSBs ];
        for( int i = 0; i < numberOfLSBs; i++ )
        {
          _lsbs[ i ] = stream.ReadShort();
        }
      }
    }

    private HHea _hHea;
    private MaxP _maxP;
    private MetricCollection _metrics;
    private short[] _lsbs;
  }

  #endregion HMtx - Horizontal metrics
}

namespace Xceed.Pdf.Utils.TrueType
{
  #region InputStream

  /// <summary>
  /// A cursor over a byte array with big-endian reads. Reads that would run past either end return
  /// 0 or copy nothing instead of throwing, and then leave Position unchanged.
  /// </summary>
  internal class InputStream
  {
    internal InputStream()
    {
      _buffer = null;
      _position = 0;
    }

    internal byte[] Buffer
    {
      get
      {
        return _buffer;
      }
      set
      {
        _buffer = value;
      }
    }

    internal int Size
    {
      get
      {
        return _buffer.Length;
      }
    }

    /// <summary>
    /// Position can be set anywhere, even negative or past the end; every read checks it.
    /// </summary>
    internal int Position
    {
      get
      {
        return _position;
      }
      set
      {
        _position = value;
      }
    }

    /// <summary>
    /// Returns 0 without advancing when Position is outside the buffer.
    /// </summary>
    internal byte ReadByte()
    {
      if( _position < 0 || _position >= _buffer.Length )
        return 0;
      return _buffer[ _position++ ];
    }

    /// <summary>
    /// Always returns an array of the requested size; bytes past the end of the buffer stay zero,
    /// and Position advances only by the bytes actually copied.
    /// </summary>
    internal byte[] ReadBlock( int size )
    {
      byte[] bytes = new byte[ size ];

      int length = _buffer.Length - _position;
      if( _position < 0 )
        length = 0;
      if( length > size )
        length = size;
      for( int i = 0; i < length; i++ )
      {
        bytes[ i ] = _buffer[ _position ];
        _position++;
      }

      return bytes;
    }

    internal void ReadBlock( byte[] buffer )
    {
      ReadBlock( buffer, 0, buffer.Length );
    }

    internal void ReadBlock( byte[] buffer, int size )
    {
      ReadBlock( buffer, 0, size );
    }

    /// <summary>
    /// Copies at most size bytes into buffer starting at offset, stopping early at the end of
    /// either array: with 5 bytes left in the source, a request for 8 copies 5.
    /// </summary>
    internal void ReadBlock( byte[] buffer, int offset, int size )
    {
      if( _position < 0 )
        return;

      int index = offset;

      int limit = buffer.Length;
      int length = _buffer.Length - _position;
      if( limit > offset + length )
        limit = offset + length;
      if( limit > offset + size )
        limit = offset + size;

      while( index < limit )
      {
        buffer[ index ] = _buffer[ _position ];
        _position++;
        index++;
      }
    }

    /// <summary>
    /// Big-endian: bytes 0x12 0x34 give 0x1234.
    /// </summary>
    internal ushort ReadUnsignedShort()
    {
      if( _position < 0 || _position > _buffer.Length - 2 )
        return 0;

      int u1 = _buffer[ _position++ ] << 8;
      int u2 = _buffer[ _position++ ];

      return (ushort)( u1 | u2 );
    }

    /// <summary>
    /// Same as ReadUnsignedShort, but the cast to short makes the top bit the sign: 0xFF 0xFE gives
    /// -2.
    /// </summary>
    internal short ReadShort()
    {
      if( _position < 0 || _position > _buffer.Length - 2 )
        return 0;

      int u1 = _buffer[ _position++ ] << 8;
      int u2 = _buffer[ _position++ ];

      return (short)( u1 | u2 );
    }

    /// <summary>
    /// Assembles four big-endian bytes. Shifting the first byte by 24 can set the int sign bit,
    /// which the uint cast reads as a large positive value.
    /// </summary>
    internal uint ReadUnsignedInt()
    {
      if( _position < 0 || _position > _buffer.Length - 4 )
        return 0;

      int u1 = _buffer[ _position++ ] << 24;
      int u2 = _buffer[ _position++ ] << 16;
      int u3 = _buffer[ _position++ ] << 8;
      int u4 = _buffer[ _position++ ];

      return (uint)( u1 | u2 | u3 | u4 );
    }

    /// <summary>
    /// Reads the same bytes as ReadUnsignedInt but returns them signed: 0xFF 0xFF 0xFF 0xFE gives
    /// -2.
    /// </summary>
    internal int ReadInt()
    {
      if( _position < 0 || _position > _buffer.Length - 4 )
        return 0;

      int u1 = _buffer[ _position++ ] << 24;
      int u2 = _buffer[ _position++ ] << 16;
      int u3 = _buffer[ _position++ ] << 8;
      int u4 = _buffer[ _position++ ];

      return u1 | u2 | u3 | u4;
    }

    private byte[] _buffer;
    private int _position;
  }

  #endregion InputStream
}

namespace Xceed.Pdf.Utils.TrueType
{
  #region Loca - Index to location

  /// <summary>
  /// Holds the loca table as byte offsets into glyf, one per glyph plus the end offset, whatever
  /// the stored entry size.
  /// </summary>
  internal class Loca
  {
    internal Loca()
    {
      _short = false;
      _length = 0;
      _offsets = null;
    }

    internal bool Short
    {
      set
      {
        _short = value;
      }
      get
      {
        return _short;
      }
    }

    internal int Length
    {
      get
      {
        return _length;
      }
      set
      {
        _length = value;
      }
    }

    internal int[] Offsets
    {
      get
      {
        return _offsets;
      }
      set
      {
        _offsets = value;
      }
    }

    /// <summary>
    /// Caps Length at the entries the remaining buffer can hold, so a directory length running past
    /// the image shrinks it, and Subset sizes its new loca from this Length. A length of 0 leaves
    /// Offsets null. Short entries store half the offset, so each is doubled: a stored 0x0010
    /// becomes 32.
    /// </summary>
    internal void Load( InputStream stream )
    {
      int available = stream.Size - stream.Position;
      if( stream.Position < 0 || available < 0 )
        available = 0;
      int maxLength = _short ? available / 2 : available / 4;
      if( _length > maxLength )
        _length = maxLength;
      if( _length < 0 )
        _length = 0;

      if( _length > 0 )
        _offsets = new int[ _length ];

      if( _short )
      {
        for( int i = 0; i < _length; i++ )
        {
          _offsets[ i ] = (int)stream.ReadUnsignedShort() * 2;
        }
      }
      else
      {
        for( int i = 0; i < _length; i++ )
        {
          _offsets[ i ] = (int)stream.ReadUnsignedInt();
        }
      }
    }

    private bool _short;
    private int _length;
    private int[] _offsets;
  }

  #endregion Loca - Index to location
}
