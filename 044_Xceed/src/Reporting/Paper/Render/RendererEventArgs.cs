/*
 * Base event data that carries the rendering Environment.
 */
using System;

namespace Xceed.Reporting.Paper.Render
{
	internal class RendererEventArgs : EventArgs
	{
		public Environment Environment;

		public RendererEventArgs( Environment environment )
			: base()
		{
			this.Environment = environment;
		}
	}
}
