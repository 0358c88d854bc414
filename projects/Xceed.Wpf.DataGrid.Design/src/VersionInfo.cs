// The product name the assembly attributes of 068's _XceedVersionInfoCommon.cs read.
internal static partial class _XceedVersionInfoCommon
{
  public const string Product = "Xceed.Wpf.DataGrid.Design";
}
