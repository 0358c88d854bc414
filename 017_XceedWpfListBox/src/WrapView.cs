/*
 * Lays out items in wrapped rows or columns and turns scroll offsets, counted in rows, into moves
 * of the panel's data enumerator. Orientation chooses the wrap positioning function and the
 * opposite scroll axis: Vertical scrolls horizontally with HorizontalWrapPositioning, Horizontal
 * scrolls vertically with VerticalWrapPositioning. A lazily rebuilt WrapRowMap, keyed by items per
 * row and item count, is shared by the offset setters, the extent calculations and the
 * forced-offset provider; when it cannot be built, each falls back to full rows of equal length.
 * Changing Orientation drops the map so the next call rebuilds it.
 */
using System;
using System.Linq;

using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using Xceed.Wpf.ListBox.PositioningFunction;
using Xceed.Wpf.Data;


namespace Xceed.Wpf.ListBox
{
  public sealed class WrapView : View, IOrientedView, IOrientedViewManager, IScrollInfoDistanceProvider, IForcedOffsetBehaviorProvider
  {
    /// <summary>
    /// Default Vertical fills columns and scrolls horizontally.
    /// </summary>
    public static readonly DependencyProperty OrientationProperty
      = DependencyProperty.Register( "Orientation", typeof( Orientation ), typeof( WrapView ),
      new PropertyMetadata( Orientation.Vertical, OnOrientationChanged ) );

    /// <summary>
    /// The changed callback does not run for the default value, so the positioning function for
    /// Vertical is installed here.
    /// </summary>
    public WrapView()
    {
      // Defer to the orientation-specific positioning
      this.UpdatePositioningFunction();
    }

    public Orientation Orientation
    {
      get
      {
        return ( Orientation )this.GetValue( WrapView.OrientationProperty );
      }

      set
      {
        this.SetValue( WrapView.OrientationProperty, value );
      }
    }

    /// <summary>
    /// Items per row and the scroll axis both depend on orientation, so the cached row map is
    /// dropped before the new positioning function is installed.
    /// </summary>
    private static void OnOrientationChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      WrapView wrapView = sender as WrapView;

      if( wrapView == null )
        return;

      wrapView.InvalidateRowMap();
      wrapView.UpdatePositioningFunction();
    }

    /// <summary>
    /// Always sets Floating mode, under which a cached size change invalidates layout when either
    /// the height or the width grows.
    /// </summary>
    private void UpdatePositioningFunction()
    {
      //when this call is done inside the xaml parsing process, the PositioningContainerLayoutMode is changed, even if the get/setter are defined in the class definition
      this.PositioningContainerLayoutMode = ContainerLayoutMode.Floating;

      if( this.Orientation == Orientation.Horizontal )
      {
        this.PositioningFunction = new VerticalWrapPositioning();
      }
      else
      {
        this.PositioningFunction = new HorizontalWrapPositioning();
      }
    }

    //don't use the Orientation property directly .. Horizontal/vertical are inverted  .. get/set too
    private Orientation GetScrollOrientation()
    {
      if( this.Orientation == Orientation.Vertical )
        return Orientation.Horizontal;

      return Orientation.Vertical;
    }

    // --- Row map lazily maintained alongside the positioning function -------

    private WrapRowMap m_rowMap;
    /// <summary>
    /// Items per row and item count the map was built with; a mismatch on the next EnsureRowMap
    /// call triggers a rebuild.
    /// </summary>
    private int m_rowMapItemsPerRow;
    private long m_rowMapItemCount;

    /// <summary>
    /// Rebuilds m_rowMap only when it was cleared or when items per row or the data item count
    /// changed, e.g. a resize turning 4 items per row into 5. Items per row are measured across the
    /// scroll direction and never drop below 1. Without a panel attached to a list box it returns
    /// early and leaves any old map in place.
    /// </summary>
    private void EnsureRowMap( PanelBase panel, Size itemSize )
    {
      if( panel == null || panel.ParentListBox == null )
        return;

      int itemsPerRow;
      if( this.GetScrollOrientation() == Orientation.Vertical )
      {
        itemsPerRow = Math.Max( 1, this.GetItemsInRow( panel, itemSize ) );
      }
      else
      {
        itemsPerRow = Math.Max( 1, this.GetItemsInColumn( panel, itemSize ) );
      }

      long itemCount = panel.ParentListBox.DataSourceEnumeratorWrapper.ItemCount;

      if( m_rowMap != null
        && m_rowMapItemsPerRow == itemsPerRow
        && m_rowMapItemCount == itemCount )
      {
        return;
      }

      m_rowMap = WrapRowMap.Build( panel.EnumeratorHelper, panel, itemsPerRow );
      m_rowMapItemsPerRow = itemsPerRow;
      m_rowMapItemCount = itemCount;
    }

    /// <summary>
    /// Only clears the map; the next EnsureRowMap call rebuilds it.
    /// </summary>
    internal void InvalidateRowMap()
    {
      m_rowMap = null;
    }

    /// <summary>
    /// Clamps to [0, extent - viewport], e.g. extent 50, viewport 10 and offset 45 give 40, and a
    /// negative offset gives 0. Changes of 0.001 or less are ignored. When horizontal is the scroll
    /// axis, the whole part of the offset is a column index whose first data index becomes the
    /// enumerator's current item; the offset is then stored and the viewport content refreshed.
    /// </summary>
    private void SetHorizontalOffsetCore( PanelBase panel, double offset )
    {
      // clamp offset between valid values
      var scrollableWidth = Math.Max( 0, panel.ExtentWidth - panel.ViewportWidth );
      offset = Math.Min( offset, scrollableWidth );
      offset = Math.Max( 0, offset );

      if( Math.Abs( offset - panel.HorizontalOffset ) > 0.001 )
      {
        if( this.GetScrollOrientation() == Orientation.Horizontal )
        {
          var configuration = panel.ParentListBox.GetContainerFactory( ConfigurationType.Item );
          if( configuration != null )
          {
            this.EnsureRowMap( panel, configuration.PrepareSize );

            long newCurrentIndex;
            // The row map gives the exact first index of that row; without it full rows are
            // assumed, e.g. offset 3.7 with 4 items per column gives index 12.
            if( m_rowMap != null )
            {
              newCurrentIndex = m_rowMap.GetDataIndexForRow( ( int )Math.Floor( offset ) );
            }
            else
            {
              int itemsInRow = this.GetItemsInColumn( panel, configuration.PrepareSize );
              newCurrentIndex = ( long )( Math.Floor( offset ) ) * itemsInRow;
            }

            // MoveSilent takes a relative step, so the difference from the current index is
            // passed, and no move happens when it is already there.
            var itemOffset = newCurrentIndex - panel.EnumeratorHelper.CurrentIndex;
            if( itemOffset != 0 )
              panel.EnumeratorHelper.MoveSilent( itemOffset );
          }
        }

        panel.HorizontalOffset = offset;

        // Scroll info is refreshed only when the panel asks for it; the viewport content is
        // updated on every accepted change.
        if( panel.ForceInvalidateScrollInfo )
          panel.InvalidateScrollInfo();

        panel.LayoutManager.UpdateViewportContent( panel.RenderSize );
      }
    }

    /// <summary>
    /// Vertical counterpart of SetHorizontalOffsetCore, using items per row instead of per column.
    /// </summary>
    private void SetVerticalOffsetCore( PanelBase panel, double offset )
    {
      // clamp offset between valid values
      var scrollableHeight = Math.Max( 0, panel.ExtentHeight - panel.ViewportHeight );
      offset = Math.Min( offset, scrollableHeight );
      offset = Math.Max( 0, offset );

      if( Math.Abs( offset - panel.VerticalOffset ) > 0.001 )
      {
        if( this.GetScrollOrientation() == Orientation.Vertical )
        {
          var configuration = panel.ParentListBox.GetContainerFactory( ConfigurationType.Item );
          if( configuration != null )
          {
            this.EnsureRowMap( panel, configuration.PrepareSize );

            long newCurrentIndex;
            if( m_rowMap != null )
            {
              newCurrentIndex = m_rowMap.GetDataIndexForRow( ( int )Math.Floor( offset ) );
            }
            else
            {
              int itemsInRow = this.GetItemsInRow( panel, configuration.PrepareSize );
              // E.g. offset 2.4 with 5 items per row gives current index 10.
              newCurrentIndex = ( long )( Math.Floor( offset ) ) * itemsInRow;
            }

            var itemOffset = newCurrentIndex - panel.EnumeratorHelper.CurrentIndex;

            if( itemOffset != 0 )
              panel.EnumeratorHelper.MoveSilent( itemOffset );
          }
        }

        panel.VerticalOffset = offset;

        if( panel.ForceInvalidateScrollInfo )
          panel.InvalidateScrollInfo();

        panel.LayoutManager.UpdateViewportContent( panel.RenderSize );
      }
    }

    /// <summary>
    /// Returns how many items fit in one row using the existing positioning function
    /// when possible, with a safe fallback directly from viewport width / item width.
    /// </summary>
    private int GetItemsInRow( PanelBase panel, Size itemSize )
    {
      var verticalWrap = this.PositioningFunction as VerticalWrapPositioning;
      if( verticalWrap != null )
      {
        return Math.Max( 1, verticalWrap.GetItemsInNextRow( itemSize ) );
      }

      // E.g. viewport width 500 and item width 120 give floor(4.17) = 4; a zero or negative size
      // gives 1.
      if( panel.ViewportWidth <= 0.0 || itemSize.Width <= 0.0 )
        return 1;

      return Math.Max( 1, ( int )Math.Floor( panel.ViewportWidth / itemSize.Width ) );
    }

    /// <summary>
    /// Returns how many items fit in one column using the existing positioning function
    /// when possible, with a safe fallback directly from viewport height / item height.
    /// </summary>
    private int GetItemsInColumn( PanelBase panel, Size itemSize )
    {
      var horizontalWrap = this.PositioningFunction as HorizontalWrapPositioning;
      if( horizontalWrap != null )
      {
        return Math.Max( 1, horizontalWrap.GetItemsInNextCol( itemSize ) );
      }

      if( panel.ViewportHeight <= 0.0 || itemSize.Height <= 0.0 )
        return 1;

      // E.g. viewport height 300 and item height 70 give floor(4.29) = 4.
      return Math.Max( 1, ( int )Math.Floor( panel.ViewportHeight / itemSize.Height ) );
    }

    /// <summary>
    /// Returns the extent distance one item adds along the scroll axis. With a row map the helper
    /// derives it from the actual rows; otherwise each item counts 1/itemsInRow, e.g. 4 per row
    /// gives 0.25, so four items make one unit of offset, and 1 when the positioning function is
    /// not the expected wrap type.
    /// </summary>
    internal override double GetConfigurationDistanceUsedForExtent(
      ListBoxContainerConfigurationBase configuration )
    {
      // OwnerPanel may be a panel swapped in temporarily by the IScrollInfoDistanceProvider entry
      // point.
      PanelBase panel = this.OwnerPanel;

      if( panel != null && panel.ParentListBox != null )
      {
        this.EnsureRowMap( panel, configuration.PrepareSize );
        if( m_rowMap != null )
        {
          long itemCount = panel.ParentListBox.DataSourceEnumeratorWrapper.ItemCount;
          return WrapExtentHelper.ComputeExtentDistance( m_rowMap, itemCount, panel );
        }
      }


      // Fall back to the average formula when no row map is available.
      if( this.GetScrollOrientation() == Orientation.Vertical )
      {
        var verticalWrap = this.PositioningFunction as VerticalWrapPositioning;
        if( verticalWrap != null )
        {
          int itemsInRow = Math.Max( 1, verticalWrap.GetItemsInNextRow( configuration.PrepareSize ) );
          return ( 1.0 / ( double )( itemsInRow ) );
        }

        return 1;
      }
      else
      {
        var horizontalWrap = this.PositioningFunction as HorizontalWrapPositioning;
        if( horizontalWrap != null )
        {
          int itemsInCol = Math.Max( 1, horizontalWrap.GetItemsInNextCol( configuration.PrepareSize ) );
          return ( 1.0 / ( double )( itemsInCol ) );
        }

        return 1;
      }
    }

    #region IScrollInfoDistanceProvider and sync helpers

    /// <summary>
    /// Points OwnerPanel at the given panel only for this calculation and restores the previous one
    /// in finally, even if it throws.
    /// </summary>
    double IScrollInfoDistanceProvider.GetConfigurationDistanceUsedForScrollInfo(
      PanelBase panel, ListBoxContainerConfigurationBase configuration )
    {
      var save = this.OwnerPanel;
      try
      {
        this.OwnerPanel = panel;
        return this.GetConfigurationDistanceUsedForExtent( configuration );
      }
      finally
      {
        this.OwnerPanel = save;
      }
    }

    /// <summary>
    /// Sets the panel's extent on the scroll axis to ceil(itemCount * distance), e.g. 10 items at
    /// 0.25 give ceil(2.5) = 3, writing only when it differs by more than 0.001. Leaves the extent
    /// unchanged when there is no item configuration or row map.
    /// </summary>
    internal void SyncExtentToPanel( PanelBase panel )
    {
      if( panel == null || panel.ParentListBox == null )
        return;

      var configuration = panel.ParentListBox.GetContainerFactory( ConfigurationType.Item );
      if( configuration == null )
        return;

      this.EnsureRowMap( panel, configuration.PrepareSize );
      if( m_rowMap == null )
        return;

      long itemCount = panel.ParentListBox.DataSourceEnumeratorWrapper.ItemCount;
      double distance = WrapExtentHelper.ComputeExtentDistance( m_rowMap, itemCount, panel );
      double newExtent = Math.Ceiling( itemCount * distance );

      if( this.GetScrollOrientation() == Orientation.Vertical )
      {
        if( Math.Abs( panel.ExtentHeight - newExtent ) > 0.001 )
        {
          panel.ExtentHeight = newExtent;
        }
      }
      else
      {
        if( Math.Abs( panel.ExtentWidth - newExtent ) > 0.001 )
        {
          panel.ExtentWidth = newExtent;
        }
      }
    }

    /// <summary>
    /// Scroll range is extent minus viewport, never below 0. The existing row map is read without
    /// being rebuilt, so the row-based extent is used only after another call has built the map;
    /// otherwise the panel's current extent applies.
    /// </summary>
    internal double GetAccurateScrollableRange( PanelBase panel )
    {
      if( panel == null || panel.ParentListBox == null || m_rowMap == null )
      {
        if( panel == null )
          return 0;

        double fallback = this.GetScrollOrientation() == Orientation.Vertical
          ? panel.ExtentHeight - panel.ViewportHeight
          : panel.ExtentWidth - panel.ViewportWidth;
        return Math.Max( 0, fallback );
      }

      long itemCount = panel.ParentListBox.DataSourceEnumeratorWrapper.ItemCount;
      double distance = WrapExtentHelper.ComputeExtentDistance( m_rowMap, itemCount, panel );
      double newExtent = Math.Ceiling( itemCount * distance );

      double scrollable = this.GetScrollOrientation() == Orientation.Vertical
        ? newExtent - panel.ViewportHeight
        : newExtent - panel.ViewportWidth;
      return Math.Max( 0, scrollable );
    }

    #endregion

    #region IForcedOffsetBehaviorProvider

    /// <summary>
    /// With a row map the result is the offset of the row holding the enumerator's current item;
    /// otherwise the panel's scaled and clamped offset is used.
    /// </summary>
    double IForcedOffsetBehaviorProvider.GetItemOffsetForForcedContext( PanelBase panel, double itemOffset )
    {
      var configuration = panel.ParentListBox.GetContainerFactory( ConfigurationType.Item );
      if( configuration != null )
      {
        this.EnsureRowMap( panel, configuration.PrepareSize );
        if( m_rowMap != null )
        {
          return m_rowMap.GetOffsetForDataIndex( panel.EnumeratorHelper.CurrentIndex );
        }
      }

      return panel.GetScaledAndClampedItemOffsetFromCurrentIndex();
    }

    double IForcedOffsetBehaviorProvider.GetItemOffsetFromDataSourceEnumeratorIndex( PanelBase panel, long index )
    {
      var configuration = panel.ParentListBox.GetContainerFactory( ConfigurationType.Item );
      if( configuration != null )
      {
        this.EnsureRowMap( panel, configuration.PrepareSize );
        if( m_rowMap != null )
        {
          // In wrapped / forced-offset contexts, use the offset of the row
          // that contains the requested item.
          return m_rowMap.GetOffsetForDataIndex( index );
        }
      }

      // Without a row map, the panel's own index-to-offset conversion applies.
      return panel.GetScaledAndClampedItemOffsetFromIndex( index );
    }

    /// <summary>
    /// Forced offset syncing is turned off whenever the list box has any group description.
    /// </summary>
    bool IForcedOffsetBehaviorProvider.ShouldDisableForcedOffsetSync( PanelBase panel )
    {
      return panel.ParentListBox != null && panel.ParentListBox.GroupDescriptions.Count > 0;
    }

    #endregion

    #region IOrientedView and Impl

    //v1.0.1 : don't use public visibility either 'new or 'hide base', it will create confusions with IOrientedViewManager
    Orientation IOrientedView.Orientation
    {
      get
      {
        return this.Orientation;
      }
    }

    //don't use public visibility either 'new or 'hide base', it will create confusions with View
    Orientation IOrientedView.ScrollOrientation
    {
      get
      {
        return this.GetScrollOrientation();
      }
    }

    //private visibility to avoid any conflict
    void IOrientedViewManager.ArrangeElement(
      PanelBase panel,
      Size finalSize )
    {
      var offset = new Point();

      // Each container is arranged using its configuration's cached size.
      foreach( ListBoxContainer container in panel.Children )
      {
        var containerConfiguration = container.Configuration;
        var containerSize = containerConfiguration.CachedSize;
        container.Arrange( new Rect( offset, new Size( containerSize.Width, containerSize.Height ) ) );
      }
    }

    //v1.0.2 : changed for panel
    //private visibility to avoid any conflict
    double IOrientedViewManager.GetAverageContainerSize(
      PanelBase panel )
    {
      // Pixels per item along the scroll axis, e.g. a 600-pixel viewport height with
      // ItemsInViewport of 5 gives 120.
      var noWrapViewAnswer = 0.0;

      //scrollOrientation property is still the appropriate property to determine is scroll is horizontal or not here, because configs allways scale to viewport const size (2 non-resizable axis).
      if( this.GetScrollOrientation() == Orientation.Vertical )
      {
        noWrapViewAnswer = panel.ViewportSizeInPixels.Height / panel.ItemsInViewport;

      }
      else
      {
        noWrapViewAnswer = panel.ViewportSizeInPixels.Width / panel.ItemsInViewport;
      }

      return noWrapViewAnswer;
    }

    //private visibility to avoid any conflict
    double IOrientedViewManager.ItemsOffset( PanelBase panel )
    {
      // Reads the offset on the scroll axis, in the same units the core setters floor into a row
      // or column index.
      var context = panel;
      if( this.GetScrollOrientation() == Orientation.Vertical )
      {
        return context.VerticalOffset;
      }
      else
      {
        return context.HorizontalOffset;
      }
    }

    //private visibility to avoid any conflict
    double IOrientedViewManager.ItemsInViewport(
      PanelBase panel )
    {
      var context = panel;
      if( this.GetScrollOrientation() == Orientation.Vertical )
      {
        return context.ViewportHeight;
      }
      else
      {
        return context.ViewportWidth;
      }
    }

    //private visibility to avoid any conflict
    void IOrientedViewManager.SetOffset(
      PanelBase panel,
      double offset )
    {
      // Routes to the setter for the scroll axis, so clamping and enumerator moves apply.
      if( this.GetScrollOrientation() == Orientation.Vertical )
      {
        this.SetVerticalOffsetCore( panel, offset );
      }
      else
      {
        this.SetHorizontalOffsetCore( panel, offset );
      }
    }

    /// <summary>
    /// Per-axis setters; on the non-scroll axis the offset is only clamped and stored, with no
    /// enumerator move.
    /// </summary>
    void IOrientedViewManager.SetVerticalOffset(
      PanelBase panel,
      double offset )
    {
      this.SetVerticalOffsetCore( panel, offset );
    }

    void IOrientedViewManager.SetHorizontalOffset(
      PanelBase panel,
      double offset )
    {
      this.SetHorizontalOffsetCore( panel, offset );
    }

    /// <summary>
    /// Hands the offset to the panel's force method for the scroll axis instead of the clamping
    /// core setters.
    /// </summary>
    void IOrientedViewManager.ForceItemOffset( PanelBase panel, double offset )
    {
      if( this.GetScrollOrientation() == Orientation.Vertical )
      {
        panel.ForceVerticalOffset( offset );
      }
      else
      {
        panel.ForceHorizontalOffset( offset );
      }
    }

    /// <summary>
    /// A negative delta (wheel turned toward the user) scrolls down or right; zero or positive
    /// scrolls up or left.
    /// </summary>
    void IOrientedViewManager.ProcessMouseWheel(
      PanelBase panel,
      MouseWheelEventArgs e )
    {
      if( this.GetScrollOrientation() == Orientation.Vertical )
      {
        if( e.Delta < 0 )
        {
          panel.MouseWheelDown();
        }
        else
        {
          panel.MouseWheelUp();
        }
      }
      else
      {
        if( e.Delta < 0 )
        {
          panel.MouseWheelRight();
        }
        else
        {
          panel.MouseWheelLeft();
        }
      }
    }

    /// <summary>
    /// Interface entry points delegate to the internal methods of the same names.
    /// </summary>
    void IOrientedViewManager.SyncExtentToPanel( PanelBase panel )
    {
      this.SyncExtentToPanel( panel );
    }

    double IOrientedViewManager.GetAccurateScrollableRange( PanelBase panel )
    {
      return this.GetAccurateScrollableRange( panel );
    }

    #endregion
  }
}
