/*
 * An IPaintable that draws nothing: both default colors report Color.Empty and every Paint
 * overload returns without touching the Graphics, so it can stand wherever a painter is required
 * but no output is wanted.
 */
using System.Drawing;
using Xceed.Utils.Drawing;

namespace Xceed.UI
{
	internal class EmptyPaintable : IPaintable
	{
		#region IPaintable Members

		/// <summary>
		/// Color.Empty has IsEmpty true, which sets it apart from Color.Transparent although both
		/// have zero alpha.
		/// </summary>
		public System.Drawing.Color DefaultBackColor
		{
			get
			{
				return System.Drawing.Color.Empty;
			}
		}

		public System.Drawing.Color DefaultForeColor
		{
			get
			{
				return System.Drawing.Color.Empty;
			}
		}

		/// <summary>
		/// Every overload ignores all its arguments, including opacity and image settings.
		/// </summary>
		public void Paint( System.Drawing.Graphics graphics, System.Drawing.Rectangle rectangle, System.Drawing.Color foreColor, System.Drawing.Color backColor, double opacity )
		{
		}

		public void Paint( System.Drawing.Graphics graphics, System.Drawing.Rectangle rectangle, System.Drawing.Color foreColor, System.Drawing.Color backColor, System.Drawing.Image backGroundImage, System.Drawing.ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
		{
		}

		public void Paint( System.Drawing.Graphics graphics, System.Drawing.Rectangle rectangle )
		{
		}

		public void Paint( System.Drawing.Graphics graphics, System.Drawing.Rectangle rectangle, double opacity )
		{
		}

		#endregion
	}
}
