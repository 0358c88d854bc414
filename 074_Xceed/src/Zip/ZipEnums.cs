/*
 * Public options: the encryption method (values start at 1), split file naming, text encoding, and
 * central directory header order.
 */
namespace Xceed.Zip
{
  public enum EncryptionMethod
  {
    Compatible = 1,
    WinZipAes = 2
  }

  public enum SplitNameFormat
  {
    None,
    XceedZipActiveX,
    PkZip,
    WinZip
  }

  public enum TextEncoding
  {
    Standard,
    Unicode  // UTF-8
  }

  public enum CentralDirectoryHeaderOrder
  {
    Default,
    Fast,
    Physical
  }
}
