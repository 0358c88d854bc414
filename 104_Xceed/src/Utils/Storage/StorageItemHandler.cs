/*
 * Tracks one item (file or folder) of a storage-backed file system: whether it exists, its
 * children keyed by full name, and where its bytes live through the StorageItem and its Location.
 * Create, Delete, rename and the stream-opening methods each hold a reference on the owning
 * StorageHandler for the length of the operation. They then call RequiresUpdate so that the item's
 * Storage learns the item must be rewritten, repacked or discarded. Reads and writes run through
 * overridable hooks that subclasses use to layer streams. Write streams are wrapped in a
 * NotifyStream whose close event finishes the write and releases the single-writer flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Xceed.FileSystem;
using Xceed.Utils.IO;
using Xceed.Utils.Paths;
using Xceed.Utils.Streams;

namespace Xceed.Utils.Storage
{
  /// <summary>
  /// Base for item handlers; subclasses decide folder status, name-length limits and the stream
  /// layers added by the On* hooks.
  /// </summary>
  internal abstract class StorageItemHandler
  {
    #region Constructors

    /// <summary>
    /// Wraps an item already known to the storage, so the handler starts out as existing.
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
      
      this.Initialize();
    }

    /// <summary>
    /// Builds a handler with no StorageItem yet, so FullName, Item-based properties and renaming
    /// need m_item set by a subclass before use.
    /// </summary>
    protected StorageItemHandler( StorageHandler handler, bool exists )
    {
      if( handler == null )
        throw new ArgumentNullException( "handler" );

      m_handler = handler;
      m_exists = exists;

      this.Initialize();
    }

    #endregion

    #region Private Methods

    private void Initialize()
    {
      // Children are keyed case-insensitively, so "A.txt" and "a.txt" collide, and enumeration
      // yields them in ordinal case-insensitive key order.
      m_children = new SortedDictionary<string, StorageItemHandler>( StringComparer.OrdinalIgnoreCase );
    }

    #endregion
    
    #region Public Properties

    public bool Exists
    {
      get { return m_exists; }
    }

    public string FullName
    {
      get { return m_item.FullName; }
    }

    public StorageHandler Handler
    {
      get { return m_handler; }
    }

    public StorageItem Item
    {
      get { return m_item; }
    }

    public abstract bool IsFolder
    {
      get;
    }

    public abstract bool IsRootFolder
    {
      get;
    }

    public string Name
    {
      get
      {
        // The trailing separator is trimmed first so that a folder such as "\Docs\" yields its own
        // name rather than an empty one.
        return Xceed.Utils.Paths.Path.GetFileNameSimple( FullName.TrimEnd( Xceed.Utils.Paths.Path.DirectorySeparatorChar ) );
      }
    }

    public virtual string ParentFullName
    {
      get { return GetParentFullName( this.FullName ); }
    }

    public bool Persistent
    {
      // True once the item has been assigned a Storage, whether or not it still exists.
      get { return ( this.Item.Location.Storage != null ); }
    }

    public long StorageOffset
    {
      get { return m_item.Location.Offset; }
    }

    #endregion

    #region Public Methods

    public static string GetParentFullName( string fullName )
    {
      // Since the full name can end with a path separator remove it, 
      // We cannot use System.IO.Path.GetDirectoryName() because it is unable to handle ending backslash.
      // For a file named \Test\File.txt, GetDirectoryName() return \Test as we would expect (without ending backslash).
      // But if a directory was named \Test\ GetDirectoryName() would return \Test again. 
      // This gives us the same result for the file (already took care of by System.IO.Directory.GetDirectoryName(),
      // but in both cases we want to get the current directory instead.
      // Given file:                      C:\Test\File.txt 
      // System.IO.Directory.GetDirectoryName: C:\Test 
      // We want:                         C:\Test\ 
      //
      // Given directory:                 C:\Test\ 
      // System.IO.Directory.GetDirectoryName: C:\Test ********* Does not work. 
      // We want:                         C:\Test\        Produce this string
      //                                  C:\             Then rename what we just produced,
      //                                  C:\Test\        Using the full name of the directory, without its last character.

      // This also insures that all directories have an ending path-separator.

      return Xceed.Utils.Paths.Path.GetDirectoryNameSimple( fullName.TrimEnd( Xceed.Utils.Paths.Path.DirectorySeparatorChar ) ).TrimEnd( Xceed.Utils.Paths.Path.DirectorySeparatorChar ) + Xceed.Utils.Paths.Path.DirectorySeparatorString;
    }

    /// <summary>
    /// Inserts or replaces the child under its full name; a replaced child that is already
    /// persisted is only marked Discarded so its data stays in the storage.
    /// </summary>
    public void AddChild( StorageItemHandler child )
    {
      string key = child.FullName;

      if( m_children.ContainsKey( key ) )
      {
        StorageItemHandler old = m_children[ key ];

        // if the old child is in the storage, we need to discard it (not delete, we want to keep it for a Repack).
        if( old.Persistent )
          old.Item.State = StorageItemState.Discarded;

        m_children.Remove( key );
      }

      m_children.Add( key, child );
    }

    /// <summary>
    /// Appends to the caller's list without clearing it, in the children's key order; with
    /// onlyExisting false, deleted children are included too.
    /// </summary>
    public void GetChildItems( List<StorageItemHandler> childItems, bool onlyExisting )
    {
      foreach( StorageItemHandler child in m_children.Values )
      {
        if( ( onlyExisting == false ) || ( child.Exists == true ) )
        {
          childItems.Add( child );
        }
      }
    }

    /// <summary>
    /// Marks the item as existing before OnCreated and RequiresUpdate run, and puts the flag back
    /// to false if either throws.
    /// </summary>
    public void Create()
    {
      if( this.Exists == true )
        throw new FileSystemInternalException( "Trying to create an already existing item." );

      this.Handler.AddReference();
      try
      {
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

    /// <summary>
    /// The flag is cleared before OnDeleted so that RequiresUpdate sees a non-persistent item and
    /// marks any stored copy Discarded.
    /// </summary>
    public void Delete()
    {
      if( this.Exists == false )
        throw new FileSystemInternalException( "Trying to delete a non-existing item." );

      this.Handler.AddReference();
      try
      {
        m_exists = false;
        this.OnDeleted();
        this.RequiresUpdate();
      }
      finally
      {
        this.Handler.ReleaseReference();
      }
    }

    public void ForceFullName( string fullName )
    {
      this.Item.FullName = fullName;
    }

    /// <summary>
    /// Builds a name for a copy by inserting a braced counter before the extension, starting at 2,
    /// and keeps its state in fields so later calls continue from where the last one stopped.
    /// </summary>
    public string GetNextUniqueFullName()
    {
      if( m_duplicateIndex == 0 )
      {
        string fullName = this.FullName;
        string name = this.Name;

        int pos = fullName.LastIndexOf( System.IO.Path.DirectorySeparatorChar );
        // Keeps everything up to and including the last separator; with no separator pos is -1 and
        // the path is empty.
        m_duplicatePath = fullName.Substring( 0, pos + 1 );

        string filename = Xceed.Utils.Paths.Path.GetFileNameWithoutExtensionSimple( name );
        string extension = Xceed.Utils.Paths.Path.GetExtensionSimple( name );

        m_duplicateName = filename;
        // The doubled braces are literal, so with an extension of ".txt" and index 2 the format
        // yields "{2}.txt", giving "Doc{2}.txt" for "Doc.txt".
        m_duplicateExtension = "{{{0}}}" + extension;
        m_duplicateIndex = 2;
      }

      while( true )
      {
        string unique = string.Format( m_duplicateExtension, m_duplicateIndex++ );

        while( true )
        {
          string fullName = m_duplicateName + unique;

          // A name already taken moves on to the next counter value; a free name is then checked
          // for length.
          if( this.Handler.NewFileNameUnique( m_duplicatePath + fullName ) == false )
            break;

          if( this.FullNameTooLong( m_duplicatePath, fullName ) == false )
            return m_duplicatePath + fullName;

          if( m_duplicateName.Length == 0 )
            throw new FileSystemNotSupportedException( "Duplicate filename too long.", null );

          // A free but too long name is shortened one character at a time at the same counter
          // value, and the shortened base is kept for later calls.
          m_duplicateName = m_duplicateName.Substring( 0, m_duplicateName.Length - 1 );
        }
      }
    }

    public Stream OpenRead( FileSystemEventsSession session, FileShare share )
    {
      return this.OpenRead( session, share, null );
    }

    public Stream OpenRead( FileSystemEventsSession session, FileShare share, object context )
    {
      return this.OpenRead( session, share, null, context );
    }

    /// <summary>
    /// Fails for a deleted item; an item with no data returns Stream.Null without opening the
    /// storage or taking a reference.
    /// </summary>
    public virtual Stream OpenRead( FileSystemEventsSession session, FileShare share, Stream storageStream, object context )
    {
      if( this.Exists == false )
        throw new FileSystemInternalException( "Trying to open a non-existing item." );

      if( this.Item.Location.DataSize == 0 )
        return Stream.Null;

      this.Handler.AddReference();
      try
      {
        return this.DoOpenRead( session, share, storageStream, context );
      }
      finally
      {
        this.Handler.ReleaseReference();
      } // end try-finally
    } // end OpenRead

    /// <summary>
    /// A caller-supplied stream is wrapped in a TransientStream, while a stream opened from the
    /// storage is used as is; either is closed if the read layers cannot be built.
    /// </summary>
    protected Stream DoOpenRead( FileSystemEventsSession session, FileShare share, Stream storageStream, object context )
    {
      StorageKey location = this.Item.Location;

      this.OnPreparingStorageOpenRead( session, share, context );

      if( storageStream == null )
        storageStream = location.Storage.OpenRead( session, this.Item, context );
      else
        storageStream = new TransientStream( storageStream );

      try
      {
        return this.OnPreparingReadStream( session, share, storageStream, context );
      }
      catch
      {
        storageStream.Close();
        throw;
      }
    } // end DoOpenRead

    /// <summary>
    /// Opens the item's data for a repack with no context, going straight to DoOpenRead so the
    /// existence and empty-data checks of OpenRead are skipped.
    /// </summary>
    public virtual Stream OpenRepackReadStream( FileSystemEventsSession session, Stream storageStream )
    {
      return this.DoOpenRead( session, FileShare.Read, storageStream, null );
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
    /// Runs three steps in order: validation, getting the raw storage stream, then wrapping it. The
    /// handler reference is released once the stream is returned, not when it is closed.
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
      } // end try-finally
    } // end OpenWrite

    /// <summary>
    /// createWrite needs an item that does not exist yet, a plain write needs one that does, and
    /// only one full write stream may be open at a time; storage-only opens skip that last check.
    /// </summary>
    protected void OpenWriteValidateParameters( FileSystemEventsSession session, bool createWrite, bool openStorageOnly, Stream outputStream )
    {
      if( createWrite == true )
      {
        if( this.Exists == true )
          throw new FileSystemInternalException( "Trying to create an already existing item." );
      }
      else
      {
        if( this.Exists == false )
          throw new FileSystemInternalException( "Trying to open a non-existing item." );
      }// end if-else

      if( ( openStorageOnly == false ) && ( m_openForWriting == true ) )
        throw new FileSystemNotSupportedException( "Cannot open this file for writing more than once.", null );

    } // end OpenWriteValidateParameters

    protected Stream OpenWriteObtainStream( FileSystemEventsSession session, bool createWrite, bool openStorageOnly, Stream outputStream )
    {
      this.OnOpeningStorageItemWriteStream( session, createWrite, openStorageOnly, outputStream );

      // A supplied outputStream is used directly and the storage is neither asked nor notified
      // here.
      Stream storageStream = outputStream;
      if( storageStream == null )
      {
        if( createWrite == true )
        {
          // Creation is recorded before the storage is chosen so RequiresUpdate treats the new
          // item as persistent.
          m_exists = true;
          this.OnCreated( createWrite );
        } // end if

        // allowAdd is the opposite of createWrite, so a new item does not let the storage add it
        // here, while rewriting an existing one does.
        storageStream = this.RequiresUpdate( session, !createWrite ).OpenWrite( session, this.Item, createWrite );
      } // end if

      return storageStream;
    } // end OpenWriteObtainStream

    protected Stream OpenWritePrepareStream( FileSystemEventsSession session, bool createWrite, bool openStorageOnly, Stream outputStream, Stream storageStream )
    {
      Stream writeStream;

      if( openStorageOnly == true )
      {
        // Storage-only opens get the raw stream with no layers, no NotifyStream and no writer
        // flag.
        writeStream = storageStream;
      }
      else
      {
        // The subclass layers stack on a TransientStream, while the context keeps the raw storage
        // stream so the close handler can dispose it separately.
        Stream currentStorageStream = new TransientStream( storageStream );

        m_openForWriting = true;

        try
        {
          currentStorageStream = this.OnPreparingWriteStream( session, currentStorageStream, openStorageOnly );

          NotifyStreamWriteContext context = new NotifyStreamWriteContext();
          context.StorageStream = storageStream;
          context.OpenPhysicalMediaOnly = openStorageOnly;
          context.OutputStream = outputStream;

          NotifyStream notify = new NotifyStream( currentStorageStream, context );
          notify.WritingToStream += new WritingToStreamEventHandler( this.NotifyStream_WritingToStream );
          notify.ClosingStream += new ClosingStreamEventHandler( this.NotifyStream_ClosingWriteStream );

          writeStream = notify;
        }
        catch
        {
          // A stream this call did not open, passed in as outputStream, is left open for its
          // owner; the writer flag and a fresh creation are rolled back.
          if( ( outputStream == null ) && ( ( storageStream != null ) ) )
            storageStream.Close();

          m_openForWriting = false;

          if( createWrite == true )
            m_exists = false;

          throw;
        } // end try-catch
      } // end if

      // Runs for both storage-only and layered streams, and may replace the stream handed back.
      writeStream = this.OnStorageItemWriteStreamOpened( session, createWrite, openStorageOnly, writeStream );

      return writeStream;
    } // end OpenWritePrepareStream

    /// <summary>
    /// Does validation and stream retrieval only; the stream still has to go through
    /// PrepareRepackWriteStream before data is written with the usual close handling.
    /// </summary>
    public virtual Stream OpenRepackWriteStream( FileSystemEventsSession session, Stream outputStream )
    {
      this.OpenWriteValidateParameters( session, false, false, outputStream );

      return this.OpenWriteObtainStream( session, false, false, outputStream );
    }

    public virtual Stream PrepareRepackWriteStream( FileSystemEventsSession session, Stream outputStream, Stream repackStream )
    {
      // The repack stream is wrapped so that the write layers can stack on it the same way as on a
      // stream from the storage.
      if( repackStream != null )
        repackStream = new TransientStream( repackStream );

      return this.OpenWritePrepareStream( session, false, false, outputStream, repackStream );
    }

    public void RenameTo( string fullName )
    {
      // Comparison is exact, so a change of case alone still counts as a rename.
      if( this.FullName != fullName )
      {
        this.Handler.AddReference();

        try
        {
          // The parent is looked up under the current name, before the item's FullName changes.
          StorageItemHandler parent = this.Handler.GetItem( this.ParentFullName, false );

					this.RenameTo( parent, fullName );
        }
        finally
        {
          this.Handler.ReleaseReference();
        } // end try-finally
      } //end if
    } //end RenameTo

    public void ReplaceChildren( StorageItemHandler replaced )
    {
      // Copies the other handler's children into a new case-insensitive list, so later changes to
      // either handler's children do not show in the other.
      m_children = new SortedList<string, StorageItemHandler>( replaced.m_children, StringComparer.OrdinalIgnoreCase );
    }

    /// <summary>
    /// Moves the child to its new key; an entry already under the new key may be replaced only when
    /// its item is Unassigned or Discarded.
    /// </summary>
    public void RenameChild( StorageItemHandler child, string currentFullName, string newFullName )
    {
      m_children.Remove( currentFullName );

      StorageItemHandler current;

      if( m_children.TryGetValue( newFullName, out current ) == false )
      {
        m_children.Add( newFullName, child );
      }
      else
      {
        if( ( ( current.Item.State == StorageItemState.Unassigned ) || ( current.Item.State == StorageItemState.Discarded ) ) )
        {
          // Since everything is handled in the object, and if it wasn't working
          // we would have detected it before, when searching for storages,
          // we simply always replace the old item with the new one.
          // IMPORTANT:
          // If at some point we either allow libs to work in place
          // or if different items can occupy the same space, as
          // has been the case in some customers, then we will need
          // to verify this much more in-depth.
          m_children[ newFullName ] = child;
        }
        else
        {
          throw new ItemAlreadyExistsException( String.Format( "RenameChild() is attempting to replace an existing child <{0}> of state '{1}' with another item. The existing child should either be not in the list or be unassigned or have been discarded.", newFullName, current.Item.State ), null );
        }
      }
    }

    /// <summary>
    /// Renames depth first: the item, the handler's index and the parent's child key are updated,
    /// then each child gets the new prefix plus its own name.
    /// </summary>
    protected void RenameTo( StorageItemHandler parent, string fullName )
    {
      string currentFullName = this.Item.FullName;

      try
      {
        this.Item.FullName = fullName;

        this.Handler.RenameItem( this, currentFullName, fullName );

        parent.RenameChild( this, currentFullName, fullName );

        // Clone is required because we modify the collection while iterating over it.   
        SortedList<string, StorageItemHandler> copy = new SortedList<string, StorageItemHandler>( m_children, StringComparer.OrdinalIgnoreCase );

        foreach( StorageItemHandler child in copy.Values )
        {
          // Relies on a folder's full name ending with a separator; renaming "\A\" to "\B\" gives
          // "\B\x.txt" for a file child and "\B\sub\" for a folder child.
          string childFullName = fullName + child.Name;

          if( child.IsFolder == true )
            childFullName += System.IO.Path.DirectorySeparatorChar;

          child.RenameTo( this, childFullName );
        } // end foreach

        this.RequiresUpdate();
      }
      catch
      {
        // On failure the item's FullName goes back to its old value before the exception is
        // rethrown.
        this.Item.FullName = currentFullName;
        throw;
      }
    }

    #endregion

    #region Protected Methods

    protected abstract bool FullNameTooLong( string path, string name );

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

    protected virtual void OnClosingWriteStream( NotifyStream stream, NotifyStreamWriteContext notifyStreamWriteContext )
    {
    }

    /// <summary>
    /// By default only an existing item is kept in the storage; RequiresUpdate relies on this to
    /// choose between update and discard.
    /// </summary>
    protected virtual bool IsPersistent()
    {
      return this.Exists;
    }

    protected Storage RequiresUpdate()
    {
      return RequiresUpdate( true, false );
    }

    protected Storage RequiresUpdate( bool allowAdd )
    {
      return RequiresUpdate( null, allowAdd, false );
    }

    /// <summary>
    /// Both the parameterless overload and RequiresRepack go through this virtual overload, whereas
    /// RequiresUpdate(bool) calls the session overload directly.
    /// </summary>
    protected virtual Storage RequiresUpdate( bool allowAdd, bool needsRepack )
    {
      return RequiresUpdate( null, allowAdd, needsRepack );
    }

    protected Storage RequiresUpdate( FileSystemEventsSession session, bool allowAdd )
    {
      return RequiresUpdate( session, allowAdd, false );
    }

    /// <summary>
    /// Marks the item's state and tells its Storage; returns that storage, which is null when a
    /// non-persistent item was never stored.
    /// </summary>
    protected virtual Storage RequiresUpdate( FileSystemEventsSession session, bool allowAdd, bool needsRepack )
    {
      StorageItem item = this.Item;
      Storage storage = item.Location.Storage;

      if( this.IsPersistent() == true )
      {
        // A pending repack is never downgraded to a plain update.
        if( needsRepack == true )
          item.State = StorageItemState.NeedRepack;
        else if( item.State != StorageItemState.NeedRepack )
          item.State = StorageItemState.NeedUpdate;

        // An item with no storage yet gets one from the handler, and that storage is returned.
        if( storage == null )
          storage = this.Handler.FindStorageForUpdate( item );

        storage.RequiresUpdate( item, allowAdd );
      }
      else
      {
        if( storage != null )
        {
          // A stored item that is no longer persistent is flagged Discarded, with adding allowed,
          // so the storage can drop its data.
          item.State = StorageItemState.Discarded;
          storage.RequiresUpdate( item, true );
        }
      }

      return storage;
    }

    protected Storage RequiresRepack()
    {
      return this.RequiresUpdate( true, true );
    }

    #endregion

    #region Private Methods

    private void NotifyStream_WritingToStream( object sender, DataNotifyStreamArgs args )
    {
      this.OnWritingToStream( sender as NotifyStream, args );
    }

    private void NotifyStream_ClosingWriteStream( object sender, NotifyStreamArgs args )
    {
      NotifyStreamWriteContext context = (NotifyStreamWriteContext)args.UserData;
      NotifyStream notifyStream = sender as NotifyStream;

      try
      {
        // The item's layers (compression, encryption) must be flushed into the storage stream
        // before it is closed; NotifyStream raises ClosingStream before closing its inner stream.
        if( ( notifyStream != null ) && !notifyStream.Transient )
          notifyStream.InnerStream.Close();

        // The raw storage stream is disposed after OnClosingWriteStream, even if that hook throws,
        // and the writer flag is cleared in every case.
        using( context.StorageStream )
        {
          this.OnClosingWriteStream( sender as NotifyStream, context );
        }
      }
      finally
      {
        m_openForWriting = false;
      } // end try-finally
    } // end NotifyStream_ClosingWriteStream


    #endregion

    #region Protected Types

    /// <summary>
    /// Passed to the NotifyStream as user data so the close handler can reach the raw storage
    /// stream and the open options.
    /// </summary>
    protected class NotifyStreamWriteContext
    {
      public Stream StorageStream;
      public bool OpenPhysicalMediaOnly;
      public Stream OutputStream;
    }

    #endregion

    #region Private Fields

    private StorageHandler m_handler;
    /// <summary>
    /// Location holds the item's storage and byte ranges; Persistent, StorageOffset and OpenRead
    /// all read it.
    /// </summary>
    protected StorageItem m_item;
    private IDictionary<string,StorageItemHandler> m_children;

    private bool m_exists;

    /// <summary>
    /// Fields from m_duplicateName to m_duplicateIndex hold the name-generation state for
    /// GetNextUniqueFullName; an index of 0 means it has not started.
    /// </summary>
    private string m_duplicateName;
    private string m_duplicateExtension;
    private string m_duplicatePath;
    private int m_duplicateIndex;

    /// <summary>
    /// Set while a layered write stream is open and cleared when it closes or fails to open.
    /// </summary>
    private bool m_openForWriting;

    #endregion
  } // end StorageItemHandler

} // end Xceed.Utils.Storage
