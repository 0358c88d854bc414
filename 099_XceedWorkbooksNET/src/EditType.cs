/*
 * Declares a three-valued enumeration of edit kinds; no behavior is attached here.
 */
namespace Xceed.Workbooks.NET
{
	public enum EditType
	{
		None,
		Absolute,
		OneCell
	}
}
