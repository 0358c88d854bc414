using System;
using System.IO;
using System.Linq;
using Xceed.Compression;
using Xceed.FileSystem;
using Xunit;

namespace Xceed.Zip.Tests
{
  public class UpdateTests
  {
    public UpdateTests()
    {
      TestLicense.Register();
    }

    private static string MakeZip( TempDir dir )
    {
      dir.Write( "in/keep.txt", TestText.Make( 8000, 7 ) );
      dir.Write( "in/drop.txt", TestText.Make( 8000, 8 ) );
      dir.Write( "in/old.txt", TestText.Make( 8000, 9 ) );
      dir.Write( "in/dir/moved.txt", TestText.Make( 100, 10 ) );
      string zipPath = dir.Combine( "u.zip" );
      // Run inside "in" with "." so that the entries are keep.txt, drop.txt, old.txt and
      // dir/moved.txt.
      Tool.Run( "zip", "-r -q " + Tool.Quote( zipPath ) + " .", dir.Combine( "in" ) );
      return zipPath;
    }

    /// <summary>
    /// Delete, rename, move and comment in one batch; the zip is rewritten once at
    /// EndUpdate.
    /// </summary>
    [Fact]
    public void BatchUpdateDeleteRenameMoveAndComments()
    {
      using( TempDir dir = new TempDir() )
      {
        string zipPath = MakeZip( dir );

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        // Inside BeginUpdate/EndUpdate the changes are held and written in one rewrite.
        zip.BeginUpdate();
        zip.GetFile( "drop.txt" ).Delete();
        zip.GetFile( "old.txt" ).Name = "new.txt";
        // Moving to the archive root renames dir/moved.txt to moved.txt.
        zip.GetFile( "dir/moved.txt" ).MoveTo( zip, true );
        ( ( ZippedFile )zip.GetFile( "keep.txt" ) ).Comment = "kept";
        zip.Comment = "updated";
        zip.EndUpdate();

        Assert.Contains( "No errors detected", Tool.Run( "unzip", "-t " + Tool.Quote( zipPath ) ) );
        // unzip -Z1 prints one name per line; empty entries drop the trailing newline.
        string[] names = Tool.Run( "unzip", "-Z1 " + Tool.Quote( zipPath ) ).Split( new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries );
        Assert.Contains( "keep.txt", names );
        Assert.Contains( "new.txt", names );
        Assert.Contains( "moved.txt", names );
        Assert.DoesNotContain( "drop.txt", names );
        Assert.DoesNotContain( "old.txt", names );
        Assert.DoesNotContain( "dir/moved.txt", names );
        // The renamed entry keeps old.txt's data.
        Assert.Equal( File.ReadAllText( dir.Combine( "in", "old.txt" ) ), Tool.Run( "unzip", "-p " + Tool.Quote( zipPath ) + " new.txt" ) );

        ZipArchive reread = new ZipArchive( new DiskFile( zipPath ) );
        Assert.Equal( "updated", reread.Comment );
        Assert.Equal( "kept", ( ( ZippedFile )reread.GetFile( "keep.txt" ) ).Comment );
      }
    }

    /// <summary>
    /// A file added to an existing zip (made by Debian zip) outside a batch is committed at once.
    /// </summary>
    [Fact]
    public void AddToExistingZipInPlace()
    {
      using( TempDir dir = new TempDir() )
      {
        string zipPath = MakeZip( dir );
        string added = dir.Write( "added.txt", TestText.Make( 300, 11 ) );

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        // Outside a batch, the copy commits at once, with no EndUpdate.
        new DiskFile( added ).CopyTo( zip, true );

        Assert.Contains( "No errors detected", Tool.Run( "unzip", "-t " + Tool.Quote( zipPath ) ) );
        Assert.Equal( File.ReadAllText( added ), Tool.Run( "unzip", "-p " + Tool.Quote( zipPath ) + " added.txt" ) );
        // The existing entries must survive the in-place add unchanged.
        Assert.Equal( File.ReadAllText( dir.Combine( "in", "keep.txt" ) ), Tool.Run( "unzip", "-p " + Tool.Quote( zipPath ) + " keep.txt" ) );
      }
    }
  }
}
