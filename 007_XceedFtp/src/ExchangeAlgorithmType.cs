/*
 * Key exchange algorithms identified by fixed numeric codes; None is zero and Unknown is -1.
 */
namespace Xceed.Ftp
{
  public enum ExchangeAlgorithmType
  {
    None = 0x00000000,
    RsaSign = 0x2400,
    RsaKeyX = 0xA400,
    DhStoreForward = 0xAa01,
    DhEphemeral = 0xAa02,
    DhAgreedkey = 0xAa03,
    Dhec = 0xAa05,
    DhecEphemeral = 0xAe06,
    Ecmqv = 0xA001,
    Kea = 0xAa04,
    Unknown = -1
  }
}
