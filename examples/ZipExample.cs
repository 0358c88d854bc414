/*
 * Zips a folder into a zip file, optionally encrypted, then reopens that file to list its entries
 * and extract them into a second folder. Run parses the arguments, derives the default zip and
 * extraction paths from the folder, and shares one FileSystemEvents between zipping and
 * extracting. It returns 2 for usage, 3 for a refused licence, 1 for any other exception and 0 on
 * success.
 */
using System;
using System.ComponentModel;
using System.IO;
using Xceed.FileSystem;
using Xceed.Zip;

namespace Examples
{
  /// <summary>
  /// Zips a folder into a zip file (optionally encrypted with a password), then extracts the zip
  /// into a second folder and lists what it holds.
  /// usage: zip &lt;folder&gt; [--zip out.zip] [--out extractFolder] [--password PASSWORD] [--aes] [--key LICENSEKEY]
  /// </summary>
  public static class ZipExample
  {
    public static int Run( string[] args )
    {
      string folder = null;
      string zipPath = null;
      string outPath = null;
      string password = null;
      string key = null;
      bool aes = false;

      // An argument that is not a known option becomes the folder, so the last one wins; an option
      // given last without its value, such as a trailing "--zip", is also taken as the folder.
      for( int i = 0; i < args.Length; i++ )
      {
        if( ( args[ i ] == "--zip" ) && ( i + 1 < args.Length ) )
          zipPath = args[ ++i ];
        else if( ( args[ i ] == "--out" ) && ( i + 1 < args.Length ) )
          outPath = args[ ++i ];
        else if( ( args[ i ] == "--password" ) && ( i + 1 < args.Length ) )
          password = args[ ++i ];
        else if( ( args[ i ] == "--key" ) && ( i + 1 < args.Length ) )
          key = args[ ++i ];
        else if( args[ i ] == "--aes" )
          aes = true;
        else
          folder = args[ i ];
      }

      if( folder == null )
      {
        Console.Error.WriteLine( "usage: zip <folder> [--zip out.zip] [--out extractFolder] [--password PASSWORD] [--aes] [--key LICENSEKEY]" );
        return 2;
      }

      folder = Path.GetFullPath( folder );

      // Trimming keeps the zip beside the folder: "C:\data\" gives "C:\data.zip", not
      // "C:\data\.zip" inside the folder.
      if( zipPath == null )
        zipPath = folder.TrimEnd( Path.DirectorySeparatorChar ) + ".zip";

      if( outPath == null )
        outPath = folder.TrimEnd( Path.DirectorySeparatorChar ) + ".extracted";

      try
      {
        if( key != null )
          Xceed.Zip.Licenser.LicenseKey = key;

        if( File.Exists( zipPath ) )
          File.Delete( zipPath );

        // An item that fails stops the operation with its exception (the licence one included).
        FileSystemEvents events = new FileSystemEvents();
        events.ItemException += ( sender, e ) => e.Action = ItemExceptionAction.Throw;

        ZipArchive zip = new ZipArchive( new DiskFile( zipPath ) );

        if( password != null )
        {
          zip.DefaultEncryptionPassword = password;
          // --aes only matters with a password; without --aes the Compatible method is used.
          zip.DefaultEncryptionMethod = aes ? EncryptionMethod.WinZipAes : EncryptionMethod.Compatible;
        }

        new DiskFolder( folder ).CopyFilesTo( events, null, zip, true, true );
        Console.WriteLine( "Zipped {0} into {1} ({2} bytes).", folder, zipPath, new FileInfo( zipPath ).Length );

        // A new ZipArchive over the written file reads back what was zipped; decryption takes its
        // own password property.
        zip = new ZipArchive( new DiskFile( zipPath ) );

        if( password != null )
          zip.DefaultDecryptionPassword = password;

        foreach( AbstractFile file in zip.GetFiles( true ) )
        {
          // The cast holds because the files come from a ZipArchive.
          ZippedFile zipped = ( ZippedFile )file;
          Console.WriteLine( "  {0,-40} {1,10} -> {2,10} {3}{4}", zipped.FullName, zipped.Size, zipped.CompressedSize, zipped.CompressionMethod, zipped.Encrypted ? " (encrypted)" : "" );
        }

        // The same events make an item that fails to extract throw too.
        zip.CopyFilesTo( events, null, new DiskFolder( outPath ), true, true );
        Console.WriteLine( "Extracted into {0}.", outPath );
        return 0;
      }
      catch( LicenseException ex )
      {
        // Nothing was zipped: the zip file begun for it is removed.
        File.Delete( zipPath );
        Console.WriteLine( "License refused: " + ex.Message );
        return 3;
      }
      catch( Exception ex )
      {
        Console.WriteLine( ex.GetType().Name + ": " + ex.Message );
        return 1;
      }
    }
  }
}
