using System;
using System.IO;
using Xceed.Compression;
using Xceed.FileSystem;
using Xunit;

namespace Xceed.Zip.Tests
{
  public class ErrorTests
  {
    public ErrorTests()
    {
      TestLicense.Register();
    }

    /// <summary>
    /// A file without an end of central directory record is no zip file.
    /// </summary>
    [Fact]
    public void FileWithoutEndHeaderIsRefused()
    {
      using( TempDir dir = new TempDir() )
      {
        string path = dir.Write( "not.zip", TestText.Make( 3000, 50 ) );

        Exception error = Record.Exception( () => new ZipArchive( new DiskFile( path ) ).GetFiles( true ) );

        Assert.NotNull( error );
        Assert.True( error is InvalidZipStructureException || error.InnerException is InvalidZipStructureException, error.ToString() );
      }
    }

    /// <summary>
    /// A zip that could not be opened (no end header) opens once a valid zip has replaced it: the
    /// failed open keeps no handler for the file.
    /// </summary>
    [Fact]
    public void ZipOpensAfterAFailedOpenOfTheSameFile()
    {
      using( TempDir dir = new TempDir() )
      {
        string path = dir.Write( "later.zip", TestText.Make( 3000, 51 ) );
        DiskFile file = new DiskFile( path );
        Assert.NotNull( Record.Exception( () => new ZipArchive( file ) ) );

        File.Delete( path );
        dir.Write( "in/a.txt", "alpha" );
        Tool.Run( "zip", "-q " + Tool.Quote( path ) + " a.txt", dir.Combine( "in" ) );

        Assert.True( new ZipArchive( file ).GetFile( "a.txt" ).Exists );
      }
    }

    /// <summary>
    /// The zip example, its licence refused (a new domain, where no test licence is registered),
    /// leaves no zip file behind.
    /// </summary>
    [Fact]
    public void ZipExampleRefusedLeavesNoZipFile()
    {
      using( TempDir dir = new TempDir() )
      {
        dir.Write( "in/a.txt", "alpha" );
        AppDomain domain = AppDomain.CreateDomain( "unlicensed", null, AppDomain.CurrentDomain.SetupInformation );
        try
        {
          domain.SetData( "folder", dir.Combine( "in" ) );
          domain.DoCallBack( ZipWithoutLicence );
        }
        finally
        {
          AppDomain.Unload( domain );
        }

        Assert.False( File.Exists( dir.Combine( "in.zip" ) ) );
      }
    }

    private static void ZipWithoutLicence()
    {
      Assert.Equal( 3, Examples.ZipExample.Run( new[] { ( string )AppDomain.CurrentDomain.GetData( "folder" ) } ) );
    }

    /// <summary>
    /// A missing part of a split archive fails the read (ZipIOException) once DiskRequired answers
    /// Fail.
    /// </summary>
    [Fact]
    public void MissingSplitPartFailsWithZipIOException()
    {
      using( TempDir dir = new TempDir() )
      {
        byte[] noise = new byte[ 150000 ];
        new Random( 51 ).NextBytes( noise );
        string source = dir.Combine( "noise.bin" );
        File.WriteAllBytes( source, noise );
        string zipPath = dir.Combine( "split.zip" );

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        zip.DefaultCompressionMethod = CompressionMethod.Stored;
        zip.SplitNameFormat = SplitNameFormat.WinZip;
        zip.SplitSize = 65536;
        new DiskFile( source ).CopyTo( zip, true );
        File.Delete( dir.Combine( "split.z02" ) );

        ZipEvents events = new ZipEvents();
        int asked = 0;
        events.DiskRequired += ( sender, e ) => { asked++; e.Action = DiskRequiredAction.Fail; };

        ZipArchive reread = new ZipArchive( events, null, new DiskFile( zipPath ) );
        Exception error = Record.Exception( () =>
        {
          using( Stream stream = ( ( ZippedFile )reread.GetFile( "noise.bin" ) ).OpenRead( events, null ) )
            stream.CopyTo( Stream.Null );
        } );

        // Storage.OpenRead wraps what fails while opening; the cause is the missing part.
        while( ( error != null ) && !( error is ZipIOException ) )
          error = error.InnerException;

        Assert.NotNull( error );
        Assert.True( asked > 0 );
      }
    }

    /// <summary>
    /// Names flagged as UTF-8 (language encoding bit, as 7z writes them) are decoded as UTF-8.
    /// </summary>
    [Fact]
    public void Utf8FlaggedNamesFrom7zAreDecoded()
    {
      using( TempDir dir = new TempDir() )
      {
        dir.Write( "in/été.txt", "x" );
        string zipPath = dir.Combine( "7z.zip" );
        Tool.Run( "7z", "a -tzip -mcu=on " + Tool.Quote( zipPath ) + " été.txt", dir.Combine( "in" ) );

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        Assert.True( zip.GetFile( "été.txt" ).Exists );
        Assert.Equal( TextEncoding.Unicode, ( ( ZippedFile )zip.GetFile( "été.txt" ) ).TextEncoding );
      }
    }
  }
}
