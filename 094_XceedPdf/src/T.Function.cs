/*
 * Base for function objects: an output buffer for subclasses and an empty, overridable Init.
 */
using System;
using Xceed.Pdf.Utils;

namespace Xceed.Pdf
{
	internal class Function : Object
	{
		protected Xceed.Pdf.Utils.OutputStream _content;

		internal Function()
		{
			_content = new OutputStream();
		}

		internal virtual void Init()
		{
		}
	}
}
