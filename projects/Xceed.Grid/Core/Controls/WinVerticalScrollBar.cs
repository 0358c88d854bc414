// Ported from 009_XceedEditors/src/WinVerticalScrollBar.cs (namespace Xceed.Grid.Controls, on the grid's WinScrollBar).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Xceed.UI;

namespace Xceed.Grid.Controls
{


  internal class WinVerticalScrollBar : WinScrollBar, System.ICloneable
  {

    public WinVerticalScrollBar()
      : base()
    {
      // Set default properties.
      this.AccessibleName = "Vertical";
      this.AccessibleDescription = "Used to change the vertical viewing area";

      this.Height = 2 * SystemInformation.VerticalScrollBarArrowHeight;

      // Set default value.
      this.ResetSize();
    }

    protected WinVerticalScrollBar( WinVerticalScrollBar template )
      : base( ( WinScrollBar )template )
    {
    }

    private bool ShouldSerializeSize()
    {
      // The size is serialized only when it differs from the system-width default.
      return base.Size != this.DefaultSize;
    }

    protected override System.Drawing.Size DefaultSize
    {
      get
      {
        // Width follows the system scroll bar width, so it changes with the system metrics.
        return new System.Drawing.Size( SystemInformation.VerticalScrollBarWidth, 100 );
      }
    }

    public void ResetSize()
    {
      base.Size = this.DefaultSize;
    }

    public virtual object Clone()
    {
      return new WinVerticalScrollBar( this );
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    public override void AdjustToSystemColors()
    {
      // The width is refreshed from the system metric before the base applies the colors.
      this.Width = SystemInformation.VerticalScrollBarWidth;

      base.AdjustToSystemColors();
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      // A drag ending in any drag state commits the thumb's current offset, so the value matches
      // where the thumb was last drawn.
      if( ( this.State == WinScrollBar.ScrollingState.MouseMovingThumb )
      || ( this.State == WinScrollBar.ScrollingState.MouseMovingThumbReallyTooFar )
      || ( this.State == WinScrollBar.ScrollingState.MouseMovingThumbTooFar ) )
      {
        this.UpdateRectangleAndValueFromPosition( this.Thumb.Y - this.PreviousButton.Bottom );
      }

      base.OnMouseUp( e );
    }

    /// <summary>
    /// Maps the interaction state to one paint flag; when disabled, no hot or pressed state is
    /// shown.
    /// </summary>
    protected Xceed.UI.ScrollBarUIState UIState
    {
      get
      {
        int result = 0;

        if( !this.Enabled )
        {
          result |= Xceed.UI.ScrollBarUIState.Disabled;
        }
        else
        {
          switch( this.State )
          {
            case ScrollingState.MouseHoldingNextButton:
            {
              result |= Xceed.UI.ScrollBarUIState.NextButtonDown;
              break;
            }
            case ScrollingState.MouseHoldingNextShaft:
            {
              result |= Xceed.UI.ScrollBarUIState.NextShaftDown;
              break;
            }
            case ScrollingState.MouseHoldingPreviousButton:
            {
              result |= Xceed.UI.ScrollBarUIState.PreviousButtonDown;
              break;
            }
            case ScrollingState.MouseHoldingPreviousShaft:
            {
              result |= Xceed.UI.ScrollBarUIState.PreviousShaftDown;
              break;
            }
            case ScrollingState.MouseMovingThumb:
            case ScrollingState.MouseMovingThumbTooFar:
            case ScrollingState.MouseMovingThumbReallyTooFar:
            {
              result |= Xceed.UI.ScrollBarUIState.ThumbDown;
              break;
            }
            case ScrollingState.MouseOverNextButton:
            {
              result |= Xceed.UI.ScrollBarUIState.NextButtonHot;
              break;
            }
            case ScrollingState.MouseOverPreviousButton:
            {
              result |= Xceed.UI.ScrollBarUIState.PreviousButtonHot;
              break;
            }
            case ScrollingState.MouseOverThumb:
            {
              result |= Xceed.UI.ScrollBarUIState.ThumbHot;
              break;
            }
          }
        }

        return ( new Xceed.UI.ScrollBarUIState( result ) );
      }
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      System.Drawing.Rectangle thumb = this.Thumb;
      System.Drawing.Rectangle previousButton = this.PreviousButton;
      System.Drawing.Rectangle nextButton = this.NextButton;

      if( e.Button == MouseButtons.Left )
      {
        if( ( this.State == WinScrollBar.ScrollingState.MouseMovingThumb )
        || ( this.State == WinScrollBar.ScrollingState.MouseMovingThumbReallyTooFar )
        || ( this.State == WinScrollBar.ScrollingState.MouseMovingThumbTooFar ) )
        {
          Point mousePos = new Point( e.X, e.Y );
          // Thumb top the drag asks for, in client pixels; the holding point keeps the grab offset
          // fixed while the mouse moves.
          int yNewPos = mousePos.Y - this.ThumbHoldingPoint.Y;
          // Largest offset from the shaft start the thumb may take, i.e. its top touching the next
          // button. With a height of 100, buttons of 17 and a thumb of 20 this is 83 - 17 - 20 =
          // 46.
          int maxYwhenHitBottom = nextButton.Top - previousButton.Bottom - thumb.Height;
          // Lowest mouse Y that still leaves the thumb below the previous button, given where the
          // thumb was grabbed.
          int minYwhenHitTop = ( this.ThumbHoldingPoint.Y ) + previousButton.Height;
          // Highest mouse Y that still keeps the thumb above the next button; beyond it the thumb
          // is pinned at the bottom.
          int maxYwhenHitCenter = ( this.Height ) - nextButton.Height - thumb.Height + this.ThumbHoldingPoint.Y;
          // Band 110 pixels wider on each side and 35 taller on each end; leaving it cancels the
          // drag and restores the value held before the drag began.
          Rectangle wayTooFar = Rectangle.Inflate( this.ClientRectangle, 110, 35 );


          if( wayTooFar.Contains( mousePos ) == true )
          {
            // When a clamped drag returns to the usable range it goes back to normal tracking,
            // else the thumb stays pinned at the end the mouse passed.
            if( ( this.State == ScrollingState.MouseMovingThumbTooFar )
            || ( this.State == ScrollingState.MouseMovingThumbReallyTooFar ) )
            {
              if( ( mousePos.Y >= minYwhenHitTop ) && ( mousePos.Y <= maxYwhenHitCenter ) )
              {
                this.State = WinScrollBar.ScrollingState.MouseMovingThumb;
                yNewPos = mousePos.Y - this.ThumbHoldingPoint.Y;
              }
              else
              {
                if( mousePos.Y > maxYwhenHitCenter ) //the mouse went at the bottom of the control
                {
                  this.UpdateRectangleAndValueFromPosition( maxYwhenHitBottom );
                  this.State = WinScrollBar.ScrollingState.MouseMovingThumbTooFar;
                  return;
                }
                else
                {
                  if( mousePos.Y < minYwhenHitTop ) //the mouse went at the top of the control
                  {
                    this.UpdateRectangleAndValueFromPosition( 0 );
                    this.State = WinScrollBar.ScrollingState.MouseMovingThumbTooFar;
                  }
                  // A mouse exactly between the limits without being inside them leaves the thumb
                  // unchanged.
                  return;
                }
              }
            }

            if( this.State == ScrollingState.MouseMovingThumb )
            {
              if( mousePos.Y > maxYwhenHitCenter ) //the mouse went at the bottom of the control
              {
                this.UpdateRectangleAndValueFromPosition( maxYwhenHitBottom );
                this.State = WinScrollBar.ScrollingState.MouseMovingThumbTooFar;
              }
              else
              {
                if( mousePos.Y < minYwhenHitTop ) //the mouse went at the top of the control
                {
                  this.UpdateRectangleAndValueFromPosition( 0 );
                  this.State = WinScrollBar.ScrollingState.MouseMovingThumbTooFar;
                }
                else
                  this.UpdateRectangleAndValueFromPosition( yNewPos - previousButton.Bottom );
              }
            }
          }
          else
          {
            // Snap back: restore the saved value and raise a ThumbTrack scroll so listeners follow
            // the reverted position at once.
            this.State = WinScrollBar.ScrollingState.MouseMovingThumbReallyTooFar;
            this.Value = this.SavedValue;
            this.OnScroll( new ScrollEventArgs( ScrollEventType.ThumbTrack, this.Value ) );
            // Repaints now instead of waiting, since the mouse is still held down.
            this.Update();
          }
        }
      }

      base.OnMouseMove( e );
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      System.Drawing.Graphics graphics = e.Graphics;
      System.Drawing.Rectangle clip = this.ClientRectangle;

      Theme.PaintVerticalScrollBar
      (
          graphics,
          clip,
          this.UIState,
          this.ForeColor,
          this.BackColor,
          1d,     // DpiZoomFactor
          this.PreviousButton,
          this.PreviousShaft,
          this.Thumb,
          this.NextShaft,
          this.NextButton
      );

      base.OnPaint( e );
    }

    protected override AccessibleObject CreateAccessibilityInstance()
    {
      return new VerticalScrollBarAccessibleObject( this );
    }

    /// <summary>
    /// Rebuilds all five part rectangles from the current value; the top value usable is Maximum -
    /// LargeChange + 1, so a Maximum of 100 with a LargeChange of 10 gives 91.
    /// </summary>
    internal override void UpdateRectanglesWithValue()
    {
      System.Drawing.Rectangle previousButton = Rectangle.Empty;
      System.Drawing.Rectangle previousShaft = Rectangle.Empty;
      System.Drawing.Rectangle thumb = Rectangle.Empty;
      System.Drawing.Rectangle nextShaft = Rectangle.Empty;
      System.Drawing.Rectangle nextButton = Rectangle.Empty;
      System.Drawing.Rectangle clientRectangle = this.ClientRectangle;

      Theme.CalculateVerticalScrollBarRectangles(
          clientRectangle,
          this.UIState,
          this.Minimum,
          this.Maximum - this.LargeChange + 1,
          this.Value,
          this.LargeChange,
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

    /// <summary>
    /// Reverse of UpdateRectanglesWithValue: sets the rectangles from a thumb offset and returns
    /// the value that offset stands for.
    /// </summary>
    internal override void UpdateFromThumbPosition( int position, out int newValue )
    {

      // Must be set before being passed by ref; the theme call supplies the real value.
      newValue = 0;
      System.Drawing.Rectangle previousButton = Rectangle.Empty;
      System.Drawing.Rectangle previousShaft = Rectangle.Empty;
      System.Drawing.Rectangle thumb = Rectangle.Empty;
      System.Drawing.Rectangle nextShaft = Rectangle.Empty;
      System.Drawing.Rectangle nextButton = Rectangle.Empty;
      System.Drawing.Rectangle clientRectangle = this.ClientRectangle;

      Theme.CalculateVerticalScrollBarRectangles
      (
        clientRectangle,
        this.UIState,
        this.Minimum,
        this.Maximum - this.LargeChange + 1,
        position,
        this.LargeChange,
        ref newValue,
        ref previousButton,
        ref previousShaft,
        ref thumb,
        ref nextShaft,
        ref nextButton
      );

      this.PreviousButton = previousButton;
      this.PreviousShaft = previousShaft;
      this.Thumb = thumb;
      this.NextShaft = nextShaft;
      this.NextButton = nextButton;
    }

    /// <summary>
    /// Pages down only while the cursor stays inside the control and below the thumb, so holding
    /// the shaft stops once the thumb reaches the mouse.
    /// </summary>
    internal override void LargeScrollNextUpToMouse()
    {
      Point mousePosition = this.PointToClient( Cursor.Position );
      Rectangle clientRectangle = this.ClientRectangle;
      Rectangle thumb = this.Thumb;


      if( clientRectangle.Contains( mousePosition ) == true )
      {
        //if the thumbing point may be at the next shaft
        //- in the next shaft, not on the thumb
        //- under the thumb
        if( ( ( mousePosition.Y >= thumb.Y + thumb.Height )
        && ( mousePosition.Y > thumb.Y ) ) )
        {
          // Invalidated before scrolling so the pressed shaft is redrawn even when the value does
          // not change.
          this.Invalidate( this.NextShaft );

          this.LargeScrollNext();
        }
      }
    }

    /// <summary>
    /// Mirrors LargeScrollNextUpToMouse: pages up only while the cursor is inside the control at or
    /// above the thumb's top.
    /// </summary>
    internal override void LargeScrollPreviousUpToMouse()
    {
      Point mousePosition = this.PointToClient( Cursor.Position );
      Rectangle clientRectangle = this.ClientRectangle;
      Rectangle thumb = this.Thumb;


      if( clientRectangle.Contains( mousePosition ) == true )
      {
        //if the thumbing point may be at the previous shaft
        //- in the previous shaft, not on the thumb
        //- above of the thumb
        if( ( ( mousePosition.Y < thumb.Y + thumb.Height )
        && ( mousePosition.Y <= thumb.Y ) ) )
        {
          this.Invalidate( this.PreviousShaft );

          this.LargeScrollPrevious();
        }
      }
    }

  }	// WinVerticalScrollBar
}	// Xceed.Editors
