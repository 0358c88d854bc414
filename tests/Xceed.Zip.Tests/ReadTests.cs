using System;
using System.IO;
using System.Linq;
using Xceed.Compression;
using Xceed.FileSystem;
using Xunit;

namespace Xceed.Zip.Tests
{
  public class ReadTests
  {
    public ReadTests()
    {
      TestLicense.Register();
    }

    private static string MakeDebianZip( TempDir dir )
    {
      dir.Write( "in/readme.txt", TestText.Make( 12000, 5 ) );
      dir.Write( "in/docs/guide.txt", TestText.Make( 40000, 6 ) );
      dir.Write( "in/docs/empty.txt", "" );
      string zipPath = dir.Combine( "debian.zip" );
      // Run inside "in" with "." so that names are relative; zip -z reads the archive comment from
      // standard input.
      Tool.Run( "zip", "-r -q -z " + Tool.Quote( zipPath ) + " .", dir.Combine( "in" ), "archive comment" );
      // The second run updates readme.txt and adds its entry comment, which zip -c also reads from
      // standard input.
      Tool.Run( "zip", "-q -c " + Tool.Quote( zipPath ) + " readme.txt", dir.Combine( "in" ), "entry comment" );
      return zipPath;
    }

    /// <summary>
    /// A zip made by Debian zip extracted to disk.
    /// </summary>
    [Fact]
    public void ExtractZipMadeByDebianZip()
    {
      using( TempDir dir = new TempDir() )
      {
        string zipPath = MakeDebianZip( dir );
        string outPath = dir.Combine( "out" );

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        zip.CopyFilesTo( new DiskFolder( outPath ), true, true );

        Assert.Equal( File.ReadAllText( dir.Combine( "in", "readme.txt" ) ), File.ReadAllText( Path.Combine( outPath, "readme.txt" ) ) );
        Assert.Equal( File.ReadAllText( dir.Combine( "in", "docs", "guide.txt" ) ), File.ReadAllText( Path.Combine( outPath, "docs", "guide.txt" ) ) );
        // The empty entry must become a zero-length file.
        Assert.Equal( 0, new FileInfo( Path.Combine( outPath, "docs", "empty.txt" ) ).Length );
      }
    }

    /// <summary>
    /// Names, sizes, CRC, method, dates and comments as Debian zip wrote them.
    /// </summary>
    [Fact]
    public void ListAndInspectEntries()
    {
      using( TempDir dir = new TempDir() )
      {
        string zipPath = MakeDebianZip( dir );

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        Assert.Equal( "archive comment", zip.Comment );

        AbstractFile[] files = zip.GetFiles( true );
        // GetFiles(true) recurses into docs; the names are sorted because their order is not
        // fixed.
        Assert.Equal( new[] { "empty.txt", "guide.txt", "readme.txt" }, files.Select( f => f.Name ).OrderBy( n => n ).ToArray() );

        ZippedFile readme = ( ZippedFile )zip.GetFile( "readme.txt" );
        Assert.Equal( 12000, readme.Size );
        Assert.True( readme.CompressedSize < readme.Size, readme.CompressedSize + " " + readme.Size );
        Assert.Equal( CompressionMethod.Deflated, readme.CompressionMethod );
        Assert.Equal( "entry comment", readme.Comment );
        Assert.False( readme.Encrypted );

        // CRC and date against zipinfo's verbose listing.
        string info = Tool.Run( "unzip", "-Zv " + Tool.Quote( zipPath ) + " readme.txt" );
        // Eight lowercase hex digits, as zipinfo prints the CRC.
        Assert.Contains( ( ( uint )readme.Crc32 ).ToString( "x8" ), info );
        DateTime written = File.GetLastWriteTime( dir.Combine( "in", "readme.txt" ) );
        // DOS timestamps have 2-second resolution, hence the 2-second tolerance.
        Assert.True( Math.Abs( ( readme.LastWriteDateTime - written ).TotalSeconds ) <= 2, readme.LastWriteDateTime + " vs " + written );

        ZippedFolder docs = ( ZippedFolder )zip.GetFolder( "docs" );
        Assert.True( docs.Exists, "docs" );
        // Non-recursive: docs holds only guide.txt and empty.txt.
        Assert.Equal( 2, docs.GetFiles( false ).Length );
      }
    }
  }
}
