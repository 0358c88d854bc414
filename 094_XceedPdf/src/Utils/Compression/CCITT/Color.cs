/*
 * Names the two pixel colours the CCITT compression code works with.
 */
namespace Xceed.Pdf.Utils.Compression.CCITT
{
	internal enum Color
	{
		Black,
		White
	}
}
