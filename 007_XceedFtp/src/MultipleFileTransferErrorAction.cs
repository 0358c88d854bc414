/*
 * Choices after a failed file in a multiple-file transfer.
 */
namespace Xceed.Ftp
{
  public enum MultipleFileTransferErrorAction
  {
    Abort,
    Retry,
    Ignore
  }
}
