using System;
using System.IO;
using System.Threading;

using Xceed.FileSystem;
using Xceed.Utils.Streams;

namespace Xceed.Utils.Storage
{
  /// <summary>
  /// Writes a storage anew in a temporary file and, when the write stream is closed, moves it
  /// over the matching file (retrying failed moves as configured).
  /// </summary>
  internal class CommitFile
  {
    /// <summary>
    /// retryDelay is in milliseconds, and 0 or less means no wait. numRetries of 0 or less means
    /// the first failure aborts.
    /// </summary>
    public CommitFile( AbstractFile matchingFile, AbstractFolder alternateWorkingFolder, int numRetries, int retryDelay )
    {
      if( matchingFile == null )
        throw new ArgumentNullException( "matchingFile" );

      m_matchingFile = matchingFile;
      m_alternateWorkingFolder = alternateWorkingFolder;
      m_numRetries = numRetries;
      m_retryDelay = retryDelay;
      // Matches also accepts one of these types as the direct inner exception.
      m_retryExceptions = new Type[] { typeof( IOException ), typeof( FileSystemIOException ), typeof( UnauthorizedAccessException ) };
    }

    public AbstractFile MatchingFile
    {
      get
      {
        return m_matchingFile;
      }
    }

    /// <summary>
    /// Where the temporary file goes; the folder of the matching file when none is given.
    /// </summary>
    public AbstractFolder AlternateWorkingFolder
    {
      get
      {
        if( m_alternateWorkingFolder != null )
          return m_alternateWorkingFolder;

        return m_matchingFile.ParentFolder;
      }
    }

    public AbstractFile WritingFile
    {
      get
      {
        return m_writingFile;
      }
      protected set
      {
        m_writingFile = value;
      }
    }

    protected int NumRetriesInternal
    {
      get
      {
        return m_numRetries;
      }
    }

    protected int RetryDelayInternal
    {
      get
      {
        return m_retryDelay;
      }
    }

    protected Type[] RetryExceptionsInternal
    {
      get
      {
        return m_retryExceptions;
      }
    }

    protected object BatchUpdateable
    {
      get
      {
        return m_batchUpdateable;
      }
    }

    public Stream OpenWrite( FileSystemEvents events, object userData, bool overwrite, FileShare share, FileOptions fileOptions )
    {
      // Only one write stream at a time. Closing it clears m_writeStream, and the next OpenWrite
      // then makes a new temporary file.
      if( m_writeStream != null )
        throw new FileSystemInternalException( "The commit file is already open for writing." );

      m_writeStream = new CommitStream( this, this.DoAddWriteReference() );

      return m_writeStream;
    }

    protected void SetBatchUpdateable( object batchUpdateable )
    {
      m_batchUpdateable = batchUpdateable;
    }

    /// <summary>
    /// Opens the temporary file.
    /// </summary>
    protected virtual Stream DoAddWriteReference()
    {
      // Each call creates a new temporary file and replaces the reference to the previous one.
      m_writingFile = this.AlternateWorkingFolder.CreateTempFile();

      // FileShare.None keeps anyone else from opening the temporary file while it is written.
      return m_writingFile.OpenWrite( true, FileShare.None );
    }

    /// <summary>
    /// Replaces the matching file with the temporary one.
    /// </summary>
    protected virtual void DoReleaseWriteReference()
    {
      // autoRetry goes to MoveTo as its user data, which OnItemException reads back from
      // e.UserData. The retry count starts afresh for each commit.
      FileSystemEvents events = ItemExceptionAutoRetry.SubscribeToEvents();
      ItemExceptionAutoRetry autoRetry = new ItemExceptionAutoRetry( m_numRetries, m_retryDelay, m_retryExceptions );

      try
      {
        // The true makes the move overwrite the matching file.
        m_writingFile.MoveTo( events, autoRetry, m_matchingFile, true );
      }
      catch( CommitFileException )
      {
        // A CommitFileException set by OnItemException is rethrown as is, so it is not wrapped
        // twice.
        throw;
      }
      catch( Exception ex )
      {
        // The temporary file is left where it is and named in the message, so the written data
        // stays reachable.
        throw new CommitFileException( "The updated storage could not replace '" + m_matchingFile.FullName + "'; it is kept in '" + m_writingFile.FullName + "'.", m_matchingFile, ex );
      }
    }

    private void OnWriteStreamClosed()
    {
      // m_writeStream is cleared before the commit, so OpenWrite is allowed again even when the
      // commit throws.
      m_writeStream = null;
      this.DoReleaseWriteReference();
    }

    /// <summary>
    /// Retries the items that fail with one of the given exception types, a given number of
    /// times, waiting between tries.
    /// </summary>
    internal class ItemExceptionAutoRetry
    {
      public ItemExceptionAutoRetry( int numRetries, int retryDelay, Type[] exceptions )
      {
        m_retriesLeft = numRetries;
        m_retryDelay = retryDelay;
        m_exceptions = exceptions;
      }

      public static FileSystemEvents SubscribeToEvents()
      {
        FileSystemEvents events = new FileSystemEvents();
        events.ItemException += new ItemExceptionEventHandler( ItemExceptionAutoRetry.OnItemException );
        return events;
      }

      private static void OnItemException( object sender, ItemExceptionEventArgs e )
      {
        ItemExceptionAutoRetry autoRetry = e.UserData as ItemExceptionAutoRetry;

        // A failure that is not retried makes the commit fail with a CommitFileException.
        if( ( autoRetry == null ) || ( autoRetry.m_retriesLeft <= 0 ) || !autoRetry.Matches( e.Exception ) )
        {
          if( !( e.Exception is CommitFileException ) )
            e.Exception = new CommitFileException( "The commit could not be completed: " + e.Exception.Message, e.CurrentItem, e.Exception );

          e.Action = ItemExceptionAction.Abort;
          return;
        }

        // The count is shared by every failing item of one move. With numRetries 2, the third
        // failure anywhere in the move aborts.
        autoRetry.m_retriesLeft--;

        // Sleep blocks the thread running the move.
        if( autoRetry.m_retryDelay > 0 )
          Thread.Sleep( autoRetry.m_retryDelay );

        e.Action = ItemExceptionAction.Retry;
      }

      private bool Matches( Exception exception )
      {
        if( ( exception == null ) || ( m_exceptions == null ) )
          return false;

        foreach( Type type in m_exceptions )
        {
          // Only one level of InnerException is looked at.
          if( type.IsInstanceOfType( exception ) || ( ( exception.InnerException != null ) && type.IsInstanceOfType( exception.InnerException ) ) )
            return true;
        }

        return false;
      }

      private int m_retriesLeft;
      private int m_retryDelay;
      private Type[] m_exceptions;
    }

    /// <summary>
    /// Closing it closes the temporary file and commits.
    /// </summary>
    private sealed class CommitStream : Stream, IPassThroughStream
    {
      public CommitStream( CommitFile owner, Stream inner )
      {
        m_owner = owner;
        m_inner = inner;
      }

      public Stream InnerStream
      {
        get
        {
          return m_inner;
        }
      }

      public override bool CanRead { get { return m_inner.CanRead; } }
      public override bool CanSeek { get { return m_inner.CanSeek; } }
      public override bool CanWrite { get { return m_inner.CanWrite; } }
      public override long Length { get { return m_inner.Length; } }

      public override long Position
      {
        get { return m_inner.Position; }
        set { m_inner.Position = value; }
      }

      public override void Flush()
      {
        m_inner.Flush();
      }

      public override int Read( byte[] buffer, int offset, int count )
      {
        return m_inner.Read( buffer, offset, count );
      }

      public override long Seek( long offset, SeekOrigin origin )
      {
        return m_inner.Seek( offset, origin );
      }

      public override void SetLength( long value )
      {
        m_inner.SetLength( value );
      }

      public override void Write( byte[] buffer, int offset, int count )
      {
        m_inner.Write( buffer, offset, count );
      }

      protected override void Dispose( bool disposing )
      {
        // m_closed makes a second Close or Dispose do nothing, so the commit runs once.
        if( disposing && !m_closed )
        {
          m_closed = true;

          try
          {
            m_inner.Close();
          }
          finally
          {
            // The commit runs even when closing the temporary file throws. If both throw, the
            // commit's exception is the one that propagates.
            m_owner.OnWriteStreamClosed();
          }
        }

        base.Dispose( disposing );
      }

      private CommitFile m_owner;
      private Stream m_inner;
      private bool m_closed;
    }

    private AbstractFile m_matchingFile;
    private AbstractFolder m_alternateWorkingFolder;
    private AbstractFile m_writingFile;
    private int m_numRetries;
    private int m_retryDelay;
    private Type[] m_retryExceptions;
    private object m_batchUpdateable;
    private Stream m_writeStream;
  }

  /// <summary>
  /// A commit could not replace the storage file.
  /// </summary>
  internal class CommitFileException : FileSystemIOException
  {
    public CommitFileException( string message, FileSystemItem item, Exception inner )
      : base( message, item, inner )
    {
    }
  }

  /// <summary>
  /// Spanned-stream view of a plain (not split) write stream: it never changes disk.
  /// </summary>
  internal class ContiguousStorageStream : Stream, ISpannedStream
  {
    public ContiguousStorageStream( Stream stream )
    {
      if( stream == null )
        throw new ArgumentNullException( "stream" );

      m_inner = stream;
    }

    /// <summary>
    /// No session, no storage, and always disk 0: a single stream spans nothing.
    /// </summary>
    public FileSystemEventsSession Session { get { return null; } }
    public ISpannedStorage Storage { get { return null; } }
    public bool AllowBreak { get; set; }
    public uint DiskNumber { get { return 0; } }
    public Stream InnerStream { get { return m_inner; } }
    public bool Transient { get; set; }

    public override bool CanRead { get { return m_inner.CanRead; } }
    public override bool CanSeek { get { return m_inner.CanSeek; } }
    public override bool CanWrite { get { return m_inner.CanWrite; } }
    public override long Length { get { return m_inner.Length; } }

    public override long Position
    {
      get { return m_inner.Position; }
      set { m_inner.Position = value; }
    }

    /// <summary>
    /// The bytes go to outerStream, not to the inner stream.
    /// </summary>
    public void WriteNoBreak( Stream outerStream, byte[] buffer, int offset, int count )
    {
      outerStream.Write( buffer, offset, count );
    }

    public void Lock( long lockCount )
    {
    }

    public void ChangeDisk( uint diskNumber, DiskRequiredReason reason )
    {
      // Only disk 0 is accepted, and asking for it does nothing.
      if( diskNumber != 0 )
        throw new NotSupportedException( "A contiguous storage has no other disk." );
    }

    public override void Flush()
    {
      m_inner.Flush();
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      return m_inner.Read( buffer, offset, count );
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      return m_inner.Seek( offset, origin );
    }

    public override void SetLength( long value )
    {
      m_inner.SetLength( value );
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      m_inner.Write( buffer, offset, count );
    }

    protected override void Dispose( bool disposing )
    {
      // With Transient set, the inner stream stays open for whoever still uses it.
      if( disposing && !this.Transient )
        m_inner.Close();

      base.Dispose( disposing );
    }

    private Stream m_inner;
  }
}
