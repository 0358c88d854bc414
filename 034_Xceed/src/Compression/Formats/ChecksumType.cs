/*
 * Names the checksum kinds. The values matter because the code casts them by number to the streams
 * library's ChecksumType.
 */
namespace Xceed.Compression.Formats
{
    public enum ChecksumType : int
    {
        Adler32 = 0,
        CRC32 = 1,
        CRC16 = 2
    }
}
