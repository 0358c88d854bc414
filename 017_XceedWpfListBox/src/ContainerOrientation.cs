/*
 * Two public values: None is 0 and OrientOnPath is 1.
 */
namespace Xceed.Wpf.ListBox
{
  public enum ContainerOrientation
  {
    None = 0,
    OrientOnPath = 1
  }
}
