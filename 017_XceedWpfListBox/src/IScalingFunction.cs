/*
 * Returns a scale factor from an integer percentage, a forced-in-viewport flag and a group-item
 * flag.
 */
namespace Xceed.Wpf.ListBox
{
  internal interface IScalingFunction
  {
    double GetScalingFactor( int percentage, bool forcedInViewport, bool isGroupDataItem );
  }
}
