/*
 * Internal feature identifiers; NoFeatureSpecified, the only member, is 0 and the default.
 */
namespace Xceed.Workbooks.NET
{
  internal enum FeatureID
  {
    #region Workbooks
    NoFeatureSpecified,
    #endregion
  }
}
