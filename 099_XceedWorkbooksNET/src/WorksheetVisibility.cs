namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Defines the visibility for a worksheet.
  /// </summary>
  public enum WorksheetVisibility
  {
    /// <summary>
    /// Explicit values; Visible is zero and so the default visibility.
    /// </summary>
    Visible = 0,
    Hidden = 1,
    Collapsed = 2
  }
}
