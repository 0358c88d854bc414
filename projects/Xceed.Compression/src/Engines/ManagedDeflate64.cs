using System;
using System.IO;
using SharpCompress.Compressors;
using SharpCompress.Compressors.Deflate64;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Streams;

namespace Xceed.Compression
{
  /// <summary>
  /// The Deflate64 compressor. No engine writes Deflate64 data (SharpCompress only reads it), so
  /// compressing with this method fails with a NotSupportedException.
  /// </summary>
  internal class ManagedDeflate64Compressor : Compressor
  {
    public ManagedDeflate64Compressor( int compressionLevel )
      : this( compressionLevel, false )
    {
    }

    public ManagedDeflate64Compressor( int compressionLevel, bool useZlibHeaders )
    {
      Licenser.VerifyLicense( FeatureID.Deflate64 );

      m_useZlibHeaders = useZlibHeaders;
      this.Reset( compressionLevel );
    }

    public bool UseZLibHeaders
    {
      get { return m_useZlibHeaders; }
    }

    public void Reset( int compressionLevel )
    {
      m_compressionLevel = compressionLevel;
    }

    public override int Compress( byte[] buffer, int offset, int count, bool endOfData, out byte[] compressed )
    {
      // Always throws, whatever the arguments; the constructors still check the licence and store
      // the settings.
      throw new NotSupportedException( "Deflate64 compression is not available; Deflate64 data can only be decompressed." );
    }

    private bool m_useZlibHeaders;
    private int m_compressionLevel;
  }

  /// <summary>
  /// The Deflate64 decompressor, over SharpCompress' Deflate64Stream. A CompressedStream reads
  /// through the stream it returns; Decompress collects the input and decodes it at end of data.
  /// </summary>
  internal class ManagedDeflate64Decompressor : Decompressor
  {
    public ManagedDeflate64Decompressor( bool useZlibHeaders, bool enforceFormatIntegrity )
    {
      Licenser.VerifyLicense( FeatureID.Deflate64 );

      // Rejected in the constructor, before any input is taken.
      if( useZlibHeaders )
        throw new CompressionException( "Deflate64 data with zlib headers is not supported." );
    }

    public override Stream CreateDecompressorStream( Stream stream )
    {
      return new Deflate64Stream( new TransientStream( stream ), CompressionMode.Decompress );
    }

    public override int Decompress( byte[] buffer, int offset, int count, ref bool endOfData, out byte[] decompressed, out int remaining )
    {
      if( buffer == null )
        throw new ArgumentNullException( "buffer", "The buffer parameter cannot be null." );

      if( ( offset < 0 ) || ( count < 0 ) || ( count > buffer.Length - offset ) )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The offset and count parameters must describe a range of the buffer." );

      // Input only accumulates; nothing is decoded until endOfData.
      m_input.Write( buffer, offset, count );
      remaining = 0;

      if( !endOfData )
      {
        decompressed = new byte[ 0 ];
        return 0;
      }

      try
      {
        m_input.Position = 0;

        // remaining stays 0 here, so bytes after the Deflate64 data are never reported.
        using( MemoryStream output = new MemoryStream() )
        {
          using( Deflate64Stream inflater = new Deflate64Stream( m_input, CompressionMode.Decompress ) )
          {
            inflater.CopyTo( output );
          }

          decompressed = output.ToArray();
        }

        // A new buffer, so the next call starts new data.
        m_input = new MemoryStream();
        return decompressed.Length;
      }
      catch( Exception ex )
      {
        // Public exceptions pass through as they are; anything else is reported as invalid data.
        if( ExceptionFilter.IsPublicException( ex ) )
          throw;

        throw new CompressionException( "The Deflate64 data is invalid.", ex );
      }
    }

    private MemoryStream m_input = new MemoryStream();
  }
}
