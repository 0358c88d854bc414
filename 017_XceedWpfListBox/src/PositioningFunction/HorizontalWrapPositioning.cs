/*
 * Arranges containers in columns that fill downward to the viewport height and then wrap to a new
 * column on the right, with each group header taking a whole column of its own. PrepareLayoutPass
 * resets the column state and the two cursors inherited from the base class before any placement.
 * UpdateEffectiveViewportSizeInPixels supplies the viewport height that decides when a column
 * wraps. Forward placement fills columns top-down moving right, while backward placement fills
 * them bottom-up moving left from the same start. PrepareForContainer sets a flag that the next
 * GetCorrectedContainerSize call reads, so the two must be called in that order.
 */
using System;
using System.Windows;

namespace Xceed.Wpf.ListBox.PositioningFunction
{
    class HorizontalWrapPositioning : HorizontalPositioning
    {
        const double Epsilon = 0.001;

        /// <summary>
        /// Y of the next forward-placed container within the current column; reset to 0 whenever a
        /// column is closed.
        /// </summary>
        double m_currentY;
        /// <summary>
        /// Widest container in the current forward column, added to the X cursor when the column is
        /// closed.
        /// </summary>
        double m_colMaxWidth;

        /// <summary>
        /// Y of the last backward-placed container; it starts at 0, moves up, and wraps to the
        /// bottom slot of the column on the left.
        /// </summary>
        double m_currentYBackward;
        double m_viewportHeight;
        double m_viewportWidth;

        bool m_nextIsGroupContainer;

        int m_currentPassGroupHeaderCount;
        int m_lastPassGroupHeaderCount;

        internal HorizontalWrapPositioning()
        {
        }

        internal override string DisplayName { get { return "Horizontal Wrap Positioning function"; } }

        internal override void PrepareLayoutPass( double partialOffset, Size itemContainerSize, Size groupContainerSize )
        {
            // The finished pass's header count is kept before the counter is zeroed, so
            // GetKnownGroupHeaderCount still has a full count while the new pass is only partly
            // done.
            this.m_lastPassGroupHeaderCount = this.m_currentPassGroupHeaderCount;
            this.m_currentPassGroupHeaderCount = 0;

            base.PrepareLayoutPass( partialOffset, itemContainerSize, groupContainerSize );
            this.m_currentY = 0;
            this.m_colMaxWidth = 0;
            this.m_currentYBackward = 0;

            // The base call leaves the cursors untouched, so both are moved back to the start
            // here; the first forward container then shifts them by the partial offset.
            this.IndexPositionTopBottom = this.StartOffsetIndex;
            this.IndexPositionBottomUp = this.StartOffsetIndex;
        }

        internal override void PlaceContainerForward( Size container, bool isGroupContainer, out Point containerPosition, out double containerProportion, out double containerProportionInViewport, out int layoutProgressionPercentage, out double rotateAngle )
        {
            var height = container.Height;
            var width = container.Width;

            if( isGroupContainer )
            {
                this.m_currentPassGroupHeaderCount++;

                if( this.m_viewportHeight > 0 )
                {
                    height = this.m_viewportHeight;
                }

                // To make sure the group header will be placed on the first  line of the viewport
                if( this.m_currentY > 0 )
                {
                    // Close the partly filled column by stepping past its widest container, so the
                    // header starts a new column at Y 0.
                    this.IndexPositionTopBottom += this.m_colMaxWidth;
                    this.m_colMaxWidth = 0;
                    this.m_currentY = 0;
                }
            }

            // Only the first container of the pass applies the partial scroll offset; for a header
            // the offset spans the header plus one item width. Example: a partial offset of 0.5
            // with items 100 wide puts the first item column at X -50.
            if( !this.m_firstContainerLayouted )
            {
                double offset;

                if( isGroupContainer )
                {
                    offset = this.m_cachedPartialOffset * ( width + this.m_cachedItemContainerSize.Width );  // 0 <= this.m_cachedPartialOffset < 1
                }
                else
                {
                    offset = this.m_cachedPartialOffset * width;  // 0 <= this.m_cachedPartialOffset < 1
                }

                this.m_currentY = 0;
                this.m_colMaxWidth = 0;
                this.m_firstContainerLayouted = true;
                this.IndexPositionTopBottom = this.StartOffsetIndex - offset;
                this.IndexPositionBottomUp = this.StartOffsetIndex - offset;
            }
            else if( !isGroupContainer && this.m_currentY + height > this.m_viewportHeight && this.m_currentY > 0 )
            {
                // Wrap when the item would run past the bottom and the column is not empty.
                // Example: with a viewport height of 300 and items 100 high, items go to Y 0, 100
                // and 200; the fourth would end at 400, so it opens a new column at Y 0. With an
                // unknown height of 0 each column holds one item, and an item taller than the
                // viewport still goes into an empty column.
                this.m_currentY = 0;
                this.IndexPositionTopBottom += this.m_colMaxWidth;
                this.m_colMaxWidth = 0;
            }

            containerPosition = new Point( this.IndexPositionTopBottom, this.m_currentY );
            this.m_currentY += height;
            this.m_colMaxWidth = Math.Max( this.m_colMaxWidth, width );

            if( isGroupContainer )
            {
                // A header always fills its column alone, so the column is closed right after it.
                this.IndexPositionTopBottom += this.m_colMaxWidth;

                this.m_colMaxWidth = 0;
                this.m_currentY = 0;
            }

            layoutProgressionPercentage = 100;
            rotateAngle = 0;

            containerProportionInViewport = this.GetContainerProportionInEffectiveViewport( container, containerPosition );
            containerProportion = width;
        }

        internal override void PlaceContainerBackward( Size container, bool isGroupContainer, out Point containerPosition, out double containerProportion, out double containerProportionInViewport, out int layoutProgressionPercentage, out double rotateAngle )
        {
            // Group container (non sticky headers) behavior is special. There is no wrapping
            // when scrolling backward, repetition is what is used
            var height = container.Height;
            var width = container.Width;

            if( isGroupContainer && this.m_viewportHeight > 0 )
            {
                height = this.m_viewportHeight;
            }

            // Move up by this container's height; dropping below the top, with Epsilon allowing
            // for rounding, means the current column is full.
            this.m_currentYBackward -= height;

            if( this.m_currentYBackward < -Epsilon )
            {
                var containerHeight = this.m_cachedItemContainerSize.Height;
                var itemInViewportCount = 1;

                if( this.m_viewportHeight > 0 && containerHeight > 0 )
                {
                    // Whole item slots per column, at least 1; when either size is unknown one
                    // slot is assumed.
                    itemInViewportCount = (int)Math.Floor( this.m_viewportHeight / containerHeight );
                    itemInViewportCount = Math.Max( 1, itemInViewportCount );
                }

                if( isGroupContainer )
                {
                    this.m_currentYBackward = 0;
                    this.IndexPositionBottomUp -= width;
                }
                else
                {
                    // Wrap to the bottom slot of the column on the left. Example: a viewport of
                    // 300 and items 100 high give 3 slots, so backward items go to Y 200, 100 and
                    // 0, then to Y 200 of the next column. The step left uses the cached item
                    // width, not this container's width.
                    this.m_currentYBackward = ( itemInViewportCount - 1 ) * containerHeight;
                    this.IndexPositionBottomUp -= this.m_cachedItemContainerSize.Width;
                }
            }

            containerPosition = new Point( this.IndexPositionBottomUp, this.m_currentYBackward );

            layoutProgressionPercentage = 100;
            rotateAngle = 0;

            containerProportionInViewport = this.GetContainerProportionInEffectiveViewport( container, containerPosition );
            containerProportion = width;
        }

        internal override double GetScrollOffsetDifferenceBetweenPositions( Point originalPosition, Point targetPosition, Size containerSize )
        {
            // Calculating on the X axis only for this function, since we 
            // don't expect Y changes on When positionning function.
            var deltaX = originalPosition.X - targetPosition.X;

            // The X difference is expressed in item columns, dividing by the cached item width,
            // else this container's width, else 1. Example: a delta of 250 with items 100 wide
            // gives 2.5.
            var divider = this.m_cachedItemContainerSize.Width > 0 ? this.m_cachedItemContainerSize.Width : containerSize.Width;
            if( divider <= 0 )
            {
                divider = 1;
            }

            return deltaX / divider;
        }

        internal override void UpdateEffectiveViewportSizeInPixels( Size newViewportSizeInPixels )
        {
            // The height drives wrapping and slot counts; the width drives CorrectViewportSize.
            this.m_viewportHeight = newViewportSizeInPixels.Height;
            this.m_viewportWidth = newViewportSizeInPixels.Width;

            this.EffectiveViewportStart = 0;
            this.EffectiveViewportEnd = newViewportSizeInPixels.Width;

            this.StartOffsetIndex = 0;

            // Containers are laid out half a viewport beyond each side; a width of 800 gives an
            // extended range of -400 to 1200.
            this.ExtendedViewportStart = -( newViewportSizeInPixels.Width * 0.5d );
            this.ExtendedViewportEnd = newViewportSizeInPixels.Width * 1.5d;

            this.ResetPositioningIndexes();
        }

        internal override void CorrectViewportSize( double itemsInViewport, ref Size viewport )
        {
            if( this.m_cachedItemContainerSize.Width > 0 )
            {
                // The viewport width becomes the number of whole item columns that fit, at least
                // 1; 800 pixels with items 150 wide gives 5.
                viewport.Width = Math.Max( 1, Math.Floor( this.m_viewportWidth / this.m_cachedItemContainerSize.Width ) );
                return;
            }

            // Just estimate for now, will fix when knowing the real container size
            var itemsInNextCol = this.GetItemsInNextCol( this.m_cachedItemContainerSize );
            // Without a known item width, columns are estimated from the item count; 17 items at 3
            // per column give 6.
            var approxNumCols = Math.Ceiling( itemsInViewport / itemsInNextCol );

            viewport.Width = Math.Max( 1, approxNumCols );

        }

        internal override Point PlaceStickyHeader( Point lastContainerOfTheGroupPosition, Size containerSize, out double angle )
        {
            angle = 0;
            var stickyHeaderPosition = new Point( 0, 0 );
            var containerItemWidth = this.m_cachedItemContainerSize.Width > 0 ? this.m_cachedItemContainerSize.Width : containerSize.Width;

            // The header stays at X 0 unless the group's last column ends before the header's
            // right edge; then it slides left so that its right edge meets that column's end.
            // Example: a header 120 wide with the last item at X -50 and 100 wide, ending at 50,
            // goes to X -70.
            if( lastContainerOfTheGroupPosition.X + containerItemWidth < containerSize.Width )
            {
                stickyHeaderPosition.X = lastContainerOfTheGroupPosition.X + containerItemWidth - containerSize.Width;
                stickyHeaderPosition.X = Math.Min( 0, stickyHeaderPosition.X );
            }

            return stickyHeaderPosition;
        }

        internal override double GetGroupHeaderProportion()
        {
            // With no item width yet, the header is treated as taking the whole proportion.
            if( this.m_cachedItemContainerSize.Width == 0 )
            {
                return 1;
            }
            //Current implementation uses this method during layout pass only. If that's changed, we need to
            //call a method before GetGroupHeaderProportion to store the correct size.
            return this.m_cachedGroupContainerSize.Width / ( this.m_cachedGroupContainerSize.Width + this.m_cachedItemContainerSize.Width );
        }

        internal override void PrepareForContainer( bool isGroupContainer )
        {
            this.m_nextIsGroupContainer = isGroupContainer;
        }

        internal override Size GetCorrectedContainerSize( Size containerSize, Size viewportSize )
        {
            // Group container should take all the height of the viewport
            if( this.m_nextIsGroupContainer && viewportSize.Height > 0 )
            {
                // Headers are stretched to the full viewport height; other containers are clamped
                // to it.
                return new Size( containerSize.Width, viewportSize.Height );
            }

            return new Size( containerSize.Width, Math.Min( viewportSize.Height, containerSize.Height ) );
        }

        internal int GetKnownGroupHeaderCount()
        {
            // The larger count covers a pass still in progress that has not yet reached headers
            // the previous pass saw.
            return Math.Max( this.m_lastPassGroupHeaderCount, this.m_currentPassGroupHeaderCount );
        }

        internal override double GetEffectiveSpaceAvailable()
        {
            // Free space to the right of the current column's right edge, never negative. Example:
            // an end of 800, a cursor at 600 and a column 150 wide give 50.
            return Math.Max( 0, this.EffectiveViewportEnd - ( this.IndexPositionTopBottom + this.m_colMaxWidth ) );
        }

        public int GetItemsInNextCol( Size containerSize )
        {
            var containerHeight = containerSize.Height;

            if( this.m_viewportHeight <= 0 || containerHeight <= 0 )
            {
                return 1;
            }

            // The 0.1 absorbs rounding, so a height of 299.95 with items 100 high yields 3 slots
            // rather than 2.
            var itemInViewportCount = (int)Math.Floor( ( this.m_viewportHeight + 0.1 ) / containerHeight );

            return Math.Max( 1, itemInViewportCount );
        }
    }
}
