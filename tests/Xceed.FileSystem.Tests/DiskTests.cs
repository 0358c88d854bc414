using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xceed.FileSystem;
using Xunit;

namespace Xceed.FileSystem.Tests
{
  public class DiskTests
  {
    private static string ReadAll( AbstractFile file )
    {
      using( StreamReader reader = new StreamReader( file.OpenRead() ) )
        return reader.ReadToEnd();
    }

    /// <summary>
    /// Text is written as UTF-8, so ASCII "hello" takes 5 bytes, which is the Size checked below.
    /// </summary>
    private static void WriteAll( AbstractFile file, string text )
    {
      using( Stream stream = file.OpenWrite( true ) )
      {
        byte[] bytes = Encoding.UTF8.GetBytes( text );
        stream.Write( bytes, 0, bytes.Length );
      }
    }

    [Fact]
    public void DiskFilesAndFoldersAreCreatedCopiedMovedAndDeletedWithEvents()
    {
      using( TempFolder temp = new TempFolder() )
      {
        // create, write, read
        DiskFolder source = new DiskFolder( temp.Combine( "source" ) );
        source.Create();
        AbstractFile text = source.CreateFile( "a.txt", false );
        WriteAll( text, "hello" );
        Assert.Equal( "hello", File.ReadAllText( temp.Combine( "source", "a.txt" ) ) );
        Assert.Equal( "hello", ReadAll( text ) );
        Assert.Equal( 5, text.Size );

        AbstractFolder sub = source.CreateFolder( "sub" );
        AbstractFile big = sub.CreateFile( "big.bin", false );
        // The fixed seed makes the 200000 bytes the same on every run.
        byte[] data = new byte[ 200000 ];
        new Random( 1 ).NextBytes( data );
        using( Stream stream = big.OpenWrite( true ) )
          stream.Write( data, 0, data.Length );

        // attributes and times
        DateTime written = new DateTime( 2020, 5, 17, 10, 30, 0, DateTimeKind.Local );
        text.LastWriteDateTime = written;
        Assert.Equal( written, File.GetLastWriteTime( temp.Combine( "source", "a.txt" ) ) );

        // a read-only copy waits at the destination: the first copy asks to retry after clearing
        // the flag, the second one ignores the file.
        DiskFolder target = new DiskFolder( temp.Combine( "target" ) );
        // The blocker sits where the copy of a.txt lands, under target/source.
        string blocked = temp.Write( "target/source/a.txt", "old" );
        File.SetAttributes( blocked, FileAttributes.ReadOnly );

        FileSystemEvents events = new FileSystemEvents();
        List<string> completed = new List<string>();
        long lastAllBytes = 0;
        int exceptions = 0;
        ItemExceptionAction answer = ItemExceptionAction.Retry;
        events.ItemCompletion += ( sender, e ) => completed.Add( e.CurrentItem.Name );
        events.ByteProgression += ( sender, e ) => lastAllBytes = e.AllFilesBytes.Processed;
        events.ItemException += ( sender, e ) =>
        {
          exceptions++;
          Assert.IsType<ItemIsReadOnlyException>( e.Exception );
          // Retry is answered only after the read-only flag on the destination is cleared.
          if( answer == ItemExceptionAction.Retry )
            e.TargetItem.Attributes = FileAttributes.Normal;
          e.Action = answer;
        };

        FileSystemItem copy = source.CopyTo( events, "user data", target, true );
        // Copying a folder into target yields target/source, and FullName ends with a separator.
        Assert.Equal( temp.Combine( "target", "source" ) + System.IO.Path.DirectorySeparatorChar, copy.FullName );
        Assert.Equal( 1, exceptions );
        Assert.Equal( "hello", File.ReadAllText( blocked ) );
        Assert.Equal( data, File.ReadAllBytes( temp.Combine( "target", "source", "sub", "big.bin" ) ) );
        // All files' bytes are counted together: 200000 for big.bin plus 5 for "hello" is 200005.
        Assert.Equal( 200005, lastAllBytes );
        Assert.Contains( "big.bin", completed );
        // The copy carries the source's last write time to the destination.
        Assert.Equal( written, File.GetLastWriteTime( blocked ) );

        File.WriteAllText( blocked, "kept" );
        File.SetAttributes( blocked, FileAttributes.ReadOnly );
        answer = ItemExceptionAction.Ignore;
        source.CopyTo( events, null, target, true );
        // Ignore leaves the read-only file with its content, and the handler has now run twice.
        Assert.Equal( 2, exceptions );
        Assert.Equal( "kept", File.ReadAllText( blocked ) );

        // move and rename, then delete
        sub.MoveTo( target, true );
        Assert.False( Directory.Exists( temp.Combine( "source", "sub" ) ) );
        Assert.True( File.Exists( temp.Combine( "target", "sub", "big.bin" ) ) );

        // Setting Name renames on disk, and text follows the new name, so Delete removes the
        // renamed file.
        text.Name = "renamed.txt";
        Assert.True( File.Exists( temp.Combine( "source", "renamed.txt" ) ) );
        text.Delete();
        Assert.False( text.Exists );
        Assert.False( File.Exists( temp.Combine( "source", "renamed.txt" ) ) );
        source.Delete();
        Assert.False( Directory.Exists( temp.Combine( "source" ) ) );
      }
    }

    [Fact]
    public void ExcludedItemsAreSkippedAndAnAbortedItemExceptionIsThrown()
    {
      using( TempFolder temp = new TempFolder() )
      {
        temp.Write( "source/keep.txt", "keep" );
        temp.Write( "source/skip.log", "skip" );
        File.SetAttributes( temp.Write( "target/source/keep.txt", "old" ), FileAttributes.ReadOnly );

        FileSystemEvents events = new FileSystemEvents();
        // Excluded items are never copied, so skip.log does not reach the target.
        events.AddingItemToProcess += ( sender, e ) => e.Excluded = e.CurrentItem.Name.EndsWith( ".log" );
        int exceptions = 0;
        events.ItemException += ( sender, e ) => exceptions++;

        DiskFolder source = new DiskFolder( temp.Combine( "source" ) );
        DiskFolder target = new DiskFolder( temp.Combine( "target" ) );

        // the handler leaves the default action, Abort: the exception reaches the caller
        Assert.Throws<ItemIsReadOnlyException>( () => source.CopyTo( events, null, target, true ) );
        // The handler runs once before the exception propagates, and the blocked file keeps its
        // old content.
        Assert.Equal( 1, exceptions );
        Assert.Equal( "old", File.ReadAllText( temp.Combine( "target", "source", "keep.txt" ) ) );

        // With the flag cleared, the same copy succeeds.
        File.SetAttributes( temp.Combine( "target", "source", "keep.txt" ), FileAttributes.Normal );
        source.CopyTo( events, null, target, true );
        Assert.Equal( "keep", File.ReadAllText( temp.Combine( "target", "source", "keep.txt" ) ) );
        Assert.False( File.Exists( temp.Combine( "target", "source", "skip.log" ) ) );
      }
    }

    [Fact]
    public void AnInvalidCharacterInANameIsReplacedByTheDefaultPathExceptionHandler()
    {
      using( TempFolder temp = new TempFolder() )
      {
        // A NUL character is not allowed in a path, so the plain constructor throws.
        string name = temp.Path + System.IO.Path.DirectorySeparatorChar + "bad\0name.txt";
        Assert.Throws<ArgumentException>( () => new DiskFile( name ) );

        FileSystemEvents events = new FileSystemEvents();
        // With the default handler attached, the bad character becomes '_' instead of throwing.
        events.PathException += DiskFile.DefaultDiskItemPathExceptionHandler;
        DiskFile file = new DiskFile( events, null, name );
        Assert.Equal( "bad_name.txt", file.Name );

        file.Create();
        Assert.True( File.Exists( temp.Combine( "bad_name.txt" ) ) );
      }
    }

    [Fact]
    public void UtcDatesAreReadAgainAfterARefreshAndNotStampedOnARecreatedItem()
    {
      using( TempFolder temp = new TempFolder() )
      {
        // Dates far from now make a stale value, or one stamped on a new item, detectable.
        DateTime old = new DateTime( 2001, 2, 3, 4, 5, 6, DateTimeKind.Utc );
        DateTime later = new DateTime( 2011, 2, 3, 4, 5, 6, DateTimeKind.Utc );
        string filePath = temp.Write( "dir/a.txt", "a" );
        string folderPath = temp.Combine( "dir" );
        File.SetLastWriteTimeUtc( filePath, old );
        Directory.SetLastWriteTimeUtc( folderPath, old );

        DiskFile file = new DiskFile( filePath );
        DiskFolder folder = new DiskFolder( folderPath );
        Assert.Equal( old, file.LastWriteDateTimeUtc );
        Assert.Equal( old, folder.LastWriteDateTimeUtc );

        // changed on disk, then refreshed
        File.SetLastWriteTimeUtc( filePath, later );
        Directory.SetLastWriteTimeUtc( folderPath, later );
        // Refresh is what makes the later dates visible.
        file.Refresh();
        folder.Refresh();
        Assert.Equal( later, file.LastWriteDateTimeUtc );
        Assert.Equal( later, folder.LastWriteDateTimeUtc );

        // deleted and created again: the new items keep the dates they are made with
        file.Delete();
        folder.Delete();
        folder.Create();
        file.Create();
        // Recreated items must not receive the dates read before the delete.
        Assert.NotEqual( later, Directory.GetLastWriteTimeUtc( folderPath ) );
        Assert.NotEqual( later, File.GetLastWriteTimeUtc( filePath ) );
      }
    }

    [Fact]
    public void ACopyThatFailsPartWayRemovesTheDestinationItCreated()
    {
      using( TempFolder temp = new TempFolder() )
      {
        string sourcePath = temp.Combine( "big.bin" );
        // The file must be large enough to report progress after some bytes but before the end.
        File.WriteAllBytes( sourcePath, new byte[ 300000 ] );

        FileSystemEvents events = new FileSystemEvents();
        // the first progress after some bytes were written stops the copy
        events.ByteProgression += ( sender, e ) =>
        {
          if( e.CurrentFileBytes.Processed > 0 )
            throw new InvalidOperationException( "stop" );
        };

        // Only the failure is checked, not its exception type.
        Assert.ThrowsAny<Exception>( () => new DiskFile( sourcePath ).CopyTo( events, null, new DiskFile( temp.Combine( "copy.bin" ) ), false ) );
        // The partly written destination is removed, not left truncated.
        Assert.False( File.Exists( temp.Combine( "copy.bin" ) ) );
      }
    }
  }
}
