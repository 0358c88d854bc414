/*
 * Base for commands that upload a local source to the server over a data channel. The constructors
 * turn a file object, a disk path or a readable stream into one AbstractFile; a stream is wrapped
 * as a StreamFile under a fixed placeholder name. A parameterless constructor leaves no source at
 * all. When the data channel is ready, ProcessData opens the source, copies it to the data stream
 * with progress reporting and calls TransferEnd. It converts I/O and file-system failures into FTP
 * exceptions.
 */
using System;
using System.IO;
using System.Security;
using Xceed.FileSystem;
using Xceed.Utils.Streaming;
using AbstractFile = Xceed.FileSystem.AbstractFile;

namespace Xceed.Ftp.Engine
{
  internal abstract class BaseStoreFileFtpCommand : FtpDataConsumerCommand
  {
    /// <summary>
    /// Name given to the StreamFile that wraps a caller's stream, so LocalFilename has something to
    /// report for stream sources.
    /// </summary>
    public const string StreamLocalFilename = "_stream_file_";

    /// <summary>
    /// Null when the command was built without a source; LocalFileSize, LocalFilename and
    /// ProcessData all check for that case.
    /// </summary>
    private AbstractFile m_localFile;

    #region Constructors

    protected BaseStoreFileFtpCommand( AbstractFile localFile )
    {
      if( localFile == null )
        throw new ArgumentNullException( "localFile" );
      // Existence is checked up front, so a missing file fails at construction rather than in the
      // middle of a transfer.
      if( !localFile.Exists )
        throw new FtpIOException( "The source file does not exist." );

      m_localFile = localFile;
    }

    protected BaseStoreFileFtpCommand( Stream source )
    {
      if( source == null )
        throw new ArgumentNullException( "source" );
      if( !source.CanRead )
        throw new ArgumentException( "The source stream must be readable.", "source" );

      try
      {
        // Wrapping the stream lets ProcessData treat streams and files alike through Size and
        // OpenRead.
        m_localFile = new StreamFile( source, StreamLocalFilename );
      }
      catch( FileSystemException exc )
      {
        throw new FtpIOException( "The source stream is invalid.", exc );
      }
      catch( Exception exc )
      {
        throw new FtpInternalException( "Unexpected error while processing source stream.", exc );
      }
    }

    protected BaseStoreFileFtpCommand( string localFilename )
    {
      if( localFilename == null )
        throw new ArgumentNullException( "localFilename" );
      if( localFilename.Length == 0 )
        throw new ArgumentException( "The localFilename cannot be empty.", "localFilename" );

      AbstractFile localFile = null;

      try
      {
        // A bad path raising FileSystemException is reported as FtpIOException; any other failure
        // becomes FtpInternalException.
        localFile = new DiskFile( localFilename );
      }
      catch( FileSystemException exc )
      {
        throw new FtpIOException( "The source filename is invalid.", exc );
      }
      catch( Exception exc )
      {
        throw new FtpInternalException( "An unexpected error occurred while processing the source filename.", exc );
      }

      if( !localFile.Exists )
        throw new FtpIOException( "The source file does not exist." );

      m_localFile = localFile;
    }

    protected BaseStoreFileFtpCommand()
    {
    }

    protected BaseStoreFileFtpCommand( BaseStoreFileFtpCommand template )
      : base( template )
    {
      m_localFile = template.m_localFile;
    }

    #endregion

    #region Properties

    /// <summary>
    /// Returns 0 when there is no source; otherwise it returns whatever the file reports, which
    /// ProcessData treats as possibly -1.
    /// </summary>
    public virtual long LocalFileSize
    {
      get
      {
        if( m_localFile == null )
          return 0;
        else
          return m_localFile.Size;
      }
    }

    public virtual string LocalFilename
    {
      get
      {
        if( m_localFile == null )
          return String.Empty;
        else
          return m_localFile.FullName;
      }
    }

    public virtual string RemoteFilename
    {
      get
      {
        return string.Empty;
      }
    }

    #endregion

    protected override void Dispose( bool disposing )
    {
      try
      {
        // Drops the reference to the source before the base cleanup, which sits in finally so it
        // runs even if this part throws.
        if( m_localFile != null )
        {
          m_localFile = null;
        }
      }
      finally
      {
        base.Dispose( disposing );
      }
    }

    /// <summary>
    /// Returns false when there is no source, meaning nothing was sent; returns true after the
    /// whole source has been copied.
    /// </summary>
    protected override bool ProcessData( Stream dataStream )
    {
      // We don't process anything by default.
      if( m_localFile == null )
        return false;

      try
      {
        Stream sourceStream = null;

        try
        {
          // Even though we transfer the reception the facility encapsulated in the TransferEnd() call
          // shouldn't be an issue here since we are in fact "sending" information from the 'client'
          // to the server.

          long fileSize = m_localFile.Size; // can be -1

          // An unknown size of -1 becomes 0, so the progress arguments start from a non-negative
          // total.
          if( fileSize == -1 )
            fileSize = 0;

          var progressArgs = new ProgressionEventArgs( fileSize );

          // Opened after the progress object exists; if anything fails, the catch below closes
          // this stream and the data stream before rethrowing.
          sourceStream = m_localFile.OpenRead();
          CopyStream( sourceStream, dataStream, progressArgs );
        }
        catch
        {
          if( sourceStream != null )
            sourceStream.Close();

          dataStream.Close();

          TransferEnd(); // Removes the connection from queue.

          throw;
        }
        finally // Frees the timeout to the master engine.
        {
          TransferEnd();
        }
      }
      catch( FtpException )
      {
        throw;
      }
      catch( IOException exc )
      {
        throw new FtpIOException( "An error occurred while sending the file to the data channel.", exc );
      }
      catch( FileSystemException exc )
      {
        throw new FtpIOException( "An error occurred while opening or reading the source file.", exc );
      }
      catch( Exception exc )
      {
        throw new FtpInternalException( "An unexpected error occurred while processing the data.", exc );
      }

      return true;
    }
  }
}
