/*
 * Public configuration kinds with explicit numbers: All is 0, Item is 1, GroupHeader is 2.
 */
namespace Xceed.Wpf.ListBox
{
  public enum ConfigurationType
  {
    All = 0,
    Item = 1,
    GroupHeader = 2,
  }
}
