/*
 * Takes the same inputs as the opacity function but returns an integer z-index.
 */
namespace Xceed.Wpf.ListBox.PositioningFunction
{
  internal interface IZIndexFunction
  {
    int GetZIndex( int percentage, bool forcedInViewport, bool isGroupDataItem );
  }
}
