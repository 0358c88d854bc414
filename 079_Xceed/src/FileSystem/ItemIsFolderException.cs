/*
 * Reports that a path names a folder, in the same way as ItemIsFileException. The shorter
 * constructors fill in DefaultMessage and chain to the four-argument one, which hands message,
 * item and inner exception to FileSystemException.
 */
using System;

using Xceed.FileSystem;

namespace Xceed.FileSystem
{
  public class ItemIsFolderException : FileSystemException
  {
    private string m_path;

    public ItemIsFolderException( string path, FileSystemItem item )
      : this( path, DefaultMessage( path ), item, null )
    {
    }

    public ItemIsFolderException( string path, FileSystemItem item, Exception innerException )
      : this( path, DefaultMessage( path ), item, innerException )
    {
    }

    public ItemIsFolderException( string path, string message, FileSystemItem item, Exception innerException )
      : base( message, item, innerException )
    {
      this.Path = path;
    }

    /// <summary>
    /// Can be called without an instance. For example, path "docs" gives "The name 'docs'
    /// represents a folder."; a null path leaves the quotes empty.
    /// </summary>
    public static string DefaultMessage( string path )
    {
      return string.Format( "The name '{0}' represents a folder.", path );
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
