namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// A value of a statistical function's argument list paired with the number it is ordered by.
  /// </summary>
  internal class StatisticalValue<TValue, TDouble>
  {
    internal StatisticalValue( TValue originalValue, TDouble doubleValue )
    {
      this.OriginalValue = originalValue;
      this.DoubleValue = doubleValue;
    }

    internal TValue OriginalValue { get; private set; }

    internal TDouble DoubleValue { get; private set; }
  }
}
