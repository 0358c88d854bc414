/*
 * Reads and writes gzip data: a header, a Deflate body and an eight-byte trailer, placed through
 * the FormattedCompressedStream hooks. On the first Read, ReadHeader parses the fixed fields, the
 * optional extra field, name, comment and header CRC into a GZipHeader. It then returns a CRC32
 * ChecksumStream over a Deflate CompressedStream. Each Read adds to an uncompressed byte count.
 * ReadFooter checks the stored CRC and size against these values, then calls Reset so another
 * member can follow. Writing mirrors this: WriteHeader serializes the GZipHeader, Write counts
 * bytes, and WriteFooter appends the CRC and size when the stream is disposed.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

using Xceed.Utils.Exceptions;
using Xceed.Utils.Streams;

using Xceed.Compression;

namespace Xceed.Compression.Formats
{
  public partial class GZipCompressedStream : FormattedCompressedStream
  {
    #region Private constants

    /// <summary>
    /// The FTEXT flag in the FLG field indicates (if set to 1) that the compressed data is probably ASCII text.
    /// </summary>
    private const byte IsTextFileBit = 1 << 0;
    /// <summary>
    /// The FHCRC flag in the FLG field indicates (if set to 1) that a CRC16 of the whole header (including
    /// what follows the optional CRC), computed with the CRC algorithm for gzip header as in CRC-32, is
    /// present just before the compressed data.
    /// </summary>
    private const byte HasHeaderChecksumBit = 1 << 1;
    /// <summary>
    /// The FEXTRA flag, if set to 1, indicates the XHD
    /// field is present in the header.
    /// </summary>
    private const byte HasExtraHeaderBit = 1 << 2;
    /// <summary>
    /// The FNAME is set if a null terminated file name is present in the header, before the compressed data start.
    /// </summary>
    private const byte HasFilenameBit = 1 << 3;
    /// <summary>
    /// The FCOMMENT is set if a null terminated comment is present in the header, before the compressed data start.
    /// </summary>
    private const byte HasCommentBit = 1 << 4;

    /// <summary>
    /// The trailer holds two 4-byte values: the CRC32 of the uncompressed data, then the
    /// uncompressed size truncated to 32 bits.
    /// </summary>
    private const int FooterLength = 8;

    #endregion Private constants

    // GZip member fields.
    #region Private fields

    private GZipHeader            m_gzipHeader;
    private CompressionLevel      m_level;

    /// <summary>
    /// Counts the uncompressed bytes of the current member as they pass through Read or Write.
    /// Reset zeroes it between members, and only its low 32 bits reach the trailer.
    /// </summary>
    private long                  m_uncompressedSize;
    /// <summary>
    /// Passed unchanged to every CompressedStream this class creates.
    /// </summary>
    private bool                  m_enforceFormatIntegrity;

    /// <summary>
    /// m_compressedStream and m_checksumStream are set only by ReadHeader. On the write path the
    /// compression streams are reached through InnerStream instead.
    /// </summary>
    private CompressedStream      m_compressedStream;
    private SlidingWindowStream   m_slidingWindowStream;
    private ChecksumStream        m_checksumStream;

    /// <summary>
    /// When true, a Read that reaches the end of one member immediately tries a second read.
    /// Because ReadFooter has already reset the state, that read starts by parsing the next
    /// member's header.
    /// </summary>
    private bool                  m_concatenateSegments;

    #endregion Private fields

    #region Constructors

    public GZipCompressedStream( Stream inner ) : this( inner, false, false )
    {
    }

    public GZipCompressedStream( Stream inner, bool concatenateSegments )
      : this( inner, concatenateSegments, false )
    {
    }

    public GZipCompressedStream( Stream inner, CompressionLevel level, bool readHeader )
      : this( inner, level, readHeader, true )
    {
    }

    #endregion Constructors

    #region Public properties

    /// <summary>
    /// After reading, holds the values parsed from the current member's header. Before writing, its
    /// settable values decide what WriteHeader emits. It is locked once the header is processed,
    /// and Reset swaps in a new unlocked instance.
    /// </summary>
    public GZipHeader Header
    {
      get
      {
        return m_gzipHeader;
      }
    }

    #endregion Public properties

    #region Public static methods

    public static byte[] Compress( byte[] buffer )
    {
      if( buffer == null )
        throw new ArgumentNullException( "buffer" );

      return Compress( buffer, 0, buffer.Length, CompressionLevel.Highest );
    }

    public static byte[] Compress( byte[] buffer, CompressionLevel level )
    {
      if( buffer == null )
        throw new ArgumentNullException( "buffer" );

      return Compress( buffer, 0, buffer.Length, level );
    }

    /// <summary>
    /// The argument checks run first. For example, a 10-byte buffer with offset 4 leaves 6 bytes,
    /// so a count of 7 is rejected. The bytes are then written through a gzip stream into a
    /// MemoryStream.
    /// </summary>
    public static byte[] Compress( byte[] buffer, int offset, int count, CompressionLevel level )
    {
      if( buffer == null )
        throw new ArgumentNullException( "buffer" );
      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );
      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );
      if( count > ( buffer.Length - offset ) )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );
            
      using( MemoryStream compressedOutput = new MemoryStream() )
      {
        using( GZipCompressedStream compressor = new GZipCompressedStream( compressedOutput, level ) )
        {
          compressor.Write( buffer, offset, count );
          compressor.Transient = true;
        }

        // ToArray runs only after the compressor's using block has ended, because disposing the
        // compressor is what appends the CRC and size trailer.
        return compressedOutput.ToArray();
      }
    }

    public static byte[] Decompress( byte[] buffer )
    {
      if( buffer == null )
        throw new ArgumentNullException( "buffer" );

      return Decompress( buffer, 0, buffer.Length );
    }

    /// <summary>
    /// Decompresses through the one-argument constructor, which passes false for segment
    /// concatenation. The loop therefore ends at the zero-byte Read that follows the first member's
    /// footer check, and any data after that member is not decoded.
    /// </summary>
    public static byte[] Decompress( byte[] buffer, int offset, int count )
    {
      if( buffer == null )
        throw new ArgumentNullException( "buffer" );
      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );
      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );
      if( count > ( buffer.Length - offset ) )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      byte[] finalBuffer = new byte[ 0 ];

      using( MemoryStream compressedInput = new MemoryStream( buffer, offset, count ) )
      {
        using( MemoryStream uncompressedOuput = new MemoryStream() )
        {

          using( GZipCompressedStream decompressor = new GZipCompressedStream( compressedInput ) )
          {
            byte[] tempBuffer = new byte[ 32768 ];
            int bytesInBuffer = 0;

            while( ( bytesInBuffer = decompressor.Read( tempBuffer, 0, tempBuffer.Length ) ) > 0 )
            {
              uncompressedOuput.Write( tempBuffer, 0, bytesInBuffer );
            }
          }

          finalBuffer = uncompressedOuput.ToArray();
        }
      }

      return finalBuffer;
    }

    #endregion Public static methods

    #region Public methods

    /// <summary>
    /// A zero from base.Read means the footer was just checked and the state was reset. With
    /// concatenation on, one more read is attempted in the same call, so for input holding two
    /// members the call that exhausts the first returns the opening bytes of the second instead of
    /// 0. The count is added after each read, so a zero read adds nothing to the freshly reset
    /// total.
    /// </summary>
    public override int Read( byte[] buffer, int offset, int count )
    {
      int bytesRead = base.Read( buffer, offset, count );
      m_uncompressedSize += bytesRead;

      // Look for more blocks to uncompress if asked.
      if( ( bytesRead <= 0 ) && ( m_concatenateSegments ) )
      {
        bytesRead = base.Read( buffer, offset, count );
        m_uncompressedSize += bytesRead;
      }

      return bytesRead;
    }

    /// <summary>
    /// Counts the uncompressed bytes the caller supplied rather than the compressed output, because
    /// the trailer records the uncompressed size.
    /// </summary>
    public override void Write( byte[] buffer, int offset, int count )
    {
      base.Write( buffer, offset, count );
      m_uncompressedSize += count;
    }

    #endregion Public methods

    #region Protected methods

    /// <summary>
    /// The header is replaced with a new unlocked instance so the next member's header can be
    /// parsed into it. When a checksum stream wraps m_compressedStream, m_compressedStream is only
    /// cleared here, not disposed.
    /// </summary>
    protected override void Reset()
    {
      // In order to keep the possibility of reading another block in the underlying stream,
      // the Checksumstream is disposed, not the CompressedStream.

      if( m_checksumStream != null )
      {
        m_checksumStream.Dispose();
        m_checksumStream = null;
        m_compressedStream = null;
      }
      else if( m_compressedStream != null )
      {
        m_compressedStream.Dispose();
        m_compressedStream = null;
      }

      m_uncompressedSize = 0;
      m_gzipHeader = new GZipHeader();

      base.Reset();
    }

    /// <summary>
    /// Parses the header field by field in file order. When the header-CRC flag is set, each field
    /// is fed into one running CRC32. The decompression layers are then built on the same stream,
    /// so the body is read starting right after the last header byte.
    /// </summary>
    protected override Stream ReadHeader( Stream stream )
    {
      byte[] headerBuffer = null;
      bool hasExtraHeader = false;
      bool hasFilename = false;
      bool hasComment = false;
      int checksum = 0;

      BinaryReader headerReader = new BinaryReader( new TransientStream( stream ) );
      try
      {
        headerBuffer = headerReader.ReadBytes( 10 );
        // BinaryReader.ReadBytes returns a short array at the end of the stream. No bytes means
        // there is no further member: the returned pass-through stream lets Read report 0, and
        // ReadFooter, finding no compressed stream, skips its checks. One to nine bytes means the
        // header is truncated.
        if( ( headerBuffer == null ) || ( headerBuffer.Length == 0 ) )
        {
          // Found the end of the stream, forward to the inner stream to properly report this.
          return new TransientStream( stream );
        }
        else if( headerBuffer.Length != 10 )
        {
          // Not enough data in the header.
          throw new IOException( "There is not enough data in the stream." );
        }

        // Check the header's signature.
        if( ( headerBuffer[ 0 ] != 0x1f ) || ( headerBuffer[ 1 ] != 0x8b ) )
          throw new IOException( "The compressed data contains an invalid header signature." );

        // Check the compression method. Presently, only Deflate is supported.
        if( headerBuffer[ 2 ] != 0x08 )
          throw new NotSupportedException( "An attempt was made to use an unsupported compression method. Only Deflate is supported by the GZipCompressedStream." );

        // FLG
        m_gzipHeader.IsTextFile = ( ( headerBuffer[ 3 ] & IsTextFileBit ) != 0 );
        // Bits 0 to 4 of the flag byte are tested one by one. The extra-field, name and comment
        // flags only steer the parsing below and are not kept in the header object.
        m_gzipHeader.HasHeaderChecksum = ( ( headerBuffer[ 3 ] & HasHeaderChecksumBit ) != 0 );
        hasExtraHeader = ( ( headerBuffer[ 3 ] & HasExtraHeaderBit ) != 0 );
        hasFilename = ( ( headerBuffer[ 3 ] & HasFilenameBit ) != 0 );
        hasComment = ( ( headerBuffer[ 3 ] & HasCommentBit ) != 0 );

        // MTIME
        uint lastWriteTime = BitConverter.ToUInt32( headerBuffer, 4 );
        // MTIME is a count of seconds. Multiplying by 10,000,000 gives the 100-nanosecond units
        // that DateTime.FromFileTime takes, and the constant is added as a fixed offset. For
        // example, a stored 60 becomes 600,000,000 units plus that offset.
        long lastWriteFileTime = ( lastWriteTime * 10000000L ) + 116444736000000000;
        m_gzipHeader.LastWriteDateTime = DateTime.FromFileTime( lastWriteFileTime ).ToLocalTime();

        // Compute the CRC32 for the 10 bytes that have been read so far.
        if( m_gzipHeader.HasHeaderChecksum )
          checksum = ChecksumStream.CalculateCrc32( headerBuffer, 0, headerBuffer.Length, 0 );

        // The extra field is optional.
        m_gzipHeader.ExtraHeader = null;
        // Each CalculateCrc32 call continues from the previous value. The running checksum
        // therefore covers the fixed 10 bytes, the extra field's two length bytes and its data,
        // and the name and comment with their zero terminators, in that order.
        if( hasExtraHeader )
        {
          // 2 length bytes + content.
          UInt16 extraHeaderLength = headerReader.ReadUInt16();
          // A zero length reads no data, so ExtraHeader stays at the empty array its setter
          // substitutes for null.
          if( extraHeaderLength > 0 )
            m_gzipHeader.ExtraHeader = headerReader.ReadBytes( extraHeaderLength );

          if( m_gzipHeader.HasHeaderChecksum )
          {
            byte[] lengthNumBytes = BitConverter.GetBytes( extraHeaderLength );
            checksum = ChecksumStream.CalculateCrc32( lengthNumBytes, 0, lengthNumBytes.Length, checksum );
            if( extraHeaderLength > 0 )
              checksum = ChecksumStream.CalculateCrc32( m_gzipHeader.ExtraHeader, 0, (int)extraHeaderLength, checksum );
          }
        }

        // The filename is optional.
        m_gzipHeader.FileName = string.Empty;
        if( hasFilename )
        {
          using( MemoryStream filenameOutput = new MemoryStream() )
          {
            byte byteValue = 0;
            // The name runs up to the first zero byte, which is consumed but not stored.
            // BinaryReader.ReadByte throws EndOfStreamException if the stream ends before a zero
            // appears.
            while( ( byteValue = headerReader.ReadByte() ) != 0 )
              filenameOutput.WriteByte( byteValue );

            // Add the 0 for checksum computing.
            byte[] filenameBytes = filenameOutput.ToArray();
            // The copy is one byte longer and new arrays are zero-filled, so its last byte is the
            // terminator the CRC must cover. For a five-byte name, six bytes are checksummed.
            byte[] crcFilenameBytes = new byte[ filenameBytes.Length + 1 ];
            filenameBytes.CopyTo( crcFilenameBytes, 0 );

            if( m_gzipHeader.HasHeaderChecksum )
              checksum = ChecksumStream.CalculateCrc32( crcFilenameBytes, 0, crcFilenameBytes.Length, checksum );

            // Decoding with Encoding.Default means the same name bytes can yield different text on
            // runtimes whose default encodings differ.
            Encoding currentEncoding = Encoding.Default;
            m_gzipHeader.FileName = currentEncoding.GetString( filenameBytes, 0, filenameBytes.Length );
          }
        }

        // The comment is optional.
        m_gzipHeader.Comment = string.Empty;
        if( hasComment )
        {
          // The comment is parsed the same way as the name: bytes up to a zero, with the
          // terminator included only in the CRC input.
          using( MemoryStream commentOutput = new MemoryStream() )
          {
            byte byteValue = 0;
            while( ( byteValue = headerReader.ReadByte() ) != 0 )
              commentOutput.WriteByte( byteValue );

            // Add the 0 for checksum computing.
            byte[] commentBytes = commentOutput.ToArray();
            byte[] crcCommentBytes = new byte[ commentBytes.Length + 1 ];
            commentBytes.CopyTo( crcCommentBytes, 0 );

            if( m_gzipHeader.HasHeaderChecksum )
              checksum = ChecksumStream.CalculateCrc32( crcCommentBytes, 0, crcCommentBytes.Length, checksum );

            Encoding currentEncoding = Encoding.Default;
            m_gzipHeader.Comment = currentEncoding.GetString( commentBytes, 0, commentBytes.Length );
          }
        }

        // The header checksum is optional.
        if( m_gzipHeader.HasHeaderChecksum )
        {
          // The lower 16 bits are stored as a little-endian number.
          UInt16 crc16BitsChecksum = ( UInt16 )( checksum & 0xFFFF );

          // The stored value is read little-endian by BinaryReader and compared with the low 16
          // bits of the running CRC32. For example, a running value of 0x12345678 must be stored
          // as 0x5678.
          UInt16 actualChecksum = headerReader.ReadUInt16();
          // Fist, check for a proper checksum with a little-endian calculation.
          if( actualChecksum != crc16BitsChecksum )
          {
            // Calculate a big-endian checksum and check against it.
            UInt16 crcBigEndian = ( UInt16 )( ( ( checksum >> 16 ) ^ checksum ) & 0xFFFF );
            // When the low-half comparison fails, a second candidate is tried: the high half XORed
            // into the low half. The header is rejected only if that also fails.
            if( actualChecksum != crcBigEndian )
              throw new IOException( "The compressed data contains an invalid header checksum." );
          }
        }
      }
      finally
      {
        headerReader.Close();
      }

      // The header has been read, lock it to forbid further modification.
      m_gzipHeader.Lock();

      // Create the CompressedStream layer.
      m_compressedStream = new CompressedStream( stream, CompressionMethod.Deflated, ( CompressionLevel )( ( int )m_level + 128 ), m_enforceFormatIntegrity );
      // The CompressedStream reads the Deflate body from the same stream the header came from, so
      // decoding starts right after the last header byte.
      m_compressedStream.Transient = true;

      // The ChecksumStream sits above the decompressor, so its CRC32 covers the uncompressed
      // bytes, which is what the trailer stores and ReadFooter compares.
      m_checksumStream = new ChecksumStream( m_compressedStream, ( Xceed.Utils.Streams.ChecksumType )ChecksumType.CRC32 );

      return m_checksumStream;
    }

    /// <summary>
    /// Builds the 10 fixed bytes, then writes the optional fields whose flags are set. It keeps the
    /// same running CRC32 as ReadHeader, so ReadHeader can verify the header CRC. An optional field
    /// is emitted only when it is non-empty; for example, an empty FileName sets no name flag and
    /// writes no terminator.
    /// </summary>
    protected override Stream WriteHeader( Stream stream )
    {
      byte[] headerBuffer = new byte[ 10 ];
      bool hasExtraHeader = false;
      bool hasFilename = false;
      bool hasComment = false;
      int checksum = 0;

      BinaryWriter headerWriter = new BinaryWriter( new TransientStream( stream ) );
      CompressedStream encodingStream;
      try
      {
        // Write the static 2-byte signature.
        headerBuffer[ 0 ] = 0x1f;
        headerBuffer[ 1 ] = 0x8b;

        // CM must be 8: deflate compression.
        headerBuffer[ 2 ] = 0x08;

        // Flags.
        headerBuffer[ 3 ] = 0;
        if( m_gzipHeader.IsTextFile )
          headerBuffer[ 3 ] |= IsTextFileBit;
        if( m_gzipHeader.HasHeaderChecksum )
          headerBuffer[ 3 ] |= HasHeaderChecksumBit;
        if( m_gzipHeader.ExtraHeader.Length != 0 )
        {
          hasExtraHeader = true;
          headerBuffer[ 3 ] |= HasExtraHeaderBit;
        }
        if( m_gzipHeader.FileName.Length > 0 )
        {
          hasFilename = true;
          headerBuffer[ 3 ] |= HasFilenameBit;
        }
        if( m_gzipHeader.Comment.Length > 0 )
        {
          hasComment = true;
          headerBuffer[ 3 ] |= HasCommentBit;
        }

        // time stamp.
        DateTime utcDateTime = m_gzipHeader.LastWriteDateTime.ToUniversalTime();
        long fileTime = utcDateTime.ToFileTime();
        // Converts back to whole seconds. Integer division drops any fraction, so a time 1.9
        // seconds past a whole second is stored as that whole second.
        UInt32 lastWriteTime = ( UInt32 )( ( fileTime - 116444736000000000 ) / 10000000 );
        byte[] lastWriteNumBytes = BitConverter.GetBytes( lastWriteTime );
        lastWriteNumBytes.CopyTo( headerBuffer, 4 );

        // 255 = unknown OS
        headerBuffer[ 9 ] = 255;

        // Write the 10 bytes of the header fixed part.
        headerWriter.Write( headerBuffer );

        // Compute the CRC32 of the initial header so far.
        if( m_gzipHeader.HasHeaderChecksum )
          checksum = ChecksumStream.CalculateCrc32( headerBuffer, 0, headerBuffer.Length, checksum );

        if( hasExtraHeader )
        {
          UInt16 extraHeaderLength = ( UInt16 )m_gzipHeader.ExtraHeader.Length;
          if( m_gzipHeader.HasHeaderChecksum )
          {
            byte[] lengthNumBytes = BitConverter.GetBytes( extraHeaderLength );
            checksum = ChecksumStream.CalculateCrc32( lengthNumBytes, 0, lengthNumBytes.Length, checksum );

            checksum = ChecksumStream.CalculateCrc32( m_gzipHeader.ExtraHeader, 0, (int)extraHeaderLength, checksum );
          }

          // Write the length of the extra header and the the actual data itself.
          headerWriter.Write( extraHeaderLength );
          headerWriter.Write( m_gzipHeader.ExtraHeader );
        }

        if( hasFilename )
        {
          Encoding currentEncoding = Encoding.Default;
          byte[] filenameBytes = currentEncoding.GetBytes( m_gzipHeader.FileName );

          // Add the 0 length for checksum computing.
          byte[] crcFilenameBytes = new byte[ filenameBytes.Length + 1 ];
          filenameBytes.CopyTo( crcFilenameBytes, 0 );

          if( m_gzipHeader.HasHeaderChecksum )
            checksum = ChecksumStream.CalculateCrc32( crcFilenameBytes, 0, crcFilenameBytes.Length, checksum );

          // crcFilenameBytes already ends in the zero terminator, so one write emits the name and
          // its terminator together.
          headerWriter.Write( crcFilenameBytes );
        }

        if( hasComment )
        {
          Encoding currentEncoding = Encoding.Default;
          byte[] commentBytes = currentEncoding.GetBytes( m_gzipHeader.Comment );

          // Add the 0 length for checksum computing.
          byte[] crcCommentBytes = new byte[ commentBytes.Length + 1 ];
          commentBytes.CopyTo( crcCommentBytes, 0 );

          if( m_gzipHeader.HasHeaderChecksum )
            checksum = ChecksumStream.CalculateCrc32( crcCommentBytes, 0, crcCommentBytes.Length, checksum );

          headerWriter.Write( crcCommentBytes );
        }

        if( m_gzipHeader.HasHeaderChecksum )
        {
          // The lower 16 bits are stored as a little-endian number.
          UInt16 crc16BitsChecksum = ( UInt16 )( checksum & 0xFFFF );
          // BinaryWriter writes the UInt16 little-endian, matching the way ReadHeader reads it
          // back.
          headerWriter.Write( crc16BitsChecksum );
        }
      }
      finally
      {
        headerWriter.Close();
      }

      // The header has been written, lock it to forbid further modification.
      m_gzipHeader.Lock();

      encodingStream = new CompressedStream( stream, CompressionMethod.Deflated, 
        ( CompressionLevel )( ( int )m_level + 128 ), m_enforceFormatIntegrity );
      encodingStream.Transient = true;

      // This stream is not kept in a field. It becomes InnerStream, from which WriteFooter later
      // takes the checksum.
      return new ChecksumStream( encodingStream, ( Xceed.Utils.Streams.ChecksumType )ChecksumType.CRC32 );
    }

    /// <summary>
    /// Runs when a Read returns zero. The checks apply only when ReadHeader built a compressed
    /// stream; in the end-of-data case the method goes straight to Reset.
    /// </summary>
    protected override void ReadFooter( Stream stream )
    {
      if( m_compressedStream != null )
      {
        int compressedStreamRemainingOffset = m_compressedStream.RemainingOffset;
        m_slidingWindowStream.Seek( compressedStreamRemainingOffset, SeekOrigin.Current );

        int bytesRead = 0;
        byte[] footerBuffer = new byte[ FooterLength ];
        // Loops because a Read may return fewer bytes than requested. A zero return before all 8
        // bytes arrive means the trailer is truncated.
        while( bytesRead < FooterLength )
        {
          int count = m_slidingWindowStream.Read( footerBuffer, bytesRead, 
            FooterLength - bytesRead );
          if( count == 0 )
            throw new IOException( "Unexpected end of stream reached before reading the GZIP footer." );

          bytesRead += count;
        }

        // Read the stored checksum as a little-endian unsigned integer.
        uint expectedChecksum = BitConverter.ToUInt32( footerBuffer, 0 );
        // The stored CRC is compared, as an int, with the ChecksumStream's value for this member's
        // uncompressed bytes.
        if( ( int )expectedChecksum != m_checksumStream.Checksum )
          throw new IOException( "The calculated checksum differs from the stored checksum." );

        // Read the stored uncompressed size as a little-endian unsigned integer.
        uint expectedUncompressedSize = BitConverter.ToUInt32( footerBuffer, 4 );
        // Sizes are compared modulo 2^32. After 5,000,000,000 bytes the masked count is
        // 705,032,704, which is the value the trailer holds.
        if( ( uint )( m_uncompressedSize & 0xFFFFFFFF ) != expectedUncompressedSize )
          throw new IOException( "The calculated uncompressed size differs from the stored uncompressed size." );
      }

      // Resetting clears the counter, the header and the streams, so the next Read begins by
      // parsing a new header.
      this.Reset();
    }

    /// <summary>
    /// Called from the base Dispose only after a header was written. The checksum comes from the
    /// stream WriteHeader returned, and the size is reduced to its low 32 bits.
    /// </summary>
    protected override void WriteFooter( Stream stream )
    {
      ChecksumStream checksumStream = InnerStream as ChecksumStream;
      stream.Write( BitConverter.GetBytes( ( uint )checksumStream.Checksum ), 0, 4 );
      stream.Write( BitConverter.GetBytes( ( uint )( m_uncompressedSize & 0xFFFFFFFF ) ), 0, 4 );
    }

    #endregion Protected methods
  }

  /// <summary>
  /// Holds the gzip header values. Every setter throws once Lock has been called, and assigning
  /// null to the byte-array or string properties stores an empty value instead.
  /// </summary>
  public class GZipHeader
  {
    #region Private fields

    private bool            m_isTextFile;
    private bool            m_hasHeaderChecksum;
    /// <summary>
    /// Defaults to the local time at construction, so a header whose time is never set stamps the
    /// output with its own creation time.
    /// </summary>
    private DateTime        m_lastWriteDateTime = DateTime.Now;
    private byte[]          m_extraHeader = new byte[ 0 ];
    private string          m_fileName = String.Empty;
    private string          m_comment = String.Empty;

    private bool            m_lock;

    #endregion Private fields

    #region Constructors

    public GZipHeader()
    {
    }

    public GZipHeader( bool isTextFile, bool hasHeaderChecksum, DateTime lastWriteDateTime,
      byte[] extraHeader, string fileName, string comment )
    {
      m_isTextFile = isTextFile;
      m_hasHeaderChecksum = hasHeaderChecksum;
      m_lastWriteDateTime = lastWriteDateTime;
      if( extraHeader != null )
        m_extraHeader = extraHeader;
      if( fileName != null )
        m_fileName = fileName;
      if( comment != null )
        m_comment = comment;
    }

    /// <summary>
    /// Copies the values through the main constructor. The ExtraHeader array reference is shared,
    /// not cloned, and the copy starts unlocked even if the template is locked.
    /// </summary>
    public GZipHeader( GZipHeader template )
      : this( template.IsTextFile, template.HasHeaderChecksum, template.LastWriteDateTime,
        template.ExtraHeader, template.FileName, template.Comment )
    {
    }

    #endregion Constructors

    public bool IsTextFile
    {
      get
      {
        return m_isTextFile;
      }
      set
      {
        this.CheckIfLocked();
        m_isTextFile = value;
      }
    }

    public bool HasHeaderChecksum
    {
      get
      {
        return m_hasHeaderChecksum;
      }
      set
      {
        this.CheckIfLocked();
        m_hasHeaderChecksum = value;
      }
    }

    public DateTime LastWriteDateTime
    {
      get
      {
        return m_lastWriteDateTime;
      }
      set
      {
        this.CheckIfLocked();
        m_lastWriteDateTime = value;
      }
    }

    public byte[] ExtraHeader
    {
      get
      {
        return m_extraHeader;
      }
      set
      {
        this.CheckIfLocked();
        if( value == null )
          m_extraHeader = new byte[ 0 ];
        else
          m_extraHeader = value;
      }
    }

    public string FileName
    {
      get
      {
        return m_fileName;
      }
      set
      {
        this.CheckIfLocked();

        if( value == null )
          m_fileName = string.Empty;
        else
          m_fileName = value;
      }
    }

    public string Comment
    {
      get
      {
        return m_comment;
      }
      set
      {
        this.CheckIfLocked();
        if( value == null )
          m_comment = string.Empty;
        else
          m_comment = value;
      }
    }

    /// <summary>
    /// Locking is one-way: nothing in the class clears m_lock, so a locked header stays read-only
    /// and changing values needs a new instance.
    /// </summary>
    internal void Lock()
    {
      m_lock = true;
    }

    private void CheckIfLocked()
    {
      if( m_lock )
        throw new InvalidOperationException( "An attempt was made to modify the header. Once data is written to the GZipCompressedStream, the header cannot be modified." );
    }
  }
}
