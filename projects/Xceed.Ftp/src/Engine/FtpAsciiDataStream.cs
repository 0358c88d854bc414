using System;
using System.IO;

namespace Xceed.Ftp.Engine
{
  /// <summary>
  /// TYPE A translation of a data stream: reading turns the network's CRLF line endings into the
  /// local ones (Environment.NewLine); writing turns every bare LF into CRLF.
  /// </summary>
  internal class FtpAsciiDataStream : FtpDataStream
  {
    public FtpAsciiDataStream( Stream innerStream )
      : base( innerStream )
    {
    }

    public override bool CanSeek
    {
      get
      {
        return false;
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

    public override long Seek( long offset, SeekOrigin origin )
    {
      throw new NotSupportedException();
    }

    /// <summary>
    /// Serves bytes from the decoded buffer and reads the inner stream only once that buffer is
    /// used up; returning 0 means end of data.
    /// </summary>
    public override int Read( byte[] buffer, int offset, int count )
    {
      // A zero-byte request returns at once instead of reading from the network.
      if( count == 0 )
        return 0;

      // A loop because one raw chunk can decode to nothing, e.g. a read of a lone CR, which is
      // held until the next byte decides it.
      while( m_decodedOffset >= m_decodedCount )
      {
        int read = base.Read( m_raw, 0, m_raw.Length );

        if( read == 0 )
        {
          if( !m_pendingCR )
            return 0;

          // A CR at the very end of the data has no LF to join.
          m_pendingCR = false;
          m_decoded[ 0 ] = CR;
          m_decodedOffset = 0;
          m_decodedCount = 1;
          break;
        }

        this.Decode( read );
      }

      int copied = Math.Min( count, m_decodedCount - m_decodedOffset );
      Buffer.BlockCopy( m_decoded, m_decodedOffset, buffer, offset, copied );
      m_decodedOffset += copied;

      return copied;
    }

    public override int ReadByte()
    {
      byte[] one = new byte[ 1 ];

      return ( this.Read( one, 0, 1 ) == 0 ) ? -1 : one[ 0 ];
    }

    /// <summary>
    /// CRLF pairs already present pass unchanged; m_lastWrittenCR carries across calls, so a CR
    /// ending one write and an LF starting the next are not doubled.
    /// </summary>
    public override void Write( byte[] buffer, int offset, int count )
    {
      MemoryStream encoded = new MemoryStream( count + 16 );

      for( int i = offset; i < offset + count; i++ )
      {
        byte value = buffer[ i ];

        if( ( value == LF ) && !m_lastWrittenCR )
          encoded.WriteByte( CR );

        encoded.WriteByte( value );
        m_lastWrittenCR = ( value == CR );
      }

      // GetBuffer avoids a copy; only the first Length bytes of it are valid.
      base.Write( encoded.GetBuffer(), 0, ( int )encoded.Length );
    }

    public override void WriteByte( byte value )
    {
      this.Write( new byte[] { value }, 0, 1 );
    }

    private void Decode( int read )
    {
      // At most one held CR plus every byte read, each LF possibly widened to the local newline.
      int capacity = ( read + 1 ) * Math.Max( 1, s_newLine.Length );

      // E.g. with "\r\n" as the local newline, 8192 raw bytes need at most (8192 + 1) * 2 = 16386
      // decoded bytes.
      if( m_decoded.Length < capacity )
        m_decoded = new byte[ capacity ];

      int count = 0;

      for( int i = 0; i < read; i++ )
      {
        byte value = m_raw[ i ];

        if( m_pendingCR )
        {
          m_pendingCR = false;

          if( value == LF )
          {
            Buffer.BlockCopy( s_newLine, 0, m_decoded, count, s_newLine.Length );
            count += s_newLine.Length;
            continue;
          }

          // The held CR was not followed by LF: emit it alone, then treat the current byte
          // normally, since it may itself be a CR.
          m_decoded[ count++ ] = CR;
        }

        if( value == CR )
          m_pendingCR = true;
        else
          m_decoded[ count++ ] = value;
      }

      m_decodedOffset = 0;
      m_decodedCount = count;
    }

    private const byte CR = 0x0D;
    private const byte LF = 0x0A;
    private static readonly byte[] s_newLine = System.Text.Encoding.ASCII.GetBytes( Environment.NewLine );

    private byte[] m_raw = new byte[ 8192 ];
    private byte[] m_decoded = new byte[ 8192 ];
    private int m_decodedOffset;
    private int m_decodedCount;
    private bool m_pendingCR;
    private bool m_lastWrittenCR;
  }
}
