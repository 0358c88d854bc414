/*
 * Serves as the base for compressed formats that put a header before the compressed bytes and a
 * footer after them. The first Read calls the subclass's ReadHeader, and the first Write calls
 * WriteHeader, each on a HeaderFooterStream over the caller's stream. The stream that call returns
 * becomes the inner stream, and later data calls pass through to it. A Read that returns zero
 * bytes triggers ReadFooter, and Dispose triggers WriteFooter if anything was written. An instance
 * either reads or writes, and once one direction has started the other throws. Reset rebuilds the
 * wrapper over the same original stream.
 */
using System;
using System.IO;
using Xceed.Utils.Exceptions;
using Xceed.Utils.Streams;

using Xceed.Compression;

namespace Xceed.Compression.Formats
{
  public abstract class FormattedCompressedStream : Stream, ITransientStream, IPassThroughStream
  {
    #region Private fields

    private bool                  m_disposed;
    
    /// <summary>
    /// The caller's stream, kept so Reset can build a new wrapper over it. This class never
    /// disposes it directly.
    /// </summary>
    private Stream                m_originalStream;
    private HeaderFooterStream    m_headerFooterStream;
    /// <summary>
    /// Null until the first Read or Write has processed a header. While it is null, the Can*,
    /// Length and Position getters answer from the wrapper instead.
    /// </summary>
    private Stream                m_innerStream;

    /// <summary>
    /// Both flags start true. CheckReadHeader clears m_firstRead and CheckWriteHeader clears
    /// m_firstWrite, and each checks the other flag so that reading and writing cannot be mixed.
    /// </summary>
    private bool                  m_firstRead  = true;
    private bool                  m_firstWrite = true;

    #endregion Private fields

    #region Constructors

    internal FormattedCompressedStream( Stream inner )
    {
      if( inner == null )
        throw new ArgumentNullException( "inner" );

      m_originalStream = inner;
      m_headerFooterStream = new HeaderFooterStream( inner );
    }

    #endregion Constructors

    #region Public properties

    public override bool CanRead
    {
      get
      {
        this.CheckIfDisposed();

        if( m_innerStream != null )
          return m_innerStream.CanRead;

        return m_headerFooterStream.CanRead;
      }
    }

    public override bool CanSeek
    {
      get
      {
        this.CheckIfDisposed();

        if( m_innerStream != null )
          return m_innerStream.CanSeek;

        return m_headerFooterStream.CanSeek;
      }
    }

    public override bool CanWrite
    {
      get
      {
        this.CheckIfDisposed();

        if( m_innerStream != null )
          return m_innerStream.CanWrite;

        return m_headerFooterStream.CanWrite;
      }
    }

    public override long Length
    {
      get
      {
        this.CheckIfDisposed();

        if( m_innerStream != null )
          return m_innerStream.Length;

        return m_headerFooterStream.Length;
      }
    }

    public override long Position
    {
      get
      {
        this.CheckIfDisposed();

        if( m_innerStream != null )
          return m_innerStream.Position;

        return m_headerFooterStream.Position;
      }
      set
      {
        this.CheckIfDisposed();
        m_innerStream.Position = value;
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

    #endregion Public properties

    #region Public methods

    /// <summary>
    /// Reads the current Transient setting and marks the old wrapper transient before disposing it,
    /// then reapplies the saved setting to the new wrapper so the option survives the reset.
    /// Clearing the inner stream and restoring both first-use flags makes the next Read or Write
    /// process a new header.
    /// </summary>
    protected virtual void Reset()
    {
      bool oldTransientValue = false;

      if( m_headerFooterStream != null )
      {
        oldTransientValue = this.Transient;
        m_headerFooterStream.Transient = true;

        m_headerFooterStream.Dispose();
        m_headerFooterStream = null;
      }

      m_innerStream = null;

      m_firstRead = true;
      m_firstWrite = true;

      m_headerFooterStream = new HeaderFooterStream( m_originalStream );

      this.Transient = oldTransientValue;
    }

    public override void Flush()
    {
      this.CheckIfDisposed();

      if( m_innerStream != null )
        m_innerStream.Flush();
    }

    /// <summary>
    /// Before any header has been processed there is no inner stream, so nothing moves and 0 is
    /// returned.
    /// </summary>
    public override long Seek( long offset, SeekOrigin origin )
    {
      this.CheckIfDisposed();

      if( m_innerStream != null )
        return m_innerStream.Seek( offset, origin );

      return 0;
    }

    public override void SetLength( long value )
    {
      this.CheckIfDisposed();

      if( m_innerStream != null )
        m_innerStream.SetLength( value );
    }

    /// <summary>
    /// A zero return from the inner stream is taken as the end of the compressed data, and
    /// ReadFooter is then run against the wrapper. The zero is still returned to the caller.
    /// </summary>
    public override int Read( byte[] buffer, int offset, int count )
    {
      this.CheckIfDisposed();
      this.CheckReadHeader();

      int bytesRead = m_innerStream.Read( buffer, offset, count );
      if( bytesRead == 0 )
        this.ReadFooter( m_headerFooterStream );

      return bytesRead;
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      this.CheckIfDisposed();
      this.CheckWriteHeader();

      m_innerStream.Write( buffer, offset, count );
    }

    public bool Transient
    {
      get
      {
        this.CheckIfDisposed(); 
        return m_headerFooterStream.Transient;
      }
      set
      {
        this.CheckIfDisposed();
        m_headerFooterStream.Transient = value;
      }
    }

    #endregion Public methods

    #region Internal methods

    /// <summary>
    /// FooterSize and SetReservedFooter pass straight through to the wrapper's ReservedFooter, and
    /// GetFooter copies from the wrapper into buffer starting at index.
    /// </summary>
    internal int FooterSize
    {
      get
      {
        return m_headerFooterStream.ReservedFooter;
      }
    }

    internal void SetReservedFooter( int reservedFooterSize )
    {
      m_headerFooterStream.ReservedFooter = reservedFooterSize;
    }

    internal int GetFooter( byte[] buffer, int index )
    {
      return m_headerFooterStream.GetFooter( buffer, index );
    }

    /// <summary>
    /// m_firstRead is cleared before ReadHeader runs. If ReadHeader throws, later Reads do not
    /// retry it; they fail with the NullReferenceException below because the inner stream stayed
    /// null.
    /// </summary>
    internal void CheckReadHeader()
    {
      if( !m_firstWrite )
        throw new InvalidOperationException( "An attempt was made to both read and write on a FormattedCompressedStream." );

      if( m_firstRead )
      {
        m_firstRead = false;
        m_innerStream = this.ReadHeader( m_headerFooterStream );
      }

      if( m_innerStream == null )
        throw new NullReferenceException( "The compressed stream was not provided by the formatted stream." );
    }


    /// <summary>
    /// Unlike the read side, m_firstWrite is cleared only after WriteHeader returns, so a
    /// WriteHeader that throws is attempted again on the next Write.
    /// </summary>
    internal void CheckWriteHeader()
    {
      if( !m_firstRead )
        throw new InvalidOperationException( "An attempt was made to both read and write on a FormattedCompressedStream." );

      if( m_firstWrite )
      {
        m_innerStream = this.WriteHeader( m_headerFooterStream );
        m_firstWrite = false;
      }

      if( m_innerStream == null )
        throw new NullReferenceException( "The compressed stream was not provided by the formatted stream." );
    }

    #endregion Internal methods

    #region Protected methods

    /// <summary>
    /// Subclasses read or write their header on the given wrapper and return the stream that
    /// carries the payload. Returning null makes the first Read or Write throw.
    /// </summary>
    protected abstract Stream ReadHeader( Stream stream );
    protected abstract Stream WriteHeader( Stream stream );

    protected abstract void ReadFooter( Stream stream );
    protected abstract void WriteFooter( Stream stream );

    #endregion Protected methods

    #region Finalizer

    ~FormattedCompressedStream()
    {
      this.Dispose( false );
    }

    #endregion Finalizer

    #region IDisposable Members

    /// <summary>
    /// With disposing true, the inner stream is disposed unless it is the original stream or the
    /// wrapper itself. This happens before WriteFooter, so anything the inner stream emits on
    /// disposal lands ahead of the footer. The footer is written only when a header was written, so
    /// a stream that only read writes nothing. The finalizer path only clears the fields.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( !m_disposed )
      {
        if( disposing )
        {
          if( m_innerStream != null &&
            ( m_originalStream != m_innerStream ) &&
            ( m_headerFooterStream != m_innerStream ) )
            m_innerStream.Dispose();


          //The outer stream (m_headerFooterStream) will be closed.
          try
          {
            if( !m_firstWrite )
              this.WriteFooter( m_headerFooterStream );
          }
          finally
          {
            //In case the WriteFooter generates an exception, the stream MUST always be closed.
            m_headerFooterStream.Dispose();
          }

          //Never close the underlying stream
        }
        m_innerStream = null;
        m_headerFooterStream = null;

        m_disposed = true;
      }
    }

    private void CheckIfDisposed()
    {
      if( m_disposed )
        throw new ObjectDisposedException( "FormattedCompressedStream", "Cannot access a stream once it has been closed." );
    }

    #endregion
  }
}     
