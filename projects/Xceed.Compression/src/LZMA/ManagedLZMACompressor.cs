using System;
using System.IO;
using SharpCompress.Compressors.LZMA;
using Xceed.Compression.LZMA;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
  /// <summary>
  /// The LZMA compressor, over SharpCompress' LzmaStream. The first call writes the header the
  /// LZMAHeaderType asks for (zip prefix, property bytes); endOfData ends the data (with the
  /// end-of-stream marker when the options ask for one).
  /// </summary>
  public class ManagedLZMACompressor : Compressor, IManagedLzmaCompressor, IDisposable
  {
    public ManagedLZMACompressor()
      : this( CompressionLevel.Normal )
    {
    }

    public ManagedLZMACompressor( CompressionLevel compressionLevel )
      : this( compressionLevel, LZMAHeaderType.Properties )
    {
    }

    public ManagedLZMACompressor( CompressionLevel compressionLevel, LZMAHeaderType headerType )
      : this( compressionLevel, null, headerType )
    {
    }

    public ManagedLZMACompressor( LZMAOptions options, LZMAHeaderType headerType )
      : this( CompressionLevel.Normal, options, headerType )
    {
    }

    private ManagedLZMACompressor( CompressionLevel compressionLevel, LZMAOptions options, LZMAHeaderType headerType )
    {
      Licenser.VerifyLicense( FeatureID.LZMA );

      // Clamped to 0..9 so it always indexes DictionarySizes.
      int level = Math.Max( 0, Math.Min( 9, ( int )compressionLevel ) );

      // Without options the data always ends with the marker, since the decompressors that do
      // not know the size rely on it.
      bool endMarker = ( options == null ) ? true : options.UseEndOfStreamMarker;

      // Level 7 and above also uses 64 fast bytes instead of 32.
      m_properties = new LzmaEncoderProperties( endMarker, DictionarySizes[ level ], ( level >= 7 ) ? 64 : 32 );
      m_headerType = headerType;
    }

    public byte[] WriteLZMAProperties()
    {
      // The encoder, and with it the header in m_output, is created on the first call, so the next
      // Compress returns the header bytes too.
      this.Initialize();
      return ( byte[] )m_encoder.Properties.Clone();
    }

    public override int Compress( byte[] buffer, int offset, int count, bool endOfData, out byte[] compressed )
    {
      if( ( buffer == null ) && ( count > 0 ) )
        throw new ArgumentNullException( "buffer", "The buffer parameter cannot be null." );

      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );

      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );

      if( ( buffer != null ) && ( count > ( buffer.Length - offset ) ) )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );

      try
      {
        this.Initialize();

        // After endOfData m_encoder is null while m_output remains, so Initialize does not
        // recreate it and every later call throws.
        if( m_encoder == null )
          throw new CompressionException( "The LZMA compressor has already reached the end of data." );

        if( count > 0 )
          m_encoder.Write( buffer, offset, count );

        if( endOfData )
        {
          // Disposing the encoder writes its remaining data, and the marker if asked for, into
          // m_output before it is read below.
          m_encoder.Dispose();
          m_encoder = null;
        }

        compressed = m_output.ToArray();
        // Emptied after each call, so every call returns only the bytes produced since the
        // previous one.
        m_output.SetLength( 0 );
        return compressed.Length;
      }
      catch( CompressionException )
      {
        throw;
      }
      catch( Exception ex )
      {
        if( ExceptionFilter.IsPublicException( ex ) )
          throw;

        throw new CompressionInternalException( ex );
      }
    }

    public void Dispose()
    {
      if( m_encoder != null )
      {
        m_encoder.Dispose();
        m_encoder = null;
      }
    }

    private void Initialize()
    {
      // A non-null m_output marks the compressor as initialized, so the header is written only
      // once.
      if( m_output != null )
        return;

      m_output = new MemoryStream();
      m_encoder = new LzmaStream( m_properties, false, m_output );

      byte[] properties = m_encoder.Properties;

      if( ( m_headerType & LZMAHeaderType.Zip ) == LZMAHeaderType.Zip )
      {
        // zip: LZMA SDK version (major, minor), then the size of the properties.
        m_output.WriteByte( 9 );
        m_output.WriteByte( 20 );
        m_output.WriteByte( ( byte )properties.Length );
        // The size is two bytes, low byte first; the high byte is 0 because the property block is
        // shorter than 256 bytes.
        m_output.WriteByte( 0 );
      }

      // Both flags can be set, giving the zip prefix followed by the property bytes.
      if( ( m_headerType & LZMAHeaderType.Properties ) != 0 )
        m_output.Write( properties, 0, properties.Length );
    }

    // Dictionary size per level 0..9.
    private static readonly int[] DictionarySizes = new int[] {
      1 << 16, 1 << 18, 1 << 20, 1 << 21, 1 << 22, 1 << 22, 1 << 22, 1 << 23, 1 << 23, 1 << 24 };

    private LzmaEncoderProperties m_properties;
    private LZMAHeaderType m_headerType;
    private LzmaStream m_encoder;
    private MemoryStream m_output;
  }
}
