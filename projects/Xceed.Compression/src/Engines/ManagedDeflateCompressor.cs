using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
  /// <summary>
  /// The managed Deflate compressor, over SharpZipLib's Deflater. A call with count 0 flushes,
  /// endOfData finishes the Deflate data (and writes the Adler-32 trailer with zlib headers).
  /// </summary>
  internal class ManagedDeflateCompressor : Compressor
  {
    public ManagedDeflateCompressor( int compressionLevel )
      : this( compressionLevel, false )
    {
    }

    public ManagedDeflateCompressor( int compressionLevel, bool useZlibHeaders )
    {
      if( ( compressionLevel < 0 ) || ( compressionLevel > 9 ) )
        ThrowException.ThrowArgumentOutOfRangeException( "compressionLevel", compressionLevel, "The compression level must be between 0 and 9." );

      // The second argument asks for raw Deflate, so zlib headers are written only when
      // useZlibHeaders is set.
      m_deflater = new Deflater( compressionLevel, !useZlibHeaders );
    }

    public override int Compress( byte[] buffer, int offset, int count, bool endOfData, out byte[] compressed )
    {
      // A null buffer is accepted when count is 0, for a flush or finish only.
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
        MemoryStream output = new MemoryStream();

        if( count > 0 )
        {
          m_deflater.SetInput( buffer, offset, count );

          // Drains the output until the deflater has consumed all of this input.
          while( !m_deflater.IsNeedingInput )
            this.Deflate( output );
        }

        if( endOfData )
        {
          m_deflater.Finish();

          while( !m_deflater.IsFinished )
            this.Deflate( output );
        }
        else if( count == 0 )
        {
          // A count of 0 without endOfData flushes, reading until a Deflate call yields no bytes.
          m_deflater.Flush();

          while( this.Deflate( output ) > 0 )
          {
          }
        }

        // GetBuffer may be longer than the data; only the returned count of bytes is valid.
        compressed = output.GetBuffer();
        return ( int )output.Length;
      }
      catch( Exception ex )
      {
        if( ExceptionFilter.IsPublicException( ex ) )
          throw;

        throw new CompressionInternalException( ex );
      }
    }

    private int Deflate( MemoryStream output )
    {
      int count = m_deflater.Deflate( m_buffer, 0, m_buffer.Length );
      output.Write( m_buffer, 0, count );
      return count;
    }

    private Deflater m_deflater;
    private byte[] m_buffer = new byte[ 65536 ];
  }
}
