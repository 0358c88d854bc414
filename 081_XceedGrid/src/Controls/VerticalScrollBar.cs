/*
 * A vertical scroll bar that hands both geometry and painting to a theme and keeps only the drag
 * logic itself. SaveValues begins a thumb drag by recording the value, the cursor Y and the grab
 * offset inside the thumb. OnMouseMove reads those to move the thumb, pins it at either end when
 * the cursor passes the track, and restores the saved value when the cursor strays far away.
 * UpdateRectanglesWithValue and UpdateFromThumbPosition rebuild the five part rectangles, from the
 * current value or from a thumb pixel position. UIState turns the scrolling state into the theme's
 * paint state for both.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid.UIStyle;

namespace Xceed.Grid.Controls
{
  [ToolboxItem( false )]
  internal class VerticalScrollBar : ScrollBar
  {
    public VerticalScrollBar()
      : this( ThemeCache.System )
    {
    }

    public VerticalScrollBar( Xceed.Grid.UIStyle.Theme theme )
      : base( theme )
    {
      this.AccessibleName = "Vertical";
      this.AccessibleDescription = "Used to change the vertical viewing area";

      // The starting height fits exactly the two arrow buttons. ResetSize then sets the width to
      // the system scroll bar width and keeps this height.
      this.Height = ( 2 * SystemInformation.VerticalScrollBarArrowHeight );
      this.ResetSize();
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      // The part rectangles are captured up front because UpdateRectangleAndValueFromPosition
      // replaces them during this call.
      Rectangle oldThumbRectangle = this.Thumb;

      Rectangle minusBt = this.PreviousButton;
      Rectangle plusBt = this.NextButton;


      if( e.Button == MouseButtons.Left )
      {
        if( ( State == ScrollingState.MouseMovingThumb )
            || ( State == ScrollingState.MouseMovingThumbReallyTooFar )
            || ( State == ScrollingState.MouseMovingThumbTooFar ) )
        {
          Point cursorPosition = this.PointToClient( Cursor.Position );
          int deltaPosition = cursorPosition.Y - this.ThumbHoldingPointPosition;
          int testThumbPosition = deltaPosition + oldThumbRectangle.Y;

          // This is the largest thumb offset in the track, counted from the previous button's
          // bottom. For example, with buttons at 0–17 and 83–100 and a 20-pixel thumb, it is 83 -
          // 17 - 20 = 46.
          int maxPosition = plusBt.Top - minusBt.Bottom - oldThumbRectangle.Height;

          // These are the cursor Y limits at which the thumb, still held at the same grab offset,
          // fits between the buttons. For example, with offset 5, 17-pixel buttons, height 100 and
          // a 20-pixel thumb, the limits are 22 and 100 - 17 - 20 + 5 = 68.
          int minCursorPosition = this.RelativeInThumbHoldingPoint + minusBt.Height;
          int maxCursorPosition = this.Height - plusBt.Height - oldThumbRectangle.Height + this.RelativeInThumbHoldingPoint;

          // The drag keeps tracking only while the cursor stays inside the client area grown by
          // 110 pixels on the left and right and 35 on the top and bottom. Beyond that, the thumb
          // snaps back.
          if( Rectangle.Inflate( this.ClientRectangle, 110, 35 ).Contains( cursorPosition ) )
          {
            // After a pinned or snapped-back state, normal dragging resumes only once the cursor
            // is back within the limits. The thumb position is then taken from the grab offset
            // rather than the delta. Otherwise the thumb stays pinned at the nearer end.
            if( ( State == ScrollingState.MouseMovingThumbTooFar ) || ( State == ScrollingState.MouseMovingThumbReallyTooFar ) )
            {
              if( ( cursorPosition.Y >= minCursorPosition ) && ( cursorPosition.Y <= maxCursorPosition ) )
              {
                State = ScrollingState.MouseMovingThumb;
                testThumbPosition = cursorPosition.Y - this.RelativeInThumbHoldingPoint;
              }
              else
              {
                if( cursorPosition.Y > maxCursorPosition )
                {
                  this.UpdateRectangleAndValueFromPosition( maxPosition );
                  State = ScrollingState.MouseMovingThumbTooFar;
                  return;
                }

                if( cursorPosition.Y < minCursorPosition )
                {
                  this.UpdateRectangleAndValueFromPosition( 0 );
                  State = ScrollingState.MouseMovingThumbTooFar;
                }

                // Both pinned branches leave here, before base.OnMouseMove runs.
                return;
              }
            }


            if( State == ScrollingState.MouseMovingThumb )
            {
              // Past either limit, the thumb is set to that end of the track and the state changes
              // to TooFar, so later moves go through the re-entry check above.
              if( cursorPosition.Y > maxCursorPosition )
              {
                this.UpdateRectangleAndValueFromPosition( maxPosition );
                State = ScrollingState.MouseMovingThumbTooFar;
              }
              else if( cursorPosition.Y < minCursorPosition )
              {
                this.UpdateRectangleAndValueFromPosition( 0 );
                State = ScrollingState.MouseMovingThumbTooFar;
              }
              else if( ( cursorPosition.Y >= minCursorPosition ) && ( cursorPosition.Y <= maxCursorPosition ) )
              {
                // Saving the cursor Y makes the next delta relative to this move. The position
                // handed on is relative to the track start, so the previous button's bottom is
                // subtracted.
                this.ThumbHoldingPointPosition = cursorPosition.Y;
                this.UpdateRectangleAndValueFromPosition( testThumbPosition - minusBt.Bottom );
              }
            }
          }
          else
          {
            // Outside the tolerance zone, the value from the start of the drag is restored and a
            // ThumbTrack scroll is raised with it.
            State = ScrollingState.MouseMovingThumbReallyTooFar;
            this.Value = this.SavedValue;
            this.ThumbHoldingPointPosition = oldThumbRectangle.Y + cursorPosition.Y;
            this.OnScroll( new ScrollEventArgs( ScrollEventType.ThumbTrack, this.Value ) );
          }
        }
      }

      base.OnMouseMove( e );
    }

    /// <summary>
    /// A disabled control also forces State to Disabled as a side effect. States with no case here,
    /// such as the idle state, paint as Mouse_None.
    /// </summary>
    private ScrollBarState UIState
    {
      get
      {
        Rectangle clientRectangle = this.ClientRectangle;

        ScrollBarState state = ScrollBarState.Mouse_None;

        if( !this.Enabled )
        {
          State = ScrollingState.Disabled;
          state = ScrollBarState.Disabled;
        }
        else
        {
          switch( State )
          {
            case ScrollingState.MouseHoldingNextButton:
              state = ScrollBarState.Mouse_Pressed_Over_NextButton;
              break;
            case ScrollingState.MouseHoldingNextShaft:
              state = ScrollBarState.Mouse_Pressed_Over_NextShaft;
              break;
            case ScrollingState.MouseHoldingPreviousButton:
              state = ScrollBarState.Mouse_Pressed_Over_PreviousButton;
              break;
            case ScrollingState.MouseHoldingPreviousShaft:
              state = ScrollBarState.Mouse_Pressed_Over_PreviousShaft;
              break;
            case ScrollingState.MouseMovingThumb:
            case ScrollingState.MouseMovingThumbTooFar:
            case ScrollingState.MouseMovingThumbReallyTooFar:
              state = ScrollBarState.Mouse_Pressed_Moving_Thumb;
              break;
            case ScrollingState.MouseOverNextButton:
              state = ScrollBarState.Mouse_Over_NextButton;
              break;
            case ScrollingState.MouseOverPreviousButton:
              state = ScrollBarState.Mouse_Over_PreviousButton;
              break;
            case ScrollingState.MouseOverThumb:
              state = ScrollBarState.Mouse_Over_Thumb;
              break;
          }
        }

        return state;
      }
    }

    protected override void OnPaint( PaintEventArgs pe )
    {
      this.Theme.PaintVerticalScrollBar( pe.Graphics, this.ClientRectangle,
        this.UIState, 1d, this.PreviousButton, this.PreviousShaft, this.Thumb, this.NextShaft, this.NextButton );

      base.OnPaint( pe );
    }

    protected override void ResetSize()
    {
      this.Size = new Size( SystemInformation.VerticalScrollBarWidth, this.Height );
    }

    protected override AccessibleObject CreateAccessibilityInstance()
    {
      return new VerticalScrollBarAccessibleObject( this );
    }

    protected override void LargeScrollNextUpToMouse()
    {
      Point ptMouse = this.PointToClient( Cursor.Position );
      Rectangle rectClient = this.ClientRectangle;
      Rectangle rectThumb = this.Thumb;

      // The bar pages forward only while the cursor is inside the control and at or below the
      // thumb's bottom edge. Holding the lower shaft therefore stops paging once the thumb reaches
      // the cursor.
      if( rectClient.Contains( ptMouse ) &&
        ( ptMouse.Y >= rectThumb.Y + rectThumb.Height ) &&
        ( ptMouse.Y > rectThumb.Y ) )
      {
        this.Invalidate( this.NextShaft );
        this.LargeScrollNext();
      }
    }

    protected override void LargeScrollPreviousUpToMouse()
    {
      Point ptMouse = this.PointToClient( Cursor.Position );
      Rectangle rectClient = this.ClientRectangle;
      Rectangle rectThumb = this.Thumb;

      // This mirrors LargeScrollNextUpToMouse: it pages back only while the cursor is at or above
      // the thumb's top edge.
      if( rectClient.Contains( ptMouse ) &&
        ( ptMouse.Y < rectThumb.Y + rectThumb.Height ) &&
        ( ptMouse.Y <= rectThumb.Y ) )
      {
        this.Invalidate( this.PreviousShaft );
        this.LargeScrollPrevious();
      }
    }

    protected override void SaveValues( Point ptCursor )
    {
      Rectangle thumbRect = this.Thumb;
      // A drag starts here. For example, with the thumb top at 30 and a click at Y 36, the holding
      // point is 36 and the in-thumb offset is 6.
      this.State = ScrollingState.MouseMovingThumb;
      this.SavedValue = this.Value;
      this.ThumbHoldingPointPosition = ptCursor.Y;

      this.RelativeInThumbHoldingPoint = ptCursor.Y - thumbRect.Top;
    }

    protected override void UpdateRectanglesWithValue()
    {
      Rectangle clientRectangle = this.ClientRectangle;
      Rectangle pt, pss, t, nss, pb;

      // The theme gets Maximum - LargeChange + 1 as the top of the range, so the last full page is
      // not a thumb position. For example, Maximum 100 and LargeChange 10 give 91.
      this.Theme.CalculateVerticalScrollBarRectangles(
        clientRectangle,
        this.UIState,
        this.RightToLeft,
        this.Minimum,
        this.Maximum - this.LargeChange + 1, this.Value,
        this.LargeChange,
        out pt, out pss, out t, out nss, out pb );


      this.PreviousButton = pt;
      this.PreviousShaft = pss;
      this.Thumb = t;
      this.NextShaft = nss;
      this.NextButton = pb;
    }

    protected override void UpdateFromThumbPosition( int position, out int newValue )
    {
      newValue = 0;
      Rectangle upArrowRect = Rectangle.Empty;
      Rectangle upShaftRect = Rectangle.Empty;
      Rectangle leftThumbRect = Rectangle.Empty;
      Rectangle downShaftRect = Rectangle.Empty;
      Rectangle downArrowtRect = Rectangle.Empty;

      Rectangle clientRectangle = this.ClientRectangle;
      // This is the inverse of UpdateRectanglesWithValue. The theme maps a thumb pixel position
      // back to a value within the same reduced range and also returns the rebuilt rectangles.
      newValue = this.Theme.CalculateVerticalScrollBarRectanglesFromThumbPosition(
        clientRectangle,
        this.UIState,
        this.Minimum,
        this.Maximum - this.LargeChange + 1,
        position,
        this.LargeChange,
        out upArrowRect, out upShaftRect, out leftThumbRect, out downShaftRect, out downArrowtRect );

      // The out rectangles are stored in the same order, previous button to next button, so
      // OnPaint and the hit tests see the dragged layout.
      this.PreviousButton = upArrowRect;
      this.PreviousShaft = upShaftRect;
      this.Thumb = leftThumbRect;
      this.NextShaft = downShaftRect;
      this.NextButton = downArrowtRect;
    }
  }
}
