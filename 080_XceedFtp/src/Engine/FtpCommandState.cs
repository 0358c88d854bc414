/*
 * States that an FTP command's execution moves through.
 */
namespace Xceed.Ftp.Engine
{
  internal enum FtpCommandState
  {
    Idle,
    Pending,
    Aborting,
    Completed,
    Failed
  }
}
