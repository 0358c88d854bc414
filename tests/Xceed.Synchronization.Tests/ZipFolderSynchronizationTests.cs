using System;
using System.IO;
using System.Linq;
using Xceed.FileSystem;
using Xceed.FileSystem.Tests;
using Xceed.Synchronization;
using Xceed.Zip;
using Xceed.Zip.Tests;
using Xunit;

namespace Xceed.Synchronization.Tests
{
  public class ZipFolderSynchronizationTests
  {
    private static string ReadZipped( ZipArchive zip, string name )
    {
      using( StreamReader reader = new StreamReader( ( ( AbstractFile )zip.GetFile( name ) ).OpenRead() ) )
        return reader.ReadToEnd();
    }

    [Fact]
    public void DiskFolderIsSynchronizedWithAZipFolder()
    {
      TestLicense.Register();

      using( TempFolder temp = new TempFolder() )
      {
        // Both files are dated ten days back, so the later edit of a.txt, dated one day after
        // them, is the newer copy on the second pass.
        DateTime day = DateTime.Now.Date.AddDays( -10 );
        File.SetLastWriteTime( temp.Write( "A/a.txt", "one" ), day );
        File.SetLastWriteTime( temp.Write( "A/sub/b.txt", "bee" ), day );
        DiskFolder a = new DiskFolder( temp.Combine( "A" ) );
        ZipArchive zip = new ZipArchive( new DiskFile( temp.Combine( "b.zip" ) ) );

        SynchronizationResult result = Synchronizer.EasySynchronize( a, zip );
        Assert.True( ( result & SynchronizationResult.ItemsSynchronized ) != 0, result.ToString() );
        Assert.Equal( "one", ReadZipped( zip, "a.txt" ) );
        Assert.Equal( "bee", ReadZipped( zip, "sub/b.txt" ) );

        // a change on the disk side goes into the archive, one made in the archive comes back
        File.SetLastWriteTime( temp.Write( "A/a.txt", "two" ), day.AddDays( 1 ) );
        using( StreamWriter writer = new StreamWriter( ( ( AbstractFile )zip.GetFile( "new.txt" ) ).CreateWrite() ) )
          writer.Write( "from zip" );
        Synchronizer.EasySynchronize( a, zip );

        Assert.Equal( "two", ReadZipped( zip, "a.txt" ) );
        Assert.Equal( "from zip", File.ReadAllText( temp.Combine( "A", "new.txt" ) ) );
        // ZipEntries drops folder entries, so only these three file names are compared.
        Assert.Equal( new[] { "a.txt", "new.txt", "sub/b.txt" }, ZipEntries( temp.Combine( "b.zip" ) ) );
      }
    }

    // The archive as Debian's unzip lists it.
    private static string[] ZipEntries( string path )
    {
      // Needs unzip on the path. -Z1 prints one bare entry name per line, and the path is quoted
      // so that spaces survive.
      var info = new System.Diagnostics.ProcessStartInfo( "unzip", "-Z1 \"" + path + "\"" ) { RedirectStandardOutput = true, UseShellExecute = false };
      using( var process = System.Diagnostics.Process.Start( info ) )
      {
        // Output is read to the end before WaitForExit, so a full pipe cannot stall the child
        // process.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.Equal( 0, process.ExitCode );
        // Folder entries end with a slash and are dropped. Sorting makes the list comparable.
        return output.Split( new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries ).Where( n => !n.EndsWith( "/" ) ).OrderBy( n => n ).ToArray();
      }
    }
  }
}
