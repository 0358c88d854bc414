using System;
using System.Collections.Generic;
using System.IO;

namespace Xceed.FileSystem
{
  /// <summary>
  /// One node of a memory file system: a file or a folder, existing or not yet created. The
  /// parent folder keeps its children by name, so every MemoryFile/MemoryFolder naming the same
  /// path meets the same handler (and its content, times and attributes).
  /// </summary>
  internal abstract class MemoryHandler
  {
    protected MemoryHandler( MemoryFolderHandler parent, string name )
    {
      m_parent = parent;
      m_name = ( name == null ) ? string.Empty : name;
    }

    /// <summary>
    /// Gives the handler its name without the checks and the renaming a Name change does (used
    /// for generated names before the handler is registered with its parent).
    /// </summary>
    protected void ForceName( string name )
    {
      m_name = name;
    }

    public string Name
    {
      get { return m_name; }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "value" );

        if( ( value.Length == 0 ) || ( value.IndexOfAny( MemoryHandler.Separators ) != -1 ) )
          throw new ArgumentException( "The name is empty or contains a path separator.", "value" );

        if( m_parent == null )
          throw new FileSystemNotSupportedException( "A memory root folder cannot be renamed.", null );

        if( value == m_name )
          return;

        m_parent.RenameChild( this, value );
        m_name = value;
      }
    }

    public MemoryFolderHandler Parent
    {
      get { return m_parent; }
    }

    public MemoryRootHandler Root
    {
      get
      {
        MemoryHandler handler = this;

        while( handler.m_parent != null )
          handler = handler.m_parent;

        return ( MemoryRootHandler )handler;
      }
    }

    public abstract string FullName { get; }

    public virtual bool Exists
    {
      get { return m_exists; }
    }

    public virtual FileAttributes Attributes
    {
      get { return m_attributes; }
      set { m_attributes = value; }
    }

    public DateTime CreationDateTime
    {
      get { return m_creationDateTime; }
      set { m_creationDateTime = value; }
    }

    public DateTime LastWriteDateTime
    {
      get { return m_lastWriteDateTime; }
      set { m_lastWriteDateTime = value; }
    }

    public DateTime LastAccessDateTime
    {
      get { return m_lastAccessDateTime; }
      set { m_lastAccessDateTime = value; }
    }

    /// <summary>
    /// Set when a value was given to a handler not yet created, so that Create keeps it.
    /// </summary>
    public bool KnowsAttributes
    {
      get { return m_knowsAttributes; }
      set { m_knowsAttributes = value; }
    }

    public bool KnowsCreationTime
    {
      get { return m_knowsCreationTime; }
      set { m_knowsCreationTime = value; }
    }

    public bool KnowsLastWriteTime
    {
      get { return m_knowsLastWriteTime; }
      set { m_knowsLastWriteTime = value; }
    }

    public bool KnowsLastAccessTime
    {
      get { return m_knowsLastAccessTime; }
      set { m_knowsLastAccessTime = value; }
    }

    public abstract void Create();

    public abstract void Delete();

    internal static readonly char[] Separators = new char[] { Xceed.Utils.Paths.Path.DirectorySeparatorChar, Xceed.Utils.Paths.Path.AltDirectorySeparatorChar };

    protected bool m_exists; // = false

    private MemoryFolderHandler m_parent;
    private string m_name;
    private FileAttributes m_attributes = FileAttributes.Normal;
    private DateTime m_creationDateTime = DateTime.MinValue;
    private DateTime m_lastWriteDateTime = DateTime.MinValue;
    private DateTime m_lastAccessDateTime = DateTime.MinValue;
    private bool m_knowsAttributes;
    private bool m_knowsCreationTime;
    private bool m_knowsLastWriteTime;
    private bool m_knowsLastAccessTime;
  }

  /// <summary>
  /// A memory folder: its child handlers by name (names compare without case, as on the usual
  /// disk of this component).
  /// </summary>
  internal class MemoryFolderHandler : MemoryHandler
  {
    public MemoryFolderHandler( MemoryFolderHandler parent, string name )
      : base( parent, name )
    {
    }

    public override string FullName
    {
      get { return this.Parent.FullName + this.Name + Xceed.Utils.Paths.Path.DirectorySeparatorString; }
    }

    public override FileAttributes Attributes
    {
      get { return base.Attributes | FileAttributes.Directory; }
      set { base.Attributes = value | FileAttributes.Directory; }
    }

    internal object SyncRoot
    {
      get { return this.Root.m_lock; }
    }

    public override void Create()
    {
      lock( this.SyncRoot )
      {
        m_exists = true;

        DateTime now = DateTime.Now;

        if( !this.KnowsCreationTime )
          this.CreationDateTime = now;

        if( !this.KnowsLastAccessTime )
          this.LastAccessDateTime = now;

        if( !this.KnowsLastWriteTime )
          this.LastWriteDateTime = now;

        this.KnowsAttributes = false;
        this.KnowsCreationTime = false;
        this.KnowsLastAccessTime = false;
        this.KnowsLastWriteTime = false;

        MemoryFolderHandler parent = this.Parent;
        if( parent != null )
          parent.ChildFileCreated( this );
      }
    }

    /// <summary>
    /// Deletes the folder with everything it holds.
    /// </summary>
    public override void Delete()
    {
      lock( this.SyncRoot )
      {
        foreach( MemoryHandler child in this.GetChildItems() )
          child.Delete();

        m_exists = false;

        this.CreationDateTime = DateTime.MinValue;
        this.LastAccessDateTime = DateTime.MinValue;
        this.LastWriteDateTime = DateTime.MinValue;

        MemoryFolderHandler parent = this.Parent;
        if( parent != null )
          parent.ChildFileDeleted( this );
      }
    }

    /// <summary>
    /// The child file of that name, made (not created) when the folder holds none.
    /// </summary>
    public MemoryFileHandler GetFile( string name )
    {
      lock( this.SyncRoot )
      {
        MemoryHandler child;

        if( m_children.TryGetValue( name, out child ) )
        {
          MemoryFileHandler file = child as MemoryFileHandler;

          if( file != null )
            return file;

          if( child.Exists )
            throw new ItemIsFolderException( this.FullName + name, null );
        }

        MemoryFileHandler handler = new MemoryFileHandler( this, name );
        m_children[ name ] = handler;

        return handler;
      }
    }

    /// <summary>
    /// A new file with a generated name in this folder.
    /// </summary>
    public MemoryFileHandler GetFile()
    {
      lock( this.SyncRoot )
      {
        MemoryFileHandler handler = new MemoryFileHandler( this );
        m_children[ handler.Name ] = handler;

        return handler;
      }
    }

    /// <summary>
    /// The child folder of that name, made (not created) when the folder holds none.
    /// </summary>
    public MemoryFolderHandler GetFolder( string name )
    {
      lock( this.SyncRoot )
      {
        MemoryHandler child;

        if( m_children.TryGetValue( name, out child ) )
        {
          MemoryFolderHandler folder = child as MemoryFolderHandler;

          if( folder != null )
            return folder;

          if( child.Exists )
            throw new ItemIsFileException( this.FullName + name, null );
        }

        MemoryFolderHandler handler = new MemoryFolderHandler( this, name );
        m_children[ name ] = handler;

        return handler;
      }
    }

    /// <summary>
    /// The existing children, folders first.
    /// </summary>
    public MemoryHandler[] GetChildItems()
    {
      lock( this.SyncRoot )
      {
        List<MemoryHandler> folders = new List<MemoryHandler>();
        List<MemoryHandler> files = new List<MemoryHandler>();

        foreach( MemoryHandler child in m_children.Values )
        {
          if( !child.Exists )
            continue;

          if( child is MemoryFolderHandler )
            folders.Add( child );
          else
            files.Add( child );
        }

        folders.AddRange( files );
        return folders.ToArray();
      }
    }

    /// <summary>
    /// Follows a relative path ("a\b\c") from this folder down to a folder handler.
    /// </summary>
    internal MemoryFolderHandler GetFolderFromPath( string path )
    {
      MemoryFolderHandler folder = this;

      foreach( string part in path.Split( MemoryHandler.Separators, StringSplitOptions.RemoveEmptyEntries ) )
        folder = folder.GetFolder( part );

      return folder;
    }

    internal void ChildFileCreated( MemoryHandler child )
    {
      this.LastWriteDateTime = DateTime.Now;
    }

    internal void ChildFileDeleted( MemoryHandler child )
    {
      this.LastWriteDateTime = DateTime.Now;
    }

    internal void RenameChild( MemoryHandler child, string newName )
    {
      lock( this.SyncRoot )
      {
        MemoryHandler other;

        if( m_children.TryGetValue( newName, out other ) && ( other != child ) )
          throw new ItemAlreadyExistsException( "An item named '" + newName + "' already exists in the memory folder " + this.FullName + ".", null );

        m_children.Remove( child.Name );
        m_children[ newName ] = child;

        if( child.Exists )
          this.LastWriteDateTime = DateTime.Now;
      }
    }

    private Dictionary<string, MemoryHandler> m_children = new Dictionary<string, MemoryHandler>( StringComparer.OrdinalIgnoreCase );
  }

  /// <summary>
  /// The root of a memory file system (a "virtual memory drive"), named "name:" followed by the
  /// separator. Roots obtained by name are shared by the whole application domain.
  /// </summary>
  internal class MemoryRootHandler : MemoryFolderHandler
  {
    public MemoryRootHandler()
      : this( "MemoryRoot" + System.Threading.Interlocked.Increment( ref mg_anonymousCount ).ToString() )
    {
    }

    private MemoryRootHandler( string rootName )
      : base( null, rootName )
    {
      m_exists = true;
      this.CreationDateTime = this.LastAccessDateTime = this.LastWriteDateTime = DateTime.Now;
    }

    public override string FullName
    {
      get { return this.Name + RootSuffix; }
    }

    public override bool Exists
    {
      get { return true; }
    }

    /// <summary>
    /// A file of the root or of one of its folders, from its path relative to the root.
    /// </summary>
    public new MemoryFileHandler GetFile( string path )
    {
      path = path.Trim( MemoryHandler.Separators );

      int index = path.LastIndexOfAny( MemoryHandler.Separators );

      if( index < 0 )
        return base.GetFile( path );

      return this.GetFolderFromPath( path.Substring( 0, index ) ).GetFile( path.Substring( index + 1 ) );
    }

    /// <summary>
    /// A folder from its path relative to the root; an empty path is the root itself.
    /// </summary>
    public new MemoryFolderHandler GetFolder( string path )
    {
      return this.GetFolderFromPath( path );
    }

    /// <summary>
    /// The shared root of that name, made on first use.
    /// </summary>
    public static MemoryRootHandler GetRoot( string rootName )
    {
      if( rootName == null )
        throw new ArgumentNullException( "rootName" );

      // "Name:" and "Name:\" name the same root as "Name".
      rootName = rootName.TrimEnd( MemoryHandler.Separators );

      if( rootName.EndsWith( ":" ) )
        rootName = rootName.Substring( 0, rootName.Length - 1 );

      if( rootName.Length == 0 )
        throw new ArgumentException( "The virtual memory drive name cannot be empty.", "rootName" );

      lock( mg_roots )
      {
        MemoryRootHandler root;

        if( !mg_roots.TryGetValue( rootName, out root ) )
        {
          root = new MemoryRootHandler( rootName );
          mg_roots.Add( rootName, root );
        }

        return root;
      }
    }

    /// <summary>
    /// The root a full name ("Name:\a\b.txt") starts with; fullName is left relative to it.
    /// </summary>
    public static MemoryRootHandler GetRoot( ref string fullName )
    {
      if( fullName == null )
        throw new ArgumentNullException( "fullName" );

      int index = fullName.IndexOf( ':' );

      if( index <= 0 )
        throw new ArgumentException( "The memory item name must begin with the name of its virtual memory drive, e.g. \"Drive:" + Xceed.Utils.Paths.Path.DirectorySeparatorString + "file.txt\".", "fullName" );

      MemoryRootHandler root = MemoryRootHandler.GetRoot( fullName.Substring( 0, index ) );

      fullName = fullName.Substring( index + 1 ).Trim( MemoryHandler.Separators );

      return root;
    }

    public override void Delete()
    {
      throw new FileSystemNotSupportedException( "A memory root folder cannot be deleted.", null );
    }

    internal readonly object m_lock = new object();

    private static readonly string RootSuffix = ":" + Xceed.Utils.Paths.Path.DirectorySeparatorString;
    private static int mg_anonymousCount; // = 0
    private static Dictionary<string, MemoryRootHandler> mg_roots = new Dictionary<string, MemoryRootHandler>( StringComparer.OrdinalIgnoreCase );
  }
}
