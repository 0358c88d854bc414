/*
 * Defines the enumerations shared by the FTP library: cipher, key-exchange and hash algorithm
 * identifiers, item and reply kinds, FXP options, and listing, error, representation and
 * verification choices. The three algorithm enums use fixed, non-sequential numbers with None at 0
 * and Unknown at -1. The others either number members explicitly from 0 or leave them to
 * declaration order.
 */
using System;

namespace Xceed.Ftp
{
  /// <summary>
  /// Casting an int that no member carries yields an unnamed enum value rather than Unknown.
  /// </summary>
  public enum CipherAlgorithmType
  {
    None = 0,
    Des = 26113,
    Rc2 = 26114,
    TripleDes = 26115,
    DesX = 26116,
    TripleDes112 = 26121,
    Tek = 26123,
    CylinkMek = 26124,
    Aes128 = 26126,
    Aes192 = 26127,
    Aes256 = 26128,
    Aes = 26129,
    Rc4 = 26625,
    Rc5 = 26125,
    Seal = 26626,
    Skipjack = 1,
    Unknown = -1,
  };

  public enum ExchangeAlgorithmType
  {
    None = 0,
    RsaSign = 9216,
    RsaKeyX = 41984,
    DhStoreForward = 43521,
    DhEphemeral = 43522,
    DhAgreedkey = 43523,
    Dhec = 43525,
    DhecEphemeral = 44550,
    Ecmqv = 40961,
    Kea = 43524,
    Unknown = -1,
  };

  /// <summary>
  /// Unknown is 0, so an unassigned FtpItemType field reads as Unknown.
  /// </summary>
  public enum FtpItemType
  {
    Unknown = 0,
    File = 1,
    Folder = 2,
    Link = 3,
  };

  /// <summary>
  /// Incomplete (0) and Invalid (6) sit on either side of the five reply categories numbered 1 to
  /// 5.
  /// </summary>
  public enum FtpReplyType
  {
    Incomplete = 0,
    PositivePreliminary = 1,
    PositiveCompletion = 2,
    PositiveIntermediate = 3,
    TransientNegativeCompletion = 4,
    PermanentNegativeCompletion = 5,
    Invalid = 6,
  };

  public enum FxpSecureClientNegotiation
  {
    Default,
    UseSSCNOnly,
    UseCPSVOnly,
  };

  public enum FxpServer
  {
    Source,
    Target,
  };

  [Flags]
  public enum FxpTransferPolicy
  {
    NoTransferAllowed = 0,
    AcceptIncomingTransfers = 1,
    AcceptOutgoingTransfers = 2,
    /// <summary>
    /// Combines both bits: 1 | 2 = 3, so testing it against either flag succeeds, while
    /// NoTransferAllowed (0) has no bits set.
    /// </summary>
    AcceptAllTransfers =
      FxpTransferPolicy.AcceptIncomingTransfers |
        FxpTransferPolicy.AcceptOutgoingTransfers,
  };

  public enum HashAlgorithmType
  {
    None = 0,
    Md2 = 32769,
    Md4 = 32770,
    Md5 = 32771,
    Sha1 = 32772,
    Sha256 = 32780,
    Sha384 = 32781,
    Sha512 = 32782,
    ReplaceOneWay = 32779,
    Mac = 32773,
    Hmac = 32777,
    Unknown = -1,
  };

  public enum HttpReplyType
  {
    Incomplete = 0,
    Informational = 1,
    Success = 2,
    Redirection = 3,
    ClientError = 4,
    ServerError = 5,
    Invalid = 6,
  };

  /// <summary>
  /// Implicit values 0, 1 and 2 follow declaration order, so inserting or reordering members
  /// changes their numbers.
  /// </summary>
  public enum ListingMethod
  {
    Standard,
    MachineFormat,
    Automatic,
  };

  public enum MultipleFileTransferErrorAction
  {
    Abort,
    Retry,
    Ignore,
  };

  public enum RepresentationType
  {
    Ascii = 0,
    Binary = 1,
  };

  internal enum RepresentationTypeOption
  {
    Default = 0,
    NonPrint = 1,
    TelnetFormatEffectors = 2,
    CarriageControl = 3,
  };

  internal enum StructureType
  {
    File = 0,
    Record = 1,
    Page = 2,
  };
  public enum VerificationAction
  {
    Accept,
    Reject,
    VerifyAgain,
  };
}
