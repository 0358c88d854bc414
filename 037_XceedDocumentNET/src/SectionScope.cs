/*
 * Flags selecting which pages a section setting covers.
 */
using System;

namespace Xceed.Document.NET
{
	[Flags]
    public enum SectionScope
    {
		None      = 0,
        OddPages  = (1 << 0),
        EvenPages = (1 << 1),
        FirstPage = (1 << 2),
        /// <summary>
        /// AllPages is 7: OddPages 1 | EvenPages 2 | FirstPage 4.
        /// </summary>
        AllPages  = OddPages | EvenPages | FirstPage
    }
}
