/*
 * Implements a horizontal scroll bar whose layout, painting and value mapping are delegated to the
 * Theme. The base class provides the value, the five part rectangles and a ScrollingState. This
 * class turns mouse drags into thumb positions and keeps the thumb inside the track while the
 * cursor is near the bar. If the cursor wanders too far away, the drag reverts to the value saved
 * before dragging. UIState maps the current state to flags for the theme, and the two Update
 * methods call the theme to rebuild the part rectangles from a value or from a thumb position.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Xceed.UI;

namespace Xceed.Editors
{
  [ToolboxBitmap( typeof( Xceed.Editors.WinHorizontalScrollBar ) )]
  [ToolboxItem( true )]
  [Designer( "Xceed.Editors.Design.BaseDesigner,Xceed.Editors.Design" )]
  public class WinHorizontalScrollBar : WinScrollBar, ICloneable
  {
    // [ Constructors ] -----------------------------------------------------

    [EditorBrowsable( EditorBrowsableState.Never )]
    public WinHorizontalScrollBar( Type callerType )
      : base( callerType )
    {
      AccessibleName = "Horizontal";
      AccessibleDescription = "Used to change the horizontal viewing area";

      this.Width = 2 * SystemInformation.HorizontalScrollBarArrowWidth;
      // ResetSize replaces the whole Size with DefaultSize, so after it runs the width is 100 and
      // the height is the system bar height.
      this.ResetSize();
    }

    public WinHorizontalScrollBar()
    {
      AccessibleName = "Horizontal";
      AccessibleDescription = "Used to change the horizontal viewing area";

      this.Width = 2 * SystemInformation.HorizontalScrollBarArrowWidth;
      this.ResetSize();
    }

    /// <summary>
    /// Copy constructor used by Clone; copying is left to the base constructor.
    /// </summary>
    protected WinHorizontalScrollBar( WinHorizontalScrollBar template )
      : base( template )
    {
    }

    // [ Size Properties ] --------------------------------------------------

    private bool ShouldSerializeSize()
    {
      // Follows the WinForms designer's ShouldSerialize/Reset pattern, so Size is written only
      // when it differs from DefaultSize.
      return ( this.Size != this.DefaultSize );
    }

    protected override Size DefaultSize
    {
      get
      {
        // Height follows the system setting, so it changes with the user's display settings.
        return new Size( 100, SystemInformation.HorizontalScrollBarHeight );
      }
    }

    public void ResetSize()
    {
      this.Size = this.DefaultSize;
    }

    public virtual object Clone()
    {
      return new WinHorizontalScrollBar( this );
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    public override void AdjustToSystemColors()
    {
      // Picks up a changed system scroll bar height before the base class refreshes colours.
      this.Height = SystemInformation.HorizontalScrollBarHeight;
      base.AdjustToSystemColors();
    }

    // [ Events Mouse Handling  ]------------------------------------------

    protected override void OnMouseUp( MouseEventArgs e )
    {
      // Releasing the mouse during any drag state commits the thumb's final spot. Thumb.X -
      // PreviousButton.Right converts the thumb's client X into a track-relative position, the
      // form UpdateRectangleAndValueFromPosition takes.
      if( ( State == ScrollingState.MouseMovingThumb )
          || ( State == ScrollingState.MouseMovingThumbReallyTooFar )
          || ( State == ScrollingState.MouseMovingThumbTooFar ) )
      {
        UpdateRectangleAndValueFromPosition( Thumb.X - PreviousButton.Right );
      }

      base.OnMouseUp( e );
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      // Snapshots taken before any update in this call, so all bounds below use the layout as it
      // was when the move arrived.
      Rectangle previousThumb = Thumb;
      Rectangle previousButton = PreviousButton;
      Rectangle nextButton = NextButton;

      // If a mouse button is pressed, deal with it.
      if( e.Button == MouseButtons.Left )
      {
        if( ( State == ScrollingState.MouseMovingThumb )
            || ( State == ScrollingState.MouseMovingThumbReallyTooFar )
            || ( State == ScrollingState.MouseMovingThumbTooFar ) )
        {
          // Calculate the theorical position (where thumb would go if no limit)
          Point mousePos = new Point( e.X, e.Y );
          // ThumbHoldingPoint.X is treated as the grab offset within the thumb, so this is where
          // the thumb's left edge would go.
          int xNewPos = mousePos.X - ThumbHoldingPoint.X;

          // Calculate the mininum and maximum positions 
          int maxPosX = nextButton.Left - previousButton.Right - previousThumb.Width;

          // Mouse X range over which the thumb fits in the track. With a grab offset of 10, a
          // width of 200 and the numbers above, minPosX = 10 + 17 = 27 and maxDragPosX = 200 - 17
          // - 30 + 10 = 163.
          int minPosX = ThumbHoldingPoint.X + previousButton.Width;
          int maxDragPosX = this.Width - nextButton.Width - previousThumb.Width + ThumbHoldingPoint.X;

          // Check if we are still close enough to the scrollbar.
          Rectangle horizontalClientZone = Rectangle.Inflate( this.ClientRectangle, 35 /*x*/, 110 /*y*/ );

          // If it is within, paint as normal.
          if( horizontalClientZone.Contains( mousePos ) )
          {
            // In a too-far state the thumb stays pinned at an end until the cursor comes back into
            // the draggable range.
            if( ( State == ScrollingState.MouseMovingThumbTooFar )
                || ( State == ScrollingState.MouseMovingThumbReallyTooFar ) )
            {
              // Put again in the state where its possible to click on the thumb
              if( ( mousePos.X >= minPosX ) && ( mousePos.X <= maxDragPosX ) )
              {
                State = ScrollingState.MouseMovingThumb;
                xNewPos = mousePos.X - ThumbHoldingPoint.X;
              }
              else
              {
                // If we are at limit, jump to it and stay in this state.
                if( mousePos.X > maxDragPosX )
                {
                  UpdateRectangleAndValueFromPosition( maxPosX );
                  State = ScrollingState.MouseMovingThumbTooFar;
                }
                else if( mousePos.X < minPosX )
                {
                  UpdateRectangleAndValueFromPosition( 0 );
                  State = ScrollingState.MouseMovingThumbTooFar;
                }

                // This early return also skips base.OnMouseMove for this event.
                return; //do not update since we must stay in this state
              }
            }

            // Move the thumb to the new position.
            if( State == ScrollingState.MouseMovingThumb )
            {
              // A drag past either end pins the thumb at 0 or maxPosX and switches to
              // MouseMovingThumbTooFar.
              if( mousePos.X > maxDragPosX )
              {
                UpdateRectangleAndValueFromPosition( maxPosX );
                State = ScrollingState.MouseMovingThumbTooFar;
              }
              else if( mousePos.X < minPosX )
              {
                UpdateRectangleAndValueFromPosition( 0 );
                State = ScrollingState.MouseMovingThumbTooFar;
              }
              else
              {
                // Converts the thumb's left edge to a track-relative position. With the numbers
                // above, a mouse at X 100 gives 100 - 10 - 17 = 73.
                UpdateRectangleAndValueFromPosition( xNewPos - previousButton.Right );
              }
            }
          }
          else
          {
            // Go in other state -> no update unless back in horizontal client zone.
            State = ScrollingState.MouseMovingThumbReallyTooFar;

            // Get back to the value saved before dragging
            Value = SavedValue;
            // Leaving the zone cancels the drag's effect: the value reverts to SavedValue and
            // listeners get a ThumbTrack event with it.
            OnScroll( new ScrollEventArgs( ScrollEventType.ThumbTrack, Value ) );
            // Forces a synchronous repaint so the restored thumb shows at once.
            this.Update();
          }
        }
      }

      base.OnMouseMove( e );
    }

    /// <summary>
    /// Builds the flags for the theme. A disabled bar gets only Disabled; otherwise at most one
    /// state flag is set, and states not listed add none. All three drag states paint the thumb as
    /// pressed.
    /// </summary>
    protected ScrollBarUIState UIState
    {
      get
      {
        int flags = 0;

        if( !this.Enabled )
        {
          flags |= (int)ScrollBarUIState.Disabled;
        }
        else
        {
          switch( State )
          {
            case ScrollingState.MouseHoldingNextButton:
              flags |= (int)ScrollBarUIState.NextButtonDown;
              break;
            case ScrollingState.MouseHoldingNextShaft:
              flags |= (int)ScrollBarUIState.NextShaftDown;
              break;
            case ScrollingState.MouseHoldingPreviousButton:
              flags |= (int)ScrollBarUIState.PreviousButtonDown;
              break;
            case ScrollingState.MouseHoldingPreviousShaft:
              flags |= (int)ScrollBarUIState.PreviousShaftDown;
              break;
            case ScrollingState.MouseMovingThumb:
            case ScrollingState.MouseMovingThumbTooFar:
            case ScrollingState.MouseMovingThumbReallyTooFar:
              flags |= (int)ScrollBarUIState.ThumbDown;
              break;
            case ScrollingState.MouseOverNextButton:
              flags |= (int)ScrollBarUIState.NextButtonHot;
              break;
            case ScrollingState.MouseOverPreviousButton:
              flags |= (int)ScrollBarUIState.PreviousButtonHot;
              break;
            case ScrollingState.MouseOverThumb:
              flags |= (int)ScrollBarUIState.ThumbHot;
              break;
          }
        }

        return new ScrollBarUIState( flags );
      }
    }

    // [ Events Paint ] -------------------------------------------------------

    protected override void OnPaint( PaintEventArgs e )
    {
      Graphics g = e.Graphics;

      // The theme draws all five parts from the rectangles last stored by the Update methods.
      Theme.PaintHorizontalScrollBar( g, this.ClientRectangle, this.UIState, this.ForeColor, this.BackColor, 1,
                                     PreviousButton, PreviousShaft, Thumb, NextShaft, NextButton );

      base.OnPaint( e );
    }

    // [ AccessibilityObject ] -------------------------------------------------

    protected override AccessibleObject CreateAccessibilityInstance()
    {
      return new HorizontalScrollBarAccessibleObject( this );
    }

    // [ Internals ] ---------------------------------------------------------

    internal override void LargeScrollNextUpToMouse()
    {
      // Cursor position converted to client coordinates so it can be compared with the thumb
      // rectangle.
      Point p = this.PointToClient( Cursor.Position );
      Rectangle clientRect = this.ClientRectangle;
      Rectangle thumbRect = this.Thumb;

      // Scrolls only while the cursor is inside the bar and at or right of the thumb's right edge,
      // so a held shaft stops paging once the thumb reaches the mouse.
      if( !clientRect.Contains( p ) || ( p.X < thumbRect.Right ) || ( p.X <= thumbRect.X ) )
      {
        return;
      }

      // Revert Next and Previous
      if( this.RightToLeft == RightToLeft.Yes )
      {
        // In right-to-left layout the right-hand side means the previous direction, so the
        // previous shaft is repainted and the page moves back.
        this.Invalidate( this.PreviousShaft );
        this.LargeScrollPrevious();
      }
      else
      {
        this.Invalidate( this.NextShaft );
        this.LargeScrollNext();
      }
    }

    internal override void LargeScrollPreviousUpToMouse()
    {
      Point p = this.PointToClient( Cursor.Position );
      Rectangle clientRect = this.ClientRectangle;
      Rectangle thumbRect = this.Thumb;

      // Scrolls only while the cursor is inside the bar and at or left of the thumb's left edge.
      if( !clientRect.Contains( p ) || ( p.X >= thumbRect.Right ) || ( p.X > thumbRect.X ) )
      {
        return;
      }

      // Revert Next and Previous
      if( this.RightToLeft == RightToLeft.Yes )
      {
        this.Invalidate( this.NextShaft );
        this.LargeScrollNext();
      }
      else
      {
        this.Invalidate( this.PreviousShaft );
        this.LargeScrollPrevious();
      }
    }

    internal override void UpdateRectanglesWithValue()
    {
      Rectangle previousButton = Rectangle.Empty;
      Rectangle previousShaft = Rectangle.Empty;
      Rectangle thumb = Rectangle.Empty;
      Rectangle nextShaft = Rectangle.Empty;
      Rectangle nextButton = Rectangle.Empty;

      Rectangle clientRectangle = this.ClientRectangle;

      // The maximum passed is the highest value the thumb can reach, Maximum - LargeChange + 1.
      // For example, Maximum 100 with LargeChange 10 gives 91.
      Theme.CalculateHorizontalScrollBarRectangles(
          clientRectangle,
          this.UIState,
          this.RightToLeft == RightToLeft.Yes,
          Minimum,
          Maximum - this.LargeChange + 1,
          Value,
          this.LargeChange,
          ref previousButton,
          ref previousShaft,
          ref thumb,
          ref nextShaft,
          ref nextButton );

      // Stored rectangles drive OnPaint, hit testing and the drag bounds in OnMouseMove.
      this.PreviousButton = previousButton;
      this.PreviousShaft = previousShaft;
      this.Thumb = thumb;
      this.NextShaft = nextShaft;
      this.NextButton = nextButton;
    }

    internal override void UpdateFromThumbPosition( int position, out int newValue )
    {
      // The reverse mapping: the theme takes a track-relative thumb position and returns the
      // matching value in newValue plus the new rectangles. This overload takes the right-to-left
      // flag after LargeChange.
      newValue = 0;

      Rectangle previousButton = Rectangle.Empty;
      Rectangle previousShaft = Rectangle.Empty;
      Rectangle thumb = Rectangle.Empty;
      Rectangle nextShaft = Rectangle.Empty;
      Rectangle nextButton = Rectangle.Empty;

      Rectangle clientRectangle = this.ClientRectangle;

      Theme.CalculateHorizontalScrollBarRectangles(
          clientRectangle,
          this.UIState,
          Minimum,
          Maximum - this.LargeChange + 1,
          position,
          this.LargeChange,
          this.RightToLeft == RightToLeft.Yes,
          ref newValue,
          ref previousButton,
          ref previousShaft,
          ref thumb,
          ref nextShaft,
          ref nextButton );

      this.PreviousButton = previousButton;
      this.PreviousShaft = previousShaft;
      this.Thumb = thumb;
      this.NextShaft = nextShaft;
      this.NextButton = nextButton;
    }
  }
}
