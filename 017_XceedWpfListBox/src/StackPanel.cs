/*
 * Lays out list box containers in one line, vertical or horizontal, on top of the shared PanelBase
 * machinery. The Orientation property picks the positioning function, and every axis-dependent
 * override (offsets, viewport, extent distance, transitions, mouse wheel) branches on it, so the
 * scrolling axis is always the stacking axis. Offset changes, from the setters or from the scroll
 * manager callback, clamp the value, step the data enumerators by the whole-number change and then
 * ask the layout manager to refill the viewport.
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
  public sealed class StackPanel : PanelBase
  {
    public static readonly DependencyProperty OrientationProperty =
      DependencyProperty.Register( "Orientation", typeof( Orientation ), typeof( StackPanel ),
        new PropertyMetadata( Orientation.Vertical, new PropertyChangedCallback( OnOrientationChanged ) ) );

    /// <summary>
    /// OrientationProperty defaults to Vertical, and WPF does not raise the change callback for a
    /// default value, so the matching positioning function is set here.
    /// </summary>
    public StackPanel()
    {
      // by default orientation is vertical
      this.PositioningFunction = new VerticalPositioning();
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
    /// Only the positioning function is replaced; offsets and extent are left as they are.
    /// </summary>
    private static void OnOrientationChanged( DependencyObject sender, DependencyPropertyChangedEventArgs e )
    {
      PanelBase panel = sender as PanelBase;
      Orientation orientation = ( Orientation )e.NewValue;
      if( orientation == Orientation.Vertical )
      {
        panel.PositioningFunction = new VerticalPositioning();
      }
      else if( orientation == Orientation.Horizontal )
      {
        panel.PositioningFunction = new HorizontalPositioning();
      }
    }
    #endregion

    /// <summary>
    /// ItemOffset and ItemsInViewport both read the stacking axis only; the cross axis is ignored.
    /// </summary>
    internal override double ItemOffset
    {
      get
      {
        return ( this.Orientation == Orientation.Vertical )
          ? this.VerticalOffset
          : this.HorizontalOffset;
      }
    }

    internal override double ItemsInViewport
    {
      get
      {
        return ( this.Orientation == Orientation.Vertical )
          ? this.ViewportHeight
          : this.ViewportWidth;
      }
    }

    internal override void ForceItemOffset( double offset )
    {
      if( Orientation == Orientation.Vertical )
      {
        this.ForceVerticalOffset( offset );
      }
      else
      {
        this.ForceHorizontalOffset( offset );
      }
    }

    /// <summary>
    /// While layout is inhibited the arrange pass is skipped, flagged through
    /// ArrangeOverrideInhibited, and finalSize is returned unchanged.
    /// </summary>
    protected override Size ArrangeOverride( Size finalSize )
    {
      if( this.LayoutManager.IsLayoutInhibited )
      {
        this.ArrangeOverrideInhibited = true;
        return finalSize;
      }

      // position is never advanced, so every container is arranged at the panel origin. Its size
      // is the cached size along the stacking axis and finalSize across it, e.g. vertical with a
      // cached height of 40 and a final width of 300 gives a 300x40 rect at (0,0).
      Point position = new Point();
      if( this.Orientation == Orientation.Vertical )
      {
        // iterate all containers. getting their measured size and deciding how to layout them
        foreach( ListBoxContainer container in this.Children )
        {
          double height = container.Configuration.CachedSize.Height;
          container.Arrange( new Rect( position, new Size( finalSize.Width, height ) ) );
        }
      }
      else // horizontal 
      {
        // iterate all containers. getting their measured size and deciding how to layout them
        foreach( ListBoxContainer container in this.Children )
        {
          double width = container.Configuration.CachedSize.Width;
          container.Arrange( new Rect( position, new Size( width, finalSize.Height ) ) );
        }
      }

      // An existing RectangleGeometry clip is reused and resized to finalSize, so content outside
      // the panel bounds is cut off.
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
    /// Each configuration adds its PrepareSize along the stacking axis to the extent.
    /// </summary>
    internal override double GetConfigurationDistanceUsedForExtent( ListBoxContainerConfigurationBase configuration )
    {
      // Determine height used by container configuration
      if( this.Orientation == Orientation.Vertical )
        return configuration.PrepareSize.Height;

      // Determine width used by container configuration
      return configuration.PrepareSize.Width;
    }

    /// <summary>
    /// Mirrors ActualScrollIndex into the stacking-axis offset, then gives the scroll manager the
    /// scrollable range, e.g. extent 100 and viewport 20 give 80.
    /// </summary>
    internal override void OnScrollManagerActualScrollIndexChanged( object sender, EventArgs e )
    {
      if( this.Orientation == Orientation.Vertical )
      {
        // set the new offset without having to redo all the work. No need to invalidate scroll info either.
        this.SetVerticalOffsetCore( this.ScrollManager.ActualScrollIndex );

        // update the animation manager with the modified ListBox state
        this.ScrollManager.UpdateAnimationSettings( this.ExtentHeight - this.ViewportHeight );
      }
      else
      {
        // set the new offset without having to redo all the work. No need to invalidate scroll info either.
        this.SetHorizontalOffsetCore( this.ScrollManager.ActualScrollIndex );

        // update the animation manager with the modified ListBox state
        this.ScrollManager.UpdateAnimationSettings( this.ExtentWidth - this.ViewportWidth );
      }
    }

    /// <summary>
    /// Viewport pixels along the stacking axis divided by ItemsInViewport, e.g. 600 pixels over 12
    /// gives 50 per container.
    /// </summary>
    internal override double GetAverageContainerSize()
    {
      if( this.Orientation == Orientation.Vertical )
        return this.ViewportSizeInPixels.Height / this.ItemsInViewport;

      return this.ViewportSizeInPixels.Width / this.ItemsInViewport;
    }

    internal override ContainerLayoutMode GetPositioningContainerLayoutMode()
    {
      if( this.Orientation == Orientation.Vertical )
        return ContainerLayoutMode.Vertical;

      return ContainerLayoutMode.Horizontal;
    }

    internal override Orientation GetScrollingOrientation()
    {
      return this.Orientation;
    }

    /// <summary>
    /// Add, remove and scroll transitions take the stacking orientation so they animate along the
    /// scrolling axis.
    /// </summary>
    internal override AddingItemTransitionAnimation CreateAddingItemTransitionAnimation()
    {
      AddingItemTransitionAnimation addingTransition = base.CreateAddingItemTransitionAnimation();

      addingTransition.Orientation = this.Orientation;

      return addingTransition;
    }

    internal override RemovingItemTransitionAnimation CreateRemovingItemTransitionAnimation()
    {
      RemovingItemTransitionAnimation removingTransition = base.CreateRemovingItemTransitionAnimation();

      removingTransition.Orientation = this.Orientation;

      return removingTransition;
    }

    internal override TransitionAnimation CreateScrollingUpTransitionAnimation()
    {
      return new ScrollingUpTransitionAnimation( this.ParentListBox.AnimationSettings ) { Orientation = this.Orientation };
    }

    internal override TransitionAnimation CreateScrollingDownTransitionAnimation()
    {
      return new ScrollingDownTransitionAnimation( this.ParentListBox.AnimationSettings ) { Orientation = this.Orientation };
    }

    /// <summary>
    /// A negative delta scrolls down or right; zero or a positive delta scrolls up or left.
    /// </summary>
    internal override void ProcessMouseWheel( MouseWheelEventArgs e )
    {
      if( this.Orientation == Orientation.Vertical )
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
    /// Min then Max clamps to [0, ExtentWidth - ViewportWidth]; if the extent is smaller than the
    /// viewport, Max wins and the offset is 0. E.g. extent 50, viewport 10 and a request of 45 give
    /// 40.
    /// </summary>
    internal override void SetHorizontalOffsetCore( double offset )
    {
      offset = Math.Min( offset, this.ExtentWidth - this.ViewportWidth );
      offset = Math.Max( 0, offset );

      if( offset != this.HorizontalOffset )
      {
        // if we are scrolling horizontally
        if( this.Orientation == Orientation.Horizontal )
        {
          // The enumerators move by whole steps only: current 1.2 and target 3.7 truncate to 1 and
          // 3, a move of 2, while a fractional change inside the same integer moves nothing but
          // still stores the offset. This stepping happens only when horizontal is the stacking
          // axis.
          long targetOffset = ( long )offset;
          long currentOffset = ( long )this.HorizontalOffset;

          // move the enumerators to reflect the new offset
          long delta = ( targetOffset - currentOffset );

          if( delta != 0 )
            this.EnumeratorHelper.Move( delta );
        }

        this.HorizontalOffset = offset;

        if( this.ForceInvalidateScrollInfo )
          this.InvalidateScrollInfo();

        this.LayoutManager.UpdateViewportContent( new Size( this.ActualWidth, this.ActualHeight ) );
      }
    }

    /// <summary>
    /// Same clamp and enumerator stepping as the horizontal setter; InvalidateScrollInfo runs only
    /// when ForceInvalidateScrollInfo is set, which lets the scroll manager callback update the
    /// offset without it.
    /// </summary>
    internal override void SetVerticalOffsetCore( double offset )
    {
      offset = Math.Min( offset, this.ExtentHeight - this.ViewportHeight );
      offset = Math.Max( 0, offset );

      if( offset != this.VerticalOffset )
      {
        // if we are scrolling vertically
        if( this.Orientation == Orientation.Vertical )
        {
          long targetOffset = ( long )offset;
          long currentOffset = ( long )this.VerticalOffset;

          // move the enumerators to reflect the new offset
          long delta = ( targetOffset - currentOffset );

          if( delta != 0 )
            this.EnumeratorHelper.Move( delta );
        }

        this.VerticalOffset = offset;

        if( this.ForceInvalidateScrollInfo )
          this.InvalidateScrollInfo();

        this.LayoutManager.UpdateViewportContent( this.RenderSize );
      }
    }
  }
}
