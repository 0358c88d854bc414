namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Defines the protection for a worksheet.
  /// </summary>
  public interface IReadonlyWorksheetProtection
  {
    /// <summary>
    /// Gets if protected worksheet allows deleting columns.
    /// </summary>
    bool AllowDeleteColumns { get; }

    /// <summary>
    /// Gets if protected worksheet allows deleting rows.
    /// </summary>
    bool AllowDeleteRows { get; }

    /// <summary>
    /// Gets if protected worksheet allows editing objects.
    /// </summary>
    bool AllowEditObjects { get; }

    /// <summary>
    /// Gets if protected worksheet allows formating cells.
    /// </summary>
    bool AllowFormatCells { get; }

    /// <summary>
    /// Gets if protected worksheet allows formating columns.
    /// </summary>
    bool AllowFormatColumns { get; }

    /// <summary>
    /// Gets if protected worksheet allows formating rows.
    /// </summary>
    bool AllowFormatRows { get; }

    /// <summary>
    /// Gets if protected worksheet allows inserting columns.
    /// </summary>
    bool AllowInsertColumns { get; }

    /// <summary>
    /// Gets if protected worksheet allows inserting hyperlinks.
    /// </summary>
    bool AllowInsertHyperlinks { get; }

    /// <summary>
    /// Gets if protected worksheet allows inserting rows.
    /// </summary>
    bool AllowInsertRows { get; }

    /// <summary>
    /// Gets if protected worksheet allows selecting locked cells.
    /// </summary>
    bool AllowSelectLockedCells { get; }

    /// <summary>
    /// Gets if protected worksheet allows selecting unlocked cells.
    /// </summary>
    bool AllowSelectUnlockedCells { get; }

    /// <summary>
    /// Gets if protected worksheet allows using autofilters.
    /// </summary>
    bool AllowUseAutoFilter { get; }

  }
}
