/*
 * Defines the FTP library's exceptions. FtpException derives from ApplicationException, and every
 * other type here, HttpReplyException included, derives from FtpException, so one catch of
 * FtpException covers them all. Most subclasses supply a fixed default message when none is given.
 * The reply exceptions keep the server reply, build a message that includes its code, and append
 * the reply text to ToString.
 */
using System;
using System.Globalization;

namespace Xceed.Ftp
{
  [Serializable] public class FtpAbortException : FtpException
  {
    const string DefaultMessage = "The current operation was aborted.";

    public FtpAbortException()
      : base( DefaultMessage )
    { }

    /// <summary>
    /// If inner is itself an FtpAbortException, its own inner exception is used instead, so
    /// wrapping an abort again does not nest one abort in another; for example, wrapping
    /// Abort(IOException) gives Abort(IOException).
    /// </summary>
    public FtpAbortException( Exception inner )
      : base( DefaultMessage, (inner is FtpAbortException) ? inner.InnerException : inner )
    { }
  }

  ////////////////////////////////////////////////////////////////////////////

  [Serializable] public class FtpException : System.ApplicationException
  {
    public FtpException( string message )
      : base( message )
    { }

    public FtpException( string message, Exception inner )
      : base( message, inner )
    { }
  }

  ////////////////////////////////////////////////////////////////////////////

  [Serializable] public class FtpInternalException : FtpException
  {
    const string DefaultMessage = "An unexpected internal failure occurred in the FTP library.";

    public FtpInternalException()
      : base( DefaultMessage )
    { }

    public FtpInternalException( string message )
      : base( message )
    { }

    public FtpInternalException( Exception inner )
      : base( DefaultMessage, inner )
    { }

    public FtpInternalException( string message, Exception inner )
      : base( message, inner )
    { }
  }

  ////////////////////////////////////////////////////////////////////////////

  [Serializable] public class FtpInvalidStateException : FtpException
  {
    const string DefaultMessage = "Cannot perform the operation because the component is either busy, the connection is already active, or the connection was not yet made.";

    public FtpInvalidStateException()
      : base( DefaultMessage )
    { }

    public FtpInvalidStateException( string message )
      : base( message )
    { }
  }

  ////////////////////////////////////////////////////////////////////////////

  [Serializable] public class FtpIOException : FtpException
  {
    const string DefaultMessage = "An I/O exception occurred while transferring commands or data.";

    public FtpIOException( string message )
      : base( message )
    { }

    public FtpIOException( Exception inner )
      : base( DefaultMessage, inner )
    { }

    public FtpIOException( string message, Exception inner )
      : base( message, inner )
    { }
  }

  ////////////////////////////////////////////////////////////////////////////

  [Serializable] public class FtpReplyException : FtpException
  {
    FtpReply m_reply;

    public FtpReplyException( FtpReply reply, string message )
      : base( message )
    {
      // Rejecting null lets Reply and ToString dereference m_reply without checks.
      if( reply == null )
        throw new ArgumentNullException( "reply" );

      m_reply = reply;
    }

    /// <summary>
    /// The message is built before the other constructor's null check runs, so a null reply here
    /// fails with NullReferenceException, not ArgumentNullException. A reply with message "File
    /// unavailable" and code 550 gives "File unavailable (reply code 550)"; InvariantCulture keeps
    /// the number free of culture formatting.
    /// </summary>
    public FtpReplyException( FtpReply reply )
      : this( reply, reply.Message + " (reply code " + reply.ReplyCode.ToString( CultureInfo.InvariantCulture ) + ")" )
    { }

    public FtpReply Reply
    {
      get
      {
        return m_reply;
      }
    }

    /// <summary>
    /// The reply text follows the standard exception text (type, message, stack trace) after a
    /// CRLF-separated heading.
    /// </summary>
    public override string ToString()
    {
      return base.ToString()
        + "\r\nThe FTP reply was:\r\n"
        + this.Reply.ToString();
    }
  }

  ////////////////////////////////////////////////////////////////////////////

  [Serializable] public class FtpSslException : FtpException
  {
    /// <summary>
    /// Both constructors are internal, so only the library creates this exception, though callers
    /// can still catch it.
    /// </summary>
    internal FtpSslException( string message, Exception inner )
      : base( message, inner )
    { }

    internal FtpSslException( string message )
      : base( message )
    { }
  }

  ////////////////////////////////////////////////////////////////////////////

  [Serializable] public class FtpTimeoutException : FtpException
  {
    const string DefaultMessage = "The current operation timed-out.";

    public FtpTimeoutException()
      : base( DefaultMessage )
    { }

    public FtpTimeoutException( string message )
      : base( message )
    { }
  }

  #region Http Extensions

  [Serializable] public class HttpReplyException : FtpException
  {
    HttpReply m_reply;

    public HttpReplyException( HttpReply reply, string message )
      : base( message )
    {
      if( reply == null )
        throw new ArgumentNullException( "reply" );

      m_reply = reply;
    }

    /// <summary>
    /// Same as the FTP reply form but uses ReasonPhrase; a null reply likewise fails in this
    /// message expression before the null check.
    /// </summary>
    public HttpReplyException( HttpReply reply )
      : this( reply, reply.ReasonPhrase + " (reply code " + reply.ReplyCode.ToString( CultureInfo.InvariantCulture ) + ")" )
    { }

    public HttpReply Reply
    {
      get
      {
        return m_reply;
      }
    }

    public override string ToString()
    {
      return base.ToString()
        + "\r\nThe HTTP reply was:\r\n"
        + this.Reply.ToString();
    }
  }
  #endregion
}
