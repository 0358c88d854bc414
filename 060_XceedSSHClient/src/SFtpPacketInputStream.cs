/*
 * Turns the SSH channel data messages of one channel into a read-only byte stream. Read copies
 * from a queue of received data arrays under a lock. When the queue is empty and bytes are still
 * wanted, it waits through the channel for the next channel data payload, queues its data and
 * copies on. The end-read handle from the constructor is passed to each of these waits, and
 * writing, seeking and setting the length are not supported.
 */
#region Using directives

using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;

using Xceed.SSH.Core;
using Xceed.SSH.Protocols;
#endregion

namespace Xceed.SSH.Client
{
  public class SFtpPacketInputStream : Stream
  {
    #region Construction

    public SFtpPacketInputStream( SSHPacketIOManager packetIOManager, SSHConnectionProtocolChannel channel, WaitHandle endRead )
    {
      // The lock guards the queue together with the head buffer's offset and remaining count,
      // which must change as one.
      m_lock = new object();

      this.PacketIOManagerInternal = packetIOManager;
      this.ChannelInternal = channel;
      this.BufferQueueInternal = new Queue<Byte[]>( );

      m_endRead = endRead;
    }

    #endregion Construction

    #region Overriden Methods

    public override void Close()
    {
      base.Close( );
    }

    #endregion

    #region Getters / Setters

    public override bool CanRead
    {
      get { return true; }
    }

    public override bool CanSeek
    {
      get { return false; }
    }

    public override bool CanWrite
    {
      get { return false; }
    }

    public override void Flush( )
    {
      // do nothing
    }

    public override long Length
    {
      // Length and Position report -1, as the stream has no known size or position.
      get { return -1; }
    }

    public override long Position
    {
      get { return -1; }
      set { /* do nothing */ }
    }

    #endregion

    #region Methods

    public override long Seek( long offset, SeekOrigin origin )
    {
      throw new NotSupportedException( );
    }

    public override void SetLength( long value )
    {
      throw new NotSupportedException( );
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      throw new NotSupportedException( );
    }

    /// <summary>
    /// Blocks until all count bytes are copied rather than returning a short read. With a 10-byte
    /// array queued and count 25, it copies 10, waits for the next payload (say 40 bytes), copies
    /// 15 more and leaves offset 15, remaining 25 for the next call.
    /// </summary>
    public override int Read( byte[] buffer, int offset, int count )
    {
      var totalReadyCount = 0;

      while( count > 0 )
      {
        lock( m_lock )
        {
          int queueCount = this.BufferQueueInternal.Count;
          while( ( count > 0 ) && ( queueCount > 0 ) )
          {
            // get the smallest of available data or requested size
            var readCount = m_currentBufferCount;
            if( readCount > count )
              readCount = count;

            var headBuffer = this.BufferQueueInternal.Peek( );

            Buffer.BlockCopy( headBuffer, m_currentBufferOffset, buffer, offset, readCount );

            m_currentBufferOffset += readCount;
            offset += readCount;
            m_currentBufferCount -= readCount;
            count -= readCount;
            totalReadyCount += readCount;

            // An exhausted head array is dequeued and the cursor moves to the start of the next
            // one; a zero-length array is dropped the same way.
            if( m_currentBufferCount <= 0 )
            {
              BufferQueueInternal.Dequeue( );

              queueCount = this.BufferQueueInternal.Count;
              if( queueCount > 0 )
              {
                headBuffer = this.BufferQueueInternal.Peek( );
                m_currentBufferOffset = 0;
                m_currentBufferCount = headBuffer.Length;
              }
            }
          }
        }

        // we get here if its read all queued data but needs more
        if( count > 0 )
        {
          // The wait runs outside the lock. Reaching this point means the queue was drained, so
          // resetting the cursor below to the new array is correct.
          var payload = ChannelInternal.ReceivePayload<ChannelDataPayload>( PacketIOManagerInternal, -1, false, m_endRead );
          // A null payload ends the call with 0, even if bytes were copied earlier in this call.
          if( payload == null )
          {
            totalReadyCount = 0;
            break;
          }

          byte[] receivedData = payload.Data;
          lock( m_lock )
          {
            this.BufferQueueInternal.Enqueue( receivedData );
            m_currentBufferOffset = 0;
            m_currentBufferCount = receivedData.Length;
          }
        }
      }

      return totalReadyCount;
    }

    #endregion

    #region Fields/Properties

    object m_lock;

    protected SSHPacketIOManager PacketIOManagerInternal;
    protected SSHConnectionProtocolChannel ChannelInternal;
    protected Queue<Byte[]> BufferQueueInternal;

    private int m_currentBufferOffset;
    private int m_currentBufferCount;

    private WaitHandle m_endRead;
    #endregion Fields/Properties
  }
}
