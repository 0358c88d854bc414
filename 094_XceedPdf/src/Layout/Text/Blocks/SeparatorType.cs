/*
 * Enumerates the kinds of separator that split text into units.
 */
namespace Xceed.Pdf.Layout.Text.Blocks
{
	internal enum SeparatorType
	{
		Default,
		Space,
		Tab,
		EOL,
		EOP,
		WrappedObject
	}
}
