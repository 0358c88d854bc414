namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// Every Allow flag starts false except the two selection flags, which start true.
  /// </summary>
  public class WorksheetProtection : ProtectionBase, IReadonlyWorksheetProtection
  {
		public bool AllowDeleteColumns { get; set; }
    public bool AllowDeleteRows { get; set; }
    public bool AllowEditObjects { get; set; }
    public bool AllowFormatCells { get; set; }
    public bool AllowFormatColumns { get; set; }
    public bool AllowFormatRows { get; set; }
    public bool AllowInsertColumns { get; set; }
    public bool AllowInsertHyperlinks { get; set; }
    public bool AllowInsertRows { get; set; }

    private bool m_allowSelectLockedCells = true;

    /// <summary>
    /// If set to TRUE also sets AllowSelectUnlockedCells to True since in Excel, this setting is always checked when AllowSelectLockedCells is checked.
    /// </summary>
    public bool AllowSelectLockedCells
    {
      get { return m_allowSelectLockedCells; }
      set
      {
        m_allowSelectLockedCells = value;
        // Allowing locked cells implies allowing unlocked ones. The two setters call each other
        // but stop, because each only cascades in one direction.
        if( value )
          this.AllowSelectUnlockedCells = true;
      }
    }

    private bool m_allowSelectUnlockedCells = true;

    /// <summary>
    /// If set to FALSE also sets AllowSelectLockedCells to False since in Excel, AllowSelectLockedCells is uncheck when AllowSelectUnlockedCells.
    /// </summary>
    public bool AllowSelectUnlockedCells
    {
      get { return m_allowSelectUnlockedCells; }
      set
      {
        m_allowSelectUnlockedCells = value;
        // Blocking unlocked cells also blocks locked ones, so the pair never ends up as locked
        // allowed and unlocked blocked.
        if( !value )
          this.AllowSelectLockedCells = false;
      }
    }

    public bool AllowUseAutoFilter { get; set; }
  }
}
