/*
 * Reports that a path names a file. Both shorter constructors build DefaultMessage from the path
 * and chain to the four-argument one, which passes message, item and inner exception to
 * FileSystemException.
 */
using System;

using Xceed.FileSystem;

namespace Xceed.FileSystem
{
  public class ItemIsFileException : FileSystemException
  {
    private string m_path;

    public ItemIsFileException( string path, FileSystemItem item )
      : this( path, DefaultMessage( path ), item, null )
    {
    }

    public ItemIsFileException( string path, FileSystemItem item, Exception innerException )
      : this( path, DefaultMessage( path ), item, innerException )
    {
    }

    public ItemIsFileException( string path, string message, FileSystemItem item, Exception innerException )
      : base( message, item, innerException )
    {
      // Path is stored apart from the message, so a caller-supplied message need not contain it.
      this.Path = path;
    }

    public static string DefaultMessage( string path )
    {
      return string.Format( "The name '{0}' represents a file.", path );
    }

    public string Path
    {
      get
      {
        return m_path;
      }
      set
      {
        m_path = value;
      }
    }
  }
}
