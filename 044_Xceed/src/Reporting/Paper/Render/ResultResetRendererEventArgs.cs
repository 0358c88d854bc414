/*
 * Result event data plus a flag telling whether rendering should be reset.
 */
using System;

namespace Xceed.Reporting.Paper.Render
{
	internal class ResultResetRendererEventArgs: ResultRendererEventArgs
	{
		public bool ResetRender;

		public ResultResetRendererEventArgs(Environment environment, bool result, bool resetRender)
			: base(environment, result)
		{
			this.ResetRender = resetRender;
		}
	}
}
