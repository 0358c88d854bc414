/*
 * A spacer whose size limits fix its width to the given value.
 */
namespace Xceed.Reporting.Paper
{
	internal class HorizontalSpacer : Spacer
	{
		public HorizontalSpacer( float fixedWidth )
		{
			this.SizeLimitsInternal.FixedWidth = fixedWidth;
		}
	}
}
