using System;
using System.Windows;

namespace Xceed.Wpf.ListBox.PositioningFunction
{
    /// <summary>
    /// Lays every container out in a single row along X, with Y always 0. Each container advances
    /// the cursor by its own width. HorizontalWrapPositioning derives from this class and reuses
    /// the cached sizes and the first-container flag.
    /// </summary>
    class HorizontalPositioning : PositioningFunctionBase
    {
        /// <summary>
        /// Set by the first forward placement of a pass so the partial-offset shift is applied once
        /// only; PrepareLayoutPass clears it.
        /// </summary>
        protected bool m_firstContainerLayouted;
        protected Size m_cachedItemContainerSize = new Size( 0, 0 );
        protected Size m_cachedGroupContainerSize = new Size( 0, 0 );
        protected double m_cachedPartialOffset;

        internal HorizontalPositioning()
        {
        }

        internal override string DisplayName { get { return "Horizontal Positioning function"; } }

        internal override bool IsScrollOffsetDifferenceBetweenPositionsSupported { get { return true; } }

        /// <summary>
        /// Must run before each pass: it rearms the first-container shift and caches the sizes read
        /// by GetGroupHeaderProportion and PlaceStickyHeader.
        /// </summary>
        internal override void PrepareLayoutPass( double partialOffset, Size itemContainerSize, Size groupContainerSize )
        {
            this.m_firstContainerLayouted = false;
            this.m_cachedPartialOffset = partialOffset;
            this.m_cachedItemContainerSize = itemContainerSize;
            this.m_cachedGroupContainerSize = groupContainerSize;
        }

        internal override void PlaceContainerForward( Size container, bool isGroupContainer, out Point containerPosition, out double containerProportion, out double containerProportionInViewport, out int layoutProgressionPercentage, out double rotateAngle )
        {
            var width = container.Width;
            if( !this.m_firstContainerLayouted )
            {
                double offset = 0d;
                // The group container header is always as width solely, ignoring the potential heigth
                // set by the CardPanel... To take that into consideration on top-down algorithm, we need 
                // to sum up the size of the group to offset it correctly
                if( !isGroupContainer )
                {
                    // Offset in pixel of the next element to show from the original position
                    offset = m_cachedPartialOffset * container.Width;  // 0 <= this.m_cachedPartialOffset < 1
                }
                else
                {
                    // A leading group header is shifted by a fraction of header plus one item
                    // width, so the header and first item scroll as one unit. Example: offset 0.5,
                    // header 40, item 100 gives 70 px.
                    offset = this.m_cachedPartialOffset * ( width + this.m_cachedItemContainerSize.Width );  // 0 <= this.m_cachedPartialOffset < 1
                }

                // Both cursors start from the same shifted point, so backward placement continues
                // leftward from where forward placement began.
                this.IndexPositionTopBottom = this.StartOffsetIndex - offset;
                this.IndexPositionBottomUp = this.StartOffsetIndex - offset;
                this.m_firstContainerLayouted = true;
            }

            rotateAngle = 0;
            layoutProgressionPercentage = 100;
            containerPosition = new Point();

            containerPosition.X = this.IndexPositionTopBottom;
            containerPosition.Y = 0;
            // Advance after recording the position, so the next container starts at this one's
            // right edge.
            this.IndexPositionTopBottom += container.Width;

            containerProportionInViewport = this.GetContainerProportionInEffectiveViewport( container, containerPosition );
            containerProportion = width;
        }

        internal override void PlaceContainerBackward( Size container, bool isGroupContainer, out Point containerPosition, out double containerProportion, out double containerProportionInViewport, out int layoutProgressionPercentage, out double rotateAngle )
        {
            var width = container.Width;
            // The cursor moves before the position is taken, so this container's right edge meets
            // the previous left edge.
            this.IndexPositionBottomUp -= container.Width;

            rotateAngle = 0;
            layoutProgressionPercentage = 100;
            containerPosition = new Point();

            containerPosition.X = this.IndexPositionBottomUp;
            containerPosition.Y = 0;

            containerProportionInViewport = this.GetContainerProportionInEffectiveViewport( container, containerPosition );
            containerProportion = width;
        }

        internal override Point GetBringIntoViewPositionForContainer( Size groupHeaderContainerSize, Size itemContainerSize, Size viewportSize, bool forwardScrolling )
        {
            double xPosition = 0d;

            if( !forwardScrolling )
            {
                // Scrolling backward. The element position will be
                // at the left edge of the viewport.
                xPosition = groupHeaderContainerSize.Width; // Placed just after the potential group header
            }
            else
            {
                // Scrolling forward. The element position will be placed at the right
                // edge of the viewport
                xPosition = viewportSize.Width - itemContainerSize.Width;
            }

            return new Point( xPosition, 0d );
        }

        internal override double GetScrollOffsetDifferenceBetweenPositions( Point originalPosition, Point targetPosition, Size containerSize )
        {
            // Calculating on the X axis only for this function, since we 
            // don't expect Y changes on When positionning function.
            return ( originalPosition.X - targetPosition.X ) / containerSize.Width;
        }

        internal override Rect GetCorrectedViewportVisibilityRect( Size stickyHeaderSize, Rect viewportVisibilityRect )
        {
            // The visible area starts after the sticky header and loses the same amount of width.
            viewportVisibilityRect.X += stickyHeaderSize.Width;
            viewportVisibilityRect.Width -= stickyHeaderSize.Width;

            return viewportVisibilityRect;
        }

        internal override void UpdateEffectiveViewportSizeInPixels( Size newViewportSizeInPixels )
        {
            this.EffectiveViewportStart = 0;
            this.EffectiveViewportEnd = newViewportSizeInPixels.Width;

            // The extended range is 20% wider than the viewport, split evenly between both sides.
            // Example: width 1000 gives 100 px on each side, so -100 to 1100.
            double viewportExtendedSize = ( newViewportSizeInPixels.Width * 1.2 - newViewportSizeInPixels.Width ) / 2;
            this.ExtendedViewportStart = this.EffectiveViewportStart - viewportExtendedSize;
            this.ExtendedViewportEnd = this.EffectiveViewportEnd + viewportExtendedSize;

            this.StartOffsetIndex = this.EffectiveViewportStart;
            // Must follow the StartOffsetIndex assignment so both cursors restart at the new
            // viewport start.
            this.ResetPositioningIndexes();
        }

        internal override void CorrectViewportSize( double itemsInViewport, ref Size viewport )
        {
            // Width becomes a count of items, not pixels.
            viewport.Width = itemsInViewport;
        }

        internal override Point PlaceStickyHeader( Point lastContainerOfTheGroupPosition, Size containerSize, out double angle )
        {
            var stickyHeaderPosition = new Point();
            angle = 0;

            stickyHeaderPosition.Y = lastContainerOfTheGroupPosition.Y;
            stickyHeaderPosition.X = lastContainerOfTheGroupPosition.X + m_cachedItemContainerSize.Width - containerSize.Width;
            // The header's right edge follows the right edge of the group's last item, clamped to
            // at most 0. It is therefore only pushed left as the group scrolls out. Example: last
            // item at X 50, item 100, header 200 gives -50.
            stickyHeaderPosition.X = Math.Min( 0, stickyHeaderPosition.X );

            return stickyHeaderPosition;
        }

        /// <summary>
        /// Header width over header plus one item width, using the sizes cached by
        /// PrepareLayoutPass. Example: 40 and 160 gives 0.2.
        /// </summary>
        internal override double GetGroupHeaderProportion()
        {
            //Current implementation uses this method during layout pass only. If that's changed, we need to
            //call a method before GetGroupHeaderProportion to store the correct size.
            return this.m_cachedGroupContainerSize.Width / ( this.m_cachedGroupContainerSize.Width + this.m_cachedItemContainerSize.Width );
        }

        internal override Size GetCorrectedContainerSize( Size containerSize, Size viewportSize )
        {
            // Height is capped at the viewport height; width is unchanged.
            return new Size( containerSize.Width, Math.Min( viewportSize.Height, containerSize.Height ) );
        }

        /// <summary>
        /// Returns the fraction, 0 to 1, of the container's width inside the effective range.
        /// Example: range 0 to 1000, container at 950 with width 100 gives 0.5.
        /// </summary>
        internal protected override double GetContainerProportionInEffectiveViewport( Size containerSize, Point containerPosition )
        {
            // Display effective container proportion
            double size = containerSize.Width;
            double position = containerPosition.X;
            double positionWithSize = containerPosition.X + size;

            // Case 1: The container is begining to be layout out of the effective viewport
            if( ( position < this.EffectiveViewportStart ) )
            {
                // Case 1.1: If the containers ends is not on effective viewport, return 0% proportion container
                if( positionWithSize < this.EffectiveViewportStart )
                    return 0.0;

                // Case 1.2: If it ends on the effective viewport, calculate the portion displayed on the effective viewport
                return ( ( positionWithSize - this.EffectiveViewportStart ) / size );
            }

            // Case 2: The container is entirety displayed in the effective viewport
            else if( positionWithSize < this.EffectiveViewportEnd )
            {
                // A container ending exactly at EffectiveViewportEnd falls through to case 3,
                // where it still gets 1.0.
                return 1.0;
            }
            // Case 3: The container ends is layout out of the effective viewport
            else
            {
                // Case 3.1: If the container is begining after effective viewport, return 0% proportion container
                if( position > this.EffectiveViewportEnd )
                    return 0.0;

                //Case 3.2: If the container begins in the effective viewport, calculate the portion displayed on the effective viewport
                return ( ( this.EffectiveViewportEnd - position ) / size );
            }
        }
    }
}
