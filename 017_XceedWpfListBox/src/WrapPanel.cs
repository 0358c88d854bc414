/*
 * Lays out list box containers in wrapped rows or columns and scrolls across the wrap direction:
 * GetScrollingOrientation inverts Orientation, so Horizontal scrolls vertically and Vertical
 * scrolls horizontally. A cached WrapRowMap, keyed on items per row and data item count, converts
 * between scroll offsets, which are treated as row numbers, and data indexes. EnsureRowMap
 * rebuilds that map on demand, and the offset setters, the extent and the scroll manager's range
 * all read through it. When no map exists, the code falls back to a fixed items-per-row count. The
 * offset setters clamp the value, map it to a data index, move the enumerators silently and then
 * refill the viewport.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Xceed.Wpf.ListBox.PositioningFunction;
using Xceed.Wpf.ListBox.Extended.ListBoxHelper;

namespace Xceed.Wpf.ListBox
{
  public sealed class WrapPanel : PanelBase
  {
    /// <summary>
    /// The cached row map plus the items-per-row and item count it was built from; EnsureRowMap
    /// compares these to decide on a rebuild.
    /// </summary>
    WrapRowMap m_rowMap;
    int m_rowMapItemsPerRow;
    long m_rowMapItemCount;

    public static readonly DependencyProperty OrientationProperty =
      DependencyProperty.Register( "Orientation", typeof( Orientation ), typeof( WrapPanel ),
        new PropertyMetadata( Orientation.Vertical, new PropertyChangedCallback( OnOrientationChanged ) ) );

    /// <summary>
    /// With the default Vertical orientation this installs HorizontalWrapPositioning, because
    /// UpdatePositioningFunction inverts the mapping.
    /// </summary>
    public WrapPanel()
    {
      this.UpdatePositioningFunction();
    }

    #region Orientation Property

    public Orientation Orientation
    {
      get
      {
        return ( Orientation )GetValue( OrientationProperty );
      }
      set
      {
        SetValue( OrientationProperty, value );
      }
    }

    /// <summary>
    /// Order matters: the map is dropped first, so it is rebuilt even if items per row and count
    /// happen to match. The positioning function is swapped next, because GetItemsInRow and
    /// GetItemsInColumn consult it, and only then is the panel refreshed.
    /// </summary>
    private static void OnOrientationChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      WrapPanel panel = sender as WrapPanel;
      if( panel == null )
        return;

      panel.InvalidateRowMap();
      panel.UpdatePositioningFunction();
      panel.Refresh();
    }

    #endregion

    #region Layout Methods

    /// <summary>
    /// The positioning function is named after the scrolling axis: Horizontal orientation scrolls
    /// vertically and gets VerticalWrapPositioning.
    /// </summary>
    private void UpdatePositioningFunction()
    {
      if( this.Orientation == Orientation.Horizontal )
      {
        this.PositioningFunction = new VerticalWrapPositioning();
      }
      else
      {
        this.PositioningFunction = new HorizontalWrapPositioning();
      }
    }

    /// <summary>
    /// Items across one row: taken from VerticalWrapPositioning when it is active, otherwise
    /// floor(ViewportWidth / item width), e.g. 500 / 120 gives 4. The result is at least 1, so
    /// callers can divide by it.
    /// </summary>
    private int GetItemsInRow( Size itemSize )
    {
      var verticalPositioning = this.PositioningFunction as VerticalWrapPositioning;
      if( verticalPositioning != null )
        return System.Math.Max( 1, verticalPositioning.GetItemsInNextRow( itemSize ) );

      // Guard against zero or negative viewport width / item width to prevent division by zero or negative results
      if( ( this.ViewportWidth <= 0 ) || ( itemSize.Width <= 0 ) )
        return 1;

      return System.Math.Max( 1, ( int )Math.Floor( this.ViewportWidth / itemSize.Width ) );
    }

    /// <summary>
    /// Column counterpart, e.g. a viewport height of 300 and an item height of 70 give 4; it is
    /// also at least 1.
    /// </summary>
    private int GetItemsInColumn( Size itemSize )
    {
      var horizontalPositioning = this.PositioningFunction as HorizontalWrapPositioning;
      if( horizontalPositioning != null )
        return System.Math.Max( 1, horizontalPositioning.GetItemsInNextCol( itemSize ) );

      // Guard against zero or negative viewport height / item height to prevent division by zero or negative results
      if( ( this.ViewportHeight <= 0 ) || ( itemSize.Height <= 0 ) )
        return 1;

      return System.Math.Max( 1, ( int )Math.Floor( this.ViewportHeight / itemSize.Height ) );
    }

    #endregion

    #region Scroll Properties Methods

    /// <summary>
    /// These follow GetScrollingOrientation, not Orientation, so a Horizontal panel reports its
    /// vertical offset and viewport.
    /// </summary>
    internal override double ItemOffset
    {
      get
      {
        return ( this.GetScrollingOrientation() == Orientation.Vertical )
          ? this.VerticalOffset
          : this.HorizontalOffset;
      }
    }

    internal override double ItemsInViewport
    {
      get
      {
        return ( this.GetScrollingOrientation() == Orientation.Vertical )
          ? this.ViewportHeight
          : this.ViewportWidth;
      }
    }

    internal override void ForceItemOffset( double offset )
    {
      if( this.GetScrollingOrientation() == Orientation.Vertical )
      {
        this.ForceVerticalOffset( offset );
      }
      else
      {
        this.ForceHorizontalOffset( offset );
      }
    }

    /// <summary>
    /// EnsureRowMap runs first so the map matches the current item size and count; the forced
    /// offset is then the row of the enumerator's current index. Without an item configuration or a
    /// map, it falls back to the base scaled estimate.
    /// </summary>
    internal override double GetItemOffsetForForcedContext( double itemOffset )
    {
      ListBoxContainerConfigurationBase itemConfig = this.ParentListBox.GetContainerFactory( ConfigurationType.Item );
      if( itemConfig != null )
      {
        this.EnsureRowMap( itemConfig.PrepareSize );
        if( m_rowMap != null )
        {
          return m_rowMap.GetOffsetForDataIndex( this.EnumeratorHelper.CurrentIndex );
        }
      }

      return this.GetScaledAndClampedItemOffsetFromCurrentIndex();
    }

    /// <summary>
    /// When a row map exists, the offset is the row of the given index rather than a scaled
    /// estimate.
    /// </summary>
    internal override double GetItemOffsetFromDataSourceEnumeratorIndex( long index )
    {
      ListBoxContainerConfigurationBase itemConfig = this.ParentListBox.GetContainerFactory( ConfigurationType.Item );
      if( itemConfig != null )
      {
        this.EnsureRowMap( itemConfig.PrepareSize );
        if( m_rowMap != null )
        {
          return m_rowMap.GetOffsetForDataIndex( index );
        }
      }

      return this.GetScaledAndClampedItemOffsetFromIndex( index );
    }

    internal override double GetConfigurationDistanceUsedForScrollInfo( ListBoxContainerConfigurationBase configuration )
    {
      // in a wrap panel the containers changes shape when orientation changes so the value returned
      // need to reflect that, otherwise the scroll bar is not at correct position.
      return this.GetConfigurationDistanceUsedForExtent( configuration );
    }

    /// <summary>
    /// True only when the parent list box has at least one group description; a missing parent
    /// gives false.
    /// </summary>
    internal override bool ShouldDisableForcedOffsetSync()
    {
      return this.ParentListBox != null && this.ParentListBox.GroupDescriptions.Count > 0;
    }

    protected override Size MeasureOverride( Size availableSize )
    {
      Size result = base.MeasureOverride( availableSize );
      // Extent is based on the full item count of the data source.
      this.UpdateExtentFromCurrentRowMap();
      return result;
    }

    /// <summary>
    /// Extent = per-item distance times item count, rounded up, e.g. 0.25 and 10 items give 2.5,
    /// stored as 3. The extent is written only when it differs by more than 0.001, and is left
    /// untouched without a parent, an item configuration or a map.
    /// </summary>
    private void UpdateExtentFromCurrentRowMap()
    {
      if( this.ParentListBox == null )
        return;

      ListBoxContainerConfigurationBase itemConfig = this.ParentListBox.GetContainerFactory( ConfigurationType.Item );
      if( itemConfig == null )
        return;

      EnsureRowMap( itemConfig.PrepareSize );
      if( m_rowMap == null )
        return;

      long itemCount = this.ParentListBox.DataSourceEnumeratorWrapper.ItemCount;
      double extentDistance = WrapExtentHelper.ComputeExtentDistance( m_rowMap, itemCount, this );
      double newExtentValue = System.Math.Ceiling( itemCount * extentDistance );

      if( this.GetScrollingOrientation() == Orientation.Vertical )
      {
        if( System.Math.Abs( this.ExtentHeight - newExtentValue ) > 0.001 )
          this.ExtentHeight = newExtentValue;
      }
      else
      {
        if( System.Math.Abs( this.ExtentWidth - newExtentValue ) > 0.001 )
          this.ExtentWidth = newExtentValue;
      }
    }

    /// <summary>
    /// position never advances, so each container is arranged at the origin at its own cached width
    /// and height; the clip below is reused as in the stack layout.
    /// </summary>
    protected override Size ArrangeOverride( Size finalSize )
    {
      if( this.LayoutManager.IsLayoutInhibited )
      {
        this.ArrangeOverrideInhibited = true;
        return finalSize;
      }

      Point position = new Point();

      // iterate all containers. getting their measured size and deciding how to layout them
      foreach( ListBoxContainer container in this.Children )
      {
        Size childDesiredSize = container.Configuration.CachedSize;
        double width = childDesiredSize.Width;
        double height = childDesiredSize.Height;
        container.Arrange( new Rect( position, new Size( width, height ) ) );
      }

      RectangleGeometry clip = this.Clip as RectangleGeometry;
      if( clip == null )
      {
        clip = new RectangleGeometry();
      }

      clip.Rect = new Rect( position, finalSize );
      this.Clip = clip;

      return finalSize;
    }

    /// <summary>
    /// Per-item share of the extent: from WrapExtentHelper when a map exists, otherwise one over
    /// the items per row or column, e.g. 4 per row makes each item 0.25 of a row.
    /// </summary>
    internal override double GetConfigurationDistanceUsedForExtent( ListBoxContainerConfigurationBase configuration )
    {
      this.EnsureRowMap( configuration.PrepareSize );
      if( m_rowMap != null )
      {
        long itemCount = this.ParentListBox.DataSourceEnumeratorWrapper.ItemCount;
        return WrapExtentHelper.ComputeExtentDistance( m_rowMap, itemCount, this );
      }

      // Determine width used by container configuration
      if( this.GetScrollingOrientation() == Orientation.Vertical )
        return 1d / System.Math.Max( 1, this.GetItemsInRow( configuration.PrepareSize ) );

      // Determine height used by container configuration
      return 1d / System.Math.Max( 1, this.GetItemsInColumn( configuration.PrepareSize ) );
    }

    /// <summary>
    /// The count per row follows the scrolling axis: row width when scrolling vertically, column
    /// height otherwise. A map is rebuilt only when none exists or when that count or the item
    /// count changed, so other data changes reuse the old map unless InvalidateRowMap is called.
    /// Nothing is built without a parent.
    /// </summary>
    private void EnsureRowMap( Size itemSize )
    {
      if( this.ParentListBox == null )
        return;

      int itemsPerRow;
      if( this.GetScrollingOrientation() == Orientation.Vertical )
      {
        itemsPerRow = System.Math.Max( 1, this.GetItemsInRow( itemSize ) );
      }
      else
      {
        itemsPerRow = System.Math.Max( 1, this.GetItemsInColumn( itemSize ) );
      }

      long itemCount = this.ParentListBox.DataSourceEnumeratorWrapper.ItemCount;
      if( ( m_rowMap != null )
        && ( m_rowMapItemsPerRow == itemsPerRow )
        && ( m_rowMapItemCount == itemCount ) )
      {
        return;
      }

      m_rowMap = WrapRowMap.Build( this.EnumeratorHelper, this, itemsPerRow );
      m_rowMapItemsPerRow = itemsPerRow;
      m_rowMapItemCount = itemCount;
    }

    internal void InvalidateRowMap()
    {
      m_rowMap = null;
    }

    /// <summary>
    /// Pushes ActualScrollIndex into the scrolling-axis offset, then hands the scroll manager the
    /// range recomputed by GetAccurateScrollableRange rather than the stored extent.
    /// </summary>
    internal override void OnScrollManagerActualScrollIndexChanged( object sender, EventArgs e )
    {
      Int64 actualScrollIndex = this.ScrollManager.ActualScrollIndex;

      if( this.GetScrollingOrientation() == Orientation.Vertical )
      {
        // set the new offset without having to redo all the work. No need to invalidate scroll info either.
        this.SetVerticalOffsetCore( actualScrollIndex );

        // update the animation manager with the modified ListBox state
        this.ScrollManager.UpdateAnimationSettings( this.GetAccurateScrollableRange() );
      }
      else
      {
        // set the new offset without having to redo all the work. No need to invalidate scroll info either.
        this.SetHorizontalOffsetCore( actualScrollIndex );

        // update the animation manager with the modified ListBox state
        this.ScrollManager.UpdateAnimationSettings( this.GetAccurateScrollableRange() );
      }
    }

    /// <summary>
    /// Extent minus viewport, floored at 0, e.g. 30 rows and a viewport of 8 give 22. With a map,
    /// the extent is recomputed exactly as in UpdateExtentFromCurrentRowMap; the cached map is used
    /// as is, with no EnsureRowMap call.
    /// </summary>
    private double GetAccurateScrollableRange()
    {
      if( this.ParentListBox == null || m_rowMap == null )
      {
        return Math.Max( 0, this.GetScrollingOrientation() == Orientation.Vertical
          ? this.ExtentHeight - this.ViewportHeight
          : this.ExtentWidth - this.ViewportWidth );
      }

      long itemCount = this.ParentListBox.DataSourceEnumeratorWrapper.ItemCount;
      double extentDistance = WrapExtentHelper.ComputeExtentDistance( m_rowMap, itemCount, this );
      double extent = Math.Ceiling( itemCount * extentDistance );

      return Math.Max( 0, this.GetScrollingOrientation() == Orientation.Vertical
        ? extent - this.ViewportHeight
        : extent - this.ViewportWidth );
    }

    internal override double GetAverageContainerSize()
    {
      if( this.GetScrollingOrientation() == Orientation.Vertical )
        return this.ViewportSizeInPixels.Height / this.ItemsInViewport;

      return this.ViewportSizeInPixels.Width / this.ItemsInViewport;
    }

    #endregion

    #region iPanel Methods

    internal override ContainerLayoutMode GetPositioningContainerLayoutMode()
    {
      return ContainerLayoutMode.Floating;
    }

    /// <summary>
    /// Group headers get a linear mode across the wrap direction (Vertical for Horizontal
    /// orientation, Horizontal otherwise); all other configurations float.
    /// </summary>
    internal override ContainerLayoutMode GetPositioningContainerLayoutMode( ConfigurationType configurationType )
    {
      if( configurationType == ConfigurationType.GroupHeader )
      {
        return ( this.Orientation == Orientation.Horizontal )
          ? ContainerLayoutMode.Vertical
          : ContainerLayoutMode.Horizontal;
      }
      else
      {
        return ContainerLayoutMode.Floating;
      }
    }

    internal override Orientation GetScrollingOrientation()
    {
      return ( this.Orientation == Orientation.Vertical )
        ? Orientation.Horizontal
        : Orientation.Vertical;
    }

    /// <summary>
    /// Transitions and wheel handling use the scrolling orientation, not the Orientation property.
    /// </summary>
    internal override AddingItemTransitionAnimation CreateAddingItemTransitionAnimation()
    {
      AddingItemTransitionAnimation addingTransition = base.CreateAddingItemTransitionAnimation();

      addingTransition.Orientation = this.GetScrollingOrientation();

      return addingTransition;
    }

    internal override RemovingItemTransitionAnimation CreateRemovingItemTransitionAnimation()
    {
      RemovingItemTransitionAnimation removingTransition = base.CreateRemovingItemTransitionAnimation();

      removingTransition.Orientation = this.GetScrollingOrientation();

      return removingTransition;
    }

    internal override TransitionAnimation CreateScrollingUpTransitionAnimation()
    {
      return new ScrollingUpTransitionAnimation( this.ParentListBox.AnimationSettings ) { Orientation = this.GetScrollingOrientation() };
    }

    internal override TransitionAnimation CreateScrollingDownTransitionAnimation()
    {
      return new ScrollingDownTransitionAnimation( this.ParentListBox.AnimationSettings ) { Orientation = this.GetScrollingOrientation() };
    }

    internal override void ProcessMouseWheel( MouseWheelEventArgs e )
    {
      if( this.GetScrollingOrientation() == Orientation.Vertical )
      {
        if( e.Delta < 0 )
          this.MouseWheelDown();
        else
          this.MouseWheelUp();
      }
      else
      {
        if( e.Delta < 0 )
          this.MouseWheelRight();
        else
          this.MouseWheelLeft();
      }
    }

    /// <summary>
    /// The upper bound is floored at 0 before clamping, and a change of 0.001 or less returns
    /// early, with no enumerator move, offset write or viewport refresh.
    /// </summary>
    internal override void SetHorizontalOffsetCore( double offset )
    {
      // Clamp the target offset first so the stall condition accounts for it.
      double maxHorizontalOffset = Math.Max( 0, this.ExtentWidth - this.ViewportWidth );
      offset = Math.Min( offset, maxHorizontalOffset );
      offset = Math.Max( 0, offset );

      if( Math.Abs( offset - this.HorizontalOffset ) <= 0.001 )
        return;

      // if we are scrolling horizontally
      if( this.GetScrollingOrientation() == Orientation.Horizontal )
      {
        // floor(offset) is a row number, mapped to a data index through the row map, or without
        // one multiplied by items per column, e.g. 2.6 with 4 per column gives 8. The enumerator
        // moves silently by the difference from its current index.
        ListBoxContainerConfigurationBase itemConfig = this.ParentListBox.GetContainerFactory( ConfigurationType.Item );
        if( itemConfig != null )
        {
          this.EnsureRowMap( itemConfig.PrepareSize );

          long targetItemIndex;
          if( m_rowMap != null )
          {
            targetItemIndex = m_rowMap.GetDataIndexForRow( ( int )Math.Floor( offset ) );
          }
          else
          {
            int itemsInColumn = GetItemsInColumn( itemConfig.PrepareSize );
            targetItemIndex = ( ( long )Math.Floor( offset ) ) * itemsInColumn;
          }

          long delta = targetItemIndex - this.EnumeratorHelper.CurrentIndex;
          if( delta != 0 )
            this.EnumeratorHelper.MoveSilent( delta );
        }
      }

      this.HorizontalOffset = offset;

      if( this.ForceInvalidateScrollInfo )
        this.InvalidateScrollInfo();

      this.LayoutManager.UpdateViewportContent( this.RenderSize );
    }

    /// <summary>
    /// Vertical counterpart: same clamp, threshold and row-to-index mapping using items per row,
    /// followed by the offset write, the optional scroll info invalidation and the viewport
    /// refresh.
    /// </summary>
    internal override void SetVerticalOffsetCore( double offset )
    {
      // Clamp the target offset first so the stall condition accounts for it.
      double maxVerticalOffset = Math.Max( 0, this.ExtentHeight - this.ViewportHeight );
      offset = Math.Min( offset, maxVerticalOffset );
      offset = Math.Max( 0, offset );

      if( Math.Abs( offset - this.VerticalOffset ) <= 0.001 )
        return;

      // if we are scrolling vertically
      if( this.GetScrollingOrientation() == Orientation.Vertical )
      {
        ListBoxContainerConfigurationBase itemConfig = this.ParentListBox.GetContainerFactory( ConfigurationType.Item );
        if( itemConfig != null )
        {
          this.EnsureRowMap( itemConfig.PrepareSize );

          long targetItemIndex;
          if( m_rowMap != null )
          {
            targetItemIndex = m_rowMap.GetDataIndexForRow( ( int )Math.Floor( offset ) );
          }
          else
          {
            int itemsInRow = this.GetItemsInRow( itemConfig.PrepareSize );
            targetItemIndex = ( ( long )Math.Floor( offset ) ) * itemsInRow;
          }

          long delta = targetItemIndex - this.EnumeratorHelper.CurrentIndex;
          if( delta != 0 )
            this.EnumeratorHelper.MoveSilent( delta );
        }
      }

      this.VerticalOffset = offset;

      if( this.ForceInvalidateScrollInfo )
        this.InvalidateScrollInfo();

      this.LayoutManager.UpdateViewportContent( this.RenderSize );
    }

    #endregion
  }
}
