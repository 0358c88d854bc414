/*
 * Declares a lookup that maps one font name to another.
 */
namespace Xceed.Pdf.Utils.WMF
{
	internal interface IFontMapper
	{
		string Map( string name );
	}
}
