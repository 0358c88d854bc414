/*
 * Lists the kinds of path-building command a shape can hold.
 */
namespace Xceed.Pdf.Layout.Shape.Commands
{
	internal enum CommandType
	{
		Default,
		MoveTo,
		LineTo,
		CurveTo,
		ClosePath
	}
}
