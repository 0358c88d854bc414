/*
 * A path command with no coordinates that only sets its type to ClosePath.
 */
namespace Xceed.Pdf.Layout.Shape.Commands
{
	internal class ClosePath : Command
	{
		internal ClosePath ()
		{
			_type = CommandType.ClosePath;
		}
	}
}
