/*
 * Connection states of the FTP engine, from unconnected to disconnecting.
 */
namespace Xceed.Ftp.Engine
{
  internal enum FtpEngineState
  {
    NotConnected,
    Connecting,
    Connected,
    SendingCommand,
    Disconnecting
  }
}
