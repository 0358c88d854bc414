/*
 * Declares a public enumeration with three values: None, Absolute and OneCell.
 */
namespace Xceed.Workbooks.NET
{
  public enum EditType
  {
    None,
    Absolute,
    OneCell
  }
}
