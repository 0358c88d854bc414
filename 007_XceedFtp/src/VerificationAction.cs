/*
 * Choices for a verified certificate: accept, reject or verify again.
 */
namespace Xceed.Ftp
{
  public enum VerificationAction
  {
    Accept,
    Reject,
    VerifyAgain
  }
}
