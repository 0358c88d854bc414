using System;

namespace Xceed.FileSystem
{
  public delegate void ScanningFolderEventHandler( object sender, ScanningFolderEventArgs e );

  public delegate void ItemProcessingEventHandler( object sender, ItemProcessingEventArgs e );

  public delegate void ItemProgressionEventHandler( object sender, ItemProgressionEventArgs e );

  public delegate void ByteProgressionEventHandler( object sender, ByteProgressionEventArgs e );

  public delegate void ItemExceptionEventHandler( object sender, ItemExceptionEventArgs e );

  public delegate void PathExceptionEventHandler( object sender, PathExceptionEventArgs e );

  /// <summary>
  /// What an operation does after an item exception: Abort (the default) stops the operation and
  /// throws the exception, Retry redoes the operation on the item, Ignore skips the item and goes
  /// on. The callers of the different code generations test the stop under the names Abort,
  /// Cancel and Throw: they are one answer.
  /// </summary>
  public enum ItemExceptionAction
  {
    Abort = 0,
    Retry = 1,
    Ignore = 2,
    Cancel = Abort,
    Throw = Abort
  }

  /// <summary>
  /// A processed/total counter; the session shares one instance with the args of its events, so
  /// handlers see the counts as they grow.
  /// </summary>
  public class ProgressionInfo
  {
    public ProgressionInfo()
    {
    }

    public long Total
    {
      get { return m_total; }
      set { m_total = value; }
    }

    public long Processed
    {
      get { return m_processed; }
      set { m_processed = value; }
    }

    /// <summary>
    /// Processed as a percentage of Total, 0 to 100; 0 while Total is 0.
    /// </summary>
    public int Percent
    {
      get
      {
        if( m_total <= 0 )
          return 0;

        if( m_processed >= m_total )
          return 100;

        return ( int )( ( m_processed * 100 ) / m_total );
      }
    }

    public void IncrementProcessed( long increment )
    {
      System.Threading.Interlocked.Add( ref m_processed, increment );
    }

    private long m_total;
    private long m_processed;
  }

  /// <summary>
  /// Base of the file system events' args: the item being processed, its target and the user
  /// data of the operation (a handler may replace it for the following events).
  /// </summary>
  public class FileSystemEventArgs : EventArgs
  {
    protected FileSystemEventArgs()
    {
    }

    public FileSystemItem CurrentItem
    {
      get { return m_currentItem; }
      set { m_currentItem = value; }
    }

    public FileSystemItem TargetItem
    {
      get { return m_targetItem; }
      set { m_targetItem = value; }
    }

    public object UserData
    {
      get { return m_userData; }
      set { m_userData = value; }
    }

    private FileSystemItem m_currentItem;
    private FileSystemItem m_targetItem;
    private object m_userData;
  }

  public class ScanningFolderEventArgs : FileSystemEventArgs
  {
    public ScanningFolderEventArgs()
    {
    }
  }

  public class ItemProcessingEventArgs : FileSystemEventArgs
  {
    public ItemProcessingEventArgs()
    {
    }

    /// <summary>
    /// Set by a handler of AddingItemToProcess to leave the item out of the operation.
    /// </summary>
    public bool Excluded
    {
      get { return m_excluded; }
      set { m_excluded = value; }
    }

    private bool m_excluded;
  }

  public class ItemProgressionEventArgs : FileSystemEventArgs
  {
    public ItemProgressionEventArgs( ProgressionInfo allItems )
    {
      m_allItems = allItems;
    }

    public ProgressionInfo AllItems
    {
      get { return m_allItems; }
    }

    private ProgressionInfo m_allItems;
  }

  public class ByteProgressionEventArgs : FileSystemEventArgs
  {
    public ByteProgressionEventArgs( ProgressionInfo currentFileBytes, ProgressionInfo allFilesBytes )
    {
      m_currentFileBytes = currentFileBytes;
      m_allFilesBytes = allFilesBytes;
    }

    public ProgressionInfo CurrentFileBytes
    {
      get { return m_currentFileBytes; }
    }

    public ProgressionInfo AllFilesBytes
    {
      get { return m_allFilesBytes; }
    }

    private ProgressionInfo m_currentFileBytes;
    private ProgressionInfo m_allFilesBytes;
  }

  public class ItemExceptionEventArgs : FileSystemEventArgs
  {
    public ItemExceptionEventArgs()
    {
    }

    public Exception Exception
    {
      get { return m_exception; }
      set { m_exception = value; }
    }

    public ItemExceptionAction Action
    {
      get { return m_action; }
      set { m_action = value; }
    }

    private Exception m_exception;
    private ItemExceptionAction m_action = ItemExceptionAction.Abort;
  }

  /// <summary>
  /// An invalid path met while building an item: a handler may correct Path and ask for a Retry.
  /// </summary>
  public class PathExceptionEventArgs : ItemExceptionEventArgs
  {
    public PathExceptionEventArgs()
    {
    }

    public string Path
    {
      get { return m_path; }
      set { m_path = value; }
    }

    /// <summary>
    /// The type of item being built from the path (e.g. DiskFile).
    /// </summary>
    public Type FileSystemType
    {
      get { return m_fileSystemType; }
      set { m_fileSystemType = value; }
    }

    private string m_path;
    private Type m_fileSystemType;
  }

  [Flags]
  public enum FilterScope
  {
    File = 1,
    Folder = 2,
    Recurse = 4,
    All = File | Folder | Recurse
  }

  /// <summary>
  /// A filter's answer for an item in a given scope. Deny is the name the folder walks read for a
  /// refused descent (Recurse scope): it is the same answer as Reject.
  /// </summary>
  public enum FilterResult
  {
    NotApplicable = 0,
    Accept = 1,
    Reject = 2,
    Deny = Reject
  }

  /// <summary>
  /// Reparse point tags of a disk item; only the name-surrogate bit (junctions, symbolic links)
  /// is told apart.
  /// </summary>
  [Flags]
  public enum ReparsePointTags : uint
  {
    None = 0,
    ReparseTagNameSurrogate = 0x20000000
  }
}
