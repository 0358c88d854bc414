/*
 * Defines an internal enumeration whose only member has value zero.
 */
namespace Xceed.Wpf.Controls
{
  internal enum FeatureID
  {
    /// <summary>
    /// Zero equals default(FeatureID), so unassigned values read as this member.
    /// </summary>
    NoFeatureSpecified = 0,
  }
}
