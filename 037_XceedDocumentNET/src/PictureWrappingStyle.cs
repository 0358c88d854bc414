/*
 * Obsolete; WrapStyle repeats these seven members in the same order, so their values match, and
 * adds None.
 */
using System;

namespace Xceed.Document.NET
{
	[Obsolete("PictureWrappingStyle is obsolete. Use WrapStyle instead.")]
	public enum PictureWrappingStyle
    {
        WrapInLineWithText,
        WrapTopAndBottom,
        WrapSquare,
        WrapTight,
        WrapThrough,
        WrapBehindText,
        WrapInFrontOfText
    }
}
