using System;
using System.IO;
using System.Text;
using Xunit;

namespace Xceed.Compression.Tests
{
  public class EncryptionTests
  {
    // Writes a zip archive with one stored entry whose data is given already encrypted.
    private const string ZipReader =
      "import sys,struct,zipfile,io,zlib; a=sys.argv; raw=sys.stdin.buffer.read(); n=int(a[1]); enc=raw[:n]; plain=raw[n:]; crc=zlib.crc32(plain);" +
      "name=b'a.txt'; lh=struct.pack('<IHHHHHIIIHH',0x04034b50,20,1,0,0,0,crc,len(enc),len(plain),len(name),0)+name+enc;" +
      "cd=struct.pack('<IHHHHHHIIIHHHHHII',0x02014b50,20,20,1,0,0,0,crc,len(enc),len(plain),len(name),0,0,0,0,0,0)+name;" +
      "eo=struct.pack('<IHHHHIIH',0x06054b50,0,0,1,1,len(cd),len(lh),0);" +
      "z=zipfile.ZipFile(io.BytesIO(lh+cd+eo)); sys.stdout.buffer.write(z.read('a.txt', pwd=a[2].encode()))";

    [Fact]
    public void ZCryptStreamEncryptsAsZipCrypto()
    {
      byte[] data = TestData.Text( 50000 );
      uint crc = uint.Parse( Encoding.ASCII.GetString( TestData.Python( "import sys,zlib; sys.stdout.write(str(zlib.crc32(sys.stdin.buffer.read())))", data ) ) );

      // The user seed gives the check byte: its bits 8-15, here the CRC's top byte.
      long userSeed = crc >> 16;
      MemoryStream encrypted = new MemoryStream();

      using( ZCryptStream stream = new ZCryptStream( encrypted, "secret", userSeed, true ) )
      {
        stream.Transient = true;
        // The written buffer keeps its data.
        stream.Write( data, 0, data.Length );
      }

      byte[] cipher = encrypted.ToArray();
      Assert.Equal( data.Length + 12, cipher.Length );

      // Python's zipfile decrypts it.
      byte[] input = new byte[ cipher.Length + data.Length ];
      cipher.CopyTo( input, 0 );
      data.CopyTo( input, cipher.Length );
      Assert.Equal( data, TestData.Run( "python3", "-c \"" + ZipReader + "\" " + cipher.Length + " secret", input ) );

      // And the stream decrypts it back; a wrong password fails on the check byte.
      byte[] decrypted = new byte[ data.Length ];
      using( ZCryptStream stream = new ZCryptStream( new MemoryStream( cipher ), "secret", userSeed, false ) )
      {
        int total = 0, read;
        while( ( read = stream.Read( decrypted, total, decrypted.Length - total ) ) > 0 )
          total += read;
      }

      Assert.Equal( data, decrypted );
      Assert.Throws<ZCryptException>( () => new ZCryptStream( new MemoryStream( cipher ), "wrong", userSeed, false ) );
    }

    [Theory]
    [InlineData( 128 )]
    [InlineData( 256 )]
    public void AesEncryptionStreamRoundTrip( int strength )
    {
      byte[] data = TestData.Text( 70000 );
      MemoryStream encrypted = new MemoryStream();

      using( AesEncryptionStream stream = new AesEncryptionStream( encrypted, "secret", strength, true ) )
      {
        stream.Transient = true;
        // The written buffer keeps its data.
        stream.Write( data, 0, data.Length );
      }

      byte[] cipher = encrypted.ToArray();
      int saltLength = strength / 16;

      // Salt, 2-byte verifier, data, 10-byte authentication code.
      Assert.Equal( saltLength + 2 + data.Length + AesEncryptionStream.AuthenticationCodeLength, cipher.Length );
      Assert.NotEqual( data, Slice( cipher, saltLength + 2, data.Length ) );

      Assert.Equal( data, Decrypt( cipher, "secret", strength ) );

      // A wrong password fails on the verifier; changed data fails on the authentication code.
      Assert.Throws<EncryptionException>( () => Decrypt( cipher, "wrong", strength ) );
      cipher[ saltLength + 2 + 100 ] ^= 1;
      Assert.ThrowsAny<Exception>( () => Decrypt( cipher, "secret", strength ) );
    }

    [Fact]
    public void AesEntriesSharingAKeyCacheGetTheirOwnSaltAndLeaveATransientInnerStreamOpen()
    {
      // One derived-key cache for several entries with the same password, as the zip writer does.
      Rfc2898DeriveBytesManager keys = new Rfc2898DeriveBytesManager();
      byte[] data = TestData.Text( 1000 );
      byte[][] cipher = new byte[ 2 ][];

      for( int i = 0; i < 2; i++ )
      {
        MemoryStream encrypted = new MemoryStream();

        using( AesEncryptionStream stream = new AesEncryptionStream( encrypted, keys, "secret", 256, true ) )
        {
          stream.Transient = true;
          stream.Write( ( byte[] )data.Clone(), 0, data.Length );
        }

        Assert.True( encrypted.CanWrite );
        cipher[ i ] = encrypted.ToArray();
      }

      Assert.NotEqual( Slice( cipher[ 0 ], 0, 16 ), Slice( cipher[ 1 ], 0, 16 ) );
      Assert.Equal( data, Decrypt( cipher[ 1 ], "secret", 256 ) );
    }

    private static byte[] Decrypt( byte[] cipher, string password, int strength )
    {
      MemoryStream output = new MemoryStream();

      using( AesEncryptionStream stream = new AesEncryptionStream( new MemoryStream( cipher ), password, strength, false ) )
      {
        byte[] buffer = new byte[ 4096 ];
        int read;

        while( ( read = stream.Read( buffer, 0, buffer.Length ) ) > 0 )
          output.Write( buffer, 0, read );
      }

      return output.ToArray();
    }

    private static byte[] Slice( byte[] data, int offset, int count )
    {
      byte[] slice = new byte[ count ];
      Array.Copy( data, offset, slice, 0, count );
      return slice;
    }
  }
}
