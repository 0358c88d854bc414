using System;
using System.IO;

namespace Xceed.Utils.Streams
{
  /// <summary>
  /// Pass-through stream that tells its owner of every read, write and of its closing. The user
  /// data given to the constructor travels in the arguments of each notification. A transient
  /// NotifyStream leaves its inner stream open when it closes.
  /// </summary>
  internal class NotifyStream : Stream, IPassThroughStream, ITransientStream
  {
    public NotifyStream( Stream inner, object userData )
    {
      if( inner == null )
        throw new ArgumentNullException( "inner" );

      m_innerStream = inner;
      m_userData = userData;
    }

    #region Events

    public event ClosingStreamEventHandler ClosingStream;

    public event WritingToStreamEventHandler WritingToStream;

    public event ReadingFromStreamEventHandler ReadingFromStream;

    #endregion

    #region Properties

    public Stream InnerStream
    {
      get { return m_innerStream; }
    }

    public bool Transient
    {
      get { return m_transient; }
      set { m_transient = value; }
    }

    public object UserData
    {
      get { return m_userData; }
    }

    public override bool CanRead
    {
      // After closing, the Can* properties return false rather than throw.
      get { return ( !m_closed ) && m_innerStream.CanRead; }
    }

    public override bool CanSeek
    {
      get { return ( !m_closed ) && m_innerStream.CanSeek; }
    }

    public override bool CanWrite
    {
      get { return ( !m_closed ) && m_innerStream.CanWrite; }
    }

    public override long Length
    {
      get
      {
        this.CheckIfClosed();
        return m_innerStream.Length;
      }
    }

    public override long Position
    {
      get
      {
        this.CheckIfClosed();
        return m_innerStream.Position;
      }
      set
      {
        this.CheckIfClosed();
        m_innerStream.Position = value;
      }
    }

    #endregion

    #region Methods

    public override void Flush()
    {
      this.CheckIfClosed();
      m_innerStream.Flush();
    }

    public override long Seek( long offset, SeekOrigin origin )
    {
      this.CheckIfClosed();
      return m_innerStream.Seek( offset, origin );
    }

    public override void SetLength( long value )
    {
      this.CheckIfClosed();
      m_innerStream.SetLength( value );
    }

    public override int Read( byte[] buffer, int offset, int count )
    {
      this.CheckIfClosed();

      int read = m_innerStream.Read( buffer, offset, count );

      // Zero-byte reads at the end raise no event. The arguments describe the range just filled in
      // the caller's buffer.
      if( ( read > 0 ) && ( this.ReadingFromStream != null ) )
        this.ReadingFromStream( this, new DataNotifyStreamArgs( m_userData, buffer, offset, read ) );

      return read;
    }

    public override void Write( byte[] buffer, int offset, int count )
    {
      this.CheckIfClosed();

      // The event follows a successful inner write. If the write throws, no event is raised. A
      // zero-count write still raises one.
      m_innerStream.Write( buffer, offset, count );

      if( this.WritingToStream != null )
        this.WritingToStream( this, new DataNotifyStreamArgs( m_userData, buffer, offset, count ) );
    }

    protected override void Dispose( bool disposing )
    {
      if( disposing && !m_closed )
      {
        // Set before the handler runs, so a second Dispose does nothing. Any access from the
        // handler gets ObjectDisposedException.
        m_closed = true;

        try
        {
          if( this.ClosingStream != null )
            this.ClosingStream( this, new NotifyStreamArgs( m_userData ) );
        }
        finally
        {
          // The inner stream is closed even if a ClosingStream handler throws, unless transient.
          if( !m_transient )
            m_innerStream.Close();
        }
      }

      base.Dispose( disposing );
    }

    private void CheckIfClosed()
    {
      if( m_closed )
        throw new ObjectDisposedException( "NotifyStream", "Cannot access a closed stream." );
    }

    #endregion

    private Stream m_innerStream;
    private object m_userData;
    /// <summary>
    /// Defaults to false, so a NotifyStream closes its inner stream unless told otherwise.
    /// </summary>
    private bool m_transient; // = false
    private bool m_closed; // = false
  }
}
