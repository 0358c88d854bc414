/*
 * Derives from ApplicationException, not FtpException, so catching FtpException won't catch it.
 */
using System;

namespace Xceed.Ftp
{
  [Serializable]
  public class QuickFtpException : System.ApplicationException
  {
    public QuickFtpException( string message )
      : base( message )
    { }

    public QuickFtpException( string message, Exception inner )
      : base( message, inner )
    { }
  }
}
