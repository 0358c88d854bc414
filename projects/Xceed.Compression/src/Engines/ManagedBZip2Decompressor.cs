using System;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;
using Xceed.Compression.CompressionEngine.Managed;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
  /// <summary>
  /// The BZip2 decompressor, over SharpZipLib's BZip2InputStream: a CompressedStream reads through
  /// the stream it returns; Decompress collects the input and decodes it at end of data. The BWT
  /// variant (bSmallSig != 0), which no package reads, is decoded by the bzip2 port at end of data.
  /// </summary>
  internal class ManagedBZip2Decompressor : Decompressor
  {
    public ManagedBZip2Decompressor()
      : this( '\0' )
    {
    }

    public ManagedBZip2Decompressor( char bSmallSig )
    {
      Licenser.VerifyLicense( FeatureID.BZip2_BWT );

      m_smallSig = ( bSmallSig != '\0' );
    }

    public override Stream CreateDecompressorStream( Stream stream )
    {
      // SharpZipLib's stream reads only the signed format, so the smallSig variant gets no stream.
      if( m_smallSig )
        return null;

      BZip2InputStream decoder = new BZip2InputStream( stream );
      decoder.IsStreamOwner = false;
      return decoder;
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

        using( MemoryStream output = new MemoryStream() )
        {
          if( m_smallSig )
          {
            int used = new BZip2Decoder( true ).Decode( m_input.GetBuffer(), 0, ( int )m_input.Length, output );
            // Position marks the end of the bzip2 data, so remaining counts the bytes after it.
            m_input.Position = used;
          }
          else
          {
            using( BZip2InputStream decoder = new BZip2InputStream( m_input ) )
            {
              // Not the owner, so disposing the decoder leaves m_input open for the Length and
              // Position reads below.
              decoder.IsStreamOwner = false;
              decoder.CopyTo( output );
            }
          }

          decompressed = output.ToArray();
          remaining = ( int )( m_input.Length - m_input.Position );
        }

        // A new buffer, so the next call starts new data.
        m_input = new MemoryStream();
        return decompressed.Length;
      }
      catch( CompressionException )
      {
        // Passed through unwrapped; only other exceptions are wrapped below.
        throw;
      }
      catch( Exception ex )
      {
        if( ExceptionFilter.IsPublicException( ex ) )
          throw;

        throw new CompressionException( "The BZip2 data is invalid.", ex );
      }
    }

    private bool m_smallSig;
    private MemoryStream m_input = new MemoryStream();
  }
}
