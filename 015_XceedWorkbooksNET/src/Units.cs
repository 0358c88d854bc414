/*
 * Declares a public enumeration of three unit values: Inch, Mm and Cm.
 */
namespace Xceed.Workbooks.NET
{
  public enum Units
  {
    Inch,
    Mm,
    Cm
  }
}
