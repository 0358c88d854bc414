/*
 * Transfer modes; Stream is 0 and ZLibCompressed is explicitly 3.
 */
namespace Xceed.Ftp
{
  public enum TransferMode
  {
    Stream = 0,
    ZLibCompressed = 3
  }
}
