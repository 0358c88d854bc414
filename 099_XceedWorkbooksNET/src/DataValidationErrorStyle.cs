namespace Xceed.Workbooks.NET
{
#if !PUBLIC_XCEEDWORKBOOKS_DLL
	public
#endif
  enum DataValidationErrorStyle
  {
    Stop,
    Warning,
    Information
  }
}
