/*
 * Names the three CCITT coding modes: pass, vertical and horizontal.
 */
namespace Xceed.Pdf.Utils.Compression.CCITT
{
	internal enum Mode
	{
		Pass,
		Vertical,
		Horizontal
	}
}
