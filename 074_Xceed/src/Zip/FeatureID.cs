/*
 * Identifiers for zip features, with NoFeatureSpecified as the zero default.
 */
namespace Xceed.Zip
{
  internal enum FeatureID
  {
    NoFeatureSpecified,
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
