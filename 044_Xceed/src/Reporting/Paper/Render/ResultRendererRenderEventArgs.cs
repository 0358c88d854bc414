/*
 * Render event data, with bounds, margins and graphics, plus a boolean result.
 */
using System;
using System.Drawing;

namespace Xceed.Reporting.Paper.Render
{
	internal class ResultRendererRenderEventArgs : RendererRenderEventArgs
	{
		public bool Result;

		public ResultRendererRenderEventArgs(Environment environment, RectangleF bounds, RectangleF marginBounds, bool result)
			: base( environment, bounds, marginBounds )
		{
			this.Result = result;
		}
	}
}
