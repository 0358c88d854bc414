/*
 * Presents a folder inside a zip archive as an AbstractFolder and forwards its queries and changes
 * to a ZipHandler that items of the same archive share. The public constructors validate the name
 * and normalize it so it starts and ends with the directory separator. A name that is only a
 * separator is the root, which reports the archive comment and the last disk number. Most members
 * reach the item through a disposable ZipItemHandlerToken, or wrap GetItem in
 * AddReference/ReleaseReference, and pass failures to PrepareException. Child, parent and root
 * lookups build new ZippedFolder, ZippedFile or ZipArchive objects over the same handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xceed.FileSystem;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Paths;
using Xceed.Utils.Storage;
using Xceed.Utils.Streams;
using Xceed.Utils.Strings;
using Path = Xceed.Utils.Paths.Path;

namespace Xceed.Zip
{
  public class ZippedFolder : AbstractFolder
  {

    public ZippedFolder( AbstractFile zipFile, string folderName )
      : this( FileSystemEvents.Empty, null, zipFile, folderName )
    {
    }

    public ZippedFolder( FileSystemEvents events, object userData, AbstractFile zipFile, string folderName )
    {
      // The license check runs before any argument validation, so an unlicensed call fails even
      // when its arguments are valid.
      Licenser.VerifyLicense();

      if( events == null )
        throw new ArgumentNullException( "events" );
      if( zipFile == null )
        throw new ArgumentNullException( "zipFile" );
      if( folderName == null )
        throw new ArgumentNullException( "folderName" );

      // The session passes userData to the events, and it is also used below to ask the caller how
      // to handle a bad path.
      FileSystemEventsSession session = events.CreateSession( this, userData );
      try
      {
        this.m_zipHandler = ZipHandler.GetZipHandler( session, zipFile );
      }
      catch( Exception exception )
      {
        // PrepareException may wrap or replace the error; when it returns null the bare throw
        // rethrows the original and keeps its stack trace. The zipFile overload is used here
        // because m_zipHandler is not assigned yet.
        exception = this.PrepareException( exception, zipFile );
        if( exception != null )
          throw exception;
        else
          throw;
      }

      // The reference keeps the handler alive while the name is validated, and the finally block
      // releases it even if validation throws.
      this.m_zipHandler.AddReference();

      try
      {
        // tryPath holds the candidate name, and the path-exception handler can replace it through
        // ref before a retry.
        string tryPath = folderName;

        bool retry = false;

        do
        {
          retry = false;

          folderName = tryPath;

          try
          {
            // An empty trim array makes TrimEnd strip trailing whitespace, so a name of only
            // spaces becomes empty and is rejected.
            folderName = folderName.TrimEnd( new char[] { } );

            // We need to check for the emptyness of the name after having removed extra whitespace
            if( string.IsNullOrEmpty( folderName ) )
              throw new ArgumentException( "The folder name is empty or contains only whitespace.", "folderName" );

            int index;
            if( ( index = folderName.IndexOfAny( this.InvalidChars ) ) != -1 )
            {
              Exception innerException = new InvalidCharacterInPathException( folderName, index, InvalidChars, this );
              ThrowException.ThrowArgumentException( "The folder name contains invalid characters.", "folderName", innerException );
            }

            // After this step the name uses only the primary separator, so the checks below can
            // compare against a single string form.
            folderName = folderName.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );

            // Adding a leading and a trailing separator turns "a" into "<sep>a<sep>", and an input
            // of only a separator stays a single character, which marks the root.
            if( !folderName.StartsWith( Path.DirectorySeparatorString ) )
              folderName = Path.DirectorySeparatorString + folderName;

            if( !folderName.EndsWith( Path.DirectorySeparatorString ) )
              folderName = folderName + Path.DirectorySeparatorString;
          }
          catch( Exception exception )
          {
            // Any validation error goes to the session's handler. Retry repeats the loop with the
            // possibly edited tryPath, and any other action rethrows the error.
            ItemExceptionAction action = session.OnPathException( exception, this.GetType(), ref tryPath );
            retry = ( action == ItemExceptionAction.Retry );

            if( !retry )
              throw;
          }
        }
        while( retry );
      }
      finally
      {
        this.m_zipHandler.ReleaseReference();
      }

      this.m_fullName = folderName;
      // The root is exactly one separator character, so a length of 1 identifies it.
      this.m_isRoot = ( folderName.Length == 1 );
    }

    public virtual string Comment
    {
      get
      {
        try
        {
          // The root has no entry of its own, so its comment is the archive-wide comment; any
          // other folder uses its own entry's file comment.
          if( this.m_isRoot )
            return this.m_zipHandler.ZipComment;
          else
          {
            // Disposing the token at the end of the using block gives the item handler back even
            // when the property read throws.
            using( ZipItemHandlerToken zipItemHandlerToken = this.m_zipHandler.GetItemToken( this.m_fullName ) )
            {
              return zipItemHandlerToken.ItemHandler.FileComment;
            }
          }
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
      set
      {
        try
        {
          if( this.m_isRoot )
            this.m_zipHandler.ZipComment = value;
          else
          {
            using( ZipItemHandlerToken zipItemHandlerToken = this.m_zipHandler.GetItemToken( this.m_fullName ) )
            {
              zipItemHandlerToken.ItemHandler.FileComment = value;
            }
          }
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    public virtual int DiskNumber
    {
      get
      {
        try
        {
          uint diskNumber;

          // Disk numbers are stored zero-based and shown one-based, and uint.MaxValue maps to 0.
          // For example, a stored 0 returns 1, a stored 2 returns 3, and uint.MaxValue returns 0.
          if( this.m_isRoot )
          {
            uint lastDiskNumber = this.m_zipHandler.LastDiskNumber;
            // The root reports the archive's last disk instead of the disk of a single item.
            return ( lastDiskNumber == uint.MaxValue ) ? 0 : (int)lastDiskNumber + 1;
          }

          using( ZipItemHandlerToken itemToken = this.m_zipHandler.GetItemToken( this.m_fullName ) )
          {
            diskNumber = itemToken.ItemHandler.DiskNumber;
          }

          return ( diskNumber == uint.MaxValue ) ? 0 : (int)diskNumber + 1;
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    [CLSCompliant( false )]
    public ExtraHeaders ExtraHeaders
    {
      get
      {
        // Each extra header whose signature matches one of these three cases adds its flag;
        // headers with any other signature change nothing, so an item without matching headers
        // returns None.
        ExtraHeaders returnValue = ExtraHeaders.None;
        using( ZipItemHandlerToken token = this.m_zipHandler.GetItemToken( this.m_fullName ) )
        {
          foreach( ExtraHeader header in token.ItemHandler.ExtraHeaders )
          {
            switch( header.Signature )
            {
              case 0x000A:
                returnValue |= ExtraHeaders.FileTimes;
                break;

              case 0x5455:
                returnValue |= ExtraHeaders.ExtendedTimeStamp;
                break;

              case 0x554E:
                returnValue |= ExtraHeaders.Unicode;
                break;
            }
          }
        }

        return returnValue;
      }
      set
      {
        // Rejects undefined values before touching the item. Any combination of defined flags is
        // accepted.
        if( ( value & ( ExtraHeaders.Unicode | ExtraHeaders.FileTimes
            | ExtraHeaders.ExtendedTimeStamp | ExtraHeaders.UTF8Filename
            | ExtraHeaders.UTF8Comment ) ) != value )
          throw new ArgumentException( "Unknown extra header flag.", "ExtraHeaders" );

        using( ZipItemHandlerToken token = this.m_zipHandler.GetItemToken( this.m_fullName ) )
        {
          try
          {
            ZipItemHandler itemHandler = token.ItemHandler;
            // The requested flags are applied to the item handler's existing extra-header
            // collection in place.
            ZipArchive.SetExtraHeaders( value, itemHandler.ExtraHeaders );
          }
          finally
          {
            // Because RequiresUpdate sits in finally, the archive is marked for rewriting even
            // when SetExtraHeaders throws after a partial change.
            this.m_zipHandler.RequiresUpdate();
          }
        }
      }
    }

    public override AbstractFile HostFile
    {
      get
      {
        // The host file comes from the handler's LastZipFile, so every folder of the same archive
        // reports the same file.
        return this.m_zipHandler.LastZipFile;
      }
    }

    public virtual TextEncoding TextEncoding
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken token = this.m_zipHandler.GetItemToken( this.m_fullName ) )
          {
            // LanguageEncoding set means the entry uses Unicode text; cleared means the standard
            // encoding.
            return token.ItemHandler.LanguageEncoding ? TextEncoding.Unicode : TextEncoding.Standard;
          }
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    public virtual UnicodeUsagePolicy UnicodeUsagePolicy
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken token = this.m_zipHandler.GetItemToken( this.m_fullName ) )
          {
            // Maps the handler flag: true gives NonASCIIOnly, and false gives Always.
            return token.ItemHandler.UnicodeOnNonASCIIOnly ? UnicodeUsagePolicy.NonASCIIOnly : UnicodeUsagePolicy.Always;
          }
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    public virtual FolderPersistence Persistent
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken token = this.m_zipHandler.GetItemToken( this.m_fullName ) )
          {
            // Reports whether this folder is kept as an entry of its own rather than only implied
            // by its children's paths.
            return token.ItemHandler.FolderPersistent ? FolderPersistence.Persisted : FolderPersistence.NotPersisted;
          }
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
      set
      {
        try
        {
          using( ZipItemHandlerToken token = this.m_zipHandler.GetItemToken( this.m_fullName ) )
          {
            token.ItemHandler.FolderPersistent = ( value == FolderPersistence.Persisted );
          }
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    public long RelativeOffset
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken token = this.m_zipHandler.GetItemToken( this.m_fullName ) )
          {
            // This is the item's position and header size as recorded by the item handler's
            // Location, not a value computed here.
            return token.ItemHandler.Item.Location.Offset;
          }
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    public long HeaderSize
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken token = this.m_zipHandler.GetItemToken( this.m_fullName ) )
          {
            return token.ItemHandler.Item.Location.HeaderSize;
          }
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    protected override char[] InvalidChars
    {
      get
      {
        // Uses the handler's shared list of invalid characters, so the constructor's check and the
        // zip handler reject the same characters.
        return ZipHandler.InvalidChars;
      }
    }

    /// <summary>
    /// A name without a leading separator is resolved against the current parent. For example,
    /// renaming "&lt;sep&gt;a&lt;sep&gt;b&lt;sep&gt;" to "c" gives "c&lt;sep&gt;", which becomes
    /// the parent's full name plus "c&lt;sep&gt;". A name that starts with a separator is used as
    /// an absolute path.
    /// </summary>
    public void SetFullName( string fullName )
    {
      // A trailing separator is added first, so the new name is treated as a folder path whether
      // or not the caller included one.
      if( !fullName.EndsWith( Path.DirectorySeparatorString ) )
        fullName += Path.DirectorySeparatorString;

      using( ZipItemHandlerToken token = this.m_zipHandler.GetItemToken( this.m_fullName ) )
      {
        ZipItemHandler zipItemHandler = token.ItemHandler;

        if( !fullName.StartsWith( Path.DirectorySeparatorString ) )
          fullName = zipItemHandler.ParentFullName + fullName;

        this.SetFullName( zipItemHandler, fullName );
      }
    }

    /// <summary>
    /// Shared by SetFullName and the DoName setter; the caller must already hold a token for
    /// zipItemHandler.
    /// </summary>
    private void SetFullName( ZipItemHandler zipItemHandler, string fullName )
    {
      try
      {
        // The root is a single separator and has no entry to rename, so renaming it throws.
        if( m_isRoot )
          throw new FileSystem.ItemIsRootFolderException( this );

        zipItemHandler.RenameTo( fullName );
        // m_fullName is read back from the handler after the rename, so this object tracks the
        // name in the form the handler stores it.
        this.m_fullName = zipItemHandler.FullName;
      }
      catch( Exception exception )
      {
        exception = this.PrepareException( exception );
        if( exception != null )
          throw exception;
        else
          throw;
      }
    }

    /// <summary>
    /// The internal constructor is used for parent, child and root lookups inside the archive. It
    /// skips the license check and name normalization, so fullName must already start and end with
    /// the separator.
    /// </summary>
    internal ZippedFolder( ZipHandler handler, string fullName )
    {
      if( handler == null )
        throw new ArgumentNullException( "handler" );
      if( fullName == null )
        throw new ArgumentNullException( "fullName" );

      // GetZipHandler is called on the existing handler so this object holds its own registration,
      // which the finalizer gives back.
      this.m_zipHandler = ZipHandler.GetZipHandler( handler );
      this.m_fullName = fullName;
      this.m_isRoot = ( fullName.Length == 1 );
    }

    /// <summary>
    /// Every constructor obtains a handler through GetZipHandler, and this finalizer releases it
    /// with RemoveZipHandler. The null check covers a public constructor that threw before
    /// assigning m_zipHandler.
    /// </summary>
    ~ZippedFolder()
    {
      if( this.m_zipHandler != null )
        ZipHandler.RemoveZipHandler( this.m_zipHandler );
    }

    protected override string DoName
    {
      get
      {
        try
        {
          // The trailing separator is trimmed so the last segment is taken: "<sep>a<sep>b<sep>"
          // becomes "<sep>a<sep>b", which gives "b". ReplaceNull handles the case where no name is
          // returned.
          return StringCheck.ReplaceNull( Path.GetFileNameSimple( m_fullName.TrimEnd( Path.DirectorySeparatorChar ) ) );
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
      set
      {
        using( ZipItemHandlerToken token = this.m_zipHandler.GetItemToken( this.m_fullName ) )
        {
          ZipItemHandler zipItemHandler = token.ItemHandler;

          // The new full name is built as the parent path plus the new name and a trailing
          // separator, so a rename keeps the folder under the same parent.
          string fullName = zipItemHandler.ParentFullName + value + Path.DirectorySeparatorString;
          this.SetFullName( zipItemHandler, fullName );
        }
      }
    }

    protected override string DoFullName
    {
      get
      {
        try
        {
          return this.m_fullName;
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    protected override FileAttributes DoAttributes
    {
      get
      {
        // Unlike the token-based members, the handler is fetched before AddReference. The
        // reference then covers only the property access, and the finally block releases it.
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        this.m_zipHandler.AddReference();

        try
        {
          return zipItemHandler.FileAttributes;
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          this.m_zipHandler.ReleaseReference();
        }
      }
      set
      {
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( this.m_fullName, false );
        this.m_zipHandler.AddReference();

        try
        {
          zipItemHandler.FileAttributes = value;
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          this.m_zipHandler.ReleaseReference();
        }
      }
    }

    protected override bool DoHasCreationDateTime
    {
      get
      {
        // The root has no entry, so it reports no creation or last-access time; every other folder
        // reports both.
        if( DoIsRoot )
          return false;
        return true;
      }
    }

    protected override DateTime DoCreationDateTime
    {
      get
      {
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        this.m_zipHandler.AddReference();

        try
        {
          return zipItemHandler.CreationDateTime;
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          this.m_zipHandler.ReleaseReference();
        }
      }
      set
      {
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( this.m_fullName, false );
        this.m_zipHandler.AddReference();

        try
        {
          zipItemHandler.CreationDateTime = value;
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          this.m_zipHandler.ReleaseReference();
        }
      }
    }

    protected override DateTime DoLastWriteDateTime
    {
      get
      {
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( this.m_fullName, false );
        this.m_zipHandler.AddReference();

        try
        {
          return zipItemHandler.LastModifiedDateTime;
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          this.m_zipHandler.ReleaseReference();
        }
      }
      set
      {
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( this.m_fullName, false );
        this.m_zipHandler.AddReference();

        try
        {
          // DateTime.MinValue is ignored and leaves the stored time unchanged, so a caller can
          // pass it to mean "no value".
          if( value != DateTime.MinValue )
            zipItemHandler.LastModifiedDateTime = value;
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          this.m_zipHandler.ReleaseReference();
        }
      }
    }

    protected override bool DoHasLastAccessDateTime
    {
      get
      {
        if( DoIsRoot )
          return false;
        return true;
      }
    }

    protected override DateTime DoLastAccessDateTime
    {
      get
      {
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        this.m_zipHandler.AddReference();

        try
        {
          return zipItemHandler.LastAccessDateTime;
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          this.m_zipHandler.ReleaseReference();
        }
      }
      set
      {
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        this.m_zipHandler.AddReference();

        try
        {
          zipItemHandler.LastAccessDateTime = value;
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          this.m_zipHandler.ReleaseReference();
        }
      }
    }

    protected override AbstractFolder DoParentFolder
    {
      get
      {
        try
        {
          // The root has no parent. For any other folder, a parent name of one character is the
          // root and is returned as a ZipArchive. For example, "<sep>a<sep>" has the root as its
          // parent, while "<sep>a<sep>b<sep>" gives a ZippedFolder for "<sep>a<sep>".
          if( base.IsRoot )
            return null;

          string parentFullName = Xceed.Utils.Storage.StorageItemHandler.GetParentFullName( this.m_fullName );
          if( parentFullName.Length == 1 )
            return new ZipArchive( this.m_zipHandler );
          else
            return new ZippedFolder( this.m_zipHandler, parentFullName );
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    protected override AbstractFolder DoRootFolder
    {
      get
      {
        try
        {
          // A new ZipArchive over the same handler is built on each call, so callers should
          // compare the result with IsSameAs rather than by reference.
          return new ZipArchive( this.m_zipHandler );
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
      }
    }

    protected override bool DoExists
    {
      get
      {
        // Exists is asked of the item handler, so a folder object can point to a path that is not
        // in the archive until DoCreate runs.
        ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );

        this.m_zipHandler.AddReference();
        try
        {
          return zipItemHandler.Exists;
        }
        catch( Exception exception )
        {
          exception = this.PrepareException( exception );
          if( exception != null )
            throw exception;
          else
            throw;
        }
        finally
        {
          this.m_zipHandler.ReleaseReference();
        }
      }
    }

    protected override FileSystem.FileSystemItem[] DoGetChildItems( FileSystem.FileSystemEventsSession session )
    {
      try
      {
        using( ZipItemHandlerToken itemToken = this.m_zipHandler.GetItemToken( this.m_fullName ) )
        {
          List<StorageItemHandler> childItemsHandler = new List<StorageItemHandler>();
          // Children are collected into the list as StorageItemHandler objects, and the foreach
          // below casts each one to ZipItemHandler.
          itemToken.ItemHandler.GetChildItems( childItemsHandler, true );
          List<FileSystemItem> childItems = new List<FileSystemItem>( childItemsHandler.Count );

          foreach( ZipItemHandler childHandler in childItemsHandler )
          {
            // Each child becomes a ZippedFolder or a ZippedFile depending on IsFolder, and all of
            // them share this folder's handler.
            if( childHandler.IsFolder )
              childItems.Add( new ZippedFolder( this.m_zipHandler, childHandler.FullName ) );
            else
              childItems.Add( new ZippedFile( this.m_zipHandler, childHandler.FullName ) );
          }

          return childItems.ToArray();
        }
      }
      catch( Exception exception )
      {
        exception = this.PrepareException( exception );
        if( exception != null )
          throw exception;
        else
          throw;
      }
    }

    protected override AbstractFile DoGetFile( FileSystem.FileSystemEventsSession session, string fileName )
    {
      try
      {
        // m_fullName always ends with the separator, so appending the file name gives the file's
        // full path directly.
        return new ZippedFile( this.m_zipHandler, this.m_fullName + fileName );
      }
      catch( Exception exception )
      {
        exception = this.PrepareException( exception );
        if( exception != null )
          throw exception;
        else
          throw;
      }
    }

    protected override AbstractFolder DoGetFolder( FileSystem.FileSystemEventsSession session, string folderName )
    {
      try
      {
        string folderFullName;

        // An empty name refers to this folder itself; any other name gets a trailing separator, as
        // the folder form requires.
        if( folderName.Length == 0 )
          folderFullName = this.m_fullName;
        else
          folderFullName = this.m_fullName + folderName + Path.DirectorySeparatorString;

        return new ZippedFolder( this.m_zipHandler, folderFullName );
      }
      catch( Exception exception )
      {
        exception = this.PrepareException( exception );
        if( exception != null )
          throw exception;
        else
          throw;
      }
    }

    protected override void DoCreate( FileSystem.FileSystemEventsSession session )
    {
      try
      {
        using( ZipItemHandlerToken itemToken = this.m_zipHandler.GetItemToken( this.m_fullName ) )
        {
          // Creation requires the item to be absent and the parent to exist; the parent check
          // fails for a parent that was never created.
          if( itemToken.ItemHandler.Exists )
            throw new ItemAlreadyExistsException( this );

          if( !this.ParentFolder.Exists )
            throw new FileSystemInternalException( "An unexpected attempt was made to create an item in a folder that does not exist.", this );

          itemToken.ItemHandler.Create();
        }
      }
      catch( Exception exception )
      {
        exception = this.PrepareException( exception );
        if( exception != null )
          throw exception;
        else
          throw;
      }
    }

    protected override void OnCreated( FileSystem.FileSystemEventsSession session )
    {
      try
      {
        using( ZipItemHandlerToken itemToken = this.m_zipHandler.GetItemToken( this.m_fullName ) )
        {
          // An explicitly created folder is marked persisted, so it stays in the archive even when
          // it has no children.
          itemToken.ItemHandler.FolderPersistent = true;
        }
      }
      catch( Exception exception )
      {
        exception = this.PrepareException( exception );
        if( exception != null )
          throw exception;
        else
          throw;
      }
    }

    protected override void DoDelete( FileSystem.FileSystemEventsSession session )
    {
      try
      {
        using( ZipItemHandlerToken itemToken = this.m_zipHandler.GetItemToken( this.m_fullName ) )
        {
          if( !itemToken.ItemHandler.Exists )
            throw new ItemDoesNotExistException( this );

          // Deletion is done by the item handler after the existence check; an absent folder
          // raises ItemDoesNotExistException instead.
          itemToken.ItemHandler.Delete();
        }
      }
      catch( Exception exception )
      {
        exception = this.PrepareException( exception );
        if( exception != null )
          throw exception;
        else
          throw;
      }
    }

    protected override void DoRefresh( FileSystem.FileSystemEventsSession session )
    {
      try
      {
        // Refresh reloads the whole archive through the shared handler, not just this folder, so
        // other items of the same archive see the result too.
        this.m_zipHandler.Refresh( session );
      }
      catch( Exception exception )
      {
        exception = this.PrepareException( exception );
        if( exception != null )
          throw exception;
        else
          throw;
      }
    }

    protected override FileSystem.FileSystemItem ListCopyTo( FileSystem.FileSystemEventsSession session, bool replaceExistingFiles )
    {
      // AddRefStream keeps the archive stream referenced for the whole base copy, and
      // ReleaseStream in finally drops it even if the copy fails.
      this.m_zipHandler.AddRefStream( session );
      try
      {
        return base.ListCopyTo( session, replaceExistingFiles );
      }
      finally
      {
        this.m_zipHandler.ReleaseStream( session, null );
      }
    }

    /// <summary>
    /// The empty override accepts every date value without any range check.
    /// </summary>
    protected override void EnsureDateIsValid( DateTime value )
    {
    }

    public override bool IsSameAs( FileSystem.FileSystemItem target )
    {
      if( target == null )
        return false;

      ZippedFolder zippedFolder = target as ZippedFolder;
      // Two folders are the same only when they share the same handler instance and have identical
      // full-name strings.
      return ( zippedFolder != null &&
               ( this.m_zipHandler == zippedFolder.m_zipHandler ) &&
               ( this.m_fullName == zippedFolder.m_fullName ) );
    }

    protected override bool IsPathRooted( string path )
    {
      // No path is treated as rooted, so every path is taken as relative to this folder.
      return false;
    }

    protected override void DoGetMetadata( FileSystem.FileSystemItem targetItem, ref DateTime? creationDateTime, ref DateTime? lastWriteDateTime, ref DateTime? lastAccessDateTime, ref FileAttributes? attributes, ref object extraMetadata )
    {
      ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( this.m_fullName, false );
      this.m_zipHandler.AddReference();

      try
      {
        string rftExtraMetadata = null;
        zipItemHandler.GetMetadata( ref creationDateTime, ref lastWriteDateTime, ref lastAccessDateTime, ref attributes, ref rftExtraMetadata );
        // The extra metadata string is passed on only when the target is another zipped item; for
        // other targets extraMetadata is left unchanged.
        if( targetItem is ZippedFile || targetItem is ZippedFolder )
          extraMetadata = rftExtraMetadata;
      }
      catch( Exception exception )
      {
        exception = this.PrepareException( exception );
        if( exception != null )
          throw exception;
        else
          throw;
      }
      finally
      {
        this.m_zipHandler.ReleaseReference();
      }
    }

    protected override void DoSetMetadata( FileSystem.FileSystemEventsSession session, FileSystem.FileSystemItem sourceItem, DateTime? creationDateTime, DateTime? lastWriteDateTime, DateTime? lastAccessDateTime, FileAttributes? attributes, object extraMetadata )
    {
      ZipItemHandler zipItemHandler = ( ZipItemHandler )m_zipHandler.GetItem( this.m_fullName, false );
      this.m_zipHandler.AddReference();

      try
      {
        string rftExtraMetadata = null;
        // Extra metadata is taken only from zipped sources; a value that is not a string becomes
        // null through the as cast.
        if( sourceItem is ZippedFile || sourceItem is ZippedFolder )
        {
          if( extraMetadata != null )
            rftExtraMetadata = extraMetadata as string;
        }

        zipItemHandler.SetMetadata( creationDateTime, lastWriteDateTime, lastAccessDateTime, attributes, rftExtraMetadata );
      }
      catch( Exception exception )
      {
        exception = this.PrepareException( exception );
        if( exception != null )
          throw exception;
        else
          throw;
      }
      finally
      {
        this.m_zipHandler.ReleaseReference();
      }
    }

    protected override void OnSessionCreatedDestination( FileSystem.FileSystemEventsSession session, FileSystem.FileSystemItem sourceItem )
    {
      // New items copied into this folder use the handler's default compression method.
      this.m_zipHandler.OnSessionCreatedDestination( session, sourceItem, this, this.m_zipHandler.DefaultCompressionMethod );
    }

    private Exception PrepareException( Exception exception )
    {
      // Reports errors against the handler's last zip file, which needs m_zipHandler to be
      // assigned.
      return ZipHandler.PrepareException( exception, this, this.m_zipHandler.LastZipFile );
    }

    private Exception PrepareException( Exception exception, AbstractFile zipFile )
    {
      return ZipHandler.PrepareException( exception, this, zipFile );
    }

    /// <summary>
    /// Shared by all items of one archive; IsSameAs compares it by reference.
    /// </summary>
    internal ZipHandler m_zipHandler;
    /// <summary>
    /// Always starts and ends with the separator; a single separator is the root.
    /// </summary>
    internal string m_fullName = string.Empty;
  }
}
