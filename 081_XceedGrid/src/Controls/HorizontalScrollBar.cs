/*
 * Lays out, paints and drags a horizontal scroll bar on top of the shared ScrollBar base. The
 * theme turns the current value into the five part rectangles, and during a thumb drag it turns a
 * pixel position back into a value. OnMouseMove runs a small state machine over MouseMovingThumb,
 * MouseMovingThumbTooFar and MouseMovingThumbReallyTooFar, using the cursor anchors that
 * SaveValues records on mouse down. UIState maps the base's scrolling state to the theme's paint
 * state and is fed both to layout and to painting. Paging while a shaft is held stops once the
 * thumb reaches the cursor.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Xceed.Grid.Controls
{
  [ToolboxItem(false)]
  class HorizontalScrollBar:ScrollBar
  {
    #region PUBLIC

    /// <summary>
    /// Uses the system theme held by ThemeCache.
    /// </summary>
    public HorizontalScrollBar():
    this(Xceed.Grid.UIStyle.ThemeCache.System)
    {
    }

    public HorizontalScrollBar( Xceed.Grid.UIStyle.Theme theme )
      : base( theme )
    {
      this.AccessibleName = "Horizontal";
      this.AccessibleDescription = "Used to change the horizontal viewing area";

      // The starting width fits the two arrow buttons. ResetSize then sets the height from the
      // system metric and keeps this width. The base constructor has already called ResetSize once
      // through AdjustToUserPreferences, before this width was set.
      this.Width = 2 * SystemInformation.HorizontalScrollBarArrowWidth;

      ResetSize();
    }

    /// <summary>
    /// Acts only while the left button is down and a thumb drag is in progress; every other move
    /// goes straight to the base hover logic.
    /// </summary>
    protected override void OnMouseMove( MouseEventArgs e )
    {
      // The part rectangles are copied before any update, so the calculations below use the layout
      // as it was when the move arrived.
      Rectangle Thumb = this.Thumb;
      Rectangle PreviousButton = this.PreviousButton;
      Rectangle NextButton = this.NextButton;

      // MouseButtons doesn't work here, we cannot use that
      if( e.Button == MouseButtons.Left ) // user is grabbing the thumb with the mouse
      {
        //Prevent the state to change if they keep the left button down and drag out of button
        if( this.State == ScrollingState.MouseMovingThumb 
          || this.State == ScrollingState.MouseMovingThumbReallyTooFar 
          || this.State == ScrollingState.MouseMovingThumbTooFar )
        {
          Point ptCursor = this.PointToClient( Cursor.Position );

          //Current Thumb position if we would not change its coordinate. 
          //Useful when looping around the value because of the holding thumb point position
          int unmodifiedNewThumbPosition = ptCursor.X - this.ThumbHoldingPointPosition;

          // Applies the cursor's shift since the last recorded anchor to the thumb's left edge.
          // Example: anchor 60, cursor 64 and thumb X 50 give 54.
          int thumbPosition = unmodifiedNewThumbPosition + Thumb.X;
          // Largest thumb offset, measured from the previous button's right edge, which is the
          // same origin UpdateRectangleAndValueFromPosition takes; offset 0 is the far left of the
          // shaft. Example: previous button right 17, next button left 183 and thumb width 40 give
          // 126.
          int maximumThumbPosition = NextButton.Left - PreviousButton.Right - Thumb.Width;
          //GoodXPosition is the minimum X client coordinate required for the ptCursor position 
          //to remain withing reasonable boundaries to allow the ScrollBar to scroll.
          int minimumStayGoodPosition = this.RelativeInThumbHoldingPoint + PreviousButton.Width;
          //GoodXPosition is the maximum X client coordinate required for the ptCursor position 
          //to remain withing reasonable boundaries to allow the ScrollBar to scroll.
          int maximumStayGoodPosition = Width - NextButton.Width - Thumb.Width + this.RelativeInThumbHoldingPoint;

          // Beyond a margin of 35 pixels to the left and right and 110 above and below the
          // control, the drag is treated as abandoned. Inside it, the good range keeps the grab
          // point over the shaft. With button widths 17, control width 200, thumb width 40 and a
          // grab 10 pixels into the thumb, the cursor must be between 27 and 153.
          if( Rectangle.Inflate( ClientRectangle, 35, 110 ).Contains( ptCursor ) )
          {
            // Coming back from a pinned or abandoned drag. Once the cursor returns to the good
            // range, the drag resumes with the thumb placed under the cursor at its original grab
            // offset, and the code falls through to the MouseMovingThumb block below.
            if( ( this.State == ScrollingState.MouseMovingThumbTooFar ) 
              || ( this.State == ScrollingState.MouseMovingThumbReallyTooFar ) )
            {
              //checking the next automatic position.
              if( ( ptCursor.X >= minimumStayGoodPosition ) && ( ptCursor.X <= maximumStayGoodPosition ) )
              {
                this.State = ScrollingState.MouseMovingThumb;

                //Moving back the thumb to it's right place.
                thumbPosition = ptCursor.X - this.RelativeInThumbHoldingPoint;
              }
              else
              {
                // Still outside the good range, so the thumb stays pinned at the nearer end of the
                // shaft.
                if( ( ptCursor.X > maximumStayGoodPosition ) )
                {
                  this.UpdateRectangleAndValueFromPosition( maximumThumbPosition );
                  this.State = ScrollingState.MouseMovingThumbTooFar;
                  // Returning here skips base.OnMouseMove, so the hover update is not run for this
                  // move.
                  return;
                }
                else if( ( ptCursor.X < minimumStayGoodPosition ) )
                {
                  this.UpdateRectangleAndValueFromPosition( 0 );
                  this.State = ScrollingState.MouseMovingThumbTooFar;
                  return;
                }

                //If not moving back the thumb let go
                return;
              }
            }

            // Normal drag. Outside the good range the thumb snaps to that end and the state
            // becomes MouseMovingThumbTooFar. Inside it, the anchor moves to the cursor so the
            // next move is measured from here.
            if( this.State == ScrollingState.MouseMovingThumb )
            {
              if( ptCursor.X > maximumStayGoodPosition )
              {
                //Bigger then the maximum, snap to the right.

                this.UpdateRectangleAndValueFromPosition( maximumThumbPosition );
                this.State = ScrollingState.MouseMovingThumbTooFar;
              }
              else if( ptCursor.X < minimumStayGoodPosition )
              {
                //Smaller then the minimum, snap to the left.
                this.UpdateRectangleAndValueFromPosition( 0 );
                this.State = ScrollingState.MouseMovingThumbTooFar;
              }
              else if( ( ptCursor.X >= minimumStayGoodPosition ) && ( ptCursor.X <= maximumStayGoodPosition ) )
              {
                // thumbPosition was already computed from the old anchor, so each move stays
                // incremental. Subtracting PreviousButton.Right turns the client X into a shaft
                // offset.
                this.ThumbHoldingPointPosition = ptCursor.X;

                this.UpdateRectangleAndValueFromPosition( thumbPosition - PreviousButton.Right );
              }
            }
          }
          else
          {
            // Using this state when the pointer is way off the scroll bar, 
            // we want the scroll bar to behave like an IE7 scroll bar.
            this.State = ScrollingState.MouseMovingThumbReallyTooFar;

            // Far off the control, the drag is undone and Value returns to the value saved on
            // mouse down. Because the state is no longer MouseMovingThumb, the Value setter
            // recomputes the rectangles from the value, which puts the thumb back.
            this.Value = this.SavedValue;
            this.ThumbHoldingPointPosition = Thumb.X + ptCursor.X;
            // Notify the subscribers of the restored thumb position.        
            this.OnScroll( new ScrollEventArgs( ScrollEventType.ThumbTrack, this.Value ) );
          }
        }
      }

      base.OnMouseMove( e );
    }

    /// <summary>
    /// Translates the base scrolling state into the theme's paint state; any state without a case,
    /// such as None, paints as Normal. Reading it while the control is disabled also sets State to
    /// Disabled, whose setter recomputes the rectangles.
    /// </summary>
    private Xceed.Grid.UIStyle.ScrollBarState UIState
    {
      get
      {
        Xceed.Grid.UIStyle.ScrollBarState state = Xceed.Grid.UIStyle.ScrollBarState.Normal;

        if( !this.Enabled )
        {
          this.State = ScrollingState.Disabled;
          state = Xceed.Grid.UIStyle.ScrollBarState.Disabled;
        }
        else
        {
          switch( this.State )
          {
            case ScrollingState.MouseHoldingNextButton:
              state = Xceed.Grid.UIStyle.ScrollBarState.HoldingNextButton;
              break;
            case ScrollingState.MouseHoldingNextShaft:
              state = Xceed.Grid.UIStyle.ScrollBarState.HoldingNextPaging;
              break;
            case ScrollingState.MouseHoldingPreviousButton:
              state = Xceed.Grid.UIStyle.ScrollBarState.HoldingPreviousButton;
              break;
            case ScrollingState.MouseHoldingPreviousShaft:
              state = Xceed.Grid.UIStyle.ScrollBarState.HoldingPreviousPaging;
              break;
            case ScrollingState.MouseMovingThumb:
            case ScrollingState.MouseMovingThumbTooFar:
            case ScrollingState.MouseMovingThumbReallyTooFar:
              state = Xceed.Grid.UIStyle.ScrollBarState.Moving;
              break;
            case ScrollingState.MouseOverNextButton:
              state = Xceed.Grid.UIStyle.ScrollBarState.MouseOverNextButton;
              break;
            case ScrollingState.MouseOverPreviousButton:
              state = Xceed.Grid.UIStyle.ScrollBarState.MouseOverPreviousButton;
              break;
            case ScrollingState.MouseOverThumb:
              state = Xceed.Grid.UIStyle.ScrollBarState.MouseOverThumb;
              break;
          }
        }

        return state;
      }
    }

    protected override void OnPaint( PaintEventArgs pe )
    {
      Graphics g = pe.Graphics;
      // Painting uses the rectangles last computed by UpdateRectanglesWithValue or
      // UpdateFromThumbPosition, together with the current UIState.
      Theme.PaintHorizontalScrollBar(g,
                                     ClientRectangle,
                                     UIState,
                                     1.0 /*SplitRatio*/,
                                     PreviousButton,
                                     PreviousShaft,
                                     Thumb,
                                     NextShaft,
                                     NextButton );
      base.OnPaint( pe );
    }

    /// <summary>
    /// Keeps the current width and takes the height from the system scroll bar metric. It runs at
    /// construction and when window preferences change.
    /// </summary>
    protected override void ResetSize()
    {
      this.Size = new Size( this.Width, SystemInformation.HorizontalScrollBarHeight );
    }

    protected override AccessibleObject CreateAccessibilityInstance()
    {
      // Reference object
      return new HorizontalScrollBarAccessibleObject( this );
    }

    /// <summary>
    /// Pages right only while the cursor is inside the control and at or beyond the thumb's right
    /// edge, so holding the shaft stops once the thumb reaches the pointer. Example: a thumb at 50
    /// with width 40 pages while the cursor X is 90 or more.
    /// </summary>
    protected override void LargeScrollNextUpToMouse()
    {
      Point ptCursor = this.PointToClient( Cursor.Position );
      Rectangle clientRectangle = this.ClientRectangle;
      Rectangle thumb = this.Thumb;

      //Check if mouse is still in client rectangle.
      if( clientRectangle.Contains( ptCursor )
        //Check if we are under the thumb.
        && ptCursor.X >= thumb.X + thumb.Width
        //Check if we are under the thumb but in the shaft.        
        && ptCursor.X > thumb.X )
      {
        this.Invalidate( this.NextShaft );
        this.LargeScrollNext();
      }
    }

    /// <summary>
    /// Pages left only while the cursor is inside the control and at or left of the thumb's left
    /// edge. With the thumb at 50, the cursor X must be at most 50.
    /// </summary>
    protected override void LargeScrollPreviousUpToMouse()
    {
      Point ptCursor = this.PointToClient( Cursor.Position );
      Rectangle clientRectangle = this.ClientRectangle;
      Rectangle thumb = this.Thumb;

      //Check if mouse is still in client rectangle.
      if( clientRectangle.Contains( ptCursor )
        //Check if we are under the thumb.
        && ptCursor.X < thumb.X + thumb.Width
        //Check if we are over the thumb but in the shaft.        
        && ptCursor.X <= thumb.X )
      {
        this.Invalidate( this.PreviousShaft );
        this.LargeScrollPrevious();
      }
    }

    /// <summary>
    /// Called from the base OnMouseDown when the thumb is pressed. It starts the drag, keeps the
    /// value to restore if the pointer strays far away, and records the cursor X as the moving
    /// anchor plus the fixed grab offset inside the thumb. Example: thumb left 50 and a press at X
    /// 62 give anchor 62 and offset 12.
    /// </summary>
    protected override void SaveValues( Point ptCursor )
    {
      Rectangle thumb = this.Thumb;

      this.State = ScrollingState.MouseMovingThumb;
      this.SavedValue = this.Value;
      this.ThumbHoldingPointPosition = ptCursor.X;
      this.RelativeInThumbHoldingPoint = ptCursor.X - thumb.Left;
    }

    /// <summary>
    /// Asks the theme for all five rectangles from the current value. The upper bound passed is the
    /// highest value scrolling reaches: Maximum 100 with LargeChange 5 gives 96. UIState is an
    /// input here, and State and Enabled changes rerun this method.
    /// </summary>
    protected override void UpdateRectanglesWithValue()
    {
      {
        Rectangle previousButton = Rectangle.Empty;
        Rectangle previousShaft = Rectangle.Empty;
        Rectangle thumb = Rectangle.Empty;
        Rectangle nextShaft = Rectangle.Empty;
        Rectangle nextButton = Rectangle.Empty;

        Rectangle clientRectangle = this.ClientRectangle;

        this.Theme.CalculateHorizontalScrollBarRectangles( clientRectangle,
                                                           this.UIState,
                                                           RightToLeft,
                                                           this.Minimum,
                                                           this.Maximum - this.LargeChange + 1,
                                                           this.Value,
                                                           this.LargeChange,
                                                           out previousButton,
                                                           out previousShaft,
                                                           out thumb,
                                                           out nextShaft,
                                                           out nextButton );

        this.PreviousButton = previousButton;
        this.PreviousShaft = previousShaft;
        this.Thumb = thumb;
        this.NextShaft = nextShaft;
        this.NextButton = nextButton;
      }
    }

    /// <summary>
    /// Reverse of UpdateRectanglesWithValue. The theme converts a thumb offset in pixels from the
    /// shaft start into a value in the same range and returns it through newValue, and the
    /// rectangles are replaced with the ones it computed for that offset.
    /// </summary>
    protected override void UpdateFromThumbPosition( int position, out int newValue )
    {
      newValue = 0;

      Rectangle previousButton = Rectangle.Empty;
      Rectangle previousShaft = Rectangle.Empty;
      Rectangle thumb = Rectangle.Empty;
      Rectangle nextShaft = Rectangle.Empty;
      Rectangle nextButton = Rectangle.Empty;

      Rectangle clientRectangle = this.ClientRectangle;

      newValue = this.Theme.CalculateHorizontalScrollBarRectanglesFromThumbPosition( clientRectangle,
                                                                              this.UIState,
                                                                              this.Minimum,
                                                                              this.Maximum - this.LargeChange + 1,
                                                                              position,
                                                                              this.LargeChange,
                                                                              out previousButton,
                                                                              out previousShaft,
                                                                              out thumb,
                                                                              out nextShaft,
                                                                              out nextButton );

      this.PreviousButton = previousButton;
      this.PreviousShaft = previousShaft;
      this.Thumb = thumb;
      this.NextShaft = nextShaft;
      this.NextButton = nextButton;
    }  

    #endregion
  }
}
