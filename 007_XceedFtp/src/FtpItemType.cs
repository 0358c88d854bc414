/*
 * Kinds of remote item: unknown, file, folder or link.
 */
namespace Xceed.Ftp
{
  public enum FtpItemType
  {
    Unknown,
    File,
    Folder,
    Link
  }
}
