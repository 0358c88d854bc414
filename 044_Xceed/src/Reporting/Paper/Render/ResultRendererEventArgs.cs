/*
 * Adds a boolean result to the environment-carrying event data.
 */
using System;

namespace Xceed.Reporting.Paper.Render
{
	internal class ResultRendererEventArgs: RendererEventArgs
	{
		public bool Result;

		public ResultRendererEventArgs(Environment environment, bool result )
			: base(environment)
		{
			this.Result = result;
		}
	}
}
