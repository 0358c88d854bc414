/*
 * Defines the contract each positioning function follows: a one-dimensional layout axis with an
 * effective viewport, a wider extended viewport and two cursors. The forward cursor moves up from
 * StartOffsetIndex and the backward cursor moves down from it, and IsLayoutFilled reports when
 * either has passed the extended range. Subclasses set the ranges in
 * UpdateEffectiveViewportSizeInPixels and move the cursors in PlaceContainerForward and
 * PlaceContainerBackward.
 */
using System.ComponentModel;
using System.Windows;

namespace Xceed.Wpf.ListBox.PositioningFunction
{
    internal abstract class PositioningFunctionBase : INotifyPropertyChanged
    {
        protected double EffectiveViewportEnd { get; set; }

        protected double ExtendedViewportStart { get; set; }

        protected double ExtendedViewportEnd { get; set; }

        /// <summary>
        /// Start of the next forward container.
        /// </summary>
        protected double IndexPositionTopBottom { get; set; }

        /// <summary>
        /// Start of the last backward-placed container.
        /// </summary>
        protected double IndexPositionBottomUp { get; set; }

        protected double StartOffsetIndex { get; set; }

        /// <summary>
        /// Sentinel point returned when a path lookup finds no position.
        /// </summary>
        internal static Point InvalidPosition = new Point( -999, -999 );

        internal abstract string DisplayName { get; }

        internal abstract void PrepareLayoutPass( double partialOffset, Size itemContainerSize, Size groupContainerSize );

        internal virtual void PrepareForContainer( bool isGroupContainer )
        {
        }

        internal abstract void UpdateEffectiveViewportSizeInPixels( Size newViewportSizeInPixels );

        protected internal double EffectiveViewportStart { get; set; }

        internal abstract void PlaceContainerForward( Size container, bool isGroupContainer, out Point containerPosition, out double containerProportion, out double containerProportionInViewport, out int layoutProgressionPercentage, out double rotateAngle );

        internal abstract void PlaceContainerBackward( Size container, bool isGroupContainer, out Point containerPosition, out double containerProportion, out double containerProportionInViewport, out int layoutProgressionPercentage, out double rotateAngle );

        internal abstract Point GetBringIntoViewPositionForContainer( Size groupHeaderContainerSize, Size itemContainerSize, Size viewportSize, bool forwardScrolling );

        internal abstract double GetScrollOffsetDifferenceBetweenPositions( Point originalPosition, Point targetPosition, Size containerSize );

        internal virtual bool IsScrollOffsetDifferenceBetweenPositionsSupported { get { return false; } }

        internal abstract Rect GetCorrectedViewportVisibilityRect( Size groupHeaderSize, Rect viewportVisibilityRect );

        protected internal void ResetPositioningIndexes()
        {
            this.IndexPositionBottomUp = this.StartOffsetIndex;
            this.IndexPositionTopBottom = this.StartOffsetIndex;
        }

        internal bool IsLayoutFilled( bool forward )
        {
            if( forward )
            {
                // Example: with ExtendedViewportEnd at 750, this reports filled only once the
                // cursor is strictly past 750; at exactly 750 it is not yet filled.
                return this.IndexPositionTopBottom > this.ExtendedViewportEnd;
            }
            return this.IndexPositionBottomUp < this.ExtendedViewportStart;
        }

        internal abstract void CorrectViewportSize( double itemsInViewport, ref Size viewport );

        internal abstract Point PlaceStickyHeader( Point lastContainerOfTheGroupPosition, Size containerSize, out double angle );

        internal virtual double GetEffectiveSpaceAvailable()
        {
            // Room left between the forward cursor and the effective end; negative once the cursor
            // is past it.
            return this.EffectiveViewportEnd - this.IndexPositionTopBottom;
        }

        internal abstract double GetGroupHeaderProportion();

        internal abstract Size GetCorrectedContainerSize( Size containerSize, Size viewportSize );

        protected internal abstract double GetContainerProportionInEffectiveViewport( Size containerSize, Point containerPosition );

        public event PropertyChangedEventHandler PropertyChanged;

        internal virtual void NotifyPropertyChanged( string propertyName )
        {
            // Reading the delegate once makes the null check and the call use the same value.
            var handler = PropertyChanged;

            if( handler != null )
            {
                handler( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }
    }
}
