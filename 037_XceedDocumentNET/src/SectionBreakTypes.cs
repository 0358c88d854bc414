/*
 * Flags of section break kinds, one bit each from 1 to 16.
 */
using System;

namespace Xceed.Document.NET
{
    [Flags]
    public enum SectionBreakTypes
    {
        None       = 0,
        NextPage   = (1 << 0),
        Continuous = (1 << 1),
        EvenPage   = (1 << 2),
        OddPage    = (1 << 3),
        NextColumn = (1 << 4),
        /// <summary>
        /// All is 31, the OR of the five single-bit members.
        /// </summary>
        All        = NextPage | Continuous | EvenPage | OddPage | NextColumn
    }
}
