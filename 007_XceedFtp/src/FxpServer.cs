/*
 * Identifies the source or the target server of an FXP transfer.
 */
namespace Xceed.Ftp
{
  public enum FxpServer
  {
    Source,
    Target
  }
}
