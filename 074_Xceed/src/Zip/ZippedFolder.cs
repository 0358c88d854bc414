/*
 * Presents one folder inside a zip archive as an AbstractFolder. Each instance pairs a ZipHandler,
 * which other items of the same archive also use, with a normalized full name that starts and ends
 * with the directory separator. The root is the name of length one. Most members look up this
 * folder's ZipItemHandler by name, either through a disposable token or through GetItem bracketed
 * by AddReference and ReleaseReference. They pass any failure to PrepareException, which may hand
 * back a replacement exception or let the original be rethrown. Child, parent and root lookups
 * build new ZippedFolder, ZippedFile or ZipArchive objects over the same handler. The finalizer
 * gives the handler back to ZipHandler.RemoveZipHandler.
 */
using System;
using System.Collections.Generic;
using Xceed.FileSystem;
using Xceed.Compression;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Paths;
using Xceed.Utils.Diagnostics;
using Xceed.Utils.Storage;
using Xceed.Utils.Strings;
using Path = Xceed.Utils.Paths.Path;

namespace Xceed.Zip
{
  public class ZippedFolder : AbstractFolder
  {
    #region Fields (1)

    /// <summary>
    /// The archive handler, obtained from ZipHandler.GetZipHandler in both constructors. IsSameAs
    /// compares it by reference, every child, parent and root object built here receives it, and
    /// the finalizer passes it to RemoveZipHandler.
    /// </summary>
    internal ZipHandler m_zipHandler;

    #endregion Fields

    #region Constructors (4)

    /// <summary>
    /// Uses FileSystemEvents.Empty and null user data, so no caller events or path-retry handling
    /// beyond the default session apply.
    /// </summary>
    public ZippedFolder( AbstractFile zipFile, string folderName )
      : this( FileSystemEvents.Empty, null, zipFile, folderName )
    {
    }

    /// <summary>
    /// Verifies the license, rejects null arguments, resolves the handler for zipFile, and
    /// normalizes folderName. A user event handler may correct a bad name and ask for a retry.
    /// </summary>
    public ZippedFolder( FileSystemEvents events, object userData, AbstractFile zipFile, string folderName )
    {
      Licenser.VerifyLicense();

      if( events == null )
        throw new ArgumentNullException( "events" );
      if( zipFile == null )
        throw new ArgumentNullException( "zipFile" );
      if( folderName == null )
        throw new ArgumentNullException( "folderName" );

      // The session is used here only to resolve the handler and to report path errors through
      // OnPathException.
      FileSystemEventsSession session = events.CreateSession( this, userData );

      try
      {
        m_zipHandler = ZipHandler.GetZipHandler( session, zipFile );
      }
      catch( Exception exception )
      {
        // A non-null result from PrepareException replaces the original exception. A null result
        // rethrows the original with its stack trace intact. Every catch block in this class
        // follows this pattern.
        Exception newException = PrepareException( exception, zipFile );
        if( newException != null )
          throw newException;
        throw;
      }

      // A handler reference is held only while the name is validated. It is released in the
      // finally block whether validation succeeds, fails, or retries.
      m_zipHandler.AddReference();
      try
      {
        // pathTmp keeps the unnormalized name, so OnPathException can replace it by ref before
        // another pass.
        string pathTmp = folderName;

        // Check if the path is valid
        bool retry;
        do
        {
          retry = false;
          // Each pass restarts from pathTmp, so a retry works on the corrected name and not on a
          // partly normalized one.
          folderName = pathTmp;

          try
          {
            // Only trailing whitespace is removed; leading spaces stay part of the name. A name of
            // only whitespace becomes empty and is rejected.
            folderName = folderName.TrimEnd();
            if( string.IsNullOrEmpty( folderName ) )
              throw new ArgumentException( "The folder name is empty or contains only whitespace.", "folderName" );

            // InvalidChars comes from ZipHandler, so the same character set is checked here and by
            // the override below.
            int indexOfInvalidChar = folderName.IndexOfAny( InvalidChars );
            if( indexOfInvalidChar != -1 )
            {
              Exception newException = new InvalidCharacterInPathException( folderName, indexOfInvalidChar, InvalidChars, this );
              ThrowException.ThrowArgumentException( "The folder name contains invalid characters.", "folderName", newException );
            }

            // After this step the name is wrapped in separators. For example, "docs/old" becomes
            // separator + "docs" + separator + "old" + separator, and a name that already has both
            // separators is left as is.
            folderName = folderName.Replace( Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar );
            if( !folderName.StartsWith( Path.DirectorySeparatorString ) )
              folderName = Path.DirectorySeparatorString + folderName;
            if( !folderName.EndsWith( Path.DirectorySeparatorString ) )
              folderName = folderName + Path.DirectorySeparatorString;
          }
          catch( Exception exception )
          {
            // Only a Retry answer loops again with the possibly changed pathTmp. Any other action
            // rethrows the validation exception.
            retry = session.OnPathException( exception, this.GetType(), ref pathTmp ) == ItemExceptionAction.Retry;
            if( !retry )
              throw;
          }
        }
        while( retry );
      }
      finally
      {
        m_zipHandler.ReleaseReference();
      }

      // The stored name is the normalized one, so DoFullName, DoGetFile and DoGetFolder can append
      // to it without adding a separator.
      m_fullName = folderName;

      // A name reduced to a single separator, such as "/" or "\", is the archive root. Root
      // changes how Comment and DiskNumber resolve, and whether creation and access times exist.
      m_isRoot = ( folderName.Length == 1 );
    }

    #endregion Constructors

    #region Properties (10)

    /// <summary>
    /// For the root, the comment is the whole archive's comment. For any other folder, it is the
    /// comment stored on this folder's own entry, reached through a token.
    /// </summary>
    public virtual string Comment
    {
      get
      {
        try
        {
          if( m_isRoot )
            return m_zipHandler.ZipComment;

          using( ZipItemHandlerToken token = m_zipHandler.GetItemToken( m_fullName ) )
          {
            return token.ItemHandler.FileComment;
          }
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
      }
      set
      {
        try
        {
          if( m_isRoot )
          {
            m_zipHandler.ZipComment = value;
          }
          else
          {
            using( ZipItemHandlerToken token = m_zipHandler.GetItemToken( m_fullName ) )
            {
              token.ItemHandler.FileComment = value;
            }
          }
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
      }
    }

    protected override char[] InvalidChars
    {
      get
      {
        return ZipHandler.InvalidChars;
      }
    }

    /// <summary>
    /// The handler stores disk numbers zero-based, and this property reports them one-based. A
    /// stored 2 becomes 3, and uint.MaxValue maps to 0. The root reports the archive's last disk;
    /// other folders report the disk of their own entry.
    /// </summary>
    public virtual int DiskNumber
    {
      get
      {
        try
        {
          if( m_isRoot )
          {
            uint lastDiskNumber = m_zipHandler.LastDiskNumber;
            if( lastDiskNumber == uint.MaxValue )
              return 0;
            return ( int )( lastDiskNumber + 1 );
          }

          uint diskNumber;
          using( ZipItemHandlerToken token = m_zipHandler.GetItemToken( m_fullName ) )
          {
            diskNumber = token.ItemHandler.DiskNumber;
          }

          if( diskNumber == uint.MaxValue )
            return 0;

          return ( int )( diskNumber + 1 );
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
      }
    }

    /// <summary>
    /// The getter ORs one flag for each recognized extra-header signature and ignores the others,
    /// so an entry with no recognized headers yields ExtraHeaders.None. Unlike most members here,
    /// neither accessor routes failures through PrepareException.
    /// </summary>
    public ExtraHeaders ExtraHeaders
    {
      get
      {
        ExtraHeaders extraHeaders = Zip.ExtraHeaders.None;

        using( ZipItemHandlerToken token = m_zipHandler.GetItemToken( m_fullName ) )
        {
          foreach( ExtraHeader extraHeader in token.ItemHandler.ExtraHeaders )
          {
            switch( extraHeader.Signature )
            {
              case ( short )ExtraHeaderType.FileTimes:
                extraHeaders |= Zip.ExtraHeaders.FileTimes;
                break;

              case ( short )ExtraHeaderType.ExtendedTimeStamp:
                extraHeaders |= Zip.ExtraHeaders.ExtendedTimeStamp;
                break;

              case ( short )ExtraHeaderType.UnicodeNamePath:
                extraHeaders |= Zip.ExtraHeaders.Unicode;
                break;
            }
          }
        }

        return extraHeaders;
      }
      set
      {
        // Enum.IsDefined accepts only values equal to a named member, so a combination of flags
        // passes only if the enum declares that exact combination.
        if( !Enum.IsDefined( typeof( ExtraHeaders ), value ) )
          throw new ArgumentException( "Unknown extra header flag.", "ExtraHeaders" );

        using( ZipItemHandlerToken token = m_zipHandler.GetItemToken( m_fullName ) )
        {
          try
          {
            ZipItemHandler itemHandler = token.ItemHandler;
            ZipArchive.SetExtraHeaders( value, itemHandler.ExtraHeaders );
          }
          finally
          {
            // RequiresUpdate runs in finally, so the handler is flagged for update even if
            // SetExtraHeaders throws partway through changing the list.
            m_zipHandler.RequiresUpdate();
          }
        }
      }
    }

    public override AbstractFile HostFile
    {
      get
      {
        // Reports the handler's last zip file, which for a spanned archive is the file holding the
        // last part.
        return m_zipHandler.LastZipFile;
      }
    }

    public virtual TextEncoding TextEncoding
    {
      get
      {
        try
        {
          using( ZipItemHandlerToken token = m_zipHandler.GetItemToken( m_fullName ) )
          {
            // The entry's language-encoding flag selects UTF8; without it the entry is reported as
            // Default.
            return ( token.ItemHandler.LanguageEncoding ? TextEncoding.UTF8 : TextEncoding.Default );
          }
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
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
          using( ZipItemHandlerToken token = m_zipHandler.GetItemToken( m_fullName ) )
          {
            // A set flag means Unicode is used only for names with non-ASCII characters; a cleared
            // flag reports Always.
            return ( token.ItemHandler.UnicodeOnNonASCIIOnly ? UnicodeUsagePolicy.OnNonASCIIOnly : UnicodeUsagePolicy.Always );
          }
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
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
          using( ZipItemHandlerToken token = m_zipHandler.GetItemToken( m_fullName ) )
          {
            // A persistent flag maps to Explicit. Setting Explicit sets the flag.
            return ( token.ItemHandler.FolderPersistent ? FolderPersistence.Explicit : FolderPersistence.Implicit );
          }
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
      }
      set
      {
        try
        {
          using( ZipItemHandlerToken token = m_zipHandler.GetItemToken( m_fullName ) )
          {
            // Any value other than Explicit, including Implicit, clears the persistent flag.
            token.ItemHandler.FolderPersistent = ( value == FolderPersistence.Explicit );
          }
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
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
          using( ZipItemHandlerToken token = m_zipHandler.GetItemToken( m_fullName ) )
          {
            // The offset comes from the entry's stored location in the archive.
            return token.ItemHandler.Item.Location.Offset;
          }
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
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
          using( ZipItemHandlerToken token = m_zipHandler.GetItemToken( m_fullName ) )
          {
            // Like RelativeOffset, this reads the entry's stored location, here its header size.
            return token.ItemHandler.Item.Location.HeaderSize;
          }
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
      }
    }

    #endregion Properties

    #region Internal Fields (1)

    /// <summary>
    /// Starts empty and is set by every constructor. The DoName setter replaces it after a
    /// successful rename. The internal constructor stores it as given, so callers must pass an
    /// already normalized name.
    /// </summary>
    internal string m_fullName = string.Empty;

    #endregion Internal Fields

    #region Internal Constructors (2)

    /// <summary>
    /// Used for children, parents and metadata transfers inside this library. Unlike the public
    /// constructor, it runs no license check, name trimming or separator normalization, and offers
    /// no retry.
    /// </summary>
    internal ZippedFolder( ZipHandler handler, string fullName )
    {
      if( handler == null )
        throw new ArgumentNullException( "handler" );
      if( fullName == null )
        throw new ArgumentNullException( "fullName" );

      m_zipHandler = ZipHandler.GetZipHandler( handler );
      m_fullName = fullName;

      m_isRoot = ( fullName.Length == 1 );
    }

    /// <summary>
    /// Hands the handler back to ZipHandler.RemoveZipHandler when this object is collected. The
    /// null check covers an object whose constructor threw before the handler was assigned.
    /// </summary>
    ~ZippedFolder()
    {
      if( m_zipHandler != null )
        ZipHandler.RemoveZipHandler( m_zipHandler );
    }

    #endregion Internal Constructors

    #region Private Methods (2)

    /// <summary>
    /// Names the handler's last zip file as the archive involved, for use once m_zipHandler is set.
    /// </summary>
    private Exception PrepareException( Exception exception )
    {
      return ZipHandler.PrepareException( exception, this, m_zipHandler.LastZipFile );
    }

    /// <summary>
    /// Used by the public constructor when GetZipHandler fails, before m_zipHandler exists, so the
    /// zip file is passed in directly.
    /// </summary>
    private Exception PrepareException( Exception exception, AbstractFile zipFile )
    {
      return ZipHandler.PrepareException( exception, this, zipFile );
    }

    #endregion Private Methods

    #region Protected Methods (18)

    #region DoProperties methods (11)

    protected override string DoName
    {
      get
      {
        try
        {
          // Trailing separators are trimmed before the last segment is taken, so "\a\b\" yields
          // "b". The result passes through StringCheck.ReplaceNull before it is returned.
          return StringCheck.ReplaceNull( Path.GetFileNameSimple( m_fullName.TrimEnd( Path.DirectorySeparatorChar ) ) );
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
      }
      set
      {
        try
        {
          using( ZipItemHandlerToken token = m_zipHandler.GetItemToken( m_fullName ) )
          {
            // The new name is the parent's full name, plus the given name, plus a separator, so it
            // keeps the normalized form.
            string newFullName = token.ItemHandler.ParentFullName + value + Path.DirectorySeparatorString;
            token.ItemHandler.RenameTo( newFullName );
            // The stored name changes only after RenameTo returns. A failed rename leaves this
            // object pointing at the old name.
            m_fullName = newFullName;
          }
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
      }
    }

    protected override string DoFullName
    {
      get
      {
        try
        {
          return m_fullName;
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
      }
    }

    protected override System.IO.FileAttributes DoAttributes
    {
      get
      {
        // GetItem runs before AddReference and outside the try, so a failure in the lookup itself
        // is not passed through PrepareException. The same order appears in every GetItem-based
        // member below.
        ZipItemHandler item = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();
        try
        {
          return item.FileAttributes;
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
      set
      {
        ZipItemHandler item = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();
        try
        {
          item.FileAttributes = value;
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
    }

    protected override bool DoHasCreationDateTime
    {
      get
      {
        // The root has no entry of its own, so it reports no creation time; every other folder
        // reports one.
        if( DoIsRoot == true )
          return false;

        return true;
      }
    }

    protected override DateTime DoCreationDateTime
    {
      get
      {
        ZipItemHandler item = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();
        try
        {
          return item.CreationDateTime;
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
      set
      {
        ZipItemHandler item = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();
        try
        {
          item.CreationDateTime = value;
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
    }

    protected override DateTime DoLastWriteDateTime
    {
      get
      {
        ZipItemHandler item = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();
        try
        {
          return item.LastModifiedDateTime;
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
      set
      {
        ZipItemHandler item = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();
        try
        {
          // DateTime.MinValue means "no value": the write is skipped and the stored time stays.
          if( value != DateTime.MinValue )
            item.LastModifiedDateTime = value;
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
    }

    protected override bool DoHasLastAccessDateTime
    {
      get
      {
        // As with creation time, only the root lacks a last-access time.
        if( DoIsRoot == true )
          return false;

        return true;
      }
    }

    protected override DateTime DoLastAccessDateTime
    {
      get
      {
        ZipItemHandler item = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();
        try
        {
          return item.LastAccessDateTime;
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
      set
      {
        ZipItemHandler item = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();
        try
        {
          item.LastAccessDateTime = value;
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
    }

    protected override AbstractFolder DoParentFolder
    {
      get
      {
        try
        {
          // The root has no parent and returns null.
          if( IsRoot == true )
            return null;

          string parentPath = StorageItemHandler.GetParentFullName( m_fullName );
          // A parent name of a single character is the archive root, so "\a\" yields a ZipArchive
          // while "\a\b\" yields a ZippedFolder for "\a\".
          if( parentPath.Length == 1 )
            return new ZipArchive( m_zipHandler );

          return new ZippedFolder( m_zipHandler, parentPath );
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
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
          // Each call builds a new ZipArchive over the same handler; callers should compare
          // results with IsSameAs, not by reference.
          return new ZipArchive( m_zipHandler );
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
      }
    }

    protected override bool DoExists
    {
      get
      {
        ZipItemHandler item = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
        m_zipHandler.AddReference();
        try
        {
          // Existence comes from the handler's entry lookup. An object can be built for a folder
          // that is not in the archive yet, as DoCreate needs.
          return item.Exists;
        }
        catch( Exception exception )
        {
          Exception newException = PrepareException( exception );
          if( newException != null )
            throw newException;
          throw;
        }
        finally
        {
          m_zipHandler.ReleaseReference();
        }
      }
    }

    #endregion DoProperties methods

    #region DoMethod methods (7)

    protected override FileSystemItem[] DoGetChildItems( FileSystemEventsSession session )
    {
      try
      {
        using( ZipItemHandlerToken token = m_zipHandler.GetItemToken( m_fullName ) )
        {
          List<StorageItemHandler> items = new List<StorageItemHandler>();
          // The handler fills the list with the child handlers found under this folder.
          token.ItemHandler.GetChildItems( items, true );

          List<FileSystemItem> childItems = new List<FileSystemItem>( items.Count );
          foreach( ZipItemHandler itemHandler in items )
          {
            // Each child is wrapped by kind, in the order the handler returned them, and shares
            // this folder's handler.
            if( itemHandler.IsFolder == true )
              childItems.Add( new ZippedFolder( m_zipHandler, itemHandler.FullName ) );
            else
              childItems.Add( new ZippedFile( m_zipHandler, itemHandler.FullName ) );
          }

          return childItems.ToArray();
        }
      }
      catch( Exception exception )
      {
        Exception newException = PrepareException( exception );
        if( newException != null )
          throw newException;
        throw;
      }
    }

    protected override AbstractFile DoGetFile( FileSystemEventsSession session, string fileName )
    {
      try
      {
        // m_fullName already ends with a separator, so "\a\" plus "f.txt" gives "\a\f.txt".
        return new ZippedFile( m_zipHandler, m_fullName + fileName );
      }
      catch( Exception exception )
      {
        Exception newException = PrepareException( exception );
        if( newException != null )
          throw newException;
        throw;
      }
    }

    protected override AbstractFolder DoGetFolder( FileSystemEventsSession session, string folderName )
    {
      try
      {
        string fullName;
        // An empty name returns an object for this same folder; otherwise the name is appended
        // with a trailing separator so the result stays normalized.
        if( folderName.Length == 0 )
          fullName = m_fullName;
        else
          fullName = m_fullName + folderName + Path.DirectorySeparatorString;

        return new ZippedFolder( m_zipHandler, fullName );
      }
      catch( Exception exception )
      {
        Exception newException = PrepareException( exception );
        if( newException != null )
          throw newException;
        throw;
      }
    }

    protected override void DoCreate( FileSystemEventsSession session )
    {
      try
      {
        using( ZipItemHandlerToken token = m_zipHandler.GetItemToken( m_fullName ) )
        {
          // An existing entry is an error here. The parent must already exist, since this method
          // creates only the one entry.
          if( token.ItemHandler.Exists == true )
            throw new ItemAlreadyExistsException( this );

          if( ParentFolder.Exists == false )
            throw new FileSystemInternalException( "An unexpected attempt was made to create an item in a folder that does not exist.", this );

          token.ItemHandler.Create();
        }
      }
      catch( Exception exception )
      {
        Exception newException = PrepareException( exception );
        if( newException != null )
          throw newException;
        throw;
      }
    }

    protected override void OnCreated( FileSystemEventsSession session )
    {
      try
      {
        using( ZipItemHandlerToken token = m_zipHandler.GetItemToken( m_fullName ) )
        {
          // A folder created explicitly is marked persistent, so Persistent reports Explicit for
          // it.
          token.ItemHandler.FolderPersistent = true;
        }
      }
      catch( Exception exception )
      {
        Exception newException = PrepareException( exception );
        if( newException != null )
          throw newException;
        throw;
      }
    }

    protected override void DoDelete( FileSystemEventsSession session )
    {
      try
      {
        using( ZipItemHandlerToken token = m_zipHandler.GetItemToken( m_fullName ) )
        {
          // Deleting a folder that is not in the archive raises ItemDoesNotExistException;
          // otherwise the handler removes the entry.
          if( token.ItemHandler.Exists == false )
            throw new ItemDoesNotExistException( this );

          token.ItemHandler.Delete();
        }
      }
      catch( Exception exception )
      {
        Exception newException = PrepareException( exception );
        if( newException != null )
          throw newException;
        throw;
      }
    }

    protected override void DoRefresh( FileSystemEventsSession session )
    {
      try
      {
        // Refresh applies to the whole handler, not just this folder, so every item sharing it
        // sees the reloaded state.
        m_zipHandler.Refresh( session );
      }
      catch( Exception exception )
      {
        Exception newException = PrepareException( exception );
        if( newException != null )
          throw newException;
        throw;
      }
    }

    #endregion DoMethod methods

    #endregion Protected Methods

    #region Protected Internal Methods (3)

    protected override Xceed.FileSystem.FileSystemItem ListCopyTo( Xceed.FileSystem.FileSystemEventsSession session, bool replaceExistingFiles )
    {
      // The archive stream is referenced for the whole base copy and released in finally, so it
      // stays held across every item the copy touches, even if the copy fails.
      m_zipHandler.AddRefStream( session );
      try
      {
        return base.ListCopyTo( session, replaceExistingFiles );
      }
      finally
      {
        m_zipHandler.ReleaseStream( session, null );
      }
    }

    /// <summary>
    /// The override is empty, so no date is rejected on this folder.
    /// </summary>
    protected override void EnsureDateIsValid( DateTime value )
    {
    }

    public override bool IsSameAs( FileSystemItem target )
    {
      if( target == null )
        return false;

      ZippedFolder targetFolder = target as ZippedFolder;
      // Two folders match only with the same handler instance and an identical full name string,
      // compared with ordinal, case-sensitive equality. A ZippedFile with the same name never
      // matches.
      return ( targetFolder != null
            && m_zipHandler == targetFolder.m_zipHandler
            && m_fullName == targetFolder.m_fullName );
    }

    #endregion Protected Internal Methods

    #region Private Methods (4)

    #region DoMethod methods (4)

    protected override bool IsPathRooted( string path )
    {
      // Always false, so no path given to this folder is treated as rooted.
      return false;
    }

    protected override void DoGetMetadata( FileSystemEventsSession session,
                                           FileSystemItem targetItem,
                                           ref DateTime? creationDateTime,
                                           ref DateTime? lastWriteDateTime,
                                           ref DateTime? lastAccessDateTime,
                                           ref System.IO.FileAttributes? attributes,
                                           ref object extraMetadata )
    {
      ZipItemHandler item = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
      m_zipHandler.AddReference();
      try
      {
        string comment = null;
        // The entry's comment is read together with its dates and attributes.
        item.GetMetadata( ref creationDateTime, ref lastWriteDateTime, ref lastAccessDateTime, ref attributes, ref comment );

        // The comment travels as extraMetadata only when the target is another zipped item. For
        // other targets extraMetadata is left unchanged.
        if( targetItem is ZippedFile || targetItem is ZippedFolder )
          extraMetadata = comment;
      }
      catch( Exception exception )
      {
        Exception newException = PrepareException( exception );
        if( newException != null )
          throw newException;
        throw;
      }
      finally
      {
        m_zipHandler.ReleaseReference();
      }
    }

    protected override void DoSetMetadata( FileSystemEventsSession session,
                                           FileSystemItem sourceItem,
                                           DateTime? creationDateTime,
                                           DateTime? lastWriteDateTime,
                                           DateTime? lastAccessDateTime,
                                           System.IO.FileAttributes? attributes,
                                           object extraMetadata )
    {
      ZipItemHandler item = ( ZipItemHandler )m_zipHandler.GetItem( m_fullName, false );
      m_zipHandler.AddReference();
      try
      {
        string comment = null;
        // For a source that is not a zipped item, the comment stays null, whatever extraMetadata
        // holds.
        if( sourceItem is ZippedFile || sourceItem is ZippedFolder )
        {
          if( extraMetadata != null )
          {
            comment = extraMetadata as string; // May or may not be null.
          }
        }

        // The dates, attributes and comment are written to the entry in a single call.
        item.SetMetadata( creationDateTime, lastWriteDateTime, lastAccessDateTime, attributes, comment );
      }
      catch( Exception exception )
      {
        Exception newException = PrepareException( exception );
        if( newException != null )
          throw newException;
        throw;
      }
      finally
      {
        m_zipHandler.ReleaseReference();
      }
    }

    protected override void OnSessionCreatedDestination( FileSystemEventsSession session,
                                                         FileSystemItem sourceItem )
    {
      // Destination setup is handed to the handler, with the archive's default compression method
      // for items copied into this folder.
      m_zipHandler.OnSessionCreatedDestination( session, sourceItem, this, m_zipHandler.DefaultCompressionMethod );
    }

    #endregion DoMethod methods

    #endregion Private Methods
  }
}
