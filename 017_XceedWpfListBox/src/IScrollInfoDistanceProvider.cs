/*
 * Gives the distance of a configuration on a panel that scroll-info calculations use.
 */
namespace Xceed.Wpf.ListBox
{
  internal interface IScrollInfoDistanceProvider
  {
    double GetConfigurationDistanceUsedForScrollInfo( PanelBase panel, ListBoxContainerConfigurationBase configuration );
  }
}
