/*
 * A write-only stream that repeats each write, flush, seek and close on every stream in the
 * Streams list, walking the list from the last index to the first. MirroredFiles fills Streams
 * after construction. Seekability is worked out on the first query and cached in CanSeekInternal.
 * Each write also reports byte counts through the shared synchronization session.
 */
using System;
using System.Collections;
using System.IO;

namespace Xceed.Synchronization
{
  internal class MirroredStreams : Stream
  {
    public MirroredStreams( SynchronizationEventsSession session ) : base()
    {
      Session = session;
      Streams = new ArrayList();
      MasterStreamIndex = -1;
      // -1 means seekability has not been computed yet; CanSeek replaces it with 0 or 1.
      CanSeekInternal = -1;
      PreviousBytes = 0;
    }

    protected int CanSeekInternal; 
    public int MasterStreamIndex;
    public ArrayList Streams;
    public SynchronizationEventsSession Session;
    public int PreviousBytes;

    public override bool CanRead
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// True only if the list is non-empty and every stream can seek; false if it is empty or any
    /// one cannot. Because the answer is cached, streams added to Streams after the first query do
    /// not change it.
    /// </summary>
    public override bool CanSeek
    {
      get
      {
        if( CanSeekInternal < 0 )
        {
          int i = Streams.Count - 1;
          if( i >= 0 )
          {
            for( ; i >= 0; i-- )
            {
              if( !( ( Stream ) Streams[ i ] ).CanSeek )
              {
                CanSeekInternal = 0;
                break;
              }
            }

            if( CanSeekInternal < 0 )
              CanSeekInternal = 1;
          }
          else
          {
            CanSeekInternal = 0;
          }
        }

        return ( CanSeekInternal != 0 );
      }
    }

    public override bool CanWrite
    {
      get
      {
        return true;
      }
    }

    public override long Length
    {
      get
      {
        return 0;
      }
    }

    public override long Position
    {
      get
      {
        return 0;
      }

      set
      {
        if( !this.CanSeek )
          throw new NotSupportedException( "This Stream does not support seeking." );
      }
    }

    public override void Flush()
    {
      for( int i = Streams.Count - 1; i >= 0; i-- )
      {
        ( ( Stream ) Streams[ i ] ).Flush();
      }
    }

    /// <summary>
    /// Applies the same offset and origin to every stream and returns the position reported by the
    /// last one processed, which is Streams[0].
    /// </summary>
    public override long Seek( long offset, SeekOrigin origin )
    {
      if( !this.CanSeek )
        throw new NotSupportedException( "This Stream does not support seeking." );

      long pos;
      int i;

      i = Streams.Count - 1;
      if( i < 0 )
        throw new NotSupportedException( "The stream list is empty." );

      pos = 0;
      for( ; i >= 0; i-- )
      {
        pos = ( ( Stream ) Streams[ i ] ).Seek( offset, origin );
      }

      return pos;
    }

    public override void SetLength( long value )
    {
      if( !this.CanSeek )
        throw new NotSupportedException( "This Stream does not support seeking." );

      if( !this.CanWrite )
        throw new NotSupportedException( "This Stream does not support writing." );
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      if( !this.CanRead )
        throw new NotSupportedException( "This Stream does not support reading." );

      return 0;
    }

    /// <summary>
    /// Writes the same buffer slice to each stream in turn. PreviousBytes holds the count from the
    /// preceding write to any stream and is passed to Session.OnProgression right after the next
    /// write. Example: with two streams and a first call of count 4096, the first write reports
    /// nothing because PreviousBytes is 0, and the second write reports 4096.
    /// </summary>
    public override void Write( byte[] buffer, int offset, int count )
    {
      if( !this.CanWrite )
        throw new NotSupportedException( "This Stream does not support writing." );

      for( int i = Streams.Count - 1; i >= 0; i-- )
      {
        ( ( Stream ) Streams[ i ] ).Write( buffer, offset, count );

        if( PreviousBytes > 0 )
          Session.OnProgression( PreviousBytes, 0 );

        PreviousBytes = count;
      }
    }

    /// <summary>
    /// Closes each underlying stream, so the streams opened by MirroredFiles.DoOpenWrite are
    /// released when this mirror is closed.
    /// </summary>
    public override void Close()
    {
      for( int i = Streams.Count - 1; i >= 0; i-- )
      {
        ( ( Stream ) Streams[ i ] ).Close();
      }
    }
  }
}
