/*
 * A top-level tool form floats over its bound control's root window. It shows itself without
 * taking activation and can be resized by dragging a corner grip. The grip corner in
 * m_gripLocation drives four pieces: CalculateResizerLocation and PaintResizer draw the grip,
 * Resizer_WM_NCHITTEST and IsMouseOverResizer turn mouse hits on it into corner sizing codes,
 * ScaleControls clips child controls away from its triangle, and WndProc refuses activation for
 * clicks on it. Focus overrides and window messages track activation in m_ncActivated, and
 * m_allowFocus can deny focus entirely. UIStyle and Theme live in a lazily created property table
 * and otherwise fall back to the parent's values.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D; 
using System.Runtime.InteropServices;
using System.Windows.Forms;
 
using Xceed.Utils.Collections;
using Xceed.Utils.Win32;
using Message=System.Windows.Forms.Message;
using Xceed.UI;

namespace Xceed.Editors
{
	/// <summary>
	/// The internal constructor creates the window hidden; callers pick the grip with
	/// SetGripLocation and show it through Visible, which SetVisibleCore turns into a show that
	/// does not activate on Windows.
	/// </summary>
	[EditorBrowsable( EditorBrowsableState.Never )]
	public class ResizableFloatingWindow : System.Windows.Forms.Form, IThemed
	{
    	/// <summary>
    	/// Window styles are fixed when the handle is created: the sizing border bit is cleared, so
    	/// resizing comes only from the corner codes returned for the grip, and the window is
    	/// created topmost and as a tool window.
    	/// </summary>
    	protected override CreateParams CreateParams
    	{
        	[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand, Window=System.Security.Permissions.UIPermissionWindow.AllWindows)]
			get
			{
			    CreateParams createParams = base.CreateParams;
                
		        createParams.Style |= 0x00000008 ;

				// WS_SIZEBOX
				createParams.Style &= ~0x00040000;

				// WS_EX_TOPMOST
				createParams.ExStyle |= 0x00000008 ;

				// WS_EX_TOOLWINDOW
				createParams.ExStyle |= 0x00000080 ;

				// Copying Width and Height makes the native window start at the size already
				// assigned to the form.
				createParams.Width = Width ;
				createParams.Height = Height ;

				return createParams;
			}
    	}

		

		private const int OVER_EDGE_EXTRA = 0 ;
	
		/// <summary>
		/// The focus and activation overrides all feed m_ncActivated, which IsActive reads; WndProc
		/// also writes it for several messages.
		/// </summary>
		protected override void OnGotFocus( EventArgs e )
		{
			m_ncActivated = true;
			base.OnGotFocus( e );
		}

		protected override void OnLostFocus( EventArgs e )
		{
			m_ncActivated = false;
			base.OnLostFocus( e );
		}

		/// <summary>
		/// On Windows, showing bypasses base.SetVisibleCore and calls ShowWindow with SW_SHOWNA, so
		/// the window appears without being activated; m_visible stops a second show from repeating
		/// this while the window is already shown.
		/// </summary>
		protected override void SetVisibleCore(bool value)
		{
			if(value)
			{
				if(!m_visible)
				{
					// Under Mono the base show runs instead of the User32 calls.
					if( User32.IsUnix )
						base.SetVisibleCore( true );
					else if(m_ownerTopMost)
					{
						// When the owner is topmost, this window is first made topmost, then the
						// owner's root window is placed directly behind it in z-order, all without
						// moving, sizing or activating either window.
						User32.ShowWindow(this.Handle , User32.SW_SHOWNA);

						//topmost of the floatingwindow
						User32.SetWindowPos(this.Handle, (IntPtr)User32.HWND_TOPMOST, 0, 0, 0, 0, User32.SWP_NOSIZE | User32.SWP_NOMOVE | User32.SWP_NOACTIVATE );
					
						//apres on met l'owner au dessus du floatingwindow
						User32.SetWindowPos(this.OwnerHandle, (IntPtr)this.Handle, 0, 0, 0, 0, User32.SWP_NOSIZE | User32.SWP_NOMOVE | User32.SWP_NOACTIVATE );
					}
					else
					{
						User32.ShowWindow(this.Handle , User32.SW_SHOWNA);
					}

					m_visible = true ;
				}

				return;
			}

			// Hiding first hides every form owned by this window, so nested pop-ups do not stay on
			// screen after it.
			if( this.OwnedForms != null )
			{
				foreach( Form ownedForm in this.OwnedForms )
				{
					ownedForm.Hide();
				}
			}

			base.SetVisibleCore(value);
			m_visible = value ;

			// After the hide, a topmost owner is put back at the topmost position without moving,
			// sizing or activating it.
			if (m_ownerTopMost)
			{
				User32.SetWindowPos(OwnerHandle, (IntPtr)User32.HWND_TOPMOST, 0, 0, 0, 0, User32.SWP_NOSIZE | User32.SWP_NOMOVE | User32.SWP_NOACTIVATE);
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);

			// The grip is painted after the base paint, so it sits on top of the background.
			if( m_gripLocation != GripLocation.None )
				this.PaintResizer( e.Graphics, BackColor, this.CalculateResizerLocation( this.ClientRectangle ) );
		}

		/// <summary>
		/// Both a bounds change and a resize re-clip the children, but only while visible and with
		/// a grip, because ScaleControls builds the excluded triangle from the current
		/// ClientRectangle.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			base.SetBoundsCore(x, y, width, height, specified);
			if( ( m_gripLocation != GripLocation.None ) && this.Visible )
			{
				this.ScaleControls( this.ClientRectangle ) ;
			}	
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			if( ( m_gripLocation != GripLocation.None ) && this.Visible )
			{
				this.ScaleControls( this.ClientRectangle ) ;
			}	

			// Invalidate(false) repaints only the form itself, so the grip is redrawn in its new
			// corner; the children are not invalidated here.
			this.Invalidate( false );
		}

		protected override void OnActivated(EventArgs e)
		{
			m_ncActivated = true;
  			base.OnActivated(e);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			m_ncActivated = false;
			// OnDeactivateCore is a hook for derived classes and runs before the Deactivate event
			// is raised.
			this.OnDeactivateCore();
			base.OnDeactivate (e);
		}

		protected virtual void OnDeactivateCore()
		{
		}

		/// <summary>
		/// Value returned for WM_MOUSEACTIVATE so that Windows leaves activation unchanged and
		/// still delivers the click.
		/// </summary>
		private const int MA_NOACTIVATE = 3 ;

		/// <summary>
		/// Messages that change activation or position update m_ncActivated and m_changingPosition
		/// before default handling; some cases return early so the base handler never sees them.
		/// </summary>
		[System.Security.Permissions.UIPermission(System.Security.Permissions.SecurityAction.LinkDemand, Window=System.Security.Permissions.UIPermissionWindow.AllWindows)]
		protected override void WndProc( ref Message m )
		{
			int msg = m.Msg ;

			switch( msg )
			{
				case 533://WM_CAPTURECHANGED
				{
					m_ncActivated = false ;
				}
				break ;

				case  70://WM_WINDOWPOSCHANGING
				{
					m_ncActivated = true;
					// m_changingPosition stays true from WM_WINDOWPOSCHANGING until the matching
					// WM_WINDOWPOSCHANGED, and IsChangingPosition exposes it.
					m_changingPosition = true ;
				}
				break ;
			
				case  71://WM_WINDOWPOSCHANGED
				{
					m_ncActivated = false ;
					m_changingPosition = false ;
				}
				break ;

				case 134://WM_NCACTIVATE
				{
					if( !m_allowFocus )
					{
						// If we can't have focus, clear the handle of the other window involved.
						m.LParam = IntPtr.Zero; 
					}

					if( m.WParam == IntPtr.Zero )
					{
						// The non-client area is being deactivated.
						m_ncActivated = false;
					}
					else
					{
						m_ncActivated = true ;
						
						if( m_allowFocus )
						{
							// Force the owner's non-client area to redraw itself in its active state.
							if( !m_activatingParent )
							{
								IntPtr ownerWindow = OwnerHandle;

								// m_activatingParent guards this block against re-entry while
								// SendMessage is still being processed; the finally clears it even
								// if the send or the redraw throws.
								m_activatingParent = true ;

								try
								{
									Messages.SendMessage( ownerWindow, Xceed.Utils.Win32.Messages.WM_NCACTIVATE, (IntPtr)1, (IntPtr)0 );

									User32.RECT rect = new User32.RECT();
									ResizableFloatingWindow.RedrawWindow(ownerWindow, ref rect, IntPtr.Zero, 0x0400 /* RDW_FRAME */ | 0x0001 /* RDW_INVALIDATE */);

									m.WParam = (IntPtr)1 ;
								}
								finally
								{
									m_activatingParent = false ;
								}
							}

							// DefWndProc is called directly and the method returns, so Form's own
							// WM_NCACTIVATE processing is skipped in this case.
							this.DefWndProc( ref m );
							return;
						}
					}
				}
				break ;

				case 7://WM_SETFOCUS
				{
					// Without focus permission, WM_SETFOCUS never reaches the base handler, so the
					// form does not process receiving focus.
					if( !m_allowFocus )
						return;

					m_ncActivated = true;
				}
				break;

				case 33://  WM_MOUSEACTIVATE
				{
					bool bAllowFocus = m_allowFocus ;

					m_ncActivated = true;

					// Don't activate when the click lands on the size grip. Only the
					// hit-test code is available here.
                    if( bAllowFocus )
                    {
                        // The low 16 bits of lParam hold the hit-test code. With the BottomRight
                        // grip, a code of HTBOTTOMRIGHT turns bAllowFocus off; any other code, or
                        // a grip of None, leaves it on.
                        short hit = (short)((long)m.LParam & 0xFFFF);
                        switch( m_gripLocation)
                        {
                            case GripLocation.TopLeft:
                                bAllowFocus = (( hit == User32.HTTOPLEFT ) ? false : true);
                                break;
                            case GripLocation.TopRight:
                                bAllowFocus = (( hit == User32.HTTOPRIGHT ) ? false : true);
                                break;
                            case GripLocation.BottomLeft:
                                bAllowFocus = (( hit == User32.HTBOTTOMLEFT ) ? false : true);
                                break;
                            case GripLocation.BottomRight:
                                bAllowFocus = (( hit == User32.HTBOTTOMRIGHT ) ? false : true);
                                break;
                }
                    }
                    
					// When m_allowFocus is false, every mouse click ends here with MA_NOACTIVATE,
					// as does a click on the grip.
					if( !bAllowFocus )
					{
						m.Result = (IntPtr)MA_NOACTIVATE;
						m_ncActivated = false;
						return;
					}
					else
					{
						m_ncActivated = true;
					}
				}
				break ;

				case 132://  Wm_NC_HitTest
				{
					// Both the lParam point and this.Bounds are in screen coordinates. On a grip
					// hit the result holds a corner sizing code and base.WndProc is skipped so it
					// is not overwritten; that code is what lets a drag resize the window.
					if (Resizer_WM_NCHITTEST(ref m, this.Bounds))
						return;
				}
				break;
			}

			base.WndProc( ref m );
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// Resolved lazily as the top-level root of the bound control. It stays IntPtr.Zero, and is
		/// retried on each read, while there is no bound control.
		/// </summary>
		public IntPtr OwnerHandle
		{
			get
			{
				if( m_ownerHandle == IntPtr.Zero )
				{
					this.RefreshOwnerHandle();
				}

				return m_ownerHandle;
			}
		}

		/// <summary>
		/// Reading m_parentControl.Handle creates that control's handle if it has none yet.
		/// </summary>
		internal void RefreshOwnerHandle()
		{
			if( m_parentControl != null )
				m_ownerHandle = User32.GetAncestor( m_parentControl.Handle, User32.GA_ROOT );
		}

		public Control BoundControl
		{
			get
			{
				return m_parentControl;
			}
		}

		/// <summary>
		/// Null when the bound control does not implement ISupportDropDown.
		/// </summary>
		internal ISupportDropDown BoundISupportDropDown
		{
			get
			{
				return m_parentControl as ISupportDropDown;
			}
		}

		/// <summary>
		/// Creates the table on first access, whereas the helper methods below read it without
		/// creating it.
		/// </summary>
		protected IDictionary Properties 
		{
			get 
			{
				if (m_properties == null)
				{
					m_properties = new LightHashtable(); 
				}

				return m_properties;
			}
		}


		protected object GetPropertyValue( object key )
		{
			if( m_properties == null )
			{
				return null;
			}
			// Do not cause PDD creation here
			return m_properties[ key ] ;
		}
		
		/// <summary>
		/// Dropping the table when its last entry is removed keeps GetPropertyValue and
		/// IsPropertyDefined on their null shortcuts.
		/// </summary>
		protected void RemovePropertyValue( object key )
		{
			if ( m_properties == null )
			{
				return;
			}

			m_properties.Remove( key );

			if( m_properties.Count == 0 )
				m_properties = null ;
		}

		protected bool IsPropertyDefined( object key )
		{
			if ( m_properties == null )
			{
				return false;
			}

			return ( m_properties.IndexOf( key ) != - 1 );
		}
		//
		// Notify the control that an event is firing.
		//
		protected void RaiseEvent( object eventKey, EventArgs e )
		{
			// The Events list holds one combined delegate per key, so DynamicInvoke calls every
			// subscriber in turn with this window as sender and e as arguments.
			Delegate handler = this.Events[ eventKey ];
			if ( handler != null )
			{	// match sig void( object, EventArgs)
				handler.DynamicInvoke( new object[]{ this, e } );
			}
		}

	
		
        /// <summary>
        /// True when the first child control has focus or the activation flag is set; only
        /// Controls[0] is checked, and the setter writes just the flag.
        /// </summary>
        internal bool IsActive
		{
			get
			{
				if( this.Controls.Count > 0 )
					return (this.Controls[0].Focused || m_ncActivated );
				else
					return m_ncActivated;
			}
			set
			{
				m_ncActivated = value;
			}
		}

        internal bool IsChangingPosition
        {
            get
            {
                return m_changingPosition;
            }
            set
            {
                m_changingPosition = value;
            }

        }

		/// <summary>
		/// Changing the value also toggles the Selectable style; assigning the current value does
		/// nothing.
		/// </summary>
		internal bool AllowFocus
		{
			get
			{
				return m_allowFocus;
			}
			set
			{
				if( m_allowFocus != value )
				{
					m_allowFocus = value;
					this.SetStyle( System.Windows.Forms.ControlStyles.Selectable, value );
				}
			}
		}
	
		internal GripLocation GripLocation
		{
			get { return m_gripLocation; }
		}

		/// <summary>
		/// Returns a box the size of the system scroll-bar corner in the chosen corner of area.
		/// Example: area (0,0,200,100) with both metrics at 17 gives BottomRight (183,83,17,17) and
		/// TopLeft (0,0,17,17); None gives Rectangle.Empty.
		/// </summary>
		internal Rectangle CalculateResizerLocation( Rectangle area )
		{
			switch( m_gripLocation )
			{
				case GripLocation.BottomRight:
					return new Rectangle(
						area.Right - SystemInformation.VerticalScrollBarWidth,
						area.Bottom - SystemInformation.HorizontalScrollBarHeight,
						SystemInformation.VerticalScrollBarWidth,
						SystemInformation.HorizontalScrollBarHeight );
				case GripLocation.BottomLeft:
					return new Rectangle(
						area.X,
						area.Bottom - SystemInformation.HorizontalScrollBarHeight,
						SystemInformation.VerticalScrollBarWidth,
						SystemInformation.HorizontalScrollBarHeight );
				case GripLocation.TopLeft:
					return new Rectangle(
						area.X,
						area.Y,
						SystemInformation.VerticalScrollBarWidth,
						SystemInformation.HorizontalScrollBarHeight );
				case GripLocation.TopRight:
					return new Rectangle(
						area.Right - SystemInformation.VerticalScrollBarWidth,
						area.Y,
						SystemInformation.VerticalScrollBarWidth,
						SystemInformation.HorizontalScrollBarHeight );
				case GripLocation.None:
					return Rectangle.Empty;
                default:
                    return Rectangle.Empty;
            }

		}

		/// <summary>
		/// On Windows this calls the native RedrawWindow. Under Mono it uses WinForms invalidation
		/// of the control behind the handle and returns false when the handle has no control.
		/// </summary>
		internal static bool RedrawWindow( IntPtr hWnd, ref User32.RECT lprcUpdate, IntPtr hrgnUpdate, uint flags )
		{
			if( !User32.IsUnix )
				return RedrawWindowNative( hWnd, ref lprcUpdate, hrgnUpdate, flags );

			// Under Mono: the window and its children are invalidated (and painted at once for RDW_UPDATENOW).
			Control control = Control.FromHandle( hWnd );
			if( control == null )
				return false;

			control.Invalidate( true );
			if( ( flags & 0x0100 ) != 0 )
				control.Update();
			return true;
		}

		/// <summary>
		/// Under Mono it returns the handle of Form.ActiveForm, or IntPtr.Zero when no form is
		/// active.
		/// </summary>
		internal static IntPtr GetForegroundWindow()
		{
			if( !User32.IsUnix )
				return GetForegroundWindowNative();

			Form activeForm = Form.ActiveForm;
			return ( activeForm == null ) ? IntPtr.Zero : activeForm.Handle;
		}

		[DllImport("user32.dll", EntryPoint="RedrawWindow", CharSet=CharSet.Auto, SetLastError=true)] 
		private static extern bool RedrawWindowNative( IntPtr hWnd, ref User32.RECT lprcUpdate, IntPtr hrgnUpdate, uint flags ) ;

		[DllImport("user32.dll", EntryPoint="GetForegroundWindow")]
		private static extern IntPtr GetForegroundWindowNative() ;
	
		
		
		/// <summary>
		/// Every child except WinPanel instances receives the same Region object, built from the
		/// grip triangle in client coordinates.
		/// </summary>
		internal void ScaleControls( Rectangle rectangle )
		{
			if( m_gripLocation == GripLocation.None )
				return;

			GraphicsPath gp = new GraphicsPath();
			gp.AddPolygon( this.CalculateResizerLocationTriangle( rectangle ) );

			// A new Region is infinite. After the exclusion it covers everything except the grip
			// triangle, so children do not paint over the grip.
			// (libgdiplus cannot clip to an infinite region: under Mono it starts from the rectangle.)
			Region region = User32.IsUnix ? new Region( rectangle ) : new Region();
			region.Exclude( gp );

			foreach( Control control in this.Controls )
			{
				// We don't want the Docking Pane top-level panels to be excluded
				if( control is WinPanel )
					continue;

				control.Region = region;
			}
		}

		/// <summary>
		/// The grip is drawn in its default bottom-right orientation into an off-screen bitmap,
		/// then rotated to the chosen corner: 180 degrees for top-left, 90 clockwise for
		/// bottom-left and 270 for top-right. Empty or negative sizes return before the bitmap is
		/// allocated.
		/// </summary>
		internal void PaintResizer( Graphics graphics, Color backColor, Rectangle drawRectangle )
		{
			if( ( drawRectangle.Width <= 0 ) || ( drawRectangle.Height <= 0 ) )
				return;

			using( Bitmap bmp = new Bitmap( drawRectangle.Width, drawRectangle.Height ) )
			{
			
				using( Graphics gBmp = Graphics.FromImage( bmp ) )
				{
					// The drawing bounds are 4 pixels larger than the bitmap on each axis, so the
					// grip's outer bottom-right edge falls outside the bitmap and is cut off.
					ControlPaint.DrawSizeGrip( 
						gBmp, 
						backColor, 
						0, 
						0, 
						drawRectangle.Width + 4,
						drawRectangle.Height + 4);

					switch( m_gripLocation )
					{
						case GripLocation.TopLeft:
							bmp.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
							break;

						case GripLocation.BottomLeft:
							bmp.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
							break;

						case GripLocation.TopRight:
							bmp.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
							break;
					}

					graphics.DrawImage( bmp, drawRectangle.Location );
				}
			}
		}

		/// <summary>
		/// Reads the cursor from lParam, low word x and high word y, and tests it against
		/// seekRectangle. A hit writes the corner's HT code into m.Result and returns true;
		/// otherwise m is left untouched and the caller's default handling runs.
		/// </summary>
		internal bool Resizer_WM_NCHITTEST( ref Message m, Rectangle seekRectangle )
		{
			if( m_gripLocation != GripLocation.None )
			{
				Point mousePoint = new Point( ( int )( long )m.LParam );

				if( this.IsMouseOverResizer( mousePoint.X, mousePoint.Y, seekRectangle ) )
				{
					switch( m_gripLocation )
					{
						case GripLocation.BottomRight:
							m.Result = new System.IntPtr( User32.HTBOTTOMRIGHT ); 
							return true;
							
						case GripLocation.BottomLeft:
							m.Result = new System.IntPtr( User32.HTBOTTOMLEFT ); 
							return true;
							
						case GripLocation.TopLeft:
							m.Result = new System.IntPtr( User32.HTTOPLEFT );
							return true;
							
						case GripLocation.TopRight:
							m.Result = new System.IntPtr( User32.HTTOPRIGHT ); 
							return true;
					}
				}
			}

			return false ;
		}

		/// <summary>
		/// The bounds are inclusive on both ends, and the vertical scroll-bar width sets the
		/// square's size on both axes. Example: BottomRight with seekRectangle (100,200,300,150)
		/// and width 17 hits for x from 383 to 400 and y from 333 to 350.
		/// </summary>
		internal bool IsMouseOverResizer( int x, int y, Rectangle seekRectangle )
		{
			if( m_gripLocation != GripLocation.None )
			{	
				switch( m_gripLocation )
				{
					case GripLocation.BottomRight:
						if( ( ( x >= ( seekRectangle.X + seekRectangle.Width - SystemInformation.VerticalScrollBarWidth ) ) && ( x <= ( seekRectangle.X + seekRectangle.Width ) ) ) && 
							( ( y >= ( seekRectangle.Y + seekRectangle.Height - SystemInformation.VerticalScrollBarWidth ) ) && ( y <= (seekRectangle.Y + seekRectangle.Height) ) ) ) 
							return true;

						break;	
					case GripLocation.BottomLeft:
						if( ( ( x >= seekRectangle.X ) && ( x <= ( seekRectangle.X + SystemInformation.VerticalScrollBarWidth ) ) ) && 
							( ( y >= ( seekRectangle.Y + seekRectangle.Height - SystemInformation.VerticalScrollBarWidth ) ) && ( y <= ( seekRectangle.Y + seekRectangle.Height ) ) ) ) 
							return true;

						break;
					case GripLocation.TopLeft:
						if( ( ( x >= seekRectangle.X ) && ( x <= ( seekRectangle.X + SystemInformation.VerticalScrollBarWidth ) ) ) && 
							( ( y >= seekRectangle.Y ) && ( y <= ( seekRectangle.Y + SystemInformation.VerticalScrollBarWidth ) ) ) ) 
							return true;

						break;
					case GripLocation.TopRight:
						if( ( ( x >= ( seekRectangle.X + seekRectangle.Width - SystemInformation.VerticalScrollBarWidth ) ) && ( x <= ( seekRectangle.X + seekRectangle.Width ) ) ) && 
							( ( y >= seekRectangle.Y ) && ( y <= ( seekRectangle.Y + SystemInformation.VerticalScrollBarWidth ) ) ) ) 
							return true;

						break;
				}
			}

			return false;
		}

		/// <summary>
		/// Only stores the value; it does not re-clip children or repaint, which happens on the
		/// next resize or paint.
		/// </summary>
		internal void SetGripLocation( GripLocation gripLocation )
		{
			m_gripLocation = gripLocation ;
		}
                                     
		/// <summary>
		/// Points are relative to the client origin, ignoring rectangle.X and Y, and form the right
		/// triangle filling the outer half of the grip square. Example: BottomRight on a 200x100
		/// client with metrics of 17 gives (183,100), (200,83), (200,100). With None, all three
		/// points stay at (0,0).
		/// </summary>
		private Point[] CalculateResizerLocationTriangle( Rectangle rectangle )
		{
			Point[] triangleLocation = new Point[ 3 ];
			
			switch( m_gripLocation )
			{
				case GripLocation.BottomRight:
					triangleLocation[ 0 ] = new Point( rectangle.Width - SystemInformation.VerticalScrollBarWidth, rectangle.Height );
					triangleLocation[ 1 ] = new Point( rectangle.Width, rectangle.Height - SystemInformation.HorizontalScrollBarHeight );
					triangleLocation[ 2 ] = new Point( rectangle.Width, rectangle.Height );
					break;

				case GripLocation.BottomLeft:
					
					triangleLocation[ 0 ] = new Point( 0, rectangle.Height - SystemInformation.HorizontalScrollBarHeight );
					triangleLocation[ 1 ] = new Point( SystemInformation.VerticalScrollBarWidth, rectangle.Height );
					triangleLocation[ 2 ] = new Point( 0, rectangle.Height );
					break;

				case GripLocation.TopLeft:

					triangleLocation[ 0 ] = new Point( 0, SystemInformation.HorizontalScrollBarHeight );
					triangleLocation[ 1 ] = new Point( 0, 0 );
					triangleLocation[ 2 ] = new Point( SystemInformation.VerticalScrollBarWidth, 0 );
					break;

				case GripLocation.TopRight:
					
					triangleLocation[ 0 ] = new Point( rectangle.Width - SystemInformation.VerticalScrollBarWidth, 0 );
					triangleLocation[ 1 ] = new Point( rectangle.Width, SystemInformation.HorizontalScrollBarHeight );
					triangleLocation[ 2 ] = new Point( rectangle.Width, 0 );
					break;

				case GripLocation.None:
					break;
			}

			return triangleLocation;
		}

	
		/// <summary>
		/// Acts only when a local UIStyle was stored: it then also drops any local Theme, raises
		/// UIStyleChanged and repaints the form along with its children.
		/// </summary>
		public void ResetUIStyle()
		{
			if ( this.IsPropertyDefined( StaticPropertyKeys.UIStyleKey ) == true )
			{
				this.RemovePropertyValue( StaticPropertyKeys.UIStyleKey );
				this.ResetTheme();

				this.OnUIStyleChanged( EventArgs.Empty );

				this.Invalidate( true );
			}
		}

		
		[
		Category("Appearance"),
		Description("Indicates the appearance of the control/editor.")
		]
		public virtual UIStyle UIStyle
		{
			get
			{
				// Resolution order is the local value, then the parent's UIStyle if the parent is
				// IThemed, then UIStyle.Default.
				object uiStyle = this.GetPropertyValue( StaticPropertyKeys.UIStyleKey );

				if( uiStyle != null )
				{
					return (UIStyle)uiStyle;
				}

				IThemed control = this.Parent as IThemed ;
				if( control != null )
				{
					return control.UIStyle ;
				}

				return UIStyle.Default ;
			}
			set
			{
				new System.InvalidOperationException("UIStyle cannot be set on a ResizeableForm. Set this property on the DropDownControl or the parent control.");
			}
		}

		/// <summary>
		/// Follows the designer's ShouldSerialize convention, so UIStyle is written only when set
		/// locally.
		/// </summary>
		private bool ShouldSerializeUIStyle()
		{
			return this.IsPropertyDefined( StaticPropertyKeys.UIStyleKey );
		}



		[
		Category("Property Changed"),
		Description("Raised when the value of the UIStyle property is changed.")
		]
		public event EventHandler UIStyleChanged
		{
			// Handlers are stored in the Events list under a shared static key, which RaiseEvent
			// looks up.
			add
			{
				this.Events.AddHandler( StaticPropertyKeys.UIStyleChangedEventKey, value ); 
			}
			remove
			{
				this.Events.RemoveHandler( StaticPropertyKeys.UIStyleChangedEventKey, value );
			}			
		}

		protected internal virtual void OnUIStyleChanged( EventArgs e )
		{
			this.RaiseEvent( StaticPropertyKeys.UIStyleChangedEventKey, e );
		}

		#region IThemed Members

		[
		Browsable(false),
		EditorBrowsable(EditorBrowsableState.Never),
		DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)
		]
		public virtual Theme Theme
		{
			get
			{
				// Same fallback chain as UIStyle, ending at ThemeCache.System.
				object theme = GetPropertyValue( StaticPropertyKeys.ThemeKey );

				if( theme != null )
				{
					return (Theme)theme ;
				}

				IThemed control = this.Parent as IThemed ;
				if( control != null )
				{
					return control.Theme ;
				}

				return ThemeCache.System;
			}
		}

		private void ResetTheme()
		{
			if(IsPropertyDefined(StaticPropertyKeys.ThemeKey))
			{
				RemovePropertyValue(StaticPropertyKeys.ThemeKey);
			}
		}
		
		/// <summary>
		/// A null value clears the local theme and an equal value is ignored, so no repaint
		/// happens. Otherwise the value is stored, creating the table if needed, and the form and
		/// its children are invalidated.
		/// </summary>
		private void SetUserTheme(Theme value)
		{
			if(value == null)
			{
				ResetTheme();
				return;
			}

			if(value.Equals(GetPropertyValue(StaticPropertyKeys.ThemeKey)))
			{
				return;
			}

			Properties[StaticPropertyKeys.ThemeKey] = value;
			this.Invalidate( true );
		}
		#endregion


		/// <summary>
		/// Stays zero until OwnerHandle or RefreshOwnerHandle resolves it.
		/// </summary>
		private IntPtr			m_ownerHandle = IntPtr.Zero ;
		private LightHashtable	m_properties ;

		/// <summary>
		/// Set when this window is focused, activated or has its non-client area activated, and
		/// cleared on the opposite events; IsActive reads it.
		/// </summary>
		private bool			m_ncActivated = false;
		private bool			m_ownerTopMost ;
		private bool			m_visible ;
		private bool			m_allowFocus ;

		private bool			m_changingPosition ;
		

		/// <summary>
		/// Re-entry guard for the owner activation in WndProc's WM_NCACTIVATE case.
		/// </summary>
		private bool			m_activatingParent = false ;

		/// <summary>
		/// Default grip corner. None turns off grip painting, clipping, hit-testing and the
		/// no-activate rule for grip clicks.
		/// </summary>
		private GripLocation	m_gripLocation = GripLocation.BottomRight;

		private Size PreviousStep = new Size(0,0);
        
		private Control m_parentControl ;
		
		
		
		private System.ComponentModel.Container components = null ;
		
		internal ResizableFloatingWindow( Control parentControl, Size initialClientSize, bool allowFocus )
		{
			// The window starts hidden, out of the taskbar, manually positioned, and without a
			// control box or the WinForms size grip.
			m_parentControl = parentControl;
			// Mono draws a tool window's caption and frame itself, whatever its ControlBox and Text.
			this.FormBorderStyle = User32.IsUnix ? System.Windows.Forms.FormBorderStyle.None : System.Windows.Forms.FormBorderStyle.FixedToolWindow;

			m_ownerTopMost = false;
			
			m_allowFocus = allowFocus ;
			this.SetStyle( System.Windows.Forms.ControlStyles.Selectable, m_allowFocus );
			this.Visible = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			// The outer size is the requested client size plus 2 pixels on each axis, so a 200x150
			// request becomes 202x152.
			this.Size = new Size( initialClientSize.Width + 0 + 2, //OVER_EDGE_EXTRA 
				                  initialClientSize.Height + 0 + 2 ); //OVER_EDGE_EXTRA
			this.Name = "ResizableFloatingWindow";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.ControlBox = false;
		}
	}
	

    /// <summary>
    /// Each key is a distinct object instance compared by reference, so keys never collide in a
    /// property table or an Events list even though they carry no value.
    /// </summary>
    internal abstract class StaticPropertyKeys
	{
        protected StaticPropertyKeys()
		{
		}

		public static readonly object DropDownControlChangedEventKey = new object();

		public static readonly object DroppedDownChangedEventKey = new object();
		public static readonly object DropDownOpeningEventKey = new object();

		public static readonly object DropDownAllowFocusKey = new object();
		public static readonly object DropDownAllowFocusChangedEventKey = new object();

		public static readonly object DropDownGripLocationKey = new object();
		public static readonly object DropDownGripLocationChangedEventKey = new object();

		public static readonly object DropDownDirectionKey = new object();
		public static readonly object DropDownDirectionChangedEventKey = new object();


		public static readonly object DropDownMinSizeKey = new object();
		public static readonly object DropDownMinSizeChangedEventKey = new object();
		public static readonly object DropDownMaxSizeKey = new object();
		public static readonly object DropDownMaxSizeChangedEventKey = new object();

		public static readonly object DropDownResizableKey = new object();
		public static readonly object DropDownResizableChangedEventKey = new object();

        public static readonly object DropDownAnchorKey = new object();
        public static readonly object DropDownAnchorChangedEventKey = new object();

		public static readonly object UIStyleKey = new object();
		public static readonly object UIStyleChangedEventKey = new object();

		public static readonly object ThemeKey = new object() ;
		public static readonly object ResourceAssemblyKey = new object() ;
		
	}
}
