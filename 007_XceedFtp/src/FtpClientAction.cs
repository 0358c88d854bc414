/*
 * Internal client actions whose values are multiples of four from 0 to 116, leaving the low two
 * bits free; FtpClientState adds 0 to 3 to these values to form its states.
 */
namespace Xceed.Ftp
{
  internal enum FtpClientAction
  {
    /// <summary>
    /// Idle yields two states in FtpClientState: NotConnected (0) and Connected (1).
    /// </summary>
    Idle = 0,

    // connection related actions
    Connecting = 4,
    LoggingIn = 8,
    ChangingUser = 12,

    // folder navigation actions
    ChangingCurrentFolder = 16,
    ChangingToParentFolder = 20,
    CreatingFolder = 24,

    // file transfer actions
    DeletingFile = 28,
    DeletingFolder = 32,
    GettingCurrentFolder = 36,
    GettingFolderContents = 40,
    ReceivingFile = 44,
    ReceivingMultipleFiles = 48,
    RenamingFile = 52,
    SendingCustomCommand = 56,
    SendingFile = 60,
    SendingMultipleFiles = 64,

    // disconnection
    Disconnecting = 68,

    Authenticating = 72,

    GettingExtendedFeatures = 76,

    ChangingTransferMode = 80,

    ClearingCommandChannel = 84,

    ChangingDataChannelProtection = 88,
    ChangingProtectedBufferSize = 92,

    InitializingFxpConnection = 96,
    FxpSendingFile = 100,
    FxpReceivingFile = 104,

    SetMachineListingFacts = 108,
    SetSecuredClientNegotiation = 112,
    GettingSecuredClientNegotiation = 116
  }
}
