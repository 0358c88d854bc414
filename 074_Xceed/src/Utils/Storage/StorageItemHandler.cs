/*
 * Tracks one stored item, a file or a folder, inside a storage tree: whether it exists, its
 * children keyed by full name, and how it changes over its life. Create, Delete and RenameTo hold
 * a handler reference while they work, and each ends with RequiresUpdate, which sets the item's
 * state and passes the item to its Storage. Opening for read or write follows a fixed sequence.
 * The parameters are checked, a virtual hook runs, a storage stream is obtained and wrapped, a
 * subclass may wrap it again, and a final hook runs. Write streams are returned inside a
 * NotifyStream whose close event disposes the storage stream and clears the single-writer flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;

using Xceed.FileSystem;
using Xceed.Utils.Paths;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Streams;

namespace Xceed.Utils.Storage
{
  internal abstract class StorageItemHandler
  {
    /// <summary>
    /// Carries the streams a write was opened with to the close handler as NotifyStream user data,
    /// so the storage stream can be disposed when the write stream closes.
    /// </summary>
    protected class NotifyStreamWriteContext
    {
      public Stream StorageStream;
      public bool OpenPhysicalMediaOnly;
      public Stream OutputStream;
    };

    /// <summary>
    /// Wraps an item that is already stored, so the handler starts out existing.
    /// </summary>
    protected StorageItemHandler( StorageHandler handler, StorageItem item )
    {
      if( handler == null )
        throw new ArgumentNullException( "handler" );

      if( item == null )
        throw new ArgumentNullException( "item" );

      m_handler = handler;
      m_item = item;
      m_exists = true;
    }

    /// <summary>
    /// Leaves m_item for a subclass to assign; FullName, Name, Persistent and StorageOffset all
    /// dereference it.
    /// </summary>
    protected StorageItemHandler( StorageHandler handler, bool exists )
    {
      if( handler == null )
        throw new ArgumentNullException( "handler" );

      m_handler = handler;
      m_exists = exists;
    }

    public abstract bool IsFolder
    {
      get;
    }

    public abstract bool IsRootFolder
    {
      get;
    }

    public bool Exists
    {
      get
      {
        return m_exists;
      }
    }

    public string FullName
    {
      get
      {
        return m_item.FullName;
      }
    }

    public StorageHandler Handler
    {
      get
      {
        return m_handler;
      }
    }

    public StorageItem Item
    {
      get
      {
        return m_item;
      }
    }

    public string Name
    {
      get
      {
        // The trailing separator is trimmed first so that a folder name ending in a separator
        // yields its last segment rather than an empty string.
        return Xceed.Utils.Paths.Path.GetFileNameSimple( this.FullName.TrimEnd( Xceed.Utils.Paths.Path.DirectorySeparatorChar ) );
      }
    }

    public virtual string ParentFullName
    {
      get
      {
        return StorageItemHandler.GetParentFullName( this.FullName );
      }
    }

    public bool Persistent
    {
      get
      {
        // An item counts as persistent once its location refers to a storage.
        return this.Item.Location.Storage != null;
      }
    }

    public long StorageOffset
    {
      get
      {
        return m_item.Location.Offset;
      }
    }

    /// <summary>
    /// The result always ends in exactly one separator. With / as the separator, "/a/b/" becomes
    /// "/a/b", its directory part becomes "/a", and the result is "/a/".
    /// </summary>
    public static string GetParentFullName( string fullName )
    {
      return Xceed.Utils.Paths.Path.GetDirectoryNameSimple( fullName.TrimEnd( Xceed.Utils.Paths.Path.DirectorySeparatorChar ) ).TrimEnd( Xceed.Utils.Paths.Path.DirectorySeparatorChar ) + Xceed.Utils.Paths.Path.DirectorySeparatorString;
    }

    /// <summary>
    /// Adding a name that is already present replaces the old entry. If the old entry was stored,
    /// its item is marked Discarded so the storage drops it. Names compare case-insensitively.
    /// </summary>
    public void AddChild( StorageItemHandler child )
    {
      string fullName = child.FullName;

      if( m_children.ContainsKey( fullName ) )
      {
        StorageItemHandler duplicate = m_children[ fullName ];

        if( duplicate.Persistent )
          duplicate.Item.State = StorageItemState.Discarded;

        m_children.Remove( fullName );
      }

      m_children.Add( fullName, child );
    }

    /// <summary>
    /// Appends to the caller's list without clearing it, in the dictionary's sorted key order. When
    /// onlyExisting is true, deleted children are skipped.
    /// </summary>
    public void GetChildItems( List<StorageItemHandler> childItems, bool onlyExisting )
    {
      foreach( StorageItemHandler child in m_children.Values )
      {
        if( ( !onlyExisting ) || child.Exists )
          childItems.Add( child );
      }
    }

    public void Create()
    {
      if( this.Exists )
        throw new FileSystemInternalException( "Trying to create an already existing item." );

      this.Handler.AddReference();

      try
      {
        // The flag is set before OnCreated so that the hook and RequiresUpdate see the item as
        // existing. The catch block resets it if either call throws.
        m_exists = true;

        this.OnCreated( false );

        this.RequiresUpdate();
      }
      catch
      {
        m_exists = false;
        throw;
      }
      finally
      {
        this.Handler.ReleaseReference();
      }
    }

    public void Delete()
    {
      if( !this.Exists )
        throw new FileSystemInternalException( "Trying to delete a non-existing item." );

      this.Handler.AddReference();

      try
      {
        // Cleared first so that RequiresUpdate sees a non-persistent item under the default
        // IsPersistent. If the item was stored, it is then marked Discarded.
        m_exists = false;

        this.OnDeleted();

        this.RequiresUpdate();
      }
      finally
      {
        this.Handler.ReleaseReference();
      }
    }

    /// <summary>
    /// Changes only the item's name. The handler's index, the parent's children and any descendants
    /// are left as they are, unlike RenameTo.
    /// </summary>
    public void ForceFullName( string fullName )
    {
      this.Item.FullName = fullName;
    }

    /// <summary>
    /// Produces names of the form base{N} followed by the original extension. N starts at 2 and
    /// keeps rising across calls because the state lives in fields. For "report" plus extension E,
    /// the first call yields "report{2}E" and the next yields "report{3}E".
    /// </summary>
    public string GetNextUniqueFullName()
    {
      if( m_duplicateIndex == 0 )
      {
        string currentFullName = this.FullName;
        string currentName = this.Name;

        int slashIndex = currentFullName.LastIndexOf( System.IO.Path.DirectorySeparatorChar );

        // The directory part keeps its trailing separator, so the path plus a name forms a full
        // name.
        m_duplicatePath = currentFullName.Substring( 0, slashIndex + 1 );

        string extensionlessName = Xceed.Utils.Paths.Path.GetFileNameWithoutExtensionSimple( currentName );
        string originalExtension = Xceed.Utils.Paths.Path.GetExtensionSimple( currentName );

        m_duplicateName = extensionlessName;
        m_duplicateExtension = "{{{0}}}" + originalExtension;
        m_duplicateIndex = 2;
      }

      while( true )
      {
        // Each pass of the outer loop uses up one index. A taken name breaks out of the inner loop
        // so the next index is tried.
        string index = string.Format( m_duplicateExtension, m_duplicateIndex++ );

        while( true )
        {
          string name = m_duplicateName + index;

          if( !this.Handler.NewFileNameUnique( m_duplicatePath + name ) )
            break;

          // If the name is too long, the base loses one character and the same index is retried.
          // The shortened base persists for later calls.
          if( !this.FullNameTooLong( m_duplicatePath, name ) )
            return m_duplicatePath + name;

          // Gives up only when the base is already empty and the name is still too long.
          if( m_duplicateName.Length == 0 )
            throw new FileSystemNotSupportedException( "Duplicate filename too long.", null );

          m_duplicateName = m_duplicateName.Substring( 0, m_duplicateName.Length - 1 );
        }
      }
    }

    public Stream OpenRead( FileSystemEventsSession session, FileShare share )
    {
      return this.OpenRead( session, share, null );
    }

    public Stream OpenRead( FileSystemEventsSession session, FileShare share, object context)
    {
      return OpenRead( session, share, null, context);
    }

    public virtual Stream OpenRead( FileSystemEventsSession session, FileShare share, Stream storageStream, object context )
    {
      if( !this.Exists )
        throw new FileSystemInternalException( "Trying to open a non-existing item." );

      // A zero data size returns Stream.Null without opening storage or running any hook.
      if( this.Item.Location.DataSize == 0 )
        return Stream.Null;

      this.Handler.AddReference();

      try
      {
        // DoOpenRead is also used by OpenRepackReadStream, which skips the existence and size
        // checks and holds no handler reference.
        return DoOpenRead( session, share, storageStream, context);
      }
      finally
      {
        this.Handler.ReleaseReference();
      }
    }

    protected Stream DoOpenRead( FileSystemEventsSession session, FileShare share, Stream storageStream, object context )
    {
      StorageKey key = this.Item.Location;

      this.OnPreparingStorageOpenRead( session, share, context );

      if( storageStream == null )
      {
        storageStream = key.Storage.OpenRead( session, this.Item, context );
      }
      else
      {
        // A stream supplied by the caller is wrapped rather than used directly.
        storageStream = new TransientStream( storageStream );
      }

      try
      {
        return this.OnPreparingReadStream( session, share, storageStream, context );
      }
      catch
      {
        // If the subclass fails to wrap the stream, the stream is closed before the exception is
        // rethrown.
        storageStream.Close();
        throw;
      }
    }

    public virtual Stream OpenRepackReadStream( FileSystemEventsSession session, Stream storageStream )
    {
      return DoOpenRead( session, FileShare.Read, storageStream, null );
    }

    public Stream OpenWrite( FileSystemEventsSession session )
    {
      return this.OpenWrite( session, false );
    }

    public Stream OpenWrite( FileSystemEventsSession session, bool createWrite )
    {
      return this.OpenWrite( session, createWrite, false, null );
    }

    /// <summary>
    /// When openStorageOnly is true, the raw storage stream is returned without the single-writer
    /// check or NotifyStream wrapping. Otherwise the result is a NotifyStream.
    /// </summary>
    public virtual Stream OpenWrite( FileSystemEventsSession session, bool createWrite, bool openStorageOnly, Stream outputStream )
    {
      this.OpenWriteValidateParameters( session, createWrite, openStorageOnly, outputStream );

      this.Handler.AddReference();

      try
      {
        Stream storageStream = this.OpenWriteObtainStream( session, createWrite, openStorageOnly, outputStream );

        return this.OpenWritePrepareStream( session, createWrite, openStorageOnly, outputStream, storageStream );
      }
      finally
      {
        this.Handler.ReleaseReference();
      }
    }

    protected void OpenWriteValidateParameters( FileSystemEventsSession session, bool createWrite, bool openStorageOnly, Stream outputStream )
    {
      // A create-write needs a missing item, and any other write needs an existing one. Only one
      // non-storage write stream may be open at a time.
      if( createWrite )
      {
        if( this.Exists )
          throw new FileSystemInternalException( "Trying to create an already existing item." );
      }
      else
      {
        if( !this.Exists )
          throw new FileSystemInternalException( "Trying to open a non-existing item." );
      }

      if( !openStorageOnly )
      {
        if( m_openForWriting )
          throw new FileSystemNotSupportedException( "Cannot open this file for writing more than once.", null );
      }
    }

    // Obtains a stream used to write data to the item's portion of storage
    protected Stream OpenWriteObtainStream( FileSystemEventsSession session, bool createWrite, bool openStorageOnly, Stream outputStream )
    {
      this.OnOpeningStorageItemWriteStream( session, createWrite, openStorageOnly, outputStream );

      if( !( openStorageOnly ))
      {
        if( createWrite )
        {
          // A created item is marked existing before the storage stream is requested so that
          // RequiresUpdate treats it as persistent.
          m_exists = true;

          this.OnCreated( createWrite );
        }
      }

      Stream storageStream = outputStream;
      if( outputStream == null )
        storageStream = this.RequiresUpdate( !createWrite ).OpenWrite( session, this.Item, createWrite );

      return storageStream;
    }

    protected Stream OpenWritePrepareStream( FileSystemEventsSession session, bool createWrite, bool openStorageOnly, Stream outputStream, Stream storageStream )
    {
      Stream retval;
      if( openStorageOnly )
      {
        retval = storageStream;
      }
      else
      {
        Stream writeStream = new TransientStream( storageStream );

        // Set before the hooks run. The catch block undoes this flag and a create-write's
        // existence flag, since OpenWriteObtainStream set both.
        m_openForWriting = true;

        try
        {
          writeStream = this.OnPreparingWriteStream( session, writeStream, openStorageOnly );

          StorageItemHandler.NotifyStreamWriteContext notifyStreamWriteContext = new StorageItemHandler.NotifyStreamWriteContext();
          notifyStreamWriteContext.StorageStream = storageStream;
          notifyStreamWriteContext.OpenPhysicalMediaOnly = openStorageOnly;
          notifyStreamWriteContext.OutputStream = outputStream;

          // Writes are forwarded to OnWritingToStream. When the stream closes,
          // NotifyStream_ClosingWriteStream disposes the storage stream.
          NotifyStream notifyWriteStream = new NotifyStream( writeStream, notifyStreamWriteContext );
          notifyWriteStream.WritingToStream += new WritingToStreamEventHandler( this.NotifyStream_WritingToStream );
          notifyWriteStream.ClosingStream += new ClosingStreamEventHandler( this.NotifyStream_ClosingWriteStream );

          retval = notifyWriteStream;
        }
        catch
        {
          // Only a storage stream opened here is closed. One supplied by the caller stays open.
          if( ( outputStream == null ) && ( storageStream != null ) )
            storageStream.Close();

          m_openForWriting = false;
          if( createWrite )
            m_exists = false;

          throw;
        }
      }

      // The final hook runs for both the storage-only result and the notify-wrapped result.
      retval = this.OnStorageItemWriteStreamOpened( session, createWrite, openStorageOnly, retval );

      return retval;
    }

    /// <summary>
    /// A repack write is split into two calls. This one checks the parameters and obtains the
    /// stream, and PrepareRepackWriteStream later wraps a stream. Neither call holds a handler
    /// reference.
    /// </summary>
    public virtual Stream OpenRepackWriteStream( FileSystemEventsSession session, Stream outputStream )
    {
      this.OpenWriteValidateParameters( session, false, false, outputStream );
      return this.OpenWriteObtainStream( session, false, false, outputStream );
    }

    public virtual Stream PrepareRepackWriteStream( FileSystemEventsSession session, Stream outputStream, Stream repackStream )
    {
      // A null repackStream stays null. The close handler's using statement accepts a null
      // StorageStream.
      if( repackStream != null )
        repackStream = new TransientStream( repackStream );

      return this.OpenWritePrepareStream( session, false, false, outputStream, repackStream );
    }

    public void RenameTo( string fullName )
    {
      // The comparison is case-sensitive, so a change of case alone still goes through with the
      // rename. The parent is looked up by the current name before anything changes.
      if( this.FullName != fullName )
      {
        this.Handler.AddReference();

        try
        {
          StorageItemHandler parent = this.Handler.GetItem( this.ParentFullName, false );

          this.RenameTo( parent, fullName );
        }
        finally
        {
          this.Handler.ReleaseReference();
        }
      }
    }

    public void ReplaceChildren( StorageItemHandler replaced )
    {
      // Copies the other handler's entries into a new case-insensitive SortedList, so the two
      // handlers no longer share one collection. The child handlers themselves are shared.
      m_children = new SortedList<string, StorageItemHandler>( replaced.m_children, StringComparer.OrdinalIgnoreCase );
    }

    public void RenameChild( StorageItemHandler child, string currentFullName, string newFullName )
    {
      // The old key is removed before the check below, so it is already gone if the exception is
      // thrown.
      m_children.Remove( currentFullName );

      StorageItemHandler duplicate;
      if( m_children.TryGetValue( newFullName, out duplicate ) )
      {
        StorageItemState duplicateState = duplicate.Item.State;

        // An existing entry under the new name may be overwritten only if its item is Unassigned
        // or Discarded.
        if( ( duplicateState == StorageItemState.Unassigned ) || ( duplicateState == StorageItemState.Discarded ) )
        {
          m_children[ newFullName ] = child;
        }
        else
        {
          throw new ItemAlreadyExistsException( string.Format( "RenameChild() is attempting to replace an existing child <{0}> of state '{1}' with another item. The existing child should either be not in the list or be unassigned or have been discarded.", newFullName, duplicateState ), null );
        }
      }
      else
      {
        m_children.Add( newFullName, child );
      }
    }

    /// <summary>
    /// Renames recursively. The item's name, the handler's index and the parent's entry are
    /// updated, then each child becomes the new name plus its own Name, with a separator added for
    /// folders. Renaming "/a/" to "/b/" turns child "x" into "/b/x" and subfolder "s" into "/b/s/".
    /// </summary>
    protected void RenameTo( StorageItemHandler parent, string fullName )
    {
      string currentFullName = this.Item.FullName;

      try
      {
        this.Item.FullName = fullName;

        this.Handler.RenameItem( this, currentFullName, fullName );
        parent.RenameChild( this, currentFullName, fullName );

        // The loop runs over a copy because each child's RenameChild call changes m_children while
        // the loop is running.
        foreach( StorageItemHandler child in new SortedList<string, StorageItemHandler>( m_children, StringComparer.OrdinalIgnoreCase ).Values )
        {
          string childFullName = fullName + child.Name;

          if( child.IsFolder )
            childFullName += System.IO.Path.DirectorySeparatorChar;

          child.RenameTo( this, childFullName );
        }

        this.RequiresUpdate();
      }
      catch
      {
        // Only this item's FullName is restored before the exception is rethrown.
        this.Item.FullName = currentFullName;
        throw;
      }
    }

    /// <summary>
    /// Hooks for subclasses. The defaults do nothing or return the stream unchanged.
    /// </summary>
    protected virtual void OnCreated( bool createdForImmediateWrite )
    {
    }

    protected virtual void OnDeleted()
    {
    }

    protected virtual void OnPreparingStorageOpenRead( FileSystemEventsSession session, FileShare share, object context )
    {
    }

    protected virtual Stream OnPreparingReadStream( FileSystemEventsSession session, FileShare share, Stream stream, object context )
    {
      return stream;
    }

    protected virtual void OnOpeningStorageItemWriteStream( FileSystemEventsSession session, bool createWrite, bool openStorageOnly, Stream outputStream )
    {
    }

    protected virtual Stream OnPreparingWriteStream( FileSystemEventsSession session, Stream stream, bool openStorageOnly )
    {
      return stream;
    }

    protected virtual Stream OnStorageItemWriteStreamOpened( FileSystemEventsSession session, bool createWrite, bool openStorageOnly, Stream writeStream )
    {
      return writeStream;
    }

    protected virtual void OnWritingToStream( NotifyStream stream, DataNotifyStreamArgs args )
    {
    }

    protected virtual void OnClosingWriteStream( NotifyStream stream, StorageItemHandler.NotifyStreamWriteContext notifyStreamWriteContext )
    {
    }

    /// <summary>
    /// Decides whether RequiresUpdate queues an update or a discard. By default, an existing item
    /// counts as persistent.
    /// </summary>
    protected virtual bool IsPersistent()
    {
      return this.Exists;
    }

    protected Storage RequiresUpdate()
    {
      return this.RequiresUpdate( true, false );
    }

    protected virtual Storage RequiresUpdate( bool allowAdd )
    {
      return this.RequiresUpdate( allowAdd, false );
    }

    protected virtual Storage RequiresUpdate( bool allowAdd, bool needsRepack )
    {
      StorageItem item = this.Item;
      Storage storage = item.Location.Storage;

      // NeedRepack is sticky: a later plain update does not lower it to NeedUpdate. An item with
      // no storage is assigned one through Handler.
      if( IsPersistent() )
      {
        if( needsRepack )
        {
          item.State = StorageItemState.NeedRepack;
        }
        else if( item.State != StorageItemState.NeedRepack )
        {
          item.State = StorageItemState.NeedUpdate;
        }

        if( storage == null )
          storage = this.Handler.FindStorageForUpdate( item );

        storage.RequiresUpdate( item, allowAdd );
      }
      else if( storage != null )
      {
        item.State = StorageItemState.Discarded;
        storage.RequiresUpdate( item, true );
      }

      return storage;
    }

    protected Storage RequiresRepack()
    {
      return this.RequiresUpdate( true, true );
    }

    /// <summary>
    /// Supplies the subclass's name-length limit, which GetNextUniqueFullName uses when it shortens
    /// names.
    /// </summary>
    protected abstract bool FullNameTooLong( string path, string name );

    private void NotifyStream_WritingToStream( object sender, Xceed.Utils.Streams.DataNotifyStreamArgs args )
    {
      this.OnWritingToStream( sender as Xceed.Utils.Streams.NotifyStream, args );
    }

    private void NotifyStream_ClosingWriteStream( object sender, Xceed.Utils.Streams.NotifyStreamArgs args )
    {
      StorageItemHandler.NotifyStreamWriteContext ctext = ( StorageItemHandler.NotifyStreamWriteContext )args.UserData;

      try
      {
        // The storage stream is disposed after OnClosingWriteStream returns, even if the hook
        // throws. The single-writer flag is always cleared.
        using( ctext.StorageStream )
        {
          this.OnClosingWriteStream( sender as NotifyStream, ctext );
        }
      }
      finally
      {
        m_openForWriting = false;
      }
    }

    /// <summary>
    /// Keyed by full name with ordinal case-insensitive comparison. ReplaceChildren swaps in a
    /// SortedList that uses the same comparer.
    /// </summary>
    private IDictionary<string, StorageItemHandler> m_children = new SortedDictionary<string, StorageItemHandler>( StringComparer.OrdinalIgnoreCase );
    protected StorageItem m_item;

    private StorageHandler m_handler;

    private bool m_exists;

    /// <summary>
    /// State for GetNextUniqueFullName. An index of 0 means the directory, base name and format
    /// have not been computed yet.
    /// </summary>
    private string m_duplicatePath;
    private string m_duplicateName;
    private string m_duplicateExtension;
    private int m_duplicateIndex;

    /// <summary>
    /// Set while a notify-wrapped write stream is open, and cleared when that stream closes or its
    /// setup fails.
    /// </summary>
    private bool m_openForWriting;
  };
}
