using Xceed.Reporting.Paper.Render;


namespace Xceed.Reporting.Paper
{
	internal class VerticalSpacer : Spacer
	{
		#region Constructors -----------------------------------------------
		/// <summary>
		/// A spacer whose otherwise infinite limits are given a fixed height.
		/// </summary>
		public VerticalSpacer( float fixedHeight )
			: base()
		{
			this.SizeLimitsInternal.FixedHeight = fixedHeight;
		}
		#endregion
	}
}
