/*
 * Obsolete; TableWrapStyle has the same two members in order.
 */
using System;

namespace Xceed.Document.NET
{
	[Obsolete("TableWrappingStyle is obsolete. Use TableWrapStyle instead.")]
	public enum TableWrappingStyle
    {
        WrapNone, WrapAround
    }
}
