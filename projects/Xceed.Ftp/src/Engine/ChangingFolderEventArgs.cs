using System;

namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// Raised by the multi-file walker when it enters (or leaves, with Leaving) a remote folder.
  /// </summary>
  internal class ChangingFolderEventArgs : EventArgs
  {
    public ChangingFolderEventArgs( string folderName, bool leaving )
    {
      m_folderName = folderName;
      m_leaving = leaving;
    }

    public string FolderName
    {
      get
      {
        return m_folderName;
      }
    }

    public bool Leaving
    {
      get
      {
        return m_leaving;
      }
    }

    private string m_folderName;
    private bool m_leaving;
  }
}
