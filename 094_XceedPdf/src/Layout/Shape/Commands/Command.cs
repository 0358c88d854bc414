/*
 * Base for shape path commands: holds the command kind, which is Default here and replaced by each
 * subclass constructor.
 */
using System;

namespace Xceed.Pdf.Layout.Shape.Commands
{
	internal class Command
	{
		protected CommandType _type;

		internal Command ()
		{
			_type = CommandType.Default;
		}

		internal CommandType Type
		{
			get
			{
				return _type;
			}
		}
	}
}
