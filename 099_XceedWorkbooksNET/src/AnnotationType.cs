namespace Xceed.Workbooks.NET
{
#if !PUBLIC_XCEEDWORKBOOKS_DLL
	public
#endif
	enum AnnotationType
	{
		Note = 0,
		Comment = 1
	}
}
