using System;
using System.ComponentModel;
using System.Collections.Generic;
using Xceed.FileSystem;
using Xceed.Tar;

namespace Examples
{
  /// <summary>
  /// tar [--license-key KEY] untar &lt;tar file&gt; &lt;destination folder&gt; [mask...]:
  /// extracts the items of the tar file (those matching the masks, e.g. *.txt) into the folder,
  /// reading the tar once, front to back (QuickTar), and prints each item.
  /// </summary>
  public static class TarExample
  {
    public static int Run( string[] args )
    {
      List<string> rest = new List<string>( args );

      // The flag may appear anywhere; it and its value are taken out before the positional
      // arguments are read.
      int keyIndex = rest.IndexOf( "--license-key" );
      if( keyIndex >= 0 )
      {
        // A trailing --license-key with no value is a usage error.
        if( keyIndex + 1 >= rest.Count )
          return Usage();

        string key = rest[ keyIndex + 1 ];
        rest.RemoveRange( keyIndex, 2 );

        // A refused key is only reported; the run goes on, and Untar's own LicenseException is
        // caught below.
        try
        {
          Xceed.Tar.Licenser.LicenseKey = key;
          Console.WriteLine( "Licence key accepted." );
        }
        catch( LicenseException ex )
        {
          Console.WriteLine( "Licence key refused: " + ex.Message );
        }
      }

      if( ( rest.Count < 3 ) || ( rest[ 0 ] != "untar" ) )
        return Usage();

      DiskFile tarFile = new DiskFile( rest[ 1 ] );
      DiskFolder destination = new DiskFolder( rest[ 2 ] );
      // Several masks become one NameFilter joined by "|", e.g. "*.txt *.md" gives "*.txt|*.md";
      // with no mask the filter array is empty.
      Filter[] filters = ( rest.Count == 3 ) ? new Filter[ 0 ] : new Filter[] { new NameFilter( string.Join( "|", rest.GetRange( 3, rest.Count - 3 ) ) ) };

      FileSystemEvents events = new FileSystemEvents();
      int extracted = 0;
      events.ItemProgression += ( sender, e ) =>
      {
        // Counts ItemProgression events, which is what the summary line reports.
        extracted++;
        Console.WriteLine( "extracted " + e.CurrentItem.FullName + " -> " + e.TargetItem.FullName );
      };

      try
      {
        QuickTar.Untar( events, null, tarFile, destination, true, filters );
      }
      catch( LicenseException ex )
      {
        Console.WriteLine( "Xceed.Tar answers: " + ex.Message );
        return 1;
      }

      Console.WriteLine( extracted + " item(s) extracted from " + tarFile.FullName + " to " + destination.FullName + "." );
      return 0;
    }

    private static int Usage()
    {
      Console.Error.WriteLine( "usage: tar [--license-key KEY] untar <tar file> <destination folder> [mask...]" );
      return 2;
    }
  }
}
