namespace Xceed.Workbooks.NET
{
  /// <summary>
  /// The type of page break.
  /// </summary>
#if !PUBLIC_XCEEDWORKBOOKS_DLL
	public
#endif
    enum BreakType
  {
    Row,
    Column
  }
}
