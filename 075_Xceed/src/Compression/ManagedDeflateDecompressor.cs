/*
 * Inflates deflate data, raw or zlib-wrapped, through the managed XZLib engine, one
 * caller-supplied chunk per Decompress call. The constructor sets up a z_stream_s once with
 * InflateInit2. Every later call feeds that same stream, so inflate state and the running
 * total_out counter carry across calls in the order they are made. Each call points the stream's
 * output at a reusable buffer that grows when full, then reports how many bytes this call produced
 * and how much input was left unread. Passing endOfData as true switches to a finishing inflate
 * that must reach the stream end unless format integrity is relaxed.
 */
using Xceed.Compression.CompressionEngine.Managed;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
  internal class ManagedDeflateDecompressor : Decompressor
  {
    /// <summary>
    /// Defaults to raw deflate without zlib headers and with strict end-of-stream checking.
    /// </summary>
    public ManagedDeflateDecompressor()
      : this( false, true )
    {
    }

    public ManagedDeflateDecompressor( bool useZlibHeaders )
      : this( useZlibHeaders, true )
    {
    }

    public ManagedDeflateDecompressor( bool useZlibHeaders, bool enforceFormatIntegrity )
    {
      m_enforceFormatIntegrity = enforceFormatIntegrity;

      try
      {
        m_zstream = new z_stream_s( );
        ReturnCode ret = ReturnCode.Z_OK;

        int windowBits;

        // The header choice reaches InflateInit2 only through the sign of windowBits: 15 for
        // zlib-wrapped input, -15 for raw deflate.
        if( useZlibHeaders )
        {
          // MaxWindowBits and Method are virtual and are read here, inside the constructor, so an
          // override runs before any derived constructor body and must not rely on derived fields.
          windowBits = this.MaxWindowBits;
        }
        else
        {
          windowBits = -this.MaxWindowBits;
        }

        ret = XZLib.InflateInit2( ref m_zstream, this.Method, windowBits );
        if( ret != ReturnCode.Z_OK )
        {
          throw new CompressionException( string.Format( "Unable to initialize the managed deflate decompression engine. Method: {0}. MaxWindowBits: {1}.",
            this.Method, windowBits ) );
        }
      }
      catch( CompressionException )
      {
        // Compression errors pass through unchanged. Other exceptions are rethrown if
        // ExceptionFilter marks them public and are otherwise wrapped, the same pattern Decompress
        // uses.
        throw;
      }
      catch( System.Exception ex )
      {
        if( ExceptionFilter.IsPublicException( ex ) )
          throw;

        throw new CompressionInternalException( ex );
      }
    }

    #region Public properties

    public virtual int Method
    {
      get
      {
        return (int)CompressionMethod.Deflated;
      }
    }

    public virtual int MaxWindowBits
    {
      get
      {
        return 15;
      }
    }


    #endregion


    public override int Decompress( byte[] buffer, int offset, int count, ref bool endOfData, out byte[] decompressed, out int remaining )
    {
      if( buffer == null )
      {
        throw new System.ArgumentNullException( "buffer", "The buffer parameter cannot be null." );
      }

      if( offset < 0 )
      {
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset parameter must be zero." );
      }
      if( count < 0 )
      {
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter cannot be less than zero." );
      }

      if( count > buffer.Length - offset )
      {
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count parameter exceeds the buffer's remaining length after offset." );
      }

      // An empty chunk before any input has ever been consumed ends the stream at once with an
      // empty result, without calling inflate.
      if( ( count == 0 ) && ( m_zstream.total_in == 0 ) )
      {
        endOfData = true;
        decompressed = new byte[ 0 ];
        remaining = 0;
        return 0;
      }

      try
      {
        // Output space starts at twice the input size, for example 4096 bytes for a 2048-byte
        // chunk. This is only a first guess, since the loops below grow it.
        int decompressedSize = count * 2;

        m_zstream.next_in = buffer;
        m_zstream.next_in_index = (uint)offset;
        m_zstream.avail_in = (uint)( count );

        // If compressedCount is zero, we need to process at least 65536 bytes in the next_out buffer.
        if( count == 0 )
        {
          // An empty chunk after earlier input has no size to scale from, so a fixed amount of
          // output room is offered.
          decompressedSize = 65536;
        }

        // The buffer is kept between calls and reused when large enough, and in that case its
        // whole length is offered as output space.
        if( ( m_decompressionBuffer == null ) || ( m_decompressionBuffer.Length < decompressedSize ) )
        {
          m_decompressionBuffer = new byte[ decompressedSize ];
        }
        else
        {
          decompressedSize = m_decompressionBuffer.Length;
        }

        m_zstream.next_out = m_decompressionBuffer;
        m_zstream.next_out_index = 0;
        m_zstream.avail_out = (uint)( decompressedSize );

        // Snapshot of the cumulative output counter. total_out minus this value is what this call
        // has produced; it serves as the write position after a resize and as the return value.
        ulong total_out = m_zstream.total_out;

        if( endOfData == true )
        {
          // If Z_FINISH is set, data must be terminated by the normal zlib
          // termination octets or the gzip terminator
          byte[] end_buffer = new byte[ count + 1 ];
          // The input is copied into an array one byte longer, whose last byte stays zero, and
          // inflate reads from that copy instead of the caller's buffer.
          if( count > 0 )
          {
            System.Array.Copy( buffer, offset, end_buffer, 0, count );
          }
          m_zstream.next_in = end_buffer;
          m_zstream.next_in_index = 0;
          m_zstream.avail_in = (uint)( count + 1 );

          ReturnCode ret_code = XZLib.Inflate( ref m_zstream, FlushValue.Z_FINISH );

          // Each pass grows the buffer, doubling it below 268435456 bytes and otherwise adding
          // 134217728, so 4096 becomes 8192 and 268435456 becomes 402653184. Copying the old
          // contents keeps output already written, and writing resumes after the bytes produced so
          // far.
          while( ( ret_code == ReturnCode.Z_OK ) || ( ret_code == ReturnCode.Z_BUF_ERROR ) )
          {
            int newSize = decompressedSize + ( ( decompressedSize < 268435456 ) ? decompressedSize : 134217728 );
            decompressedSize = newSize;
            byte[] temp_buffer = new byte[ newSize ];
            m_decompressionBuffer.CopyTo( temp_buffer, 0 );
            m_decompressionBuffer = temp_buffer;

            m_zstream.next_out = m_decompressionBuffer;
            m_zstream.next_out_index = (uint)( m_zstream.total_out - total_out );
            m_zstream.avail_out = (uint)newSize - (uint)( m_zstream.total_out - total_out );

            ulong total_tries = m_zstream.total_out;

            ret_code = XZLib.Inflate( ref m_zstream, FlushValue.Z_FINISH );

            // A pass that adds no output forces Z_DATA_ERROR, which ends the loop instead of
            // growing forever.
            if( total_tries == m_zstream.total_out )
            {
              ret_code = ReturnCode.Z_DATA_ERROR;
            }
          }

          if( m_zstream.avail_in > 0 )
          {
            // Remove the last byte that was artificially added.
            m_zstream.avail_in--;
          }

          // With enforceFormatIntegrity off, whatever was produced is returned even when the
          // stream end was not reached.
          if( ( ret_code == ReturnCode.Z_STREAM_END ) || ( m_enforceFormatIntegrity == false ) )
          {
            decompressedSize = (int)( m_zstream.total_out - total_out );
          }
          else
          {
            throw new CompressionException( string.Format( "Expected end of stream not found ({0}). Data may have been truncated", ret_code ) );
          }
        }
        else
        {
          FlushValue flushMode = FlushValue.Z_NO_FLUSH;

          // An empty, non-final chunk asks for a sync flush so that pending output is drained
          // without new input.
          if( count == 0 )
          {
            flushMode = FlushValue.Z_SYNC_FLUSH;
          }

          ReturnCode ret_code = XZLib.Inflate( ref m_zstream, flushMode );

          // Grows the buffer the same way as the finishing path, but only while the output is full
          // and input remains.
          while( ( m_zstream.avail_out == 0 ) && ( m_zstream.avail_in != 0 ) )
          {
            int newSize = decompressedSize + ( ( decompressedSize < 268435456 ) ? decompressedSize : 134217728 );
            decompressedSize = newSize;
            byte[] temp_buffer = new byte[ newSize ];

            m_decompressionBuffer.CopyTo( temp_buffer, 0 );
            m_decompressionBuffer = temp_buffer;

            m_zstream.next_out = m_decompressionBuffer;
            m_zstream.next_out_index = (uint)( m_zstream.total_out - total_out );
            m_zstream.avail_out = (uint)newSize - (uint)( m_zstream.total_out - total_out );

            ret_code = XZLib.Inflate( ref m_zstream, flushMode );
          }

          if( ( ret_code == ReturnCode.Z_OK ) )
          {
            decompressedSize = (int)( m_zstream.total_out - total_out );
          }
          else if( ret_code == ReturnCode.Z_STREAM_END )
          {
            decompressedSize = (int)( m_zstream.total_out - total_out );
            // Reaching the stream end sets endOfData through the ref parameter, telling the caller
            // that no further chunks are expected.
            endOfData = true;
          }
          else
          {
            throw new CompressionException( string.Format( "Decompression failed before end of data ({0}). Data may be corrupted", ret_code ) );
          }
        }

        // The internal buffer itself is handed out. Only the first returned-count bytes are valid,
        // and the next call may overwrite or replace the buffer.
        decompressed = m_decompressionBuffer;
        // Unconsumed bytes, counted back from the end of the supplied chunk.
        remaining = (int)m_zstream.avail_in;
        return decompressedSize;
      }
      catch( CompressionException )
      {
        throw;
      }
      catch( System.Exception ex )
      {
        if( ExceptionFilter.IsPublicException( ex ) )
          throw;

        throw new CompressionInternalException( ex );
      }
    }

    // Member variables
    private z_stream_s m_zstream;
    /// <summary>
    /// Grown on demand and kept across calls. Its contents belong to the most recent call's result.
    /// </summary>
    private byte[] m_decompressionBuffer;
    /// <summary>
    /// Checked only on finishing calls, to decide whether a missing stream end throws.
    /// </summary>
    private bool m_enforceFormatIntegrity;
  }
}
