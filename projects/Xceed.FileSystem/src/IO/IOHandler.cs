using System;
using System.IO;

namespace Xceed.FileSystem.IO
{
  /// <summary>
  /// The disk access DiskFile and DiskFolder go through: it builds the file/folder information
  /// objects and parses paths. DiskFile.DefaultIOHandler holds the one in use.
  /// </summary>
  public interface IIOHandler
  {
    IPathDelegate Path { get; }

    IFileInfo NewFileInfo( string fileName );

    IDirectoryInfo NewDirectoryInfo( string path );
  }

  /// <summary>
  /// Path parsing (the System.IO.Path surface DiskFile and DiskFolder use).
  /// </summary>
  public interface IPathDelegate
  {
    string GetFullPath( string path );

    string GetPathRoot( string path );

    string GetDirectoryName( string path );

    string GetFileName( string path );

    bool IsPathRooted( string path );

    /// <summary>
    /// The path without the white space around it.
    /// </summary>
    string Trim( string path );
  }

  /// <summary>
  /// What files and folders have in common (the System.IO.FileSystemInfo surface).
  /// </summary>
  public interface IFileSystemInfo
  {
    FileAttributes Attributes { get; set; }

    DateTime CreationTime { get; set; }

    DateTime CreationTimeUtc { get; set; }

    DateTime LastAccessTime { get; set; }

    DateTime LastAccessTimeUtc { get; set; }

    DateTime LastWriteTime { get; set; }

    DateTime LastWriteTimeUtc { get; set; }

    bool Exists { get; }

    string FullName { get; }

    string Name { get; }

    ReparsePointTags ReparsePointTags { get; }

    void Delete();

    void MoveTo( string destinationName );

    void Refresh();
  }

  public interface IFileInfo : IFileSystemInfo
  {
    long Length { get; }

    IDirectoryInfo Directory { get; }

    Stream Create();

    Stream Open( FileMode mode, FileAccess access, FileShare share );

    Stream Open( FileMode mode, FileAccess access, FileShare share, int bufferSize, FileOptions options );
  }

  public interface IDirectoryInfo : IFileSystemInfo
  {
    IDirectoryInfo Parent { get; }

    IDirectoryInfo Root { get; }

    void Create();

    IDirectoryInfo[] GetDirectories();

    IFileInfo[] GetFiles();
  }

  /// <summary>
  /// The IIOHandler over System.IO.
  /// </summary>
  public class DotNetIOHandler : IIOHandler, IPathDelegate
  {
    public static readonly DotNetIOHandler Instance = new DotNetIOHandler();

    protected DotNetIOHandler()
    {
    }

    public IPathDelegate Path
    {
      get { return this; }
    }

    public virtual IFileInfo NewFileInfo( string fileName )
    {
      return new DotNetFileInfo( new FileInfo( fileName ) );
    }

    public virtual IDirectoryInfo NewDirectoryInfo( string path )
    {
      return new DotNetDirectoryInfo( new DirectoryInfo( path ) );
    }

    public virtual string GetFullPath( string path )
    {
      return System.IO.Path.GetFullPath( path );
    }

    public virtual string GetPathRoot( string path )
    {
      return System.IO.Path.GetPathRoot( path );
    }

    public virtual string GetDirectoryName( string path )
    {
      return System.IO.Path.GetDirectoryName( path );
    }

    public virtual string GetFileName( string path )
    {
      return System.IO.Path.GetFileName( path );
    }

    public virtual bool IsPathRooted( string path )
    {
      return System.IO.Path.IsPathRooted( path );
    }

    public virtual string Trim( string path )
    {
      return ( path == null ) ? null : path.Trim();
    }
  }

  internal abstract class DotNetFileSystemInfo : IFileSystemInfo
  {
    protected DotNetFileSystemInfo( FileSystemInfo info )
    {
      m_info = info;
    }

    public FileAttributes Attributes
    {
      get { return m_info.Attributes; }
      set { m_info.Attributes = value; }
    }

    public DateTime CreationTime
    {
      get { return ToMicroseconds( m_info.CreationTime ); }
      set { m_info.CreationTime = value; }
    }

    public DateTime CreationTimeUtc
    {
      get { return ToMicroseconds( m_info.CreationTimeUtc ); }
      set { m_info.CreationTimeUtc = value; }
    }

    public DateTime LastAccessTime
    {
      get { return ToMicroseconds( m_info.LastAccessTime ); }
      set { m_info.LastAccessTime = value; }
    }

    public DateTime LastAccessTimeUtc
    {
      get { return ToMicroseconds( m_info.LastAccessTimeUtc ); }
      set { m_info.LastAccessTimeUtc = value; }
    }

    public DateTime LastWriteTime
    {
      get { return ToMicroseconds( m_info.LastWriteTime ); }
      set { m_info.LastWriteTime = value; }
    }

    public DateTime LastWriteTimeUtc
    {
      get { return ToMicroseconds( m_info.LastWriteTimeUtc ); }
      set { m_info.LastWriteTimeUtc = value; }
    }

    /// <summary>
    /// Always read from the disk: another item object may have created or deleted the item since
    /// this one was built.
    /// </summary>
    public bool Exists
    {
      get
      {
        m_info.Refresh();
        return m_info.Exists;
      }
    }

    public string FullName
    {
      get { return m_info.FullName; }
    }

    public string Name
    {
      get { return m_info.Name; }
    }

    /// <summary>
    /// System.IO gives no reparse tag; a reparse point (a symbolic link or junction) is reported
    /// as a name surrogate, which is what links are.
    /// </summary>
    public ReparsePointTags ReparsePointTags
    {
      get
      {
        if( !m_info.Exists )
          return ReparsePointTags.None;

        return ( ( m_info.Attributes & FileAttributes.ReparsePoint ) != 0 )
          ? ReparsePointTags.ReparseTagNameSurrogate
          : ReparsePointTags.None;
      }
    }

    /// <summary>
    /// The disk keeps times to the nanosecond but Mono writes them to the microsecond: times are
    /// read at that precision, so that a time copied from one item to another reads back equal.
    /// </summary>
    private static DateTime ToMicroseconds( DateTime time )
    {
      return new DateTime( time.Ticks - ( time.Ticks % 10 ), time.Kind );
    }

    public void Delete()
    {
      m_info.Delete();
      m_info.Refresh();
    }

    public abstract void MoveTo( string destinationName );

    public void Refresh()
    {
      m_info.Refresh();
    }

    private FileSystemInfo m_info;
  }

  internal class DotNetFileInfo : DotNetFileSystemInfo, IFileInfo
  {
    public DotNetFileInfo( FileInfo info )
      : base( info )
    {
      m_fileInfo = info;
    }

    public long Length
    {
      get { return m_fileInfo.Length; }
    }

    public IDirectoryInfo Directory
    {
      get
      {
        DirectoryInfo directory = m_fileInfo.Directory;
        return ( directory == null ) ? null : new DotNetDirectoryInfo( directory );
      }
    }

    /// <summary>
    /// Mono's FileSystemInfo keeps the state it read before; it is refreshed after each change so
    /// that the next property access sees the file as it now is.
    /// </summary>
    public Stream Create()
    {
      Stream stream = m_fileInfo.Create();
      m_fileInfo.Refresh();
      return stream;
    }

    public Stream Open( FileMode mode, FileAccess access, FileShare share )
    {
      return m_fileInfo.Open( mode, access, share );
    }

    public Stream Open( FileMode mode, FileAccess access, FileShare share, int bufferSize, FileOptions options )
    {
      return new FileStream( m_fileInfo.FullName, mode, access, share, bufferSize, options );
    }

    public override void MoveTo( string destinationName )
    {
      m_fileInfo.MoveTo( destinationName );
      m_fileInfo.Refresh();
    }

    private FileInfo m_fileInfo;
  }

  internal class DotNetDirectoryInfo : DotNetFileSystemInfo, IDirectoryInfo
  {
    public DotNetDirectoryInfo( DirectoryInfo info )
      : base( info )
    {
      m_directoryInfo = info;
    }

    public IDirectoryInfo Parent
    {
      get
      {
        DirectoryInfo parent = m_directoryInfo.Parent;
        return ( parent == null ) ? null : new DotNetDirectoryInfo( parent );
      }
    }

    public IDirectoryInfo Root
    {
      get { return new DotNetDirectoryInfo( m_directoryInfo.Root ); }
    }

    public void Create()
    {
      m_directoryInfo.Create();
      m_directoryInfo.Refresh();
    }

    public IDirectoryInfo[] GetDirectories()
    {
      DirectoryInfo[] directories = m_directoryInfo.GetDirectories();
      IDirectoryInfo[] result = new IDirectoryInfo[ directories.Length ];

      for( int i = 0; i < directories.Length; i++ )
        result[ i ] = new DotNetDirectoryInfo( directories[ i ] );

      return result;
    }

    public IFileInfo[] GetFiles()
    {
      FileInfo[] files = m_directoryInfo.GetFiles();
      IFileInfo[] result = new IFileInfo[ files.Length ];

      for( int i = 0; i < files.Length; i++ )
        result[ i ] = new DotNetFileInfo( files[ i ] );

      return result;
    }

    public override void MoveTo( string destinationName )
    {
      m_directoryInfo.MoveTo( destinationName );
      m_directoryInfo.Refresh();
    }

    private DirectoryInfo m_directoryInfo;
  }
}
