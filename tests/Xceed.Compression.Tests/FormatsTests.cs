using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using Xceed.Compression.Formats;
using Xunit;

namespace Xceed.Compression.Tests
{
  public class FormatsTests
  {
    /// <summary>
    /// xUnit builds a new instance for every test, so the licence is registered before each one
    /// runs.
    /// </summary>
    public FormatsTests()
    {
      TestLicense.Register();
    }

    /// <summary>
    /// Reads until Read returns 0, so a stream that hands back short reads is still drained in
    /// full. The 3000-byte buffer sets only the chunk size.
    /// </summary>
    private static byte[] ReadAll( Stream stream )
    {
      MemoryStream output = new MemoryStream();
      byte[] buffer = new byte[ 3000 ];
      int read;

      while( ( read = stream.Read( buffer, 0, buffer.Length ) ) > 0 )
        output.Write( buffer, 0, read );

      return output.ToArray();
    }

    [Fact]
    public void GZipIsReadByGzipAndReadsGzipOutput()
    {
      byte[] data = TestData.Text( 200000 );

      byte[] compressed = GZipCompressedStream.Compress( data, CompressionLevel.Normal );
      // Both directions are checked: the external gzip decodes this output, and the reader decodes
      // gzip's own level-9 output.
      Assert.Equal( data, TestData.Run( "gzip", "-d -c", compressed ) );

      byte[] fromGzip = TestData.Run( "gzip", "-c -9", data );
      Assert.Equal( data, GZipCompressedStream.Decompress( fromGzip ) );
    }

    [Fact]
    public void GZipHeaderFieldsAndConcatenatedMembers()
    {
      // Large enough for the reader to drop bytes from its sliding window.
      byte[] first = TestData.Text( 2000000 );
      byte[] second = Encoding.ASCII.GetBytes( "second member" );
      MemoryStream archive = new MemoryStream();

      using( GZipCompressedStream stream = new GZipCompressedStream( archive, CompressionLevel.Highest ) )
      {
        stream.Header.FileName = "first.txt";
        stream.Header.Comment = "a comment";
        stream.Header.HasHeaderChecksum = true;
        stream.Transient = true;
        stream.Write( first, 0, first.Length );
      }

      // The second member is appended after the first member's trailer, so the archive holds two
      // concatenated gzip members.
      byte[] member = TestData.Run( "gzip", "-c", second );
      archive.Write( member, 0, member.Length );
      byte[] bytes = archive.ToArray();

      // gzip checks both members (and the header CRC) and keeps the stored name.
      Assert.Equal( first.Length + second.Length, TestData.Run( "gzip", "-d -c", bytes ).Length );
      Assert.Contains( "first.txt", Encoding.ASCII.GetString( TestData.Run( "gzip", "-l -N -v", bytes ) ) );

      // With these two true arguments the reader carries on past the first member, so all holds
      // first followed directly by second.
      GZipCompressedStream reader = new GZipCompressedStream( new MemoryStream( bytes ), true, true );
      byte[] all = ReadAll( reader );

      Assert.Equal( first.Length + second.Length, all.Length );
      Assert.Equal( second, Slice( all, first.Length, second.Length ) );

      // The first member alone, with its header fields.
      GZipCompressedStream single = new GZipCompressedStream( new MemoryStream( bytes ) );
      // ReadSome stops at first.Length, so this check holds whether or not this reader goes on
      // into the second member.
      Assert.Equal( first, ReadSome( single, first.Length ) );
      Assert.Equal( "first.txt", single.Header.FileName );
      Assert.Equal( "a comment", single.Header.Comment );
    }

    [Fact]
    public void GZipDetectsDamagedData()
    {
      byte[] compressed = GZipCompressedStream.Compress( TestData.Text( 10000 ) );
      // The CRC-32 in the trailer.
      compressed[ compressed.Length - 6 ] ^= 0xFF;

      // The trailer is CRC-32 then ISIZE, 4 bytes each, so Length - 6 is the CRC's third byte. The
      // size still matches, and only the checksum can catch the change.
      Assert.Throws<IOException>( () => GZipCompressedStream.Decompress( compressed ) );
    }

    [Fact]
    public void ZLibStreamMatchesZlib()
    {
      byte[] data = TestData.Text( 150000 );

      byte[] compressed = ZLibCompressedStream.Compress( data );
      // zlib is reached through Python, and the reverse direction uses level 1 to vary the encoder
      // settings.
      Assert.Equal( data, TestData.Python( "import sys,zlib; sys.stdout.buffer.write(zlib.decompress(sys.stdin.buffer.read()))", compressed ) );

      byte[] fromZlib = TestData.Python( "import sys,zlib; sys.stdout.buffer.write(zlib.compress(sys.stdin.buffer.read(), 1))", data );
      Assert.Equal( data, ZLibCompressedStream.Decompress( fromZlib ) );
    }

    [Theory]
    [InlineData( CompressionMethod.Deflated, StreamingEncryptionMethod.Zip20, "" )]
    [InlineData( CompressionMethod.Deflated, StreamingEncryptionMethod.Zip20, "secret" )]
    [InlineData( CompressionMethod.BZip2, StreamingEncryptionMethod.Aes, "secret" )]
    [InlineData( CompressionMethod.LZMA, StreamingEncryptionMethod.Zip20, "" )]
    [InlineData( CompressionMethod.PPMd, StreamingEncryptionMethod.Aes, "secret" )]
    public void XceedCompressedStreamRoundTrip( CompressionMethod method, StreamingEncryptionMethod encryption, string password )
    {
      byte[] data = TestData.Text( 120000 );

      byte[] compressed = XceedCompressedStream.Compress( data, 0, data.Length, method, CompressionLevel.Normal, encryption, password );

      // Repetitive text must shrink below half, so data passed through stored or barely compressed
      // fails here.
      Assert.True( compressed.Length < data.Length / 2 );
      Assert.Equal( data, XceedCompressedStream.Decompress( compressed, password ) );
    }

    [Fact]
    public void XceedCompressedStreamRefusesWrongPasswordOrDamage()
    {
      byte[] data = TestData.Text( 20000 );

      byte[] zip20 = XceedCompressedStream.Compress( data, "secret" );
      // A wrong password and a missing one give different exception types, and both are pinned.
      Assert.Throws<ZCryptException>( () => XceedCompressedStream.Decompress( zip20, "other" ) );
      Assert.Throws<EncryptionException>( () => XceedCompressedStream.Decompress( zip20 ) );

      byte[] plain = XceedCompressedStream.Compress( data );
      // The Adler-32 footer.
      plain[ plain.Length - 1 ] ^= 0xFF;
      // Only the footer byte changes, so the failure must come from the checksum check and not
      // from the decoder.
      Assert.Throws<IOException>( () => XceedCompressedStream.Decompress( plain ) );
    }

    [Fact]
    public void XceedCompressedStreamExUsesAes()
    {
      byte[] data = TestData.Text( 50000 );

      byte[] compressed = XceedCompressedStreamEx.Compress( data, "secret" );

      Assert.Equal( data, XceedCompressedStreamEx.Decompress( compressed, "secret" ) );
      // Header byte: encrypted (bit 0), AES (bit 1).
      Assert.Equal( 3, compressed[ 0 ] & 3 );
      // The Ex output is also read by the plain XceedCompressedStream, given the same password.
      Assert.Equal( data, XceedCompressedStream.Decompress( compressed, "secret" ) );
    }

    [Theory]
    [InlineData( 100 )]
    [InlineData( 100000 )]
    public void XceedZip3RoundTripSmallAndLargeHeaders( int size )
    {
      byte[] data = TestData.Text( size );

      byte[] compressed = XceedZip3CompressedStream.Compress( data );

      Assert.Equal( data, XceedZip3CompressedStream.Decompress( compressed ) );
      // 3-byte header below 126 bytes, 9-byte header above.
      Assert.Equal( size < 126 ? 1 : 0, compressed[ 0 ] > 1 ? 1 : 0 );

      compressed[ compressed.Length - 1 ] ^= 0x55;
      // ThrowsAny, because this damage is not tied to one exception type.
      Assert.ThrowsAny<Exception>( () => XceedZip3CompressedStream.Decompress( compressed ) );
    }

    [Fact]
    public void LzmaStreamMatchesXz()
    {
      byte[] data = TestData.Text( 150000 );

      byte[] compressed = LZMACompressedStream.Compress( data );
      // --format=lzma selects the .lzma container, checked in both directions like gzip and zlib.
      Assert.Equal( data, TestData.Run( "xz", "--format=lzma -d -c", compressed ) );

      byte[] fromXz = TestData.Run( "xz", "--format=lzma -c -6", data );
      Assert.Equal( data, LZMACompressedStream.Decompress( fromXz ) );
    }

    [Fact]
    public void PPMdStreamRoundTrip()
    {
      byte[] data = TestData.Text( 150000 );

      byte[] compressed = PPMdCompressedStream.Compress( data );

      // PPMd is expected to do better than the other methods here: under a third of the input.
      Assert.True( compressed.Length < data.Length / 3 );
      Assert.Equal( data, PPMdCompressedStream.Decompress( compressed ) );
    }

    [Fact]
    public void FormatsLicenseKeyIsRefused()
    {
      Assert.Throws<LicenseException>( () => Xceed.Compression.Formats.Licenser.LicenseKey = "ZIN72-ABCDE-FGHIJ-KLMN" );
    }

    /// <summary>
    /// Without a licence (a new domain, where no test licence is registered) the formatted streams give
    /// the licence exception, not a failure of the footer written over the absent inner stream.
    /// </summary>
    [Fact]
    public void FormattedStreamsWithoutLicenceGiveTheLicenceException()
    {
      // Statics are per domain, so the licence registered in this domain's constructor does not
      // apply inside the new one. The shared setup lets it load the same assemblies.
      AppDomain domain = AppDomain.CreateDomain( "unlicensed", null, AppDomain.CurrentDomain.SetupInformation );
      try
      {
        // CompressWithoutLicence is static, so the delegate crosses into the domain without an
        // instance to marshal.
        domain.DoCallBack( CompressWithoutLicence );
      }
      finally
      {
        // Unloaded in finally, so a failed assertion does not leave the domain loaded.
        AppDomain.Unload( domain );
      }
    }

    private static void CompressWithoutLicence()
    {
      Assert.Throws<LicenseException>( () => GZipCompressedStream.Compress( new byte[ 3 ] ) );
      Assert.Throws<LicenseException>( () => XceedCompressedStream.Compress( new byte[ 3 ] ) );
    }

    /// <summary>
    /// Stops at count or at end of stream. A short stream gives a shorter array, which then fails
    /// the Equal.
    /// </summary>
    private static byte[] ReadSome( Stream stream, int count )
    {
      byte[] buffer = new byte[ count ];
      int total = 0, read;

      while( ( total < count ) && ( read = stream.Read( buffer, total, count - total ) ) > 0 )
        total += read;

      return Slice( buffer, 0, total );
    }

    /// <summary>
    /// If data is shorter than offset + count, Array.Copy throws instead of returning a short
    /// slice.
    /// </summary>
    private static byte[] Slice( byte[] data, int offset, int count )
    {
      byte[] slice = new byte[ count ];
      Array.Copy( data, offset, slice, 0, count );
      return slice;
    }
  }
}
