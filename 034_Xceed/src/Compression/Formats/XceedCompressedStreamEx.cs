/*
 * Offers extra constructors and one-call byte-array helpers on top of XceedCompressedStream, and
 * adds no state of its own. Every constructor forwards to the base with the integer 1. Unless the
 * caller gives them, the method is Deflated and the level is Best, and readHeader is false in
 * every overload that does not take it. Each Compress overload fills in defaults and ends in the
 * eight-argument Compress, which checks the range, writes it through a new instance over a
 * MemoryStream and returns those bytes after disposal. Decompress wraps the range in a
 * MemoryStream and reads it through an instance built from the password alone until a read returns
 * 0.
 */
namespace Xceed.Compression.Formats
{
  using System;
  using System.IO;
  using Xceed.Utils.Exceptions;

  public class XceedCompressedStreamEx : XceedCompressedStream
  {
    /// <summary>
    /// Passes an empty password, so the two-argument constructor fills in Deflated, Best,
    /// Rijndael256 and a strength of 256.
    /// </summary>
    public XceedCompressedStreamEx( Stream inner )
      : this( inner, string.Empty )
    {
    }

    /// <summary>
    /// Used by Decompress, so the data is read back with Deflated, Best, Rijndael256 and 256, and
    /// readHeader is false.
    /// </summary>
    public XceedCompressedStreamEx( Stream inner, string encryptionPassword )
      : base( inner, CompressionMethod.Deflated, CompressionLevel.Best, 
              false, 1, 
              StreamingEncryptionMethod.Rijndael256, 256, encryptionPassword )
    {
    }

    public XceedCompressedStreamEx( Stream inner, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
      : base( inner, CompressionMethod.Deflated, CompressionLevel.Best,
              false, 1, 
              encryptionMethod, 256, encryptionPassword )
    {
    }

    /// <summary>
    /// Calls a base overload that takes no encryption method or strength, unlike the overloads that
    /// take them or default them to Rijndael256 and 256.
    /// </summary>
    public XceedCompressedStreamEx( Stream inner, CompressionMethod method, CompressionLevel level )
      : base( inner, method, level, false, 1, string.Empty )
     {
    }

    public XceedCompressedStreamEx( Stream inner, CompressionMethod method, CompressionLevel level, string encryptionPassword )
      : base( inner, method, level, false, 1, encryptionPassword )
    {
    }

    public XceedCompressedStreamEx( Stream inner, CompressionMethod method, CompressionLevel level, 
                                    StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
      : base( inner, method, level, false, 1, encryptionMethod, 256, encryptionPassword )
    {
    }

    public XceedCompressedStreamEx( Stream inner, CompressionMethod method, CompressionLevel level, 
                                    StreamingEncryptionMethod encryptionMethod, int encryptionStrength, string encryptionPassword )
      : base( inner, method, level, false, 1, encryptionMethod, encryptionStrength, encryptionPassword )
    {
    }

    /// <summary>
    /// Only the overloads that take readHeader pass it on; every other constructor passes false.
    /// </summary>
    public XceedCompressedStreamEx( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader )
      : base( inner, method, level, readHeader, 1, string.Empty )
    {
    }

    public XceedCompressedStreamEx( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, string encryptionPassword )
      : base( inner, method, level, readHeader, 1, encryptionPassword )
    {
    }

    public XceedCompressedStreamEx( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, 
                                    StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
      : base( inner, method, level, readHeader, 1, encryptionMethod, 256, encryptionPassword )
    {
    }

    public XceedCompressedStreamEx( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, 
                                    StreamingEncryptionMethod encryptionMethod, int encryptionStrength, string encryptionPassword )
      : base( inner, method, level, readHeader, 1, encryptionMethod, encryptionStrength, encryptionPassword )
    {
    }

    #region public static methods
    public static byte[] Compress( byte[] buffer )
    {
      return Compress( buffer, string.Empty );
    }

    /// <summary>
    /// Goes through the six-argument offset overload, which adds Rijndael256 and 256, so the whole
    /// buffer is compressed with Deflated and Best.
    /// </summary>
    public static byte[] Compress( byte[] buffer, string encryptionPassword)
    {
      return Compress( buffer, 0, buffer.Length, CompressionMethod.Deflated, CompressionLevel.Best, encryptionPassword );
    }

    public static byte[] Compress( byte[] buffer, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
    {
      return Compress( buffer, 0, buffer.Length, CompressionMethod.Deflated, CompressionLevel.Best,
                              encryptionMethod, 256, encryptionPassword );
    }

    /// <summary>
    /// Chains through the four-argument overload and the offset overloads, so it also ends with
    /// Rijndael256, 256 and an empty password.
    /// </summary>
    public static byte[] Compress( byte[] buffer, CompressionMethod method, CompressionLevel level )
    {
        return Compress( buffer, method, level, string.Empty );
    }

    public static byte[] Compress( byte[] buffer, CompressionMethod method, CompressionLevel level, string encryptionPassword )
    {
      return Compress( buffer, 0, buffer.Length, method, level, encryptionPassword );
    }

    public static byte[] Compress( byte[] buffer, CompressionMethod method, CompressionLevel level, 
                                    StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
    {
      return Compress( buffer, 0, buffer.Length, method, level, encryptionMethod, 256, encryptionPassword );
    }

    public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level )
    {
      return Compress( buffer, offset, count, method, level, string.Empty );
    }

    public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level, string encryptionPassword )
    {
      return Compress( buffer, offset, count, method, level, StreamingEncryptionMethod.Rijndael256, 256, encryptionPassword );
    }

    public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level,
                                        StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
    {
      return Compress( buffer, offset, count, method, level, encryptionMethod, 256, encryptionPassword );
    }

    /// <summary>
    /// Every Compress overload ends here. The checks run in order: null, offset, count, then range.
    /// For example, a 10-byte buffer at offset 4 allows a count up to 6, and 7 throws.
    /// </summary>
    public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level,
                                        StreamingEncryptionMethod encryptionMethod, int encryptionStrength, string encryptionPassword )
    {
      if( buffer == null )
        throw new System.ArgumentNullException( "buffer" );

      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if( count > ( buffer.Length - offset ) )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      // Only the method is checked here, and the level goes to the constructor as given.
      if( !System.Enum.IsDefined( typeof( CompressionMethod ), method ) )
        ThrowException.ThrowArgumentOutOfRangeException( "method", method, "An attempt was made to use an unknown compression method." );

      // Not in a using block, because ToArray must run after the compressed stream is disposed,
      // and MemoryStream.ToArray still returns the bytes once the stream is closed.
      MemoryStream memoryStream = new MemoryStream();

      using( XceedCompressedStreamEx compressedStream = new XceedCompressedStreamEx( memoryStream, method, level, encryptionMethod, encryptionStrength, encryptionPassword ) )
      {
        compressedStream.Write( buffer, offset, count );
      }

      // Runs after the using block has disposed the compressed stream, so anything written during
      // disposal is included.
      return memoryStream.ToArray();
    }

    public static byte[] Decompress( byte[] buffer )
    {
      return Decompress( buffer, string.Empty );
    }

    /// <summary>
    /// The stream comes from the two-argument constructor, so Decompress takes no method, level or
    /// encryption method of its own.
    /// </summary>
    public static byte[] Decompress( byte[] buffer, string encryptionPassword )
    {
      return Decompress( buffer, 0, buffer.Length, encryptionPassword );
    }
      
    public static byte[] Decompress( byte[] buffer, int offset, int count )
    {
      return Decompress( buffer, offset, count, string.Empty );
    }

    /// <summary>
    /// The checks match Compress. MemoryStream(buffer, offset, count) reads over the caller's array
    /// without copying it.
    /// </summary>
    public static byte[] Decompress( byte[] buffer, int offset, int count, string encryptionPassword )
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
        using( XceedCompressedStreamEx compressedStream = new XceedCompressedStreamEx( compressedData, encryptionPassword ) )
        {
          // Chunk size for each read. The output grows in memoryStream until a read returns 0.
          byte[] decompressionBuffer = new byte[ 32786 ];
          int readBytes = 0;

          // A first read of 0 ends the loop at once, so input that decodes to nothing yields an
          // empty array.
          while( ( readBytes = compressedStream.Read( decompressionBuffer, 0, decompressionBuffer.Length ) ) > 0 )
          {
            memoryStream.Write( decompressionBuffer, 0, readBytes );
          }
        }

        // Taken after the compressed stream is disposed but before memoryStream is.
        decompressedData = memoryStream.ToArray();
      }

      return decompressedData;
    }
    #endregion
  }
}
