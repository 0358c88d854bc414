/*
 * Encrypts bytes written to an inner stream, or decrypts bytes read from it, handing the cipher
 * work to a ZCrypt object built for one direction at construction. In encrypt mode ZCrypt returns
 * a header, which goes to the inner stream ahead of the first ciphertext, or at Dispose when
 * forced and nothing was written. Reads and writes pass the same byte counts through, so positions
 * in the inner stream line up with the caller's. Dispose flushes, ignores any error, and disposes
 * the inner stream unless Transient is set.
 */
using System;
using System.IO;
using System.Text;

namespace Xceed.Compression
{
  /// <summary>
  /// Stream wrapper that encrypts on Write into a copy of the caller's data and decrypts on Read
  /// in place, in the caller's buffer. Seeking and length go straight to the inner stream.
  /// </summary>
  public class ZCryptStream : Stream
  {
    #region Constructors

    /// <summary>
    /// Uses no password encoding and does not force the header at Dispose.
    /// </summary>
    public ZCryptStream(Stream inner, string password, long userSeed, bool encrypt)
      : this(inner, password, null, userSeed, encrypt, false)
    {
    }

    public ZCryptStream(Stream inner, string password, Encoding passwordEncoding, long userSeed, bool encrypt)
      : this(inner, password, passwordEncoding, userSeed, encrypt, false)
    {
    }

    /// <summary>
    /// Rejects a null inner stream and a null or empty password; userSeed is passed to ZCrypt in
    /// both modes.
    /// </summary>
    public ZCryptStream(Stream inner, string password, Encoding passwordEncoding, long userSeed, bool encrypt, bool forceWriteHeader)
    {
      if (inner == null)
      {
        throw new ArgumentNullException("inner");
      }

      if (password == null)
      {
        throw new ArgumentNullException("password");
      }
      if (password.Length == 0)
      {
        throw new ArgumentException("The password is an empty string.", "password");
      }

      // The empty default means decrypt mode never writes a header; the encrypt branch replaces it
      // with the one ZCrypt returns.
      m_header = new byte[0];
      m_forceWriteHeader = forceWriteHeader;

      m_innerStream = inner;
      if (encrypt)
      {
        m_zcrypt = new ZCrypt(password, passwordEncoding, userSeed, out m_header);
      }
      else
      {
        // For decryption ZCrypt receives the inner stream instead of returning a header.
        m_zcrypt = new ZCrypt(inner, password, passwordEncoding, userSeed);
      }
    }

    #endregion Constructors

    #region Public Properties

    /// <summary>
    /// CanRead, CanSeek and CanWrite report only the inner stream's abilities; the encrypt flag
    /// does not change them.
    /// </summary>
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
        return m_innerStream.Length;
      }
    }

    public override long Position
    {
      get
      {
        this.CheckIfDisposed();
        return m_innerStream.Position;
      }
      set
      {
        this.CheckIfDisposed();
        m_innerStream.Position = value;
      }
    }

    /// <summary>
    /// When true, Dispose leaves the inner stream undisposed.
    /// </summary>
    public bool Transient
    {
      get
      {
        this.CheckIfDisposed();
        return m_transient;
      }
      set
      {
        this.CheckIfDisposed();
        m_transient = value;
      }
    }

    #endregion Public Properties

    #region Base Stream Overrides

    public override void Flush()
    {
      this.CheckIfDisposed();
      m_innerStream.Flush();

      // No work required for ZCrypt(sic).
    }

    /// <summary>
    /// Moves the inner stream only; ZCrypt is not called.
    /// </summary>
    public override long Seek(long offset, SeekOrigin origin)
    {
      this.CheckIfDisposed();

      return m_innerStream.Seek(offset, origin);
    }

    public override void SetLength(long value)
    {
      this.CheckIfDisposed();
      m_innerStream.SetLength(value);
    }

    /// <summary>
    /// Reads into the caller's buffer and decrypts only the numRead bytes that arrived, so a short
    /// read decrypts just what it returns and a zero-byte read never calls ZCrypt.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
    {
      this.CheckIfDisposed();

      if (!this.CanRead)
      {
        throw new NotSupportedException("The stream does not support reading.");
      }

      if (buffer == null)
      {
        throw new ArgumentNullException("buffer");
      }
      if (offset < 0)
      {
        Xceed.Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException("offset", offset, "The offset cannot be less than zero.");
      }
      if (count < 0)
      {
        Xceed.Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException("count", count, "The count cannot be less than zero.");
      }
      if (count > (buffer.Length - offset))
      {
        Xceed.Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException("count", count, "The count exceeds the buffer's remaining length after offset.");
      }

      int numRead = m_innerStream.Read(buffer, offset, count);
      if (numRead != 0)
      {
        m_zcrypt.Decrypt(buffer, offset, numRead);
      }
      return numRead;
    }

    /// <summary>
    /// Writes any pending header once, before the first ciphertext, then encrypts a copy of the
    /// slice and writes it. A zero-count Write passes the checks, so it still writes a pending
    /// header.
    /// </summary>
    public override void Write(byte[] buffer, int offset, int count)
    {
      this.CheckIfDisposed();

      if (!this.CanWrite)
      {
        throw new NotSupportedException("The stream does not support writing.");
      }

      if (buffer == null)
      {
        throw new ArgumentNullException("buffer");
      }
      if (offset < 0)
      {
        Xceed.Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException("offset", offset, "The offset cannot be less than zero.");
      }
      if (count < 0)
      {
        Xceed.Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException("count", count, "The count cannot be less than zero.");
      }
      if (count > (buffer.Length - offset))
      {
        Xceed.Utils.Exceptions.ThrowException.ThrowArgumentOutOfRangeException("count", count, "The count exceeds the buffer's remaining length after offset.");
      }
      // m_headerWritten stops the header from going out twice, here or in Dispose.
      if ((!m_headerWritten) && (m_header.Length > 0))
      {
        m_innerStream.Write(m_header, 0, m_header.Length);
        m_headerWritten = true;
      }

      // Crypt runs on a copy, so after Write returns the caller still holds its original data.
      byte[] cipher = new byte[count];
      Buffer.BlockCopy(buffer, offset, cipher, 0, count);
      m_zcrypt.Crypt(cipher, 0, count);
      m_innerStream.Write(cipher, 0, count);
    }

    #endregion Base Stream Overrides

    #region IDisposable Members

    /// <summary>
    /// The finalizer path neither writes the header nor flushes; it only drops the inner stream
    /// reference and marks the object disposed.
    /// </summary>
    ~ZCryptStream()
    {
      this.Dispose(false);
    }

    /// <summary>
    /// Runs once. With forceWriteHeader, a header never written by Write is written now, so even an
    /// encrypted stream with no data carries one; any error from that or from the flush is ignored.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (m_disposed == false)
      {
        if (disposing)
        {
          try
          {
            if ((m_forceWriteHeader) && (!m_headerWritten) && (m_header.Length > 0))
            {
              m_innerStream.Write(m_header, 0, m_header.Length);
              m_headerWritten = true;
            }
            this.Flush();
          }
          catch
          {
            // This flush is simply a precaution in case the developper did not call Flush himself
            // before disposing the ZCryptStream. However if the inner stream is already closed
            // and this cannot be performed, we do not want to throw an exception.
          }

          // The inner stream is disposed after the header and flush attempts, unless Transient is
          // set.
          if (m_transient == false)
          {
            m_innerStream.Dispose();
          }
        }

        m_innerStream = null;
        m_disposed = true;
      }
    }

    #endregion IDisposable Members

    #region Private Methods

    /// <summary>
    /// Parameterless constructor reachable only inside the class; it leaves the inner stream,
    /// ZCrypt and header null.
    /// </summary>
    private ZCryptStream()
    {
    }

    private void CheckIfDisposed()
    {
      if (m_disposed)
      {
        throw new ObjectDisposedException("ZCryptStream", "Cannot access a stream once it has been closed.");
      }
    }

    #endregion Private Methods

    #region Private Fields

    private bool m_disposed = false;
    private Stream m_innerStream;
    private ZCrypt m_zcrypt;
    private bool m_transient = false;
    /// <summary>
    /// Header returned by ZCrypt in encrypt mode; empty in decrypt mode.
    /// </summary>
    private byte[] m_header;
    private bool m_forceWriteHeader;
    /// <summary>
    /// Set once the header has been written to the inner stream, by Write or by Dispose.
    /// </summary>
    private bool m_headerWritten = false;

    #endregion Private Fields
  }
}
