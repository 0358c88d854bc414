using System;
using System.IO;
using Xceed.Utils.Streams;

namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// RETR: copies the data channel into a local file or a stream. With no destination, nothing is
  /// copied here: the caller takes the data stream through AcquireDataStream.
  /// </summary>
  internal class RetrieveFileFtpCommand : FtpDataConsumerCommand
  {
    /// <summary>
    /// The local file is created, or opened at localFileOffset (for a resumed download) when the
    /// offset is above zero.
    /// </summary>
    public RetrieveFileFtpCommand( string remoteFilename, string localFilename, long localFileOffset, long expectedSize )
      : this( remoteFilename )
    {
      if( localFilename == null )
        throw new ArgumentNullException( "localFilename" );

      if( localFilename.Length == 0 )
        throw new ArgumentException( "The local filename cannot be empty.", "localFilename" );

      if( localFileOffset < 0 )
        throw new ArgumentOutOfRangeException( "localFileOffset", localFileOffset, "The offset cannot be negative." );

      // A negative expectedSize means the size is unknown; it only seeds the progress total.
      m_localFilename = localFilename;
      m_localFileOffset = localFileOffset;
      m_expectedSize = expectedSize;
    }

    /// <summary>
    /// The destination stream is written to but not closed.
    /// </summary>
    public RetrieveFileFtpCommand( string remoteFilename, Stream destination, long expectedSize )
      : this( remoteFilename )
    {
      if( destination == null )
        throw new ArgumentNullException( "destination" );

      if( !destination.CanWrite )
        throw new ArgumentException( "The destination stream must be writable.", "destination" );

      m_destination = destination;
      m_expectedSize = expectedSize;
    }

    public RetrieveFileFtpCommand( string remoteFilename )
    {
      if( remoteFilename == null )
        throw new ArgumentNullException( "remoteFilename" );

      if( remoteFilename.Length == 0 )
        throw new ArgumentException( "The remote filename cannot be empty.", "remoteFilename" );

      m_remoteFilename = remoteFilename;
    }

    protected RetrieveFileFtpCommand( RetrieveFileFtpCommand template )
      : base( template )
    {
      m_remoteFilename = template.m_remoteFilename;
      m_localFilename = template.m_localFilename;
      m_localFileOffset = template.m_localFileOffset;
      // The destination stream is shared with the template, not copied.
      m_destination = template.m_destination;
      m_expectedSize = template.m_expectedSize;
    }

    public string RemoteFilename
    {
      get
      {
        return m_remoteFilename;
      }
    }

    public string LocalFilename
    {
      get
      {
        // Empty rather than null when the command writes to a stream or hands the data to the
        // caller.
        return ( m_localFilename == null ) ? string.Empty : m_localFilename;
      }
    }

    public override BaseFtpCommand GetCopy()
    {
      return new RetrieveFileFtpCommand( this );
    }

    public override string ToString()
    {
      return "RETR " + m_remoteFilename;
    }

    /// <summary>
    /// Returns true when the data was copied here, false when the caller takes the data stream
    /// instead.
    /// </summary>
    protected override bool ProcessData( Stream dataStream )
    {
      Stream destination = null;

      try
      {
        if( m_localFilename != null )
        {
          // FileShare.Read lets other readers open the partial file while the download runs.
          FileStream file = new FileStream( m_localFilename, ( m_localFileOffset > 0 ) ? FileMode.OpenOrCreate : FileMode.Create, FileAccess.Write, FileShare.Read );

          // A resumed download keeps the existing bytes up to the offset and cuts the file there,
          // so bytes past the offset from an older copy never survive; without an offset the file
          // is replaced.
          if( m_localFileOffset > 0 )
          {
            file.SetLength( m_localFileOffset );
            file.Seek( m_localFileOffset, SeekOrigin.Begin );
          }

          destination = file;
        }
        else if( m_destination != null )
        {
          // CopyStream closes its destination; the caller's stream stays open.
          NotifyStream transient = new NotifyStream( m_destination, null );
          transient.Transient = true;
          destination = transient;
        }
        else
        {
          // The caller reads the data through AcquireDataStream.
          return false;
        }
      }
      catch( Exception exception )
      {
        // Opening the destination failed, so CopyStream will not run to close the data connection
        // and end the transfer; both are done here.
        dataStream.Close();
        this.TransferEnd();

        // Only file-opening errors become FtpIOException; anything else propagates unchanged.
        if( exception is IOException || exception is UnauthorizedAccessException )
          throw new FtpIOException( "An error occurred while opening the destination file.", exception );

        throw;
      }

      try
      {
        // An unknown size (-1) is reported as a total of 0.
        ProgressionEventArgs progression = new ProgressionEventArgs( ( m_expectedSize < 0 ) ? 0 : m_expectedSize );
        this.CopyStream( dataStream, destination, progression );
      }
      finally
      {
        // TransferEnd runs even when the copy fails, so the command always finishes its transfer.
        this.TransferEnd();
      }

      return true;
    }

    private string m_remoteFilename;
    private string m_localFilename;
    private long m_localFileOffset;
    private Stream m_destination;
    private long m_expectedSize = -1;
  }
}
