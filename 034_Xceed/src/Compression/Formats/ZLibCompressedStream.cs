/*
 * Wraps a stream so that framing is handled by CompressedStream. ReadHeader and WriteHeader each
 * return a CompressedStream built with the stored method plus 128 and the stored level, and both
 * footer methods do nothing. The constructor checks its arguments and the license, then stores the
 * method and level before it optionally reads the header through the base. Static Compress writes
 * a buffer range through a new instance over a MemoryStream and returns the bytes after disposal.
 * Decompress wraps a range in a MemoryStream and reads it through a default instance in 32768-byte
 * chunks until a read returns 0.
 */
namespace Xceed.Compression.Formats
{
  using System.IO;
  using Xceed.Utils.Exceptions;

  public class ZLibCompressedStream : FormattedCompressedStream
  {
    #region constructors
    public ZLibCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level )
        : this( inner, method, level, false )
    {
    }

    public ZLibCompressedStream( Stream inner )
        : this( inner, CompressionMethod.Deflated, CompressionLevel.Best )
    {
    }

    /// <summary>
    /// Any defined method is accepted, with no list of supported ones. m_method and m_level are set
    /// before CheckReadHeader, because ReadHeader uses both.
    /// </summary>
    public ZLibCompressedStream( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader )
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

      Licenser.VerifyLicense();

      m_method = method;
      m_level  = level;

      if( readHeader )
      {
        this.CheckReadHeader();
      }
    }
    #endregion constructors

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
    /// <summary>
    /// Checks for null before buffer.Length is read, then compresses the whole buffer with Deflated
    /// and Best.
    /// </summary>
    public static byte[] Compress( byte[] buffer )
    {
      if( buffer == null )
        throw new System.ArgumentNullException( "buffer" );

      return Compress( buffer, 0, buffer.Length, CompressionMethod.Deflated, CompressionLevel.Best );
    }

    public static byte[] Compress( byte[] buffer, CompressionMethod method, CompressionLevel level )
    {
      if( buffer == null )
        throw new System.ArgumentNullException( "buffer" );

      return Compress( buffer, 0, buffer.Length, method, level );
    }

    /// <summary>
    /// The checks run in order: null, offset, count, range, method. For example, an 8-byte buffer
    /// at offset 8 allows only a count of 0.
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
        throw new System.ArgumentException( "An attempt was made to use an unknown compression method.", "method" );

      // Left open, because ToArray runs after the using block disposes the compressed stream, and
      // MemoryStream.ToArray still works on a closed stream.
      MemoryStream memoryStream = new MemoryStream();

      using( ZLibCompressedStream compressedStream = new ZLibCompressedStream( memoryStream, method, level ) )
      {
        compressedStream.Write( buffer, offset, count );
      }

      return memoryStream.ToArray();
    }

    public static byte[] Decompress( byte[] buffer )
    {
      if( buffer == null )
        throw new System.ArgumentNullException( "buffer" );

      return Decompress( buffer, 0, buffer.Length );
    }

    /// <summary>
    /// Uses the one-argument constructor, so Deflated, Best and readHeader false are used.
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

      byte[] decompressedData = new byte[ 0 ];

      using( MemoryStream compressedData = new MemoryStream( buffer, offset, count ) )
      using( MemoryStream memoryStream = new MemoryStream() )
      {
        using( ZLibCompressedStream compressedStream = new ZLibCompressedStream( compressedData ) )
        {
          // Read chunk size. Input that decodes to nothing ends the loop at once and yields an
          // empty array.
          byte[] decompressionBuffer = new byte[ 32768 ];
          int readBytes = 0;

          while( ( readBytes = compressedStream.Read( decompressionBuffer, 0, decompressionBuffer.Length ) ) > 0 )
          {
            memoryStream.Write( decompressionBuffer, 0, readBytes );
          }
        }

        decompressedData = memoryStream.ToArray();
      }

      return decompressedData;
    }
    #endregion

    #region protected methods
    protected override Stream ReadHeader( Stream stream )
    {
      // Passes m_method plus 128 rather than m_method. WriteHeader does the same, so both sides
      // build matching CompressedStream instances.
      CompressedStream compressedStream = new CompressedStream( stream, m_method + 128, m_level );
      compressedStream.Transient = true;

      return compressedStream;
    }

    /// <summary>
    /// Builds the same wrapper as ReadHeader, here for writing.
    /// </summary>
    protected override Stream WriteHeader( Stream stream )
    {
      CompressedStream compressedStream = new CompressedStream( stream, m_method + 128, m_level );
      compressedStream.Transient = true;

      return compressedStream;
    }

    /// <summary>
    /// This class reads and writes no trailer of its own.
    /// </summary>
    protected override void ReadFooter( Stream stream )
    {
    }

    protected override void WriteFooter( Stream stream )
    {
    }
    #endregion protected methods

    #region private fields
    /// <summary>
    /// Replaced by the constructor, and read by ReadHeader and WriteHeader.
    /// </summary>
    private CompressionMethod m_method = CompressionMethod.Deflated;
    private CompressionLevel m_level = CompressionLevel.Best;
    #endregion
  }
}
