/*
 * Reply classes; Informational through ServerError take the values 1 to 5.
 */
namespace Xceed.Ftp
{
  public enum HttpReplyType
  {
    Incomplete = 0,
    Informational = 1,
    Success = 2,
    Redirection = 3,
    ClientError = 4,
    ServerError = 5,
    Invalid = 6
  }
}
