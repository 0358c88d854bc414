/*
 * Offers one-shot compression and decompression of byte arrays by method, building a fresh engine
 * for each call and disposing it afterwards. Short overloads check the array and forward to the
 * full offset and count versions, and the Compress overload without an out size trims the result
 * to the compressed length. Method values of 1000 and above are reduced by 1000 and pick the
 * unsafe deflate engines. Deflate, Deflate64, BZip2, BWT and LZMA engines are driven with a single
 * final call, while PPMd goes through MemoryStreams. Stored copies the requested range.
 */
using System.IO;

using Xceed.Compression;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
  public class QuickCompression
  {
    /// <summary>
    /// Only static members are offered, so no instances can be created.
    /// </summary>
    private QuickCompression()
    {
    }

    #region Public static methods

    /// <summary>
    /// Compresses the whole array with Deflated at Normal level.
    /// </summary>
    public static byte[ ] Compress( byte[ ] buffer )
    {
      if( buffer == null )
      {
        throw new System.ArgumentNullException( "buffer" );
      }

      return Compress( buffer, 0, buffer.Length, CompressionMethod.Deflated, CompressionLevel.Normal );
    }

    public static byte[ ] Compress( byte[ ] buffer, out int compressedSize )
    {
      if( buffer == null )
      {
        throw new System.ArgumentNullException( "buffer" );
      }

      return Compress( buffer, 0, buffer.Length, out compressedSize, CompressionMethod.Deflated, CompressionLevel.Normal );
    }

    public static byte[ ] Compress( byte[ ] buffer, CompressionMethod method, CompressionLevel level )
    {
      if( buffer == null )
      {
        throw new System.ArgumentNullException( "buffer" );
      }

      return Compress( buffer, 0, buffer.Length, method, level );
    }

    /// <summary>
    /// Trims when the engine returned a larger array than its reported size, so callers receive an
    /// exactly sized result.
    /// </summary>
    public static byte[ ] Compress( byte[ ] buffer, int offset, int count, CompressionMethod method, CompressionLevel level )
    {
      int compressedSize;

      byte[] compressed = Compress( buffer, offset, count, out compressedSize, method, level );

      if( compressedSize < compressed.Length )
      {
        byte[] trimmedBuffer = new byte[ compressedSize ];
        System.Buffer.BlockCopy( compressed, 0, trimmedBuffer, 0, compressedSize );
        compressed = trimmedBuffer;
      }

      return compressed;
    }

    public static byte[ ] Compress( byte[ ] buffer, int offset, int count, out int compressedSize, CompressionMethod method, CompressionLevel level )
    {
      // Assigned up front so the out parameter is set on every return path.
      compressedSize = 0;

      if( buffer == null )
      {
        throw new System.ArgumentNullException( "buffer" );
      }

      if( offset < 0 )
      {
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );
      }
      if( count < 0 )
      {
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );
      }

      if( count > buffer.Length - offset )
      {
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );
      }

      bool useUnsafeDeflate = false;
      // A method offset by 1000 picks the unsafe deflate variant; for example, Deflated plus 1000
      // reaches the Deflated case with useUnsafeDeflate set. Any other offset method reaches its
      // usual case, and the flag is not consulted there.
      if( (int)method >= 1000 )
      {
        useUnsafeDeflate = true;
        method -= 1000;
      }

      // Validation happens after the offset is removed, so an offset value that maps to no member
      // still fails here.
      if( !System.Enum.IsDefined( typeof( CompressionMethod ), method ) )
      {
        ThrowException.ThrowArgumentOutOfRangeException( "method", method, "The compression method is not a valid CompressionMethod member." );
      }

      Compressor compressor = null;

      try
      {

        switch( method )
        {
          case CompressionMethod.Stored:
            {
              // Stored returns a new copy of the range, never the caller's array.
              byte[] stored = new byte[ count ];

              System.Array.Copy( buffer, offset, stored, 0, count );

              compressedSize = count;

              return stored;
            }

          case CompressionMethod.Deflated:
            {
              byte[] deflateBytes;

              if( useUnsafeDeflate )
              {
                compressor = new ManagedDeflateCompressorUnsafe( level );
              }
              else
              {
                compressor = new ManagedDeflateCompressor( (int)level );
              }

              // The true argument marks this as the final and only block, so the engine must emit
              // everything in this one call.
              compressedSize = compressor.Compress( buffer, offset, count, true, out deflateBytes );

              return deflateBytes;
            }

          case CompressionMethod.Deflate64:
            {
              byte[] deflate64Bytes;

              compressor = new ManagedDeflate64Compressor( (int)level );

              compressedSize = compressor.Compress( buffer, offset, count, true, out deflate64Bytes );

              return deflate64Bytes;
            }

          case CompressionMethod.BZip2:
            {
              byte[] bzip2Bytes;

              // BZip2 and BWT share one engine class, told apart only by the character passed to
              // it.
              compressor = new ManagedBZip2Compressor( (int)level, '\0' );

              compressedSize = compressor.Compress( buffer, offset, count, true, out bzip2Bytes );

              return bzip2Bytes;
            }

          case CompressionMethod.BWT:
            {
              byte[] bwtBytes;

              compressor = new ManagedBZip2Compressor( (int)level, '\u0001' );

              compressedSize = compressor.Compress( buffer, offset, count, true, out bwtBytes );

              return bwtBytes;
            }

          case CompressionMethod.LZMA:
            {
              byte[] lzmaBytes;

              compressor = CompressorFactory.CreateLzmaCompressor( level );

              compressedSize = compressor.Compress( buffer, offset, count, true, out lzmaBytes );

              return lzmaBytes;
            }

          case CompressionMethod.PPMd:
            {
              byte[] ppmdBytes;

              using( MemoryStream ppmdStream = new MemoryStream( ) )
              {
                // PPMd writes into a stream; the compressor comes from
                // CompressedStream.SetupPPMdCompression given that stream and the level, and
                // Compress then writes into the same stream.
                ManagedPPMdCompressor ppmdCompressor = CompressedStream.SetupPPMdCompression( ppmdStream, level );

                compressor = ppmdCompressor;

                ppmdCompressor.Compress( buffer, offset, count, true, ppmdStream );

                long ppmdLength = ppmdStream.Length;
                if( ppmdLength > int.MaxValue )
                {
                  throw new System.OverflowException( "compressed size " + ppmdLength + " > int.MaxValue" );
                }

                compressedSize = (int)( ppmdLength );
                // GetBuffer's backing array may exceed the written length, so it is resized to
                // exactly compressedSize bytes.
                ppmdBytes = ppmdStream.GetBuffer( );
                System.Array.Resize<byte>( ref ppmdBytes, (int)ppmdLength );
              }

              return ppmdBytes;
            }
        }
      }
      finally
      {
        // Runs on every return and exception and disposes whichever engine was created; for Stored
        // it stays null.
        var disposable = compressor as System.IDisposable;
        if( ( disposable != null ) )
        {
          disposable.Dispose();
        }
      }

      // Reached only when a defined method has no case in the switch.
      throw new CompressionInternalException( "An attempt was made to use an unsupported compression method." );
    }

    public static byte[ ] Decompress( byte[ ] buffer )
    {
      if( buffer == null )
      {
        throw new System.ArgumentNullException( "buffer" );
      }

      return Decompress( buffer, 0, buffer.Length, CompressionMethod.Deflated );
    }

    public static byte[ ] Decompress( byte[ ] buffer, CompressionMethod method )
    {
      if( buffer == null )
      {
        throw new System.ArgumentNullException( "buffer" );
      }

      return Decompress( buffer, 0, buffer.Length, method );
    }

    public static byte[ ] Decompress( byte[ ] buffer, int offset, int count, CompressionMethod method )
    {
      // Defaults to strict end-of-stream checking.
      return Decompress( buffer, offset, count, method, true );
    }

    public static byte[ ] Decompress( byte[ ] buffer, int offset, int count, CompressionMethod method, bool enforceFormatIntegrity )
    {
      if( buffer == null )
      {
        throw new System.ArgumentNullException( "buffer" );
      }

      if( offset < 0 )
      {
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter cannot be less than zero." );
      }
      if( count < 0 )
      {
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );
      }

      if( count > buffer.Length - offset )
      {
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );
      }

      // The same 1000 offset rule as Compress applies, and here it picks the unsafe inflate engine
      // in the Deflated case.
      bool useUnsafeInflate = false;
      if( (int)method >= 1000 )
      {
        useUnsafeInflate = true;
        method -= 1000;
      }

      if( !System.Enum.IsDefined( typeof( CompressionMethod ), method ) )
      {
        ThrowException.ThrowArgumentOutOfRangeException( "method", method, "The compression method is not a valid DecompressionMethod member." );
      }

      Decompressor decompressor = null;

      try
      {

        switch( method )
        {
          case CompressionMethod.Stored:
            {
              byte[] stored = new byte[ count ];

              System.Array.Copy( buffer, offset, stored, 0, count );

              return stored;

            }

          case CompressionMethod.Deflated:
            {
              bool endOfData;
              int remaining;
              byte[] deflateBytes;
              int converterCount;

              if( useUnsafeInflate )
              {
                decompressor = new ManagedDeflateDecompressorUnsafe( -1L, -1L );
              }
              else
              {
                // Expects raw deflate without a zlib header, and enforceFormatIntegrity decides
                // whether a missing stream end throws.
                decompressor = new ManagedDeflateDecompressor( false, enforceFormatIntegrity );
              }

              // Setting endOfData to true treats the whole range as the final chunk, so this one
              // call must finish the stream, and remaining is never examined afterwards.
              endOfData = true;
              remaining = 0;
              converterCount = decompressor.Decompress( buffer, offset, count, ref endOfData, out deflateBytes, out remaining );

              // The decompressor hands back an internal buffer that is usually larger than its
              // output, so the first converterCount bytes are copied into an exact-length array.
              // When the lengths match, that buffer is returned directly.
              if( converterCount < deflateBytes.Length )
              {
                byte[] tempBuffer = new byte[ converterCount ];
                System.Buffer.BlockCopy( deflateBytes, 0, tempBuffer, 0, converterCount );
                deflateBytes = tempBuffer;
              }

              return deflateBytes;
            }

          case CompressionMethod.Deflate64:
            {
              bool endOfData;
              byte[] deflate64Bytes;
              int remaining;
              int converterCount;

              // Deflate64 follows the same single-call, trim-afterwards pattern as Deflated, with
              // strictness passed through.
              decompressor = new ManagedDeflate64Decompressor( false, enforceFormatIntegrity );

              endOfData = true;
              remaining = 0;
              converterCount = decompressor.Decompress( buffer, offset, count, ref endOfData, out deflate64Bytes, out remaining );

              if( converterCount < deflate64Bytes.Length )
              {
                byte[] tempBuffer = new byte[ converterCount ];
                System.Buffer.BlockCopy( deflate64Bytes, 0, tempBuffer, 0, converterCount );
                deflate64Bytes = tempBuffer;
              }

              return deflate64Bytes;
            }

          case CompressionMethod.BZip2:
            {
              bool endOfData;
              byte[] bzip2Bytes;
              int remaining;
              int converterCount;

              // BZip2 and BWT again share one engine class, selected by the character argument.
              decompressor = new ManagedBZip2Decompressor( '\0' );

              endOfData = true;
              remaining = 0;
              converterCount = decompressor.Decompress( buffer, offset, count, ref endOfData, out bzip2Bytes, out remaining );

              if( converterCount < bzip2Bytes.Length )
              {
                byte[] tempBuffer = new byte[ converterCount ];
                System.Buffer.BlockCopy( bzip2Bytes, 0, tempBuffer, 0, converterCount );
                bzip2Bytes = tempBuffer;
              }

              return bzip2Bytes;
            }

          case CompressionMethod.BWT:
            {
              bool endOfData;
              byte[] bwtBytes;
              int remaining;
              int converterCount;

              decompressor = new ManagedBZip2Decompressor( '\u0001' );

              endOfData = true;
              remaining = 0;
              converterCount = decompressor.Decompress( buffer, offset, count, ref endOfData, out bwtBytes, out remaining );

              if( converterCount < bwtBytes.Length )
              {
                byte[] tempBuffer = new byte[ converterCount ];
                System.Buffer.BlockCopy( bwtBytes, 0, tempBuffer, 0, converterCount );
                bwtBytes = tempBuffer;
              }

              return bwtBytes;
            }

          case CompressionMethod.LZMA:
            {
              bool endOfData;
              byte[] lzmaBytes;
              int remaining;

              // LZMA gets its engine from the factory and is then driven exactly like the other
              // single-call methods.
              decompressor = DecompressorFactory.CreateLzmaDecompressor( );

              endOfData = true;
              remaining = 0;
              int converterCount = decompressor.Decompress( buffer, offset, count, ref endOfData, out lzmaBytes, out remaining );

              if( converterCount < lzmaBytes.Length )
              {
                byte[] tempBuffer = new byte[ converterCount ];
                System.Buffer.BlockCopy( lzmaBytes, 0, tempBuffer, 0, converterCount );
                lzmaBytes = tempBuffer;
              }

              return lzmaBytes;
            }

          case CompressionMethod.PPMd:
            {
              using( MemoryStream ppmdInputStream = new MemoryStream( buffer, offset, count, false ) )
              using( MemoryStream ppmdOutputStream = new MemoryStream( ) )
              {
                // The decompressor is obtained from the input stream before decoding, and decoding
                // then reads from that same stream, continuing wherever its position was left.
                ManagedPPMdDecompressor ppmdDecompressor = CompressedStream.SetupPPMdDecompression( ppmdInputStream );

                decompressor = ppmdDecompressor;

                bool endOfData = true;
                ppmdDecompressor.Decompress( ppmdInputStream, ppmdOutputStream, ref endOfData );

                long ppmdLength = ppmdOutputStream.Length;
                if( ppmdLength > int.MaxValue )
                {
                  throw new System.OverflowException( "decompressed size " + ppmdLength + " > int.MaxValue" );
                }

                byte[] ppmdBytes = ppmdOutputStream.GetBuffer( );
                // Resizing trims the backing array from GetBuffer to the actual decoded length.
                System.Array.Resize<byte>( ref ppmdBytes, (int)ppmdLength );

                return ppmdBytes;
              }
            }
        }
      }
      finally
      {
        // Disposes the engine on every path; for PPMd this runs after the using blocks have
        // already closed both streams.
        var disposable = decompressor as System.IDisposable;
        if( ( disposable != null ) )
        {
          disposable.Dispose();
        }
      }

      // Reached only when a defined method has no case in the switch.
      throw new CompressionInternalException( "An attempt was made to use an unsupported compression method." );
    }
    #endregion
  }
}
