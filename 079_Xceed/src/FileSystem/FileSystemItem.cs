using System;
using System.Collections.Generic;
using System.IO;
using Xceed.Utils;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Paths;
using Xceed.FileSystem.Threading;

namespace Xceed.FileSystem
{
  /// <summary>
  /// Deriving from MarshalByRefObject lets items be used by reference across application domains.
  /// </summary>
  public abstract class FileSystemItem : MarshalByRefObject
  {
    /// <summary>
    /// Public copies of the separator strings from Xceed.Utils.Paths.Path. HostedFullName uses
    /// FolderSeparator to join an item's name to its host's name, and SetName rejects the matching
    /// separator characters.
    /// </summary>
    public static readonly string FolderSeparator = Xceed.Utils.Paths.Path.DirectorySeparatorString;
    public static readonly string AltFolderSeparator = Xceed.Utils.Paths.Path.AltDirectorySeparatorString;

    #region Constructors

    /// <summary>
    /// The base constructor runs before a derived constructor's body, so every item performs the
    /// license check before its own setup.
    /// </summary>
    protected FileSystemItem()
    {
      Licenser.VerifyLicense();
    }

    #endregion

    #region Properties

    /// <summary>
    /// For an item stored inside a file, the host's own HostedFullName is prefixed, so nested hosts
    /// chain recursively. A FullName without a leading separator gets one first: host name H and
    /// FullName "docs" give H, then the separator, then "docs". Without a host the result is just
    /// FullName.
    /// </summary>
    public virtual string HostedFullName
    {
      get
      {
        if( this.HostFile == null )
          return this.FullName;

        string fullName = this.FullName;
        if( !fullName.StartsWith( FileSystemItem.FolderSeparator ) )
          fullName = FileSystemItem.FolderSeparator + fullName;

        return this.HostFile.HostedFullName + fullName;
      }
    }

    /// <summary>
    /// Null by default, meaning the item has no host file. An override returning a file switches
    /// HostedFullName to the chained form.
    /// </summary>
    public virtual AbstractFile HostFile
    {
      get
      {
        return null;
      }
    }
    /// <summary>
    /// Every public wrapper follows this pattern. The Do* member is called, and on failure
    /// PrepareException decides. A true result rethrows the original exception unchanged. A false
    /// result means ex was replaced by a FileSystemInternalException, which is thrown instead.
    /// </summary>
    public string Name
    {
      get
      {
        try
        {
          return this.DoName;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }

      // Renaming through the property passes no events, so there is no session and no retry
      // handling.
      set
      {
        this.SetName( null, null, value );
      }
    }

    /// <summary>
    /// Validation happens before the item is touched. Null throws ArgumentNullException, trailing
    /// white space is stripped, and what remains must be non-empty and free of both separators and
    /// InvalidChars. Root folders cannot be renamed.
    /// </summary>
    public void SetName( FileSystemEvents events, object userData, string value )
    {
      if( value == null )
        throw new ArgumentNullException();

      // TrimEnd with null strips trailing white space only, so "report  " becomes "report" while
      // leading spaces survive. A name made only of spaces becomes empty and is rejected on the
      // next line.
      value = value.TrimEnd( null );

      if( value.Length == 0 )
        throw new ArgumentException( "The new name is empty or contains only whitespace." );

      if( value.IndexOfAny( new char[] { Xceed.Utils.Paths.Path.DirectorySeparatorChar, Xceed.Utils.Paths.Path.AltDirectorySeparatorChar } ) != -1 )
        throw new ArgumentException( "The new name contains a path." );

      if( value.IndexOfAny( this.InvalidChars ) != -1 )
        throw new ArgumentException( "The new name contains invalid characters." );

      if( ( this is AbstractFolder ) && ( ( ( AbstractFolder )this ).IsRoot ) )
        throw new ItemIsRootFolderException( this );

      try
      {
        // Without events the rename is tried once, and any failure goes straight to
        // PrepareException. With events, failures are offered to the session, which can ask for a
        // retry.
        if( events == null )
        {
          this.DoName = value;
        }
        else
        {
          // The item is queued and then pulled from the session, as the list-driven operations do.
          // The returned pair is discarded because the item to rename is always this one.
          FileSystemEventsSession session = events.CreateSession( this, userData );
          session.OnNewItemToProcess( this, null );
          session.GetNextItemPair( false );

          bool retry = false;
          // Retry repeats the rename. Throw escapes to the outer handler. Any other action ends
          // the loop, and the item is still reported as completed.
          do
          {
            try
            {
              this.DoName = value;
              retry = false;
            }
            catch( Exception ex )
            {
              ItemExceptionAction action = session.OnException( ex );
              if( action == ItemExceptionAction.Throw )
                throw;
              retry = ( action == ItemExceptionAction.Retry );
            }
          }
          while( retry );

          session.OnItemCompleted();
        }
      }
      catch( Exception ex )
      {
        if( PrepareException( this, ref ex ) )
          throw;

        throw ex;
      }
    }

    public string FullName
    {
      get
      {
        try
        {
          return this.DoFullName;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }
    public bool HasAttributes
    {
      get
      {
        try
        {
          return this.DoHasAttributes;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }

    /// <summary>
    /// Items without attribute support report a fixed value instead of calling DoAttributes:
    /// Directory for folders and Normal for everything else. A root folder therefore reads as
    /// Directory.
    /// </summary>
    public FileAttributes Attributes
    {
      get
      {
        if( this.HasAttributes == false )
        {
          if( this is AbstractFolder )
            return FileAttributes.Directory;
          else
            return FileAttributes.Normal;
        }

        try
        {
          return this.DoAttributes;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }

      set
      {
        // Unlike the getter, setting attributes on an item without support throws instead of being
        // ignored.
        if( this.HasAttributes == false )
          throw new FileSystemNotSupportedException( "This item does not support attributes.", this );

        try
        {

          // The write is wrapped in an AutoBatchUpdate on the root's batch interface. The using
          // block disposes it even when DoAttributes throws.
          using( new AutoBatchUpdate( this.BatchUpdateable ) )
          {
            this.DoAttributes = value;
          }
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }

    public bool HasCreationDateTime
    {
      get
      {
        try
        {
          return this.DoHasCreationDateTime;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }

    public DateTime CreationDateTime
    {
      get
      {
        // DateTime.MinValue marks an unsupported date. DoSetMetadata relies on this and skips
        // MinValue when copying dates.
        if( this.HasCreationDateTime == false )
          return DateTime.MinValue;

        try
        {
          return this.DoCreationDateTime;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }

      set
      {
        // The checks run in order: support, then read-only state read through Attributes, then
        // EnsureDateIsValid. An item without attribute support reads as Normal or Directory, so it
        // never fails the read-only check.
        if( this.HasCreationDateTime == false )
          throw new FileSystemNotSupportedException( "This item does not support a creation date and time.", this );

        if( ( this.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
          throw new ItemIsReadOnlyException( this );

        this.EnsureDateIsValid( value );

        try
        {
          using( new AutoBatchUpdate( this.BatchUpdateable ) )
          {
            this.DoCreationDateTime = value;
          }
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }
    public bool HasLastWriteDateTime
    {
      get
      {
        try
        {
          return this.DoHasLastWriteDateTime;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }

    /// <summary>
    /// Same contract as CreationDateTime: MinValue when unsupported, and the setter refuses
    /// read-only items and invalid dates.
    /// </summary>
    public DateTime LastWriteDateTime
    {
      get
      {
        if( this.HasLastWriteDateTime == false )
          return DateTime.MinValue;

        try
        {
          return this.DoLastWriteDateTime;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }

      set
      {
        if( this.HasLastWriteDateTime == false )
          throw new FileSystemNotSupportedException( "This item does not support a last write date and time.", this );

        if( ( this.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
          throw new ItemIsReadOnlyException( this );

        this.EnsureDateIsValid( value );

        try
        {
          using( new AutoBatchUpdate( this.BatchUpdateable ) )
          {
            this.DoLastWriteDateTime = value;
          }
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }

    public bool HasLastAccessDateTime
    {
      get
      {
        try
        {
          return this.DoHasLastAccessDateTime;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }

    /// <summary>
    /// Same contract as the other two dates. All three setters share the read-only check, which
    /// matters for the order of writes in DoSetMetadata.
    /// </summary>
    public DateTime LastAccessDateTime
    {
      get
      {
        if( this.HasLastAccessDateTime == false )
          return DateTime.MinValue;

        try
        {
          return this.DoLastAccessDateTime;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }

      set
      {
        if( this.HasLastAccessDateTime == false )
          throw new FileSystemNotSupportedException( "This item does not support a last access date and time.", this );

        if( ( this.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
          throw new ItemIsReadOnlyException( this );

        this.EnsureDateIsValid( value );

        try
        {
          using( new AutoBatchUpdate( this.BatchUpdateable ) )
          {
            this.DoLastAccessDateTime = value;
          }
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }

    /// <summary>
    /// A root folder has no parent and yields null without consulting DoParentFolder.
    /// BuildListForCreate throws on a root before it would ask for that null parent.
    /// </summary>
    public AbstractFolder ParentFolder
    {
      get
      {
        if( ( this is AbstractFolder ) && ( ( ( AbstractFolder )this ).IsRoot ) )
          return null;

        try
        {
          return this.DoParentFolder;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }

    /// <summary>
    /// A root returns itself, so asking any item of a tree for RootFolder ends at a folder whose
    /// RootFolder is itself. BatchUpdateable is derived from this value.
    /// </summary>
    public AbstractFolder RootFolder
    {
      get
      {
        if( ( this is AbstractFolder ) && ( ( ( AbstractFolder )this ).IsRoot ) )
          return ( AbstractFolder )this;

        try
        {
          return this.DoRootFolder;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }

    public bool Exists
    {
      get
      {
        try
        {
          return this.DoExists;
        }
        catch( Exception ex )
        {
          if( PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Passes FileSystemEvents.Empty because the overload that takes events rejects null. Create,
    /// Delete, CopyTo, MoveTo and ApplyPropertiesTo use the same convention.
    /// </summary>
    public void Refresh()
    {
      this.Refresh( FileSystemEvents.Empty, null );
    }

    /// <summary>
    /// Queues only this item, then keeps asking the session for pairs and refreshing each one until
    /// it returns null. No retry loop and no OnItemCompleted are involved here.
    /// </summary>
    public void Refresh( FileSystemEvents events, object userData )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      try
      {
        FileSystemEventsSession session = events.CreateSession( this, userData );
        session.OnNewItemToProcess( this, null );

        ItemPair currentItemPair;
        do
        {
          currentItemPair = session.GetNextItemPair( false );

          if( currentItemPair != null )
            currentItemPair.current.DoRefresh( session );
        }
        while( currentItemPair != null );
      }
      catch( Exception ex )
      {
        if( PrepareException( this, ref ex ) )
          throw;

        throw ex;
      }
    }

    public void Create()
    {
      this.Create( FileSystemEvents.Empty, null );
    }

    /// <summary>
    /// Root folders cannot be created. BuildAndListCreate queues this item plus every missing
    /// ancestor and creates them. OnCreated runs only if no exception escaped from that step.
    /// </summary>
    public void Create( FileSystemEvents events, object userData )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      if( ( this is AbstractFolder ) && ( ( ( AbstractFolder )this ).IsRoot ) )
        throw new ItemIsRootFolderException( this );

      try
      {
        FileSystemEventsSession session = events.CreateSession( this, userData );

        this.BuildAndListCreate( session );

        this.OnCreated( session );
      }
      catch( Exception ex )
      {
        if( PrepareException( this, ref ex ) )
          throw;

        throw ex;
      }
    }

    /// <summary>
    /// Drains the session queue in order, creating each item and raising OnItemCompleted after
    /// each. BuildListForCreate queues the outermost missing folder first, so parents are created
    /// before their children.
    /// </summary>
    protected virtual void ListCreate( FileSystemEventsSession session )
    {
      ItemPair currentItemPair;
      do
      {
        currentItemPair = session.GetNextItemPair( false );
        if( currentItemPair != null )
        {
          this.ListCreateCore( session, currentItemPair );
          session.OnItemCompleted();
        }
      }
      while( currentItemPair != null );
    }

    /// <summary>
    /// DoCreate is called without a retry loop. A failure leaves the remaining queued items
    /// uncreated and propagates to Create.
    /// </summary>
    protected virtual void ListCreateCore( FileSystemEventsSession session, ItemPair currentItemPair )
    {
      if( currentItemPair != null )
        currentItemPair.current.DoCreate( session );
    }

    /// <summary>
    /// Empty hook, called once after the whole creation list has been processed.
    /// </summary>
    protected virtual void OnCreated( FileSystemEventsSession session )
    {
    }

    public void Delete()
    {
      this.Delete( FileSystemEvents.Empty, null );
    }

    /// <summary>
    /// Root folders are refused. The whole list is built before anything is deleted, inside one
    /// batch update. BuildList is called with forward false, no destination, recursion, this item
    /// and folders included, and no filters.
    /// </summary>
    public void Delete( FileSystemEvents events, object userData )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      if( ( this is AbstractFolder ) && ( ( ( AbstractFolder )this ).IsRoot ) )
        throw new ItemIsRootFolderException( this );

      try
      {
        FileSystemEventsSession session = events.CreateSession( this, userData );

        using( new AutoBatchUpdate( this.BatchUpdateable, events, userData ) )
        {
          // First, build the list...
          this.BuildList( session, null, false, true, true, true, new Filter[ 0 ] );

          // Then list delete...
          this.ListDelete( session );
        }
      }
      catch( Exception ex )
      {
        if( PrepareException( this, ref ex ) )
          throw;

        throw ex;
      }
    }

    /// <summary>
    /// Each queued pair goes through ListDeleteCore. OnItemCompleted is raised even when the item
    /// was skipped or its failure was passed over by the session.
    /// </summary>
    protected virtual void ListDelete( FileSystemEventsSession session )
    {
      ItemPair currentItemPair;
      do
      {
        currentItemPair = session.GetNextItemPair( false );
        if( currentItemPair != null )
        {
          this.ListDeleteCore( session, currentItemPair );
          session.OnItemCompleted();
        }
      }
      while( currentItemPair != null );
    }

    /// <summary>
    /// A folder that still has children is silently left in place instead of being deleted.
    /// Example: folder A holds file f. If f is deleted first, A is then empty and deleted. If f's
    /// failure gets a non-retry, non-throw action, A keeps f and survives without any error.
    /// </summary>
    protected virtual void ListDeleteCore( FileSystemEventsSession session, ItemPair currentItemPair )
    {
      bool retry = false;
      do
      {
        try
        {
          bool deleteCurrent = true;

          // Check if non-empty folders  are skipped.
          if( ( ( currentItemPair.current is AbstractFolder ) )
            && ( ( ( AbstractFolder )currentItemPair.current ).GetItems( false ).Length != 0 ) )
          {
            deleteCurrent = false;
          }

          if( deleteCurrent )
          {
            currentItemPair.current.DoDelete( session );
          }

          retry = false;
        }
        catch( Exception ex )
        {
          // The session picks the outcome. Throw rethrows into Delete's handler, Retry repeats
          // both the emptiness check and the delete, and anything else moves on to the next pair.
          ItemExceptionAction action = session.OnException( ex );
          if( action == ItemExceptionAction.Throw )
            throw;
          retry = ( action == ItemExceptionAction.Retry );
        }
      }
      while( retry );
    }

    /// <summary>
    /// The shorter overloads all lead to the five-argument CopyTo, filling in Empty events, null
    /// user data and null options as needed.
    /// </summary>
    public FileSystemItem CopyTo( AbstractFolder destinationFolder, bool replaceExistingFiles )
    {
      return this.CopyTo( FileSystemEvents.Empty, null, destinationFolder, replaceExistingFiles );
    }

    public FileSystemItem CopyTo( object options, AbstractFolder destinationFolder, bool replaceExistingFiles )
    {
      return this.CopyTo( FileSystemEvents.Empty, null, options, destinationFolder, replaceExistingFiles );
    }

    public FileSystemItem CopyTo( FileSystemEvents events, object userData, AbstractFolder destinationFolder, bool replaceExistingFiles )
    {
      return this.CopyTo( events, userData, null, destinationFolder, replaceExistingFiles );
    }

    /// <summary>
    /// Checks the destination, the events and that this item is not a root. For a folder, the list
    /// target is the same-named folder inside destinationFolder, obtained through GetFolder, so
    /// copying folder X into D fills D/X. For a file, the target is destinationFolder itself. The
    /// list is built forward and recursively before any copying starts. Only the destination's root
    /// is batch-updated, and the options are passed along.
    /// </summary>
    public FileSystemItem CopyTo( FileSystemEvents events, object userData, object options, AbstractFolder destinationFolder, bool replaceExistingFiles )
    {
      if( destinationFolder == null )
        throw new ArgumentNullException( "destinationFolder" );

      if( events == null )
        throw new ArgumentNullException( "events" );

      if( ( this is AbstractFolder ) && ( ( ( AbstractFolder )this ).IsRoot ) )
        throw new ItemIsRootFolderException( this );

      try
      {
        FileSystemEventsSession session = this.CreateSession( events, userData, options, destinationFolder );

        AbstractFolder destination = ( this is AbstractFolder )
          ? destinationFolder.GetFolder( this.Name )
          : destinationFolder;

        BuildList( session, destination, true, true, true, true, new Filter[ 0 ] );

        using( new AutoBatchUpdate( destinationFolder.BatchUpdateable, events, userData, options ) )
        {
          return this.ListCopyTo( session, replaceExistingFiles );
        }
      }
      catch( Exception ex )
      {
        if( PrepareException( this, ref ex ) )
          throw;

        throw ex;
      }
    }

    /// <summary>
    /// Overload with null options, used by MoveTo.
    /// </summary>
    protected FileSystemEventsSession CreateSession( FileSystemEvents events, object userData, FileSystemItem destination )
    {
      return this.CreateSession( events, userData, null, destination );
    }

    /// <summary>
    /// Creates the session with the options, then lets both ends prepare it. OnSessionCreated runs
    /// on this source first, then OnSessionCreatedDestination runs on the destination with this as
    /// the source. The destination must be non-null; the public copy and move methods check this
    /// before calling.
    /// </summary>
    protected virtual FileSystemEventsSession CreateSession( FileSystemEvents events, object userData, object options, FileSystemItem destination )
    {
      FileSystemEventsSession session = events.CreateSession( this, userData, options );

      this.OnSessionCreated( session, destination );
      destination.OnSessionCreatedDestination( session, this );

      return session;
    }

    /// <summary>
    /// Empty hook for the source side of a new copy or move session.
    /// </summary>
    protected virtual void OnSessionCreated( FileSystemEventsSession session, FileSystemItem destinationItem )
    {
    }

    /// <summary>
    /// Empty hook for the destination side, receiving the source item.
    /// </summary>
    protected virtual void OnSessionCreatedDestination( FileSystemEventsSession session, FileSystemItem sourceItem )
    {
    }

    /// <summary>
    /// Without a multithread manager, every pair is copied inline and completed one by one. With
    /// one, ListCopyToCore only queues each pair, and ProcessItems runs the queued work after the
    /// loop. The target of the first pair is returned; an empty list throws
    /// FileSystemInternalException.
    /// </summary>
    protected virtual FileSystemItem ListCopyTo( FileSystemEventsSession session,
      bool replaceExistingFiles )
    {
      IMultiThreadManager multiThreadManager = session.MultiThreadManager;
      // The threading mode becomes the first argument to GetNextItemPair. It also limits
      // OnItemCompleted to single-threaded mode, so this loop raises no completion while copies
      // are queued.
      bool sinlgeThreaded = ( multiThreadManager == null );

      // The firstItemPair will be returned by this method.
      ItemPair firstItemPair = session.GetNextItemPair( sinlgeThreaded, true );
      ItemPair currentItemPair = firstItemPair;

      do
      {
        if( currentItemPair != null )
        {
          ListCopyToCore( session, currentItemPair, replaceExistingFiles );
          if( sinlgeThreaded )
            session.OnItemCompleted();

          currentItemPair = session.GetNextItemPair( sinlgeThreaded, true );
        }
      }
      while( currentItemPair != null );

      if( multiThreadManager != null )
      {
        // ProcessItems is called only after every pair has been queued, so queued copies run after
        // the listing loop ends.
        multiThreadManager.ProcessItems( false );
      }

      if( firstItemPair != null )
        return firstItemPair.target;
      else
        throw new FileSystemInternalException( "The firstItemPair is null in ListCopyTo" ); // should never happen...
    }

    /// <summary>
    /// Handles one pair. When single-threaded, DoCopyTo runs inline. Otherwise a file or folder
    /// multithread item is built through the overridable factories and queued. Any other source
    /// type throws.
    /// </summary>
    protected virtual void ListCopyToCore( FileSystemEventsSession session,
      ItemPair currentItemPair,
      bool replaceExistingFiles )
    {
      IMultiThreadManager multiThreadManager = session.MultiThreadManager;
      bool singleThreaded = ( multiThreadManager == null );

      bool retry = false;
      do
      {
        try
        {
          FileSystemItem source = currentItemPair.current;
          FileSystemItem destination = currentItemPair.target;

          if( multiThreadManager == null )
          {
            source.DoCopyTo( session, destination, replaceExistingFiles );
          }
          else
          {
            IMultiThreadItem multiThreadItem;

            if( source is AbstractFile )
            {
              multiThreadItem = this.CreateFileMultiThreadItem( session, currentItemPair, replaceExistingFiles );
            }
            else if( source is AbstractFolder )
            {
              multiThreadItem = this.CreateFolderMultiThreadItem( session, currentItemPair, replaceExistingFiles );
            }
            else
            {
              throw new FileSystemInternalException( source ); // should never happen...
            }

            multiThreadManager.QueueItem( multiThreadItem );
          }

          retry = false;
        }
        catch( Exception ex )
        {
          // Before the session decides, single-threaded mode calls OnUndoBytesProcessed for the
          // failed attempt. Queued multithreaded work does not get this call here.
          if( singleThreaded )
          {
            session.OnUndoBytesProcessed();
          }

          ItemExceptionAction action = session.OnException( ex );
          if( action == ItemExceptionAction.Throw )
            throw;
          retry = ( action == ItemExceptionAction.Retry );
        }
      }
      while( retry );

      // Byte completion is reported only for files copied inline. It comes after the retry loop,
      // including when the failure was passed over.
      if( singleThreaded && ( currentItemPair.current is AbstractFile ) )
        session.OnBytesCompleted();
    }

    public FileSystemItem MoveTo( AbstractFolder destinationFolder,
      bool replaceExistingFiles )
    {
      return this.MoveTo( FileSystemEvents.Empty, null, destinationFolder, replaceExistingFiles );
    }

    /// <summary>
    /// Mirrors CopyTo, but builds the list with forward false and no options. Batch updates are
    /// nested on both the source root and the destination root, because both sides change.
    /// </summary>
    public FileSystemItem MoveTo( FileSystemEvents events, object userData, AbstractFolder destinationFolder,
      bool replaceExistingFiles )
    {
      if( destinationFolder == null )
        throw new ArgumentNullException( "destinationFolder" );

      if( events == null )
        throw new ArgumentNullException( "events" );

      if( ( this is AbstractFolder ) && ( ( ( AbstractFolder )this ).IsRoot ) )
        throw new ItemIsRootFolderException( this );

      try
      {
        FileSystemEventsSession session = this.CreateSession( events, userData, destinationFolder );

        AbstractFolder destination = ( this is AbstractFolder )
          ? destinationFolder.GetFolder( this.Name )
          : destinationFolder;

        BuildList( session, destination, false, true, true, true, new Filter[ 0 ] );

        using( new AutoBatchUpdate( this.BatchUpdateable, events, userData ) )
        {
          using( new AutoBatchUpdate( destinationFolder.BatchUpdateable, events, userData ) )
          {
            return this.ListMoveTo( session, replaceExistingFiles );
          }
        }
      }
      catch( Exception ex )
      {
        if( PrepareException( this, ref ex ) )
          throw;

        throw ex;
      }
    }

    /// <summary>
    /// Pulls pairs with true as the argument, handles each through ListMoveToCore and raises
    /// OnItemCompleted. The target of the last pair processed is returned; an empty list throws
    /// FileSystemInternalException.
    /// </summary>
    protected virtual FileSystemItem ListMoveTo( FileSystemEventsSession session,
      bool replaceExistingFiles )
    {
      ItemPair currentItemPair;
      ItemPair lastItemPair = null;
      do
      {
        currentItemPair = session.GetNextItemPair( true );
        if( currentItemPair != null )
        {
          lastItemPair = currentItemPair;
          this.ListMoveToCore( session, currentItemPair, replaceExistingFiles );
          session.OnItemCompleted();
        }
      }
      while( currentItemPair != null );

      if( lastItemPair != null )
        return lastItemPair.target;
      else
        throw new FileSystemInternalException( "The lastItemPair is null in ListMoveTo" );
    }

    /// <summary>
    /// Tracks whether the copy part has already succeeded. DoMoveTo signals a copy that worked but
    /// a source deletion that failed by throwing ItemFailToDeleteException. That exception sets
    /// deleted, so a Retry only repeats DoDelete and does not copy again.
    /// </summary>
    protected virtual void ListMoveToCore( FileSystemEventsSession session,
      ItemPair currentItemPair,
      bool replaceExistingFiles )
    {
      if( currentItemPair != null )
      {
        bool retry = false;
        bool deleted = false;

        do
        {
          try
          {
            if( deleted )
            {
              currentItemPair.current.DoDelete( session );
            }
            else
            {
              currentItemPair.current.DoMoveTo( session, currentItemPair.target, replaceExistingFiles );
            }

            retry = false;
          }
          catch( Exception ex )
          {
            // Once in delete-only mode, any new failure is wrapped in an ItemFailToDeleteException
            // for this item, so the session sees it as a deletion failure.
            if( deleted )
            {
              ex = new ItemFailToDeleteException( currentItemPair.current, ex );
            }
            else
            {
              if( ex is ItemFailToDeleteException )
                deleted = true;
            }

            // Byte counts are undone only while the copy itself has not succeeded. After a failed
            // delete, the copied bytes stay counted.
            if( !deleted )
              session.OnUndoBytesProcessed();

            ItemExceptionAction action = session.OnException( ex );
            if( action == ItemExceptionAction.Throw )
              throw;
            retry = ( action == ItemExceptionAction.Retry );
          }
        }
        while( retry );

        // Files report byte completion after the loop, whatever the outcome.
        if( currentItemPair.current is AbstractFile )
          session.OnBytesCompleted();
      }
    }

    /// <summary>
    /// Reads FullName, so it can throw through the same PrepareException path.
    /// </summary>
    public override string ToString()
    {
      return this.FullName;
    }

    #endregion

    #region Internal Methods

    internal void ApplyPropertiesFrom( FileSystemItem sourceItem )
    {
      this.ApplyPropertiesFrom( FileSystemEvents.Empty, null, sourceItem );
    }

    /// <summary>
    /// Copies properties from sourceItem onto this item. Neither side may be a root, and this item
    /// must not be read-only. Unlike ApplyPropertiesTo, the target's DoApplyPropertiesFrom does the
    /// work, the session is created for the source, and no OnItemCompleted is raised.
    /// </summary>
    internal void ApplyPropertiesFrom( FileSystemEvents events, object userData, FileSystemItem sourceItem )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      if( sourceItem == null )
        throw new ArgumentNullException( "sourceItem" );

      // Check for the root folder
      var folder = this as AbstractFolder;

      if( ( folder != null ) && ( folder.IsRoot == true ) )
        throw new ItemIsRootFolderException( this );

      folder = sourceItem as AbstractFolder;
      if( ( folder != null ) && ( folder.IsRoot == true ) )
        throw new ItemIsRootFolderException( sourceItem );

      if( ( this.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
        throw new ItemIsReadOnlyException( this );

      try
      {
        FileSystemEventsSession session = events.CreateSession( sourceItem, userData );

        using( new AutoBatchUpdate( this.BatchUpdateable, events, userData ) )
        {
          session.OnNewItemToProcess( sourceItem, this );

          ItemPair currentItemPair;
          do
          {
            currentItemPair = session.GetNextItemPair( false );
            if( currentItemPair != null )
            {
              currentItemPair.target.DoApplyPropertiesFrom( session, currentItemPair.current );
            }
          }
          while( currentItemPair != null );
        }
      }
      catch( Exception ex )
      {
        if( PrepareException( this, ref ex ) )
          throw;

        throw ex;
      }
    }

    #endregion

    #region Public Methods

    public void ApplyPropertiesTo( FileSystemItem targetItem )
    {
      this.ApplyPropertiesTo( FileSystemEvents.Empty, null, targetItem );
    }

    public void ApplyPropertiesTo( FileSystemEvents events, object userData, FileSystemItem targetItem )
    {
      this.ApplyPropertiesTo( events, userData, null, targetItem );
    }

    /// <summary>
    /// Performs all the checks, then leaves the work to ApplyPropertiesToCore, which does no
    /// checking of its own. The read-only test is on the target because the target is the side
    /// being written.
    /// </summary>
    public void ApplyPropertiesTo( FileSystemEvents events, object userData, object options, FileSystemItem targetItem )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      if( targetItem == null )
        throw new ArgumentNullException( "targetItem" );

      // Neither this item nor the target item can be a root folder
      if( ( this is AbstractFolder ) && ( ( ( AbstractFolder )this ).IsRoot ) )
        throw new ItemIsRootFolderException( this );

      if( ( targetItem is AbstractFolder ) && ( ( ( AbstractFolder )targetItem ).IsRoot ) )
        throw new ItemIsRootFolderException( targetItem );

      if( ( targetItem.Attributes & FileAttributes.ReadOnly ) == FileAttributes.ReadOnly )
        throw new ItemIsReadOnlyException( targetItem );

      this.ApplyPropertiesToCore( events, userData, options, targetItem );
    }

    /// <summary>
    /// The session is created for this source, and the pair (this, target) is queued. For each
    /// pair, the destination first decides through NeedsApplyPropertiesTo whether the source should
    /// write to it; the default is true. The batch update covers the target's root.
    /// </summary>
    protected void ApplyPropertiesToCore( FileSystemEvents events, object userData, object options, FileSystemItem targetItem )
    {
      try
      {
        FileSystemEventsSession session = events.CreateSession( this, userData, options );

        using( new AutoBatchUpdate( targetItem.BatchUpdateable, events, userData ) )
        {
          session.OnNewItemToProcess( this, targetItem );

          ItemPair currentItemPair;
          do
          {
            currentItemPair = session.GetNextItemPair( false );
            if( currentItemPair != null )
            {
              FileSystemItem source = currentItemPair.current;
              FileSystemItem destination = currentItemPair.target;

              if( destination.NeedsApplyPropertiesTo( session, source ) )
                source.DoApplyPropertiesTo( session, destination );

              session.OnItemCompleted();
            }
          }
          while( currentItemPair != null );
        }
      }
      catch( Exception ex )
      {
        if( PrepareException( this, ref ex ) )
          throw;

        throw ex;
      }
    }

    /// <summary>
    /// Public wrapper over DoGetMetadata. Values the item cannot supply keep whatever the caller
    /// passed in.
    /// </summary>
    public void GetMetadata( FileSystemItem targetItem,
      ref DateTime? creationDateTime,
      ref DateTime? lastWriteDateTime,
      ref DateTime? lastAccessDateTime,
      ref FileAttributes? attributes,
      ref object extraMetadata )
    {
      try
      {
        this.DoGetMetadata( targetItem, ref creationDateTime, ref lastWriteDateTime, ref lastAccessDateTime, ref attributes, ref extraMetadata );
      }
      catch( Exception ex )
      {
        if( FileSystemItem.PrepareException( this, ref ex ) )
          throw;

        throw ex;
      }
    }

    /// <summary>
    /// Fills only the values the item supports, reading them through the public getters. This
    /// default ignores targetItem and extraMetadata.
    /// </summary>
    protected virtual void DoGetMetadata( FileSystemItem targetItem,
      ref DateTime? creationDateTime,
      ref DateTime? lastWriteDateTime,
      ref DateTime? lastAccessDateTime,
      ref FileAttributes? attributes,
      ref object extraMetadata )
    {
      if( this.HasCreationDateTime )
        creationDateTime = this.CreationDateTime;

      if( this.HasLastWriteDateTime )
        lastWriteDateTime = this.LastWriteDateTime;

      if( this.HasLastAccessDateTime )
        lastAccessDateTime = this.LastAccessDateTime;

      if( this.HasAttributes )
        attributes = this.Attributes;
    }

    /// <summary>
    /// Writes only non-null values that this item supports. A DateTime.MinValue date is skipped
    /// because the getters return it for unsupported dates: a source that lacks a creation date
    /// yields MinValue, and that value is not copied.
    /// </summary>
    protected virtual void DoSetMetadata( FileSystemEventsSession session, FileSystemItem sourceItem,
      DateTime? creationDateTime,
      DateTime? lastWriteDateTime,
      DateTime? lastAccessDateTime,
      FileAttributes? attributes,
      object extraMetadata )
    {
      if( ( creationDateTime != null )
        && ( creationDateTime != DateTime.MinValue )
        && this.HasCreationDateTime )
        this.CreationDateTime = creationDateTime.Value;

      if( ( lastWriteDateTime != null )
        && ( lastWriteDateTime != DateTime.MinValue )
        && this.HasLastWriteDateTime )
        this.LastWriteDateTime = lastWriteDateTime.Value;

      if( ( lastAccessDateTime != null )
        && ( lastAccessDateTime != DateTime.MinValue )
        && this.HasLastAccessDateTime )
        this.LastAccessDateTime = lastAccessDateTime.Value;

      // Attributes are written after the dates because each date setter throws
      // ItemIsReadOnlyException when the current attributes include ReadOnly. Writing a ReadOnly
      // source attribute first would make the following date writes fail.
      if( ( attributes != null )
        && this.HasAttributes )
        this.Attributes = attributes.Value;
    }

    #endregion

    #region Polymorphic Members

    /// <summary>
    /// Storage-specific members called by the public wrappers. Implementations may throw freely;
    /// the wrappers translate failures through PrepareException.
    /// </summary>
    protected abstract string DoName { get; set; }
    protected abstract string DoFullName { get; }

    /// <summary>
    /// Characters that SetName rejects. The default is the platform's invalid path characters, and
    /// a derived storage can override the set.
    /// </summary>
    protected virtual char[] InvalidChars
    {
      get
      {
        return System.IO.Path.GetInvalidPathChars();
      }
    }

    protected abstract FileAttributes DoAttributes { get; set; }

    protected abstract DateTime DoCreationDateTime { get; set; }

    protected abstract DateTime DoLastWriteDateTime { get; set; }

    protected abstract DateTime DoLastAccessDateTime { get; set; }

    protected abstract AbstractFolder DoParentFolder { get; }

    protected abstract AbstractFolder DoRootFolder { get; }

    /// <summary>
    /// Null when the root folder does not implement IBatchUpdateable. Every AutoBatchUpdate in this
    /// class receives this value or the destination's.
    /// </summary>
    protected virtual IBatchUpdateable BatchUpdateable
    {
      get
      {
        return this.RootFolder as IBatchUpdateable;
      }
    }

    protected abstract bool DoExists { get; }

    /// <summary>
    /// The default support flags are true except for root folders. They feed the Has* wrappers, so
    /// a root reports Directory attributes and MinValue dates.
    /// </summary>
    protected virtual bool DoHasAttributes
    {
      get
      {
        // Root folders do not have attributes
        if( ( this is AbstractFolder ) && ( ( ( AbstractFolder )this ).IsRoot ) )
          return false;

        return true;
      }
    }

    protected virtual bool DoHasCreationDateTime
    {
      get
      {
        // Root folders do not have created date
        if( ( this is AbstractFolder ) && ( ( ( AbstractFolder )this ).IsRoot ) )
          return false;

        return true;
      }
    }

    protected virtual bool DoHasLastWriteDateTime
    {
      get
      {
        // Root folders do not have last write date
        if( ( this is AbstractFolder ) && ( ( ( AbstractFolder )this ).IsRoot ) )
          return false;

        return true;
      }
    }

    protected virtual bool DoHasLastAccessDateTime
    {
      get
      {
        // Root folders do not have last access date
        if( ( this is AbstractFolder ) && ( ( ( AbstractFolder )this ).IsRoot ) )
          return false;

        return true;
      }
    }

    /// <summary>
    /// Empty by default, so any date is accepted. All three date setters call it before writing.
    /// </summary>
    protected virtual void EnsureDateIsValid( DateTime value )
    {
    }

    /// <summary>
    /// The abstract operations below each act on a single item. The List* loops call them one
    /// queued pair at a time.
    /// </summary>
    protected abstract void DoRefresh( FileSystemEventsSession session );

    protected internal abstract void DoCreate( FileSystemEventsSession session );

    protected internal abstract void DoDelete( FileSystemEventsSession session );

    protected abstract void DoCopyTo( FileSystemEventsSession session,
      FileSystemItem destination,
      bool replaceExistingFiles );

    /// <summary>
    /// The default move is a copy followed by a delete. A folder that still has items after the
    /// copy is not deleted. Only the deletion is wrapped, so a deletion failure reaches
    /// ListMoveToCore as ItemFailToDeleteException, while a copy failure keeps its own type.
    /// </summary>
    protected virtual void DoMoveTo( FileSystemEventsSession session,
      FileSystemItem destination,
      bool replaceExistingFiles )
    {
      FileSystemItem source = this;

      this.DoCopyTo( session, destination, replaceExistingFiles );
      bool deleteSource = true;

      // Check if it is a folder...
      if( ( source is AbstractFolder ) && ( ( ( AbstractFolder )source ).GetItems( false ).Length != 0 ) )
      {
        deleteSource = false;
      }

      if( deleteSource )
      {
        // Delete the source. Use a try-catch to throw an ItemFailToDeleteException that
        // is to be handled specially in the list process method.

        try
        {
          this.DoDelete( session );
        }
        catch( Exception ex )
        {
          throw new ItemFailToDeleteException( this, ex );
        }
      }
    }

    public abstract Boolean IsSameAs( FileSystemItem target );

    protected virtual void DoApplyPropertiesFrom( FileSystemEventsSession session, FileSystemItem sourceItem )
    {
    }

    /// <summary>
    /// Asked on the destination in ApplyPropertiesToCore. Returning false skips the write, but the
    /// item is still reported as completed.
    /// </summary>
    protected virtual bool NeedsApplyPropertiesTo( FileSystemEventsSession session, FileSystemItem sourceItem )
    {
      return true;
    }

    /// <summary>
    /// The default hands off to DefaultMethodImplementations, which reads metadata from this item
    /// and writes it onto the target.
    /// </summary>
    protected virtual void DoApplyPropertiesTo( FileSystemEventsSession session, FileSystemItem targetItem )
    {
      DefaultMethodImplementations.DoApplyPropertiesTo( session, this, targetItem );
    }

    protected abstract bool IsPathRooted( string path );

    /// <summary>
    /// Walks upward from this item until it finds an existing parent, then queues the missing items
    /// outermost first. Example: creating a/b/c where only a exists queues c, then inserts b ahead
    /// of it, giving [b, c]; the walk stops at a because a exists.
    /// </summary>
    protected virtual void BuildListForCreate( FileSystemEventsSession session )
    {
      // Find the first existing parent,
      // and build the list for the item creation
      List<FileSystemItem> pathItemList = new List<FileSystemItem>();

      FileSystemItem parent = this;

      do
      {
        // Each item is checked for being a root before it is queued, so a walk that reaches a root
        // that does not exist throws instead of continuing.
        if( ( parent is AbstractFolder ) && ( ( ( AbstractFolder )parent ).IsRoot ) )
          throw new ItemIsRootFolderException( "An attempt was made to create a root folder. If the root folder is a removable drive, make sure a disk is inserted.", parent );

        // Inserting at index 0 keeps the outermost missing item first in the list.
        pathItemList.Insert( 0, parent );
        parent = parent.ParentFolder;
      }
      while( parent.Exists == false );

      foreach( FileSystemItem item in pathItemList )
      {
        session.OnNewItemToProcess( item, null );
      }
    }

    /// <summary>
    /// Listing and creating share one batch update on this item's root, using the events and user
    /// data carried by the session.
    /// </summary>
    internal void BuildAndListCreate( FileSystemEventsSession session )
    {
      using( new AutoBatchUpdate( this.BatchUpdateable, session.Events, session.UserData ) )
      {
        // Build the list
        this.BuildListForCreate( session );

        this.ListCreate( session );
      }
    }

    /// <summary>
    /// Exceptions that are already FileSystemException have their Item filled in when missing, and
    /// are rethrown as they are. Any other exception is checked by the item's IsPublicException, or
    /// by the static filter when item is null. If it is not public, it is wrapped in a
    /// FileSystemInternalException stored back through except, and false tells the caller to throw
    /// that wrapper.
    /// </summary>
    protected static bool PrepareException( FileSystemItem item, ref Exception except )
    {
      bool rethrow = true;

      if( except is FileSystemException )
      {
        FileSystemException fse = ( FileSystemException )except;
        if( fse.Item == null )
          fse.Item = item;

        return rethrow;
      }

      // Each item has a read only property that defines if it's an exception
      // that can be sent back to the user.
      bool result;
      if( item != null )
        result = item.IsPublicException( except );
      else
        result = ExceptionFilter.IsPublicException( except );

      if( result == false )
      {
        rethrow = false;
        except = new FileSystemInternalException( item, except );
      }

      return rethrow;
    }

    /// <summary>
    /// The default defers to ExceptionFilter. A derived storage can override it to let more
    /// exception types through unwrapped.
    /// </summary>
    protected virtual bool IsPublicException( Exception exception )
    {
      return Xceed.Utils.Exceptions.ExceptionFilter.IsPublicException( exception );
    }

    /// <summary>
    /// Factory used by ListCopyToCore when a manager is present; it can be overridden to supply a
    /// different file work item.
    /// </summary>
    protected virtual Xceed.FileSystem.Threading.IMultiThreadItem CreateFileMultiThreadItem( FileSystemEventsSession session,
      ItemPair currentItemPair,
      bool replaceExistingFiles )
    {
      return new AbstractFile.FileMultiThreadItem( session, currentItemPair, replaceExistingFiles );
    }

    /// <summary>
    /// Folder counterpart of CreateFileMultiThreadItem.
    /// </summary>
    protected virtual Xceed.FileSystem.Threading.IMultiThreadItem CreateFolderMultiThreadItem( FileSystemEventsSession session,
      ItemPair currentItemPair,
      bool replaceExistingFiles )
    {
      return new AbstractFolder.FolderMultiThreadItem( session, currentItemPair, replaceExistingFiles );
    }

    /// <summary>
    /// Queues the ItemPair list for an operation. CopyTo passes forward true with the target
    /// folder, Delete passes forward false with no destination, and MoveTo passes forward false
    /// with its target. All three ask for a recursive listing that includes self and folders, with
    /// an empty filter array.
    /// </summary>
    protected internal abstract void BuildList(
      FileSystemEventsSession session,
      FileSystemItem destination,
      bool forward,
      bool recursive,
      bool includeSelf,
      bool includeFolders,
      Filter[] filters );

    #endregion

    /// <summary>
    /// Default property transfer. A null source or target makes it do nothing.
    /// </summary>
    internal static class DefaultMethodImplementations
    {
      public static void DoApplyPropertiesTo( FileSystemEventsSession session, FileSystemItem sourceItem, FileSystemItem targetItem )
      {
        if( ( sourceItem == null ) || ( targetItem == null ) )
          return;

        // Every value starts as null, so anything DoGetMetadata does not fill is skipped by
        // DoSetMetadata, and the target keeps its own value.
        FileAttributes? attributes = default( FileAttributes? );
        DateTime? creationDateTime = default( DateTime? );
        DateTime? lastWriteDateTime = default( DateTime? );
        DateTime? lastAccessDateTime = default( DateTime? );

        object extraMetadata = null;

        // The target is passed to the source's DoGetMetadata, and extraMetadata travels unchanged
        // from the getter to the setter, so the two overrides can agree on what it holds.
        sourceItem.DoGetMetadata( targetItem, ref creationDateTime, ref lastWriteDateTime, ref lastAccessDateTime, ref attributes, ref extraMetadata );

        targetItem.DoSetMetadata( session, sourceItem, creationDateTime, lastWriteDateTime, lastAccessDateTime, attributes, extraMetadata );
      }
    }
  }
}
