/*
 * Exercises the zip library outside plain add-and-read. It covers split archives (written, then
 * shrunk by a delete), Zip64 archives, a self-extracting prefix, Unicode names with timestamps, an
 * archive held in memory, progress and exception events, and multithreaded compression. It also
 * tests two internal helpers: a caching output stream and a case-insensitive string radix tree.
 * Archive tests build their inputs in a disposable TempDir, check the output with external zip,
 * unzip and 7z runs, and read it back through the library. Each class that touches archives runs
 * TestLicense.Register in its constructor, which xUnit calls once per test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xceed.Compression;
using Xceed.FileSystem;
using Xceed.Zip.Sfx;
using Xunit;

namespace Xceed.Zip.Tests
{
  /// <summary>
  /// Writes one stored file across parts of a fixed size and checks that disk requests are raised
  /// while the parts are written.
  /// </summary>
  public class SplitTests
  {
    public SplitTests()
    {
      TestLicense.Register();
    }

    /// <summary>
    /// A split archive in WinZip naming; every part change asks for a disk. 7z tests the
    /// parts (Debian unzip reads no split archive, and its zip -s 0 joins of stored entries fail
    /// its own overlap check, even for splits made by Debian zip).
    /// </summary>
    [Fact]
    public void SplitArchiveRaisesDiskRequiredAndJoins()
    {
      using( TempDir dir = new TempDir() )
      {
        // A fixed seed makes the 200000 bytes the same on every run. Random bytes with Stored
        // compression keep the archive's size close to the data's size.
        Random random = new Random( 16 );
        byte[] noise = new byte[ 200000 ];
        random.NextBytes( noise );
        string source = dir.Combine( "noise.bin" );
        File.WriteAllBytes( source, noise );
        string zipPath = dir.Combine( "split.zip" );

        ZipEvents events = new ZipEvents();
        List<int> disks = new List<int>();
        // Each DiskRequired records the part number it asks for. With 65536-byte parts, 200000
        // bytes fill three parts (196608 bytes), so the rest spills into a fourth.
        events.DiskRequired += ( sender, e ) => disks.Add( e.DiskNumber );

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        zip.DefaultCompressionMethod = CompressionMethod.Stored;
        zip.SplitNameFormat = SplitNameFormat.WinZip;
        zip.SplitSize = 65536;
        zip.TempFolder = new DiskFolder( dir.Combine( "temp" ) );
        // The temp folder must exist before the copy below, which runs after it is assigned.
        Directory.CreateDirectory( dir.Combine( "temp" ) );
        // This overload passes the events, so DiskRequired is raised during the write; the plain
        // overload would give the handler nothing to record.
        new DiskFile( source ).CopyTo( events, null, zip, true );

        Assert.True( File.Exists( dir.Combine( "split.z01" ) ) );
        Assert.True( File.Exists( dir.Combine( "split.z03" ) ) );
        Assert.True( File.Exists( zipPath ) );
        // Three part changes come from the numbers traced above, so at least three requests are
        // expected.
        Assert.True( disks.Count >= 3 );

        Assert.Contains( "Everything is Ok", Tool.Run( "7z", "t " + Tool.Quote( zipPath ) ) );

        // Reading back through a fresh archive joins the parts again and must give the original
        // bytes.
        ZipArchive reread = new ZipArchive( new DiskFile( zipPath ) );
        MemoryStream copy = new MemoryStream();
        using( Stream stream = reread.GetFile( "noise.bin" ).OpenRead() )
          stream.CopyTo( copy );
        Assert.Equal( noise, copy.ToArray() );
      }
    }
  }

  /// <summary>
  /// Builds a split archive holding two items, then deletes the first and checks that the second
  /// survives the rewrite.
  /// </summary>
  public class SplitUpdateTests
  {
    public SplitUpdateTests()
    {
      TestLicense.Register();
    }

    /// <summary>
    /// Deleting from a split archive rewrites it through the spanned commit; the item that spans
    /// the parts (its local header read only when moved) is kept whole.
    /// </summary>
    [Fact]
    public void DeleteFromSplitArchiveKeepsSpanningItem()
    {
      using( TempDir dir = new TempDir() )
      {
        byte[] noise = new byte[ 200000 ];
        new Random( 60 ).NextBytes( noise );
        string source = dir.Combine( "noise.bin" );
        File.WriteAllBytes( source, noise );
        string small = dir.Write( "small.txt", "small" );
        Directory.CreateDirectory( dir.Combine( "parts" ) );
        Directory.CreateDirectory( dir.Combine( "temp" ) );
        // The parts go in their own folder, away from the source files that are compared
        // afterwards.
        string zipPath = dir.Combine( "parts", "split.zip" );

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        zip.DefaultCompressionMethod = CompressionMethod.Stored;
        zip.SplitNameFormat = SplitNameFormat.WinZip;
        zip.SplitSize = 65536;
        // Both copies go into one update, so small.txt comes first and the 200000-byte noise.bin
        // follows it across the parts, reaching split.z03.
        zip.BeginUpdate();
        new DiskFile( small ).CopyTo( zip, true );
        new DiskFile( source ).CopyTo( zip, true );
        zip.EndUpdate();
        Assert.True( File.Exists( dir.Combine( "parts", "split.z03" ) ) );

        ZipArchive reopened = new ZipArchive( new DiskFile( zipPath ) );
        // The temp folder is set before Delete, because the delete rewrites the split archive.
        reopened.TempFolder = new DiskFolder( dir.Combine( "temp" ) );
        // Delete runs outside any Begin/EndUpdate pair, and the tool checks below run on the files
        // it leaves behind.
        reopened.GetFile( "small.txt" ).Delete();

        Assert.Contains( "Everything is Ok", Tool.Run( "7z", "t " + Tool.Quote( zipPath ) ) );
        string list = Tool.Run( "7z", "l " + Tool.Quote( zipPath ) );
        Assert.Contains( "noise.bin", list );
        Assert.DoesNotContain( "small.txt", list );
        // The source file must be untouched by the rewrite, so the comparison below tests the
        // archive and not a changed source.
        Assert.Equal( noise, File.ReadAllBytes( source ) );
        MemoryStream copy = new MemoryStream();
        using( Stream stream = new ZipArchive( new DiskFile( zipPath ) ).GetFile( "noise.bin" ).OpenRead() )
          stream.CopyTo( copy );
        Assert.Equal( noise, copy.ToArray() );
      }
    }
  }

  /// <summary>
  /// Covers archive formats and headers: Zip64 end records, a self-extracting prefix, Unicode
  /// names, comments and timestamps, combined extra headers on folders, and an archive kept in a
  /// MemoryFile.
  /// </summary>
  public class FormatTests
  {
    public FormatTests()
    {
      TestLicense.Register();
    }

    /// <summary>
    /// A zip in the Zip64 format (forced by Debian zip -fz) is read, updated and stays valid.
    /// </summary>
    [Fact]
    public void Zip64ArchiveReadAndUpdated()
    {
      using( TempDir dir = new TempDir() )
      {
        dir.Write( "in/a.txt", TestText.Make( 4000, 17 ) );
        string added = dir.Write( "b.txt", TestText.Make( 4000, 18 ) );
        string zipPath = dir.Combine( "z64.zip" );
        // -fz forces the Zip64 format. Running zip inside the in folder stores the bare name
        // a.txt.
        Tool.Run( "zip", "-q -fz " + Tool.Quote( zipPath ) + " a.txt", dir.Combine( "in" ) );

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        using( StreamReader reader = new StreamReader( zip.GetFile( "a.txt" ).OpenRead() ) )
          Assert.Equal( File.ReadAllText( dir.Combine( "in", "a.txt" ) ), reader.ReadToEnd() );

        // Adding b.txt updates the Zip64 archive in place.
        new DiskFile( added ).CopyTo( zip, true );

        Assert.Contains( "No errors detected", Tool.Run( "unzip", "-t " + Tool.Quote( zipPath ) ) );
        // The Zip64 end records are kept.
        byte[] bytes = File.ReadAllBytes( zipPath );
        // The raw bytes are read as text so the end-record signature can be found with Contains.
        Assert.Contains( "PK\u0006\u0006", Encoding.GetEncoding( 28591 ).GetString( bytes ) );
      }
    }

    /// <summary>
    /// A self-extracting zip with Debian unzipsfx as module (the stand-in module) extracts
    /// itself.
    /// </summary>
    [Fact]
    public void SelfExtractingArchiveWithUnzipsfx()
    {
      using( TempDir dir = new TempDir() )
      {
        string content = TestText.Make( 3000, 19 );
        string source = dir.Write( "readme.txt", content );
        string exePath = dir.Combine( "setup.exe" );

        ZipArchive zip = new ZipArchive( new DiskFile( exePath ) );
        // The prefix is copied in front of the zip data, so the file written has a larger size
        // than the module.
        zip.SfxPrefix = new SfxPrefix( new DiskFile( "/usr/bin/unzipsfx" ) );
        new DiskFile( source ).CopyTo( zip, true );

        Assert.True( new FileInfo( exePath ).Length > new FileInfo( "/usr/bin/unzipsfx" ).Length );
        // The written file must be marked executable before it can run.
        Tool.Run( "chmod", "+x " + Tool.Quote( exePath ) );
        string outDir = dir.Combine( "out" );
        Directory.CreateDirectory( outDir );
        // The program runs with outDir as its working directory, which is where readme.txt is
        // expected to appear.
        Tool.Run( exePath, "", outDir );
        Assert.Equal( content, File.ReadAllText( Path.Combine( outDir, "readme.txt" ) ) );
      }
    }

    /// <summary>
    /// Unicode names and comments, and the extended timestamp header, as Debian unzip
    /// reads them.
    /// </summary>
    [Fact]
    public void UnicodeNamesCommentsAndTimestamps()
    {
      using( TempDir dir = new TempDir() )
      {
        string zipPath = dir.Combine( "u.zip" );
        string name = "été-日本.txt";

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        // DefaultExtraHeaders is static and shared by all archives. The finally block puts back a
        // combination with FileTimes in place of ExtendedTimeStamp, so later tests do not inherit
        // this one.
        ZipArchive.DefaultExtraHeaders = ExtraHeaders.Unicode | ExtraHeaders.ExtendedTimeStamp | ExtraHeaders.UTF8Filename | ExtraHeaders.UTF8Comment;
        try
        {
          AbstractFile file = zip.GetFile( name );
          // The entry is written first; its comment and write time are set on the existing entry
          // afterward.
          using( Stream stream = file.CreateWrite() )
            stream.Write( new byte[] { 65, 66, 67 }, 0, 3 );
          ( ( ZippedFile )zip.GetFile( name ) ).Comment = "commentaire é";
          zip.GetFile( name ).LastWriteDateTime = new DateTime( 2020, 5, 17, 10, 30, 42 );
        }
        finally
        {
          ZipArchive.DefaultExtraHeaders = ExtraHeaders.Unicode | ExtraHeaders.FileTimes | ExtraHeaders.UTF8Filename | ExtraHeaders.UTF8Comment;
        }

        Assert.Contains( "No errors detected", Tool.Run( "unzip", "-t " + Tool.Quote( zipPath ) ) );
        string info = Tool.Run( "unzip", "-Zv " + Tool.Quote( zipPath ) );
        Assert.Contains( name, Tool.Run( "unzip", "-Z1 " + Tool.Quote( zipPath ) ) );
        // The time unzip lists must be exactly the one set above, which shows the extended
        // timestamp was stored and read back.
        Assert.Contains( "2020 May 17 10:30:42", info );
        Assert.Contains( "UT", info );

        ZipArchive reread = new ZipArchive( new DiskFile( zipPath ) );
        ZippedFile read = ( ZippedFile )reread.GetFile( name );
        Assert.True( read.Exists );
        Assert.Equal( "commentaire é", read.Comment );
      }
    }

    /// <summary>
    /// A zipped folder takes several extra headers at once.
    /// </summary>
    [Fact]
    public void ZippedFolderTakesACombinationOfExtraHeaders()
    {
      using( TempDir dir = new TempDir() )
      {
        ZipArchive zip = new ZipArchive( new DiskFile( dir.Combine( "h.zip" ) ) );
        ZippedFolder folder = ( ZippedFolder )zip.GetFolder( "docs" );
        folder.Create();

        // Two flags are assigned at once. The check below masks the getter with those two flags,
        // so other flags it may report do not fail the test.
        folder.ExtraHeaders = ExtraHeaders.Unicode | ExtraHeaders.ExtendedTimeStamp;
        Assert.Equal( ExtraHeaders.Unicode | ExtraHeaders.ExtendedTimeStamp, folder.ExtraHeaders & ( ExtraHeaders.Unicode | ExtraHeaders.ExtendedTimeStamp ) );
        // The setter must refuse this value with ArgumentException.
        Assert.Throws<ArgumentException>( () => folder.ExtraHeaders = ( ExtraHeaders )0x100 );
      }
    }

    /// <summary>
    /// A zip held in a MemoryFile, written and read back.
    /// </summary>
    [Fact]
    public void ZipInMemoryFile()
    {
      // The whole archive lives in this MemoryFile, and the second ZipArchive reads it from the
      // same object.
      MemoryFile memory = new MemoryFile();
      ZipArchive zip = new ZipArchive( memory );
      using( Stream stream = zip.GetFile( "mem.txt" ).CreateWrite() )
      {
        byte[] data = Encoding.ASCII.GetBytes( TestText.Make( 5000, 20 ) );
        stream.Write( data, 0, data.Length );
      }

      ZipArchive reread = new ZipArchive( memory );
      using( StreamReader reader = new StreamReader( reread.GetFile( "mem.txt" ).OpenRead() ) )
        Assert.Equal( TestText.Make( 5000, 20 ), reader.ReadToEnd() );

      using( TempDir dir = new TempDir() )
      {
        string zipPath = dir.Combine( "mem.zip" );
        // The in-memory bytes are copied to disk only so that unzip can test them.
        memory.CopyTo( new DiskFile( zipPath ), true );
        Assert.Contains( "No errors detected", Tool.Run( "unzip", "-t " + Tool.Quote( zipPath ) ) );
      }
    }
  }

  /// <summary>
  /// Tracks byte progress while zipping, and item exceptions while extracting with the wrong
  /// password.
  /// </summary>
  public class EventTests
  {
    public EventTests()
    {
      TestLicense.Register();
    }

    /// <summary>
    /// Byte progression while zipping, and the item exception event on a wrong password
    /// (the handler's Ignore skips the item).
    /// </summary>
    [Fact]
    public void ProgressionAndExceptionEvents()
    {
      using( TempDir dir = new TempDir() )
      {
        dir.Write( "in/a.txt", TestText.Make( 50000, 21 ) );
        dir.Write( "in/b.txt", TestText.Make( 50000, 22 ) );
        string zipPath = dir.Combine( "e.zip" );

        ZipEvents events = new ZipEvents();
        // Starting at -1 makes the later check fail if no progress event ever arrives.
        long lastPercent = -1;
        int byteEvents = 0;
        events.ByteProgression += ( sender, e ) => { byteEvents++; lastPercent = e.AllFilesBytes.Percent; };

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        zip.DefaultEncryptionPassword = "right";
        new DiskFolder( dir.Combine( "in" ) ).CopyFilesTo( events, null, zip, true, true );
        Assert.True( byteEvents > 0 );
        // The last event must report 100 percent, so progress must reach the end of all files.
        Assert.Equal( 100, lastPercent );

        List<Exception> failures = new List<Exception>();
        FileSystemEvents readEvents = new FileSystemEvents();
        // Ignore lets the copy skip the failing item and go on, so every entry reports its
        // failure.
        readEvents.ItemException += ( sender, e ) => { failures.Add( e.Exception ); e.Action = ItemExceptionAction.Ignore; };

        ZipArchive reread = new ZipArchive( new DiskFile( zipPath ) );
        reread.DefaultDecryptionPassword = "wrong";
        reread.CopyFilesTo( readEvents, null, new DiskFolder( dir.Combine( "out" ) ), true, true );

        // Two files were zipped under the same password, so each one fails once with the wrong
        // password.
        Assert.Equal( 2, failures.Count );
        Assert.All( failures, f => Assert.IsType<InvalidDecryptionPasswordException>( f ) );
      }
    }
  }

  /// <summary>
  /// Compresses with a thread manager and checks that each entry's content is unchanged.
  /// </summary>
  public class ThreadingTests
  {
    public ThreadingTests()
    {
      TestLicense.Register();
    }

    /// <summary>
    /// With a ZipMultiThreadManager the archive holds the same content.
    /// </summary>
    [Fact]
    public void MultiThreadedCompressionGivesSameContent()
    {
      using( TempDir dir = new TempDir() )
      {
        // Six files of 30000 to 35000 characters, each made from its own seed.
        for( int i = 0; i < 6; i++ )
          dir.Write( "in/f" + i + ".txt", TestText.Make( 30000 + i * 1000, 30 + i ) );

        string zipPath = dir.Combine( "mt.zip" );
        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );
        zip.MultiThreadManager = new ZipMultiThreadManager( 3 );
        new DiskFolder( dir.Combine( "in" ) ).CopyFilesTo( zip, true, true );

        Assert.Contains( "No errors detected", Tool.Run( "unzip", "-t " + Tool.Quote( zipPath ) ) );
        for( int i = 0; i < 6; i++ )
          Assert.Equal( File.ReadAllText( dir.Combine( "in", "f" + i + ".txt" ) ), Tool.Run( "unzip", "-p " + Tool.Quote( zipPath ) + " f" + i + ".txt" ) );
      }
    }
  }

  /// <summary>
  /// Checks that a failure to write out cached data is reported when the cache is disposed.
  /// </summary>
  public class CacheStreamTests
  {
    /// <summary>
    /// A sink whose Write reports zero bytes written for every call, so it never accepts data.
    /// </summary>
    private class FailingStream : Xceed.Utils.Threading.IWriteStream
    {
      public int Write( byte[] buffer, int offset, int count ) { return 0; }
      public long Seek( long offset, SeekOrigin seekOrigin ) { return 0; }
      public void SetSize( long newSize ) { }
      public void Dispose() { }
    }

    /// <summary>
    /// Cached data that cannot be written out when the cache is disposed is reported.
    /// </summary>
    [Fact]
    public void CacheStreamReportsAFailedFlushOnDispose()
    {
      Xceed.Utils.Threading.CCacheOutStream cache = new Xceed.Utils.Threading.CCacheOutStream();
      // Allocate is called before Init, which attaches the sink.
      cache.Allocate();
      cache.Init( new FailingStream() );

      // The cache takes all three bytes without passing them on, so the sink's refusal does not
      // show yet.
      Assert.Equal( 3, cache.Write( new byte[] { 1, 2, 3 }, 0, 3 ) );
      // Disposing flushes the cached bytes; the sink writes none of them, and that surfaces as an
      // IOException.
      Assert.Throws<IOException>( () => cache.Dispose() );
    }
  }

  /// <summary>
  /// Tests the case-insensitive string radix tree through IDictionary and its prefix walk. It takes
  /// no licence registration.
  /// </summary>
  public class RadixTreeTests
  {
    /// <summary>
    /// 073's case-insensitive string dictionary (built into Xceed.Zip): a value-type Add, a lookup
    /// of a key shorter than a long shared prefix, and a one-entry enumeration.
    /// </summary>
    [Fact]
    public void StringTreeAddsLooksUpAndEnumerates()
    {
      IDictionary<string, int> tree = new Xceed.Utils.Collections.AdaptiveRadixTreeString<int>( StringComparer.OrdinalIgnoreCase );
      tree.Add( "alpha", 1 );

      // Take(3) on a one-entry tree yields just that entry, so enumeration stops after the single
      // key.
      Assert.Equal( 1, tree.Take( 3 ).Count() );
      Assert.Equal( 1, tree[ "ALPHA" ] );

      tree = new Xceed.Utils.Collections.AdaptiveRadixTreeString<int>( StringComparer.OrdinalIgnoreCase );
      tree.Add( "long-shared-prefix-1", 2 );
      tree.Add( "long-shared-prefix-2", 3 );
      // "long-" lies inside the prefix the two keys share, and it is not a key of its own.
      Assert.False( tree.ContainsKey( "long-" ) );
      Assert.Equal( 3, tree[ "Long-Shared-Prefix-2" ] );
    }

    /// <summary>
    /// A stored zero is found like any other value, and a duplicate Add keeps the first value.
    /// </summary>
    [Fact]
    public void StringTreeKeepsADefaultValueAndRefusesADuplicate()
    {
      IDictionary<string, int> tree = new Xceed.Utils.Collections.AdaptiveRadixTreeString<int>( StringComparer.OrdinalIgnoreCase );
      tree.Add( "zero", 0 );
      tree.Add( "one", 1 );

      int value;
      Assert.Equal( 0, tree[ "ZERO" ] );
      Assert.True( tree.ContainsKey( "zero" ) );
      Assert.True( tree.TryGetValue( "zero", out value ) );

      // A second Add with an existing key throws, and the check below shows the first value
      // remains.
      Assert.Throws<ArgumentException>( () => tree.Add( "one", 2 ) );
      Assert.Equal( 1, tree[ "one" ] );

      Assert.True( tree.Remove( "zero" ) );
      Assert.False( tree.ContainsKey( "zero" ) );
      // A second Remove of the same key finds nothing and returns false.
      Assert.False( tree.Remove( "zero" ) );
    }

    /// <summary>
    /// A prefix that differs from a node's shared bytes before its own end matches no key below.
    /// </summary>
    [Fact]
    public void StringTreePrefixSearchStopsAtAMismatch()
    {
      Xceed.Utils.Collections.AdaptiveRadixTreeString<int> art = new Xceed.Utils.Collections.AdaptiveRadixTreeString<int>( StringComparer.OrdinalIgnoreCase );
      IDictionary<string, int> tree = art;
      tree.Add( "abcxa1", 1 );
      tree.Add( "abcxa2", 2 );
      tree.Add( "abcy", 3 );

      List<string> found = new List<string>();
      // The prefix and its length of 5 are passed together. "aqcxa" differs from the shared "abcx"
      // at its second character, so the walk must return nothing.
      art.art_iter_prefix( "aqcxa", 5, ( userData, key, value ) => { found.Add( key ); return 0; }, null );
      Assert.Empty( found );

      // The prefix is matched ignoring case, so both abcxa keys are found and "abcy", which has no
      // "xa", is not.
      art.art_iter_prefix( "ABCXA", 5, ( userData, key, value ) => { found.Add( key ); return 0; }, null );
      Assert.Equal( new[] { "abcxa1", "abcxa2" }, found );
    }

    /// <summary>
    /// A key and the same key followed by a full-width letter, whose high byte is 0xFF like the
    /// byte after a key's last character, are both found, whichever comes first.
    /// </summary>
    [Fact]
    public void StringTreeTellsAKeyFromItsFullWidthExtension()
    {
      // Each key pairs a plain form with a form extended by the full-width letter, and the order
      // of insertion varies, so both orders are tested.
      string[] keys = { "A", "A\uFF21", "B\uFF21x", "B\uFF21y", "B", "cdefghZ", "cdefghZx", "cdefghBz" };
      Xceed.Utils.Collections.AdaptiveRadixTreeString<int> art = new Xceed.Utils.Collections.AdaptiveRadixTreeString<int>( StringComparer.OrdinalIgnoreCase );
      IDictionary<string, int> tree = art;

      for( int i = 0; i < keys.Length; i++ )
        tree.Add( keys[ i ], i );

      for( int i = 0; i < keys.Length; i++ )
        Assert.Equal( i, tree[ keys[ i ] ] );
      // "cdefgi" shares "cdefg" with three keys but matches none of them.
      Assert.False( tree.ContainsKey( "cdefgi" ) );

      int count = 0;
      art.art_iter_prefix( "b", 1, ( userData, key, value ) => { count++; return 0; }, null );
      Assert.Equal( 3, count );

      // Removing "A" must leave its full-width extension, stored at index 1, still found.
      Assert.True( tree.Remove( "A" ) );
      Assert.Equal( 1, tree[ "A\uFF21" ] );
    }
  }
}
