/*
 * Parses a TrueType cmap format 4 subtable from an InputStream into plain fields and parallel
 * per-segment arrays. Load reads the seven 16-bit header values, works out the segment count and
 * the glyph id array length from them, then reads the four segment arrays and the trailing glyph
 * ids in file order. The properties only expose the stored values; no character-to-glyph lookup
 * happens here, and EncodingId is left for the caller to set.
 */
using System;

namespace Xceed.Pdf.Utils.TrueType
{
  internal class CMapFormat4
  {
    #region Private Fields

    private ushort _encodingId;
    private ushort _format;
    private ushort _length;
    private ushort _version;
    private ushort _segCountX2;
    private ushort _searchRange;
    private ushort _entrySelector;
    private ushort _rangeShift;
    private ushort[] _endCount;
    private ushort[] _startCount;
    private short[] _idDelta;
    private ushort[] _idRangeOffs;
    private ushort[] _glyphIdArray;

    #endregion

    #region Constructor (1)

    internal CMapFormat4()
    {
      _encodingId = 0;
      _format = 0;
      _length = 0;
      _version = 0;
      _segCountX2 = 0;
      _searchRange = 0;
      _entrySelector = 0;
      _rangeShift = 0;
      _endCount = null;
      _startCount = null;
      _idDelta = null;
      _idRangeOffs = null;
      _glyphIdArray = null;
    }

    #endregion

    #region Public Properties (13)

    internal ushort EncodingId
    {
      get
      {
        return _encodingId;
      }
      set
      {
        _encodingId = value;
      }
    }

    internal ushort Format
    {
      get
      {
        return _format;
      }
      set
      {
        _format = value;
      }
    }

    internal ushort Length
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

    internal ushort Version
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

    internal ushort SegCountX2
    {
      get
      {
        return _segCountX2;
      }
      set
      {
        _segCountX2 = value;
      }
    }

    internal ushort SearchRange
    {
      get
      {
        return _searchRange;
      }
      set
      {
        _searchRange = value;
      }
    }

    internal ushort EntrySelector
    {
      get
      {
        return _entrySelector;
      }
      set
      {
        _entrySelector = value;
      }
    }

    internal ushort RangeShift
    {
      get
      {
        return _rangeShift;
      }
      set
      {
        _rangeShift = value;
      }
    }

    internal ushort[] EndCount
    {
      get
      {
        return _endCount;
      }
      set
      {
        _endCount = value;
      }
    }

    internal ushort[] StartCount
    {
      get
      {
        return _startCount;
      }
      set
      {
        _startCount = value;
      }
    }

    internal short[] IdDelta
    {
      get
      {
        return _idDelta;
      }
      set
      {
        _idDelta = value;
      }
    }

    internal ushort[] IdRangeOffs
    {
      get
      {
        return _idRangeOffs;
      }
      set
      {
        _idRangeOffs = value;
      }
    }

    internal ushort[] GlyphIdArray
    {
      get
      {
        return _glyphIdArray;
      }
      set
      {
        _glyphIdArray = value;
      }
    }

    #endregion

    #region Public Methods (1)

    internal void Load( InputStream stream )
    {
      // The stream must be positioned at the start of the subtable, because the header fields are
      // read back to back in this order.
      _format = stream.ReadUnsignedShort();
      _length = stream.ReadUnsignedShort();
      _version = stream.ReadUnsignedShort();
      _segCountX2 = stream.ReadUnsignedShort();
      _searchRange = stream.ReadUnsignedShort();
      _entrySelector = stream.ReadUnsignedShort();
      _rangeShift = stream.ReadUnsignedShort();

      // The header stores twice the segment count, so a stored value of 8 gives 4 segments.
      int segCount = _segCountX2 / 2;
      // The 16 bytes are the seven header words plus the 2-byte pad skipped below, and each
      // segment adds 8 bytes across the four arrays. For example, length 56 with 4 segments gives
      // (56 - 48) / 2 = 4 glyph ids.
      int glyphIdArrayLength = ( _length - ( 16 + 8 * segCount ) ) / 2;

      _endCount = new ushort[ segCount ];
      _startCount = new ushort[ segCount ];
      _idDelta = new short[ segCount ];
      _idRangeOffs = new ushort[ segCount ];

      // When the length leaves no room, the glyph id array is not allocated and the read loop at
      // the end runs zero times.
      if( glyphIdArrayLength > 0 )
        _glyphIdArray = new ushort[ glyphIdArrayLength ];

      for( int i = 0; i < segCount; i++ )
      {
        _endCount[ i ] = stream.ReadUnsignedShort();
      }

      // Skips the 2-byte pad between the endCount and startCount arrays; without it every
      // startCount would be read one word late.
      stream.Position += 2;

      for( int i = 0; i < segCount; i++ )
      {
        _startCount[ i ] = stream.ReadUnsignedShort();
      }

      for( int i = 0; i < segCount; i++ )
      {
        // Deltas are read as signed values, unlike the other arrays.
        _idDelta[ i ] = stream.ReadShort();
      }

      for( int i = 0; i < segCount; i++ )
      {
        _idRangeOffs[ i ] = stream.ReadUnsignedShort();
      }

      for( int i = 0; i < glyphIdArrayLength; i++ )
      {
        _glyphIdArray[ i ] = stream.ReadUnsignedShort();
      }
    }

    #endregion
  }
}
