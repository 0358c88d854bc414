namespace Xceed.Workbooks.NET
{
#if !PUBLIC_XCEEDWORKBOOKS_DLL
	public
#endif
  enum HorizontalAlignment
  {
    General,
    Left,
    Center,
    Right,
    Fill,
    CenterAcrossSelection,
    Justify,
    Distributed
  }
}
