/*
 * Places containers in a single vertical stack and reports how much of each falls inside the
 * effective viewport. UpdateEffectiveViewportSizeInPixels sets the viewport bounds and start, and
 * PrepareLayoutPass must run before each pass to cache the partial offset and sizes and clear the
 * first-container flag. The first forward placement of a pass seeds both running positions at the
 * start minus the partial-offset skip. Forward placement then grows downward through
 * IndexPositionTopBottom, and backward placement grows upward through IndexPositionBottomUp.
 */
using System;
using System.Windows;

namespace Xceed.Wpf.ListBox.PositioningFunction
{
  internal class VerticalPositioning : PositioningFunctionBase
  {
    /// <summary>
    /// Set by the first forward placement of a pass so the partial-offset skip is applied only
    /// once. PrepareLayoutPass clears it.
    /// </summary>
    protected bool m_firstContainerLayouted;
    /// <summary>
    /// Fraction of the first container's height that lies above the start, multiplied by a height
    /// to give the pixel skip.
    /// </summary>
    protected double m_cachedPartialOffset;
    protected Size m_cachedGroupContainerSize = new Size( 0, 0 );
    protected Size m_cachedItemContainerSize = new Size( 0, 0 );

    #region Constructor

    internal VerticalPositioning()
    {
    }

    #endregion // Constructor

    #region Properties

    internal override string DisplayName
    {
      get
      {
        return "Vertical Positioning function";
      }
    }

    internal override bool IsScrollOffsetDifferenceBetweenPositionsSupported
    {
      get
      {
        return true;
      }
    }

    #endregion

    internal override void PrepareLayoutPass( double partialOffset, Size itemContainerSize, Size groupContainerSize )
    {
      m_firstContainerLayouted = false;
      m_cachedPartialOffset = partialOffset;
      m_cachedItemContainerSize = itemContainerSize;
      m_cachedGroupContainerSize = groupContainerSize;
    }

    internal override void PlaceContainerForward( Size container, bool isGroupContainer, out Point containerPosition, out double containerProportion, out double containerProportionInViewport, out int layoutProgressionPercentage, out double rotateAngle )
    {
      var containerHeight = container.Height;

      if( !m_firstContainerLayouted )
      {
        double skip = 0;
        // A group header at the top carries one item container's height with it. Example: partial
        // offset 0.5 with a 20-pixel header and 30-pixel items gives a skip of 25.
        if( isGroupContainer )
        {
          // Account for the group partial offset.
          skip = m_cachedPartialOffset * ( container.Height + m_cachedItemContainerSize.Height );
        }
        else
        {
          // Example: partial offset 0.25 with a 40-pixel item skips 10 pixels.
          skip = m_cachedPartialOffset * container.Height;
        }

        // Both directions start from the same point, so backward containers end exactly where
        // forward ones begin.
        IndexPositionTopBottom = StartOffsetIndex - skip;
        IndexPositionBottomUp = StartOffsetIndex - skip;

        m_firstContainerLayouted = true;
      }

      layoutProgressionPercentage = 100;
      rotateAngle = 0;

      containerPosition = new Point();
      containerPosition.X = 0;
      containerPosition.Y = IndexPositionTopBottom;
      // The position advances after it is recorded, so the next container starts at this one's
      // bottom edge.
      IndexPositionTopBottom += containerHeight;

      containerProportionInViewport = GetContainerProportionInEffectiveViewport( container, containerPosition );
      containerProportion = containerHeight;
    }

    internal override void PlaceContainerBackward( Size container, bool isGroupContainer, out Point containerPosition, out double containerProportion, out double containerProportionInViewport, out int layoutProgressionPercentage, out double rotateAngle )
    {
      double containerHeight = container.Height;
      // The position drops before it is recorded, so this container's bottom meets the top of the
      // one placed before it in this direction.
      IndexPositionBottomUp -= containerHeight;

      layoutProgressionPercentage = 100;
      rotateAngle = 0;

      containerPosition = new Point();
      containerPosition.X = 0;
      containerPosition.Y = IndexPositionBottomUp;
      containerProportionInViewport = GetContainerProportionInEffectiveViewport( container, containerPosition );
      containerProportion = containerHeight;
    }

    internal override Point GetBringIntoViewPositionForContainer( Size groupHeaderContainerSize, Size itemContainerSize, Size viewportSize, bool forwardScrolling )
    {
      double yOffset = 0;
      // Scrolling backward puts the container just below a group header's height. Scrolling
      // forward puts its bottom at the viewport's bottom.
      if( !forwardScrolling )
      {
        yOffset = groupHeaderContainerSize.Height;
      }
      else
      {
        yOffset = viewportSize.Height - itemContainerSize.Height;
      }

      return new Point( 0, yOffset );
    }

    internal override double GetScrollOffsetDifferenceBetweenPositions( Point originalPosition, Point targetPosition, Size containerSize )
    {
      // The result is measured in container heights and is positive when the target is higher.
      // Example: from Y 300 to Y 100 with 50-pixel containers gives 4.
      return ( originalPosition.Y - targetPosition.Y ) / containerSize.Height;
    }

    internal override Rect GetCorrectedViewportVisibilityRect( Size stickyHeaderSize, Rect viewportVisibilityRect )
    {
      // The top moves below the sticky header and the height shrinks by the same amount, so the
      // bottom edge stays put.
      viewportVisibilityRect.Y += stickyHeaderSize.Height;
      viewportVisibilityRect.Height -= stickyHeaderSize.Height;
      return viewportVisibilityRect;
    }

    internal override void UpdateEffectiveViewportSizeInPixels( Size newViewportSizeInPixels )
    {
      EffectiveViewportStart = 0;
      EffectiveViewportEnd = newViewportSizeInPixels.Height;

      // This adds a quarter of the viewport height on each side. Example: a 400-pixel viewport
      // gives an extended range of -100 to 500.
      double extendedViewportPixels = ( newViewportSizeInPixels.Height * 1.5 - newViewportSizeInPixels.Height )
          / 2.0;
      ExtendedViewportStart = ( EffectiveViewportStart - extendedViewportPixels );
      ExtendedViewportEnd = ( EffectiveViewportEnd + extendedViewportPixels );

      StartOffsetIndex = EffectiveViewportStart;
      ResetPositioningIndexes();
    }

    internal override void CorrectViewportSize( double itemsInViewport, ref Size viewport )
    {
      // In this positioning the viewport height holds an item count, not pixels.
      viewport.Height = itemsInViewport;
    }

    internal override Point PlaceStickyHeader( Point lastContainerOfTheGroupPosition, Size containerSize, out double angle )
    {
      var returnValue = new Point( 0, 0 );

      angle = 0;

      returnValue.X = lastContainerOfTheGroupPosition.X;
      // The header's bottom is aligned with the bottom of the group's last item and then capped at
      // 0. It stays at the top until that item rises past it. Example: last item at Y -10, item
      // 30, header 40 gives -20.
      returnValue.Y = lastContainerOfTheGroupPosition.Y + m_cachedItemContainerSize.Height - containerSize.Height;
      returnValue.Y = Math.Min( 0, returnValue.Y );

      return returnValue;
    }

    internal override double GetGroupHeaderProportion()
    {
      return m_cachedGroupContainerSize.Height / ( m_cachedGroupContainerSize.Height + m_cachedItemContainerSize.Height );
    }

    internal override Size GetCorrectedContainerSize( Size containerSize, Size viewportSize )
    {
      // Width is clamped to the viewport width, and height is kept.
      return new Size( Math.Min( viewportSize.Width, containerSize.Width ), containerSize.Height );
    }

    /// <summary>
    /// Returns 0 for a container entirely above or below the effective viewport, the share of its
    /// height past the edge it crosses, or 1 otherwise. Example: a viewport from 0 to 400 and a
    /// 40-pixel container at Y -10 give 30 / 40 = 0.75.
    /// </summary>
    protected internal override double GetContainerProportionInEffectiveViewport( Size containerSize, Point containerPosition )
    {
      var containerHeight = containerSize.Height;
      var containerTop = containerPosition.Y;
      var containerBottom = containerPosition.Y + containerHeight;

      var position = new
      {
        TopAboveStart = containerTop < EffectiveViewportStart,
        BottomBelowStart = containerBottom < EffectiveViewportStart,
        TopBelowEnd = containerTop > EffectiveViewportEnd,
        BottomBelowEnd = containerBottom > EffectiveViewportEnd
      };

      if( position.TopAboveStart )
      {
        if( position.BottomBelowStart )
          return 0;
        else
          return ( containerBottom - EffectiveViewportStart ) / containerHeight;
      }
      else
      {
        if( position.BottomBelowEnd )
        {
          if( position.TopBelowEnd )
            return 0;
          else
            return ( EffectiveViewportEnd - containerTop ) / containerHeight;
        }
        else
          return 1;
      }
    }
  }
}
