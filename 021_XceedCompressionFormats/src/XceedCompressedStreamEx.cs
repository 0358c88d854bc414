/*
 * Produces the same format and stream chain as XceedCompressedStream, differing only in the
 * Adler-32 seed. Every constructor here passes 1, the standard Adler-32 starting value, where the
 * base class's public constructors pass 0. The static Compress and Decompress helpers repeat the
 * base versions but build XceedCompressedStreamEx instances, so buffers round-trip with the same
 * seed. Because the footer check compares against a checksum seeded this way, data written by one
 * class should be read back by that same class.
 */
using System;
using System.IO;
using Xceed.Compression.Formats;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression.Formats
{
  public class XceedCompressedStreamEx : XceedCompressedStream
  {
    /// <summary>
    /// Defaults are Deflate at the Highest level, ZipCrypto when a password is set, strength 256,
    /// and no header read during construction.
    /// </summary>
    public XceedCompressedStreamEx( Stream inner )
      : this( inner, String.Empty )
    {
    }

    /// <summary>
    /// Calls the base's internal constructor directly, since no public base constructor can pass
    /// the seed 1.
    /// </summary>
    public XceedCompressedStreamEx( Stream inner, string encryptionPassword )
      : base( inner, DefaultCompressionMethod, DefaultCompressionLevel, false, 1, DefaultEncryptionMethod, 256, encryptionPassword )
    {
    }

    public XceedCompressedStreamEx( Stream inner, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
      : base( inner, DefaultCompressionMethod, DefaultCompressionLevel, false, 1, encryptionMethod, 256, encryptionPassword )
    {
    }

    public XceedCompressedStreamEx( Stream inner, CompressionMethod method, CompressionLevel level )
      : base( inner, method, level, false, 1, String.Empty )
    {
    }

    public XceedCompressedStreamEx( Stream inner, CompressionMethod method, CompressionLevel level, string encryptionPassword )
      : base( inner, method, level, false, 1, encryptionPassword )
    {
    }

    public XceedCompressedStreamEx( Stream inner, CompressionMethod method, CompressionLevel level, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
      : base( inner, method, level, false, 1, encryptionMethod, 256, encryptionPassword )
    {
    }

    /// <summary>
    /// The strength reaches the base unchanged and is written to the header only when the password
    /// is non-empty and the method is AES.
    /// </summary>
    public XceedCompressedStreamEx( Stream inner, CompressionMethod method, CompressionLevel level, StreamingEncryptionMethod encryptionMethod, int encryptionStrength, string encryptionPassword )
      : base( inner, method, level, false, 1, encryptionMethod, encryptionStrength, encryptionPassword )
    {
    }

    /// <summary>
    /// With readHeader true, the base reads the header during construction, which requires inner to
    /// be readable.
    /// </summary>
    public XceedCompressedStreamEx( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader )
      : base( inner, method, level, readHeader, 1, String.Empty )
    {
    }

    public XceedCompressedStreamEx( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, string encryptionPassword )
      : base( inner, method, level, readHeader, 1, encryptionPassword )
    {
    }

    public XceedCompressedStreamEx( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
      : base( inner, method, level, readHeader, 1, encryptionMethod, 256, encryptionPassword )
    {
    }

    public XceedCompressedStreamEx( Stream inner, CompressionMethod method, CompressionLevel level, bool readHeader, StreamingEncryptionMethod encryptionMethod, int encryptionStrength, string encryptionPassword )
      : base( inner, method, level, readHeader, 1, encryptionMethod, encryptionStrength, encryptionPassword )
    {
    }

    /// <summary>
    /// These helpers share the base's signatures, so calls made through XceedCompressedStreamEx
    /// bind here and produce checksums seeded with 1.
    /// </summary>
    public static byte[] Compress( byte[] buffer )
    {
      return Compress( buffer, String.Empty );
    }

    public static byte[] Compress( byte[] buffer, string encryptionPassword )
    {
      return Compress( buffer, DefaultCompressionMethod, DefaultCompressionLevel, encryptionPassword );
    }

    public static byte[] Compress( byte[] buffer, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
    {
      // The strength falls back to DefaultEncryptionStrength, which is 256.
      return Compress( buffer, 0, buffer.Length, DefaultCompressionMethod, DefaultCompressionLevel, encryptionMethod, DefaultEncryptionStrength, encryptionPassword );
    }

    public static byte[] Compress( byte[] buffer, CompressionMethod method, CompressionLevel level )
    {
      return Compress( buffer, method, level, String.Empty );
    }

    public static byte[] Compress( byte[] buffer, CompressionMethod method, CompressionLevel level, string encryptionPassword )
    {
      return Compress( buffer, 0, buffer.Length, method, level, encryptionPassword );
    }

    public static byte[] Compress( byte[] buffer, CompressionMethod method, CompressionLevel level, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
    {
      return Compress( buffer, 0, buffer.Length, method, level, encryptionMethod, DefaultEncryptionStrength, encryptionPassword );
    }

    public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level )
    {
      return Compress( buffer, offset, count, method, level, String.Empty );
    }

    public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level, string encryptionPassword )
    {
      return Compress( buffer, offset, count, method, level, DefaultEncryptionMethod, DefaultEncryptionStrength, encryptionPassword );
    }

    public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level, StreamingEncryptionMethod encryptionMethod, string encryptionPassword )
    {
      return Compress( buffer, offset, count, method, level, encryptionMethod, DefaultEncryptionStrength, encryptionPassword );
    }

    /// <summary>
    /// Validates the slice with the same overflow-free rule as the base, checks method with
    /// Enum.IsDefined, then writes the slice through a new XceedCompressedStreamEx.
    /// </summary>
    public static byte[] Compress( byte[] buffer, int offset, int count, CompressionMethod method, CompressionLevel level, StreamingEncryptionMethod encryptionMethod, int encryptionStrength, string encryptionPassword )
    {
      #region Parameter Validation

      if ( buffer == null )
        throw new ArgumentNullException( "buffer" );

      if ( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

      if ( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if ( count > buffer.Length - offset )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      #endregion Parameter Validation

      if ( !Enum.IsDefined( typeof( CompressionMethod ), method ) )
        ThrowException.ThrowArgumentOutOfRangeException( "method", method, "An attempt was made to use an unknown compression method." );

      MemoryStream compressed = new MemoryStream();

      // The stream is disposed before ToArray so that its final output is in compressed;
      // MemoryStream.ToArray still works afterwards.
      using ( XceedCompressedStreamEx cs = new XceedCompressedStreamEx( compressed, method, level, encryptionMethod, encryptionStrength, encryptionPassword ) )
      {
        cs.Write( buffer, offset, count );
      }

      return compressed.ToArray();
    }

    public static byte[] Decompress( byte[] buffer )
    {
      return XceedCompressedStreamEx.Decompress( buffer, String.Empty );
    }

    public static byte[] Decompress( byte[] buffer, string encryptionPassword )
    {
      return XceedCompressedStreamEx.Decompress( buffer, 0, buffer.Length, encryptionPassword );
    }

    public static byte[] Decompress( byte[] buffer, int offset, int count )
    {
      return XceedCompressedStreamEx.Decompress( buffer, offset, count, String.Empty );
    }

    /// <summary>
    /// Opens the slice with only a password, so the header picks method and encryption. The
    /// 1-seeded reader matches output from this class's Compress.
    /// </summary>
    public static byte[] Decompress( byte[] buffer, int offset, int count, string encryptionPassword )
    {
      #region Parameter Validation

      if ( buffer == null )
        throw new ArgumentNullException( "buffer" );

      if ( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

      if ( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if ( count > buffer.Length - offset )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      #endregion Parameter Validation

      byte[] result = new byte[ 0 ];

      using ( MemoryStream mem = new MemoryStream( buffer, offset, count ) )
      {
        using ( MemoryStream uncompressed = new MemoryStream() )
        {
          using ( XceedCompressedStreamEx cs = new XceedCompressedStreamEx( mem, encryptionPassword ) )
          {
            byte[] data = new byte[ 32786 ];
            int read = 0;
            // Copies chunk by chunk until Read returns 0, writing only the bytes actually read.
            while ( ( read = cs.Read( data, 0, data.Length ) ) > 0 )
            {
              uncompressed.Write( data, 0, read );
            }
          }
          result = uncompressed.ToArray();
        }
      }

      return result;
    }
  }
}
