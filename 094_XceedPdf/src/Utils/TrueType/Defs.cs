/*
 * Holds shared constants for the TrueType code: four-byte table tags matched against directory
 * entries, stem weight values, flag bit masks, platform and encoding ids, and composite glyph
 * flags. The array fields are static and writable, so a change to one is seen by every user in the
 * process.
 */
namespace Xceed.Pdf.Utils.TrueType
{
  internal class Defs
  {
    /// <summary>
    /// A lookup table with 30 entries whose values rise without decreasing from 0 to 5.
    /// </summary>
    internal static int[] EntrySelector =
    {
      0, 0, 1, 1, 2, 2,
      2, 2, 3, 3, 3, 3, 3, 3, 3, 3,
      4, 4, 4, 4, 4, 4, 4, 4,
      4, 5, 5, 5, 5, 5
    };

    /// <summary>
    /// Each tag is a raw four-byte array, compared byte by byte with Directory.Tag through
    /// DirectoryCollection.IndexOf.
    /// </summary>
    internal static byte[] TagCVT = { 0x63, 0x76, 0x74, 0x20 };
    internal static byte[] TagCMap = { 0x63, 0x6D, 0x61, 0x70 };
    internal static byte[] TagFPGM = { 0x66, 0x70, 0x67, 0x6D };
    internal static byte[] TagGlyf = { 0x67, 0x6C, 0x79, 0x66 };
    internal static byte[] TagHead = { 0x68, 0x65, 0x61, 0x64 };
    internal static byte[] TagHHea = { 0x68, 0x68, 0x65, 0x61 };
    internal static byte[] TagHMtx = { 0x68, 0x6D, 0x74, 0x78 };
    internal static byte[] TagLoca = { 0x6C, 0x6F, 0x63, 0x61 };
    internal static byte[] TagMaxP = { 0x6D, 0x61, 0x78, 0x70 };
    internal static byte[] TagName = { 0x6E, 0x61, 0x6D, 0x65 };
    internal static byte[] TagOS2 = { 0x4F, 0x53, 0x2F, 0x32 };
    internal static byte[] TagPost = { 0x70, 0x6F, 0x73, 0x74 };
    internal static byte[] TagPrep = { 0x70, 0x72, 0x65, 0x70 };
    internal static byte[] TagCFF = { 0x43, 0x46, 0x46, 0x20 };

    internal const int StemVerticalMinimum = 0x32;
    internal const int StemVerticalLight = 0x47;
    internal const int StemVerticalNormal = 0x6D;
    internal const int StemVerticalSemibold = 0x87;
    internal const int StemVerticalBold = 0xA5;
    internal const int StemVerticalExtrabold = 0xC9;
    internal const int StemVerticalBlack = 0xF1;

    /// <summary>
    /// These are single-bit masks, meant to be tested with a bitwise AND against a flags word.
    /// </summary>
    internal const uint FSSelectionItalic = 0x00000001;
    internal const uint FSSelectionBold   = 0x00000020;
    internal const uint FSSelectionRegular = 0x00000040;

    internal const uint FixedWidth    = 0x00000001;
    internal const uint Serif         = 0x00000001;
    internal const uint Symbolic      = 0x00000004;
    internal const uint Script        = 0x00000008;
    internal const uint Nonsymbolic   = 0x00000020;
    internal const uint Italic        = 0x00000040;
    internal const uint ForceBold     = 0x00040000;


    internal class WinEncodingId
    {
      internal const int Symbol = 0;
      internal const int Text = 1;
    }

    internal class FontPlatform
    {
      internal const int Apple = 0;
      internal const int Mac   = 1;
      internal const int ISO   = 2;
      internal const int Win   = 3;
    }

    /// <summary>
    /// Composite glyph flag bits, which can be combined with OR and tested one by one.
    /// </summary>
    internal const int Arg1And2AreWords = 0x0001;
    internal const int WeHaveAScale = 0x0008;
    internal const int MoreComponents = 0x0020;
    internal const int WeHaveAnXAndYScale = 0x0040;
    internal const int WeHaveATwoByTwo = 0x0080;

    internal const int MaxNameRecords = 7;
  }
}
