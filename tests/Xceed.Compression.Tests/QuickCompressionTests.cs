using System;
using System.IO;
using Xunit;

namespace Xceed.Compression.Tests
{
  public class QuickCompressionTests
  {
    public QuickCompressionTests()
    {
      TestLicense.Register();
    }

    [Theory]
    [InlineData( CompressionMethod.Stored )]
    [InlineData( CompressionMethod.Deflated )]
    [InlineData( CompressionMethod.BZip2 )]
    [InlineData( CompressionMethod.LZMA )]
    [InlineData( CompressionMethod.PPMd )]
    public void RoundTripPerMethod( CompressionMethod method )
    {
      byte[] data = TestData.Text( 200000 );

      byte[] compressed = QuickCompression.Compress( data, method, CompressionLevel.Normal );
      byte[] decompressed = QuickCompression.Decompress( compressed, method );

      Assert.Equal( data, decompressed );

      if( method != CompressionMethod.Stored )
        Assert.True( compressed.Length < data.Length / 2 );
    }

    [Fact]
    public void OutputIsReadByOutsideTools()
    {
      byte[] data = TestData.Text( 100000 );

      // Raw Deflate, read by zlib.
      byte[] deflated = QuickCompression.Compress( data, CompressionMethod.Deflated, CompressionLevel.Highest );
      Assert.Equal( data, TestData.Python( "import sys,zlib; sys.stdout.buffer.write(zlib.decompress(sys.stdin.buffer.read(), -15))", deflated ) );

      // BZip2, read by bzip2.
      byte[] bzip2 = QuickCompression.Compress( data, CompressionMethod.BZip2, CompressionLevel.Normal );
      Assert.Equal( data, TestData.Run( "bzip2", "-d -c", bzip2 ) );

      // LZMA: 5 property bytes, then the data with its end marker; read as .lzma with an unknown size.
      byte[] lzma = QuickCompression.Compress( data, CompressionMethod.LZMA, CompressionLevel.Normal );
      Assert.Equal( data, TestData.Python( "import sys,lzma; d=sys.stdin.buffer.read(); sys.stdout.buffer.write(lzma.decompress(d[:5]+b'\\xff'*8+d[5:], lzma.FORMAT_ALONE))", lzma ) );
    }

    [Fact]
    public void ReadsOutsideToolsOutput()
    {
      byte[] data = TestData.Text( 100000 );

      byte[] deflated = TestData.Python( "import sys,zlib; c=zlib.compressobj(9, zlib.DEFLATED, -15); sys.stdout.buffer.write(c.compress(sys.stdin.buffer.read())+c.flush())", data );
      Assert.Equal( data, QuickCompression.Decompress( deflated, CompressionMethod.Deflated ) );

      byte[] bzip2 = TestData.Run( "bzip2", "-c -9", data );
      Assert.Equal( data, QuickCompression.Decompress( bzip2, CompressionMethod.BZip2 ) );

      byte[] lzma = TestData.Python( "import sys,lzma; d=lzma.compress(sys.stdin.buffer.read(), lzma.FORMAT_ALONE); sys.stdout.buffer.write(d[:5]+d[13:])", data );
      Assert.Equal( data, QuickCompression.Decompress( lzma, CompressionMethod.LZMA ) );
    }

    // Turns bzip2 output of one block into the BWT variant: the level digit, the first byte of the
    // block signature, the block, the first byte of the end signature; no "BZh", CRCs or the rest
    // of the signatures.
    private const string Bzip2ToBwt =
      "import sys; d=sys.stdin.buffer.read(); n=int.from_bytes(d,'big'); L=len(d)*8;" +
      "p=[q for q in range(L-80,L-88,-1) if (n>>(L-q-48))&((1<<48)-1)==0x177245385090][0];" +
      "b=p-112; body=(n>>(L-p))&((1<<b)-1); t=24+b; v=((((d[3]<<8)|0x31)<<b|body)<<8)|0x17; pad=(-t)%8;" +
      "sys.stdout.buffer.write((v<<pad).to_bytes((t+pad)//8,'big'))";

    [Fact]
    public void BwtVariantOfBZip2()
    {
      byte[] data = TestData.Text( 300000 );

      byte[] bwt = QuickCompression.Compress( data, CompressionMethod.BWT, CompressionLevel.Normal );
      Assert.Equal( data, QuickCompression.Decompress( bwt, CompressionMethod.BWT ) );

      // Level Lowest: blocks of 100 000 bytes.
      byte[] blocks = QuickCompression.Compress( data, CompressionMethod.BWT, CompressionLevel.Lowest );
      Assert.Equal( data, QuickCompression.Decompress( blocks, CompressionMethod.BWT ) );

      // bzip2's own output without its signatures and CRCs reads as BWT data.
      byte[] fromBzip2 = TestData.Python( Bzip2ToBwt, TestData.Run( "bzip2", "-c -6", data ) );
      Assert.Equal( data, QuickCompression.Decompress( fromBzip2, CompressionMethod.BWT ) );
      Assert.Equal( '6', ( char )bwt[ 0 ] );
    }

    [Fact]
    public void MethodsWithoutEngineFailAsTheCodeDoes()
    {
      byte[] data = TestData.Text( 1000 );

      // No engine writes Deflate64.
      Assert.Throws<NotSupportedException>( () => QuickCompression.Compress( data, CompressionMethod.Deflated64, CompressionLevel.Normal ) );
      Assert.Throws<ArgumentOutOfRangeException>( () => QuickCompression.Compress( data, ( CompressionMethod )77, CompressionLevel.Normal ) );
    }

    [Fact]
    public void TruncatedDeflateDataIsRefused()
    {
      byte[] compressed = QuickCompression.Compress( TestData.Text( 50000 ) );
      byte[] truncated = new byte[ compressed.Length / 2 ];
      Array.Copy( compressed, truncated, truncated.Length );

      Assert.Throws<CompressionException>( () => QuickCompression.Decompress( truncated ) );
      // Without format integrity the data decoded so far is returned.
      Assert.NotEmpty( QuickCompression.Decompress( truncated, 0, truncated.Length, CompressionMethod.Deflated, false ) );
    }
  }
}
