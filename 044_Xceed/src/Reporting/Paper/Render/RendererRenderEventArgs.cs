/*
 * Event data for a render call: the environment, the target and margin rectangles, and the
 * environment's Graphics.
 */
using System;
using System.Drawing;

namespace Xceed.Reporting.Paper.Render
{
	internal class RendererRenderEventArgs: EventArgs
	{
		public Environment Environment;
		public RectangleF	MarginBounds;
		public RectangleF	Bounds;
		public Graphics	Graphics;

		public RendererRenderEventArgs(Environment environment, RectangleF bounds, RectangleF marginBounds )
			: base()
		{
			this.Environment = environment;
			// Graphics is read from the environment here, so environment must not be null.
			Graphics = environment.Graphics;
			Bounds = bounds;
			MarginBounds = marginBounds;
		}
	}
}
