namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Defines the view type of page breaks for a worksheet. See <see cref="Worksheet.ViewType"/> for more information.
  /// </summary>
  public enum WorksheetViewType
  {
    /// <summary>
    /// Explicit values; Normal is zero and so the default view.
    /// </summary>
    Normal = 0,
    PageBreakPreview = 1,
    PageLayout = 2
  }
}
