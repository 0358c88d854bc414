/*
 * Names the WMF object kinds (font, brush and pen) with fixed values.
 */
namespace Xceed.Pdf.Utils.WMF
{
	internal enum ObjectType
	{
		Default = 0,
		Font	= 1,
		Brush	= 2,
		Pen		= 3
	}
}
