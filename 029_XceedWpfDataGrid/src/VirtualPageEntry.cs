/*
 * Represents one slot of a VirtualPage: its offset within the page, the data assigned to it, and
 * access to the page's lock and global position.
 */
using System;

namespace Xceed.Wpf.DataGrid
{
    internal sealed class VirtualPageEntry
    {
        internal VirtualPageEntry( VirtualPage owner, int index )
        {
            if( owner == null )
            {
                throw new ArgumentNullException( "owner" );
            }

            this.Owner = owner;
            this.Index = index;
        }

        internal VirtualPage Owner { get; }
        internal int Index { get; }
        internal VirtualizedItemInfo Data { get; set; }

        /// <summary>
        /// Locks the whole owning page, not only this entry.
        /// </summary>
        internal IDisposable AcquireLock()
        {
            return this.Owner.AcquireLock();
        }

        internal int GetGlobalIndex()
        {
            var pageIndex = this.Owner.GetGlobalIndex();

            if( pageIndex < 0 )
            {
                // NOTE: The parent page is not yet mapped, return its failed result immediately.

                return pageIndex;
            }
            else
            {
                // Page position plus slot offset, e.g. a page mapped at 200 with Index 7 gives
                // 207.
                return ( pageIndex + this.Index );
            }
        }
    }
}
