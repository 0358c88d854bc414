using System;

namespace Xceed.Zip
{
  /// <summary>
  /// Values equal the method numbers stored in zip headers, so they must not be renumbered.
  /// </summary>
  [Flags]
  internal enum ZipCompressionMethod : ushort
  {
    Stored = 0,       /* Stored (stored) */
    Deflated = 8,       /* Deflated (shrunk, factor 1..3, implode, deflate) */
    Deflated64 = 9,       /* Enhanced deflating using 64kb window (deflate64) */
    BZip2 = 12,      /* BZIP 2 Compression */
    LZMA = 14,      /* LZMA compression */
    BWT = 18,      /* BWT Compression */
    PPMd = 98,      /* PPMd ver I, rev 1 */
    Unknown = 99        /* Compression method unknown */
  }
}
