/*
 * Declares four underline styles: Single, Double, SingleAccounting and DoubleAccounting.
 */
namespace Xceed.Workbooks.NET
{
  public enum UnderlineType
  {
    Single,
    Double,
    SingleAccounting,
    DoubleAccounting
  }
}
