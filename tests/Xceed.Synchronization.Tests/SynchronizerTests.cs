using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xceed.FileSystem;
using Xceed.FileSystem.Tests;
using Xceed.Synchronization;
using Xunit;

namespace Xceed.Synchronization.Tests
{
  public class SynchronizerTests
  {
    private static void Write( TempFolder temp, string relativePath, string content, DateTime written )
    {
      File.SetLastWriteTime( temp.Write( relativePath, content ), written );
    }

    private static string Read( TempFolder temp, string relativePath )
    {
      return File.ReadAllText( temp.Combine( relativePath.Split( '/' ) ) );
    }

    [Fact]
    public void TwoDiskFoldersAreSynchronizedWithMetadataAndEvents()
    {
      using( TempFolder temp = new TempFolder() )
      {
        DateTime day = DateTime.Now.Date.AddDays( -10 );
        Write( temp, "A/a.txt", "one", day );
        Write( temp, "A/sub/b.txt", "bee", day );
        Directory.CreateDirectory( temp.Combine( "B" ) );
        DiskFolder a = new DiskFolder( temp.Combine( "A" ) );
        DiskFolder b = new DiskFolder( temp.Combine( "B" ) );
        DiskFolder meta = new DiskFolder( temp.Combine( "meta" ) );
        meta.Create();

        SynchronizationEvents events = new SynchronizationEvents();
        List<string> saved = new List<string>();
        List<string> conflicts = new List<string>();
        events.MetaDataSaved += ( sender, e ) => saved.Add( e.MetaDataFile.Name );
        events.Conflict += ( sender, e ) =>
        {
          conflicts.Add( e.Files[ 0 ].Name + ":" + string.Join( ",", e.Reasons ) );
          // the copy of folder A wins
          e.NewMasterItemIndex = Array.FindIndex( e.Files, f => f.FullName.StartsWith( a.FullName ) );
        };

        // 1. new items are created on the other side
        SynchronizationResult result = Synchronizer.EasySynchronize( a, b, events, new MetadataItemParameter( meta ) );
        Assert.Equal( SynchronizationResult.ItemsSynchronized | SynchronizationResult.FolderSynchronization, result );
        Assert.Equal( "one", Read( temp, "B/a.txt" ) );
        Assert.Equal( "bee", Read( temp, "B/sub/b.txt" ) );
        Assert.Equal( 2, saved.Count );
        Assert.Equal( saved.OrderBy( n => n ), Directory.GetFiles( temp.Combine( "meta" ) ).Select( Path.GetFileName ).OrderBy( n => n ) );

        // the copies got the master's times: nothing is left to do
        List<string> actions = new List<string>();
        events.Analysis += ( sender, e ) => actions.AddRange( e.Actions.Where( x => x != SynchronizationAction.None ).Select( x => e.Files[ 0 ].Name + ":" + x ) );
        Synchronizer.EasySynchronize( a, b, events, new MetadataItemParameter( meta ) );
        Assert.Empty( actions );

        // 2. a changed file goes over, a file new on B comes back, the metadata is read
        Write( temp, "A/a.txt", "two", day.AddDays( 1 ) );
        Write( temp, "B/new.txt", "new", day.AddDays( 1 ) );
        result = Synchronizer.EasySynchronize( a, b, events, new MetadataItemParameter( meta ) );
        Assert.Equal( new[] { "a.txt:CreateOrOverwriteWithMaster", "new.txt:CreateOrOverwriteWithMaster" }, actions.OrderBy( x => x ) );
        Assert.True( ( result & SynchronizationResult.ItemsSynchronized ) != 0, result.ToString() );
        Assert.True( ( result & SynchronizationResult.MetadataLoaded ) != 0, result.ToString() );
        Assert.Equal( "two", Read( temp, "B/a.txt" ) );
        Assert.Equal( "new", Read( temp, "A/new.txt" ) );
        Assert.Empty( conflicts );

        // 3. both copies changed since the last synchronization: a conflict, resolved for A
        Write( temp, "A/a.txt", "three from A", day.AddDays( 2 ) );
        Write( temp, "B/a.txt", "three from B", day.AddDays( 3 ) );
        result = Synchronizer.EasySynchronize( a, b, events, new MetadataItemParameter( meta ) );
        Assert.True( ( result & SynchronizationResult.ConflictsDetected ) != 0, result.ToString() );
        Assert.Equal( new[] { "a.txt:ModifiedAfterLastSynchronization,ModifiedAfterLastSynchronization" }, conflicts );
        Assert.Equal( "three from A", Read( temp, "B/a.txt" ) );

        // 4. with A as master and deletions allowed, an item deleted from A goes from B too (the
        // metadata is kept in memory this time)
        File.Delete( temp.Combine( "A", "new.txt" ) );
        SynchronizationOptions options = new SynchronizationOptions();
        options.AllowDeletions = true;
        result = Synchronizer.Synchronize( FileSystemEvents.Empty, null, events, null, a, options, new Filter[ 0 ], a, b );
        Assert.True( ( result & SynchronizationResult.SomeItemsDeleted ) != 0, result.ToString() );
        Assert.False( File.Exists( temp.Combine( "B", "new.txt" ) ) );
        Assert.Equal( "bee", Read( temp, "B/sub/b.txt" ) );
        Assert.NotEmpty( new MemoryFolder( "_Xceed.FileSystem.Synchronization", "\\MetaData" ).GetFiles( false, "_XceedSync_*.xml" ) );
      }
    }

    [Fact]
    public void AMasterChosenInTheAnalysisIsUsedForTwoFiles()
    {
      using( TempFolder temp = new TempFolder() )
      {
        DateTime day = DateTime.Now.Date.AddDays( -5 );
        Write( temp, "one.txt", "older", day );
        Write( temp, "two.txt", "newer", day.AddDays( 1 ) );
        DiskFile one = new DiskFile( temp.Combine( "one.txt" ) );
        DiskFile two = new DiskFile( temp.Combine( "two.txt" ) );

        SynchronizationEvents events = new SynchronizationEvents();
        List<int> masters = new List<int>();
        events.Analysis += ( sender, e ) =>
        {
          masters.Add( e.MasterFileIndex );
          // the most recent file was chosen; the older one is wanted
          if( e.Files[ e.MasterFileIndex ].Name == "two.txt" )
            e.MasterFileIndex = Array.FindIndex( e.Files, f => f.Name == "one.txt" );
        };

        SynchronizationResult result = Synchronizer.Synchronize( FileSystemEvents.Empty, null, events, null, new Filter[ 0 ], one, two );
        Assert.Equal( new[] { 1, 0 }, masters );
        Assert.True( ( result & SynchronizationResult.FileSynchronization ) != 0, result.ToString() );
        Assert.Equal( "older", Read( temp, "two.txt" ) );
        Assert.Equal( File.GetLastWriteTime( temp.Combine( "one.txt" ) ), File.GetLastWriteTime( temp.Combine( "two.txt" ) ) );
      }
    }

    [Fact]
    public void AnAssignedMasterIsKeptWhenAnItemBeforeItIsLeftOut()
    {
      using( TempFolder temp = new TempFolder() )
      {
        DateTime day = DateTime.Now.Date.AddDays( -5 );
        Write( temp, "one.txt", "older", day );
        Write( temp, "two.txt", "master", day.AddDays( 1 ) );
        DiskFile one = new DiskFile( temp.Combine( "one.txt" ) );
        DiskFile two = new DiskFile( temp.Combine( "two.txt" ) );

        // the null item at index 0 is left out: index 2 is two.txt, now at index 1
        Synchronizer.Synchronize( new Filter[ 0 ], 2, null, one, two );
        Assert.Equal( "master", Read( temp, "one.txt" ) );
      }
    }

    [Fact]
    public void AnAbortForOneFileStopsTheFolderPass()
    {
      using( TempFolder temp = new TempFolder() )
      {
        temp.Write( "A/a.txt", "one" );
        temp.Write( "A/b.txt", "two" );
        Directory.CreateDirectory( temp.Combine( "B" ) );

        SynchronizationEvents events = new SynchronizationEvents();
        int calls = 0;
        // the first file aborts the run
        events.FolderSynchronizationProgression += ( sender, e ) => e.Abort = calls++ == 0;

        SynchronizationResult result = Synchronizer.EasySynchronize( new DiskFolder( temp.Combine( "A" ) ), new DiskFolder( temp.Combine( "B" ) ), events );
        Assert.True( ( result & SynchronizationResult.Canceled ) != 0, result.ToString() );
        Assert.Empty( Directory.GetFiles( temp.Combine( "B" ) ) );
      }
    }

    [Fact]
    public void AnAbortInASubfolderStopsTheWholeRun()
    {
      using( TempFolder temp = new TempFolder() )
      {
        temp.Write( "A/a.txt", "one" );
        temp.Write( "A/sub/b.txt", "bee" );
        Directory.CreateDirectory( temp.Combine( "B" ) );

        SynchronizationEvents events = new SynchronizationEvents();
        events.FolderSynchronizationProgression += ( sender, e ) => e.Abort = e.CurrentItem.Name == "b.txt";

        SynchronizationResult result = Synchronizer.EasySynchronize( new DiskFolder( temp.Combine( "A" ) ), new DiskFolder( temp.Combine( "B" ) ), events );
        Assert.True( ( result & SynchronizationResult.Canceled ) != 0, result.ToString() );
        Assert.False( File.Exists( temp.Combine( "B", "a.txt" ) ) );
      }
    }

    [Fact]
    public void AMasterChosenAgainInTheAnalysisEndsIt()
    {
      using( TempFolder temp = new TempFolder() )
      {
        DateTime day = DateTime.Now.Date.AddDays( -5 );
        Write( temp, "one.txt", "same", day );
        Write( temp, "two.txt", "same", day );

        SynchronizationEvents events = new SynchronizationEvents();
        int calls = 0;
        // equal files get no master; the handler asks for one.txt each time (ten times at most here)
        events.Analysis += ( sender, e ) =>
        {
          if( ++calls <= 10 )
            e.MasterFileIndex = 0;
        };

        SynchronizationResult result = Synchronizer.Synchronize( FileSystemEvents.Empty, null, events, null, new Filter[ 0 ],
          new DiskFile( temp.Combine( "one.txt" ) ), new DiskFile( temp.Combine( "two.txt" ) ) );
        Assert.Equal( 2, calls );
        Assert.True( ( result & SynchronizationResult.AllFilesEqual ) != 0, result.ToString() );
      }
    }
  }
}
