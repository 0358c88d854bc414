using System;
using System.IO;

namespace Xceed.Utils.Streams
{
  /// <summary>
  /// Read side serves the bytes of a starting buffer first, then those of the inner stream (for
  /// example bytes already received past a proxy handshake). Writes and the rest go to the inner
  /// stream; closing closes it.
  /// </summary>
  internal class CombinedStream : Stream, IPassThroughStream
  {
    public CombinedStream( byte[] startingBuffer, Stream innerStream )
    {
      if( innerStream == null )
        throw new ArgumentNullException( "innerStream" );

      // A null starting buffer becomes empty, so reads go straight to the inner stream.
      m_startingBuffer = ( startingBuffer == null ) ? new byte[ 0 ] : startingBuffer;
      m_innerStream = innerStream;
    }

    public Stream InnerStream
    {
      get
      {
        return m_innerStream;
      }
    }

    public override bool CanRead
    {
      get
      {
        return m_innerStream.CanRead;
      }
    }

    public override bool CanSeek
    {
      get
      {
        // The read side joins two sources, so seeking is not offered; Length and Position throw
        // too.
        return false;
      }
    }

    public override bool CanWrite
    {
      get
      {
        return m_innerStream.CanWrite;
      }
    }

    public override long Length
    {
      get
      {
        throw new NotSupportedException();
      }
    }

    public override long Position
    {
      get
      {
        throw new NotSupportedException();
      }
      set
      {
        throw new NotSupportedException();
      }
    }

    public override void Flush()
    {
      m_innerStream.Flush();
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      int available = m_startingBuffer.Length - m_startingOffset;

      if( available > 0 )
      {
        // A read that starts in the buffer returns only buffered bytes, even when count is larger.
        // With 10 bytes left and a count of 4096, it returns 10, and the next call reads the inner
        // stream. Callers must loop as for any Stream.
        int copied = Math.Min( available, count );
        System.Buffer.BlockCopy( m_startingBuffer, m_startingOffset, buffer, offset, copied );
        m_startingOffset += copied;
        return copied;
      }

      return m_innerStream.Read( buffer, offset, count );
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      m_innerStream.Write( buffer, offset, count );
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      throw new NotSupportedException();
    }

    public override void SetLength( long value )
    {
      throw new NotSupportedException();
    }

    protected override void Dispose( bool disposing )
    {
      // base.Dispose runs even when closing the inner stream throws.
      try
      {
        if( disposing && m_innerStream != null )
          m_innerStream.Close();
      }
      finally
      {
        base.Dispose( disposing );
      }
    }

    private byte[] m_startingBuffer;
    private int m_startingOffset;
    private Stream m_innerStream;
  }
}
