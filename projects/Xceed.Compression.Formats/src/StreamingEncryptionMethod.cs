namespace Xceed.Compression.Formats
{
  /// <summary>
  /// How an XceedCompressedStream encrypts its data: traditional zip encryption (Zip20) or WinZip
  /// AES. Rijndael256 is AES (Rijndael with a 128-bit block) at the strength the stream is given.
  /// </summary>
  public enum StreamingEncryptionMethod
  {
    Zip20 = 0,
    Aes = 1,
    Rijndael256 = 1
  }
}
