using System;
using System.IO;

namespace Xceed.FileSystem.Threading
{
  /// <summary>
  /// What a multi-thread manager does after an item failed: go on with the next item, process
  /// the item again, or throw.
  /// </summary>
  public enum MultiThreadExceptionAction
  {
    Throw = 0,
    Retry = 1,
    IgnoreAndContinue = 2
  }

  /// <summary>
  /// A unit of work a multi-thread manager runs: Setup prepares it (with the buffer stream the
  /// worker writes into), Process does the work on a worker thread, ProcessEnded releases the
  /// streams, Complete finishes it on the calling thread.
  /// </summary>
  public interface IMultiThreadItem
  {
    bool Aborted { get; set; }

    Exception Exception { get; set; }

    string DisplayName { get; }

    bool CanBeProcessed();

    void Setup( Stream bufferStream );

    void Process( out Exception exception );

    void ProcessEnded( Exception exception );

    void Complete( bool success, Exception exception );

    Stream OpenPhysicalDestination();

    MultiThreadExceptionAction OnException( Exception exception );

    void Reset();
  }

  /// <summary>
  /// Runs queued items in parallel; assigned to FileSystemEventsSession.MultiThreadManager.
  /// </summary>
  public interface IMultiThreadManager
  {
    void QueueItem( IMultiThreadItem item );

    void ProcessItems( bool wait );
  }

  /// <summary>
  /// Base of the file system's multi-thread items: one source/target pair of a copy, with its own
  /// byte progression args so that concurrent files do not share a per-file counter.
  /// </summary>
  public abstract class FileSystemMultiThreadItem : IMultiThreadItem
  {
    protected FileSystemMultiThreadItem( FileSystemEventsSession session, ItemPair itemPair, bool replaceExistingFiles )
    {
      if( session == null )
        throw new ArgumentNullException( "session" );

      if( itemPair == null )
        throw new ArgumentNullException( "itemPair" );

      m_session = session;
      m_itemPair = itemPair;
      m_replaceExistingFiles = replaceExistingFiles;
      m_byteProgressionEventArgs = session.CreateByteProgressionEventArgs();
    }

    #region Internal properties

    internal FileSystemEventsSession SessionInternal
    {
      get { return m_session; }
    }

    internal ItemPair ItemPairInternal
    {
      get { return m_itemPair; }
    }

    internal bool ReplaceExistingFilesInternal
    {
      get { return m_replaceExistingFiles; }
    }

    internal ByteProgressionEventArgs ByteProgressionEventArgsInternal
    {
      get { return m_byteProgressionEventArgs; }
    }

    #endregion

    #region IMultiThreadItem

    public bool Aborted
    {
      get { return m_aborted; }
      set { m_aborted = value; }
    }

    public Exception Exception
    {
      get { return m_exception; }
      set { m_exception = value; }
    }

    public virtual string DisplayName
    {
      get
      {
        FileSystemItem current = m_itemPair.current;
        return ( current == null ) ? string.Empty : current.FullName;
      }
    }

    public abstract bool CanBeProcessed();

    /// <summary>
    /// Announces the item to the session's events (item and byte progression), as the
    /// single-threaded copy does when it takes the next pair.
    /// </summary>
    public virtual void Setup( Stream bufferStream )
    {
      ProgressionInfo currentFileBytes = ( m_byteProgressionEventArgs == null ) ? null : m_byteProgressionEventArgs.CurrentFileBytes;

      m_session.OnProcessingNewItem( m_itemPair.current, m_itemPair.target, m_itemPair.current is AbstractFile, m_byteProgressionEventArgs, currentFileBytes );
    }

    public abstract void Process( out Exception exception );

    public abstract void ProcessEnded( Exception exception );

    public virtual void Complete( bool success, Exception exception )
    {
      if( success )
        m_session.OnItemCompleted( m_itemPair.current, m_itemPair.target );
    }

    public abstract Stream OpenPhysicalDestination();

    /// <summary>
    /// Asks the session's ItemException handlers what to do; Abort (the default) throws.
    /// </summary>
    public virtual MultiThreadExceptionAction OnException( Exception exception )
    {
      ItemExceptionAction action = m_session.OnException( exception, m_itemPair.current, m_itemPair.target );

      switch( action )
      {
        case ItemExceptionAction.Retry:
          return MultiThreadExceptionAction.Retry;

        case ItemExceptionAction.Ignore:
          return MultiThreadExceptionAction.IgnoreAndContinue;

        default:
          return MultiThreadExceptionAction.Throw;
      }
    }

    public virtual void Reset()
    {
      m_aborted = false;
      m_exception = null;
    }

    #endregion

    private FileSystemEventsSession m_session;
    private ItemPair m_itemPair;
    private bool m_replaceExistingFiles;
    private ByteProgressionEventArgs m_byteProgressionEventArgs;
    private bool m_aborted; // = false
    private Exception m_exception; // = null
  }
}
