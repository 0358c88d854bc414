/*
 * Names the checksum algorithms: Adler-32, CRC-32 and CRC-16.
 */
namespace Xceed.Utils.Streams
{
  internal enum ChecksumType
  {
    Adler32,
    CRC32,
    CRC16
  }
}
