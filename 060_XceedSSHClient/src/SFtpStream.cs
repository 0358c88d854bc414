/*
 * Base for streams over an open SFTP file handle. It keeps the current position in
 * CurrentOffsetInternal, asks the server for the size through the handle's attributes, and clamps
 * seeks between zero and that size; derived classes supply the reading or writing. Close releases
 * the handle through the SFtpClient only when the stream was created as its owner, then drops the
 * client reference.
 */
using System;
using System.IO;
using Xceed.SSH.SFtp;

namespace Xceed.SSH.Client
{
  public abstract class SFtpStream : Stream
  {
    private bool m_ownHandle;

    protected bool CanSeekInternal;
    protected long CurrentOffsetInternal;
    protected SFtpClient SFtpClientInternal;
    protected global::Xceed.SSH.SFtp.SFtp SFtpInternal;
    protected byte[] HandleInternal;

    /// <summary>
    /// By default the stream does not own the handle and reports itself as seekable.
    /// </summary>
    public SFtpStream( SFtpClient sftpClient, byte[] handle )
      : this( sftpClient, handle, false, true )
    {
    }

    public SFtpStream( SFtpClient sftpClient, byte[] handle, bool ownHandle, bool canSeek )
    {
      // If setup fails, an owned handle is closed before the exception is rethrown, so it is not
      // left open on the server. A null sftpClient throws when its SFtp property is read, and in
      // that case there is no client to close the handle through.
      try
      {
        m_ownHandle = ownHandle;
        CanSeekInternal = canSeek;
        SFtpClientInternal = sftpClient;
        this.SFtpInternal = sftpClient.SFtp;

        HandleInternal = handle;
      }
      catch
      {
        // Close the handle, but only if we own it.
        if( ownHandle )
        {
          if( sftpClient != null )
          {
            sftpClient.CloseHandle( handle );
          }
        }
        throw;
      }
    }

    public override void Close()
    {
      if( m_ownHandle && SFtpClientInternal != null )
      {
        SFtpClientInternal.CloseHandle( HandleInternal );
        HandleInternal = null;
      }

      // Clearing the client makes a second Close skip CloseHandle. Afterwards Length returns -1,
      // because the call on the null client throws and the exception is swallowed.
      SFtpClientInternal = null;

      base.Close();
    }

    protected long ObtainLength()
    {
      return this.ObtainLength( false );
    }

    /// <summary>
    /// Returns -1 when the server reports no size or the attribute request fails, unless
    /// throwExceptions asks for the failure to propagate.
    /// </summary>
    protected long ObtainLength( bool throwExceptions )
    {
      long length = -1;
      try
      {
        Attrs attributes = SFtpClientInternal.GetHandleAttributes( HandleInternal, SFtpConstants.ValidAttributeFlags.SSH2_FILEXFER_ATTR_SIZE );
        if( ( attributes != null ) && attributes.Size.HasValue )
        {
          length = attributes.Size.Value;
        }
      }
      catch
      {
        if( throwExceptions )
        {
          throw;
        }
      }

      return length;
    }

    public override bool CanSeek
    {
      get
      {
        return CanSeekInternal;
      }
    }

    public override long Length
    {
      get
      {
        return ObtainLength();
      }
    }

    public override long Position
    {
      get
      {
        return CurrentOffsetInternal;
      }
      set
      {
        this.Seek( value, SeekOrigin.Begin );
      }
    }

    /// <summary>
    /// Computes the target from the origin, floors it at zero and caps it at the current length.
    /// With length 100 and position 40, Seek(-50, Current) gives 0, and Seek(30, End) gives 130,
    /// which is capped to 100.
    /// </summary>
    public override long Seek( long offset, SeekOrigin origin )
    {
      ulong currentOffset;
      ulong dest = 0;

      ulong currentCurrentOffset = (ulong)this.CurrentOffsetInternal;

      // Seeking needs the length both for the cap and for SeekOrigin.End, so any failure to obtain
      // it becomes a NotSupportedException.
      try
      {
        currentOffset = (ulong)ObtainLength( true );
      }
      catch( Exception ex )
      {
        throw new NotSupportedException( "Cannot obtain stream length. It is needed in order to Seek()", ex );
      }

      if( origin == SeekOrigin.Begin )
      {
        if( offset < 0 )
        {
          // Seek beyond the beginning of the stream is illegal. Move to the beginning of the stream.
          offset = 0;
        }

        dest = (ulong)offset;
      }
      else if( origin == SeekOrigin.Current )
      {
        if( offset < 0 )
        {
          // Moving before offset 0 stops at the beginning of the stream.
          dest = ( (ulong)-offset > currentCurrentOffset ) ? 0 : currentCurrentOffset - (ulong)-offset;
        }
        else
        {
          dest = currentCurrentOffset + (ulong)offset;
        }
      }
      else if( origin == SeekOrigin.End )
      {
        if( offset < 0 )
        {
          dest = ( (ulong)-offset > currentOffset ) ? 0 : currentOffset - (ulong)-offset;
        }
        else
        {
          dest = currentOffset + (ulong)offset;
        }
      }
      else
      {
        throw new ArgumentException( "Invalid value", "origin" );
      }

      if( dest > currentOffset )
      {
        dest = currentOffset;
      }

      this.CurrentOffsetInternal = (long)dest;
      return this.CurrentOffsetInternal;
    }

    public override void SetLength( long value )
    {
      throw new NotSupportedException();
    }

    public byte[] Handle
    {
      get
      {
        return this.HandleInternal;
      }
    }

    public bool OwnsHandle
    {
      get
      {
        return m_ownHandle;
      }
    }

    public SFtpClient SFtpClient
    {
      get
      {
        return this.SFtpClientInternal;
      }
    }

    public global::Xceed.SSH.SFtp.SFtp SFtp
    {
      get
      {
        return this.SFtpInternal;
      }
    }
  }
}
