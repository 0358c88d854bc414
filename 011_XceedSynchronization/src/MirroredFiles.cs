/*
 * Presents a list of file system items as a single file, so that one write, create, delete or
 * property change is applied to every AbstractFile in the list. Each fan-out walks Files from the
 * last index to the first and skips entries that are not AbstractFile. DoOpenWrite gathers one
 * write stream per item into a MirroredStreams built from the public Session field, so that field
 * should be assigned before writing through the returned stream. Getters for name, attributes and
 * dates return empty defaults rather than combining the items, and parent and root resolve to a
 * shared placeholder folder.
 */
using System;
using System.Collections;
using System.IO;
using Xceed.FileSystem;

namespace Xceed.Synchronization
{
  internal class MirroredFiles : AbstractFile
  {
    #region Private members

    /// <summary>
    /// Shared by every instance as the answer to both DoParentFolder and DoRootFolder; created once
    /// when the type is initialized.
    /// </summary>
    private static DummyFolder FakeFolder = new DummyFolder();

    /// <summary>
    /// Placeholder folder with no name, path, children or parent: it reports that it exists,
    /// returns null or default values from every getter, and ignores every setter and operation.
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
          return ( FileAttributes ) 0;
        }
        set
        {
        }
      }

      protected override DateTime DoCreationDateTime
      {
        get
        {
          return new DateTime();
        }
        set
        {
        }
      }

      protected override DateTime DoLastWriteDateTime
      {
        get
        {
          return new DateTime();
        }
        set
        {
        }
      }

      protected override DateTime DoLastAccessDateTime
      {
        get
        {
          return new DateTime();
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

    #endregion

    /// <summary>
    /// Starts with an empty growable ArrayList so items can be added to Files afterwards.
    /// </summary>
    public MirroredFiles() : base()
    {
      Files = new ArrayList();
    }

    /// <summary>
    /// The array itself becomes the IList, so Files is then fixed-size and Add or Remove on it
    /// throws NotSupportedException.
    /// </summary>
    public MirroredFiles( FileSystemItem[] files )
    {
      Files = files;
    }

    /// <summary>
    /// Keeps the caller's list by reference, so later changes to it are seen by every fan-out
    /// below.
    /// </summary>
    public MirroredFiles( IList files )
    {
      Files = files;
    }

    /// <summary>
    /// Handed to each MirroredStreams created by DoOpenWrite, which reports write progress through
    /// it; the session parameter given to the overrides is used only for its Events and UserData.
    /// </summary>
    public SynchronizationEventsSession Session;
    public IList Files;
    public int Checksum;

    /// <summary>
    /// True as soon as any one item exists, scanning from the last entry; false for an empty list
    /// or one whose entries are all missing or are not FileSystemItem.
    /// </summary>
    protected override bool DoExists
    {
      get
      {
        FileSystemItem item;
        for( int i = Files.Count - 1; i >= 0; i-- )
        {
          item = Files[ i ] as FileSystemItem;

          if( item != null && item.Exists )
            return true;
        }

        return false;
      }
    }

    protected override void DoApplyPropertiesFrom( FileSystemEventsSession session, FileSystemItem sourceItem )
    { }

    /// <summary>
    /// An existing target is opened with the overwrite flag, while a missing one is created
    /// instead. The streams are added in reverse list order, so Streams[0] belongs to the last
    /// entry of Files.
    /// </summary>
    protected override Stream DoOpenWrite( FileSystemEventsSession session, bool overwrite, FileShare share, FileOptions fileOptions )
    {
      FileSystemEvents events = session.Events;
      object userData = session.UserData;

      MirroredStreams mirroredStreams = new MirroredStreams( Session );

      AbstractFile item;
      Stream stream;
      for( int i = Files.Count - 1; i >= 0; i-- )
      {
        item = Files[ i ] as AbstractFile;

        if( item != null )
        {
          if( item.Exists )
            stream = item.OpenWrite( events, userData, overwrite, share, fileOptions );
          else
            stream = item.CreateWrite( events, userData, share, fileOptions );

          mirroredStreams.Streams.Add( stream );
        }
      }

      return mirroredStreams;
    }

    protected override Stream DoOpenRead( FileSystemEventsSession session, FileShare share, FileOptions fileOptions )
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
    { }

    /// <summary>
    /// Creates each AbstractFile with the caller's events and user data; an exception from one item
    /// stops the loop, leaving the items at higher indexes already created.
    /// </summary>
    protected override void DoCreate( FileSystemEventsSession session )
    {
      FileSystemEvents events = session.Events;
      object userData = session.UserData;

      AbstractFile item;
      for( int i = Files.Count - 1; i >= 0; i-- )
      {
        item = Files[ i ] as AbstractFile;

        if( item != null )
          item.Create( events, userData );
      }
    }

    /// <summary>
    /// Deletes each AbstractFile from the last index down; as in DoCreate, a failure stops the loop
    /// partway.
    /// </summary>
    protected override void DoDelete( FileSystemEventsSession session )
    {
      FileSystemEvents events = session.Events;
      object userData = session.UserData;

      AbstractFile item;
      for( int i = Files.Count - 1; i >= 0; i-- )
      {
        item = Files[ i ] as AbstractFile;

        if( item != null )
          item.Delete( events, userData );
      }
    }

    /// <summary>
    /// A composite never matches any item, itself included, so identity checks treat each
    /// MirroredFiles as distinct.
    /// </summary>
    public override bool IsSameAs( FileSystemItem target )
    {
      return false;
    }

    protected override bool IsPathRooted( string path )
    {
      return false;
    }

    /// <summary>
    /// No single name applies to the group, so renaming is refused with NotSupportedException.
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
    /// Reading gives no attributes at all; writing copies the value to every AbstractFile in the
    /// list.
    /// </summary>
    protected override FileAttributes DoAttributes
    {
      get
      {
        return ( FileAttributes ) 0;
      }
      set
      {
        AbstractFile item;
        for( int i = Files.Count - 1; i >= 0; i-- )
        {
          item = Files[ i ] as AbstractFile;

          if( item != null )
            item.Attributes = value;
        }
      }
    }

    /// <summary>
    /// Same pattern as DoAttributes: the getter returns DateTime's default value, which is
    /// DateTime.MinValue, and the setter copies the value to each AbstractFile.
    /// </summary>
    protected override DateTime DoCreationDateTime
    {
      get
      {
        return new DateTime();
      }
      set
      {
        AbstractFile item;
        for( int i = Files.Count - 1; i >= 0; i-- )
        {
          item = Files[ i ] as AbstractFile;

          if( item != null )
            item.CreationDateTime = value;
        }
      }
    }

    protected override DateTime DoLastWriteDateTime
    {
      get
      {
        return new DateTime();
      }
      set
      {
        AbstractFile item;
        for( int i = Files.Count - 1; i >= 0; i-- )
        {
          item = Files[ i ] as AbstractFile;

          if( item != null )
            item.LastWriteDateTime = value;
        }
      }
    }

    protected override DateTime DoLastAccessDateTime
    {
      get
      {
        return new DateTime();
      }
      set
      {
        AbstractFile item;
        for( int i = Files.Count - 1; i >= 0; i-- )
        {
          item = Files[ i ] as AbstractFile;

          if( item != null )
            item.LastAccessDateTime = value;
        }
      }
    }

    /// <summary>
    /// Parent and root both resolve to the shared DummyFolder, so code walking upward from this
    /// file finds an existing folder with no name instead of null.
    /// </summary>
    protected override AbstractFolder DoParentFolder
    {
      get
      {
        return FakeFolder;
      }
    }

    protected override AbstractFolder DoRootFolder
    {
      get
      {
        return FakeFolder;
      }
    }
  }
}
