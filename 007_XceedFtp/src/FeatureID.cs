/*
 * Internal feature identifiers, numbered from zero with NoFeatureSpecified first.
 */
namespace Xceed.Ftp
{
  internal enum FeatureID
  {
    NoFeatureSpecified = 0,
    Async,
    FileSystem,
    SSL,
    Proxies,
    QuickFtp,
    ModeZ,
  }
}
