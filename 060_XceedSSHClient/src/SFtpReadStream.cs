/*
 * Read-only SFTP file stream that keeps several read requests outstanding ahead of the current
 * position. A linked list of blocks ordered by file offset holds, for each block, either a pending
 * read request or the data it returned. Read copies from the blocks covering the current offset
 * and waits for a response only while nothing has been copied yet. It then refills the list up to
 * the target size ahead. Seek and Close receive the responses to all still-pending requests before
 * dropping the list.
 */
#region Using directives

using System;
using System.IO;
using System.Collections.Generic;

using Xceed.FileSystem;

using Xceed.SSH;
using Xceed.SSH.Core;
using Xceed.SSH.Protocols;

using Xceed.SSH.SFtp;
#endregion

namespace Xceed.SSH.Client
{
  public class SFtpReadStream : SFtpStream
  {
    #region FileBlock Nested Type

    /// <summary>
    /// Data is null until the response arrives; ReadFilePayload is then set to null so the request
    /// is never received twice.
    /// </summary>
    private class FileBlock
    {
      public FileBlock( ulong fileOffset, ReadFilePayload readFilePayload )
      {
        FileOffset = fileOffset;
        ReadFilePayload = readFilePayload;
      }

      public ReadFilePayload ReadFilePayload;
      public ulong FileOffset;
      public byte[] Data;
    }

    #endregion

    #region Constants

    public const int DefaultReadBufferQuerySize = 32768;
    public const int DefaultReadBufferTargetSize = 1048576;

    #endregion Constants

    #region Constructor(s)

    public SFtpReadStream( SFtpClient sftpClient, byte[] handle )
      : this( sftpClient, handle, false, default( FileOptions ) )
    {
    }

    public SFtpReadStream( SFtpClient sftpClient, byte[] handle, bool canSeek, FileOptions fileOptions )
      : this( sftpClient, handle, false, canSeek, fileOptions )
    {
    }

    public SFtpReadStream( SFtpClient sftpClient, byte[] handle, bool ownHandle, bool canSeek, FileOptions fileOptions )
      : base( sftpClient, handle, ownHandle, canSeek )
    {
      m_bufferedData = new LinkedList<FileBlock>( );

      // Both sizes start from this value: with SequentialScan the lookahead is 2 times it,
      // otherwise 5 times. For 32768 that gives 65536 or 163840 bytes ahead.
      m_bufferSize = ( uint )SFtpSession.ComputeStreamBufferSize( sftpClient.Channel, this );
      var useSequentialIO = ( fileOptions & FileOptions.SequentialScan ) != 0;
      if( useSequentialIO )
      {
        m_readBufferTargetSize = ( m_bufferSize * 2 );
        m_readBufferQuerySize = m_bufferSize;
      }
      else
      {
        m_readBufferTargetSize = ( m_bufferSize * 5 );
        m_readBufferQuerySize = m_bufferSize;
      }
    }

    #endregion Constructor(s)

    #region Public members

    /// <summary>
    /// Gets/Sets the maximum amount of data requested at once
    /// </summary>
    public int ReadBufferQuerySize
    {
      get
      {
        return ( int )m_readBufferQuerySize;
      }

      set
      {
        // Zero is refused because LoadReadBuffer would then add zero-sized requests without ever
        // advancing. A negative value becomes a huge uint and is clamped to the target size.
        if( value == 0 )
          throw new ArgumentOutOfRangeException( "value" );

        var newSize = ( uint )value;
        if( newSize > m_readBufferTargetSize )
          newSize = m_readBufferTargetSize;

        var writer = ( ( SSHProtocol )this.SFtpClientInternal.SSHClient.ConnectionProtocol ).ConnectionManager.TraceWriter;
        if( writer != null )
          writer.WriteLine( "SFtpReadStream.ReadBufferQuerySize.set() from {0} to {1}", m_readBufferQuerySize, newSize );
        m_readBufferQuerySize = newSize;
      }
    }

    /// <summary>
    /// Gets/Sets the amount of data to be buffered
    /// </summary>
    public int ReadBufferTargetSize
    {
      get
      {
        return ( int )m_readBufferTargetSize;
      }

      set
      {
        var newSize = ( uint )value;
        // The target is kept at least as large as one request.
        if( newSize < m_readBufferQuerySize )
          newSize = m_readBufferQuerySize;

        var writer = ( ( SSHProtocol )this.SFtpClientInternal.SSHClient.ConnectionProtocol ).ConnectionManager.TraceWriter;
        if( writer != null )
          writer.WriteLine( "SFtpReadStream.ReadBufferTargetSize.set() from {0} to {1}", m_readBufferTargetSize, newSize );
        m_readBufferTargetSize = newSize;
      }
    }

    #endregion Public members

    #region Protected members

    /// <summary>
    /// Clears data that was bufferred for the stream
    /// </summary>
    protected void ClearBufferedData( )
    {
      if( m_bufferedData != null )
      {
        // For each block still waiting, the response is received and dropped, so every request
        // sent gets a matching receive before the list is cleared.
        foreach( var fileBlock in m_bufferedData )
        {
          var request = fileBlock.ReadFilePayload;
          if( ( request != null ) && ( fileBlock.Data == null ) )
            SFtpInternal.ReceiveReadFileResponse( request );
        }
        m_bufferedData.Clear( );
      }
    }

    #endregion Protected members

    #region Public Methods

    public override void Close( )
    {
      ClearBufferedData( );
      m_bufferedData = null;

      base.Close( );
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      var readPosition = base.Seek( offset, origin );

      // The buffered blocks were laid out for the old position, so they are dropped and the next
      // Read loads from the new offset.
      ClearBufferedData( );

      return readPosition;
    }

    #endregion Public Methods

    #region Stream Members

    public override bool CanRead
    {
      get
      {
        return true;
      }
    }

    public override bool CanWrite
    {
      get
      {
        return false;
      }
    }

    public override void Flush( )
    {
      /* nothing to do */
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      throw new NotSupportedException( );
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      if( this.SFtpClientInternal == null )
        throw new ObjectDisposedException( "SFtpReadStream" );

      // if we have nothing buffered, load the read buffer
      var loadNextBlock = ( m_bufferedData.Count <= 0 );
      // With the list empty, LoadReadBuffer adds requests starting at the current offset.
      if( loadNextBlock )
        LoadReadBuffer( );

      var copiedDataCount = 0;

      var fileBlockNode = m_bufferedData.First;
      // LoadReadBuffer always adds blocks to an empty list when the target is positive, so an
      // empty list here means an internal error.
      if( fileBlockNode == null )
        throw new FileSystemInternalException( "The file block list is empty." );

      var fileBlock = fileBlockNode.Value;
      var currentOffset = ( ulong )this.CurrentOffsetInternal;
      // Blocks are ordered, and the head block has to start at or before the current offset.
      if( fileBlock.FileOffset > currentOffset )
      {
        var message = string.Format( "Unexpected state of the buffer. Current available block at {0} is beyond current file offset of {1}", fileBlock.FileOffset, currentOffset );
        throw new FileSystemInternalException( message );
      }

      while( ( fileBlockNode != null ) && ( fileBlock.FileOffset <= currentOffset ) && ( count > copiedDataCount ) )
      {
        if( fileBlock.Data == null )
        {
          // Only the first block may block on the network; once some bytes are copied, Read
          // returns them rather than waiting.
          if( copiedDataCount != 0 )
            break; // buffers still exist and buffer not read, stop now

          fileBlock.Data = SFtpInternal.ReceiveReadFileResponse( fileBlock.ReadFilePayload );
          fileBlock.ReadFilePayload = null;
        }

        var blockLength = fileBlock.Data.Length;
        // A block that came back with no data ends the read with 0.
        if( blockLength == 0 )
          return 0;

        // Position inside the block, checked to fit an int: a block at 65536 read at offset 70000
        // gives 4464.
        var readOffset = checked( ( int )( currentOffset - fileBlock.FileOffset ) );
        var copySize = Math.Min( ( count - copiedDataCount ), ( fileBlock.Data.Length - readOffset ) );
        Buffer.BlockCopy( fileBlock.Data, readOffset, buffer, offset + copiedDataCount, copySize );
        copiedDataCount += copySize;
        CurrentOffsetInternal += copySize;

        // A fully consumed block is removed; a partly read one stays at the head for the next
        // call.
        if( ( readOffset + copySize ) >= fileBlock.Data.Length )
        {
          var prev = fileBlockNode;
          fileBlockNode = fileBlockNode.Next;
          if( fileBlockNode != null )
            fileBlock = fileBlockNode.Value;
          m_bufferedData.Remove( prev );
        }
      }

      // Load additional data
      LoadReadBuffer( );

      // The refill runs before returning, so requests are already outstanding for the new offset
      // when the caller reads again.
      return copiedDataCount;
    }

    /// <summary>
    /// Walks from the current offset to offset plus target. A gap before a block, for example after
    /// a short response, gets a request no bigger than the gap. Existing blocks are skipped by
    /// their data length, or by the query size if still pending. Query-size requests are then
    /// appended until the target is reached.
    /// </summary>
    private void LoadReadBuffer( )
    {
      // Request data from the remote server to fill the read buffer
      var offsetToLoad = ( ulong )CurrentOffsetInternal;
      var offsetTarget = offsetToLoad + m_readBufferTargetSize;
      var fileBlockNode = m_bufferedData.First;

      while( ( offsetToLoad < offsetTarget ) && ( fileBlockNode != null ) )
      {
        if( offsetToLoad < fileBlockNode.Value.FileOffset )
        {
          // For offset 100000, a next block at 131072 and query 32768, the request asks for 31072
          // bytes so it ends exactly where the next block starts.
          var blockLoadSize = Math.Min( m_readBufferQuerySize, ( fileBlockNode.Value.FileOffset - offsetToLoad ) ); // Must load the amount of data, no bigger
          ReadFilePayload payload = SFtpInternal.SendReadFileRequest( HandleInternal, ( long )offsetToLoad, Convert.ToInt32( blockLoadSize ) );
          var newFileBlock = new FileBlock( offsetToLoad, payload );
          m_bufferedData.AddBefore( fileBlockNode, newFileBlock );
          offsetToLoad += blockLoadSize;
        }
        else // meaning 'else if( offsetToLoad >= fileBlockNode.Value.FileOffset )'
        {
          var fileBlock = fileBlockNode.Value.Data;
          var fileBlockLength = ( uint )( ( fileBlock == null ) ? m_readBufferQuerySize : ( uint )fileBlock.Length ); // increment to the end of the biggest block within the buffer
          var fileOffset = Convert.ToUInt32( offsetToLoad - fileBlockNode.Value.FileOffset );
          // Skips the rest of this block: a 32768-byte block at 65536 with offsetToLoad 70000
          // moves it to 98304.
          var alreadyLoadedBlockSize = Math.Max( 0u, fileBlockLength - fileOffset ); // increment to the end of the biggest block within the buffer
          offsetToLoad += alreadyLoadedBlockSize;
          fileBlockNode = fileBlockNode.Next;
        }
      }

      while( offsetToLoad < offsetTarget )
      {
        // Requests are all query size, so the last one may reach past the target; from offset 0
        // with target 163840 and query 32768, five are sent.
        var newBlockSize = m_readBufferQuerySize;
        ReadFilePayload payload = SFtpInternal.SendReadFileRequest( HandleInternal, ( long )offsetToLoad, ( int )newBlockSize );
        var newFileBlock = new FileBlock( offsetToLoad, payload );
        m_bufferedData.AddLast( newFileBlock );
        offsetToLoad += newBlockSize;
      }
    }

    #endregion Stream Members

    #region Private Fields

    private uint m_bufferSize; // represents either ReadBufferTargetSize and ReadBufferQuerySize when not set explicitly by the user
    /// <summary>
    /// How many bytes past the current offset are kept requested or buffered.
    /// </summary>
    private uint m_readBufferTargetSize;
    /// <summary>
    /// Largest size of a single read request.
    /// </summary>
    private uint m_readBufferQuerySize;
    /// <summary>
    /// Ordered by FileOffset; LoadReadBuffer builds it without overlaps.
    /// </summary>
    private LinkedList<FileBlock> m_bufferedData;

    #endregion Private Fields
  }
}
