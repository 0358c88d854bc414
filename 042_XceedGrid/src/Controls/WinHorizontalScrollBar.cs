/*
 * Draws and drives a horizontal scroll bar whose layout and painting come from a Theme, which
 * turns Minimum, Maximum, LargeChange and Value into five part rectangles, or turns a dragged
 * thumb position back into a value. Mouse moves during a thumb drag walk a ScrollingState machine
 * through normal, too-far and really-too-far states, and UIState converts that state into paint
 * flags. Right-to-left layout is passed to the Theme and swaps which shaft a large scroll toward
 * the cursor uses.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;
using Xceed.UI;

namespace Xceed.Grid.Controls
{
	[ToolboxItem( false ) ]
	internal class WinHorizontalScrollBar : WinScrollBar, ICloneable
	{
		public WinHorizontalScrollBar()
		{
			this.AccessibleName = "Horizontal";
			this.AccessibleDescription = "Used to change the horizontal viewing area";

			this.Width = 2 * SystemInformation.HorizontalScrollBarArrowWidth;
			// Starts at DefaultSize: 100 pixels wide by the system scroll bar height.
			this.ResetSize();
		}

		protected WinHorizontalScrollBar( WinHorizontalScrollBar template )
			: base( template )
		{
		}

		/// <summary>
		/// Paired with ResetSize in the designer's ShouldSerialize/Reset naming pattern, so Size is
		/// written out only when it differs from DefaultSize.
		/// </summary>
		bool ShouldSerializeSize()
		{
			return ( this.Size != this.DefaultSize );
		}

		protected override Size DefaultSize
		{
			get
			{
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

		#region public void AdjustToSystemColors()

		[EditorBrowsable( EditorBrowsableState.Never )]
		[StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
		[StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
		public override void AdjustToSystemColors()
		{
			// Height is re-read from the system first, so a metrics change resizes the bar before
			// the base handling runs.
			this.Height = SystemInformation.HorizontalScrollBarHeight;
			base.AdjustToSystemColors();
		}

		#endregion

		#region protected override void OnMouseUp( MouseEventArgs e )

		protected override void OnMouseUp( MouseEventArgs e )
		{
			// Ending a drag in any of the three moving states commits the thumb's final place,
			// given as its offset from the previous button's right edge, the start of the shaft.
			if( ( this.State == ScrollingState.MouseMovingThumb ) || ( this.State == ScrollingState.MouseMovingThumbReallyTooFar ) || ( this.State == ScrollingState.MouseMovingThumbTooFar ) )
			{
				this.UpdateRectangleAndValueFromPosition( this.Thumb.X - this.PreviousButton.Right );
			}

			base.OnMouseUp( e );
		}

		#endregion

		#region protected override void OnMouseMove( MouseEventArgs e )

		protected override void OnMouseMove( MouseEventArgs e )
		{
			Rectangle thumb = this.Thumb;
			Rectangle previousButton = this.PreviousButton;
			Rectangle nextButton = this.NextButton;

			if( e.Button == MouseButtons.Left )
			{
				if( ( this.State == ScrollingState.MouseMovingThumb ) || ( this.State == ScrollingState.MouseMovingThumbReallyTooFar ) || ( this.State == ScrollingState.MouseMovingThumbTooFar ) )
				{
					Point mouse = new Point( e.X, e.Y );
					// Candidate left edge of the thumb in client coordinates: cursor X less
					// ThumbHoldingPoint.X.
					int newPosition = mouse.X - this.ThumbHoldingPoint.X;

					int maxPosition;
					int minPosition;
					int minAbsolutePosition;
					int maxAbsolutePosition;

					// minPosition & maxPosition are used when out of the normal scrollable area
					minPosition = nextButton.Left - previousButton.Right - thumb.Width;
					maxPosition = 0;

					// minAbsolutePosition & maxAbsolutePosition are the max points inside the shafts
					minAbsolutePosition = this.ThumbHoldingPoint.X + previousButton.Width;
					// Example with Width 200, 17-pixel buttons, a 30-pixel thumb and
					// ThumbHoldingPoint.X 10: minPosition = 183 - 17 - 30 = 136, the thumb flush
					// with the next button; maxPosition 0 is flush with the previous button;
					// minAbsolutePosition 27 and maxAbsolutePosition 163 bound the cursor X that
					// keeps the thumb inside the shaft.
					maxAbsolutePosition = this.Width - nextButton.Width - thumb.Width + this.ThumbHoldingPoint.X ;

					// The drag stays live while the cursor is within 35 pixels horizontally and
					// 110 vertically of the control.
					Rectangle rectMoving = Rectangle.Inflate( this.ClientRectangle, 35, 110 );

					// if near enough of the original position or keep on moving whether use is inside our outside of the original position
					if( rectMoving.Contains( mouse ) )
					{
						// if too far and we are entering in the accepted area (near original position)
						if( ( this.State == ScrollingState.MouseMovingThumbTooFar ) || ( this.State == ScrollingState.MouseMovingThumbReallyTooFar ) )
						{
							// Back within the limits, the state returns to MouseMovingThumb and
							// execution falls into the block below, which moves the thumb in this
							// same event.
							if( ( mouse.X >= minAbsolutePosition ) && ( mouse.X <= maxAbsolutePosition ) )
							{
								this.State = ScrollingState.MouseMovingThumb;
								newPosition = mouse.X - this.ThumbHoldingPoint.X;
							}
							else
							{
								// Still past a limit: the thumb stays pinned at the end the cursor
								// passed and the method returns, skipping base.OnMouseMove for
								// this event.
								if( mouse.X > maxAbsolutePosition )
								{
									this.UpdateRectangleAndValueFromPosition( minPosition );
									this.State = ScrollingState.MouseMovingThumbTooFar;
									return;
								}
								else if( mouse.X < minAbsolutePosition )
								{
									this.UpdateRectangleAndValueFromPosition( maxPosition );
									this.State = ScrollingState.MouseMovingThumbTooFar;
								}
								return;
							}
						}
						// if used is outside of the authorized scrolling area
						if( this.State == ScrollingState.MouseMovingThumb )
						{
							// Past the right limit the thumb is pinned at offset minPosition, past
							// the left at 0; the TooFar state sends the next move through the
							// re-entry branch above.
							if( mouse.X > maxAbsolutePosition )
							{
								this.UpdateRectangleAndValueFromPosition( minPosition );
								this.State = ScrollingState.MouseMovingThumbTooFar;
							}
							else if( mouse.X < minAbsolutePosition )
							{
								this.UpdateRectangleAndValueFromPosition( maxPosition );
								this.State = ScrollingState.MouseMovingThumbTooFar;
							}
							else
							{
								// Converts client X to a shaft offset: in the example, cursor 100
								// gives 90 - 17 = 73.
								this.UpdateRectangleAndValueFromPosition( newPosition - previousButton.Right );
							}
						}
					}
					else
					{
						// use really too far
						this.State = ScrollingState.MouseMovingThumbReallyTooFar;
						// Leaving the zone cancels the drag: SavedValue is restored, a
						// ThumbPosition Scroll is raised with it and Update repaints at once;
						// coming back in resumes through the too-far branch.
						this.Value = this.SavedValue;
						this.OnScroll( new ScrollEventArgs( ScrollEventType.ThumbPosition, this.Value ) );
						this.Update();
					}
				}
			}

			base.OnMouseMove( e );
		}

		#endregion

		#region protected ScrollBarUIState UIState

		protected Xceed.UI.ScrollBarUIState UIState
		{
			get
			{
				// A disabled bar reports only Disabled; states not listed below add no flag.
				int uiState = 0;

				if( this.Enabled == false )
				{
					uiState |= Xceed.UI.ScrollBarUIState.Disabled;
				}
				else
				{
					switch( this.State )
					{
						case ScrollingState.MouseHoldingNextButton:
							uiState |= Xceed.UI.ScrollBarUIState.NextButtonDown;
							break;

						case ScrollingState.MouseHoldingNextShaft:
							uiState |= Xceed.UI.ScrollBarUIState.NextShaftDown;
							break;

						case ScrollingState.MouseHoldingPreviousButton:
							uiState |= Xceed.UI.ScrollBarUIState.PreviousButtonDown;
							break;

						case ScrollingState.MouseHoldingPreviousShaft:
							uiState |= Xceed.UI.ScrollBarUIState.PreviousShaftDown;
							break;

						case ScrollingState.MouseMovingThumb:
						case ScrollingState.MouseMovingThumbTooFar:
						case ScrollingState.MouseMovingThumbReallyTooFar:
							// All three drag states draw the thumb pressed, even while the drag is
							// cancelled outside the zone.
							uiState |= Xceed.UI.ScrollBarUIState.ThumbDown;
							break;

						case ScrollingState.MouseOverNextButton:
							uiState |= Xceed.UI.ScrollBarUIState.NextButtonHot;
							break;

						case ScrollingState.MouseOverPreviousButton:
							uiState |= Xceed.UI.ScrollBarUIState.PreviousButtonHot;
							break;

						case ScrollingState.MouseOverThumb:
							uiState |= Xceed.UI.ScrollBarUIState.ThumbHot;
							break;

						case ScrollingState.MouseOverPreviousShaft:
							uiState |= Xceed.UI.ScrollBarUIState.PreviousShaftHot;
							break;

						case ScrollingState.MouseOverNextShaft:
							uiState |= Xceed.UI.ScrollBarUIState.NextShaftHot;
							break;
					}
				}

				return new Xceed.UI.ScrollBarUIState( uiState );
			}
		}

		#endregion

		#region protected override void OnPaint( PaintEventArgs e )

		protected override void OnPaint( PaintEventArgs e )
		{
			Graphics graphics = e.Graphics;

			this.Theme.PaintHorizontalScrollBar( graphics, this.ClientRectangle, this.UIState, this.ForeColor, this.BackColor, 1, this.PreviousButton, this.PreviousShaft, this.Thumb, this.NextShaft, this.NextButton );

			base.OnPaint( e );
		}

		#endregion

		protected override AccessibleObject CreateAccessibilityInstance()
		{
			return new HorizontalScrollBarAccessibleObject( this );
		}

		internal override void LargeScrollNextUpToMouse()
		{
			Point mouse = this.PointToClient( Cursor.Position );
			Rectangle rectClientRectangle = this.ClientRectangle;
			Rectangle thumb = this.Thumb;

			// Scrolls only while the cursor is inside the bar and right of the thumb, so repeated
			// calls stop once the thumb reaches the cursor. In right-to-left layout the right-hand
			// shaft is the previous shaft, so it scrolls toward Previous instead.
			if( ( rectClientRectangle.Contains( mouse ) ) && ( mouse.X >= thumb.X + thumb.Width ) && ( mouse.X > thumb.X ) )
			{
				if( this.RightToLeft == RightToLeft.Yes )
				{
					this.Invalidate( this.PreviousShaft );
					this.LargeScrollPrevious();
				}
				else
				{
					this.Invalidate( this.NextShaft );
					this.LargeScrollNext();
				}
			}
		}

		internal override void LargeScrollPreviousUpToMouse()
		{
			Point mouse = this.PointToClient( Cursor.Position );
			Rectangle rectClientRectangle = this.ClientRectangle;
			Rectangle thumb = this.Thumb;

			// Mirror of LargeScrollNextUpToMouse for a cursor at or left of the thumb's left edge,
			// with the same right-to-left swap.
			if( ( rectClientRectangle.Contains( mouse ) ) && ( mouse.X < thumb.X + thumb.Width ) && ( mouse.X <= thumb.X ) )
			{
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
		}

		internal override void UpdateRectanglesWithValue()
		{
			Rectangle previousButton = Rectangle.Empty;
			Rectangle previousShaft = Rectangle.Empty;
			Rectangle thumb = Rectangle.Empty;
			Rectangle nextShaft = Rectangle.Empty;
			Rectangle nextButton = Rectangle.Empty;

			Rectangle client = this.ClientRectangle;

			// The upper bound passed is Maximum - LargeChange + 1, the highest value the thumb can
			// show: Minimum 0, Maximum 100, LargeChange 10 gives 91.
			this.Theme.CalculateHorizontalScrollBarRectangles( client, this.UIState, ( this.RightToLeft == RightToLeft.Yes ),
				this.Minimum, this.Maximum - this.LargeChange + 1, this.Value, this.LargeChange, ref previousButton, ref previousShaft, ref thumb,
				ref nextShaft, ref nextButton );

			this.PreviousButton = previousButton;
			this.PreviousShaft = previousShaft;
			this.Thumb = thumb;
			this.NextShaft = nextShaft;
			this.NextButton = nextButton;
		}

		internal override void UpdateFromThumbPosition( int position, out int newValue )
		{
			// Must be assigned before it can be passed by ref to the Theme, which writes the value
			// matching the thumb at position.
			newValue = 0;

			Rectangle previousButton = Rectangle.Empty;
			Rectangle previousShaft = Rectangle.Empty;
			Rectangle thumb = Rectangle.Empty;
			Rectangle nextShaft = Rectangle.Empty;
			Rectangle nextButton = Rectangle.Empty;

			Rectangle client = this.ClientRectangle;

			// This overload takes the position where the value goes and the right-to-left flag
			// later in the list, and writes back the value along with the rectangles.
			this.Theme.CalculateHorizontalScrollBarRectangles( client, this.UIState,
				this.Minimum, this.Maximum - this.LargeChange + 1, position, this.LargeChange, ( this.RightToLeft == RightToLeft.Yes ),
				ref newValue, ref previousButton, ref previousShaft, ref thumb, ref nextShaft, ref nextButton );

			this.PreviousButton = previousButton;
			this.PreviousShaft = previousShaft;
			this.Thumb = thumb;
			this.NextShaft = nextShaft;
			this.NextButton = nextButton;
		}
	}
}
