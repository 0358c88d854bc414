/*
 * Five measurement units; Inch, value 0, is the default when unset.
 */
namespace Xceed.Workbooks.NET
{
  public enum Units
  {
    Inch,
    Cm,
    Mm,
    Point,
    Emu
  }
}
