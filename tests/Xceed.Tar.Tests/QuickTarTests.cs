using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using Xceed.FileSystem;
using Xunit;

namespace Xceed.Tar.Tests
{
  public class QuickTarTests
  {
    /// <summary>
    /// Whole seconds in UTC: tar headers keep no fractions, and AssertSameTree compares the
    /// extracted times to this value exactly.
    /// </summary>
    private static readonly DateTime Stamp = new DateTime( 2021, 3, 4, 5, 6, 8, DateTimeKind.Utc );

    /// <summary>
    /// A source tree tarred by Debian tar: data over several blocks, an empty file, a name longer
    /// than 100 bytes (a GNU long-name entry, a pax path, or a ustar prefix), folders.
    /// </summary>
    private static string MakeTar( TempDir dir, string format, int longName )
    {
      // 300 lines of 7 to 9 bytes make 2590 bytes, which spans six 512-byte tar blocks.
      StringBuilder big = new StringBuilder();
      for( int i = 0; i < 300; i++ )
        big.Append( "line " + i + "\n" );

      dir.Write( "src/readme.txt", "Read me." );
      dir.Write( "src/docs/guide.txt", big.ToString() );
      dir.Write( "src/docs/empty.txt", string.Empty );
      // With 120 the entry name docs/…txt is 129 bytes and its last part is 124, too long for a
      // ustar name field. With 95 it is 104 bytes, and its last part, 99, fits after a prefix.
      dir.Write( "src/docs/" + new string( 'n', longName ) + ".txt", "long name" );

      foreach( string file in Directory.GetFiles( dir.Combine( "src" ), "*", SearchOption.AllDirectories ) )
        File.SetLastWriteTimeUtc( file, Stamp );

      // Run inside src so that entry names are relative. The archive goes one level up so it never
      // lists itself.
      Tool.Run( "tar", "--format=" + format + " -cf ../test.tar readme.txt docs", dir.Combine( "src" ) );
      return dir.Combine( "test.tar" );
    }

    private static void AssertSameTree( string expected, string actual )
    {
      string[] files = Directory.GetFiles( expected, "*", SearchOption.AllDirectories );
      // Equal counts catch extra output files that the loop below would not see.
      Assert.Equal( files.Length, Directory.GetFiles( actual, "*", SearchOption.AllDirectories ).Length );

      foreach( string file in files )
      {
        // The +1 drops the separator after the root folder.
        string copy = Path.Combine( actual, file.Substring( expected.Length + 1 ) );
        Assert.Equal( File.ReadAllBytes( file ), File.ReadAllBytes( copy ) );
        Assert.Equal( Stamp, File.GetLastWriteTimeUtc( copy ) );
      }
    }

    [Theory]
    [InlineData( "gnu", 120 )]
    [InlineData( "ustar", 95 )]
    [InlineData( "pax", 120 )]
    public void UntarExtractsATarMadeByDebianTar( string format, int longName )
    {
      using( TempDir dir = new TempDir() )
      using( new TestLicense() )
      {
        string tar = MakeTar( dir, format, longName );

        QuickTar.Untar( new DiskFile( tar ), new DiskFolder( dir.Combine( "out" ) ), false );

        AssertSameTree( dir.Combine( "src" ), dir.Combine( "out" ) );
      }
    }
  
    [Fact]
    public void UntarExtractsAGzippedTar()
    {
      using( TempDir dir = new TempDir() )
      using( new TestLicense() )
      using( new TestLicense( "Xceed.Compression", "Xceed.Compression.CompressionLicense", 7, 2 ) )
      {
        MakeTar( dir, "gnu", 120 );
        // -k keeps test.tar and writes test.tar.gz beside it.
        Tool.Run( "gzip", "-k test.tar", dir.Path );

        QuickTar.Untar( new DiskFile( dir.Combine( "test.tar.gz" ) ), new DiskFolder( dir.Combine( "out" ) ), false );

        AssertSameTree( dir.Combine( "src" ), dir.Combine( "out" ) );
      }
    }

    [Fact]
    public void FiltersExistingFilesAndEventsDecideWhatIsWritten()
    {
      using( TempDir dir = new TempDir() )
      using( new TestLicense() )
      {
        string tar = MakeTar( dir, "gnu", 120 );
        DiskFolder destination = new DiskFolder( dir.Combine( "out" ) );
        string existing = dir.Write( "out/readme.txt", "mine" );

        // Only the items the filter matches.
        QuickTar.Untar( new DiskFile( tar ), destination, true, new NameFilter( "guide.txt" ) );
        // readme.txt already exists, but the filter keeps it out, so it is never replaced.
        Assert.Equal( new[] { "guide.txt" }, Array.ConvertAll( Directory.GetFiles( dir.Combine( "out/docs" ) ), Path.GetFileName ) );
        Assert.Equal( "mine", File.ReadAllText( existing ) );

        // An existing file is not replaced: the exception aborts, unless an ItemException handler
        // ignores it and the rest goes on.
        Assert.Throws<ItemAlreadyExistsException>( () => QuickTar.Untar( new DiskFile( tar ), destination, false ) );
        Assert.Equal( "mine", File.ReadAllText( existing ) );

        FileSystemEvents events = new FileSystemEvents();
        int ignored = 0;
        events.ItemException += ( sender, e ) =>
        {
          ignored++;
          e.Action = ItemExceptionAction.Ignore;
        };
        QuickTar.Untar( events, null, new DiskFile( tar ), destination, false );
        // The two are readme.txt and docs/guide.txt, both present from the runs above.
        Assert.Equal( 2, ignored );
        Assert.Equal( "mine", File.ReadAllText( existing ) );
        // A file not yet on disk is still written after an ignored one.
        Assert.Equal( "", File.ReadAllText( dir.Combine( "out/docs/empty.txt" ) ) );

        QuickTar.Untar( new DiskFile( tar ), destination, true );
        AssertSameTree( dir.Combine( "src" ), dir.Combine( "out" ) );
      }
    }

    [Theory]
    [InlineData( ItemExceptionAction.Retry )]
    [InlineData( ItemExceptionAction.Ignore )]
    public void AnItemThatFailsAfterItsDataWasReadIsRetriedOrSkippedWithoutHarmingTheOthers( ItemExceptionAction action )
    {
      using( TempDir dir = new TempDir() )
      using( new TestLicense() )
      {
        string tar = MakeTar( dir, "gnu", 120 );

        // The first progress report after some bytes were written fails once.
        FileSystemEvents events = new FileSystemEvents();
        bool failed = false;
        events.ByteProgression += ( sender, e ) =>
        {
          // Processed > 0 makes the failure land after the item's data was read. The flag lets it
          // fail only once, so a retry succeeds.
          if( !failed && ( e.CurrentFileBytes.Processed > 0 ) )
          {
            failed = true;
            throw new IOException( "The disk is full." );
          }
        };
        events.ItemException += ( sender, e ) => e.Action = action;

        QuickTar.Untar( events, null, new DiskFile( tar ), new DiskFolder( dir.Combine( "out" ) ), true );

        Assert.True( failed );
        AssertSameTree( dir.Combine( "src" ), dir.Combine( "out" ) );
      }
    }

    [Fact]
    public void EntriesOutsideTheDestinationAndCorruptHeadersAreRefused()
    {
      using( TempDir dir = new TempDir() )
      using( new TestLicense() )
      {
        dir.Write( "evil.txt", "outside" );
        dir.Write( "src/a.txt", "inside" );
        // -P keeps the leading ../ in the entry name. evil.txt is then deleted so the assert below
        // can tell whether extraction recreated it.
        Tool.Run( "tar", "-P -cf ../up.tar a.txt ../evil.txt", dir.Combine( "src" ) );
        File.Delete( dir.Combine( "evil.txt" ) );

        DiskFolder destination = new DiskFolder( dir.Combine( "out" ) );
        // The path exception is not a public one: the events session wraps it.
        FileSystemInternalException refused = Assert.Throws<FileSystemInternalException>( () => QuickTar.Untar( new DiskFile( dir.Combine( "up.tar" ) ), destination, true ) );
        Assert.IsType<IOException>( refused.InnerException );
        Assert.Contains( "outside the destination folder: ../evil.txt", refused.InnerException.Message );
        // a.txt comes earlier in the archive and is already written when the refusal comes.
        Assert.Equal( "inside", File.ReadAllText( dir.Combine( "out/a.txt" ) ) );
        Assert.False( File.Exists( dir.Combine( "evil.txt" ) ) );

        // A header whose checksum does not match its bytes.
        byte[] bytes = File.ReadAllBytes( dir.Combine( "up.tar" ) );
        // Flipping one bit of the first name byte breaks the header's checksum.
        bytes[ 0 ] ^= 0x20;
        File.WriteAllBytes( dir.Combine( "bad.tar" ), bytes );
        FileSystemIOException corrupt = Assert.Throws<FileSystemIOException>( () => QuickTar.Untar( new DiskFile( dir.Combine( "bad.tar" ) ), destination, true ) );
        Assert.Contains( "offset 0 is corrupted", corrupt.Message );
      }
    }

    [Fact]
    public void LicenseKeyIsRefusedAndUntarNeedsALicense()
    {
      Assert.Throws<LicenseException>( () => Licenser.LicenseKey = "not a licence key" );
      Assert.Throws<ArgumentNullException>( () => Licenser.LicenseKey = null );
      // The failed assignments leave the key empty.
      Assert.Equal( string.Empty, Licenser.LicenseKey );
      Assert.Throws<LicenseException>( () => Xceed.GZip.Licenser.LicenseKey = "not a licence key" );

      using( TempDir dir = new TempDir() )
      {
        string tar = MakeTar( dir, "gnu", 120 );
        // Without a TestLicense the call is refused before the destination folder is created.
        Assert.Throws<LicenseException>( () => QuickTar.Untar( new DiskFile( tar ), new DiskFolder( dir.Combine( "out" ) ), true ) );
        Assert.False( Directory.Exists( dir.Combine( "out" ) ) );
      }
    }
  }
}
