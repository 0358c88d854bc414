using System;
using System.IO;
using System.Text;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Streams;

namespace Xceed.Zip
{
  /// <summary>
  /// The name and comment in UTF-16: name length and comment length (2 bytes each, in
  /// characters), then the name, then the comment (little-endian UTF-16).
  /// </summary>
  internal class UnicodeExtraHeader : ExtraHeader
  {
    public const short UnicodeSignature = 0x554E;

    public UnicodeExtraHeader()
      : base( UnicodeSignature )
    {
    }

    /// <summary>
    /// This object keeps no per-item state, since everything read goes into header, so one instance
    /// serves all items.
    /// </summary>
    public override ExtraHeader CreateInstance( ItemHeader header )
    {
      return this;
    }

    public override bool Read( ItemHeader header, ItemHeader.TransientData transientData, byte[] data, int offset, int size, bool fromCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      if( data == null )
        throw new ArgumentNullException( "data" );

      // At least the two 2-byte length fields must be present.
      if( size < 4 )
        throw new InvalidZipStructureException( "The Unicode extra header's reported size is too small." );

      int nameLength = BitConverter.ToUInt16( data, offset );
      int commentLength = BitConverter.ToUInt16( data, offset + 2 );

      // Lengths are in characters, 2 bytes each. For example, a name of 5 and a comment of 3 need
      // 4 + 16 = 20 bytes.
      if( 4 + ( nameLength + commentLength ) * 2 > size )
        throw new InvalidZipStructureException( "The Unicode extra header's reported size is too small." );

      offset += 4;

      if( nameLength > 0 )
      {
        // This name replaces the one taken from the header's own name field. '/' becomes the
        // platform separator before FixFilename.
        string fileName = Encoding.Unicode.GetString( data, offset, nameLength * 2 );
        header.FileName = ItemHeader.FixFilename( fileName.Replace( '/', Xceed.Utils.Paths.Path.DirectorySeparatorChar ) );
        offset += nameLength * 2;
      }

      // A comment is taken only from the central header; a local-header copy is ignored.
      if( ( commentLength > 0 ) && fromCentralHeader )
        header.FileComment = Encoding.Unicode.GetString( data, offset, commentLength * 2 );

      return true;
    }

    public override short Write( ItemHeader header, ItemHeader.TransientData transientData, BinaryWriter writer, bool forCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      if( writer == null )
        throw new ArgumentNullException( "writer" );

      string fileName = ItemHeader.UnfixFilename( header.FileName );
      // The comment only goes in the central header, as the comment itself.
      string comment = forCentralHeader ? header.FileComment : string.Empty;

      if( comment == null )
        comment = string.Empty;

      // For example, a 10-character name with no comment gives 24. Totals beyond 32767 do not fit
      // the short.
      short dataSize = ( short )( 4 + ( fileName.Length + comment.Length ) * 2 );

      writer.Write( Signature );
      writer.Write( dataSize );
      writer.Write( ( ushort )fileName.Length );
      writer.Write( ( ushort )comment.Length );
      writer.Write( Encoding.Unicode.GetBytes( fileName ) );
      writer.Write( Encoding.Unicode.GetBytes( comment ) );

      // Adds the 2-byte signature and the 2-byte size written before the data.
      return ( short )( dataSize + 4 );
    }
  }

  /// <summary>
  /// Info-ZIP Unicode Path field: version (1), CRC-32 of the name as stored in the header, the
  /// name in UTF-8. Written only when the stored name is not UTF-8 and holds non-ASCII text.
  /// </summary>
  internal class UTF8FilenameExtraHeader : ExtraHeader
  {
    public const short UTF8FilenameSignature = 0x7075;

    public UTF8FilenameExtraHeader()
      : base( UTF8FilenameSignature )
    {
    }

    /// <summary>
    /// Holds no per-item state; the name goes into header.
    /// </summary>
    public override ExtraHeader CreateInstance( ItemHeader header )
    {
      return this;
    }

    public override bool Read( ItemHeader header, ItemHeader.TransientData transientData, byte[] data, int offset, int size, bool fromCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      if( data == null )
        throw new ArgumentNullException( "data" );

      // 5 bytes are the version byte plus the 4-byte CRC.
      if( size < 5 )
        throw new InvalidZipStructureException( "The UTF-8 file name extra header's reported size is too small." );

      // Other versions are not understood; returning false keeps the name already read.
      if( data[ offset ] != 1 )
        return false;

      uint crc = BitConverter.ToUInt32( data, offset + 1 );
      // Without the raw name there is nothing to check the CRC against, so the field is ignored.
      byte[] rawFileName = ( transientData != null ) ? transientData.RawFileName : null;

      // The field is outdated when the name was changed by a tool that ignores it.
      if( ( rawFileName == null ) || ( unchecked( ( uint )ChecksumStream.CalculateCrc32( rawFileName, 0, rawFileName.Length, 0 ) ) != crc ) )
        return false;

      // The UTF-8 name fills the rest of the field, after the version and CRC.
      string fileName = Encoding.UTF8.GetString( data, offset + 5, size - 5 );
      header.FileName = ItemHeader.FixFilename( fileName.Replace( '/', Xceed.Utils.Paths.Path.DirectorySeparatorChar ) );

      return true;
    }

    public override short Write( ItemHeader header, ItemHeader.TransientData transientData, BinaryWriter writer, bool forCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      if( writer == null )
        throw new ArgumentNullException( "writer" );

      // Not written when there is no raw name to checksum or when header.LanguageEncoding is set.
      if( ( transientData == null ) || ( transientData.RawFileName == null ) || header.LanguageEncoding )
        return 0;

      string fileName = ItemHeader.UnfixFilename( header.FileName );

      // Pure ASCII names already read the same from the raw field, so no extra field is written.
      if( !UTF8FilenameExtraHeader.ContainsNonASCII( fileName ) )
        return 0;

      byte[] utf8 = Encoding.UTF8.GetBytes( fileName );
      byte[] raw = transientData.RawFileName;
      // For example, "é.txt" is 6 UTF-8 bytes, giving a data size of 11 and a return of 15.
      short dataSize = ( short )( 5 + utf8.Length );

      writer.Write( Signature );
      writer.Write( dataSize );
      writer.Write( ( byte )1 );
      // The CRC covers the raw stored name, so readers can tell when that name was changed without
      // updating this field.
      writer.Write( unchecked( ( uint )ChecksumStream.CalculateCrc32( raw, 0, raw.Length, 0 ) ) );
      writer.Write( utf8 );

      return ( short )( dataSize + 4 );
    }

    /// <summary>
    /// Null counts as ASCII. Any char of 128 or more is non-ASCII.
    /// </summary>
    internal static bool ContainsNonASCII( string text )
    {
      if( text == null )
        return false;

      foreach( char c in text )
      {
        if( c >= 128 )
          return true;
      }

      return false;
    }
  }

  /// <summary>
  /// Info-ZIP Unicode Comment field: version (1), CRC-32 of the comment as stored in the central
  /// header, the comment in UTF-8. Central header only.
  /// </summary>
  internal class UTF8CommentExtraHeader : ExtraHeader
  {
    public const short UTF8CommentSignature = 0x6375;

    public UTF8CommentExtraHeader()
      : base( UTF8CommentSignature )
    {
    }

    public override ExtraHeader CreateInstance( ItemHeader header )
    {
      return this;
    }

    public override bool Read( ItemHeader header, ItemHeader.TransientData transientData, byte[] data, int offset, int size, bool fromCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      if( data == null )
        throw new ArgumentNullException( "data" );

      if( size < 5 )
        throw new InvalidZipStructureException( "The UTF-8 comment extra header's reported size is too small." );

      // Other versions, and copies in a local header, are ignored.
      if( ( data[ offset ] != 1 ) || !fromCentralHeader )
        return false;

      // The raw comment follows the extra field; the reader compares this CRC with it.
      if( transientData != null )
        transientData.FileCommentCrc32 = BitConverter.ToUInt32( data, offset + 1 );

      // Replaced without checking the CRC here. If transientData is null, the CRC is dropped but
      // the comment is still replaced.
      header.FileComment = Encoding.UTF8.GetString( data, offset + 5, size - 5 );

      return true;
    }

    public override short Write( ItemHeader header, ItemHeader.TransientData transientData, BinaryWriter writer, bool forCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      if( writer == null )
        throw new ArgumentNullException( "writer" );

      // Same rules as the name field, and central header only.
      if( !forCentralHeader || ( transientData == null ) || ( transientData.RawFileComment == null ) || header.LanguageEncoding )
        return 0;

      string comment = header.FileComment;

      // A null or pure ASCII comment writes nothing.
      if( !UTF8FilenameExtraHeader.ContainsNonASCII( comment ) )
        return 0;

      byte[] utf8 = Encoding.UTF8.GetBytes( comment );
      byte[] raw = transientData.RawFileComment;
      short dataSize = ( short )( 5 + utf8.Length );

      writer.Write( Signature );
      writer.Write( dataSize );
      writer.Write( ( byte )1 );
      // The CRC is over the raw stored comment bytes, not the UTF-8 text.
      writer.Write( unchecked( ( uint )ChecksumStream.CalculateCrc32( raw, 0, raw.Length, 0 ) ) );
      writer.Write( utf8 );

      return ( short )( dataSize + 4 );
    }
  }

  /// <summary>
  /// Zip64 extended information: the 64-bit values of the fields that do not fit their header
  /// field (which then holds 0xFFFFFFFF / 0xFFFF). The local header carries both sizes.
  /// </summary>
  internal class Zip64ExtraHeader : ExtraHeader
  {
    public const short Zip64Signature = 0x0001;

    public Zip64ExtraHeader()
      : base( Zip64Signature )
    {
    }

    /// <summary>
    /// Built again from the item's values at each write.
    /// </summary>
    public override bool Volatile
    {
      get
      {
        return true;
      }
    }

    public override ExtraHeader CreateInstance( ItemHeader header )
    {
      return this;
    }

    /// <summary>
    /// Uses &gt;= because 0xFFFFFFFF is itself the marker, so a size of exactly that value also
    /// needs the 64-bit field.
    /// </summary>
    public static bool NeedsZip64LocalExtraHeader( ItemHeader header )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      return ( header.CompressedSizeUnsigned >= uint.MaxValue ) || ( header.UncompressedSizeUnsigned >= uint.MaxValue );
    }

    public override bool Read( ItemHeader header, ItemHeader.TransientData transientData, byte[] data, int offset, int size, bool fromCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      if( data == null )
        throw new ArgumentNullException( "data" );

      int end = offset + size;

      if( !fromCentralHeader )
      {
        // The local header holds both sizes, uncompressed first.
        if( size >= 16 )
        {
          header.UncompressedSizeUnsigned = BitConverter.ToUInt64( data, offset );
          header.CompressedSizeUnsigned = BitConverter.ToUInt64( data, offset + 8 );
        }
      }
      else
      {
        // In the central header only the fields that hold the marker are present, in this fixed
        // order. Each is read only if enough bytes remain, and Write must keep the same order.
        if( ( header.UncompressedSizeUnsigned == uint.MaxValue ) && ( offset + 8 <= end ) )
        {
          header.UncompressedSizeUnsigned = BitConverter.ToUInt64( data, offset );
          offset += 8;
        }

        if( ( header.CompressedSizeUnsigned == uint.MaxValue ) && ( offset + 8 <= end ) )
        {
          header.CompressedSizeUnsigned = BitConverter.ToUInt64( data, offset );
          offset += 8;
        }

        if( ( header.LocalHeaderOffset == uint.MaxValue ) && ( offset + 8 <= end ) )
        {
          header.LocalHeaderOffset = ( long )BitConverter.ToUInt64( data, offset );
          offset += 8;
        }

        if( ( header.LocalHeaderDisk == ushort.MaxValue ) && ( offset + 4 <= end ) )
        {
          header.LocalHeaderDisk = BitConverter.ToUInt32( data, offset );
          offset += 4;
        }
      }

      // Set even when no value was read, so the local header written later includes the field.
      header.HasZip64ExtraHeader = true;

      return true;
    }

    public override short Write( ItemHeader header, ItemHeader.TransientData transientData, BinaryWriter writer, bool forCentralHeader )
    {
      if( header == null )
        throw new ArgumentNullException( "header" );

      if( writer == null )
        throw new ArgumentNullException( "writer" );

      if( !forCentralHeader )
      {
        // The local field is written when the item already had one or a size needs it. It always
        // carries both sizes, 16 bytes.
        if( !header.HasZip64ExtraHeader && !Zip64ExtraHeader.NeedsZip64LocalExtraHeader( header ) )
          return 0;

        writer.Write( Signature );
        writer.Write( ( short )16 );
        writer.Write( header.UncompressedSizeUnsigned );
        writer.Write( header.CompressedSizeUnsigned );

        // 4 header bytes plus 16 data bytes.
        return 4 + 16;
      }

      // Each value at or above its field's marker gets its 64-bit form.
      bool uncompressed = header.UncompressedSizeUnsigned >= uint.MaxValue;
      bool compressed = header.CompressedSizeUnsigned >= uint.MaxValue;
      bool localOffset = header.LocalHeaderOffset >= uint.MaxValue;
      bool disk = header.LocalHeaderDisk >= ushort.MaxValue;

      // The disk number takes 4 bytes and the others take 8. For example, only a large
      // uncompressed size gives a data size of 8 and returns 12.
      short dataSize = ( short )( ( uncompressed ? 8 : 0 ) + ( compressed ? 8 : 0 ) + ( localOffset ? 8 : 0 ) + ( disk ? 4 : 0 ) );

      // If nothing overflows, no central field is written.
      if( dataSize == 0 )
        return 0;

      writer.Write( Signature );
      writer.Write( dataSize );

      if( uncompressed )
        writer.Write( header.UncompressedSizeUnsigned );

      if( compressed )
        writer.Write( header.CompressedSizeUnsigned );

      if( localOffset )
        writer.Write( ( ulong )header.LocalHeaderOffset );

      if( disk )
        writer.Write( header.LocalHeaderDisk );

      return ( short )( dataSize + 4 );
    }
  }
}
