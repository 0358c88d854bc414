/*
 * Hash algorithms identified by fixed numeric codes; None is zero and Unknown is -1.
 */
namespace Xceed.Ftp
{
  public enum HashAlgorithmType
  {
    None = 0x00000000,
    Md2 = 0x8001,
    Md4 = 0x8002,
    Md5 = 0x8003,
    Sha1 = 0x8004,
    Sha256 = 0x800C,
    Sha384 = 0x800D,
    Sha512 = 0x800E,
    ReplaceOneWay = 0x800B,
    Mac = 0x8005,
    Hmac = 0x8009,
    Unknown = -1
  }
}
