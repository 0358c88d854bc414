using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

using Xceed.FileSystem;

namespace Xceed.Utils.Storage
{
  /// <summary>
  /// Owns everything known about one archive file: its main storage (and through it the slave and
  /// prefix storages), one item handler per full name organised as a tree, and a reference count.
  /// Changes are only marked while references are held; when the last reference is released, a
  /// pending update is committed to the storage.
  /// </summary>
  internal abstract class StorageHandler
  {
    #region Constructors

    protected StorageHandler( AbstractFile mainFile )
    {
      if( mainFile == null )
        throw new ArgumentNullException( "mainFile" );

      m_mainFile = mainFile;
      m_itemHandlers = new Dictionary<string, StorageItemHandler>( StringComparer.OrdinalIgnoreCase );
    }

    #endregion

    #region Public Properties

    public AbstractFile MainFile
    {
      get
      {
        return m_mainFile;
      }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "MainFile" );

        m_mainFile = value;
      }
    }

    public Storage MainStorage
    {
      get
      {
        return m_mainStorage;
      }
    }

    /// <summary>
    /// Every item handler known, existing or not, the root included.
    /// </summary>
    public IEnumerable<StorageItemHandler> ItemHandlers
    {
      get
      {
        lock( m_lock )
        {
          return new List<StorageItemHandler>( m_itemHandlers.Values );
        }
      }
    }

    public int ReferenceCount
    {
      get
      {
        return m_referenceCount;
      }
    }

    public AbstractFolder TempFolder
    {
      get
      {
        if( m_tempFolder != null )
          return m_tempFolder;

        return StorageHandler.DefaultTempFolder;
      }
      set
      {
        m_tempFolder = value;
      }
    }

    public static AbstractFolder DefaultTempFolder
    {
      get
      {
        AbstractFolder folder = mg_defaultTempFolder;

        if( folder == null )
          folder = new DiskFolder( System.IO.Path.GetTempPath() );

        return folder;
      }
      set
      {
        mg_defaultTempFolder = value;
      }
    }

    public virtual ulong SplitSize
    {
      get
      {
        return 0;
      }
      set
      {
        throw new NotSupportedException( "This storage cannot be split." );
      }
    }

    public virtual bool AllowSpanning
    {
      get
      {
        return false;
      }
      set
      {
        throw new NotSupportedException( "This storage cannot be spanned." );
      }
    }

    public virtual bool IsSplittingOrSpanning
    {
      get
      {
        return false;
      }
      set
      {
      }
    }

    public virtual bool IsSplitOrSpanned
    {
      get
      {
        return false;
      }
      set
      {
      }
    }

    public virtual uint LastDiskNumber
    {
      get
      {
        return Storage.UnknownDiskNumberIndicator;
      }
    }

    public virtual bool CanSplit
    {
      get
      {
        return false;
      }
    }

    #endregion

    #region References

    public void AddReference()
    {
      this.AddReference( null );
    }

    public void AddReference( FileSystemEventsSession session )
    {
      bool first;

      lock( m_lock )
      {
        first = ( m_referenceCount == 0 );
        m_referenceCount++;
      }

      if( first )
        this.OnFirstReference( session );
    }

    public void ReleaseReference()
    {
      this.ReleaseReference( null );
    }

    /// <summary>
    /// The last release commits a pending update with the given session (an empty one when
    /// null), then lets the storages drop their cached streams.
    /// </summary>
    public void ReleaseReference( FileSystemEventsSession session )
    {
      lock( m_lock )
      {
        if( m_referenceCount == 0 )
          throw new FileSystemInternalException( "Invalid storage reference count." );

        if( m_referenceCount > 1 )
        {
          m_referenceCount--;
          return;
        }
      }

      // Last reference: it is held until the commit is done, so that the storage calls made while
      // updating do not come back here.
      try
      {
        if( session == null )
          session = FileSystemEvents.Empty.CreateSession( this, null );

        this.OnFinalRelease( session );

        Storage storage = m_mainStorage;

        if( ( storage != null ) && m_requiresUpdate )
        {
          m_requiresUpdate = false;

          // The cached read stream would keep the storage file from being replaced by a commit.
          storage.FinalRelease();

          try
          {
            storage.Update( session );
          }
          finally
          {
            storage.CleanUpSlaveStorages();
          }
        }

        if( storage != null )
          storage.FinalRelease();
      }
      finally
      {
        lock( m_lock )
        {
          m_referenceCount--;
        }

        this.OnFinalReleaseCompleted( session );
      }
    }

    public IDisposable AcquireLockToken()
    {
      return new LockToken( m_lock );
    }

    #endregion

    #region Items

    /// <summary>
    /// Returns the handler of a full name, creating it (existing or not, as asked) with its parent
    /// folders when it is not known yet.
    /// </summary>
    public StorageItemHandler GetItem( string fullName, bool exists )
    {
      if( fullName == null )
        throw new ArgumentNullException( "fullName" );

      lock( m_lock )
      {
        StorageItemHandler itemHandler;

        if( m_itemHandlers.TryGetValue( fullName, out itemHandler ) )
        {
          if( exists && !itemHandler.Exists )
            itemHandler = this.ReplaceItemHandler( itemHandler, this.CreateItemHandler( fullName, true ) );

          return itemHandler;
        }

        if( fullName == Xceed.Utils.Paths.Path.DirectorySeparatorString )
          itemHandler = this.CreateRootItemHandler();
        else
          itemHandler = this.CreateItemHandler( fullName, exists );

        this.RegisterItemHandler( itemHandler );

        return itemHandler;
      }
    }

    /// <summary>
    /// The known handler of a full name, or null.
    /// </summary>
    public StorageItemHandler GetExistingItem( string fullName )
    {
      lock( m_lock )
      {
        StorageItemHandler itemHandler;

        if( m_itemHandlers.TryGetValue( fullName, out itemHandler ) )
          return itemHandler;

        return null;
      }
    }

    /// <summary>
    /// Registers an item read from a storage. A handler already known under the same name gives
    /// its children to the new one.
    /// </summary>
    public void AddItem( StorageItem item, out StorageItemHandler itemHandler )
    {
      if( item == null )
        throw new ArgumentNullException( "item" );

      lock( m_lock )
      {
        StorageItemHandler newHandler = this.CreateItemHandler( item );
        StorageItemHandler current;

        if( m_itemHandlers.TryGetValue( newHandler.FullName, out current ) )
          itemHandler = this.ReplaceItemHandler( current, newHandler );
        else
        {
          this.RegisterItemHandler( newHandler );
          itemHandler = newHandler;
        }
      }
    }

    public virtual void RenameItem( StorageItemHandler itemHandler, string currentFullName, string newFullName )
    {
      lock( m_lock )
      {
        StorageItemHandler registered;

        if( m_itemHandlers.TryGetValue( currentFullName, out registered ) && ( registered == itemHandler ) )
          m_itemHandlers.Remove( currentFullName );

        StorageItemHandler existing;

        if( m_itemHandlers.TryGetValue( newFullName, out existing ) && ( existing != itemHandler ) )
        {
          if( existing.Exists )
            throw new ItemAlreadyExistsException( "An item named '" + newFullName + "' already exists.", null );
        }

        m_itemHandlers[ newFullName ] = itemHandler;
      }
    }

    public bool NewFileNameUnique( string fullName )
    {
      lock( m_lock )
      {
        StorageItemHandler itemHandler;

        if( m_itemHandlers.TryGetValue( fullName, out itemHandler ) )
          return !itemHandler.Exists;

        return true;
      }
    }

    public Storage FindStorageForUpdate( StorageItem item )
    {
      if( m_mainStorage == null )
        m_mainStorage = this.CreateStorage( m_mainFile );

      return m_mainStorage;
    }

    #endregion

    #region Update

    public virtual void RequiresUpdate()
    {
      m_requiresUpdate = true;
    }

    /// <summary>
    /// A batch holds a reference, so nothing is committed before the matching EndUpdate.
    /// </summary>
    public virtual void BeginUpdate( FileSystemEventsSession session )
    {
      this.AddReference( session );
    }

    public virtual void EndUpdate( FileSystemEventsSession session )
    {
      this.ReleaseReference( session );
    }

    /// <summary>
    /// Forgets every item and reads the main file again.
    /// </summary>
    public void Refresh( FileSystemEventsSession session )
    {
      this.AddReference( session );

      try
      {
        this.ResetContents();

        m_mainStorage = this.CreateStorage( m_mainFile );
        this.GetItem( Xceed.Utils.Paths.Path.DirectorySeparatorString, true );

        if( m_mainFile.Exists && ( m_mainFile.Size != 0 ) )
        {
          Stream stream = m_mainStorage.OnOpenReadOpenStorageFile();

          try
          {
            stream = this.CreateNewStorageStream( session, m_mainStorage, stream, false );
            stream = this.OnPreparingRefreshStream( session, FileShare.Read, stream );

            m_mainStorage.ReadItems( session, stream );
          }
          finally
          {
            stream.Close();
          }
        }
      }
      finally
      {
        this.ReleaseReference( session );
      }
    }

    protected virtual void ResetContents()
    {
      lock( m_lock )
      {
        Storage storage = m_mainStorage;

        if( storage != null )
        {
          storage.PreventStreams( null );
          storage.CleanUpSlaveStorages();
        }

        m_mainStorage = null;
        m_requiresUpdate = false;
        m_itemHandlers.Clear();
      }
    }

    #endregion

    #region Factories

    public virtual CommitFile CreateNewCommitFile( AbstractFile matchingFile, AbstractFolder alternateWorkingFolder )
    {
      return new CommitFile( matchingFile, alternateWorkingFolder, 0, 0 );
    }

    public virtual CommitFile CreateNewCommitFile( FileSystemEventsSession session, ISpannedStorage storage, uint diskNumber, AbstractFolder alternateWorkingFolder )
    {
      return new SpannedCommitFile( session, storage, diskNumber, alternateWorkingFolder, 0, 0 );
    }

    public virtual Storage CreateNewPrefixStorage()
    {
      return this.CreateNewStorage();
    }

    /// <summary>
    /// A slave storage in a new temporary file.
    /// </summary>
    public virtual Storage CreateNewStorage()
    {
      return this.CreateStorage( this.TempFolder.CreateTempFile() );
    }

    public virtual Stream CreateNewStorageStream( FileSystemEventsSession session, ISpannedStorage storage, Stream innerStream, bool writing )
    {
      return new StorageStream( session, storage, innerStream, writing );
    }

    protected abstract Storage CreateStorage( AbstractFile file );

    protected abstract StorageItemHandler CreateItemHandler( StorageItem item );

    protected abstract StorageItemHandler CreateItemHandler( string fullName, bool exists );

    protected abstract StorageItemHandler CreateRootItemHandler();

    #endregion

    #region Hooks

    protected virtual Stream OnPreparingRefreshStream( FileSystemEventsSession session, FileShare share, Stream stream )
    {
      return stream;
    }

    protected virtual void OnFirstReference( FileSystemEventsSession session )
    {
    }

    protected virtual void OnFinalRelease( FileSystemEventsSession session )
    {
    }

    protected virtual void OnFinalReleaseCompleted( FileSystemEventsSession session )
    {
    }

    #endregion

    #region Private Methods

    private void RegisterItemHandler( StorageItemHandler itemHandler )
    {
      m_itemHandlers[ itemHandler.FullName ] = itemHandler;

      if( !itemHandler.IsRootFolder )
      {
        StorageItemHandler parent = this.GetItem( itemHandler.ParentFullName, itemHandler.Exists );
        parent.AddChild( itemHandler );
      }
    }

    /// <summary>
    /// Puts a new handler in the place of a known one: it takes over the children and the place in
    /// the parent.
    /// </summary>
    private StorageItemHandler ReplaceItemHandler( StorageItemHandler current, StorageItemHandler replacement )
    {
      replacement.ReplaceChildren( current );
      this.RegisterItemHandler( replacement );

      return replacement;
    }

    #endregion

    #region Nested Types

    private sealed class LockToken : IDisposable
    {
      public LockToken( object syncRoot )
      {
        m_syncRoot = syncRoot;
        Monitor.Enter( m_syncRoot );
      }

      public void Dispose()
      {
        object syncRoot = Interlocked.Exchange( ref m_syncRoot, null );

        if( syncRoot != null )
          Monitor.Exit( syncRoot );
      }

      private object m_syncRoot;
    }

    #endregion

    #region Private Fields

    private static AbstractFolder mg_defaultTempFolder;

    private readonly object m_lock = new object();
    private AbstractFile m_mainFile;
    private Storage m_mainStorage;
    private AbstractFolder m_tempFolder;
    private Dictionary<string, StorageItemHandler> m_itemHandlers;
    private int m_referenceCount;
    private bool m_requiresUpdate;

    #endregion
  }
}
