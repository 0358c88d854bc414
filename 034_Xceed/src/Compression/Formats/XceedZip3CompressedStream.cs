/*
 * Reads and writes a compressed format whose header holds the method, a checksum and the
 * uncompressed size. On writing, the first Write builds a chain: a ChecksumStream feeds a
 * CompressedStream, which feeds a MemoryStream. Write counts the uncompressed bytes, and Dispose
 * then closes the chain and copies the buffered bytes through the base, so WriteHeader sees the
 * final checksum and size. On reading, ReadHeader decodes the header, keeps the stored size, and
 * returns a ChecksumStream over a CompressedStream that decodes the stored method. Read counts the
 * bytes it returns, and ReadFooter compares that count with the stored size.
 */
namespace Xceed.Compression.Formats
{
  using System.IO;
  using Xceed.Utils.Exceptions;
  using Xceed.Utils.Streams;

  /// <summary>
  /// The stream starts with a 3-byte header for sizes 1 to 125, or a 9-byte header otherwise. Each
  /// carries the method, a checksum and the size. Output is held in memory until dispose because
  /// the header needs the final checksum and size.
  /// </summary>
  public class XceedZip3CompressedStream : FormattedCompressedStream
  {
    #region public const
    /// <summary>
    /// Used by the one-argument constructor and by the Compress overloads that take no method or
    /// level.
    /// </summary>
    public const CompressionMethod DefaultCompressionMethod = CompressionMethod.Deflated;
    public const CompressionLevel DefaultCompressionLevel = CompressionLevel.Best;
    #endregion

    #region constructors
    public XceedZip3CompressedStream( Stream inner )
      : this( inner, DefaultCompressionMethod, DefaultCompressionLevel, false )
    {
    }

    public XceedZip3CompressedStream( Stream inner, CompressionMethod method, CompressionLevel level )
      : this( inner, method, level, false )
    {
    }

    /// <summary>
    /// All arguments are checked before the license check. After that, any defined method other
    /// than Stored or Deflated throws NotSupportedException.
    /// </summary>
    public XceedZip3CompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader )
        : base( inner )
    {
      if( inner == null )
        throw new System.ArgumentNullException( "inner" );

      if( !System.Enum.IsDefined( typeof( CompressionMethod ), method ) )
        throw new System.ArgumentException( "An attempt was made to use an unknown compression method.", "method" );

      if( !System.Enum.IsDefined( typeof( CompressionLevel ), level ) )
        throw new System.ArgumentException( "An attempt was made to use an unknown compression level.", "level" );

      if( readHeader && !inner.CanRead )
        throw new System.ArgumentException( "An attempt was made to read the header while the inner stream was not readable.", "inner" );

      switch( method )
      {
      case CompressionMethod.Stored:
      case CompressionMethod.Deflated:
        {
          // Runs only for a supported method, before any field is set.
          Licenser.VerifyLicense();

          m_method = method;
          m_level  = level;

          if( readHeader )
          {
            // m_method and m_level are set first, because ReadHeader reads m_level when it builds
            // the decoder.
            this.CheckReadHeader();
          }
        }
        break;

      default:
        throw new System.NotSupportedException( "CompressionMethod is not supported: " + method.ToString() );
      }
    }
    #endregion constructors

    #region finalization
    /// <summary>
    /// Disposes with false, which skips the flush in Dispose, so buffered output is not written.
    /// </summary>
    ~XceedZip3CompressedStream()
    {
      this.Dispose( false );
    }

    protected override void Dispose( bool disposing )
    {
      if( !m_disposed )
      {
        // Only a stream that has been written to has buffered output, because the checksum stream
        // is created on the first Write. When Write was never called, nothing is copied here.
        if( disposing && m_compressedData != null && m_checksumStream != null )
        {
          try
          {
            const int copyBufferSize = 65536;
            byte[] buffer = new byte[ copyBufferSize ];

            // flush internal stream writes and compute checksum
            m_checksumStream.Close();

            // read everything from the compressed data memory stream and write it through the base stream
            m_compressedData.Seek( 0, SeekOrigin.Begin );
            int readBytes = m_compressedData.Read( buffer, 0, copyBufferSize );

            while( readBytes > 0 )
            {
              // m_checksumStream is set to null only after this loop, so WriteHeader can still
              // read its final checksum while these writes go through the base.
              base.Write( buffer, 0, readBytes );
              readBytes = m_compressedData.Read( buffer, 0, copyBufferSize );
            }
          }
          finally
          {
            // close memory stream one way or another
            m_compressedData.Close();
          }
        }

        // The fields are cleared and the flag is set before base.Dispose, so a second Dispose call
        // does nothing.
        m_checksumStream = null;
        m_compressedData  = null;

        m_disposed = true;

        base.Dispose( disposing );
      }
    }

    /// <summary>
    /// Only Write calls this; Read goes straight to the base.
    /// </summary>
    private void CheckIfDisposed()
    {
      if( m_disposed == true )
        throw new System.ObjectDisposedException( "XceedZip3CompressedStream", "Cannot access a stream once it has been closed." );
    }
    #endregion finalization

    #region properties
    public override bool CanSeek
    {
      get
      {
        return false;
      }
    }
    #endregion properties

    #region public static methods
    public static byte[] Compress( byte[] buffer )
    {
      return Compress( buffer, 0, buffer.Length );
    }

    public static byte[] Compress( byte[] buffer, CompressionMethod method, CompressionLevel level )
    {
      return Compress( buffer, 0, buffer.Length, method, level );
    }

    public static byte[] Compress( byte[] buffer, int offset, int count )
    {
      return Compress( buffer, offset, count, DefaultCompressionMethod, DefaultCompressionLevel );
    }

    /// <summary>
    /// The method is checked here. An undefined level is rejected by the constructor with
    /// ArgumentException.
    /// </summary>
    public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level )
    {
      if( buffer == null )
        throw new System.ArgumentNullException( "buffer" );

      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if( count > ( buffer.Length - offset ) )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      if( !System.Enum.IsDefined( typeof( CompressionMethod ), method ) )
        ThrowException.ThrowArgumentOutOfRangeException( "method", method, "An attempt was made to use an unknown compression method." );

      // Left open for ToArray, which MemoryStream allows after closing. The using block has
      // already disposed the compressed stream, so the bytes copied in Dispose are included.
      MemoryStream memoryStream = new MemoryStream();

      using( XceedZip3CompressedStream compressedStream = new XceedZip3CompressedStream( memoryStream, method, level, false ) )
      {
        compressedStream.Write( buffer, offset, count );
      }

      return memoryStream.ToArray();
    }

    public static byte[] Decompress( byte[] buffer )
    {
      return Decompress( buffer, 0, buffer.Length );
    }

    /// <summary>
    /// Uses the one-argument constructor, so readHeader is false and the method and level are the
    /// defaults.
    /// </summary>
    public static byte[] Decompress( byte[] buffer, int offset, int count )
    {
      if( buffer == null )
        throw new System.ArgumentNullException( "buffer" );

      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if( count > ( buffer.Length - offset ) )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      byte[] decompressedData;

      using( MemoryStream compressedData = new MemoryStream( buffer, offset, count ) )
      using( MemoryStream memoryStream = new MemoryStream() )
      {
        using( XceedZip3CompressedStream compressedStream = new XceedZip3CompressedStream( compressedData ) )
        {
          byte[] decompressionBuffer = new byte[ 32768 ];
          int readBytes;

          while( ( readBytes = compressedStream.Read( decompressionBuffer, 0, decompressionBuffer.Length ) ) > 0 )
          {
            memoryStream.Write( decompressionBuffer, 0, readBytes );
          }
        }

        decompressedData = memoryStream.ToArray();
      }

      return decompressedData;
    }
    #endregion public static methods

    #region public methods
    /// <summary>
    /// Counts the decoded bytes returned to the caller, and ReadFooter compares this total with the
    /// header's size. With a stored size of 300, reads returning 200 and then 100 total 300 and
    /// pass.
    /// </summary>
    public override int Read( byte[] buffer, int offset, int count )
    {
      int readBytes = base.Read( buffer, offset, count );
      m_uncompressedSize += (ulong)readBytes;
      return readBytes;
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      this.CheckIfDisposed();

      // The chain is built on the first Write. The caller's bytes go into the CRC32
      // ChecksumStream, then into the CompressedStream, and the compressed output collects in
      // m_compressedData until Dispose.
      if( m_checksumStream == null )
      {
        m_compressedData = new MemoryStream();
        CompressedStream compressedStream = new CompressedStream( m_compressedData, m_method, m_level );
        compressedStream.Transient = true;
        // The cast between the two ChecksumType enums goes by number, so CRC32 must keep the same
        // value in both.
        m_checksumStream = new ChecksumStream( compressedStream, ( Xceed.Utils.Streams.ChecksumType )ChecksumType.CRC32, 0, 0 );
      }

      m_checksumStream.Write( buffer, offset, count );

      // This total picks the header form in WriteHeader and is written as the size.
      if( count > 0 )
        m_uncompressedSize += (ulong)count;
    }
    #endregion public methods

    #region protected methods
    protected override Stream ReadHeader( Stream stream )
    {
      int magic = -1;

      try
      {
        magic = stream.ReadByte();
      }
      catch
      {
        throw;
      }

      // An empty inner stream is returned as is. No checksum stream is set up and the expected
      // size stays 0.
      if( magic == -1 )
        return stream;

      int methodType;
      uint checksum;
      ChecksumType checksumType;
      ulong uncompressedSize;
      CompressedStream actualStream;

      int headerSize;

      // Sized for the larger form so either layout fits; byte 0 is the byte already read.
      byte[] headerData = new byte[ NormalHeaderSize ];
      headerData[ 0 ] = (byte)magic;

      // A first byte above 1 can only be a small header, because a normal header starts with
      // method 0 or 1.
      if( IsSmallHeader( magic ) )
      {
        headerSize = SmallHeaderSize;
        stream.Read( headerData, 1, headerSize - 1 );

        checksumType = ChecksumType.CRC16;
        // Bit 0 is the method and the rest is the size. For example, 11 gives method 1 and size 5.
        methodType = magic & 1;
        uncompressedSize = (uint)( magic >> 1 );

        // The checksum is little-endian: bytes 0x34 and 0x12 give 0x1234.
        ushort checksumTemp = (ushort)headerData[ 1 ];
        checksumTemp = (ushort)( ( headerData[ 2 ] << 8 ) | checksumTemp );
        checksum = (uint)checksumTemp;
      }
      else
      {
        headerSize = NormalHeaderSize;
        // Reads the eight bytes after the method byte: first the checksum, then the size.
        stream.Read( headerData, 1, headerSize - 1 );

        checksumType = ChecksumType.CRC32;
        methodType = magic;

        // Bytes 1 to 4 hold the CRC32, low byte first.
        checksum = (uint)headerData[ 1 ];
        checksum = ( (uint)headerData[ 2 ] << 8 ) | checksum;
        checksum = ( (uint)headerData[ 3 ] << 16 ) | checksum;
        checksum = ( (uint)headerData[ 4 ] << 24 ) | checksum;

        // Bytes 5 to 8 hold the size, low byte first. For example, 0x2C, 0x01, 0, 0 gives 300.
        uncompressedSize = headerData[ 5 ];
        uncompressedSize |= ( (ulong)headerData[ 6 ] << 8 );
        uncompressedSize |= ( (ulong)headerData[ 7 ] << 16 );
        uncompressedSize |= ( (ulong)headerData[ 8 ] << 24 );
      }

      actualStream = null;

      // 0 and 1 are the values WriteHeader writes for Stored and Deflated. m_level comes from the
      // constructor.
      switch( methodType )
      {
      case 0:
        actualStream = new CompressedStream( stream, CompressionMethod.Stored, m_level );
        break;

      case 1:
        actualStream = new CompressedStream( stream, CompressionMethod.Deflated, m_level );
        break;

      default:
        throw new System.NotSupportedException( "An attempt was made to use an unsupported compression method." );
      }

      actualStream.Transient = true;

      // ReadFooter compares this with the bytes counted by Read.
      m_expectedUncompressedSize = uncompressedSize;

      // Holds the checksum read from the header, which is passed to the ChecksumStream with its
      // type.
      int calculatedChecksum = (int)checksum;
      return new ChecksumStream( actualStream, ( Xceed.Utils.Streams.ChecksumType )checksumType, calculatedChecksum, 0 );
    }

    /// <summary>
    /// Maps m_method to the same 0 or 1 that ReadHeader decodes, then writes one of the two header
    /// forms.
    /// </summary>
    protected override Stream WriteHeader( Stream stream )
    {
      int methodType = 0;

      switch( m_method )
      {
      case CompressionMethod.Stored:
        methodType = 0;
        break;

      case CompressionMethod.Deflated:
        methodType = 1;
        break;

      default:
        throw new System.NotSupportedException( "An attempt was made to use an unsupported compression method (" + m_method.ToString() + ")." );
      }

      int headerSize;
      byte[] headerData = new byte[ NormalHeaderSize ];

      // Read from the checksum stream after Dispose has closed it, so it covers all the
      // uncompressed bytes written.
      uint checksum = (uint)m_checksumStream.Checksum;

      // Sizes 1 to 125 use the 3-byte form. Size 5 with Deflated gives a first byte of 5 << 1 | 1
      // = 11; the largest is 125 << 1 | 1 = 251.
      if( IsSmallHeader( m_uncompressedSize ) )
      {
        headerSize = SmallHeaderSize;

        int headerLength = (int)m_uncompressedSize;

        int headerBytes = methodType;
        headerBytes |= ( headerLength << 1 );

        headerData[ 0 ] = (byte)( headerBytes & 0xFF );

        // The small form stores a 16-bit value derived from the CRC32 by
        // ChecksumStream.CalculateCrc16, and ReadHeader reads it back as CRC16.
        ushort checksum16 = (ushort)ChecksumStream.CalculateCrc16( (int)checksum );

        headerData[ 1 ] = (byte)checksum16;
        headerData[ 2 ] = (byte)( checksum16 >> 8 );
      }
      else
      {
        headerSize = NormalHeaderSize;

        // A size of 0 or above 125 lands here. The method byte is 0 or 1, which ReadHeader takes
        // as a normal header.
        headerData[ 0 ] = (byte)methodType;
        headerData[ 1 ] = (byte)checksum;
        headerData[ 2 ] = (byte)( checksum >> 8 );
        headerData[ 3 ] = (byte)( checksum >> 16 );
        headerData[ 4 ] = (byte)( checksum >> 24 );
        // Only the low four bytes of the size are stored, which are the four bytes ReadHeader
        // reads back.
        headerData[ 5 ] = (byte)m_uncompressedSize;
        headerData[ 6 ] = (byte)( m_uncompressedSize >> 8 );
        headerData[ 7 ] = (byte)( m_uncompressedSize >> 16 );
        headerData[ 8 ] = (byte)( m_uncompressedSize >> 24 );
      }

      stream.Write( headerData, 0, headerSize );

      // Returns the same stream; the header goes straight to it and no wrapper is added.
      return stream;
    }

    /// <summary>
    /// When ReadHeader met an empty stream, the expected size stays 0, so a count of 0 matches.
    /// </summary>
    protected override void ReadFooter( Stream stream )
    {
      if( m_uncompressedSize != m_expectedUncompressedSize )
      {
        throw new IOException( string.Format( "The uncompressed size {0} differs from the stored size {1}.",
                                              m_uncompressedSize, m_expectedUncompressedSize ) );
      }
    }

    /// <summary>
    /// No trailer is written, because the checksum and size are in the header.
    /// </summary>
    protected override void WriteFooter( Stream stream )
    {
    }
    #endregion protected methods

    #region private methods
    /// <summary>
    /// Size 0 and sizes from 126 up use the normal form. Sizes 1 to 125 fit in 7 bits next to the
    /// method bit.
    /// </summary>
    private static bool IsSmallHeader( ulong uncompressedSize )
    {
      return ( uncompressedSize > 0 && uncompressedSize < 126 );
    }

    /// <summary>
    /// 0 and 1 are normal-header method bytes. 2 through 251 are small headers, from size 1 with
    /// Stored up to size 125 with Deflated.
    /// </summary>
    private static bool IsSmallHeader( int magic )
    {
      return ( magic > 1 );
    }
    #endregion private methods

    #region private fields
    /// <summary>
    /// Counts the bytes written when compressing, or the bytes returned by Read when decompressing.
    /// </summary>
    private ulong m_uncompressedSize;
    private ulong m_expectedUncompressedSize;
    /// <summary>
    /// Both stay null until the first Write and are cleared in Dispose.
    /// </summary>
    private ChecksumStream m_checksumStream;
    private MemoryStream m_compressedData;
    /// <summary>
    /// These defaults are replaced by the constructor.
    /// </summary>
    private CompressionMethod m_method = CompressionMethod.Deflated;
    private CompressionLevel m_level = CompressionLevel.Best;
    #endregion

    #region private const
    private const int SmallHeaderSize = 3;
    private const int NormalHeaderSize = 9;
    #endregion

    /// <summary>
    /// Set once in Dispose and checked by Write through CheckIfDisposed.
    /// </summary>
    private bool m_disposed;
  }
}
