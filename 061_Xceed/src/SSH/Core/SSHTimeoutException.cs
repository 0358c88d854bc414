/*
 * Reports a wait that ran out of time and keeps the timeout value for callers; each constructor
 * builds the message through SSHException and then stores the timeout.
 */
using System;

namespace Xceed.SSH.Core
{
  [Serializable]
  public class SSHTimeoutException : SSHException
  {
    public const string DefaultMessage = "{0} has timed out after {1}ms waiting for {2}";
    /// <summary>
    /// The default format takes its arguments as topic, timeout, waitTarget, not in parameter
    /// order: timeout 5000, topic "Connect" and waitTarget "reply" give "Connect has timed out
    /// after 5000ms waiting for reply".
    /// </summary>
    public SSHTimeoutException( Int32 timeout, string topic, string waitTarget )
      : base( DefaultMessage, topic, timeout, waitTarget )
    {
      this.Initialize( timeout );
    }
    public SSHTimeoutException( Int32 timeout, string topic, string waitTarget, Exception innerException )
      : base( innerException, DefaultMessage, topic, timeout, waitTarget )
    {
      this.Initialize( timeout );
    }
    public SSHTimeoutException( Int32 timeout, string format, params object[] args )
      : base( format, args )
    {
      this.Initialize( timeout );
    }
    public SSHTimeoutException( Int32 timeout, Exception innerException, string format, params object[] args )
      : base( innerException, format, args )
    {
      this.Initialize( timeout );
    }

    private void Initialize( Int32 timeout )
    {
      this.TimeoutInternal = timeout;
    }

    public Int32 Timeout
    {
      get
      {
        return this.TimeoutInternal;
      }
    }

    protected Int32 TimeoutInternal;
  }
}
