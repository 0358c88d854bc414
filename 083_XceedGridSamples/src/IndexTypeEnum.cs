namespace Xceed.Grid.Samples
{
  /// <summary>
  /// What NumberedRowSelector numbers a data row by: its index in the data source or its position
  /// in its group.
  /// </summary>
  public enum IndexTypeEnum
  {
    DataSourceIndex,
    GroupIndex
  }
}
