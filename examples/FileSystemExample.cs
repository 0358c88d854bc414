using System;
using System.ComponentModel;
using System.Collections.Generic;
using Xceed.FileSystem;
using Xceed.Synchronization;

namespace Examples
{
  /// <summary>
  /// filesystem [--license-key KEY] copy &lt;source folder&gt; &lt;destination folder&gt; [mask...]:
  /// copies the folder tree, only the files matching the masks (e.g. *.txt), into the destination.
  /// filesystem [--license-key KEY] sync &lt;folder A&gt; &lt;folder B&gt; [metadata folder]:
  /// synchronizes the two folders both ways (the most recent copy of each file wins).
  /// Each prints what it did.
  /// </summary>
  public static class FileSystemExample
  {
    public static int Run( string[] args )
    {
      List<string> rest = new List<string>( args );

      int keyIndex = rest.IndexOf( "--license-key" );
      if( keyIndex >= 0 )
      {
        if( keyIndex + 1 >= rest.Count )
          return Usage();

        string key = rest[ keyIndex + 1 ];
        rest.RemoveRange( keyIndex, 2 );

        try
        {
          Licenser.LicenseKey = key;
          Console.WriteLine( "Licence key accepted." );
        }
        catch( LicenseException ex )
        {
          Console.WriteLine( "Licence key refused: " + ex.Message );
        }
      }

      if( rest.Count >= 3 && rest[ 0 ] == "copy" )
        return Copy( rest[ 1 ], rest[ 2 ], rest.GetRange( 3, rest.Count - 3 ).ToArray() );

      if( rest.Count >= 3 && rest[ 0 ] == "sync" )
        return Sync( rest[ 1 ], rest[ 2 ], ( rest.Count > 3 ) ? rest[ 3 ] : null );

      return Usage();
    }

    private static int Usage()
    {
      Console.Error.WriteLine( "usage: filesystem [--license-key KEY] copy <source folder> <destination folder> [mask...]" );
      Console.Error.WriteLine( "       filesystem [--license-key KEY] sync <folder A> <folder B> [metadata folder]" );
      return 2;
    }

    private static int Copy( string sourcePath, string destinationPath, string[] masks )
    {
      DiskFolder source = new DiskFolder( sourcePath );
      DiskFolder destination = new DiskFolder( destinationPath );

      if( !source.Exists )
      {
        Console.Error.WriteLine( "The folder " + source.FullName + " does not exist." );
        return 1;
      }

      if( !destination.Exists )
        destination.Create();

      FileSystemEvents events = new FileSystemEvents();
      int copied = 0;
      events.ItemCompletion += ( sender, e ) =>
      {
        if( e.CurrentItem is AbstractFile )
        {
          copied++;
          Console.WriteLine( "copied  " + e.CurrentItem.FullName + " -> " + e.TargetItem.FullName );
        }
      };
      events.ItemException += ( sender, e ) =>
      {
        Console.WriteLine( "skipped " + e.CurrentItem.FullName + ": " + e.Exception.Message );
        e.Action = ItemExceptionAction.Ignore;
      };

      // The masks form one name filter ("*.txt|*.md"); with none every file is copied.
      object[] filters = ( masks.Length == 0 ) ? new object[ 0 ] : new object[] { string.Join( "|", masks ) };
      source.CopyFilesTo( events, null, destination, true, true, filters );

      Console.WriteLine( copied + " file(s) copied from " + source.FullName + " to " + destination.FullName + "." );
      return 0;
    }

    private static int Sync( string pathA, string pathB, string metadataPath )
    {
      DiskFolder a = new DiskFolder( pathA );
      DiskFolder b = new DiskFolder( pathB );

      foreach( DiskFolder folder in new[] { a, b } )
      {
        if( !folder.Exists )
          folder.Create();
      }

      SynchronizationEvents events = new SynchronizationEvents();
      events.Analysis += ( sender, e ) =>
      {
        for( int i = 0; i < e.Files.Length; i++ )
        {
          if( e.Actions[ i ] != SynchronizationAction.None )
          {
            AbstractFile master = ( e.MasterFileIndex >= 0 ) ? e.Files[ e.MasterFileIndex ] : null;
            Console.WriteLine( e.Actions[ i ] + ": " + e.Files[ i ].FullName + ( ( master == null ) ? string.Empty : " (from " + master.FullName + ")" ) );
          }
        }
      };
      events.Conflict += ( sender, e ) =>
      {
        Console.WriteLine( "conflict on " + e.Files[ 0 ].Name + ", keeping " + ( ( e.NewMasterItemIndex >= 0 ) ? e.Files[ e.NewMasterItemIndex ].FullName : "neither copy" ) );
      };

      SynchronizationResult result;

      if( metadataPath == null )
      {
        result = Synchronizer.EasySynchronize( a, b, events );
      }
      else
      {
        DiskFolder metadata = new DiskFolder( metadataPath );
        if( !metadata.Exists )
          metadata.Create();

        result = Synchronizer.EasySynchronize( a, b, events, new MetadataItemParameter( metadata ) );
      }

      Console.WriteLine( "Synchronization of " + a.FullName + " and " + b.FullName + ": " + result );
      return 0;
    }
  }
}
