/*
 * Adds edge and corner resizing to a child window through thumbs found in its control template.
 * OnApplyTemplate collects the thumbs, hooks each one to a drag handler and sets resize cursors.
 * Each drag then turns pointer movement into new Width, Height, Left or Top values. Corner
 * handlers reuse the vertical and horizontal edge handlers in turn, and the edge handlers read
 * IsResizable on every drag.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
  [TemplatePart( Name = PART_LeftThumb, Type = typeof( Thumb ) )]
  [TemplatePart( Name = PART_RightThumb, Type = typeof( Thumb ) )]
  [TemplatePart( Name = PART_TopThumb, Type = typeof( Thumb ) )]
  [TemplatePart( Name = PART_BottomThumb, Type = typeof( Thumb ) )]
  [TemplatePart( Name = PART_TopLeftThumb, Type = typeof( Thumb ) )]
  [TemplatePart( Name = PART_TopRightThumb, Type = typeof( Thumb ) )]
  [TemplatePart( Name = PART_BottomLeftThumb, Type = typeof( Thumb ) )]
  [TemplatePart( Name = PART_BottomRightThumb, Type = typeof( Thumb ) )]
  public class ResizableChildWindow : ChildWindow
  {
    /// <summary>
    /// Defaults to true, and changes are routed through OnIsResizableChanged so the thumb cursors
    /// follow the value.
    /// </summary>
    public static readonly DependencyProperty IsResizableProperty = DependencyProperty.Register( "IsResizable", typeof( bool ), typeof( ResizableChildWindow ), new FrameworkPropertyMetadata( true, OnIsResizableChanged ) );

    private const string PART_LeftThumb = "PART_LeftThumb";
    private const string PART_RightThumb = "PART_RightThumb";
    private const string PART_TopThumb = "PART_TopThumb";
    private const string PART_BottomThumb = "PART_BottomThumb";
    private const string PART_TopLeftThumb = "PART_TopLeftThumb";
    private const string PART_TopRightThumb = "PART_TopRightThumb";
    private const string PART_BottomLeftThumb = "PART_BottomLeftThumb";
    private const string PART_BottomRightThumb = "PART_BottomRightThumb";
    /// <summary>
    /// Each field stays null until the template supplies the matching part, and every use checks
    /// for null, so a template may omit any thumb.
    /// </summary>
    private Thumb _leftThumb = null;
    private Thumb _rightThumb = null;
    private Thumb _topThumb = null;
    private Thumb _bottomThumb = null;
    private Thumb _topLeftThumb = null;
    private Thumb _topRightThumb = null;
    private Thumb _bottomLeftThumb = null;
    private Thumb _bottomRightThumb = null;
    static ResizableChildWindow()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( ResizableChildWindow ), new FrameworkPropertyMetadata( typeof( ResizableChildWindow ) ) );
    }

    /// <summary>
    /// Forwards the static property callback to the instance, so subclasses can override the
    /// reaction.
    /// </summary>
    private static void OnIsResizableChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ( d as ResizableChildWindow ).OnIsResizableChanged( e );
    }

    /// <summary>
    /// Only the cursors change here. The drag handlers check IsResizable themselves to stop
    /// resizing.
    /// </summary>
    protected virtual void OnIsResizableChanged( DependencyPropertyChangedEventArgs e )
    {
      if( ( bool )e.NewValue )
      {
        this.SetThumbsCursor();
      }
      else
      {
        this.ClearThumbsCursor();
      }
    }

    public bool IsResizable
    {
      get
      {
        return ( bool )GetValue( IsResizableProperty );
      }
      set
      {
        SetValue( IsResizableProperty, value );
      }
    }

    protected void SetThumbsCursor()
    {
      if( _leftThumb != null )
        _leftThumb.Cursor = Cursors.SizeWE;
      if( _rightThumb != null )
        _rightThumb.Cursor = Cursors.SizeWE;
      if( _topThumb != null )
        _topThumb.Cursor = Cursors.SizeNS;
      if( _bottomThumb != null )
        _bottomThumb.Cursor = Cursors.SizeNS;
      if( _topLeftThumb != null )
        _topLeftThumb.Cursor = Cursors.SizeNWSE;
      if( _topRightThumb != null )
        _topRightThumb.Cursor = Cursors.SizeNESW;
      if( _bottomLeftThumb != null )
        _bottomLeftThumb.Cursor = Cursors.SizeNESW;
      if( _bottomRightThumb != null )
        _bottomRightThumb.Cursor = Cursors.SizeNWSE;
    }

    /// <summary>
    /// Null cursors mean the thumbs no longer show a resize cursor of their own.
    /// </summary>
    protected void ClearThumbsCursor()
    {
      if( _leftThumb != null )
        _leftThumb.Cursor = null;
      if( _rightThumb != null )
        _rightThumb.Cursor = null;
      if( _topThumb != null )
        _topThumb.Cursor = null;
      if( _bottomThumb != null )
        _bottomThumb.Cursor = null;
      if( _topLeftThumb != null )
        _topLeftThumb.Cursor = null;
      if( _topRightThumb != null )
        _topRightThumb.Cursor = null;
      if( _bottomLeftThumb != null )
        _bottomLeftThumb.Cursor = null;
      if( _bottomRightThumb != null )
        _bottomRightThumb.Cursor = null;
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();

      if( _leftThumb != null )
        _leftThumb.DragDelta -= OnLeftThumbDragDelta;
      if( _rightThumb != null )
        _rightThumb.DragDelta -= OnLeftThumbDragDelta;
      if( _topThumb != null )
        _topThumb.DragDelta -= OnLeftThumbDragDelta;
      if( _bottomThumb != null )
        _bottomThumb.DragDelta -= OnLeftThumbDragDelta;
      if( _topLeftThumb != null )
        _topLeftThumb.DragDelta -= OnLeftThumbDragDelta;
      if( _topRightThumb != null )
        _topRightThumb.DragDelta -= OnLeftThumbDragDelta;
      if( _bottomLeftThumb != null )
        _bottomLeftThumb.DragDelta -= OnLeftThumbDragDelta;
      if( _bottomRightThumb != null )
        _bottomRightThumb.DragDelta -= OnLeftThumbDragDelta;

      // The as casts leave a field null when a part is missing or is not a Thumb, instead of
      // throwing.
      _leftThumb = GetTemplateChild( PART_LeftThumb ) as Thumb;
      _rightThumb = GetTemplateChild( PART_RightThumb ) as Thumb;
      _topThumb = GetTemplateChild( PART_TopThumb ) as Thumb;
      _bottomThumb = GetTemplateChild( PART_BottomThumb ) as Thumb;
      _topLeftThumb = GetTemplateChild( PART_TopLeftThumb ) as Thumb;
      _topRightThumb = GetTemplateChild( PART_TopRightThumb ) as Thumb;
      _bottomLeftThumb = GetTemplateChild( PART_BottomLeftThumb ) as Thumb;
      _bottomRightThumb = GetTemplateChild( PART_BottomRightThumb ) as Thumb;

      if( _leftThumb != null )
        _leftThumb.DragDelta += OnLeftThumbDragDelta;
      if( _rightThumb != null )
        _rightThumb.DragDelta += OnRightThumbDragDelta;
      if( _topThumb != null )
        _topThumb.DragDelta += OnTopThumbDragDelta;
      if( _bottomThumb != null )
        _bottomThumb.DragDelta += OnBottomThumbDragDelta;
      if( _topLeftThumb != null )
        _topLeftThumb.DragDelta += OnTopLeftThumbDragDelta;
      if( _topRightThumb != null )
        _topRightThumb.DragDelta += OnTopRightThumbDragDelta;
      if( _bottomLeftThumb != null )
        _bottomLeftThumb.DragDelta += OnBottomLeftThumbDragDelta;
      if( _bottomRightThumb != null )
        _bottomRightThumb.DragDelta += OnBottomRightThumbDragDelta;

      // Runs after the new thumbs are stored, because SetThumbsCursor works on the fields.
      SetThumbsCursor();
    }

    private void OnLeftThumbDragDelta( object sender, DragDeltaEventArgs e )
    {
      if( this.IsResizable == false )
        return;

      // Dragging the left edge grows the width by the leftward movement. Width 200 with a
      // HorizontalChange of -10 gives 210, and Left shifts by -10, so the right edge stays put.
      var newWidth = ActualWidth - e.HorizontalChange;

      // Both size limits are strict, so a width exactly at MinWidth or MaxWidth is refused. The
      // third test is the same as Left + HorizontalChange > 0: with Left 5 and a change of -8,
      // Left would be -3, so the move is refused and the left edge never reaches zero or below.
      if( newWidth > this.MinWidth && newWidth < this.MaxWidth && ( newWidth < this.ActualWidth + this.Left ) )
      {
        // Width and Left change together or not at all. SetCurrentValue leaves any binding on them
        // in place.
        SetCurrentValue( WidthProperty, newWidth );

        var newLeft = this.Left + e.HorizontalChange;
        SetCurrentValue( WindowControl.LeftProperty, newLeft );
      }
    }

    private void OnRightThumbDragDelta( object sender, DragDeltaEventArgs e )
    {
      if( this.IsResizable == false )
        return;

      // Only Width changes here: a change of +15 on width 200 gives 215, provided it stays
      // strictly between MinWidth and MaxWidth.
      var newWidth = ActualWidth + e.HorizontalChange;

      if( newWidth > this.MinWidth && newWidth < this.MaxWidth )
        SetCurrentValue( WidthProperty, newWidth );
    }

    private void OnTopThumbDragDelta( object sender, DragDeltaEventArgs e )
    {
      if( this.IsResizable == false )
        return;

      // Mirrors the left edge vertically. Height grows by the opposite of VerticalChange, Top
      // moves by it, and the third test keeps the new Top above zero.
      var newHeight = ActualHeight - e.VerticalChange;

      if( newHeight > this.MinHeight && newHeight < this.MaxHeight && ( newHeight < this.ActualHeight + this.Top ) )
      {
        SetCurrentValue( HeightProperty, newHeight );

        var newTop = this.Top + e.VerticalChange;
        SetCurrentValue( WindowControl.TopProperty, newTop );
      }
    }

    private void OnBottomThumbDragDelta( object sender, DragDeltaEventArgs e )
    {
      if( this.IsResizable == false )
        return;

      var newHeight = ActualHeight + e.VerticalChange;

      if( newHeight > this.MinHeight && newHeight < this.MaxHeight )
        SetCurrentValue( HeightProperty, newHeight );
    }

    /// <summary>
    /// Runs the vertical handler and then the horizontal one with the same event. Each axis checks
    /// its own limits, so one can stop at a limit while the other keeps resizing.
    /// </summary>
    private void OnTopLeftThumbDragDelta( object sender, DragDeltaEventArgs e )
    {
      this.OnTopThumbDragDelta( sender, e );
      this.OnLeftThumbDragDelta( sender, e );
    }

    private void OnTopRightThumbDragDelta( object sender, DragDeltaEventArgs e )
    {
      this.OnTopThumbDragDelta( sender, e );
      this.OnRightThumbDragDelta( sender, e );
    }

    private void OnBottomLeftThumbDragDelta( object sender, DragDeltaEventArgs e )
    {
      this.OnBottomThumbDragDelta( sender, e );
      this.OnLeftThumbDragDelta( sender, e );
    }

    private void OnBottomRightThumbDragDelta( object sender, DragDeltaEventArgs e )
    {
      this.OnBottomThumbDragDelta( sender, e );
      this.OnRightThumbDragDelta( sender, e );
    }
  }
}
