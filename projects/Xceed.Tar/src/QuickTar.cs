using System;
using System.IO;
using Xceed.Compression.Formats;
using Xceed.FileSystem;
using Xceed.Tar.Streaming;
using Xceed.Utils.Streams;

namespace Xceed.Tar
{
  /// <summary>
  /// One-call tar operations (the QuickTar feature of the licence). Untar reads the tar file (plain
  /// or gzipped) once, front to back, and extracts each item as soon as its header is read (the
  /// streaming path).
  /// </summary>
  public static class QuickTar
  {
    public static void Untar( AbstractFile tarFile, AbstractFolder destinationFolder, bool replaceExistingFiles, params Filter[] filters )
    {
      QuickTar.Untar( null, null, tarFile, destinationFolder, replaceExistingFiles, filters );
    }

    /// <summary>
    /// Extracts the items of the tar file that match every filter into the destination folder
    /// (created when missing), raising the FileSystem events of the operation.
    /// </summary>
    public static void Untar( FileSystemEvents events, object userData, AbstractFile tarFile, AbstractFolder destinationFolder, bool replaceExistingFiles, params Filter[] filters )
    {
      if( tarFile == null )
        throw new ArgumentNullException( "tarFile" );

      if( destinationFolder == null )
        throw new ArgumentNullException( "destinationFolder" );

      Licenser.VerifyLicense( FeatureID.QuickTar );

      if( !tarFile.Exists )
        throw new ItemDoesNotExistException( tarFile );

      StreamingTarStorageHandler handler = new StreamingTarStorageHandler( tarFile, destinationFolder, replaceExistingFiles, filters );
      StreamingTarEventsSession session = new StreamingTarEventsSession( events, tarFile, userData );

      handler.AddReference( session );

      try
      {
        if( !destinationFolder.Exists )
          destinationFolder.Create();

        StreamingTarStorage storage = new StreamingTarStorage( handler, tarFile );

        Stream stream = tarFile.OpenRead( FileShare.Read );

        try
        {
          // A gzipped tar (.tar.gz, .tgz) is read through the gzip format, forward only.
          byte[] magic = new byte[ 2 ];
          bool gzipped = ( stream.Read( magic, 0, 2 ) == 2 ) && ( magic[ 0 ] == 0x1F ) && ( magic[ 1 ] == 0x8B );

          stream.Seek( 0, SeekOrigin.Begin );

          if( gzipped )
            stream = new ForwardSeekableStream( new GZipCompressedStream( stream ) );

          storage.ReadItems( session, stream );
        }
        finally
        {
          stream.Close();
        }
      }
      finally
      {
        handler.ReleaseReference( session );
      }
    }
  }
}
