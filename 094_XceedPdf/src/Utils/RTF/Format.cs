/*
 * Names the ways RTF data can be given: default, binary or hex.
 */
namespace Xceed.Pdf.Utils.RTF
{
	internal enum Format
	{
		Default,
		Bin,
		Hex
	}
}
