/*
 * Lays containers out left to right in rows that wrap at the viewport width, building on the
 * vertical stack. Group headers are widened to the full viewport width, so each fills a row of its
 * own. Forward placement tracks an x cursor and the tallest container in the current row, and
 * drops by that height when the next container does not fit. Backward placement walks right to
 * left from a row's last item slot and climbs one item height per row.
 * UpdateEffectiveViewportSizeInPixels supplies the width and height that wrapping and row counts
 * depend on.
 */
using System;
using System.Windows;

namespace Xceed.Wpf.ListBox.PositioningFunction
{
  internal class VerticalWrapPositioning : VerticalPositioning
  {
    /// <summary>
    /// Left edge of the next forward container in the current row.
    /// </summary>
    private double m_currentX;
    /// <summary>
    /// Tallest container so far in the current forward row. It is added to the y position when the
    /// row wraps.
    /// </summary>
    private double m_rowMaxHeight;
    private double m_viewportWidth;
    private double m_viewportHeight;

    /// <summary>
    /// Left edge of the last container placed backward. It starts at 0, so the first backward call
    /// of a pass opens a new row above.
    /// </summary>
    private double m_currentXBackward;
    private double m_rowMaxHeightBackward;

    /// <summary>
    /// Set by PrepareForContainer so that GetCorrectedContainerSize knows whether it is sizing a
    /// group header.
    /// </summary>
    private bool m_nextIsGroupContainer;

    /// <summary>
    /// Counts the headers placed forward in this pass. PrepareLayoutPass moves it into
    /// m_lastPassGroupHeaderCount.
    /// </summary>
    private int m_currentPassGroupHeaderCount;
    private int m_lastPassGroupHeaderCount;

    #region Constructor

    internal VerticalWrapPositioning()
    {
    }

    #endregion // Constructor

    #region Properties

    internal override string DisplayName
    {
      get
      {
        return "Vertical Wrap Positioning function";
      }
    }

    #endregion

    internal override void PrepareLayoutPass( double partialOffset, Size itemContainerSize, Size groupContainerSize )
    {
      base.PrepareLayoutPass( partialOffset, itemContainerSize, groupContainerSize );

      // The count is saved before it is cleared, so GetKnownGroupHeaderCount still sees the
      // previous pass's total while a new pass runs.
      m_lastPassGroupHeaderCount = m_currentPassGroupHeaderCount;
      m_currentPassGroupHeaderCount = 0;
      m_currentX = 0;
      m_rowMaxHeight = 0;

      m_rowMaxHeightBackward = 0;
      m_currentXBackward = 0;

      // These are only provisional. The first forward call of the pass sets them again, minus the
      // partial-offset skip.
      IndexPositionTopBottom = StartOffsetIndex;
      IndexPositionBottomUp = StartOffsetIndex;
    }

    internal override void PlaceContainerForward( Size container, bool isGroupContainer, out Point containerPosition, out double containerProportion, out double containerProportionInViewport, out int layoutProgressionPercentage, out double rotateAngle )
    {
      var containerWidth = container.Width;
      var containerHeight = container.Height;

      if( isGroupContainer )
      {
        m_currentPassGroupHeaderCount++;
        // A full-width header wraps onto its own row and pushes the next container onto a new row.
        if( m_viewportWidth > 0 )
          containerWidth = m_viewportWidth;
      }

      if( !m_firstContainerLayouted )
      {
        double skip = 0;
        if( isGroupContainer )
        {
          // Unlike the stack version, the skip uses the cached sizes rather than this container's
          // size. Example: offset 0.5, header 20, item 30 gives 25.
          skip = m_cachedPartialOffset * ( m_cachedGroupContainerSize.Height + m_cachedItemContainerSize.Height );
        }
        else
        {
          skip = m_cachedPartialOffset * m_cachedItemContainerSize.Height;
        }
        m_currentX = 0;
        m_rowMaxHeight = 0;

        m_firstContainerLayouted = true;
        IndexPositionTopBottom = StartOffsetIndex - skip;
        IndexPositionBottomUp = StartOffsetIndex - skip;
      }

      // A row wraps only if it already holds something, so a container wider than the viewport
      // still takes a row alone. Example: width 300 with 100-pixel items fits the third at x 200,
      // and the fourth wraps.
      if( ( m_currentX + containerWidth ) > m_viewportWidth && ( m_currentX > 0 ) )
      {
        m_currentX = 0;

        IndexPositionTopBottom += m_rowMaxHeight;

        m_rowMaxHeight = 0;
      }

      containerPosition = new Point( m_currentX, IndexPositionTopBottom );
      m_currentX += containerWidth;

      // The row's height is its tallest container, which decides how far the next row drops.
      m_rowMaxHeight = Math.Max( m_rowMaxHeight, containerHeight );

      layoutProgressionPercentage = 100;
      rotateAngle = 0;

      containerProportionInViewport = GetContainerProportionInEffectiveViewport( container, containerPosition );
      containerProportion = containerHeight;
    }

    internal override void PlaceContainerBackward( Size container, bool isGroupContainer, out Point containerPosition, out double containerProportion, out double containerProportionInViewport, out int layoutProgressionPercentage, out double rotateAngle )
    {
      double containerWidth = container.Width;
      double containerHeight = container.Height;

      if( isGroupContainer && m_viewportWidth > 0 )
        containerWidth = m_viewportWidth;

      m_currentXBackward -= containerWidth;
      // The small tolerance stops rounding error near x 0 from forcing a wrap.
      if( m_currentXBackward < ( 0 - 0.001 ) )
      {
        double containerItemWidth = m_cachedItemContainerSize.Width;
        int nbPerRow = 1;
        if( m_viewportWidth > 0 && containerItemWidth > 0 )
        {
          // Example: a 350-pixel viewport with 100-pixel items gives 3 per row, so the row above
          // starts at x 200.
          nbPerRow = ( int )Math.Floor( m_viewportWidth / containerItemWidth );
          nbPerRow = Math.Max( 1, nbPerRow );
        }
        // A header takes the whole row at x 0. An item lands in the rightmost item slot of the row
        // above.
        m_currentXBackward = isGroupContainer ? 0 : ( ( nbPerRow - 1 ) * containerItemWidth );

        double containerItemHeight = m_cachedItemContainerSize.Height;
        // Rows step up by the cached item height, not by the tallest container in the row.
        IndexPositionBottomUp -= containerItemHeight;
        m_rowMaxHeightBackward = 0;
      }

      containerPosition = new Point( m_currentXBackward, IndexPositionBottomUp );

      m_rowMaxHeightBackward = Math.Max( m_rowMaxHeightBackward, containerHeight );

      layoutProgressionPercentage = 100;
      rotateAngle = 0;

      containerProportionInViewport = GetContainerProportionInEffectiveViewport( container, containerPosition );
      containerProportion = containerHeight;
    }

    internal override double GetScrollOffsetDifferenceBetweenPositions( Point originalPosition, Point targetPosition, Size containerSize )
    {
      double positionDifference = originalPosition.Y - targetPosition.Y;

      // When the item height is unknown, the container's own height is used. Example: a 120-pixel
      // difference over 40-pixel items gives 3.
      var itemContainerHeight = m_cachedItemContainerSize.Height > 0 ? m_cachedItemContainerSize.Height : containerSize.Height;
      return positionDifference / itemContainerHeight;
    }

    internal override void UpdateEffectiveViewportSizeInPixels( Size newViewportSizeInPixels )
    {
      EffectiveViewportStart = 0;
      EffectiveViewportEnd = newViewportSizeInPixels.Height;

      m_viewportWidth = newViewportSizeInPixels.Width;
      m_viewportHeight = newViewportSizeInPixels.Height;

      EffectiveViewportStart = 0;
      // Unlike the stack version, the positioning indexes are not reset here. PrepareLayoutPass
      // sets them from StartOffsetIndex at the start of each pass.
      StartOffsetIndex = 0;

      // This adds half a viewport on each side. Example: a 400-pixel viewport gives -200 to 600.
      ExtendedViewportStart = -newViewportSizeInPixels.Height * 0.5;
      ExtendedViewportEnd = ( newViewportSizeInPixels.Height * 1.5 );
    }

    internal override void CorrectViewportSize( double itemsInViewport, ref Size viewport )
    {
      // Viewport Height is the *number* of items in this Positioning.
      if( m_cachedItemContainerSize.Height > 0 )
      {
        // Counts whole rows that fit, with a minimum of 1. Example: a 400-pixel viewport with
        // 120-pixel items gives 3.
        viewport.Height = Math.Max( 1, Math.Floor( m_viewportHeight / m_cachedItemContainerSize.Height ) );
      }
      else
      {
        // Without an item height, the item count is turned into rows. Example: 10 items at 3 per
        // row give 4.
        var nbPerRow = GetItemsInNextRow( m_cachedItemContainerSize );
        var itemHeight = Math.Ceiling( itemsInViewport / nbPerRow );
        viewport.Height = Math.Max( 1, itemHeight );
      }
    }

    internal override Point PlaceStickyHeader( Point lastContainerOfTheGroupPosition, Size containerSize, out double angle )
    {
      angle = 0;

      var returnValue = new Point( 0, 0 );
      var itemContainerHeight = m_cachedItemContainerSize.Height > 0 ? m_cachedItemContainerSize.Height : containerSize.Height;

      // The header moves only when the group's last row ends above the header's bottom, and its x
      // is always 0. Example: last row at Y 10, item 30, header 60 gives -20.
      if( ( lastContainerOfTheGroupPosition.Y + itemContainerHeight ) < containerSize.Height )
      {
        returnValue.Y = lastContainerOfTheGroupPosition.Y + itemContainerHeight - containerSize.Height;
        returnValue.Y = Math.Min( 0, returnValue.Y );
      }

      return returnValue;
    }

    internal override double GetGroupHeaderProportion()
    {
      // With no item height known, the header counts as the whole proportion and the division
      // below is skipped.
      if( m_cachedItemContainerSize.Height == 0 )
        return 1;

      return m_cachedGroupContainerSize.Height / ( m_cachedGroupContainerSize.Height + m_cachedItemContainerSize.Height );
    }

    internal override void PrepareForContainer( bool isGroupContainer )
    {
      m_nextIsGroupContainer = isGroupContainer;
    }

    internal override Size GetCorrectedContainerSize( Size containerSize, Size viewportSize )
    {
      // Headers stretch to the full viewport width, matching forward placement.
      if( m_nextIsGroupContainer && viewportSize.Width > 0 )
        return new Size( viewportSize.Width, containerSize.Height );

      return new Size( Math.Min( viewportSize.Width, containerSize.Width ), containerSize.Height );
    }

    internal int GetKnownGroupHeaderCount()
    {
      // Taking the larger count keeps the total from dropping below the previous pass's while the
      // current count is still rising.
      return Math.Max( m_lastPassGroupHeaderCount, m_currentPassGroupHeaderCount );
    }

    internal override double GetEffectiveSpaceAvailable()
    {
      // Returns the space left below the current forward row, including its tallest container, and
      // never a negative value. Example: viewport end 400, row at 300, row height 60 gives 40.
      return Math.Max( 0, ( EffectiveViewportEnd - ( IndexPositionTopBottom + m_rowMaxHeight ) ) );
    }

    public int GetItemsInNextRow( Size containerSize )
    {
      var viewportWidth = m_viewportWidth;
      var containerWidth = containerSize.Width;
      if( ( viewportWidth <= 0 ) || ( containerWidth <= 0 ) )
        return 1;

      // The 0.1 tolerance counts a width that divides the viewport almost exactly. Example: 299.95
      // / 100 still gives 3.
      var nbPerRow = ( int )Math.Floor( ( viewportWidth + 0.1 ) / containerWidth );
      return Math.Max( 1, nbPerRow );
    }
  }
}
