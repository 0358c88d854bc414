/*
 * Wraps a stream so that bytes read from it are decrypted in place and bytes written to it are
 * encrypted before reaching the inner stream, with a ZCrypt instance doing the cipher work for
 * both directions. In encrypt mode the constructor obtains a header from ZCrypt. Write sends that
 * header ahead of the first data, or Dispose sends it when forced and no data was written.
 * Seeking, length and position go straight to the inner stream. Dispose flushes and then closes
 * the inner stream unless Transient is set.
 */
using System;
using System.Text;
using System.IO;
using Xceed.Utils.Exceptions;

namespace Xceed.Compression
{
  public class ZCryptStream : Stream
  {
    #region Private Data Members

    /// <summary>
    /// Set once by Dispose; CheckIfDisposed consults it at the start of every public member.
    /// </summary>
    private bool m_disposed;
    private Stream m_innerStream;
    /// <summary>
    /// Every byte this stream reads or writes passes through this object in stream order.
    /// </summary>
    private ZCrypt m_zcrypt;
    /// <summary>
    /// When true, Dispose leaves the inner stream open for the caller to keep using.
    /// </summary>
    private bool m_transient;

    // encryption mode
    private byte[] m_header;
    /// <summary>
    /// Makes Dispose write the header even if Write never ran, so an encrypted stream with no data
    /// still carries its header.
    /// </summary>
    private bool m_forceWriteHeader;
    /// <summary>
    /// Keeps the header to at most one copy, whether the first Write or Dispose emits it.
    /// </summary>
    private bool m_headerWritten;

    #endregion

    #region Constructor

    /// <summary>
    /// Passes a null encoding through to ZCrypt.
    /// </summary>
    public ZCryptStream( Stream inner, string password, long userSeed, bool encrypt )
      : this( inner, password, ( Encoding )null, userSeed, encrypt )
    {
    }

    public ZCryptStream( Stream inner, string password, Encoding passwordEncoding, long userSeed, bool encrypt )
      : this( inner, password, passwordEncoding, userSeed, encrypt, false )
    {
    }

    /// <summary>
    /// The encrypt flag selects which ZCrypt constructor runs, and that choice fixes the stream's
    /// mode for its whole life.
    /// </summary>
    public ZCryptStream( Stream inner, string password, Encoding passwordEncoding, long userSeed, bool encrypt, bool forceWriteHeader )
    {
      if( inner == null )
        throw new ArgumentNullException( "inner" );

      if( password == null )
        throw new ArgumentNullException( "password" );

      // An empty password is refused here rather than handed on to ZCrypt.
      if( password.Length == 0 )
        throw new ArgumentException( "The password is an empty string.", "password" );

      // Starts empty so that decrypt mode, which never assigns it, makes the header checks in
      // Write and Dispose skip writing.
      m_header = new byte[ 0 ];
      m_forceWriteHeader = forceWriteHeader;
      m_innerStream = inner;

      if( encrypt )
      {
        // ZCrypt fills m_header through the out parameter; Write or Dispose writes it later.
        m_zcrypt = new ZCrypt( password, passwordEncoding, userSeed, out m_header );
      }
      else
      {
        // In decrypt mode ZCrypt receives the inner stream itself instead of returning a header.
        m_zcrypt = new ZCrypt( inner, password, passwordEncoding, userSeed );
      }
    }

    #endregion

    #region Public Properties

    public override bool CanRead
    {
      get
      {
        CheckIfDisposed();
        return m_innerStream.CanRead;
      }
    }

    public override bool CanSeek
    {
      get
      {
        CheckIfDisposed();
        return m_innerStream.CanSeek;
      }
    }

    public override bool CanWrite
    {
      get
      {
        CheckIfDisposed();
        return m_innerStream.CanWrite;
      }
    }

    /// <summary>
    /// Reports the inner stream's length, so any header bytes written there are included in the
    /// count.
    /// </summary>
    public override long Length
    {
      get
      {
        CheckIfDisposed();
        return m_innerStream.Length;
      }
    }

    public override long Position
    {
      get
      {
        CheckIfDisposed();
        return m_innerStream.Position;
      }
      set
      {
        CheckIfDisposed();
        m_innerStream.Position = value;
      }
    }

    public bool Transient
    {
      get
      {
        CheckIfDisposed();
        return m_transient;
      }
      set
      {
        CheckIfDisposed();
        m_transient = value;
      }
    }

    #endregion

    #region Public Methods

    public override void Flush()
    {
      CheckIfDisposed();

      m_innerStream.Flush();
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      CheckIfDisposed();

      return m_innerStream.Seek( offset, origin );

    }

    public override void SetLength( long value )
    {
      CheckIfDisposed();

      m_innerStream.SetLength( value );
    }

    /// <summary>
    /// Decrypts in place in the caller's buffer, and only over the bytes the inner stream actually
    /// returned.
    /// </summary>
    public override int Read( byte[] buffer, int offset, int count )
    {
      CheckIfDisposed();

      if( !this.CanRead )
        throw new NotSupportedException( "The stream does not support reading." );

      if( buffer == null )
        throw new ArgumentNullException( "buffer" );

      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset cannot be less than zero." );

      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count cannot be less than zero." );

      if( count > ( buffer.Length - offset ) )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count exceeds the buffer's remaining length after offset." );

      int returnCount = m_innerStream.Read( buffer, offset, count );

      // Zero means the inner stream has ended, so m_zcrypt is not called and its state is left
      // unchanged.
      if( returnCount != 0 )
      {
        m_zcrypt.Decrypt( buffer, offset, returnCount );
      }

      return returnCount;
    }

    /// <summary>
    /// Emits the pending header first, then encrypts a private copy of the data. For example,
    /// Write(buf, 10, 4) copies buf[10..13] into cipher[0..3] before encrypting.
    /// </summary>
    public override void Write( byte[] buffer, int offset, int count )
    {
      CheckIfDisposed();

      if( !this.CanWrite )
        throw new NotSupportedException( "The stream does not support writing." );

      if( buffer == null )
        throw new ArgumentNullException( "buffer" );

      if( offset < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "offset", offset, "The offset cannot be less than zero." );

      if( count < 0 )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count cannot be less than zero." );

      if( count > ( buffer.Length - offset ) )
        ThrowException.ThrowArgumentOutOfRangeException( "count", count, "The count exceeds the buffer's remaining length after offset." );

      // add the encryption header, only once
      if( !m_headerWritten && m_header.Length != 0 )
      {
        // write the header
        m_innerStream.Write( m_header, 0, m_header.Length );
        m_headerWritten = true;
      }

      // Encryption runs on a copy, so the caller's buffer keeps its data after Write returns.
      byte[] cipher = new byte[ count ];
      Buffer.BlockCopy( buffer, offset, cipher, 0, count );
      m_zcrypt.Crypt( cipher, 0, count );
      // A count of zero still reaches the inner stream, as an empty write.
      m_innerStream.Write( cipher, 0, count );
    }

    #endregion

    #region Private Constructors

    /// <summary>
    /// Leaves every field at its default and runs none of the argument checks.
    /// </summary>
    private ZCryptStream()
    {
    }

    #endregion

    #region IDisposable Implementation

    /// <summary>
    /// With disposing false, Dispose writes no header, does not flush and does not close the inner
    /// stream; it only drops the reference and marks the stream disposed.
    /// </summary>
    ~ZCryptStream()
    {
      Dispose( false );
    }

    /// <summary>
    /// Only the first call has any effect; later calls find m_disposed set and return.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( !m_disposed )
      {
        if( disposing )
        {
          // always close (we swallow any exception)
          try
          {
            // update the header if needed
            if( m_forceWriteHeader && !m_headerWritten && m_header.Length != 0 )
            {
              // write the header
              m_innerStream.Write( m_header, 0, m_header.Length );
              m_headerWritten = true;
            }

            // Runs after the late header write so the flush also covers the header; the empty
            // catch means a failure here still lets the inner stream be closed.
            this.Flush();
          }
          catch
          {
          }

          // close the inner stream if we are not transient
          if( !m_transient )
            m_innerStream.Dispose();
        }

        // Cleared even on the finalizer path, so any later use fails in CheckIfDisposed rather
        // than reaching the inner stream.
        m_innerStream = null;
        m_disposed = true;
      }
    }

    private void CheckIfDisposed()
    {
      if( m_disposed )
        throw new ObjectDisposedException( "ZCryptStream", "Cannot access a stream once it has been closed." );
    }

    #endregion
  }
}
