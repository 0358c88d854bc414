/*
 * Nine underline styles; None is 0, so it is the default.
 */
using System;

namespace Xceed.Document.NET
{
	public enum UnderlineType
    {
        None,Single,Double,Heavy,Dotted,
        Dashed,DotDash,DotDotDash,Wavy
    }
}
