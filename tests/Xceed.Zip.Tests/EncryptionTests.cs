/*
 * Writes encrypted entries with ZipArchive and checks them twice: with the external 7z and unzip
 * tools, and by reading them back through the library. Each test works in a TempDir that its using
 * block disposes. The archive's default encryption settings are set before the copy that writes
 * the entry, and on reading, the decryption password is set before OpenRead. xUnit builds a new
 * instance for every test, so the constructor's TestLicense.Register runs before each one.
 */
using System;
using System.IO;
using Xceed.Compression;
using Xceed.FileSystem;
using Xunit;

namespace Xceed.Zip.Tests
{
  public class EncryptionTests
  {
    public EncryptionTests()
    {
      TestLicense.Register();
    }

    /// <summary>
    /// ZipCrypto and AES 128/256 entries that 7z decrypts, and that read back with the
    /// password.
    /// </summary>
    [Theory]
    [InlineData( EncryptionMethod.Compatible, 0 )]
    [InlineData( EncryptionMethod.WinZipAes, 128 )]
    [InlineData( EncryptionMethod.WinZipAes, 256 )]
    public void EncryptedEntriesOpenWithPassword( EncryptionMethod method, int strength )
    {
      using( TempDir dir = new TempDir() )
      {
        string content = TestText.Make( 10000, 12 );
        string source = dir.Write( "secret.txt", content );
        string zipPath = dir.Combine( "enc.zip" );

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        zip.DefaultEncryptionPassword = "p4ss";
        zip.DefaultEncryptionMethod = method;
        // Only the AES rows pass a strength. The Compatible row passes 0, so its archive keeps
        // whatever strength it already has.
        if( strength != 0 )
          zip.DefaultEncryptionStrength = strength;
        // The password and method must be on the archive before this copy, which writes the entry
        // with them.
        new DiskFile( source ).CopyTo( zip, true );

        string test = Tool.Run( "7z", "t -pp4ss " + Tool.Quote( zipPath ) );
        Assert.Contains( "Everything is Ok", test );
        // An AES entry is checked by the strength 7z lists for it; a strength of 256 must show as
        // "AES-256". ZipCrypto entries are tested with unzip instead.
        if( method == EncryptionMethod.WinZipAes )
          Assert.Contains( "AES-" + strength, Tool.Run( "7z", "l -slt -pp4ss " + Tool.Quote( zipPath ) ) );
        else
          Assert.Contains( "No errors detected", Tool.Run( "unzip", "-t -P p4ss " + Tool.Quote( zipPath ) ) );

        ZipArchive reread = new ZipArchive( new DiskFile( zipPath ) );
        ZippedFile file = ( ZippedFile )reread.GetFile( "secret.txt" );
        // Encrypted and EncryptionMethod are read before any decryption password is set, so they
        // come from the entry's header alone.
        Assert.True( file.Encrypted );
        Assert.Equal( method, file.EncryptionMethod );
        reread.DefaultDecryptionPassword = "p4ss";
        using( StreamReader reader = new StreamReader( file.OpenRead() ) )
          Assert.Equal( content, reader.ReadToEnd() );
      }
    }

    /// <summary>
    /// A stored ZipCrypto entry keeps the CRC of its plain data.
    /// </summary>
    [Fact]
    public void StoredCompatibleEntryKeepsItsCrc()
    {
      using( TempDir dir = new TempDir() )
      {
        string source = dir.Write( "s.txt", TestText.Make( 10000, 12 ) );
        string zipPath = dir.Combine( "stored.zip" );
        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        zip.DefaultEncryptionPassword = "p4ss";
        zip.DefaultEncryptionMethod = EncryptionMethod.Compatible;
        zip.DefaultCompressionMethod = CompressionMethod.Stored;
        new DiskFile( source ).CopyTo( zip, true );

        Assert.Contains( "No errors detected", Tool.Run( "unzip", "-t -P p4ss " + Tool.Quote( zipPath ) ) );
      }
    }

    /// <summary>
    /// OpenWrite with a method and a password writes the entry with them.
    /// </summary>
    [Fact]
    public void OpenWriteTakesMethodAndPassword()
    {
      using( TempDir dir = new TempDir() )
      {
        string zipPath = dir.Combine( "ow.zip" );
        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        ZippedFile file = ( ZippedFile )zip.GetFile( "a.txt" );
        file.Create();
        // This archive has no default password, so the entry's encryption comes only from the
        // password passed to this OpenWrite.
        using( Stream stream = file.OpenWrite( true, CompressionMethod.BZip2, CompressionLevel.Normal, "p4ss" ) )
          stream.Write( new byte[] { 65, 66, 67 }, 0, 3 );

        ZippedFile read = ( ZippedFile )new ZipArchive( new DiskFile( zipPath ) ).GetFile( "a.txt" );
        Assert.True( read.Encrypted );
        Assert.Equal( CompressionMethod.BZip2, read.CompressionMethod );
        // unzip prints the entry's bytes, and they must match the three bytes written above.
        Assert.Equal( "ABC", Tool.Run( "unzip", "-p -P p4ss " + Tool.Quote( zipPath ) + " a.txt" ) );
      }
    }

    /// <summary>
    /// Reading an encrypted entry with a wrong password fails with the password exception.
    /// </summary>
    [Fact]
    public void WrongPasswordIsRefused()
    {
      using( TempDir dir = new TempDir() )
      {
        string source = dir.Write( "secret.txt", TestText.Make( 1000, 13 ) );
        string zipPath = dir.Combine( "enc.zip" );
        // Running zip inside dir.Path stores the bare name secret.txt, which is the name GetFile
        // asks for.
        Tool.Run( "zip", "-q -P right " + Tool.Quote( zipPath ) + " secret.txt", dir.Path );

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        zip.DefaultDecryptionPassword = "wrong";
        // The lambda covers both OpenRead and the first ReadByte, so the exception may come from
        // either call.
        Assert.Throws<InvalidDecryptionPasswordException>( () => zip.GetFile( "secret.txt" ).OpenRead().ReadByte() );
      }
    }
  }
}
