using System;
using Xceed.SSH.Protocols;

namespace Xceed.SSH.Client
{
  /// <summary>
  /// SFtpClient opens its channel with a long maximum window size (its LocalWindowTargetSize);
  /// the connection layer takes an int, so the size is capped at int.MaxValue here.
  /// </summary>
  internal static class SSHConnectionProtocolExtensions
  {
    public static SSHConnectionProtocolChannel OpenInteractiveSessionChannel( this SSHConnectionProtocol connectionProtocol, int windowSize, int windowAdjustThreshold, long maximumWindowSize, int maximumPacketSize )
    {
      return connectionProtocol.OpenInteractiveSessionChannel( windowSize, windowAdjustThreshold, ( int )Math.Min( maximumWindowSize, int.MaxValue ), maximumPacketSize );
    }
  }
}
