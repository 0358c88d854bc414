using System;
using Xceed.Zip.ReaderWriter;

namespace Xceed.Zip
{
  /// <summary>
  /// Same bit values as Windows file attributes, stored in the external attributes field.
  /// </summary>
  [Flags]
  internal enum ZipDOSAttributes : uint
  {
    Normal       = 0x0000,
    ReadOnly     = 0x0001,
    Hidden       = 0x0002,
    System       = 0x0004,
    Volume       = 0x0008,
    Directory    = 0x0010,
    Archive      = 0x0020,
    Temporary    = 0x0100,
    SparseFile   = 0x0200,
    ReparsePoint = 0x0400,
    Compressed   = 0x0800,
    Offline      = 0x1000,
    NotContentIndexed = 0x2000,
    Encrypted    = 0x4000
  }

  [Flags]
  internal enum ZipGeneralBitFlags : ushort
  {
    Encrypted            = 0x0001,
    /// <summary>
    /// Bits 1 and 2 form one level field; mask with CompLevelMask, e.g. flags &amp; 0x6 == 0x4 is
    /// LowCompLevel.
    /// </summary>
    NormalCompLevel      = 0x0000,
    MaxCompLevel         = 0x0002,
    LowCompLevel         = 0x0004,
    LowestCompLevel      = 0x0006,
    CompLevelMask        = 0x0006,
    DescriptorHeader     = 0x0008,
    /// <summary>
    /// Shares bit 1 with MaxCompLevel; the compression method decides which meaning applies.
    /// </summary>
    EndOfStreamMarker    = 0x0002,
    /// <summary>
    /// Bit 11 marks names and comments as UTF-8.
    /// </summary>
    LanguageEncoding     = 0x0800,
    UsefulBitsMask       = 0x1FFF
  }

  [Flags]
  internal enum ZipInternalFlags : ushort
  {
    TextFile = 0x0001
  }

  [Flags]
  internal enum ZipVersionField
    : ushort
  {
    OsDos = 0,
    OsWin32 = 0x0A << 8,	// the byte value is left shifted by 8, to be put at the high level of the ushort
    OsWinZip = 0x0B << 8,	// the byte value is left shifted by 8, to be put at the high level of the ushort
    /// <summary>
    /// Low byte is the spec version times ten, e.g. 0x14 = 20 is 2.0 and 0x2D = 45 is 4.5.
    /// </summary>
    VerAny = 0x0A,
    VerRecent = 0x14,
    VerDeflate64 = 0x15,
    VerZip64 = 0x2D,
    VerBZip2 = 0x2E,
    /// <summary>
    /// Three names share 0x3F (6.3), so converting the value back yields only one of them.
    /// </summary>
    VerLanguageEncoding = 0x3F,
    VerLZMA = 0x3F,
    VerPPMd = 0x3F
  }
}
