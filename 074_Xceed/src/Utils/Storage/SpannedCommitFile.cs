/*
 * Commits writes to a split or spanned storage by writing each disk's segment to its own temporary
 * file in an alternate working folder, then moving those files over the storage's disk files on
 * release. When built with an underlying storage, a list of file pairs holds one temporary file
 * per disk, starting at the first commit disk number. ChangeDisk appends a temporary file for each
 * later disk, and DoReleaseWriteReference walks the list, moving each temporary file onto the
 * matching disk file. Without a storage the list stays null, and writing falls back to the base
 * commit behavior. Three virtual hooks let subclasses act before the moves, for each pair, and
 * after all moves succeed.
 */
using System;
using System.Collections.Generic;
using Xceed.Compression;
using Xceed.FileSystem;
using System.IO;
using System.Security;

namespace Xceed.Utils.Storage
{
  internal class SpannedCommitFile : CommitFile, ISpannedStorage
  {
    public SpannedCommitFile( AbstractFile matchingFile )
      : base( matchingFile, null, 0, -1 )
    {
    }

    public SpannedCommitFile( AbstractFile matchingFile, AbstractFolder alternateWorkingFolder, int numRetries, int retryDelay )
      : base( matchingFile, alternateWorkingFolder, numRetries, retryDelay )
    {
    }

    /// <summary>
    /// Gives the pair list and the batch-update working folder, which together select the spanned
    /// commit path in the write reference methods.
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

    public UInt32 FirstCommitDiskNumber
    {
      get
      {
        return m_firstCommitDiskNumber;
      }
    }

    /// <summary>
    /// Creates the temporary file for the first commit disk, resets the current disk number to it,
    /// opens it exclusively, and wraps it in a StorageStream that receives this object as its
    /// storage.
    /// </summary>
    protected override Stream DoAddWriteReference()
    {
      if( m_matchingFiles == null )
      {
        //The default stream object is not valid when we need
        //to actually write data over the matching file.
        return new ContiguousStorageStream( base.DoAddWriteReference() );
      }


      //new logic for updating spanned archives.
      AbstractFolder existingArchiveFolder = this.m_storage.StorageFile.ParentFolder;
      AbstractFolder temporaryFilesFolder = this.AlternateWorkingFolder;

      // The temporary files are later moved over the archive's own disk files, so a shared folder
      // is rejected before anything is created.
      if( existingArchiveFolder.IsSameAs( temporaryFilesFolder ) )
      {
        throw new ArgumentException( String.Format( "When updating a split or spanned archive, the temporary folder <{0}> cannot be the same as where the archive is stored <{1}>.", temporaryFilesFolder.FullName, existingArchiveFolder.FullName ) );
      }

      AbstractFile writingFile = temporaryFilesFolder.CreateTempFile();
      FilePair pair = new FilePair( null, writingFile );

      this.m_matchingFiles.Add( pair );
      m_currentDiskNumber = m_firstCommitDiskNumber;
      WritingFile = writingFile;
      m_currentStream = writingFile.OpenWrite( true, FileShare.None );

      return new StorageStream( m_session, this, m_currentStream, true );
    }

    /// <summary>
    /// Moves every temporary file onto its disk file, in list order.
    /// </summary>
    protected override void DoReleaseWriteReference()
    {
      if( m_matchingFiles == null )
      {
        base.DoReleaseWriteReference();
        return;
      }

      try
      {
        OnSpannedCommitMovingWritingFiles( m_session, m_storage, m_matchingFiles );

        // Pair i maps to disk m_firstCommitDiskNumber + i; with a first disk of 3 and three pairs,
        // the moves target disks 3, 4 and 5.
        uint writingFileDiskNumber = m_firstCommitDiskNumber;
        CommitFileException firstMoveFailure = null;

        foreach( FilePair pair in m_matchingFiles )
        {
          // Reset so the per-pair hook can supply the destination; if it leaves it null, the
          // underlying storage is switched to the disk and its current file is used.
          pair.MatchingFile = null;

          try
          {
            OnSpannedCommitMovingWritingFile( m_session, m_storage, pair );

            if( pair.MatchingFile == null )
            {
              //The delegate has not filled the MatchingFile yet. Do it ourselves.
              m_storage.ChangeDisk( m_session, writingFileDiskNumber, DiskRequiredReason.Updating );
              pair.MatchingFile = m_storage.StorageFile;

            }

            // Each move gets its own events and a retry object built from this commit's retry
            // count, delay and exception settings.
            FileSystemEvents temporaryEvents = CommitFile.ItemExceptionAutoRetry.SubscribeToEvents();
            ItemExceptionAutoRetry tempItemExceptionAutoRetry = new ItemExceptionAutoRetry( NumRetriesInternal,
              RetryDelayInternal, RetryExceptionsInternal );

            pair.WritingFile.MoveTo( temporaryEvents, tempItemExceptionAutoRetry, pair.MatchingFile, true );
          }
          catch( CommitFileException exception )
          {
            //most likely file locked, no retries left.
            if( firstMoveFailure == null )
              firstMoveFailure = exception;
          }

          // Incremented even after a failed move, so later pairs still map to their own disks.
          writingFileDiskNumber++;
        }



        // A failure does not stop the remaining moves; only the first one is rethrown, and the
        // completion hook is then skipped.
        if( firstMoveFailure != null )
          throw firstMoveFailure;

        OnSpannedCommitMoveWritingFilesCompleted( m_session, m_storage, m_matchingFiles );
      }
      finally
      {
        // Emptied whether or not the moves succeeded, so a later write reference starts with a
        // fresh list.
        this.m_matchingFiles.Clear();
      }
    }


    protected virtual void OnSpannedCommitMovingWritingFiles( FileSystemEventsSession session, ISpannedStorage storage, IList<FilePair> matchingFiles )
    {
    }

    protected virtual void OnSpannedCommitMovingWritingFile( FileSystemEventsSession session, ISpannedStorage storage, FilePair pair )
    {
    }

    protected virtual void OnSpannedCommitMoveWritingFilesCompleted( FileSystemEventsSession session, ISpannedStorage storage, IList<FilePair> matchingFiles )
    {
    }

    /// <summary>
    /// Returns the current temporary file, not the underlying storage's disk file.
    /// </summary>
    public AbstractFile StorageFile
    {
      get
      {
        return this.WritingFile;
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
        throw new NotImplementedException();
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
    /// Equal to the current disk because only moves to later disks are accepted.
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

    /// <summary>
    /// Converts disk numbers to list indexes. With a first disk of 2 and one pair, changing to disk
    /// 3 gives index 1, which equals Count and is accepted; changing back to disk 2 gives index 0
    /// and throws.
    /// </summary>
    public void ChangeDisk( FileSystemEventsSession session, uint diskNumber, DiskRequiredReason reason )
    {
      //we are done writing the current file sub-segment here, so release the current stream.
      m_currentStream = null;

      int writingFilesIndex = (int)( m_currentDiskNumber - m_firstCommitDiskNumber );
      FilePair previousPair = m_matchingFiles[ writingFilesIndex ];

      m_currentDiskNumber = diskNumber;
      writingFilesIndex = (int)( m_currentDiskNumber - m_firstCommitDiskNumber );

      if( writingFilesIndex < m_matchingFiles.Count )
      {
        throw new NotSupportedException( "SpannedCommitFile doesn't support changing to a previous disk. Only changing to a new disk is supported." );
      }

      // Only creates the next temporary file and makes it the writing file;
      // OpenStorageFileForWriting opens it.
      AbstractFile writingFile = AlternateWorkingFolder.CreateTempFile();
      FilePair pair = new FilePair( null, writingFile );

      this.m_matchingFiles.Add( pair );
      WritingFile = writingFile;
    }

    /// <summary>
    /// Passed straight to the underlying storage.
    /// </summary>
    public void DoChangeDisk( FileSystemEventsSession session, ref uint diskNumber, DiskRequiredReason reason, ref AbstractFile storageFile )
    {
      m_storage.DoChangeDisk( session, ref diskNumber, reason, ref storageFile );
    }

    /// <summary>
    /// Opens whichever temporary file is current, exclusively, and keeps the stream as the current
    /// one.
    /// </summary>
    public Stream OpenStorageFileForWriting()
    {
      AbstractFile storageFile = this.StorageFile;
      m_currentStream = storageFile.OpenWrite( true, FileShare.None );

      return m_currentStream;
    }

    public Stream OpenStorageFileForReading()
    {
      throw new NotSupportedException();
    }


    /// <summary>
    /// Links a temporary file to the disk file it replaces; MatchingFile stays null until release
    /// assigns it.
    /// </summary>
    protected class FilePair
    {
      public AbstractFile MatchingFile;
      public AbstractFile WritingFile;

      public FilePair( AbstractFile matchingFile, AbstractFile writingFile )
      {
        MatchingFile = matchingFile;
        WritingFile = writingFile;
      }
    }



    private FileSystemEventsSession m_session;
    private ISpannedStorage m_storage;
    /// <summary>
    /// Disk number of the first temporary file, used as the base for every index computed from a
    /// disk number.
    /// </summary>
    private UInt32 m_firstCommitDiskNumber;
    private uint m_currentDiskNumber;
    private Stream m_currentStream;
    /// <summary>
    /// Null when no underlying storage was given, which selects the base commit behavior.
    /// </summary>
    private IList<FilePair> m_matchingFiles;
  }
}
