/*
 * Flags enumeration that marks columns as data-bound, unbound, or both.
 */
using System;

namespace Xceed.Grid
{
	[Flags]
	public enum ColumnTypes
	{
		DataBound = 0x00000001,
		Unbound   = 0x00000002
	}
}
