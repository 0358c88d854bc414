using System;
using System.IO;
using Xunit;

namespace Xceed.Compression.Tests
{
  public class CompressedStreamTests
  {
    public CompressedStreamTests()
    {
      // xUnit builds a new instance for each test, so the licence is registered before every test.
      TestLicense.Register();
    }

    private static byte[] Write( byte[] data, CompressionMethod method, CompressionLevel level )
    {
      MemoryStream output = new MemoryStream();

      using( CompressedStream stream = new CompressedStream( output, method, level ) )
      {
        // Several writes of uneven sizes.
        for( int offset = 0; offset < data.Length; offset += 7001 )
          stream.Write( data, offset, Math.Min( 7001, data.Length - offset ) );

        stream.Transient = true;
      }

      return output.ToArray();
    }

    private static byte[] Read( byte[] compressed, CompressionMethod method )
    {
      MemoryStream output = new MemoryStream();

      using( CompressedStream stream = new CompressedStream( new MemoryStream( compressed ), method, CompressionLevel.Normal ) )
      {
        // The read buffer is a different size from the write size.
        byte[] buffer = new byte[ 5000 ];
        int read;

        while( ( read = stream.Read( buffer, 0, buffer.Length ) ) > 0 )
          output.Write( buffer, 0, read );
      }

      return output.ToArray();
    }

    [Theory]
    [InlineData( CompressionMethod.Stored )]
    [InlineData( CompressionMethod.Deflated )]
    [InlineData( CompressionMethod.BZip2 )]
    [InlineData( CompressionMethod.BWT )]
    [InlineData( CompressionMethod.LZMA )]
    [InlineData( CompressionMethod.PPMd )]
    public void WriteThenReadPerMethod( CompressionMethod method )
    {
      byte[] data = TestData.Text( 300000 );

      byte[] compressed = Write( data, method, CompressionLevel.Highest );

      Assert.Equal( data, Read( compressed, method ) );
    }

    [Fact]
    public void StreamsAreReadByOutsideTools()
    {
      byte[] data = TestData.Text( 300000 );

      // wbits -15 makes zlib expect raw Deflate with no header or checksum.
      Assert.Equal( data, TestData.Python( "import sys,zlib; sys.stdout.buffer.write(zlib.decompress(sys.stdin.buffer.read(), -15))",
        Write( data, CompressionMethod.Deflated, CompressionLevel.Lowest ) ) );

      // Method + 128: Deflate with zlib headers and Adler-32.
      Assert.Equal( data, TestData.Python( "import sys,zlib; sys.stdout.buffer.write(zlib.decompress(sys.stdin.buffer.read()))",
        Write( data, CompressionMethod.Deflated + 128, CompressionLevel.Normal ) ) );

      // -d -c decompresses to standard output.
      Assert.Equal( data, TestData.Run( "bzip2", "-d -c", Write( data, CompressionMethod.BZip2, CompressionLevel.Highest ) ) );
    }

    [Fact]
    public void ReadsOutsideToolsStreams()
    {
      byte[] data = TestData.Text( 300000 );

      // zlib.compress adds the zlib header and Adler-32, so the data is read with method + 128.
      byte[] zlibData = TestData.Python( "import sys,zlib; sys.stdout.buffer.write(zlib.compress(sys.stdin.buffer.read(), 9))", data );
      Assert.Equal( data, Read( zlibData, CompressionMethod.Deflated + 128 ) );

      // -1 is the smallest bzip2 block size.
      Assert.Equal( data, Read( TestData.Run( "bzip2", "-c -1", data ), CompressionMethod.BZip2 ) );

      // Deflate64 differs from Deflate only in length code 285 and distance codes 30-31: zlib's
      // literal-only blocks are valid Deflate64 data.
      byte[] literalsOnly = TestData.Python( "import sys,zlib; c=zlib.compressobj(9, zlib.DEFLATED, -15, 9, zlib.Z_HUFFMAN_ONLY); sys.stdout.buffer.write(c.compress(sys.stdin.buffer.read())+c.flush())", data );
      Assert.Equal( data, Read( literalsOnly, CompressionMethod.Deflated64 ) );
      Assert.Equal( data, QuickCompression.Decompress( literalsOnly, CompressionMethod.Deflated64 ) );
    }

    [Fact]
    public void LzmaZipHeader()
    {
      byte[] data = TestData.Text( 100000 );
      MemoryStream output = new MemoryStream();

      using( CompressedStream stream = new CompressedStream( output, CompressorFactory.CreateLzmaCompressor( CompressionLevel.Normal, Xceed.Compression.LZMA.LZMAHeaderType.Zip ) ) )
      {
        stream.Transient = true;
        stream.Write( data, 0, data.Length );
      }

      byte[] compressed = output.ToArray();

      // Zip layout: SDK version, properties size (5), properties, then the data.
      Assert.Equal( 5, compressed[ 2 ] | ( compressed[ 3 ] << 8 ) );
      // Bytes 4 to 8 are the properties. Eight 0xFF bytes mark an unknown size in the .lzma
      // format, and the data starts at offset 9.
      Assert.Equal( data, TestData.Python( "import sys,lzma; d=sys.stdin.buffer.read(); sys.stdout.buffer.write(lzma.decompress(d[4:9]+b'\\xff'*8+d[9:], lzma.FORMAT_ALONE))", compressed ) );

      // The decompressor is given both the compressed and the uncompressed length.
      Decompressor decompressor = DecompressorFactory.CreateLzmaDecompressor( compressed.Length, data.Length, Xceed.Compression.LZMA.LZMAHeaderType.Zip );
      Assert.Equal( data, ReadAll( new CompressedStream( new MemoryStream( compressed ), decompressor ) ) );
    }

    private static byte[] ReadAll( Stream stream )
    {
      MemoryStream output = new MemoryStream();
      stream.CopyTo( output );
      return output.ToArray();
    }

    /// <summary>
    /// Deflate data coming in pieces of one size (as from a socket) lands each time at the same place
    /// of the stream's read buffer: every piece must reach the inflater.
    /// </summary>
    [Fact]
    public void DeflateReadsDataComingInEqualPieces()
    {
      byte[] data = TestData.Text( 100000 );
      byte[] compressed = Write( data, CompressionMethod.Deflated, CompressionLevel.Normal );

      Assert.Equal( data, ReadAll( new CompressedStream( new PieceStream( compressed ), CompressionMethod.Deflated, CompressionLevel.Normal ) ) );
    }

    private class PieceStream : MemoryStream
    {
      public PieceStream( byte[] data ) : base( data )
      {
      }

      public override int Read( byte[] buffer, int offset, int count )
      {
        // Each read returns at most 100 bytes: 100000 bytes of text compress into many equal
        // pieces.
        return base.Read( buffer, offset, Math.Min( count, 100 ) );
      }
    }

    [Fact]
    public void Deflate64CannotBeWritten()
    {
      MemoryStream output = new MemoryStream();
      CompressedStream stream = new CompressedStream( output, CompressionMethod.Deflated64, CompressionLevel.Normal );

      // The failure comes on Write, not when the stream is built.
      Assert.Throws<NotSupportedException>( () => stream.Write( new byte[ 10 ], 0, 10 ) );
    }

    [Fact]
    public void RemainingOffsetPointsAfterTheDeflateData()
    {
      byte[] data = TestData.Text( 100000 );
      byte[] compressed = QuickCompression.Compress( data );
      byte[] trailer = { 1, 2, 3, 4, 5, 6, 7, 8 };

      MemoryStream input = new MemoryStream();
      input.Write( compressed, 0, compressed.Length );
      input.Write( trailer, 0, trailer.Length );
      input.Position = 0;

      CompressedStream stream = new CompressedStream( input, CompressionMethod.Deflated, CompressionLevel.Normal );
      stream.Transient = true;
      // The buffer is larger than the data, so any extra bytes read past the Deflate data would
      // show in total.
      byte[] output = new byte[ data.Length + 100 ];
      int total = 0, read;

      while( ( read = stream.Read( output, total, output.Length - total ) ) > 0 )
        total += read;

      Assert.Equal( data.Length, total );
      // The stream read the whole input; stepping back by RemainingOffset lands on the trailer.
      Assert.Equal( -trailer.Length, stream.RemainingOffset );
    }

    [Fact]
    public void UncompressedMethodsPassThrough()
    {
      // Stored, or any method but Deflate at level Stored, writes the data as is and stays seekable.
      MemoryStream output = new MemoryStream();
      CompressedStream stream = new CompressedStream( output, CompressionMethod.BZip2, CompressionLevel.Stored );
      stream.Write( new byte[] { 1, 2, 3 }, 0, 3 );

      Assert.True( stream.CanSeek );
      Assert.Equal( new byte[] { 1, 2, 3 }, output.ToArray() );
    }
  
    [Fact]
    public void FrameworkDeflateImplementation()
    {
      byte[] data = TestData.Text( 200000 );
      MemoryStream output = new MemoryStream();
      Compressor compressor = CompressedStream.CreateDeflateCompressor( CompressionLevel.Highest, DeflateImplementation.DotNetFramework, output, false, false, null, null );

      using( CompressedStream stream = new CompressedStream( output, compressor ) )
      {
        stream.Transient = true;
        stream.Write( data, 0, data.Length );
      }

      byte[] compressed = output.ToArray();
      Assert.Equal( data, TestData.Python( "import sys,zlib; sys.stdout.buffer.write(zlib.decompress(sys.stdin.buffer.read(), -15))", compressed ) );

      // Its decompressor, fed by chunks, runs the framework DeflateStream on a pipe.
      Decompressor decompressor = CompressedStream.CreateDeflateDecompressor( DeflateImplementation.DotNetFramework, null, false, false, true, null );
      MemoryStream restored = new MemoryStream();

      // With <=, a length that is a multiple of 4096 still gets a last empty chunk with endOfData
      // true. For 8192 bytes the chunks start at 0, 4096 and 8192, and the last one has count 0.
      for( int offset = 0; offset <= compressed.Length; offset += 4096 )
      {
        int count = Math.Min( 4096, compressed.Length - offset );
        bool endOfData = ( offset + count == compressed.Length );
        byte[] chunk = new byte[ count ];
        Array.Copy( compressed, offset, chunk, 0, count );
        byte[] decompressed;
        int remaining;
        int length = decompressor.Decompress( chunk, 0, count, ref endOfData, out decompressed, out remaining );
        // decompressed can be null when a chunk produces no output.
        restored.Write( decompressed ?? new byte[ 0 ], 0, length );

        if( endOfData )
          break;
      }

      ( ( IDisposable )decompressor ).Dispose();
      Assert.Equal( data.Length, restored.Length );
      Assert.Equal( data, restored.ToArray() );
    }

    [Fact]
    public void FrameworkDeflateHandsOutEachChunkOnce()
    {
      // Random data in several Compress calls, so the compressor hands out more than one chunk.
      byte[] data = new byte[ 200000 ];
      // A fixed seed keeps the data the same each run. Random bytes barely compress, so the calls
      // produce output before the end.
      new Random( 7 ).NextBytes( data );
      Compressor compressor = CompressedStream.CreateDeflateCompressor( CompressionLevel.Normal, DeflateImplementation.DotNetFramework, null, false, false, null, null );
      MemoryStream output = new MemoryStream();

      for( int offset = 0; offset < data.Length; offset += 7001 )
      {
        int count = Math.Min( 7001, data.Length - offset );
        byte[] compressed;
        // Only the last call passes true, which flushes the final block.
        int length = compressor.Compress( data, offset, count, offset + count == data.Length, out compressed );
        output.Write( compressed ?? new byte[ 0 ], 0, length );
      }

      // A chunk handed out twice or skipped would corrupt this ordinary Deflate read.
      Assert.Equal( data, Read( output.ToArray(), CompressionMethod.Deflated ) );
    }
  }
}
