/*
 * Returns an opacity factor from the same percentage, forced-in-viewport and group-item inputs.
 */
namespace Xceed.Wpf.ListBox.PositioningFunction
{
  internal interface IOpacityFunction
  {
    double GetOpacityFactor( int percentage, bool forcedInViewport, bool isGroupDataItem );
  }
}
