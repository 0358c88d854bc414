/*
 * Declares the single feature identifier the license checks accept.
 */
namespace Xceed.PDFCreator.NET
{
  internal enum FeatureID
  {
    NoFeatureSpecified
  }
}
