/*
 * Positions containers along a path given as flattened points, by turning a one-dimensional layout
 * cursor into a distance along the path and then into a point and, optionally, a tangent angle.
 * Setting the cached viewport size raises PropertyChanged, which this object handles itself by
 * rebuilding the fitting matrix and the path's total length. That length then sets the effective
 * and extended ranges the cursors move through. PrepareLayoutPass must run before each pass, since
 * the first forward placement applies the partial scroll offset and the start offset.
 * Bring-into-view, scroll-difference and group-header-proportion queries throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Xceed.Wpf.ListBox.PositioningFunction
{
    class PathPositioning : PositioningFunctionBase
    {
        Size m_viewportCachedSize = Size.Empty;
        /// <summary>
        /// Bounds of the path in its own coordinates, used to scale and translate it into the
        /// viewport.
        /// </summary>
        Rect m_pathBound = new Rect( new Point( 0, 0 ), Size.Empty );
        Thickness m_padding;
        /// <summary>
        /// Path points in path coordinates; each lookup maps them through m_fittingMatrix into
        /// viewport coordinates.
        /// </summary>
        List<Point> m_pointsOnFlattenedPath;
        /// <summary>
        /// Length of the fitted path in viewport pixels; the whole extended range maps onto it.
        /// </summary>
        double m_pathTotalLength;
        /// <summary>
        /// Null until UpdateComputedPath first runs.
        /// </summary>
        MatrixTransform m_fittingMatrix;
        Size m_cachedItemContainerSize = new Size( 0, 0 );
        bool m_firstContainerLayouted;
        double m_cachedPartialOffset;

        internal PathPositioning( List<Point> pointsOnFlattenedPath, Rect pathBounds, Thickness padding, Stretch stretch, ContainerOrientation containerOrientation, double containerPadding, double startOffset )
        {
            this.Stretch = stretch;
            this.ContainerOrientation = containerOrientation;
            this.ContainerPadding = containerPadding;
            this.StartOffset = startOffset;

            // From here on, a change of the cached viewport size rebuilds the path; the
            // assignments above and direct field writes raise nothing.
            this.PropertyChanged += this.OnPropertyChanged;

            this.m_padding = padding;
            this.m_pointsOnFlattenedPath = pointsOnFlattenedPath;
            this.m_pathBound = pathBounds;
        }

        internal override string DisplayName { get { return "Path Positioning function"; } }

        // Related to the viewport with which transformation need to be calculated
        internal Thickness Padding
        {
            get
            {
                return this.m_padding;
            }
            set
            {
                // Only a real change notifies, and the handler rebuilds only for
                // "ViewportCachedSize", so a new padding takes effect at the next rebuild.
                if( this.m_padding != value )
                {
                    this.m_padding = value;

                    this.NotifyPropertyChanged( "Padding" );
                }
            }
        }

        internal double ContainerPadding { get; private set; }

        /// <summary>
        /// Setting Stretch alone rebuilds nothing; GetFittingMatrix reads it at the next rebuild.
        /// </summary>
        internal Stretch Stretch { get; set; }

        internal ContainerOrientation ContainerOrientation { get; private set; }

        /// <summary>
        /// Fraction of the effective viewport length by which the first container is pushed along
        /// the path.
        /// </summary>
        public double StartOffset { get; private set; }

        // Property that cached the size with which viewport transformation has been calculated
        Size ViewportCahcedSize
        {
            get
            {
                return this.m_viewportCachedSize;
            }
            set
            {
                // The notification triggers UpdateComputedPath through OnPropertyChanged, so
                // assigning the same size again recomputes nothing.
                if( this.m_viewportCachedSize != value )
                {
                    this.m_viewportCachedSize = value;

                    this.NotifyPropertyChanged( "ViewportCachedSize" );
                }
            }
        }

        internal override void PrepareLayoutPass( double partialOffset, Size itemContainerSize, Size groupContainerSize )
        {
            this.m_firstContainerLayouted = false;
            this.m_cachedPartialOffset = partialOffset;
            this.m_cachedItemContainerSize = itemContainerSize;
        }

        internal override void PlaceContainerForward( Size container, bool isGroupContainer, out Point containerPosition, out double containerProportion, out double containerProportionInViewport, out int layoutProgressionPercentage, out double rotateAngle )
        {
            containerProportionInViewport = 1;
            containerPosition = new Point();
            rotateAngle = 0;

            // Each container occupies its width plus ContainerPadding along the path.
            double containerLenthWithPadding = container.Width + this.ContainerPadding;

            if( !this.m_firstContainerLayouted )
            {
                double offset = 0d;

                if( !isGroupContainer )
                {
                    // Example: a partial offset of 0.25, a width of 80 and a padding of 20 move
                    // the first container 25 pixels back.
                    offset = this.m_cachedPartialOffset * containerLenthWithPadding; // 0 <= this.m_cachedPartialOffset < 1 -- reprensent the percentage of the container to offset
                }
                else
                {
                    // A header's offset spans the header, one item and both paddings.
                    offset = this.m_cachedPartialOffset * ( containerLenthWithPadding + this.m_cachedItemContainerSize.Width + this.ContainerPadding ); // 0 <= this.m_cachedPartialOffset < 1 -- reprensent the percentage of the container to offset
                }

                // Example: a StartOffset of 0.5 with an effective length of 600 shifts the start
                // by 300 pixels.
                double startOffsetPxOffset = this.StartOffset * ( this.EffectiveViewportEnd - this.EffectiveViewportStart );
                this.IndexPositionTopBottom = startOffsetPxOffset + this.StartOffsetIndex - offset;
                this.IndexPositionBottomUp = startOffsetPxOffset + this.StartOffsetIndex - offset;

                this.m_firstContainerLayouted = true;
            }

            // The cursor is measured from the effective start, while distances are measured from
            // the path's first point, which sits at ExtendedViewportStart. With
            // ExtendedViewportStart at -150, cursor 0 maps to 150 pixels along the path.
            double distanceFromPathBeginning = this.IndexPositionTopBottom - this.ExtendedViewportStart;
            this.GetPositionForDistance( distanceFromPathBeginning, this.m_fittingMatrix, out containerPosition, out rotateAngle );

            // Example: 450 pixels along a 900 pixel path reports 50.
            layoutProgressionPercentage = (int)( ( distanceFromPathBeginning / this.m_pathTotalLength ) * 100 );

            // Visibility is tested on the cursor axis, not on the 2-D point, so the curve of the
            // path does not affect it.
            containerProportionInViewport = this.GetContainerProportionInEffectiveViewport( container, new Point( this.IndexPositionTopBottom, 0 ) );
            containerProportion = containerLenthWithPadding;

            // That's the next container position minus padding
            this.IndexPositionTopBottom += container.Width + this.ContainerPadding;
        }

        internal override void PlaceContainerBackward( Size container, bool isGroupContainer, out Point containerPosition, out double containerProportion, out double containerProportionInViewport, out int layoutProgressionPercentage, out double rotateAngle )
        {
            containerProportionInViewport = 1;
            containerPosition = new Point();
            rotateAngle = 0;

            // Backward placement steps first and then places, so the container ends where the
            // previous backward one began.
            this.IndexPositionBottomUp -= container.Width + this.ContainerPadding;

            double distanceFromPathBeginning = this.IndexPositionBottomUp - this.ExtendedViewportStart;
            this.GetPositionForDistance( distanceFromPathBeginning, this.m_fittingMatrix, out containerPosition, out rotateAngle );

            layoutProgressionPercentage = (int)( ( distanceFromPathBeginning / this.m_pathTotalLength ) * 100 );

            containerProportionInViewport = this.GetContainerProportionInEffectiveViewport( container, new Point( this.IndexPositionBottomUp, 0 ) );
            containerProportion = container.Width + this.ContainerPadding;
        }

        internal override Point GetBringIntoViewPositionForContainer( Size groupHeaderContainerSize, Size itemContainerSize, Size viewportSize, bool forwardScrolling )
        {
            throw new NotSupportedException( "This method shoudn't be call for the path positionning" );
        }

        internal override double GetScrollOffsetDifferenceBetweenPositions( Point originalPosition, Point targetPosition, Size containerSize )
        {
            throw new NotSupportedException( "This method shoudn't be call for the path positionning" );
        }

        internal override Rect GetCorrectedViewportVisibilityRect( Size stickyHeaderSize, Rect viewportVisibilityRect )
        {
            return viewportVisibilityRect;
        }

        internal override void UpdateEffectiveViewportSizeInPixels( Size newViewportSizeInPixels )
        {
            // A changed size rebuilds the fitting matrix through OnPropertyChanged.
            this.ViewportCahcedSize = newViewportSizeInPixels;

            // Covers an unchanged size when nothing has been computed yet, such as a first size
            // equal to the initial Size.Empty.
            if( this.m_fittingMatrix == null )
            {
                this.UpdateComputedPath();
            }

            // Two thirds of the path form the effective viewport and the rest is split evenly
            // before and after it. Example: a 900 pixel path gives an effective range of 0 to 600
            // and an extended range of -150 to 750.
            double effectiveViewport = this.m_pathTotalLength / 1.5;
            double viewPortExtendedSize = ( this.m_pathTotalLength - effectiveViewport ) / 2;

            this.EffectiveViewportStart = 0;
            this.EffectiveViewportEnd = effectiveViewport;

            this.ExtendedViewportStart = this.EffectiveViewportStart - viewPortExtendedSize;
            this.ExtendedViewportEnd = this.EffectiveViewportEnd + viewPortExtendedSize;

            this.StartOffsetIndex = this.EffectiveViewportStart;

            this.ResetPositioningIndexes();
        }

        internal override void CorrectViewportSize( double itemsInViewport, ref Size viewportSize )
        {
            // We'll fix height to one, no cards in heigth on that layout
            viewportSize.Height = 1;
        }

        internal override Point PlaceStickyHeader( Point lastContainerOfTheGroupPosition, Size containerSize, out double angle )
        {
            Point stickyPosition;
            // The header is pinned at the path point matching the effective start, whatever the
            // last container position is; with the numbers above that is 150 pixels along the
            // path.
            double distanceFromPathBeginning = this.EffectiveViewportStart - this.ExtendedViewportStart;

            this.GetPositionForDistance( distanceFromPathBeginning, this.m_fittingMatrix, out stickyPosition, out angle );

            return stickyPosition;
        }

        internal protected override double GetContainerProportionInEffectiveViewport( Size containerSize, Point containerPosition )
        {
            // Display effective container proportion
            double size = containerSize.Width + this.ContainerPadding;
            // ContainerPadding counts as part of the container. Example: with an effective start
            // of 0, a container 80 wide with a padding of 20 at -30 is 70 / 100 = 0.7 visible.
            double position = containerPosition.X;
            double positionWithSize = containerPosition.X + size;

            // Case 1: The container is begining to be layout out of the effective viewport
            if( position < this.EffectiveViewportStart )
            {
                // Case 1.1: If the containers ends is not on effective viewport, return 0% proportion container
                if( positionWithSize < this.EffectiveViewportStart )
                    return 0.0;

                // Case 1.2: If it ends on the effective viewport, calculate the portion displayed on the effective viewport
                return ( ( positionWithSize - this.EffectiveViewportStart ) / size );
            }

            // Case 2: The container is entirety displayed in the effective viewport
            else if( positionWithSize < this.EffectiveViewportEnd )
                return 1.0;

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

        internal override double GetGroupHeaderProportion()
        {
            throw new NotSupportedException( "This method shoudn't be call for the path positionning" );
        }

        internal override Size GetCorrectedContainerSize( Size containerSize, Size viewportSize )
        {
            return new Size( containerSize.Width, containerSize.Height );
        }

        private void OnPropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
        {
            if( e.PropertyName == "ViewportCachedSize" )
            {
                this.UpdateComputedPath();
            }
        }

        double GetPathTotalLength( MatrixTransform fitToViewport )
        {
            // Sums segment lengths after fitting; consecutive duplicate points add nothing, and a
            // single point gives 0.
            var previous = fitToViewport.Transform( this.m_pointsOnFlattenedPath[ 0 ] );
            int pathPointsCount = this.m_pointsOnFlattenedPath.Count;
            var current = previous;

            double totalLength = 0d;

            if( pathPointsCount >= 2 )
            {
                //Loop through all the points of the flattened path
                for( int i = 1; i < pathPointsCount; i++ )
                {
                    Point nextPoint = fitToViewport.Transform( this.m_pointsOnFlattenedPath[ i ] );

                    if( nextPoint == current )
                    {
                        current = nextPoint;
                        continue;
                    }

                    //Calculate preceding length
                    double chordLength = Math.Sqrt( Math.Pow( nextPoint.Y - current.Y, 2 ) + Math.Pow( nextPoint.X - current.X, 2 ) );
                    totalLength += chordLength;
                    current = nextPoint;
                }
            }
            return totalLength;
        }

        bool GetPositionForDistance( double targetDistanceFromPathBeginning, MatrixTransform fitToViewport, out Point position, out double angle )
        {
            //Variables
            bool positionFound = false;

            //Initialize variables
            double totalLengthViewPortCoordinates = 0d;
            double distanceFromCoordinateRef = 0d;

            // Linear walk over segments: totalLengthViewPortCoordinates is the length before the
            // current segment, and distanceFromCoordinateRef is the length up to its end.
            var viewportPreviousPoint = fitToViewport.Transform( this.m_pointsOnFlattenedPath[ 0 ] );
            int pathPointsCount = this.m_pointsOnFlattenedPath.Count;
            var viewportCurrentPoint = viewportPreviousPoint;

            position = PositioningFunctionBase.InvalidPosition;
            angle = 0;

            // With fewer than two points there is no segment, so InvalidPosition and false are
            // returned.
            if( pathPointsCount < 2 )
            {
                return positionFound;
            }

            //Loop through all the points of the flattened path
            for( int i = 1; i < pathPointsCount; i++ )
            {
                var viewportNextPoint = fitToViewport.Transform( this.m_pointsOnFlattenedPath[ i ] );

                // Path may have contain 2 point at the same position,
                // it is allow, but in our case, it is not usefull.
                if( viewportNextPoint == viewportCurrentPoint )
                {
                    // Skipping zero-length segments keeps chordLength from being 0 in the percent
                    // division below.
                    viewportCurrentPoint = viewportNextPoint;
                    continue;
                }

                //Calculate preceding length
                double chordLength = Math.Sqrt( Math.Pow( viewportNextPoint.Y - viewportCurrentPoint.Y, 2 ) + Math.Pow( viewportNextPoint.X - viewportCurrentPoint.X, 2 ) );
                distanceFromCoordinateRef += chordLength;

                //Check if we already have reached the target distance path length. If we have, calculate target position
                if( distanceFromCoordinateRef >= targetDistanceFromPathBeginning )
                {
                    // The first segment that reaches the target is interpolated linearly. A
                    // negative target is met by the first segment and yields a point before its
                    // start; a target beyond the total length leaves InvalidPosition and returns
                    // false.
                    double pathDistanceToTargetPoint = targetDistanceFromPathBeginning - totalLengthViewPortCoordinates;

                    double adj = viewportNextPoint.X - viewportCurrentPoint.X;
                    double opp = viewportNextPoint.Y - viewportCurrentPoint.Y;
                    // With adj at 0 the slope is infinite and Atan gives plus or minus pi / 2, a
                    // vertical direction.
                    double slope = ( opp / adj );
                    double theta = Math.Atan( slope );
                    double percent = ( pathDistanceToTargetPoint / chordLength );
                    double deltaX = percent * adj;
                    double deltaY = percent * opp;

                    position = new Point( viewportCurrentPoint.X + deltaX, viewportCurrentPoint.Y + deltaY );

                    if( this.ContainerOrientation == ContainerOrientation.OrientOnPath )
                    {
                        // Atan only spans -90 to 90 degrees, so segments pointing left get 180
                        // degrees added. Example: a segment going straight left gives 180, and one
                        // going right and down on screen at equal steps gives 45. Without
                        // OrientOnPath the angle stays 0.
                        if( ( adj >= 0 ) && ( opp >= 0 ) )
                        {
                            angle = ( 180 * theta ) / ( Math.PI );
                        }
                        else if( ( adj < 0 ) && ( opp >= 0 ) )
                        {
                            angle = ( 180 * ( ( Math.PI ) + theta ) ) / ( Math.PI );
                        }
                        else if( ( adj < 0 ) && ( opp < 0 ) )
                        {
                            angle = ( 180 * ( ( Math.PI ) + theta ) ) / ( Math.PI );
                        }
                        else if( ( adj >= 0 ) && ( opp < 0 ) )
                        {
                            angle = ( 180 * theta ) / ( Math.PI );
                        }
                    }

                    positionFound = true;
                    break;
                }

                //Otherwise go to next point
                totalLengthViewPortCoordinates += chordLength;
                viewportCurrentPoint = viewportNextPoint;
            }

            return positionFound;
        }

        MatrixTransform GetFittingMatrix( Size viewport, Stretch stretch )
        {
            double xScaleFactor = 1d;
            double yScaleFactor = 1d;
            double ypos = 0;
            double xpos = 0;
            double xtmppos = this.m_padding.Left;
            double ytmppos = this.m_padding.Top;

            // Fill scales each axis on its own, Uniform uses the smaller factor for both and
            // centres the path on the other axis, and UniformToFill uses the larger factor.
            // Padding is taken off the viewport before scaling.
            if( ( stretch == Stretch.Fill ) || ( stretch == Stretch.Uniform ) || ( stretch == Stretch.UniformToFill ) )
            {
                xScaleFactor = ( viewport.Width - ( this.m_padding.Left + this.m_padding.Right ) ) / this.m_pathBound.Width;
                yScaleFactor = ( viewport.Height - ( this.m_padding.Top + this.m_padding.Bottom ) ) / this.m_pathBound.Height;

                if( stretch == Stretch.Fill )
                {
                    xtmppos = this.m_padding.Left - ( this.m_pathBound.X * xScaleFactor );
                    ytmppos = this.m_padding.Top - ( this.m_pathBound.Y * yScaleFactor );
                }
                else if( stretch == Stretch.Uniform )
                {
                    // Example: a 400 by 300 viewport, no padding and a 100 by 50 path at the
                    // origin give factors 4 and 6; Uniform keeps 4 and centres vertically by (300
                    // - 200) / 2 = 50.
                    if( xScaleFactor < yScaleFactor )
                    {
                        yScaleFactor = xScaleFactor;
                        ypos = ( viewport.Height - ( this.m_padding.Top + this.m_padding.Bottom ) - ( this.m_pathBound.Height * yScaleFactor ) ) / 2;
                        xtmppos = this.m_padding.Left - ( this.m_pathBound.X * xScaleFactor );
                        ytmppos = this.m_padding.Top + ypos - ( this.m_pathBound.Y * yScaleFactor );
                    }
                    else
                    {
                        xScaleFactor = yScaleFactor;
                        xpos = ( viewport.Width - ( this.m_padding.Left + this.m_padding.Right ) - ( this.m_pathBound.Width * xScaleFactor ) ) / 2;
                        xtmppos = this.m_padding.Left + xpos - ( this.m_pathBound.X * xScaleFactor );
                        ytmppos = this.m_padding.Top - ( this.m_pathBound.Y * yScaleFactor );
                    }
                }
                else if( stretch == Stretch.UniformToFill )
                {
                    // With the same numbers UniformToFill uses 6 for both, so the path runs past
                    // the width.
                    if( xScaleFactor < yScaleFactor )
                    {
                        xScaleFactor = yScaleFactor;
                        xtmppos = this.m_padding.Left - ( this.m_pathBound.X * xScaleFactor );
                        ytmppos = this.m_padding.Top - ( this.m_pathBound.Y * yScaleFactor );
                    }
                    else
                    {
                        yScaleFactor = xScaleFactor;
                        xtmppos = this.m_padding.Left - ( this.m_pathBound.X * xScaleFactor );
                        ytmppos = this.m_padding.Top - ( this.m_pathBound.Y * yScaleFactor );
                    }
                }
            }
            else
            {
                // Any other stretch value keeps a scale of 1 and adds the bounds' offset to the
                // padding.
                xtmppos = this.m_padding.Left + ( this.m_pathBound.X * xScaleFactor );
                ytmppos = this.m_padding.Top + ( this.m_pathBound.Y * yScaleFactor );
            }

            // Scale goes on the diagonal and translation in the last two arguments, with no
            // rotation or shear.
            var transformationMatrix = new Matrix( xScaleFactor, 0.0d, 0.0d, yScaleFactor, xtmppos, ytmppos );
            var fitToViewport = new MatrixTransform
            {
                Matrix = transformationMatrix
            };

            return fitToViewport;
        }

        void UpdateComputedPath()
        {
            // The length depends on the matrix, so it is computed after it.
            this.m_fittingMatrix = this.GetFittingMatrix( this.m_viewportCachedSize, this.Stretch );
            this.m_pathTotalLength = this.GetPathTotalLength( this.m_fittingMatrix );
        }
    }
}
