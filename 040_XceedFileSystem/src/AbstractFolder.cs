/*
 * Provides the base behaviour for folders in an abstract file system: it turns relative names into
 * file and folder objects, lists children with filters, and copies or moves folder contents.
 * Public methods check their arguments, open a FileSystemEventsSession from the caller's events
 * and user data, and then call protected Do* members that subclasses implement or override.
 * Failures go through the session's exception callbacks, which pick Cancel (rethrow), Retry (loop)
 * or another action (return null or an empty array), and then through
 * FileSystemItem.PrepareException. Copy and move first call BuildList to queue source/destination
 * pairs on the session, then run ListCopyTo or ListMoveTo on that queue inside AutoBatchUpdate
 * scopes.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Xceed.FileSystem.Threading;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Paths;
using Paths = Xceed.Utils.Paths;

#endregion

namespace Xceed.FileSystem
  {
  public abstract class AbstractFolder : FileSystemItem
  {
    #region FolderMultiThreadItem private class

    /// <summary>
    /// Wraps a queued folder pair so the multithread pipeline can handle it. All the work happens
    /// in Process, through DoCopyTo, with no buffer or destination stream.
    /// </summary>
    internal class FolderMultiThreadItem : FileSystemMultiThreadItem
    {
      #region Constructors

      public FolderMultiThreadItem( FileSystemEventsSession session, ItemPair itemPair, bool replaceExistingFiles )
        : base( session, itemPair, replaceExistingFiles )
      {
      }

      #endregion Constructors

      #region Internal overrides

      /// <summary>
      /// Returns false for every folder pair, whatever its state.
      /// </summary>
      public override bool CanBeProcessed()
      {
        return false;
      }

      public override void Setup( Stream bufferStream )
      {
        base.Setup( bufferStream );
      }

      /// <summary>
      /// The cast requires the pair's current item to be an AbstractFolder. Any exception from
      /// DoCopyTo propagates out of Process instead of being reported through the out parameter,
      /// which is set to null only after success.
      /// </summary>
      public override void Process( out Exception exception )
      {
        AbstractFolder current = ( AbstractFolder )this.ItemPairInternal.current;
        FileSystemItem target = this.ItemPairInternal.target;

        current.DoCopyTo( this.SessionInternal, target, this.ReplaceExistingFilesInternal );
        exception = null;
      }

      /// <summary>
      /// Left empty because Process opens nothing that needs releasing.
      /// </summary>
      public override void ProcessEnded( Exception exception )
      {
      }

      public override void Complete( bool success, Exception exception )
      {
        base.Complete( success, exception );
      }

      /// <summary>
      /// A folder has no content to write, so no destination stream is opened.
      /// </summary>
      public override Stream OpenPhysicalDestination()
      {
        return null;
      }

      #endregion Internal overrides
    }

    #endregion FolderMultiThreadItem private class

    #region Public Members

    /// <summary>
    /// Reads the virtual DoIsRoot, which subclasses can override or feed through m_isRoot.
    /// </summary>
    public bool IsRoot
    {
      get
      {
        try
        {
          return this.DoIsRoot;
        }
        catch( Exception ex )
        {
          // This pattern recurs in every public member. When PrepareException returns true, the
          // original exception is rethrown with its stack intact; otherwise the exception it
          // placed in ex is thrown.
          if( FileSystemItem.PrepareException( this, ref ex ) )
            throw;

          throw ex;
        }
      }
    }

    /// <summary>
    /// Uses FileSystemEvents.Empty with no user data, so no caller callbacks can steer errors or
    /// retries.
    /// </summary>
    public AbstractFile CreateFile( string relativeName, bool replaceIfExists )
    {
      return this.CreateFile( FileSystemEvents.Empty, null, relativeName, replaceIfExists );
    }

    /// <summary>
    /// The target is resolved by the plain GetFile overload, so path errors during this lookup go
    /// to FileSystemEvents.Empty, not to the caller's events.
    /// </summary>
    public AbstractFile CreateFile( FileSystemEvents events, object userData, string relativeName, bool replaceIfExists )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      AbstractFile file = this.GetFile( relativeName );

      try
      {
        FileSystemEventsSession session = events.CreateSession( this, userData );
        // Makes callbacks raised during the delete report this folder as the current item.
        session.CurrentItem = this;

        // Groups the optional delete and the create into one batch on this folder. When
        // BatchUpdateable is not an IBatchUpdateable, AutoBatchUpdate does nothing.
        using( new AutoBatchUpdate( this.BatchUpdateable, events, userData ) )
        {
          if( file.Exists )
          {
            // This exception is caught by the outer catch below and passes through
            // PrepareException like any other failure.
            if( !replaceIfExists )
              throw new ItemAlreadyExistsException( file );

            // The handler decides each delete failure: Cancel rethrows, Retry attempts the delete
            // again, and any other action returns null without creating the file.
            bool retry = false;
            do
            {
              try
              {
                file.DoDelete( session );
              }
              catch( Exception ex )
              {
                ItemExceptionAction action = session.OnException( ex );
                if( action == ItemExceptionAction.Cancel )
                  throw;

                retry = ( action == ItemExceptionAction.Retry );
                if( !retry )
                  return null;
              }
            }
            while( retry );
          }

          // Passes the session's events and user data, so the create raises callbacks to the same
          // listeners as the delete.
          file.Create( session.Events, session.UserData );
          return file;
        }
      }
      catch( Exception ex )
      {
        if( FileSystemItem.PrepareException( this, ref ex ) )
          throw;

        throw ex;
      }
    }

    public AbstractFolder CreateFolder( string relativeName )
    {
      return this.CreateFolder( FileSystemEvents.Empty, null, relativeName );
    }

    /// <summary>
    /// Unlike CreateFile, an existing folder is not an error: it is returned unchanged, so repeated
    /// calls are harmless.
    /// </summary>
    public AbstractFolder CreateFolder( FileSystemEvents events, object userData, string relativeName )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      AbstractFolder folder = this.GetFolder( relativeName );

      try
      {
        FileSystemEventsSession session = events.CreateSession( this, userData );
        session.CurrentItem = this;

        using( new AutoBatchUpdate( this.BatchUpdateable, events, userData ) )
        {
          if( folder.Exists )
            return folder;

          folder.Create( session.Events, session.UserData );
          return folder;
        }
      }
      catch( Exception ex )
      {
        if( FileSystemItem.PrepareException( this, ref ex ) )
          throw;

        throw ex;
      }
    }

    public AbstractFile GetFile( string relativeName )
    {
      return this.GetFile( FileSystemEvents.Empty, null, relativeName );
    }

    /// <summary>
    /// Argument checks run inside the retry loop, so a handler can correct a bad name and retry;
    /// only the null checks above happen before the loop and bypass OnPathException.
    /// </summary>
    public AbstractFile GetFile( FileSystemEvents events, object userData, string relativeName )
    {
      AbstractFile result = null;

      if( events == null )
        throw new ArgumentNullException( "events" );

      if( relativeName == null )
        throw new ArgumentNullException( "relativeName" );

      // Keeps the caller's name in currentName because OnPathException may rewrite it by
      // reference; each retry starts from the possibly corrected value.
      string currentName = relativeName;

      FileSystemEventsSession session = events.CreateSession( this, userData );
      bool retry;
      do
      {
        retry = false;
        relativeName = currentName;
        try
        {
          // An empty name fails here inside the try, so it reaches OnPathException like the other
          // validation errors.
          if( relativeName.Length == 0 )
            throw new ArgumentException( "The relative name is empty or contains only whitespace.", "relativeName" );

          int index;
          // IndexOfAny returns the first offending position. The InvalidCharacterInPathException
          // records that index and is passed to ThrowException together with the argument name.
          if( ( index = relativeName.IndexOfAny( this.InvalidChars ) ) != -1 )
          {
            Exception ex = new InvalidCharacterInPathException( relativeName, index, this.InvalidChars, this );
            ThrowException.ThrowArgumentException( "The relative name contains invalid characters.", "relativeName", ex );
          }

          // A trailing separator would name a folder, so file lookups reject it, while GetFolder
          // accepts it.
          if( relativeName.EndsWith( FileSystemItem.FolderSeparator ) )
            throw new ArgumentException( "The relative name specifies a folder without a file name.", "relativeName" );

          if( IsPathRooted( relativeName ) )
            throw new ArgumentException( "The relative name cannot be an absolute path.", "relativeName" );

          session.CurrentItem = this;

          // The finally ensures EndSubOperation always pairs with BeginSubOperation, even when the
          // lookup throws.
          events.BeginSubOperation();
          try
          {
            result = this.GetFileFromRelativeName( session, relativeName );
          }
          finally
          {
            events.EndSubOperation();
          }
        }
        catch( Exception ex )
        {
          // Validation failures and lookup errors both reach the handler; Cancel rethrows, Retry
          // loops with currentName, anything else returns null.
          ItemExceptionAction action = session.OnPathException( ex, typeof( AbstractFile ), ref currentName );
          if( action == ItemExceptionAction.Cancel )
          {
            if( FileSystemItem.PrepareException( this, ref ex ) )
              throw;

            throw ex;
          }

          // Retry loops with currentName; any action other than Cancel or Retry ends the loop with
          // a null result.
          if( !( retry = ( action == ItemExceptionAction.Retry ) ) )
          {
            result = null;
            break;
          }
        }
      }
      while( retry );

      return result;
    }

    public AbstractFolder GetFolder( string relativeName )
    {
      return this.GetFolder( FileSystemEvents.Empty, null, relativeName );
    }

    /// <summary>
    /// Follows the same flow as GetFile with the folder type. It has no trailing-separator check,
    /// because GetFolderFromRelativeName pads and trims separators itself.
    /// </summary>
    public AbstractFolder GetFolder( FileSystemEvents events, object userData, string relativeName )
    {
      AbstractFolder result = null;

      if( events == null )
        throw new ArgumentNullException( "events" );

      if( relativeName == null )
        throw new ArgumentNullException( "relativeName" );

      string currentName = relativeName;

      FileSystemEventsSession session = events.CreateSession( this, userData );
      bool retry;
      do
      {
        retry = false;
        relativeName = currentName;
        try
        {
          if( relativeName.Length == 0 )
            throw new ArgumentException( "The relative name is empty or contains only whitespace.", "relativeName" );

          int index;
          if( ( index = relativeName.IndexOfAny( this.InvalidChars ) ) != -1 )
          {
            Exception ex = new InvalidCharacterInPathException( relativeName, index, this.InvalidChars, this );
            ThrowException.ThrowArgumentException( "The relative name contains invalid characters.", "relativeName", ex );
          }

          if( IsPathRooted( relativeName ) )
            throw new ArgumentException( "The relative name cannot be an absolute path.", "relativeName" );

          session.CurrentItem = this;

          events.BeginSubOperation();
          try
          {
            result = this.GetFolderFromRelativeName( session, relativeName );
          }
          finally
          {
            events.EndSubOperation();
          }
        }
        catch( Exception ex )
        {
          ItemExceptionAction action = session.OnPathException( ex, typeof( AbstractFolder ), ref currentName );
          if( action == ItemExceptionAction.Cancel )
          {
            if( FileSystemItem.PrepareException( this, ref ex ) )
              throw;

            throw ex;
          }

          if( !( retry = ( action == ItemExceptionAction.Retry ) ) )
          {
            result = null;
            break;
          }
        }
      }
      while( retry );

      return result;
    }

    public AbstractFile[] GetFiles( bool recursive, params object[] filters )
    {
      return this.GetFiles( FileSystemEvents.Empty, null, recursive, filters );
    }

    /// <summary>
    /// The existence check runs before the try, so ItemDoesNotExistException escapes without going
    /// through PrepareException.
    /// </summary>
    public AbstractFile[] GetFiles( FileSystemEvents events, object userData, bool recursive, params object[] filters )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      if( !this.Exists )
        throw new ItemDoesNotExistException( this );

      // Converts the loosely typed params into Filter objects before any session is opened.
      Filter[] filtersInternal = Filter.GetFiltersFromParams( filters );

      try
      {
        FileSystemEventsSession session = events.CreateSession( this, userData );
        return DoGetFiles( session, recursive, filtersInternal );
      }
      catch( Exception ex )
      {
        if( FileSystemItem.PrepareException( this, ref ex ) )
          throw;

        throw ex;
      }
    }

    public AbstractFolder[] GetFolders( bool recursive, params object[] filters )
    {
      return this.GetFolders( FileSystemEvents.Empty, null, recursive, filters );
    }

    /// <summary>
    /// Shares its argument and existence handling with GetFiles. Only the Do* call differs.
    /// </summary>
    public AbstractFolder[] GetFolders( FileSystemEvents events, object userData, bool recursive, params object[] filters )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      if( !this.Exists )
        throw new ItemDoesNotExistException( this );

      Filter[] filtersInternal = Filter.GetFiltersFromParams( filters );

      try
      {
        FileSystemEventsSession session = events.CreateSession( this, userData );
        return this.DoGetFolders( session, recursive, filtersInternal );
      }
      catch( Exception ex )
      {
        if( FileSystemItem.PrepareException( this, ref ex ) )
          throw;

        throw ex;
      }
    }

    public FileSystemItem[] GetItems( bool recursive )
    {
      return this.GetItems( FileSystemEvents.Empty, null, recursive );
    }

    /// <summary>
    /// Failures while listing go to OnException: Cancel rethrows, Retry lists again, and any other
    /// action falls out of the loop.
    /// </summary>
    public FileSystemItem[] GetItems( FileSystemEvents events, object userData, bool recursive )
    {
      if( events == null )
        throw new ArgumentNullException( "events" );

      try
      {
        FileSystemEventsSession session = events.CreateSession( this, userData );

        bool retry = false;
        do
        {
          retry = false;
          try
          {
            return DoGetItems( session, recursive );
          }
          catch( Exception exception )
          {
            ItemExceptionAction action = session.OnException( exception );
            if( action == ItemExceptionAction.Cancel )
              throw;

            retry = ( action == ItemExceptionAction.Retry );
          }
        }
        while( retry );

        // Reached only after a skip action. Callers get an empty array, never null, from this
        // overload.
        return new FileSystemItem[] { };
      }
      catch( Exception ex )
      {
        if( FileSystemItem.PrepareException( this, ref ex ) )
          throw;

        throw ex;
      }
    }

    /// <summary>
    /// Passes includeFolders as false, so only files are queued, although subfolders are still
    /// walked when recursive is set.
    /// </summary>
    public void CopyFilesTo( AbstractFolder destinationFolder, bool recursive, bool replaceExistingFiles, params object[] filters )
    {
      FileSystemEvents events = FileSystemEvents.Empty;

      this.CopyItemsTo( events, null, destinationFolder, recursive, false, replaceExistingFiles, filters );
    }

    public void CopyFilesTo( FileSystemEvents events, object userData, AbstractFolder destinationFolder, bool recursive, bool replaceExistingFiles, params object[] filters )
    {
      this.CopyItemsTo( events, userData, destinationFolder, recursive, false, replaceExistingFiles, filters );
    }

    public void CopyItemsTo( AbstractFolder destinationFolder, bool recursive, bool replaceExistingFiles, params object[] filters )
    {
      FileSystemEvents events = FileSystemEvents.Empty;

      this.CopyItemsTo( events, null, destinationFolder, recursive, true, replaceExistingFiles, filters );
    }

    public void CopyItemsTo( FileSystemEvents events, object userData, AbstractFolder destinationFolder, bool recursive, bool replaceExistingFiles, params object[] filters )
    {
      this.CopyItemsTo( events, userData, destinationFolder, recursive, true, replaceExistingFiles, filters );
    }

    /// <summary>
    /// Both public copy flavours end here; includeFolders is the only thing that separates copying
    /// files from copying items.
    /// </summary>
    protected void CopyItemsTo( FileSystemEvents events, object userData, AbstractFolder destinationFolder, bool recursive, bool includeFolders, bool replaceExistingFiles, params object[] filters )
    {
      if( destinationFolder == null )
        throw new ArgumentNullException( "destinationFolder" );

      if( events == null )
        throw new ArgumentNullException( "events" );

      Filter[] filtersInternal = Filter.GetFiltersFromParams( filters );

      try
      {
        // This CreateSession overload takes destinationFolder, so the session is tied to the
        // target as well as this folder.
        FileSystemEventsSession session = this.CreateSession( events, userData, destinationFolder );

        // forward=true queues this folder first and its contents after it. includeSelf=true lets
        // the folder itself become a queued item when includeFolders is set and the filters match.
        BuildList( session, destinationFolder, true, recursive, true, includeFolders, filtersInternal );

        // Only the destination is batched for a copy, since the source is only read.
        using( new AutoBatchUpdate( destinationFolder.BatchUpdateable, events, userData ) )
        {
          // Returns before ListCopyTo when BuildList queued nothing, for example when every filter
          // rejected the items.
          if( session.IsEmpty )
            return;

          ListCopyTo( session, replaceExistingFiles );
        }
      }
      catch( Exception ex )
      {
        if( FileSystemItem.PrepareException( this, ref ex ) )
          throw;

        throw ex;
      }
    }

    public void MoveFilesTo( AbstractFolder destinationFolder, bool recursive, bool replaceExistingFiles, params object[] filters )
    {
      FileSystemEvents events = FileSystemEvents.Empty;

      this.MoveItemsTo( events, null, destinationFolder, recursive, false, replaceExistingFiles, filters );
    }

    public void MoveFilesTo( FileSystemEvents events, object userData, AbstractFolder destinationFolder, bool recursive, bool replaceExistingFiles, params object[] filters )
    {
      this.MoveItemsTo( events, userData, destinationFolder, recursive, false, replaceExistingFiles, filters );
    }

    public void MoveItemsTo( AbstractFolder destinationFolder, bool recursive, bool replaceExistingFiles, params object[] filters )
    {
      FileSystemEvents events = FileSystemEvents.Empty;

      this.MoveItemsTo( events, null, destinationFolder, recursive, true, replaceExistingFiles, filters );
    }

    public void MoveItemsTo( FileSystemEvents events, object userData, AbstractFolder destinationFolder, bool recursive, bool replaceExistingFiles, params object[] filters )
    {
      this.MoveItemsTo( events, userData, destinationFolder, recursive, true, replaceExistingFiles, filters );
    }

    /// <summary>
    /// Follows the same flow as CopyItemsTo, but with forward=false, which queues every folder
    /// after everything beneath it.
    /// </summary>
    protected void MoveItemsTo( FileSystemEvents events, object userData, AbstractFolder destinationFolder, bool recursive, bool includeFolders, bool replaceExistingFiles, params object[] filters )
    {
      if( destinationFolder == null )
        throw new ArgumentNullException( "destinationFolder" );

      if( events == null )
        throw new ArgumentNullException( "events" );

      Filter[] filtersInternal = Filter.GetFiltersFromParams( filters );

      try
      {
        FileSystemEventsSession session = this.CreateSession( events, userData, destinationFolder );

        BuildList( session, destinationFolder, false, recursive, true, includeFolders, filtersInternal );

        // A move changes both sides, so the source and destination are each batched. The nested
        // using ends the destination batch first.
        using( new AutoBatchUpdate( this.BatchUpdateable, events, userData ) )
        {
          using( new AutoBatchUpdate( destinationFolder.BatchUpdateable, events, userData ) )
          {
            if( session.IsEmpty )
              return;

            ListMoveTo( session, replaceExistingFiles );
          }
        }
      }
      catch( Exception ex )
      {
        if( FileSystemItem.PrepareException( this, ref ex ) )
          throw;

        throw ex;
      }
    }

    public AbstractFile CreateTempFile()
    {
      // Names are random GUIDs with a .tmp extension. The loop draws new names until one does not
      // exist yet.
      AbstractFile file = this.GetFile( Guid.NewGuid().ToString() + ".tmp" );
      while( file.Exists )
        file = this.GetFile( Guid.NewGuid().ToString() + ".tmp" );

      try
      {
        file.Create();
        return file;
      }
      catch( Exception ex )
      {
        // Any failure from Create is wrapped, with the file attached, in a
        // FileSystemInternalException.
        throw new FileSystemInternalException( "Generated temporary filename was not unique.", file, ex );
      }
    }

    #endregion Public Members

    #region Internal Members

    /// <summary>
    /// Copying a folder item only creates the destination folder and copies this folder's
    /// properties to it. Children are separate queued items, so nothing below this folder is
    /// touched. If the destination already exists, this method does nothing, and its properties are
    /// not updated.
    /// </summary>
    protected override void DoCopyTo( FileSystemEventsSession session, FileSystemItem destination, bool replaceExistingFiles )
    {
      if( !this.Exists )
        throw new ItemDoesNotExistException( this );

      if( !destination.Exists )
      {
        FileSystemEvents events = session.Events;
        events.BeginSubOperation();
        try
        {
          // Create and ApplyPropertiesTo each get their own sub-operation bracket, closed in a
          // finally.
          destination.Create( events, session.UserData );
        }
        finally
        {
          events.EndSubOperation();
        }
        events.BeginSubOperation();
        try
        {
          this.ApplyPropertiesTo( session.Events, session.UserData, destination );
        }
        finally
        {
          events.EndSubOperation();
        }
      }
    }

    /// <summary>
    /// Backing value for the default DoIsRoot; subclasses set it or override the property.
    /// </summary>
    protected bool m_isRoot;

    protected virtual bool DoIsRoot
    {
      get
      {
        return m_isRoot;
      }
    }

    /// <summary>
    /// Walks the name one segment at a time, calling itself again on the folder for each segment.
    /// After the alternate separator is normalized, a leading separator restarts from RootFolder,
    /// "./" stays in this folder, and "../" moves to ParentFolder.
    /// </summary>
    private AbstractFile GetFileFromRelativeName( FileSystemEventsSession session, string relativeName )
    {
      relativeName = relativeName.Replace( Paths.Path.AltDirectorySeparatorChar, Paths.Path.DirectorySeparatorChar );

      if( relativeName.StartsWith( FileSystemItem.FolderSeparator ) )
      {
        return this.RootFolder.GetFileFromRelativeName( session, relativeName.Remove( 0, FileSystemItem.FolderSeparator.Length ) );
      }

      if( relativeName.StartsWith( "." + Paths.Path.DirectorySeparatorString ) )
      {
        return this.GetFileFromRelativeName( session, relativeName.Remove( 0, ( "." + FileSystemItem.FolderSeparator ).Length ) );
      }

      if( relativeName.StartsWith( ".." + Paths.Path.DirectorySeparatorString ) )
      {
        if( this.ParentFolder == null )
          throw new FileSystemException( "GetFile was called with a relative name referring to the folder's parent (\"..\") on a folder that has no parent.", this );

        return this.ParentFolder.GetFileFromRelativeName( session, relativeName.Remove( 0, ( ".." + FileSystemItem.FolderSeparator ).Length ) );
      }

      string parentPath = string.Empty;
      parentPath = Paths.Path.GetDirectoryNameSimple( relativeName );

      // A non-empty directory part means at least one folder segment remains. For
      // a<sep>b<sep>c.txt, name becomes a and path becomes b<sep>c.txt, which the a folder
      // resolves next.
      if( parentPath.Length > 0 )
      {
        parentPath = parentPath.EndsWith( FileSystemItem.FolderSeparator ) ? parentPath : parentPath + Paths.Path.DirectorySeparatorString;

        string name = parentPath.Substring( 0, parentPath.IndexOf( Paths.Path.DirectorySeparatorChar ) );
        string path = relativeName.Remove( 0, relativeName.IndexOf( Paths.Path.DirectorySeparatorChar ) + 1 );

        // Skips the scanning notice for this folder when the rest of the path starts with "../" or
        // a separator, because that path climbs to a parent or the root.
        if( !path.StartsWith( ( ".." + Paths.Path.DirectorySeparatorString ) )
        && !path.StartsWith( FileSystemItem.FolderSeparator ) )
          session.OnScanningFolder( this );

        AbstractFolder folder = this.DoGetFolder( session, name );

        return folder.GetFileFromRelativeName( session, path );
      }

      // Only a single file name remains, so DoGetFile resolves it within this folder.
      session.OnScanningFolder( this );

      return this.DoGetFile( session, relativeName );
    }

    /// <summary>
    /// Works like GetFileFromRelativeName, but any name may end with a separator.
    /// </summary>
    private AbstractFolder GetFolderFromRelativeName( FileSystemEventsSession session, string relativeName )
    {
      relativeName = relativeName.Replace( Paths.Path.AltDirectorySeparatorChar, Paths.Path.DirectorySeparatorChar );

      if( relativeName.StartsWith( FileSystemItem.FolderSeparator ) )
      {
        return this.RootFolder.GetFolderFromRelativeName( session, relativeName.Remove( 0, FileSystemItem.FolderSeparator.Length ) );
      }

      if( relativeName.StartsWith( "." + Paths.Path.DirectorySeparatorString ) )
      {
        return this.GetFolderFromRelativeName( session, relativeName.Remove( 0, ( "." + FileSystemItem.FolderSeparator ).Length ) );
      }

      if( relativeName.StartsWith( ".." + Paths.Path.DirectorySeparatorString ) )
      {
        if( this.ParentFolder == null )
          throw new FileSystemException( "GetFolder was called with a relative name referring to the folder's parent (\"..\") on a folder that has no parent.", this );

        return this.ParentFolder.GetFolderFromRelativeName( session, relativeName.Remove( 0, ( ".." + FileSystemItem.FolderSeparator ).Length ) );
      }

      // Appending a separator guarantees IndexOf finds one below. For a<sep>b it becomes
      // a<sep>b<sep>, with name a and path b<sep>. That second call then gets an empty path, trims
      // the separator, and asks DoGetFolder for b.
      relativeName = relativeName.EndsWith( FileSystemItem.FolderSeparator ) ? relativeName : relativeName + Paths.Path.DirectorySeparatorString;
      string path = relativeName.Remove( 0, relativeName.IndexOf( Paths.Path.DirectorySeparatorChar ) + 1 );

      if( path.Length > 0 )
      {
        string name = relativeName.Substring( 0, relativeName.IndexOf( Paths.Path.DirectorySeparatorChar ) );

        if( !path.StartsWith( ( ".." + Paths.Path.DirectorySeparatorString ) )
        && !path.StartsWith( FileSystemItem.FolderSeparator ) )
          session.OnScanningFolder( this );

        AbstractFolder folder = this.DoGetFolder( session, name );

        return folder.GetFolderFromRelativeName( session, path );
      }

      // TrimEnd strips every trailing separator, so a name with doubled trailing separators
      // resolves to the same folder.
      relativeName = relativeName.TrimEnd( Paths.Path.DirectorySeparatorChar );
      session.OnScanningFolder( this );

      return this.DoGetFolder( session, relativeName );
    }

    /// <summary>
    /// Subclasses supply the immediate children. DoGetFile and DoGetFolder receive a single segment
    /// with no separators.
    /// </summary>
    protected abstract FileSystemItem[] DoGetChildItems( FileSystemEventsSession session );

    protected abstract AbstractFile DoGetFile( FileSystemEventsSession session, string fileName );

    protected abstract AbstractFolder DoGetFolder( FileSystemEventsSession session, string folderName );

    /// <summary>
    /// Each level is listed through the public GetItems, so every folder opens its own session from
    /// the same events and gets the retry/skip handling. A file is kept when all filters match. A
    /// subfolder is descended into unless the Recurse-scope check returns Deny.
    /// </summary>
    protected virtual AbstractFile[] DoGetFiles( FileSystemEventsSession session, bool recursive, Filter[] filters )
    {
      FileSystemItem[] items = this.GetItems( session.Events, session.UserData, false );
      List<AbstractFile> resultList = new List<AbstractFile>();

      AbstractFolder folder;
      AbstractFile file;
      foreach( FileSystemItem item in items )
      {
        if( ( file = item as AbstractFile ) != null )
        {
          if( Filter.IsItemMatchingAll( item, filters ) )
            resultList.Add( file );
        }
        else if( recursive )
        {
          folder = item as AbstractFolder;
          if( Filter.IsItemMatchingAll( folder, FilterScope.Recurse, filters ) != FilterResult.Deny )
            resultList.AddRange( folder.DoGetFiles( session, recursive, filters ) );
        }
      }

      return resultList.ToArray();
    }

    /// <summary>
    /// Adding a folder and descending into it are separate tests, so a subfolder the filters reject
    /// can still contribute matching folders from beneath it.
    /// </summary>
    protected virtual AbstractFolder[] DoGetFolders( FileSystemEventsSession session, bool recursive, Filter[] filters )
    {
      FileSystemItem[] items = this.GetItems( session.Events, session.UserData, false );
      List<AbstractFolder> resultList = new List<AbstractFolder>();

      AbstractFolder folder;
      foreach( FileSystemItem item in items )
      {
        folder = item as AbstractFolder;
        if( folder != null )
        {
          if( Filter.IsItemMatchingAll( folder, filters ) )
            resultList.Add( folder );

          if( recursive && Filter.IsItemMatchingAll( folder, FilterScope.Recurse, filters ) != FilterResult.Deny )
            resultList.AddRange( folder.DoGetFolders( session, recursive, filters ) );
        }
      }

      return resultList.ToArray();
    }

    /// <summary>
    /// The existence check and the scanning notice run at every level, because the recursion calls
    /// DoGetItems on each subfolder.
    /// </summary>
    protected virtual FileSystemItem[] DoGetItems( FileSystemEventsSession session, bool recursive )
    {
      if( !this.Exists )
        throw new ItemDoesNotExistException( this );

      session.OnScanningFolder( this );

      FileSystemItem[] result = DoGetChildItems( session );

      // The result lists the direct children first, then each subfolder's full subtree in child
      // order. For children F1, x.txt and F2, that is F1, x.txt, F2, then everything under F1,
      // then everything under F2.
      if( recursive )
      {
        List<FileSystemItem> tmpList = new List<FileSystemItem>();
        tmpList.AddRange( result );

        foreach( FileSystemItem item in result )
        {
          if( item is AbstractFolder )
          {
            tmpList.AddRange( ( ( AbstractFolder )item ).DoGetItems( session, true ) );
          }
        }

        return tmpList.ToArray();
      }

      return result;
    }

    /// <summary>
    /// Queues work on the session in dependency order. forward=true yields this folder, then its
    /// files, then its subfolders, recursively. forward=false yields subfolders (recursively)
    /// first, then files, then this folder, so each folder is queued after everything inside it.
    /// </summary>
    internal protected override void BuildList( FileSystemEventsSession session, FileSystemItem destination, bool forward, bool recursive, bool includeSelf, bool includeFolders, Filter[] filters )
    {
      FileSystemEvents events = session.Events;
      object userData = session.UserData;

      FileSystemItem[] items = this.GetItems( events, userData, false );
      // destination may be null. The null case is handled below by queuing items with a null
      // destination.
      AbstractFolder destinationFolder = ( AbstractFolder )destination;

      if( forward )
      {
        if( includeSelf && includeFolders && Filter.IsItemMatchingAll( this, filters ) )
          session.OnNewItemToProcess( this, destination );

        foreach( FileSystemItem item in items )
        {
          if( item is AbstractFile )
          {
            if( destination != null )
            {
              string name = item.Name;
              // The matching destination item is looked up with the session's events. A null
              // result from a skipped path error leaves this file unqueued.
              AbstractFile destinationFile = destinationFolder.GetFile( events, userData, name );

              if( destinationFile != null )
                item.BuildList( session, destinationFile, false, false, true, false, filters );
            }
            else
              item.BuildList( session, null, false, false, true, false, filters );
          }
        }

        foreach( FileSystemItem item in items )
        {
          if( item is AbstractFolder )
          {
            if( recursive )
            {
              // Descends only when the Recurse-scope check does not deny the folder. The
              // subfolder's own BuildList, with includeSelf true, decides whether it is queued
              // itself.
              if( Filter.IsItemMatchingAll( item, FilterScope.Recurse, filters ) != FilterResult.Deny )
              {
                if( destination != null )
                {
                  string name = item.Name;
                  AbstractFolder destinationSubfolder = destinationFolder.GetFolder( events, userData, name );

                  if( destinationSubfolder != null )
                    item.BuildList( session, destinationSubfolder, true, true, true, includeFolders, filters );
                }
                else
                  item.BuildList( session, null, true, true, true, includeFolders, filters );
              }
            }

            else if( includeFolders && Filter.IsItemMatchingAll( item, filters ) )
            {
              if( destination != null )
              {
                string name = item.Name;
                AbstractFolder destinationSubfolder = destinationFolder.GetFolder( events, userData, name );

                if( destinationSubfolder != null )
                  session.OnNewItemToProcess( item, destinationSubfolder );
              }
              else
                session.OnNewItemToProcess( item, null );
            }
          }
        }
      }
      else
      {
        foreach( FileSystemItem item in items )
        {
          if( item is AbstractFolder )
          {
            // In this branch, each subfolder is descended into whenever recursive is set.
            if( recursive )
            {
              if( destination != null )
              {
                string name = item.Name;
                AbstractFolder destinationSubfolder = destinationFolder.GetFolder( events, userData, name );

                if( destinationSubfolder != null )
                  item.BuildList( session, destinationSubfolder, false, true, true, includeFolders, filters );
              }
              else
                item.BuildList( session, null, false, true, true, includeFolders, filters );
            }
            else if( includeFolders && Filter.IsItemMatchingAll( item, filters ) )
            {
              if( destination != null )
              {
                string name = item.Name;
                AbstractFolder destinationSubfolder = destinationFolder.GetFolder( events, userData, name );

                if( destinationSubfolder != null )
                  session.OnNewItemToProcess( item, destinationSubfolder );
              }
              else
                session.OnNewItemToProcess( item, null );
            }
          }
        }

        foreach( FileSystemItem item in items )
        {
          if( item is AbstractFile )
          {
            if( destination != null )
            {
              string name = item.Name;
              AbstractFile destinationFile = destinationFolder.GetFile( events, userData, name );

              if( destinationFile != null )
                item.BuildList( session, destinationFile, false, false, true, false, filters );
            }
            else
              item.BuildList( session, null, false, false, true, false, filters );
          }
        }

        // Queuing this folder last, after all its contents, is what gives the reverse order used
        // by MoveItemsTo.
        if( includeSelf && includeFolders && Filter.IsItemMatchingAll( this, filters ) )
          session.OnNewItemToProcess( this, destination );
      }
    }

    #endregion Internal Members
  }
  }
