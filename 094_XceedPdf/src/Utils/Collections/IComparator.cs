/*
 * Declares a comparison of two untyped objects that returns an int.
 */
namespace Xceed.Pdf.Utils.Collections
{
	internal interface IComparator
	{
		int Compare( object lvalue, object rvalue );
	}
}
