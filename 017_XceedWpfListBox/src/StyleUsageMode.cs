/*
 * Public choice of style usage: Implicit is 0 and Explicit is 1.
 */
namespace Xceed.Wpf.ListBox
{
  public enum StyleUsageMode
  {
    Implicit = 0,
    Explicit = 1
  }
}
