/*
 * Horizontal and vertical alignment held as a pair of values. The parameterless constructor copies
 * both parts from Style.DefaultAlignment. Equality compares both parts, so two alignments built
 * separately with the same settings are equal and hash alike.
 */
using System;

namespace Xceed.Workbooks.NET
{
    public class Alignment
    {
        public HorizontalAlignment Horizontal { get; set; }
        public VerticalAlignment Vertical { get; set; }
        public Alignment()
        {
            Horizontal = Style.DefaultAlignment.Horizontal;
            Vertical = Style.DefaultAlignment.Vertical;
        }
        public Alignment(HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment)
        {
            Horizontal = horizontalAlignment;
            Vertical = verticalAlignment;
        }
        /// <summary>
        /// An instance of a derived type never equals a plain Alignment, because the runtime types
        /// must match.
        /// </summary>
        public override bool Equals(object obj)
        {
            if(obj == null || GetType() != obj.GetType())
                return false;

            Alignment other = (Alignment)obj;
            return Horizontal.Equals(other.Horizontal) && Vertical.Equals(other.Vertical);
        }
        public override int GetHashCode()
        {
            return Horizontal.GetHashCode() ^ Vertical.GetHashCode();
        }
    }
}
