/*
 * Exception type carrying a finished message; unlike its siblings, its format constructors call
 * String.Format themselves and pass the text to SSHException's message or message-and-inner
 * constructors, which yields the same text.
 */
using System;

namespace Xceed.SSH.Core
{
  [Serializable]
  public class SSHDisconnectedException : SSHException
  {
    public const string DefaultMessage = "";
    public SSHDisconnectedException( string message )
      : base( message )
    {
    }
    public SSHDisconnectedException( string message, Exception innerException )
      : base( message, innerException )
    {
    }
    public SSHDisconnectedException( string format, params object[] args )
      : base( String.Format( format, args ) )
    {
    }
    public SSHDisconnectedException( Exception innerException, string format, params object[] args )
      : base( String.Format( format, args ), innerException )
    {
    }

    private void Initialize()
    {
    }
  }
}
