/*
 * Stages writes to a split or spanned archive in temporary files, one per disk, then moves each
 * one over the archive segment it replaces. With the storage-based constructor,
 * DoAddWriteReference creates the first temporary file, and ChangeDisk adds one more each time
 * writing moves to the next disk. DoReleaseWriteReference then moves the files in disk order,
 * starting at the first commit disk number, and calls virtual hooks before, during and after the
 * moves. With the other constructors the pair list stays null, and writing falls back to the base
 * CommitFile path. The disk counter, the pair list and WritingFile are the state these methods
 * share.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Xceed.Compression;
using Xceed.FileSystem;
using Xceed.Utils.Exceptions;
using Xceed.Zip;

namespace Xceed.Utils.Storage
{
  internal class SpannedCommitFile : CommitFile, ISpannedStorage
  {
    #region protected members

    /// <summary>
    /// Links a temporary file to the archive segment it will overwrite. MatchingFile stays null
    /// while writing and is filled in only during release.
    /// </summary>
    protected class FilePair
    {
      public AbstractFile MatchingFile;
      public AbstractFile WritingFile;

      public FilePair( AbstractFile matchingFile, AbstractFile writingFile )
      {
        this.MatchingFile = matchingFile;
        this.WritingFile = writingFile;
      }
    }

    FileSystemEventsSession m_session;
    ISpannedStorage m_storage;
    /// <summary>
    /// The disk number of the first segment being rewritten. A pair's index in m_matchingFiles is
    /// its disk number minus this value.
    /// </summary>
    uint m_firstCommitDiskNumber;
    uint m_currentDiskNumber;
    Stream m_currentStream;

    /// <summary>
    /// Holds pairs in disk order, one per disk written. It is null unless the storage-based
    /// constructor ran, and that null is what selects the plain base-class path.
    /// </summary>
    IList<FilePair> m_matchingFiles;
    #endregion //protected members

    /// <summary>
    /// Creates an instance of the SpannedCommitFile class.
    /// </summary>
    public SpannedCommitFile( AbstractFile matchingFile )
      : base( matchingFile, null, 0, -1 )
    {
    }

    /// <summary>
    /// Creates an instance of the SpannedCommitFile class.
    /// </summary>
    public SpannedCommitFile( AbstractFile matchingFile, AbstractFolder alternateWorkingFolder, int numRetries, int retryDelay )
      : base( matchingFile, alternateWorkingFolder, numRetries, retryDelay )
    {
    }

    /// <summary>
    /// Creates an instance of the SpannedCommitFile class.
    /// </summary>
    public SpannedCommitFile( FileSystemEventsSession session, ISpannedStorage storage, uint diskNumber, AbstractFolder alternateWorkingFolder, int numRetries, int retryDelay )
      : base( storage.StorageFile, alternateWorkingFolder, numRetries, retryDelay )
    {
      if( storage == null )
        throw new ArgumentNullException( "storage" );
      if( alternateWorkingFolder == null )
        throw new ArgumentNullException( "alternateWorkingFolder" );

      m_session = session;

      m_storage = storage;

      m_firstCommitDiskNumber = diskNumber;
      m_currentDiskNumber = diskNumber;

      m_matchingFiles = new List<FilePair>();

      this.SetBatchUpdateable( alternateWorkingFolder );
    }

    protected FileSystemEventsSession Session
    {
      get
      {
        return m_session;
      }
    }

    protected ISpannedStorage ActualStorage
    {
      get
      {
        return m_storage;
      }
    }

    public uint FirstCommitDiskNumber
    {
      get
      {
        return m_firstCommitDiskNumber;
      }
    }

    protected override Stream DoAddWriteReference()
    {
      // Without a pair list the commit is not spanned, so the base stream is only wrapped so it
      // looks contiguous.
      if( m_matchingFiles == null )
      {
        Stream baseStream = base.DoAddWriteReference();

        baseStream = new ContiguousStorageStream( baseStream );

        return baseStream;
      }

      AbstractFile storageFile = m_storage.StorageFile;
      AbstractFolder sourceFolder = storageFile.ParentFolder;
      AbstractFolder alternateFolder = this.AlternateWorkingFolder;

      // Temporary files are later moved onto segments in the archive's folder, so using that same
      // folder as the working folder is rejected.
      if( sourceFolder.IsSameAs( alternateFolder ) )
      {
        string message = string.Format( "When updating a split or spanned archive, the temporary folder <{0}> cannot be the same as where the archive is stored <{1}>.", alternateFolder.FullName, sourceFolder.FullName );
        throw new ArgumentException( message );
      }

      AbstractFile writingFile = alternateFolder.CreateTempFile();

      FilePair pair = new FilePair( null, writingFile );

      m_matchingFiles.Add( pair );

      this.WritingFile = writingFile;

      m_currentStream = writingFile.OpenWrite( true, FileShare.None );

      // Passing this object as the spanned storage sends the stream's disk switches to ChangeDisk
      // below.
      return new StorageStream( m_session, this, m_currentStream, true );
    }

    protected override void DoReleaseWriteReference()
    {
      if( m_matchingFiles == null )
      {
        base.DoReleaseWriteReference();
        return;
      }

      // Replacing files in the current stack

      try
      {
        OnSpannedCommitMovingWritingFiles( m_session, m_storage, m_matchingFiles );

        // Follows each pair's disk. For example, with a first disk of 3 and three pairs, the moves
        // target disks 3, 4 and 5.
        uint diskNumber = m_firstCommitDiskNumber;
        CommitFileException firstMoveFailure = null;

        foreach( FilePair pair in m_matchingFiles )
        {
          // Cleared so the per-pair hook can supply the target file. If the hook leaves it null,
          // the real storage is asked to switch to that disk.
          pair.MatchingFile = null;
          try
          {
            OnSpannedCommitMovingWritingFile( m_session, m_storage, pair );

            if( pair.MatchingFile == null )
            {
              m_storage.ChangeDisk( m_session, diskNumber, DiskRequiredReason.Updating );

              pair.MatchingFile = m_storage.StorageFile;
            }

            FileSystemEvents events = ItemExceptionAutoRetry.SubscribeToEvents();
            ItemExceptionAutoRetry autoRetry = new ItemExceptionAutoRetry( NumRetriesInternal, RetryDelayInternal, RetryExceptionsInternal );

            // Overwrites the segment in place and retries according to the configured retry
            // settings.
            pair.WritingFile.MoveTo( events, autoRetry, pair.MatchingFile, true );
          }
          catch( CommitFileException exception )
          {
            // Kept so the commit fails once every other segment has been moved.
            if( firstMoveFailure == null )
              firstMoveFailure = exception;
          }

          // Advanced even after a failed move so that later pairs still target their own disks.
          ++diskNumber;
        }

        if( firstMoveFailure != null )
          throw firstMoveFailure;

        OnSpannedCommitMoveWritingFilesCompleted( m_session, m_storage, m_matchingFiles );
      }
      finally
      {
        // Runs even when a move fails, so no stale pairs carry over into the next write reference.
        m_matchingFiles.Clear();
      }
    }

    /// <summary>
    /// Extension points for subclasses. The per-pair hook may set MatchingFile itself to skip the
    /// disk change.
    /// </summary>
    protected virtual void OnSpannedCommitMovingWritingFiles( FileSystemEventsSession session, ISpannedStorage storage, IList<FilePair> matchingFiles )
    {
    }

    protected virtual void OnSpannedCommitMovingWritingFile( FileSystemEventsSession session, ISpannedStorage storage, FilePair pair )
    {
    }

    protected virtual void OnSpannedCommitMoveWritingFilesCompleted( FileSystemEventsSession session, ISpannedStorage storage, IList<FilePair> matchingFiles )
    {
    }

    #region ISpannedStream Members

    /// <summary>
    /// Returns the newest temporary file, so OpenStorageFileForWriting always opens the segment
    /// currently being written.
    /// </summary>
    public AbstractFile StorageFile
    {
      get
      {
        return WritingFile;
      }
    }

    public ulong SplitSize
    {
      get
      {
        return m_storage.SplitSize;
      }
    }

    public bool AllowSpanning
    {
      get
      {
        return m_storage.AllowSpanning;
      }
    }

    public uint CurrentDiskNumber
    {
      get
      {
        return m_currentDiskNumber;
      }
    }

    public bool IsOnLastDisk
    {
      get
      {
        throw new NotSupportedException();
      }
    }

    public bool HaveCurrentDiskNumber
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Writing only ever moves forward, so the current disk is also the last one.
    /// </summary>
    public uint LastDiskNumber
    {
      get
      {
        return m_currentDiskNumber;
      }
    }

    public bool HaveLastDiskNumber
    {
      get
      {
        return true;
      }
    }

    public void ChangeDisk( FileSystemEventsSession session, uint diskNumber, DiskRequiredReason reason )
    {
      // Drops the finished segment's stream. The caller opens the next one through
      // OpenStorageFileForWriting.
      m_currentStream = null;

      // We have to make sure we fail if there's an attempt at changing
      // to a previous disk. This is because ContiguousStorageStream
      // assumes that if we have to change disk, then we're
      // switching to the "next" one.

      int diskIndex = (int) ( m_currentDiskNumber - m_firstCommitDiskNumber );

      FilePair pair = m_matchingFiles[ diskIndex ];

      m_currentDiskNumber = diskNumber;

      diskIndex = (int) ( m_currentDiskNumber - m_firstCommitDiskNumber );

      // For example, with first disk 3 and one pair, asking for disk 4 gives index 1, which equals
      // Count, so it is accepted. Asking for disk 3 gives index 0, which is below Count, so it
      // throws.
      if( diskIndex < m_matchingFiles.Count )
        throw new NotSupportedException( "SpannedCommitFile doesn't support changing to a previous disk. Only changing to a new disk is supported." );

      // Each new disk gets a fresh temporary file, and it becomes the new WritingFile.
      AbstractFile newFile = this.AlternateWorkingFolder.CreateTempFile();

      pair = new FilePair( null, newFile );

      m_matchingFiles.Add( pair );

      this.WritingFile = newFile;
    }

    public void DoChangeDisk( FileSystemEventsSession session, ref uint diskNumber, DiskRequiredReason reason, ref AbstractFile storageFile )
    {
      // Prompting for and locating disks is left to the wrapped archive storage.
      m_storage.DoChangeDisk( session, ref diskNumber, reason, ref storageFile );
    }

    public Stream OpenStorageFileForWriting()
    {
      AbstractFile abstractFile = this.StorageFile;
      m_currentStream = abstractFile.OpenWrite( true, FileShare.None );
      return m_currentStream;
    }

    /// <summary>
    /// This storage only writes segments and never reads them back.
    /// </summary>
    public Stream OpenStorageFileForReading()
    {
      throw new NotSupportedException();
    }

    #endregion
  }
}
