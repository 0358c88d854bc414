using System;
using System.Collections.Generic;
using System.IO;
using Xceed.FileSystem;
using Xceed.Utils.Storage;

namespace Xceed.Tar
{
  /// <summary>
  /// A file of a tar archive, as read by its handler: name, size, time and the ustar owner and
  /// permission fields. A streamed tar is read once, so its data cannot be opened again here.
  /// </summary>
  public class TarredFile : AbstractFile
  {
    /// <summary>
    /// Holds only the handler and the name. Every property looks the entry up again, so values
    /// reflect what the handler has read at the time of the call.
    /// </summary>
    internal TarredFile( TarStorageHandler handler, string fullName )
    {
      if( handler == null )
        throw new ArgumentNullException( "handler" );

      if( fullName == null )
        throw new ArgumentNullException( "fullName" );

      m_handler = handler;
      m_fullName = fullName;
    }

    public int Permissions
    {
      get { return this.Item.Permissions; }
      set { this.Item.Permissions = value; }
    }

    public int UserID
    {
      get { return this.Item.UserID; }
      set { this.Item.UserID = value; }
    }

    public string UserName
    {
      get { return this.Item.UserName; }
      set { this.Item.UserName = value; }
    }

    public int GroupID
    {
      get { return this.Item.GroupID; }
      set { this.Item.GroupID = value; }
    }

    public string GroupName
    {
      get { return this.Item.GroupName; }
      set { this.Item.GroupName = value; }
    }

    /// <summary>
    /// Never null and never cached. For a name the handler has not read, this is a new empty item,
    /// so its values are defaults.
    /// </summary>
    internal TarStorageItem Item
    {
      get { return TarredItems.GetItem( m_handler, m_fullName ); }
    }

    protected override string DoName
    {
      get { return TarredItems.GetName( m_fullName ); }
      set { throw new FileSystemNotSupportedException( "A tarred item cannot be renamed.", this ); }
    }

    protected override string DoFullName
    {
      get { return m_fullName; }
    }

    protected override FileAttributes DoAttributes
    {
      get { return FileAttributes.Normal; }
      set { throw new FileSystemNotSupportedException( this ); }
    }

    protected override bool DoHasCreationDateTime
    {
      get { return false; }
    }

    protected override DateTime DoCreationDateTime
    {
      get { throw new FileSystemNotSupportedException( this ); }
      set { throw new FileSystemNotSupportedException( this ); }
    }

    protected override DateTime DoLastWriteDateTime
    {
      get { return this.Item.LastModifiedDateTime; }
      set { this.Item.LastModifiedDateTime = value; }
    }

    protected override bool DoHasLastAccessDateTime
    {
      get { return false; }
    }

    protected override DateTime DoLastAccessDateTime
    {
      get { throw new FileSystemNotSupportedException( this ); }
      set { throw new FileSystemNotSupportedException( this ); }
    }

    protected override AbstractFolder DoParentFolder
    {
      // A file always has a parent, at least the root, so unlike TarredFolder there is no null
      // case.
      get { return new TarredFolder( m_handler, StorageItemHandler.GetParentFullName( m_fullName ) ); }
    }

    protected override AbstractFolder DoRootFolder
    {
      get { return new TarredFolder( m_handler, Xceed.Utils.Paths.Path.DirectorySeparatorString ); }
    }

    protected override bool DoExists
    {
      get { return TarredItems.Exists( m_handler, m_fullName ); }
    }

    protected override void DoCreate( FileSystemEventsSession session )
    {
      throw new FileSystemNotSupportedException( "Items cannot be added to a streamed tar.", this );
    }

    protected override void DoDelete( FileSystemEventsSession session )
    {
      throw new FileSystemNotSupportedException( "Items cannot be deleted from a streamed tar.", this );
    }

    /// <summary>
    /// Nothing to refresh: state is not held here but fetched from the handler on every access.
    /// </summary>
    protected override void DoRefresh( FileSystemEventsSession session )
    {
    }

    public override bool IsSameAs( FileSystemItem target )
    {
      TarredFile file = target as TarredFile;

      // Same handler instance and an exact, case-sensitive name match. The same path in two tars,
      // or in another case, is a different item.
      return ( file != null ) && ( file.m_handler == m_handler ) && ( file.m_fullName == m_fullName );
    }

    protected override bool IsPathRooted( string path )
    {
      // Only a leading separator makes a path rooted; drive letters mean nothing inside a tar.
      return path.StartsWith( Xceed.Utils.Paths.Path.DirectorySeparatorString );
    }

    protected override long DoSize
    {
      get { return this.Item.Size; }
    }

    protected override Stream DoOpenRead( FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
    {
      throw new FileSystemNotSupportedException( "The data of a streamed tar item is read only while the tar is extracted.", this );
    }

    protected override Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share, FileOptions fileOptions )
    {
      throw new FileSystemNotSupportedException( "Items of a streamed tar cannot be written.", this );
    }

    private TarStorageHandler m_handler;
    private string m_fullName;
  }

  /// <summary>
  /// A folder of a tar archive: a folder entry, or a folder only implied by the names of the items
  /// in it.
  /// </summary>
  public class TarredFolder : AbstractFolder
  {
    internal TarredFolder( TarStorageHandler handler, string fullName )
    {
      if( handler == null )
        throw new ArgumentNullException( "handler" );

      if( fullName == null )
        throw new ArgumentNullException( "fullName" );

      // Folder names always end with the separator, so "a/b" and "a/b/" give one m_fullName.
      // IsSameAs and the handler lookups compare names exactly and rely on this.
      if( !fullName.EndsWith( Xceed.Utils.Paths.Path.DirectorySeparatorString ) )
        fullName += Xceed.Utils.Paths.Path.DirectorySeparatorString;

      m_handler = handler;
      m_fullName = fullName;
      // Fixed at construction; the root is exactly the separator once it has been appended.
      m_isRoot = ( fullName == Xceed.Utils.Paths.Path.DirectorySeparatorString );
    }

    public int Permissions
    {
      get { return this.Item.Permissions; }
      set { this.Item.Permissions = value; }
    }

    public int UserID
    {
      get { return this.Item.UserID; }
      set { this.Item.UserID = value; }
    }

    public string UserName
    {
      get { return this.Item.UserName; }
      set { this.Item.UserName = value; }
    }

    public int GroupID
    {
      get { return this.Item.GroupID; }
      set { this.Item.GroupID = value; }
    }

    public string GroupName
    {
      get { return this.Item.GroupName; }
      set { this.Item.GroupName = value; }
    }

    internal TarStorageItem Item
    {
      get { return TarredItems.GetItem( m_handler, m_fullName ); }
    }

    protected override string DoName
    {
      get { return TarredItems.GetName( m_fullName ); }
      set { throw new FileSystemNotSupportedException( "A tarred item cannot be renamed.", this ); }
    }

    protected override string DoFullName
    {
      get { return m_fullName; }
    }

    protected override FileAttributes DoAttributes
    {
      get { return FileAttributes.Directory; }
      set { throw new FileSystemNotSupportedException( this ); }
    }

    protected override bool DoHasCreationDateTime
    {
      get { return false; }
    }

    protected override DateTime DoCreationDateTime
    {
      get { throw new FileSystemNotSupportedException( this ); }
      set { throw new FileSystemNotSupportedException( this ); }
    }

    protected override DateTime DoLastWriteDateTime
    {
      get { return this.Item.LastModifiedDateTime; }
      set { this.Item.LastModifiedDateTime = value; }
    }

    protected override bool DoHasLastAccessDateTime
    {
      get { return false; }
    }

    protected override DateTime DoLastAccessDateTime
    {
      get { throw new FileSystemNotSupportedException( this ); }
      set { throw new FileSystemNotSupportedException( this ); }
    }

    protected override AbstractFolder DoParentFolder
    {
      // The root is the top and has no parent.
      get { return m_isRoot ? null : new TarredFolder( m_handler, StorageItemHandler.GetParentFullName( m_fullName ) ); }
    }

    protected override AbstractFolder DoRootFolder
    {
      get { return new TarredFolder( m_handler, Xceed.Utils.Paths.Path.DirectorySeparatorString ); }
    }

    protected override bool DoExists
    {
      // The root counts as existing even if nothing was read, since the archive has no entry of
      // its own for it.
      get { return m_isRoot || TarredItems.Exists( m_handler, m_fullName ); }
    }

    protected override void DoCreate( FileSystemEventsSession session )
    {
      throw new FileSystemNotSupportedException( "Items cannot be added to a streamed tar.", this );
    }

    protected override void DoDelete( FileSystemEventsSession session )
    {
      throw new FileSystemNotSupportedException( "Items cannot be deleted from a streamed tar.", this );
    }

    protected override void DoRefresh( FileSystemEventsSession session )
    {
    }

    public override bool IsSameAs( FileSystemItem target )
    {
      TarredFolder folder = target as TarredFolder;

      return ( folder != null ) && ( folder.m_handler == m_handler ) && ( folder.m_fullName == m_fullName );
    }

    protected override bool IsPathRooted( string path )
    {
      return path.StartsWith( Xceed.Utils.Paths.Path.DirectorySeparatorString );
    }

    /// <summary>
    /// The items read so far under this folder.
    /// </summary>
    protected override FileSystemItem[] DoGetChildItems( FileSystemEventsSession session )
    {
      List<FileSystemItem> items = new List<FileSystemItem>();
      // A folder the handler has not seen yields an empty array rather than an error.
      StorageItemHandler itemHandler = m_handler.GetExistingItem( m_fullName );

      if( itemHandler != null )
      {
        List<StorageItemHandler> children = new List<StorageItemHandler>();
        itemHandler.GetChildItems( children, true );

        foreach( StorageItemHandler child in children )
        {
          // Whether a child is a file or a folder comes from the handler's own flag, not from the
          // shape of the name.
          if( child.IsFolder )
            items.Add( new TarredFolder( m_handler, child.FullName ) );
          else
            items.Add( new TarredFile( m_handler, child.FullName ) );
        }
      }

      return items.ToArray();
    }

    protected override AbstractFile DoGetFile( FileSystemEventsSession session, string fileName )
    {
      // All leading separators are removed, because m_fullName already ends with one and joining
      // would double it. For example, "/x.txt" under "/docs/" gives "/docs/x.txt".
      return new TarredFile( m_handler, m_fullName + fileName.TrimStart( Xceed.Utils.Paths.Path.DirectorySeparatorChar ) );
    }

    protected override AbstractFolder DoGetFolder( FileSystemEventsSession session, string folderName )
    {
      return new TarredFolder( m_handler, m_fullName + folderName.TrimStart( Xceed.Utils.Paths.Path.DirectorySeparatorChar ) );
    }

    private TarStorageHandler m_handler;
    private string m_fullName;
  }

  /// <summary>
  /// Lookups shared by TarredFile and TarredFolder, so both resolve names the same way.
  /// </summary>
  internal static class TarredItems
  {
    /// <summary>
    /// The item read under that name; an empty one for a name not read (yet).
    /// </summary>
    public static TarStorageItem GetItem( TarStorageHandler handler, string fullName )
    {
      StorageItemHandler itemHandler = handler.GetExistingItem( fullName );
      // An entry holding no item, or an item of another type, is treated like a name not read.
      TarStorageItem item = ( itemHandler == null ) ? null : itemHandler.Item as TarStorageItem;

      return ( item == null ) ? new TarStorageItem( fullName ) : item;
    }

    public static bool Exists( TarStorageHandler handler, string fullName )
    {
      StorageItemHandler itemHandler = handler.GetExistingItem( fullName );

      // A handler may know a name yet report that it does not exist; both checks are needed.
      return ( itemHandler != null ) && itemHandler.Exists;
    }

    public static string GetName( string fullName )
    {
      // The trailing separator is trimmed first, so the folder "/a/b/" is named "b" and not the
      // empty text after its last separator.
      return Xceed.Utils.Paths.Path.GetFileNameSimple( fullName.TrimEnd( Xceed.Utils.Paths.Path.DirectorySeparatorChar ) );
    }
  }
}
