namespace Xceed.Workbooks.NET
{
#if !PUBLIC_XCEEDWORKBOOKS_DLL
	public
#endif
	enum ClearOptions
  {
    Contents = 1,
    Styles = 2,
    Hyperlinks = 4,
    Annotations = 8,
		All = Contents | Styles | Hyperlinks | Annotations
  }
}
