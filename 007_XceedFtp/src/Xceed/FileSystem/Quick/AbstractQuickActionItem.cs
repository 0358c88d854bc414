using System;
using System.ComponentModel;
using System.IO;

namespace Xceed.FileSystem.Quick
{
  /// <summary>This class provides Name, FullName and Attributes properties for file system item on which the Quick objects work on.</summary>
  /// <remarks>This class is never instantiated directly. The Quick methods create instances of it.</remarks>
  [EditorBrowsable( EditorBrowsableState.Never )]
  public class AbstractQuickActionItem
  {
    protected AbstractQuickActionItem( AbstractFile abstractFile )
    {
      // A null file is rejected here, so the properties never have to check for it.
      if( abstractFile == null )
        throw new ArgumentNullException( "abstractFile" );

      m_abstractFile = abstractFile;
    }

    public string Name
    {
      get
      {
        return m_abstractFile.Name;
      }
    }

    public string FullName
    {
      get
      {
        return m_abstractFile.FullName;
      }
    }

    public FileAttributes Attributes
    {
      get
      {
        return m_abstractFile.Attributes;
      }
    }

    public DateTime LastWriteDateTime
    {
      get
      {
        return m_abstractFile.LastWriteDateTime;
      }
    }

    public DateTime LastAccessDateTime
    {
      get
      {
        return m_abstractFile.LastAccessDateTime;
      }
    }

    public DateTime CreationDateTime
    {
      get
      {
        return m_abstractFile.CreationDateTime;
      }
    }

    public long Size
    {
      get
      {
        return m_abstractFile.Size;
      }
    }

    protected AbstractFile m_abstractFile;
  }
}
