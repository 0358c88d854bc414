/*
 * Names the output formats a stream can use: default, hex or escaped.
 */
namespace Xceed.Pdf.Utils
{
	public enum StreamFormat
	{
		Default,
		Hex,
		Escape
	}
}
