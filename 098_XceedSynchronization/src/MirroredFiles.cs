/*
 * Presents a group of files as one AbstractFile, so that a single write, create, delete or
 * property change reaches every file in the group. Items in Files that are not of the needed type
 * are skipped, and every loop walks the list from its last entry to its first. Opening for writing
 * gathers one stream per file into a MirroredStreams, which copies each write to all of them and
 * reports progress through Session. Reads, size, name and dates have no combined value, so their
 * getters return null, zero or DateTime.MinValue. Parent and root are a shared placeholder folder.
 */
using System;
using System.Collections;
using System.IO;

using Xceed.FileSystem;

namespace Xceed.Synchronization
{
  internal class MirroredFiles : AbstractFile
  {
    /// <summary>
    /// Handed to each MirroredStreams that DoOpenWrite creates, for progress reporting. No
    /// constructor sets it, so the caller must assign it.
    /// </summary>
    public SynchronizationEventsSession Session;
    public IList Files;
    public int Checksum;

    public MirroredFiles()
    {
      Files = new ArrayList();
    }

    /// <summary>
    /// The array itself becomes the list, not a copy, so Files has a fixed size and Add on it
    /// throws NotSupportedException.
    /// </summary>
    public MirroredFiles( FileSystemItem[] files )
    {
      Files = files;
    }

    /// <summary>
    /// The caller's list is kept by reference, so later changes to it change which files this
    /// object acts on.
    /// </summary>
    public MirroredFiles( IList files )
    {
      Files = files;
    }

    protected override bool DoExists
    {
      get
      {
        // True as soon as any one member exists. An empty list yields false.
        for( int i = ( Files.Count - 1 ); i >= 0; i-- )
        {
          FileSystemItem file = Files[ i ] as FileSystemItem;

          if( ( file != null ) && ( file.Exists ) )
            return true;
        }

        return false;
      }
    }

    protected override void DoApplyPropertiesFrom( FileSystemEventsSession session, FileSystemItem sourceItem )
    {
    }

    protected override Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share )
    {
      FileSystemEvents events = session.Events;
      object userData = session.UserData;

      MirroredStreams mirroredStreams = new MirroredStreams( this.Session );

      // A member that already exists is opened with the given overwrite flag, and a missing one is
      // created. Streams are added in reverse list order, which is the order MirroredStreams later
      // writes to them.
      for( int i = ( Files.Count - 1 ); i >= 0; i-- )
      {
        AbstractFile file = Files[ i ] as AbstractFile;
        if( file == null )
          continue;

        Stream fileStream;

        if( file.Exists )
          fileStream = file.OpenWrite( events, userData, overwrite, share );
        else
          fileStream = file.CreateWrite( events, userData, share );

        mirroredStreams.Streams.Add( fileStream );
      }

      return mirroredStreams;
    }

    protected override Stream DoOpenRead( FileSystemEventsSession session, FileShare share )
    {
      return null;
    }

    protected override long DoSize
    {
      get
      {
        return 0;
      }
    }

    protected override void DoRefresh( FileSystemEventsSession session )
    {
    }

    /// <summary>
    /// Creates each member with the session's events and user data. An exception from one member
    /// ends the loop, so members at lower indexes are not created.
    /// </summary>
    protected override void DoCreate( FileSystemEventsSession session )
    {
      FileSystemEvents events = session.Events;
      object userData = session.UserData;

      for( int i = ( Files.Count - 1 ); i >= 0; i-- )
      {
        AbstractFile file = Files[ i ] as AbstractFile;
        if( file == null )
          continue;

        file.Create( events, userData );
      }
    }

    /// <summary>
    /// Follows the same pattern as DoCreate, deleting each member in turn from the end of the list.
    /// </summary>
    protected override void DoDelete( FileSystemEventsSession session )
    {
      FileSystemEvents events = session.Events;
      object userData = session.UserData;

      for( int i = ( Files.Count - 1 ); i >= 0; i-- )
      {
        AbstractFile file = Files[ i ] as AbstractFile;
        if( file == null )
          continue;

        file.Delete( events, userData );
      }
    }

    public override bool IsSameAs( FileSystemItem target )
    {
      return false;
    }

    protected override bool IsPathRooted( string path )
    {
      return false;
    }

    /// <summary>
    /// The group has no name of its own: reading gives null and renaming throws
    /// NotSupportedException.
    /// </summary>
    protected override string DoName
    {
      get
      {
        return null;
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    protected override string DoFullName
    {
      get
      {
        return null;
      }
    }

    /// <summary>
    /// The getter reports no attributes, because the group has no single value. The setter copies
    /// the value to every member file.
    /// </summary>
    protected override FileAttributes DoAttributes
    {
      get
      {
        return (FileAttributes)0;
      }
      set
      {
        for( int i = ( Files.Count - 1 ); i >= 0; i-- )
        {
          AbstractFile file = Files[ i ] as AbstractFile;
          if( file == null )
            continue;

          file.Attributes = value;
        }
      }
    }

    /// <summary>
    /// Dates follow the same rule as attributes: reading gives DateTime.MinValue, and writing sets
    /// the date on each member file.
    /// </summary>
    protected override DateTime DoCreationDateTime
    {
      get
      {
        return DateTime.MinValue;
      }
      set
      {
        for( int i = ( Files.Count - 1 ); i >= 0; i-- )
        {
          AbstractFile file = Files[ i ] as AbstractFile;
          if( file == null )
            continue;

          file.CreationDateTime = value;
        }
      }
    }

    protected override DateTime DoLastWriteDateTime
    {
      get
      {
        return DateTime.MinValue;
      }
      set
      {
        for( int i = ( Files.Count - 1 ); i >= 0; i-- )
        {
          AbstractFile file = Files[ i ] as AbstractFile;
          if( file == null )
            continue;

          file.LastWriteDateTime = value;
        }
      }
    }

    protected override DateTime DoLastAccessDateTime
    {
      get
      {
        return DateTime.MinValue;
      }
      set
      {
        for( int i = ( Files.Count - 1 ); i >= 0; i-- )
        {
          AbstractFile file = Files[ i ] as AbstractFile;
          if( file == null )
            continue;

          file.LastAccessDateTime = value;
        }
      }
    }

    /// <summary>
    /// Both parent and root return the same static DummyFolder, so callers get a folder object
    /// instead of null.
    /// </summary>
    protected override AbstractFolder DoParentFolder
    {
      get
      {
        return MirroredFiles.FakeFolder;
      }
    }

    protected override AbstractFolder DoRootFolder
    {
      get
      {
        return MirroredFiles.FakeFolder;
      }
    }

    /// <summary>
    /// One instance is shared by every MirroredFiles.
    /// </summary>
    private static DummyFolder FakeFolder = new DummyFolder();

    /// <summary>
    /// A placeholder folder. It reports that it exists, returns null for its children, name and any
    /// child lookup, and ignores every change. Its own parent and root are null.
    /// </summary>
    private class DummyFolder : AbstractFolder
    {
      protected override FileSystemItem[] DoGetChildItems( FileSystemEventsSession session )
      {
        return null;
      }

      protected override AbstractFile DoGetFile( FileSystemEventsSession session, string fileName )
      {
        return null;
      }

      protected override AbstractFolder DoGetFolder( FileSystemEventsSession session, string folderName )
      {
        return null;
      }

      protected override bool DoExists
      {
        get
        {
          return true;
        }
      }

      protected override void DoApplyPropertiesFrom( FileSystemEventsSession session, FileSystemItem sourceItem )
      {
      }

      protected override void DoRefresh( FileSystemEventsSession session )
      {
      }

      protected override void DoCreate( FileSystemEventsSession session )
      {
      }

      protected override void DoDelete( FileSystemEventsSession session )
      {
      }

      public override bool IsSameAs( FileSystemItem target )
      {
        return false;
      }

      protected override bool IsPathRooted( string path )
      {
        return false;
      }

      protected override string DoName
      {
        get
        {
          return null;
        }
        set
        {
        }
      }

      protected override string DoFullName
      {
        get
        {
          return null;
        }
      }

      protected override FileAttributes DoAttributes
      {
        get
        {
          return (FileAttributes)0;
        }
        set
        {
        }
      }

      protected override DateTime DoCreationDateTime
      {
        get
        {
          return DateTime.MinValue;
        }
        set
        {
        }
      }

      protected override DateTime DoLastWriteDateTime
      {
        get
        {
          return DateTime.MinValue;
        }
        set
        {
        }
      }

      protected override DateTime DoLastAccessDateTime
      {
        get
        {
          return DateTime.MinValue;
        }
        set
        {
        }
      }

      protected override AbstractFolder DoParentFolder
      {
        get
        {
          return null;
        }
      }

      protected override AbstractFolder DoRootFolder
      {
        get
        {
          return null;
        }
      }
    }


  }
}
