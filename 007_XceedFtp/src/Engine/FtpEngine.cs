/*
 * Holds the settings shared with the FTP command channels it creates: timeouts, keep-alive
 * interval, local endpoints, text encoding and tracing. The constructor verifies the license
 * before anything else. CreateCommandChannel passes this engine to each new FtpCommandChannel.
 */
using System;
using System.Net;
using System.Text;
using Xceed.Utils.Exceptions;

namespace Xceed.Ftp.Engine
{
  internal class FtpEngine
  {
    private static byte[] m_replySyntaxValidation = new byte[] { 0x00 };
    
    public FtpEngine()
    {
      Licenser.VerifyLicense();
    }
    
    public bool UseRemoteAddress
    {
      get
      {
        return m_useRemoteAddress;
      }
      set
      {
        m_useRemoteAddress = value;
      }
    }

    /// <summary>
    /// Zero is allowed and negative spans throw. Writes take m_lock, but reads do not.
    /// </summary>
    public TimeSpan DefaultTimeout
    {
      get
      {
        return m_defaultTimeout;
      }
      set
      {
        if (value.TotalSeconds < 0)
          ThrowException.ThrowArgumentOutOfRangeException("DefaultTimeout", value, "The DefaultTimeout cannot be less than zero.");

        lock (m_lock)
        {
          m_defaultTimeout = value;
        }
      }
    }
    
    /// <summary>
    /// Follows the same rules as DefaultTimeout and defaults to zero.
    /// </summary>
    public TimeSpan KeepAliveInterval
    {
      get
      {
        return m_keepAliveInterval;
      }
      set
      {
        if (value.TotalSeconds < 0)
          ThrowException.ThrowArgumentOutOfRangeException("KeepAliveInterval", value, "The KeepAliveInterval cannot be less than zero.");

        lock (m_lock)
        {
          m_keepAliveInterval = value;
        }
      }
    }

    public IPEndPoint LocalAddress
    {
      get
      {
        return m_localAddress;
      }
      set
      {
        m_localAddress = value;
      }
    }

    public IPEndPoint LocalDataAddress
    {
      get
      {
        return m_localDataAddress;
      }
      set
      {
        m_localDataAddress = value;
      }
    }

    public FtpTracing Tracing
    {
      get
      {
        return m_tracing;
      }
    }

    public Encoding Encoding
    {
      get
      {
        return m_encoding;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException("Encoding");

        m_encoding = value;
      }
    }

    public FtpCommandChannel CreateCommandChannel()
    {
      return new FtpCommandChannel( this );
    }

    private bool m_useRemoteAddress;
    private IPEndPoint m_localAddress;
    private IPEndPoint m_localDataAddress;
    /// <summary>
    /// Thirty seconds unless changed.
    /// </summary>
    private TimeSpan m_defaultTimeout = new TimeSpan( 0, 0, 30 );
    /// <summary>
    /// Created with no writer, so tracing produces no output until Tracing.Writer is set.
    /// </summary>
    private FtpTracing m_tracing = new FtpTracing( null );
    /// <summary>
    /// UTF-8 by default; the setter rejects null.
    /// </summary>
    private Encoding m_encoding = Encoding.UTF8;
    private TimeSpan m_keepAliveInterval = new TimeSpan( 0, 0, 0 );
    private object m_lock = new object();
  }
}
