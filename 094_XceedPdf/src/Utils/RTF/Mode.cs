/*
 * Names the two RTF reading modes: normal handling and skipping.
 */
namespace Xceed.Pdf.Utils.RTF
{
	internal enum Mode
	{
		Default,
		Skip
	}
}
