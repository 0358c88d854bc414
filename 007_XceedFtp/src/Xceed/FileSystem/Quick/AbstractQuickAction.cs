using System.Collections.Generic;
using System.ComponentModel;

namespace Xceed.FileSystem.Quick
{
  /// <summary>This class provides the basic functionality to any Quick object.</summary>
  [EditorBrowsable( EditorBrowsableState.Never )]
  public abstract class AbstractQuickAction
  {
    /// <summary>
    /// Keyed by event name; SortedList keeps at most one entry per key.
    /// </summary>
    protected SortedList<string, object[]> m_userDataList = new SortedList<string, object[]>();

    /// <summary>This method is called when GetFolderContents finds an item. The return value is added to the resulting array returned by GetFolderContents.</summary>
    /// <param name="fileSystemItem">The FileSystemItem which has been found by the GetFolderContents method.</param>
    /// <returns>An AbstractQuickActionItem representing the found FileSystemItem.</returns>
    protected abstract AbstractQuickActionItem OnGetFolderContentItemFound( FileSystemItem fileSystemItem );

    /// <summary>
    /// With two or more filters they are combined with OrFilter, so a file matching any of them is
    /// returned. Zero or one filter goes straight to GetFiles.
    /// </summary>
    public AbstractQuickActionItem[] GetFolderContents( AbstractFolder folderToList, bool recursive, params string[] filters )
    {
      List<AbstractQuickActionItem> result = new List<AbstractQuickActionItem>();

      AbstractFile[] files = null;

      if( ( filters != null ) && ( filters.Length > 1 ) )
      {
        files = folderToList.GetFiles( recursive, new OrFilter( filters ) );
      }
      else
      {
        files = folderToList.GetFiles( recursive, filters );
      }

      // Only files are returned; folders that match are not listed.
      foreach( AbstractFile nextAbstractFile in files )
      {
        result.Add( OnGetFolderContentItemFound( nextAbstractFile ) );
      }

      return result.ToArray();
    }

    /// <summary>Creates a list of files.</summary>
    /// <param name="sourceParentFolder">The parent source folder.</param>
    /// <param name="isFromLocalDisk">Specify true if the sourceParentFolder is from the local disk. This differentiate '/' and '\' in sourceParentFolder parth.</param>
    /// <param name="filePaths">The files to add to the list.</param>
    /// <param name="recursive">Specify true to look in sub-folders too.</param>
    /// <param name="notFilter">An item may be included in the returned list only if it doesn't pass the specified filter. Specify null to disable.</param>
    /// <returns>A list of found paths based on the specified filePaths.</returns>
    public List<FileSystemItem> CreateItemListFromPaths( AbstractFolder sourceParentFolder, bool isFromLocalDisk, string[] filePaths, bool recursive, Filter notFilter )
    {
      List<FileSystemItem> fileSystemItemList = new List<FileSystemItem>();

      foreach( string filePath in filePaths )
      {
        if( string.IsNullOrEmpty( filePath ) )
        {
          // A null or empty entry stops the whole call, and nothing gathered so far is returned.
          throw new System.NullReferenceException( "A null or empty file path was detected" );
        }

        string parentFolderPath = string.Empty;
        try
        {
          parentFolderPath = System.IO.Path.GetDirectoryName( filePath );
        }
        catch( System.IO.PathTooLongException exception )
        {
          throw new FileSystemIOException( "The parent folder full name is too long for item : " + filePath, null, exception );
        }

        string filter = System.IO.Path.GetFileName( filePath );

        // If GetDirectoryName returns null, the file path is already a filter (a "*" or a "*.*" for instance)
        if( string.IsNullOrEmpty( parentFolderPath ) )
        {
          if( isFromLocalDisk )
          {
            // On local disk a bare pattern is taken relative to the current directory. Otherwise
            // it is taken relative to the given source folder.
            parentFolderPath = ".";
          }
          else
          {
            parentFolderPath = Xceed.Utils.Paths.Path.DirectorySeparatorString;
          }
        }

        // To support drag-and-drop from a Windows shell folder, where "C:\test\" is passed as the 
        // file path.
        if( string.IsNullOrEmpty( filter ) )
        {
          filter = "*";
        }

        AbstractFolder parentSourceFolder = null;

        // If isFromLocalDisk is false, we assume "parentFolderPath" refers to a IFS path even if no drive letter is present
        if( isFromLocalDisk )
        {
          try
          {
            // GetFullPath resolves relative local paths against the process's current directory.
            parentSourceFolder = new DiskFolder( System.IO.Path.GetFullPath( parentFolderPath ) );
          }
          catch( System.IO.PathTooLongException exception )
          {
            throw new FileSystemIOException( "The parent folder full name is too long for item : " + parentFolderPath, null, exception );
          }
        }
        else
        {
          // A bare separator means the source folder itself. Looking it up with GetFolder is
          // skipped.
          if( ( parentFolderPath == Xceed.Utils.Paths.Path.DirectorySeparatorString )
          || ( parentFolderPath == Xceed.Utils.Paths.Path.AltDirectorySeparatorString ) )
          {
            parentSourceFolder = sourceParentFolder;
          }
          else
          {
            parentSourceFolder = sourceParentFolder.GetFolder( parentFolderPath );
          }
        }

        // A missing folder stops the whole call, even when earlier paths matched.
        if( !parentSourceFolder.Exists )
        {
          throw new System.ApplicationException( "The source parent folder does not exist: " + parentFolderPath );
        }

        AbstractFile[] itemsInParent = null;

        if( notFilter != null )
        {
          itemsInParent = parentSourceFolder.GetFiles( recursive, filter, notFilter );
        }
        else
        {
          itemsInParent = parentSourceFolder.GetFiles( recursive, filter );
        }

        fileSystemItemList.AddRange( itemsInParent );
      }

      return fileSystemItemList;
    }

    /// <summary>Remove the specified files.</summary>
    /// <param name="folder">The folder.</param>
    /// <param name="recursive">Specify true to look in sub-folders too.</param>
    /// <param name="filesToRemove">The files to remove. It is possible to specify a filter, such as "*.tmp"</param>
    /// <remarks>A null FileSystemItem will be considered false by this function (not deleted).</remarks>
    public void RemoveFiles(
      AbstractFolder folder,
      bool recursive,
      params string[] filesToRemove
    )
    {
      try
      {
        // An empty array is rejected just like null.
        if( ( filesToRemove == null ) || ( filesToRemove.Length == 0 ) )
          throw new System.ArgumentNullException( "filesToRemoveArray" );

        foreach( string filesToRemoveItem in filesToRemove )
        {
          string folderToRemove = string.Empty;
          try
          {
            folderToRemove = System.IO.Path.GetDirectoryName( filesToRemoveItem );
          }
          catch( System.IO.PathTooLongException exception )
          {
            throw new FileSystemIOException( "The parent's full name is too long for item : " + filesToRemoveItem, null, exception );
          }
          string filter = System.IO.Path.GetFileName( filesToRemoveItem );

          // If GetDirectoryName returns null, the file path is already a filter (a "*" or a "*.*" for instance)
          if( string.IsNullOrEmpty( folderToRemove ) )
          {
            folderToRemove = Xceed.Utils.Paths.Path.DirectorySeparatorString;
          }

          // A trailing separator is added when missing, so "sub" is treated as the folder "sub/".
          if( ( !folderToRemove.EndsWith( Xceed.Utils.Paths.Path.DirectorySeparatorString ) ) && ( !folderToRemove.EndsWith( Xceed.Utils.Paths.Path.AltDirectorySeparatorString ) ) )
          {
            folderToRemove += Xceed.Utils.Paths.Path.AltDirectorySeparatorString;
          }

          // To support drag-and-drop from a Windows shell folder, where "C:\test\" is passed as the 
          // file path.
          if( string.IsNullOrEmpty( filter ) )
          {
            filter = "*";
          }

          AbstractFolder foundFolder = null;
          if( ( folderToRemove == Xceed.Utils.Paths.Path.DirectorySeparatorString ) || ( folderToRemove == Xceed.Utils.Paths.Path.AltDirectorySeparatorString ) )
          {
            foundFolder = folder;
          }
          else
          {
            foundFolder = folder.GetFolder( folderToRemove );
          }

          if( !foundFolder.Exists )
          {
            throw new System.Exception( "The folder does not exist : " + folderToRemove );
          }

          AbstractFile[] files = foundFolder.GetFiles( recursive, filter );

          foreach( AbstractFile file in files )
          {
            // Files already gone when it reaches them are skipped, not treated as errors.
            if( file.Exists )
            {
              file.Delete();
            }
          }
        }
      }
      catch( FileSystemException exception )
      {
        throw new System.ApplicationException( "An error occurred while removing files from " + folder.HostedFullName, exception );
      }
    }

    /// <summary>
    /// Throws ArgumentException if the event name already has data; call ResetUserData first to
    /// replace it.
    /// </summary>
    public void AddUserData( string eventName, object[] userData )
    {
      m_userDataList.Add( eventName, userData );
    }

    public object[] GetUserData( string eventName )
    {
      object[] results = null;
      // Gives null for an event name that has no data.
      m_userDataList.TryGetValue( eventName, out results );

      return results;
    }

    public void ResetUserData()
    {
      m_userDataList.Clear();
    }
  }
}
