/*
 * Total row functions; the explicit values jump from 1 to 101 and skip 106 and 108.
 */
namespace Xceed.Workbooks.NET
{
  public enum TotalRowFunction
  {
    None = 0,
    CustomFormula = 1,
    Average = 101,
    CountNumbers = 102,
    Count = 103,
    Maximum = 104,
    Minimum = 105,
    StandardDeviation = 107,
    Sum = 109,
    Variance = 110
  }
}
