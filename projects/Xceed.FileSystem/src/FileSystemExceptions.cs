using System;
using System.IO;

namespace Xceed.FileSystem
{
  /// <summary>
  /// Base of the exceptions the file system throws; Item is the item the failure concerns, when
  /// known.
  /// </summary>
  public class FileSystemException : Exception
  {
    public FileSystemException( string message )
      : this( message, null, null )
    {
    }

    public FileSystemException( string message, FileSystemItem item )
      : this( message, item, null )
    {
    }

    /// <summary>
    /// Every other constructor funnels here; item and innerException may each be null.
    /// </summary>
    public FileSystemException( string message, FileSystemItem item, Exception innerException )
      : base( message, innerException )
    {
      m_item = item;
    }

    /// <summary>
    /// The setter lets a handler attach or replace the item after the exception is built.
    /// </summary>
    public FileSystemItem Item
    {
      get { return m_item; }
      set { m_item = value; }
    }

    private FileSystemItem m_item;
  }

  /// <summary>
  /// An unexpected failure inside the component, or a non-public exception wrapped.
  /// </summary>
  public class FileSystemInternalException : FileSystemException
  {
    /// <summary>
    /// Used when the caller gives no message, and when a wrapped inner exception is null.
    /// </summary>
    private const string DefaultMessage = "An internal error occurred in the file system component.";

    public FileSystemInternalException()
      : base( DefaultMessage, null, null )
    {
    }

    public FileSystemInternalException( string message )
      : base( message, null, null )
    {
    }

    public FileSystemInternalException( string message, FileSystemItem item )
      : base( message, item, null )
    {
    }

    public FileSystemInternalException( string message, Exception innerException )
      : base( message, null, innerException )
    {
    }

    public FileSystemInternalException( string message, FileSystemItem item, Exception innerException )
      : base( message, item, innerException )
    {
    }

    public FileSystemInternalException( FileSystemItem item )
      : base( DefaultMessage, item, null )
    {
    }

    /// <summary>
    /// A wrapped exception lends its own message, so the wrapper reads like the original failure; a
    /// null inner exception falls back to the default text.
    /// </summary>
    public FileSystemInternalException( FileSystemItem item, Exception innerException )
      : base( ( innerException == null ) ? DefaultMessage : innerException.Message, item, innerException )
    {
    }

    /// <summary>
    /// The cast picks the (FileSystemItem, Exception) overload; a bare null would be ambiguous with
    /// (string, Exception).
    /// </summary>
    public FileSystemInternalException( Exception innerException )
      : this( ( FileSystemItem )null, innerException )
    {
    }
  }

  /// <summary>
  /// An I/O failure on an item (or on a path, when the item is null).
  /// </summary>
  public class FileSystemIOException : FileSystemException
  {
    public FileSystemIOException( string message )
      : base( message, null, null )
    {
    }

    public FileSystemIOException( string message, FileSystemItem item )
      : base( message, item, null )
    {
    }

    public FileSystemIOException( string message, FileSystemItem item, Exception innerException )
      : base( message, item, innerException )
    {
    }

    /// <summary>
    /// innerException must not be null: its Message is read before the base constructor runs, so
    /// null throws NullReferenceException here.
    /// </summary>
    public FileSystemIOException( FileSystemItem item, Exception innerException )
      : base( innerException.Message, item, innerException )
    {
    }
  }

  public class FileSystemNotSupportedException : FileSystemException
  {
    private const string DefaultMessage = "The operation is not supported by the item.";

    public FileSystemNotSupportedException( FileSystemItem item )
      : base( DefaultMessage, item, null )
    {
    }

    public FileSystemNotSupportedException( string message, FileSystemItem item )
      : base( message, item, null )
    {
    }

    public FileSystemNotSupportedException( FileSystemItem item, Exception innerException )
      : base( ( innerException == null ) ? DefaultMessage : innerException.Message, item, innerException )
    {
    }

    public FileSystemNotSupportedException( string message, FileSystemItem item, Exception innerException )
      : base( message, item, innerException )
    {
    }
  }

  public class ItemDoesNotExistException : FileSystemException
  {
    public ItemDoesNotExistException( FileSystemItem item )
      : this( item, null )
    {
    }

    public ItemDoesNotExistException( FileSystemItem item, Exception innerException )
      : base( "The item does not exist" + ItemText( item ) + ".", item, innerException )
    {
    }

    public ItemDoesNotExistException( string message, FileSystemItem item )
      : base( message, item, null )
    {
    }

    /// <summary>
    /// Shared by the sibling exceptions to build their messages: nothing for a null item, otherwise
    /// ": " and the full name, e.g. "The item does not exist." or "The item does not exist:
    /// /a/b.txt.".
    /// </summary>
    internal static string ItemText( FileSystemItem item )
    {
      return ( item == null ) ? string.Empty : ": " + item.FullName;
    }
  }

  public class ItemAlreadyExistsException : FileSystemException
  {
    public ItemAlreadyExistsException( FileSystemItem item )
      : base( "The item already exists" + ItemDoesNotExistException.ItemText( item ) + ".", item, null )
    {
    }

    public ItemAlreadyExistsException( string message, FileSystemItem item )
      : base( message, item, null )
    {
    }
  }

  public class ItemIsReadOnlyException : FileSystemException
  {
    public ItemIsReadOnlyException( FileSystemItem item )
      : base( "The item is read-only" + ItemDoesNotExistException.ItemText( item ) + ".", item, null )
    {
    }

    public ItemIsReadOnlyException( string message, FileSystemItem item )
      : base( message, item, null )
    {
    }
  }

  public class ItemIsRootFolderException : FileSystemException
  {
    public ItemIsRootFolderException( FileSystemItem item )
      : base( "The operation cannot be performed on a root folder" + ItemDoesNotExistException.ItemText( item ) + ".", item, null )
    {
    }

    public ItemIsRootFolderException( string message, FileSystemItem item )
      : base( message, item, null )
    {
    }
  }

  public class ItemFailToDeleteException : FileSystemException
  {
    public ItemFailToDeleteException( FileSystemItem item, Exception innerException )
      : base( "The item could not be deleted" + ItemDoesNotExistException.ItemText( item ) + ".", item, innerException )
    {
    }
  }

  public class ItemAccessDeniedException : FileSystemException
  {
    public ItemAccessDeniedException( string message, FileSystemItem item, Exception innerException )
      : base( message, item, innerException )
    {
    }
  }

  public class UnsupportedFileLockException : FileSystemException
  {
    /// <summary>
    /// FileShare's ToString gives the enum name, or the flag names joined for a combination, e.g.
    /// "Read, Write".
    /// </summary>
    public UnsupportedFileLockException( FileShare share, FileSystemItem item, Exception innerException )
      : base( "The file lock '" + share.ToString() + "' is not supported by the item.", item, innerException )
    {
      m_share = share;
    }

    public FileShare Share
    {
      get { return m_share; }
    }

    private FileShare m_share;
  }

  public class InvalidCharacterInPathException : FileSystemException
  {
    /// <summary>
    /// The message quotes the path and the index; the invalidChars array is stored as passed, not
    /// copied.
    /// </summary>
    public InvalidCharacterInPathException( string path, int index, char[] invalidChars, FileSystemItem item )
      : base( "The path '" + path + "' contains an invalid character at index " + index.ToString() + ".", item, null )
    {
      m_path = path;
      m_index = index;
      m_invalidChars = invalidChars;
    }

    public string Path
    {
      get { return m_path; }
    }

    public int Index
    {
      get { return m_index; }
    }

    public char InvalidChar
    {
      // A null path or an index outside it yields '\0' rather than throwing, because Index is
      // whatever the thrower passed.
      get { return ( ( m_path != null ) && ( m_index >= 0 ) && ( m_index < m_path.Length ) ) ? m_path[ m_index ] : '\0'; }
    }

    public char[] InvalidChars
    {
      get { return m_invalidChars; }
    }

    private string m_path;
    private int m_index;
    private char[] m_invalidChars;
  }
}
