/*
 * Event data that carries an element's rendering bounds together with the inherited environment
 * and result flag.
 */
using System;
using System.Drawing;

namespace Xceed.Reporting.Paper.Render
{
	internal class ElementRenderEventArgs : ResultRendererEventArgs
	{
		public RectangleF Bounds;

		public ElementRenderEventArgs( Environment environment, RectangleF bounds, bool result )
			: base( environment, result )
		{
			this.Bounds = bounds;
		}
	}
}
