/*
 * A write-only stream that forwards each write, flush, seek and close to every stream in Streams,
 * going from the last stream to the first. Seeking is allowed only if every stream can seek. Write
 * progress is reported to Session as each stream is written.
 */
using System;
using System.Collections;
using System.IO;

using Xceed.FileSystem;

namespace Xceed.Synchronization
{
  internal class MirroredStreams : Stream
  {
    /// <summary>
    /// Caches seek support: -1 means not yet checked, 0 means no, 1 means yes. Once set it is not
    /// recomputed, so streams added after the first CanSeek query are not considered.
    /// </summary>
    protected int CanSeekInternal;
    public int MasterStreamIndex;
    public ArrayList Streams;
    public SynchronizationEventsSession Session;
    /// <summary>
    /// Holds the byte count of the most recent single-stream write, which is reported as progress
    /// on the next one.
    /// </summary>
    public int PreviousBytes;

    public MirroredStreams( SynchronizationEventsSession session )
    {
      this.Session = session;

      Streams = new ArrayList();
      this.MasterStreamIndex = -1;
      this.CanSeekInternal = -1;
      this.PreviousBytes = 0;
    }

    #region Implementation of base abstract and virtual methods

    public override bool CanRead
    {
      get
      {
        return false;
      }
    }

    public override bool CanSeek
    {
      get
      {
        if( CanSeekInternal < 0 )
        {
          int index = ( this.Streams.Count - 1 );
          if( index >= 0 ) //at least one stream!
          {
            for( ; index >= 0; index-- )
            {
              Stream stream = (Stream)this.Streams[ index ];
              if( !stream.CanSeek )
              {
                this.CanSeekInternal = 0;
                break;
              }
            }

            if( this.CanSeekInternal < 0 )
            {
              //all stream support seeking
              this.CanSeekInternal = 1;
            }
          }
          else
          {
            //no stream!
            this.CanSeekInternal = 0;
          }
        }

        return ( this.CanSeekInternal == 0 ) ? false : true;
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

    /// <summary>
    /// Length and Position always read 0. The Position setter only checks seek support and moves no
    /// stream.
    /// </summary>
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
      for( int i = ( this.Streams.Count - 1 ); i >= 0; i-- )
      {
        Stream stream = (Stream)this.Streams[ i ];
        stream.Flush();
      }
    }

    /// <summary>
    /// Every stream is moved with the same offset and origin. The returned position comes from
    /// Streams[0], the last stream handled.
    /// </summary>
    public override long Seek( long offset, SeekOrigin origin )
    {
      if( !this.CanSeek )
        throw new NotSupportedException( "This Stream does not support seeking." );

      int i = ( this.Streams.Count - 1 );

      if( i < 0 )
        throw new NotSupportedException( "The stream list is empty." );

      long position = 0;

      for( ; i >= 0; i-- )
      {
        Stream stream = (Stream)this.Streams[ i ];
        position = stream.Seek( offset, origin );
      }

      return position;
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
    /// Trace with two streams: a 100-byte write reports nothing after Streams[1] and reports 100
    /// after Streams[0]. A following 50-byte write then reports 100, then 50. Each report is the
    /// count from the write before it.
    /// </summary>
    public override void Write( byte[] buffer, int offset, int count )
    {
      if( !this.CanWrite )
        throw new NotSupportedException( "This Stream does not support writing." );

      for( int i = ( this.Streams.Count - 1 ); i >= 0; i-- )
      {
        Stream stream = (Stream)this.Streams[ i ];
        stream.Write( buffer, offset, count );

        if( PreviousBytes > 0 )
          Session.OnProgression( PreviousBytes, 0 );

        PreviousBytes = count;
      }
    }

    /// <summary>
    /// Closes each stream directly. An exception from one leaves the streams at lower indexes open.
    /// </summary>
    public override void Close()
    {
      for( int i = ( this.Streams.Count - 1 ); i >= 0; i-- )
      {
        Stream stream = (Stream)this.Streams[ i ];
        stream.Close();
      }
    }

    #endregion
  }
}
