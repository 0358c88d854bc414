/*
 * Adds drag-to-resize to a toast shown over an owner element. The toast is resizable only when the
 * constructor's flag is set. Each time the template is applied, up to four edge thumbs are looked
 * up and their DragDelta events are hooked. The handlers clamp Width or Height between a small
 * minimum and the owner's size minus an owner-dependent offset. For the left and top edges, a
 * translation moves the toast so that its right or bottom side stays anchored. Opening and closing
 * changes are passed to the base class later through the dispatcher.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
  [TemplatePart( Name = PART_LeftThumb, Type = typeof( Thumb ) )]
  [TemplatePart( Name = PART_RightThumb, Type = typeof( Thumb ) )]
  [TemplatePart( Name = PART_TopThumb, Type = typeof( Thumb ) )]
  [TemplatePart( Name = PART_BottomThumb, Type = typeof( Thumb ) )]
  internal class MaterialHamburgerToast : MaterialToast
  {
    /// <summary>
    /// Defaults to false and is written only by the constructor, because the setter is private.
    /// Every drag handler returns immediately while it is false.
    /// </summary>
    internal static readonly DependencyProperty CanResizeProperty = DependencyProperty.Register( "CanResize", typeof( bool ), typeof( MaterialHamburgerToast ), new UIPropertyMetadata( false ) );

    private const string PART_LeftThumb = "PART_LeftThumb";
    private const string PART_RightThumb = "PART_RightThumb";
    private const string PART_TopThumb = "PART_TopThumb";
    private const string PART_BottomThumb = "PART_BottomThumb";

    /// <summary>
    /// These fields hold the thumbs found in the current template. A field stays null when the
    /// template has no part of that name, and that edge then has no resize handler.
    /// </summary>
    private Thumb _leftThumb;
    private Thumb _rightThumb;
    private Thumb _topThumb;
    private Thumb _bottomThumb;

    static MaterialHamburgerToast()
    {
      DefaultStyleKeyProperty.OverrideMetadata( typeof( MaterialHamburgerToast ), new FrameworkPropertyMetadata( typeof( MaterialHamburgerToast ) ) );
    }

    internal MaterialHamburgerToast( FrameworkElement owner, bool canResize ) : base( owner )
    {
      Licenser.VerifyLicense();
      this.IsAnimatingOpacity = false;
      this.CanResize = canResize;
    }

    internal bool CanResize
    {
      get
      {
        return ( bool )GetValue( CanResizeProperty );
      }
      private set
      {
        SetValue( CanResizeProperty, value );
      }
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      // The handlers are detached from the previous thumbs before the new ones are looked up.
      // Otherwise a reapplied template would leave handlers on the discarded thumbs, or attach a
      // second handler to the same thumb. Removing with a new delegate instance works because
      // delegates compare equal by target and method.
      if( _leftThumb != null )
      {
        _leftThumb.DragDelta -= new DragDeltaEventHandler( LeftThumb_DragDelta );
      }

      _leftThumb = Template.FindName( PART_LeftThumb, this ) as Thumb;

      if( _leftThumb != null )
      {
        _leftThumb.DragDelta += new DragDeltaEventHandler( LeftThumb_DragDelta );
      }

      if( _rightThumb != null )
      {
        _rightThumb.DragDelta -= new DragDeltaEventHandler( RightThumb_DragDelta );
      }

      _rightThumb = Template.FindName( PART_RightThumb, this ) as Thumb;

      if( _rightThumb != null )
      {
        _rightThumb.DragDelta += new DragDeltaEventHandler( RightThumb_DragDelta );
      }

      if( _topThumb != null )
      {
        _topThumb.DragDelta -= new DragDeltaEventHandler( TopThumb_DragDelta );
      }

      _topThumb = Template.FindName( PART_TopThumb, this ) as Thumb;

      if( _topThumb != null )
      {
        _topThumb.DragDelta += new DragDeltaEventHandler( TopThumb_DragDelta );
      }

      if( _bottomThumb != null )
      {
        _bottomThumb.DragDelta -= new DragDeltaEventHandler( BottomThumb_DragDelta );
      }

      _bottomThumb = Template.FindName( PART_BottomThumb, this ) as Thumb;

      if( _bottomThumb != null )
      {
        _bottomThumb.DragDelta += new DragDeltaEventHandler( BottomThumb_DragDelta );
      }
    }

    protected override void OnIsOpenChanged( bool oldValue, bool newValue )
    {
      // The base handling is queued at Normal priority, so it runs after the current call returns
      // instead of inline. The lambda captures oldValue and newValue, so the values are still
      // available when it runs.
      Dispatcher.BeginInvoke( System.Windows.Threading.DispatcherPriority.Normal, new Action( () =>
      {
        base.OnIsOpenChanged( oldValue, newValue );
      } ) );
    }

    protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
    {
      return new Xceed.Wpf.Toolkit.Core.UIAutomation.GenericAutomationPeer( this );
    }

    /// <summary>
    /// Returns 0 unless the owner is a Window. For a Window, it adds system resize-frame metrics,
    /// plus the caption height in the second case.
    /// </summary>
    private double GetOwnerOffset()
    {
      if( this.GetOwner() is Window )
      {
        // && binds tighter than ||, so this case is TopRight in either sliding direction, or
        // TopLeft sliding horizontally.
        if( this.Location == MaterialToastLocationEnum.TopLeft && this.SlidingDirection == Orientation.Horizontal
        || this.Location == MaterialToastLocationEnum.TopRight
        )
        {
          return SystemParameters.ResizeFrameHorizontalBorderHeight + SystemParameters.ResizeFrameVerticalBorderWidth * 2;
        }
        else
        {
          return SystemParameters.WindowCaptionHeight + SystemParameters.ResizeFrameHorizontalBorderHeight + SystemParameters.ResizeFrameVerticalBorderWidth;
        }
      }

      return 0;
    }

    private void LeftThumb_DragDelta( object sender, DragDeltaEventArgs e )
    {
      if( !CanResize )
      {
        return;
      }

      var offset = GetOwnerOffset();

      // Dragging left gives a negative HorizontalChange, which grows the width. Example:
      // ActualWidth 200, change -30, owner width 800, offset 0 gives Width = min(max(10 + thumb +
      // 0, 230), 800) = 230.
      Width = Math.Min( Math.Max( 10 + _leftThumb.ActualWidth + offset, ActualWidth - e.HorizontalChange ), GetOwner().ActualWidth - offset );
      // Continuing the example, the toast is shifted 800 - 0 - 230 = 570 on X. The shift is
      // recomputed from Width on each drag, so the right side stays at the same place while the
      // left edge moves.
      RenderTransform = new TranslateTransform( GetOwner().ActualWidth - offset - Width, 0 );
    }

    private void RightThumb_DragDelta( object sender, DragDeltaEventArgs e )
    {
      if( !CanResize )
      {
        return;
      }

      var offset = GetOwnerOffset();

      // The minimum here leaves out the offset, and no transform is needed because the left side
      // stays where it is. Dragging right adds to the width, up to the owner width minus the
      // offset.
      Width = Math.Min( Math.Max( 10 + _rightThumb.ActualWidth, ActualWidth + e.HorizontalChange ), GetOwner().ActualWidth - offset );
    }

    private void TopThumb_DragDelta( object sender, DragDeltaEventArgs e )
    {
      if( !CanResize )
      {
        return;
      }

      var offset = GetOwnerOffset();

      // This is the vertical counterpart of the left thumb. Dragging up gives a negative
      // VerticalChange, which grows the height, and the clamp uses ActualHeight values.
      Height = Math.Min( Math.Max( 10 + _topThumb.ActualHeight + offset, ActualHeight - e.VerticalChange ), GetOwner().ActualHeight - offset );
      // Shifts the toast down by the remaining owner height, so its bottom stays fixed as the top
      // edge moves.
      RenderTransform = new TranslateTransform( 0, GetOwner().ActualHeight - offset - Height );
    }

    private void BottomThumb_DragDelta( object sender, DragDeltaEventArgs e )
    {
      if( !CanResize )
      {
        return;
      }

      var offset = GetOwnerOffset();

      Height = Math.Min( Math.Max( 10 + _bottomThumb.ActualHeight, ActualHeight + e.VerticalChange ), GetOwner().ActualHeight - offset );
    }
  }
}
