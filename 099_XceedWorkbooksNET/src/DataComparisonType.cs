namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// The operator of a data validation; the names are the file's operator values with the first
  /// letter upper-cased.
  /// </summary>
  public enum DataComparisonType
  {
    Between,
    NotBetween,
    Equal,
    NotEqual,
    GreaterThan,
    LessThan,
    GreaterThanOrEqual,
    LessThanOrEqual
  }
}
