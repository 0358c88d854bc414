using System;
using System.IO;
using Xceed.Compression;
using Xceed.FileSystem;
using Xunit;

namespace Xceed.Zip.Tests
{
  public class MethodTests
  {
    public MethodTests()
    {
      TestLicense.Register();
    }

    /// <summary>
    /// Entries compressed by 7z with the other zip methods read back.
    /// </summary>
    [Theory]
    [InlineData( "BZip2", CompressionMethod.BZip2 )]
    [InlineData( "LZMA", CompressionMethod.LZMA )]
    [InlineData( "PPMd", CompressionMethod.PPMd )]
    [InlineData( "Deflate64", CompressionMethod.Deflated64 )]
    public void ReadMethodsWrittenBy7z( string sevenZipMethod, CompressionMethod expected )
    {
      using( TempDir dir = new TempDir() )
      {
        string content = TestText.Make( 60000, 14 );
        dir.Write( "in/data.txt", content );
        string zipPath = dir.Combine( "m.zip" );
        // Run inside "in" so that the entry is named data.txt, with no folder in its name.
        Tool.Run( "7z", "a -tzip -mm=" + sevenZipMethod + " " + Tool.Quote( zipPath ) + " data.txt", dir.Combine( "in" ) );

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        ZippedFile file = ( ZippedFile )zip.GetFile( "data.txt" );
        // Each 7z method name must map to the matching CompressionMethod; 7z's Deflate64 is
        // Deflated64 here.
        Assert.Equal( expected, file.CompressionMethod );

        using( StreamReader reader = new StreamReader( file.OpenRead() ) )
          Assert.Equal( content, reader.ReadToEnd() );
      }
    }

    /// <summary>
    /// BZip2, LZMA and PPMd entries written here, an empty one too, are read by 7z.
    /// </summary>
    [Theory]
    [InlineData( CompressionMethod.BZip2 )]
    [InlineData( CompressionMethod.LZMA )]
    [InlineData( CompressionMethod.PPMd )]
    public void WrittenMethodsAreReadBy7z( CompressionMethod method )
    {
      using( TempDir dir = new TempDir() )
      {
        string content = TestText.Make( 60000, 15 );
        string source = dir.Write( "data.txt", content );
        string zipPath = dir.Combine( "w.zip" );

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        zip.DefaultCompressionMethod = method;
        new DiskFile( source ).CopyTo( zip, true );
        // The empty entry checks that each method also writes a valid zero-length stream.
        new DiskFile( dir.Write( "empty.txt", "" ) ).CopyTo( zip, true );

        Assert.Contains( "Everything is Ok", Tool.Run( "7z", "t " + Tool.Quote( zipPath ) ) );
        // -so sends only data.txt to standard output, so the output must equal the source text
        // exactly.
        Assert.Equal( content, Tool.Run( "7z", "x -so " + Tool.Quote( zipPath ) + " data.txt" ) );
      }
    }
  }
}
