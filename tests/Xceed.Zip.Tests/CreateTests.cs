using System;
using System.IO;
using System.Linq;
using Xceed.Compression;
using Xceed.FileSystem;
using Xunit;

namespace Xceed.Zip.Tests
{
  public class CreateTests
  {
    public CreateTests()
    {
      // xUnit makes a new instance for each test, so every test runs with the license registered.
      TestLicense.Register();
    }

    /// <summary>
    /// A folder copied recursively into a new zip, with a filter, a method and a level.
    /// </summary>
    [Fact]
    public void CreateZipFromFolderIsValidForUnzip()
    {
      using( TempDir dir = new TempDir() )
      {
        dir.Write( "src/a.txt", TestText.Make( 5000, 1 ) );
        dir.Write( "src/sub/b.txt", TestText.Make( 20000, 2 ) );
        dir.Write( "src/sub/c.log", "log" );
        string zipPath = dir.Combine( "out.zip" );

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        zip.DefaultCompressionMethod = CompressionMethod.Deflated;
        zip.DefaultCompressionLevel = CompressionLevel.Highest;
        // The "*.txt" filter leaves c.log out, and b.txt keeps its "sub/" folder in the entry
        // name.
        new DiskFolder( dir.Combine( "src" ) ).CopyFilesTo( zip, true, true, "*.txt" );

        // The external unzip must be on the path; "-t" tests every entry, so another tool has to
        // read the archive.
        Assert.Contains( "No errors detected", Tool.Run( "unzip", "-t " + Tool.Quote( zipPath ) ) );

        // "-Z1" lists bare entry names, one per line.
        string list = Tool.Run( "unzip", "-Z1 " + Tool.Quote( zipPath ) );
        Assert.Contains( "a.txt", list );
        Assert.Contains( "sub/b.txt", list );
        Assert.DoesNotContain( "c.log", list );

        // zipinfo -v names the method of each entry.
        Assert.Contains( "deflated", Tool.Run( "unzip", "-Zv " + Tool.Quote( zipPath ) ) );
      }
    }

    /// <summary>
    /// Stored entries are written as they are; a second copy into the same zip adds to it.
    /// </summary>
    [Fact]
    public void StoredMethodAndSecondAddKeepEarlierEntries()
    {
      using( TempDir dir = new TempDir() )
      {
        string first = dir.Write( "one.txt", TestText.Make( 3000, 3 ) );
        string second = dir.Write( "two.txt", TestText.Make( 3000, 4 ) );
        string zipPath = dir.Combine( "out.zip" );

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        zip.DefaultCompressionMethod = CompressionMethod.Stored;
        new DiskFile( first ).CopyTo( zip, true );
        // The second copy into the same archive must add two.txt without dropping one.txt.
        new DiskFile( second ).CopyTo( zip, true );

        Assert.Contains( "No errors detected", Tool.Run( "unzip", "-t " + Tool.Quote( zipPath ) ) );
        string verbose = Tool.Run( "unzip", "-v " + Tool.Quote( zipPath ) );
        Assert.Contains( "one.txt", verbose );
        Assert.Contains( "two.txt", verbose );
        Assert.Contains( "Stored", verbose );
        // "-p" writes the entry to standard output, so the stored bytes must equal the file as
        // written.
        Assert.Equal( File.ReadAllText( second ), Tool.Run( "unzip", "-p " + Tool.Quote( zipPath ) + " two.txt" ) );
      }
    }
  }
}
