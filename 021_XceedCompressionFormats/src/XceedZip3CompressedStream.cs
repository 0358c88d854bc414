/*
 * Wraps a stream in a header-prefixed format whose data is either stored as is or deflated. The
 * header holds a checksum and the uncompressed size, so writing happens in two phases. First,
 * Write feeds the data through a CRC32 checksum stream into a compressor that writes to an
 * in-memory buffer. Then Dispose closes that chain and copies the buffered compressed bytes to the
 * base stream, and WriteHeader builds a 3-byte or 9-byte header from the totals. Reading goes the
 * other way: ReadHeader parses either header form and returns a decompressing checksum stream,
 * Read counts the bytes it returns, and ReadFooter compares that count with the stored size.
 */
using System;
using System.IO;
using Xceed.Compression;
using Xceed.Utils.Exceptions;
using Xceed.Cryptography;

namespace Xceed.Compression.Formats
{
  public class XceedZip3CompressedStream : FormattedCompressedStream
  {
    #region Construction

    public XceedZip3CompressedStream( Stream inner )
      : this( inner, XceedZip3CompressedStream.DefaultCompressionMethod, XceedZip3CompressedStream.DefaultCompressionLevel, false )
    {
    }

    public XceedZip3CompressedStream( Stream inner, CompressionMethod method, CompressionLevel level )
      : this( inner, method, level, false )
    {
    }

    /// <summary>
    /// Validates everything before the license check and before storing the settings. Undefined
    /// enum values throw ArgumentException, and defined methods other than Stored and Deflated
    /// throw NotSupportedException. When readHeader is set, the header is checked immediately
    /// through CheckReadHeader, which is why the inner stream must be readable in that case.
    /// </summary>
    public XceedZip3CompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader )
      : base( inner )
    {
      if( inner == null )
        throw new ArgumentNullException( "inner" );

      if( Enum.IsDefined( typeof( CompressionMethod ), method ) == false )
        throw new ArgumentException( "An attempt was made to use an unknown compression method.", "method" );

      if( Enum.IsDefined( typeof( CompressionLevel ), level ) == false )
        throw new ArgumentException( "An attempt was made to use an unknown compression level.", "level" );

      if( readHeader && inner.CanRead == false )
        throw new ArgumentException( "An attempt was made to read the header while the inner stream was not readable.", "inner" );

      switch( method )
      {
        case CompressionMethod.Stored:
        case CompressionMethod.Deflated:
          // These methods are supported.
          break;
        default:
          throw new NotSupportedException( "CompressionMethod is not supported: " + method.ToString() );
      }

      Licenser.VerifyLicense();

      m_method = method;
      m_level = level;

      if( readHeader )
        this.CheckReadHeader();
    }

    /// <summary>
    /// Runs Dispose(false), which skips the copy, so data that was written but never explicitly
    /// disposed does not reach the inner stream.
    /// </summary>
    ~XceedZip3CompressedStream()
    {
      this.Dispose( false );
    }
    #endregion

    #region Implementation of FormattedCompressedStream (Base Class)

    /// <summary>
    /// The compressed data reaches the inner stream only here. The copy runs only on an explicit
    /// dispose after at least one Write; with no Write, both fields are null and only the base
    /// dispose runs.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( m_disposed == false )
      {
        if( disposing && m_compressedData != null && m_checksumStream != null )
        {
          const int bytesToRead = 64 * 1024;
          byte[] temp = new byte[ bytesToRead ];

          try
          {
            // Closed before the buffer is read back, which ends the chain that writes into
            // m_compressedData.
            m_checksumStream.Close();

            m_compressedData.Seek( 0, SeekOrigin.Begin );

            // Copy the entire contents of the temp stream to the actual stream.

            int bytesRead = m_compressedData.Read( temp, 0, bytesToRead );
            while( bytesRead > 0 )
            {
              // Uses base.Write rather than this.Write, because the override would feed the bytes
              // back into the checksum stream and count them a second time.
              base.Write( temp, 0, bytesRead );
              bytesRead = m_compressedData.Read( temp, 0, bytesToRead );
            }
          }
          finally
          {
            m_compressedData.Close();
          }
        }

        // Cleared after the copy. Once m_disposed is set below, any later Write throws
        // ObjectDisposedException instead of starting a new buffer.
        m_checksumStream = null;
        m_compressedData = null;

        m_disposed = true;

        // Call base class implementation.
        base.Dispose( disposing );
      }
    }

    private void CheckIfDisposed()
    {
      if( m_disposed )
        throw new ObjectDisposedException( "XceedZip3CompressedStream", "Cannot access a stream once it has been closed." );
    }
    #endregion

    #region Properties

    public override bool CanSeek
    {
      get
      {
        return false;
      }
    }
    #endregion

    #region Compress - Static Methods

    /// <summary>
    /// A null buffer throws as soon as buffer.Length is read, before the full overload's checks.
    /// </summary>
    public static byte[] Compress( byte[] buffer )
    {
      return XceedZip3CompressedStream.Compress( buffer, 0, buffer.Length );
    }

    public static byte[] Compress( byte[] buffer, CompressionMethod method, CompressionLevel level )
    {
      return XceedZip3CompressedStream.Compress( buffer, 0, buffer.Length, method, level );
    }

    public static byte[] Compress( byte[] buffer, int offset, int count )
    {
      return XceedZip3CompressedStream.Compress( buffer, offset, count, XceedZip3CompressedStream.DefaultCompressionMethod, XceedZip3CompressedStream.DefaultCompressionLevel );
    }

    /// <summary>
    /// The method is checked here, and the constructor rejects an undefined level. ms.ToArray runs
    /// only after the compressing stream is disposed, because only Dispose copies the buffered
    /// compressed data into ms.
    /// </summary>
    public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level )
    {
      if( buffer == null )
        throw new ArgumentNullException( "buffer" );

      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if( count > ( buffer.Length - offset ) )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      if( Enum.IsDefined( typeof( CompressionMethod ), method ) == false )
        ThrowException.ThrowArgumentOutOfRangeException( "method", method, "An attempt was made to use an unknown compression method." );

      MemoryStream ms = new MemoryStream();

      using( XceedZip3CompressedStream xceedZip3Stream = new XceedZip3CompressedStream( ms, method, level, false ) )
      {
        xceedZip3Stream.Write( buffer, offset, count );
      }

      return ms.ToArray();
    }
    #endregion

    #region Decompress - Static Methods

    /// <summary>
    /// A null buffer throws as soon as buffer.Length is read, before the overload's null check.
    /// </summary>
    public static byte[] Decompress( byte[] buffer )
    {
      return XceedZip3CompressedStream.Decompress( buffer, 0, buffer.Length );
    }

    /// <summary>
    /// Uses the default constructor; its method and level play no part in reading, because
    /// ReadHeader takes the method from the data. Output is gathered in 32 KiB chunks until Read
    /// returns 0.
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

      byte[] decompressedBytes;

      using( MemoryStream msIn = new MemoryStream( buffer, offset, count ) )
      {
        using( MemoryStream msOut = new MemoryStream() )
        {
          using( XceedZip3CompressedStream xceedZip3Stream = new XceedZip3CompressedStream( msIn ) )
          {
            byte[] readBuffer = new byte[ 32768 ];

            int readCount;

            while( ( readCount = xceedZip3Stream.Read( readBuffer, 0, readBuffer.Length ) ) > 0 )
            {
              msOut.Write( readBuffer, 0, readCount );
            }
          }

          decompressedBytes = msOut.ToArray();
        }
      }

      return decompressedBytes;
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Counts only the decompressed bytes handed back to the caller. ReadFooter compares this total
    /// with the size stored in the header.
    /// </summary>
    public override int Read( byte[] buffer, int offset, int count )
    {
      int bytesRead = base.Read( buffer, offset, count );

      m_uncompressedSize += (ulong)bytesRead;
      return bytesRead;
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      this.CheckIfDisposed();

      // The header holds a checksum of the uncompressed data and its size, which are
      // only known at the end. So the uncompressed data first goes through a checksum
      // stream that writes the compressed data to a temporary memory stream. When the
      // stream is closed, the compressed data is written to the actual stream.
      if( m_checksumStream == null )
      {
        // Built once, on the first Write, even when count is 0. Dispose treats a non-null
        // m_checksumStream as the sign that there is buffered data to copy.
        m_compressedData = new MemoryStream();

        Compressor compressor;

        switch( m_method )
        {
          case CompressionMethod.Stored:
            compressor = new UncompressedCompressor();
            break;

          case CompressionMethod.Deflated:
            compressor = CompressedStream.CreateDeflateCompressor( m_level, DeflateImplementation.Optimal, m_compressedData, false, false, true, null );
            break;
          default:
            throw new NotSupportedException( "An attempt was made to use an unsupported compression method (" + m_method.ToString() + ")." );
        }

        CompressedStream compressedStream = new CompressedStream( m_compressedData, compressor );
        compressedStream.Transient = true;

        m_checksumStream = new ChecksumStream( compressedStream, ChecksumType.CRC32, 0, 0 );
      }

      m_checksumStream.Write( buffer, offset, count );

      // This total decides between the small and full header in WriteHeader and is stored in both
      // forms.
      if( count > 0 )
        m_uncompressedSize += (ulong)count;
    }
    #endregion

    #region Protected methods

    /// <summary>
    /// An exception from the first ReadByte is swallowed and treated like end of stream. In that
    /// case the stream is returned unwrapped, with no checksum, and the expected size stays 0.
    /// </summary>
    protected override Stream ReadHeader( Stream stream )
    {
      int firstByte = -1;

      try
      {
        firstByte = stream.ReadByte();
      }
      catch
      {
      }

      if( firstByte == -1 )
      {
        // For example, an empty entry in a zip3 file will contain a compressed stream with
        // no data (length = 0, thus no header).
        return stream;
      }

      // Determine if we are dealing with a full or small header.
      bool fullHeader = ( IsSmallHeader( firstByte ) == false );

      int method;
      uint checksumExpected;
      ChecksumType checksumType;
      ulong uncompressedSize;
      int headerLength;

      byte[] headerBytes = new byte[ 9 ];

      headerBytes[ 0 ] = (byte)firstByte;

      if( fullHeader )
      {
        headerLength = 9;

        // Read the rest of the header.
        stream.Read( headerBytes, 1, headerLength - 1 );

        checksumType = ChecksumType.CRC32;

        method = firstByte;

        // Full header layout: byte 0 is the method, bytes 1-4 hold the CRC32 and bytes 5-8 hold
        // the uncompressed size, both little-endian.
        checksumExpected = headerBytes[ 1 ];
        checksumExpected = ( (uint)headerBytes[ 2 ] << 8 ) | checksumExpected;
        checksumExpected = ( (uint)headerBytes[ 3 ] << 16 ) | checksumExpected;
        checksumExpected = ( (uint)headerBytes[ 4 ] << 24 ) | checksumExpected;

        // We must now read the uncompressed size from 
        // the stream.
        uncompressedSize = headerBytes[ 5 ];
        uncompressedSize |= (ulong)headerBytes[ 6 ] << 8;
        uncompressedSize |= (ulong)headerBytes[ 7 ] << 16;
        uncompressedSize |= (ulong)headerBytes[ 8 ] << 24;

      }
      else
      {
        // Small header.
        headerLength = 3;

        // Read the rest of the header.
        stream.Read( headerBytes, 1, headerLength - 1 );

        checksumType = ChecksumType.CRC16;

        method = firstByte & 1;

        // Small header layout: byte 0 holds the size in bits 1-7 and the method in bit 0, and
        // bytes 1-2 hold a little-endian CRC16.
        uncompressedSize = (uint)( firstByte >> 1 );

        ushort value = headerBytes[ 1 ];
        value = (ushort)( ( headerBytes[ 2 ] << 8 ) | value );
        checksumExpected = value;
      }

      Decompressor decompressor;

      switch( method )
      {
        case 0:
          decompressor = new UncompressedDecompressor();
          break;

        case 1:
          decompressor = CompressedStream.CreateDeflateDecompressor( DeflateImplementation.Optimal, stream, false, false, false, null );
          break;

        default:
          throw new NotSupportedException( "An attempt was made to use an unsupported compression method." );
      }

      CompressedStream compressedStream = new CompressedStream( stream, decompressor );
      compressedStream.Transient = true;

      // Kept for ReadFooter, which compares it with the bytes counted by Read.
      m_expectedUncompressedSize = uncompressedSize;

      // The unsigned value is cast unchecked, so stored checksums above int.MaxValue become
      // negative ints.
      int checksumSeed = (int)checksumExpected;

      return new ChecksumStream( compressedStream, checksumType, checksumSeed, 0 );
    }

    /// <summary>
    /// Builds the header from the totals gathered by Write, so m_checksumStream must be non-null
    /// here. The method codes 0 and 1 are the same ones ReadHeader maps back to a decompressor.
    /// </summary>
    protected override Stream WriteHeader( Stream stream )
    {
      int method = 0;

      switch( m_method )
      {
        case CompressionMethod.Stored:
          method = 0;
          break;

        case CompressionMethod.Deflated:
          method = 1;
          break;

        default:
          throw new NotSupportedException( "An attempt was made to use an unsupported compression method (" + m_method.ToString() + ")." );
      }

      // Sizes 1 to 125 fit the small form: 125 << 1 | 1 = 251 still fits in the first byte. Size 0
      // is excluded because its byte would be 0 or 1 and would read back as a full header's method
      // byte.
      if( IsSmallHeader( m_uncompressedSize ) )
      {
        // Small header.
        const int headerLength = 3;
        byte[] headerBytes = new byte[ headerLength ];

        {
          int headerByte;
          int temp = (int)m_uncompressedSize;
          headerByte = method;
          headerByte |= temp << 1;

          headerBytes[ 0 ] = (byte)( headerByte & 0xFF );

          // Stores a 16-bit value derived from the CRC32 by ChecksumStream.CalculateCrc16,
          // matching the CRC16 type that ReadHeader uses for small headers.
          ushort checksumValue = (ushort)ChecksumStream.CalculateCrc16( (int)m_checksumStream.Checksum );
          headerBytes[ 1 ] = (byte)( checksumValue );
          headerBytes[ 2 ] = (byte)( checksumValue >> 8 );
        }

        stream.Write( headerBytes, 0, headerLength );
      }
      else
      {
        // Full header.
        const int headerLength = 9;
        byte[] headerBytes = new byte[ headerLength ];

        headerBytes[ 0 ] = (byte)method;

        // Write the 32-bit checksum.
        uint checksumValue = (uint)m_checksumStream.Checksum;
        headerBytes[ 1 ] = (byte)( checksumValue );
        headerBytes[ 2 ] = (byte)( checksumValue >> 8 );
        headerBytes[ 3 ] = (byte)( checksumValue >> 16 );
        headerBytes[ 4 ] = (byte)( checksumValue >> 24 );

        // Write the 32-bit uncompressed size.
        headerBytes[ 5 ] = (byte)m_uncompressedSize;
        headerBytes[ 6 ] = (byte)( m_uncompressedSize >> 8 );
        headerBytes[ 7 ] = (byte)( m_uncompressedSize >> 16 );
        headerBytes[ 8 ] = (byte)( m_uncompressedSize >> 24 );

        stream.Write( headerBytes, 0, headerLength );
      }

      return stream;
    }

    /// <summary>
    /// Throws when Read returned a different number of bytes than the header declared.
    /// </summary>
    protected override void ReadFooter( Stream stream )
    {
      // Validate the uncompressed size.
      if( m_uncompressedSize != m_expectedUncompressedSize )
        throw new IOException( string.Format( "The uncompressed size {0} differs from the stored size {1}.", m_uncompressedSize, m_expectedUncompressedSize ) );
    }

    protected override void WriteFooter( Stream stream )
    {
    }
    #endregion

    #region Private methods

    /// <summary>
    /// Write side: decides the header form from the uncompressed total.
    /// </summary>
    private static bool IsSmallHeader( ulong uncompressedSize )
    {
      return ( uncompressedSize > 0 && uncompressedSize < 126 );
    }

    /// <summary>
    /// Read side: tests the first header byte, where 0 and 1 are full-header method codes.
    /// </summary>
    private static bool IsSmallHeader( int magic )
    {
      return magic > 1;
    }
    #endregion

    #region Private members

    private bool m_disposed;
    /// <summary>
    /// Incremented by Write when compressing and by Read when decompressing; WriteHeader and
    /// ReadFooter consume it.
    /// </summary>
    private ulong m_uncompressedSize;
    private ulong m_expectedUncompressedSize;

    private ChecksumStream m_checksumStream;
    /// <summary>
    /// Holds all compressed output until Dispose copies it to the inner stream, so the whole
    /// compressed result stays in memory until then.
    /// </summary>
    private MemoryStream m_compressedData;

    private CompressionMethod m_method = CompressionMethod.Deflated;
    private CompressionLevel m_level = CompressionLevel.Highest;

    public const CompressionMethod DefaultCompressionMethod = CompressionMethod.Deflated;
    public const CompressionLevel DefaultCompressionLevel = CompressionLevel.Highest;

    private const int SmallHeaderSize = 3;
    private const int NormalHeaderSize = 9;
    #endregion
  }
}
