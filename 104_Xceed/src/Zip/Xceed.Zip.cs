/*
 * Holds build constants and three enums that name zip-format values: optional feature IDs, the
 * version field's host-system and version parts, and compression method codes.
 */
using System;

internal static class _XceedVersionInfoCommon
{
  #region Internal Constants
  public const string Build = "25228";
  public const string Revision = "6156";
  public const string BuildRevision = ".25228.6156";
  public const string PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2";
  #endregion
}

namespace Xceed.Zip
{
  /// <summary>
  /// NoFeatureSpecified is 0 and the other members count up from 1 in declared order, so reordering
  /// them changes their values.
  /// </summary>
  internal enum FeatureID
   : Int32
  {
    NoFeatureSpecified = 0,
    Deflate64,
    Zip64,
    Spanning,
    Sfx,
    ExtraHeaders,
    WinZipAes,
    BZip2_BWT,
    PPMd
  }
}

namespace Xceed.Zip
{
  [Flags]
  internal enum ZipVersionField
      : UInt16
  {
    /// <summary>
    /// OS codes use the high byte and version numbers the low byte, so one of each can be OR-ed:
    /// OsWin32 | VerZip64 gives 0x0A2D.
    /// </summary>
    OsDos = 0,
    OsWin32 = 0x0A00,
    OsWinZip = 0x0B00,

    VerAny = 10,
    VerRecent = 20,
    VerDeflate64 = 21,
    VerZip64 = 45,
    VerBZip2 = 46,
    /// <summary>
    /// Three names share 63, so the value 63 cannot be turned back into a single one of them.
    /// </summary>
    VerLanguageEncoding = 63,
    VerLZMA = 63,
    VerPPMd = 63
  }
}

namespace Xceed.Zip
{
  [Flags]
  internal enum ZipCompressionMethod
      : UInt16
  {
    /// <summary>
    /// These match the method IDs of the zip format; for example, 8 is Deflate and 12 is BZip2.
    /// </summary>
    Stored = 0x0000,    // no compression (just copy all bytes)
    Deflated = 0x0008,    // deflate the bytes (standard zip compression)
    Deflated64 = 0x0009,    // deflate the bytes (deflate64 compression)
    BZip2 = 0x000C,    // use the BZip2 compression algorithm
    LZMA = 0x000E,    // use the LZMA compression algorithm
    BWT = 0x0012,
    PPMd = 0x0062,
    Unknown = 0x0063
  }
}
