/*
 * Obsolete; WrapText repeats these four members in the same order.
 */
using System;

namespace Xceed.Document.NET
{
	[Obsolete("PictureWrapText is obsolete. Use WrapText instead.")]
	public enum PictureWrapText
    {
        bothSides,
        left,
        right,
        largest
    }
}
