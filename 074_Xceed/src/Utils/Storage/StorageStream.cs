/*
 * Presents the per-disk streams of a spanned or split storage as one stream. On write, data is cut
 * at SplitSize, and when spanning is allowed an IOException moves writing to the next disk. On
 * read, an exhausted disk leads to the next one while the last disk number is known to be higher.
 * ChangeDisk closes the current inner stream, asks the storage to switch disks, and reopens a
 * stream, so every operation must go through m_innerStream.
 */
using System;
using System.IO;

using Xceed.FileSystem;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Streams;

namespace Xceed.Utils.Storage
{
  internal class StorageStream : Stream, ISpannedStream, IPassThroughStream, ITransientStream
  {
    public StorageStream( FileSystemEventsSession session, ISpannedStorage storage, Stream stream, bool writing )
    {
      if( storage == null )
        throw new ArgumentNullException( "storage" );

      if( stream == null )
        throw new ArgumentNullException( "stream" );

      m_allowBreak = true;
      // A value of -1 means the inner stream's own Position is used. Only writes to a non-seekable
      // stream count the position by hand.
      m_position = -1;
      m_innerStream = stream;
      m_session = session;
      m_storage = storage;
      m_writing = writing;

      if( writing && !m_innerStream.CanSeek )
        m_position = 0;

      m_allowSpanning = storage.AllowSpanning;
      m_splitSize = storage.SplitSize;
    }

    public override bool CanRead
    {
      get
      {
        this.CheckIfDisposed();
        return m_innerStream.CanRead;
      }
    }

    public override bool CanSeek
    {
      get
      {
        this.CheckIfDisposed();
        return m_innerStream.CanSeek;
      }
    }

    public override bool CanWrite
    {
      get
      {
        this.CheckIfDisposed();
        return m_innerStream.CanWrite;
      }
    }

    public override long Length
    {
      get
      {
        this.CheckIfDisposed();
        // m_spanOffset holds the bytes already read from earlier disks, so Length and Position run
        // on across disks.
        return m_innerStream.Length + m_spanOffset;
      }
    }

    private long InnerPosition
    {
      get
      {
        this.CheckIfDisposed();

        if( m_position == -1 )
          return m_innerStream.Position;

        return m_position;
      }
      set
      {
        this.CheckIfDisposed();
        m_innerStream.Position = value;
      }
    }

    public override long Position
    {
      get
      {
        this.CheckIfDisposed();
        return this.InnerPosition + m_spanOffset;
      }
      set
      {
        this.CheckIfDisposed();

        // Once a read has crossed a disk boundary, seeking is refused, because inner positions
        // cover only the current disk.
        if( m_spanOffset != 0 )
          throw new FileSystemIOException( "Cannot seek within a file when reading a spanned zip file." );

        this.InnerPosition = value;
      }
    }

    public Stream InnerStream
    {
      get
      {
        this.CheckIfDisposed();
        return m_innerStream;
      }
    }

    public bool Transient
    {
      get
      {
        return m_transient;
      }
      set
      {
        this.CheckIfDisposed();
        m_transient = value;
      }
    }

    public bool AllowBreak
    {
      get
      {
        this.CheckIfDisposed();
        return m_allowBreak;
      }
      set
      {
        this.CheckIfDisposed();
        m_allowBreak = value;
      }
    }

    public FileSystemEventsSession Session
    {
      get
      {
        return m_session;
      }
    }

    public ISpannedStorage Storage
    {
      get
      {
        return m_storage;
      }
    }

    public override void Flush()
    {
      this.CheckIfDisposed();
      m_innerStream.Flush();
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      this.CheckIfDisposed();
      // Seek and SetLength go straight to the inner stream and ignore the span offset and the
      // manual position.
      return m_innerStream.Seek( offset, origin );
    }

    public override void SetLength( long value )
    {
      this.CheckIfDisposed();
      m_innerStream.SetLength( value );
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      this.CheckIfDisposed();

      // With Lock(10), a read asking for 16 bytes receives at most 10. Once the count reaches
      // zero, reads return 0.
      if( m_locked )
      {
        if( m_lockCount == 0 )
          return 0;

        if( count > m_lockCount )
          count = ( int )m_lockCount;
      }

      int read = m_innerStream.Read( buffer, offset, count );

      // If nothing was read from a disk that is not the last, the next disk is opened and the read
      // is retried. The count > 0 test keeps a zero-length read from switching disks.
      if( ( read == 0 ) &&
          ( count > 0 ) &&
          m_storage.HaveLastDiskNumber &&
          ( m_storage.LastDiskNumber > 0 ) &&
          ( m_storage.CurrentDiskNumber < m_storage.LastDiskNumber ) )
      {
        this.ChangeDisk( m_storage.CurrentDiskNumber + 1, DiskRequiredReason.Reading );

        return this.Read( buffer, offset, count );
      }

      if( m_locked )
        m_lockCount -= read;

      return read;
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      this.CheckIfDisposed();

      ulong splitSize = m_splitSize;
      ulong position = ( ulong )this.InnerPosition;

      ulong endPosition = position + ( ulong )count;

      // With split size 100, position 90 and count 30 while breaking is allowed, 10 bytes are
      // written here. The remaining 20 recurse, meet position == splitSize, and go to the next
      // disk. When breaking is not allowed, the disk is changed first so the whole block lands on
      // one disk.
      if( splitSize > 0 )
      {
        if( ( position == splitSize ) ||
            ( !( m_allowBreak ) &&
              ( endPosition > splitSize ) ) )
        {
          ChangeDisk( m_storage.CurrentDiskNumber + 1, DiskRequiredReason.SplitSizeReached );
        }

        // ChangeDisk can change the value of splitSize and position
        splitSize = m_splitSize;
        position = ( ulong )this.InnerPosition;
        endPosition = position + ( ulong )count;

        if( endPosition > splitSize )
        {
          // If the block still does not fit after the disk change, it can never fit, so an
          // exception is thrown.
          if( !( m_allowBreak ) )
            throw ( new FileSystemIOException( "The split size (" + splitSize.ToString() + ") is too small." ) );

          int clippedLength = ( int )( splitSize - position );

          this.InternalWrite( buffer, offset, clippedLength );
          Write( buffer, offset + clippedLength, count - clippedLength );

          return;
        }
      }

      this.InternalWrite( buffer, offset, count );
    }

    // Writes to the stream passed in scenarios where the stream passed never was never changed, opened
    // or closed.
    public void WriteNoBreak( byte[] buffer, int offset, int count )
    {
      this.WriteNoBreak( this, buffer, offset, count );
    }

    /// <summary>
    /// Turns off breaking so that one block is never split across disks, and restores it even if
    /// the write throws.
    /// </summary>
    public void WriteNoBreak( Stream outerStream, byte[] buffer, int offset, int count )
    {
      m_allowBreak = false;

      try
      {
        outerStream.Write( buffer, offset, count );
      }
      finally
      {
        m_allowBreak = true;
      }
    }

    private void InternalWrite( byte[] buffer, int offset, int count )
    {
      bool retryWrite = false;
      long position = this.InnerPosition;

      do
      {
        retryWrite = false;

        try
        {
          m_innerStream.Write( buffer, offset, count );

          // Flushing after every write while spanning makes a full disk raise its IOException
          // here, where it can be retried.
          if( m_allowSpanning )
            m_innerStream.Flush();

          if( m_position != -1 )
            m_position += count;
        }
        catch( IOException )
        {
          // With spanning allowed, any IOException is treated as a full disk. The disk is changed
          // and the whole buffer is retried on the next one.
          if( !m_allowSpanning )
            throw;

          ChangeDisk( m_storage.CurrentDiskNumber + 1, DiskRequiredReason.DiskFull );

          retryWrite = true;
          position = this.InnerPosition;
        }

      } while( retryWrite );
    }

    public uint DiskNumber
    {
      get
      {
        this.CheckIfDisposed();
        return m_storage.CurrentDiskNumber;
      }
    }

    public void Lock( long lockCount )
    {
      if( lockCount < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "lockCount", lockCount, "The lock count cannot be less than zero." );

      // A lock needs a known current disk number. A lock count of zero makes reads return 0 at
      // once.
      if( !( m_storage.HaveCurrentDiskNumber ) )
        throw ( new InvalidOperationException( "Cannot lock while current disk number is unknown." ) );

      m_locked = true;
      m_lockCount = lockCount;
    }

    public void ChangeDisk( UInt32 diskNumber, DiskRequiredReason reason )
    {
      bool deleteAfterClose = false;

      // When writing and nothing has been written to the current disk yet, its empty file is
      // deleted and the target number is lowered by one so the storage reuses that slot. At
      // position 0 on disk 3, ChangeDisk(4) deletes disk 3's file and asks for disk 3 again.
      if( m_writing && ( this.InnerPosition == 0 ) )
        deleteAfterClose = true;

      if( m_writing )
      {
        m_innerStream.Close();
      }
      else
      {
        // The bytes read from this disk are added to the span offset before the stream closes.
        m_spanOffset += m_innerStream.Position;
        m_innerStream.Close();
      }

      m_innerStream = null;

      if( deleteAfterClose )
      {
        m_storage.StorageFile.Delete();
        diskNumber--;
      }

      m_storage.ChangeDisk( m_session, diskNumber, reason );

      if( m_writing )
      {
        System.Diagnostics.Debug.Assert( m_storage.StorageFile != null );
        m_innerStream = m_storage.OpenStorageFileForWriting();

        // The manual position restarts at the beginning of the new disk.
        if( m_position != -1 )
          m_position = 0;
      }
      else
      {
        m_innerStream = m_storage.OpenStorageFileForReading();
      }
    }

    protected override void Dispose( bool disposing )
    {
      if( !( m_disposed ) )
      {
        // A transient stream only drops its inner stream without closing it. A non-transient
        // stream closes it in both the reading and the writing case.
        if( ( disposing ) && ( m_innerStream != null ) && ( !( m_transient ) ) )
        {
          if( m_writing )
          {
            m_innerStream.Close();
          }
          else
          {
            m_innerStream.Close();
          }
        }

        m_innerStream = null;
        m_disposed = true;
      }
    }

    private void CheckIfDisposed()
    {
      if( m_disposed )
        throw new ObjectDisposedException( "TransientStream", "Cannot access a stream once it has been closed." );
    }

    private bool m_disposed;

    private FileSystemEventsSession m_session;
    private ISpannedStorage m_storage;
    private Stream m_innerStream;
    private bool m_writing;
    private bool m_allowBreak;

    /// <summary>
    /// Read from the storage when the stream is constructed.
    /// </summary>
    private ulong m_splitSize;
    private bool m_allowSpanning;

    private long m_position;
    private long m_spanOffset;

    private bool m_locked;
    private long m_lockCount;

    private bool m_transient;
  };
}
