/*
 * Provides a tool window that floats over the top-level window of a bound control, appears without
 * taking activation, and can be resized from one corner grip. The grip corner set by
 * SetGripLocation drives three things that must agree. CalculateResizerLocation and PaintResizer
 * draw the grip, and ScaleControls clips child controls away from a triangle in that corner.
 * Resizer_WM_NCHITTEST and IsMouseOverResizer report the corner's hit-test code, so Windows
 * performs the resize itself. WndProc keeps m_ncActivated and m_changingPosition in step with
 * focus, activation and position messages, and keeps the owner's frame drawn active. UIStyle and
 * Theme come from a lazily created property table, with the parent IThemed or a system default as
 * fallback.
 */
#pragma warning disable 618

using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using Xceed.Utils.Win32;
using Xceed.UI;
using Xceed.Utils.Collections;

namespace Xceed.Editors
{
    /// <summary>
    /// Hidden from editor browsing; instances are built internally around a parent control, from
    /// which OwnerHandle, BoundControl and BoundISupportDropDown are all derived.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public class ResizableFloatingWindow : System.Windows.Forms.Form, IThemed
    {
        #region CONSTS

        private const int OVER_EDGE_EXTRA = 0;
        private const int MA_NOACTIVATE = 3;

        private const int WM_WINDOWPOSCHANGING = 0x0046;
        private const int WM_WINDOWPOSCHANGED = 0x0047;
        private const int WM_CAPTURECHANGED = 0x0215;

        private const int RDW_INVALIDATE = 0x0001;
        private const int RDW_FRAME = 0x0400;

        #endregion CONSTS

        #region Private Fields

        /// <summary>
        /// Cached root ancestor window of m_parentControl; zero until OwnerHandle first reads it,
        /// and changed only when RefreshOwnerHandle runs again.
        /// </summary>
        private IntPtr m_ownerHandle;
        /// <summary>
        /// Sparse store for UIStyle and Theme overrides; null while empty, created by Properties on
        /// first write and released again when its last entry is removed.
        /// </summary>
        private LightHashtable m_properties;
        private GripLocation m_gripLocation = GripLocation.BottomRight;
        private Size PreviousStep = new Size( 0, 0 );
        /// <summary>
        /// Non-client activation flag read by IsActive; set and cleared by focus and activation
        /// overrides and by several window messages in WndProc.
        /// </summary>
        private bool m_ncActivated;
        /// <summary>
        /// Only assigned false in the constructor; the owner-reordering branches in SetVisibleCore
        /// run only when it is true.
        /// </summary>
        private bool m_ownerTopMost;
        /// <summary>
        /// Tracks whether the window has been shown, because showing bypasses base.SetVisibleCore
        /// and this flag is what stops a second show from repeating the native calls.
        /// </summary>
        private bool m_visible;
        private bool m_allowFocus;
        /// <summary>
        /// True between WM_WINDOWPOSCHANGING and WM_WINDOWPOSCHANGED, exposed through
        /// IsChangingPosition.
        /// </summary>
        private bool m_changingPosition;
        /// <summary>
        /// Guard for the WM_NCACTIVATE handler so that the owner-activation block is not re-entered
        /// while its SendMessage to the owner is still running.
        /// </summary>
        private bool m_activatingParent;
        private Control m_parentControl;

        private Container components;

        #endregion Private Fields

        #region DLLImports

        /// <summary>
        /// Used by WndProc to request a repaint of the owner window's frame after telling it to
        /// draw active.
        /// </summary>
        [System.Runtime.InteropServices.DllImport( "user32.dll", SetLastError = true, EntryPoint = "RedrawWindow", CharSet = CharSet.Auto )]
        internal static extern bool RedrawWindow( IntPtr hWnd, ref User32.RECT lprcUpdate, IntPtr hrgnUpdate, int flags );

        [System.Runtime.InteropServices.DllImport( "user32.dll", SetLastError = false, EntryPoint = "GetForegroundWindow" )]
        internal static extern IntPtr GetForegroundWindow();

        #endregion DLLImports

        #region InternalMethods

        /// <summary>
        /// Starts hidden, manually positioned, without taskbar entry or control box, and sized 2
        /// pixels larger than the requested client size on each axis, e.g. 200x100 becomes a
        /// 202x102 window.
        /// </summary>
        internal ResizableFloatingWindow( Control parentControl, Size initialClientSize, bool allowFocus )
        {
            m_parentControl = parentControl;

            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            m_ownerTopMost = false;
            m_allowFocus = allowFocus;

            // The Selectable style decides whether the form can take focus; AllowFocus keeps it in
            // step with m_allowFocus later.
            this.SetStyle( ControlStyles.Selectable, m_allowFocus );
            this.Visible = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.Manual;
            this.Size = new Size( initialClientSize.Width + 2, initialClientSize.Height + 2 );
            this.Name = "ResizableFloatingWindow";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.ControlBox = false;
        }


        /// <summary>
        /// Resolves the owner handle lazily; while it is still zero every read retries
        /// RefreshOwnerHandle.
        /// </summary>
        public IntPtr OwnerHandle
        {
            get
            {
                if( m_ownerHandle == IntPtr.Zero )
                    this.RefreshOwnerHandle();

                return m_ownerHandle;
            }
        }

        /// <summary>
        /// GetAncestor with GA_ROOT yields the top-level window that contains the parent control;
        /// reading Handle creates the parent's handle if it does not exist yet. With no parent
        /// control the cached handle stays unchanged.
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
        /// Null when the parent control does not implement ISupportDropDown.
        /// </summary>
        internal ISupportDropDown BoundISupportDropDown
        {
            get
            {
                return ( m_parentControl as ISupportDropDown );
            }
        }

        /// <summary>
        /// Creates the table on first access, so writers use this property while readers use
        /// GetPropertyValue and IsPropertyDefined, which never allocate.
        /// </summary>
        protected IDictionary Properties
        {
            get
            {
                if( m_properties == null )
                    m_properties = new LightHashtable();

                return m_properties;
            }
        }


        /// <summary>
        /// Returns null both when the table was never created and when the key is absent.
        /// </summary>
        protected object GetPropertyValue( object key )
        {
            if( m_properties == null )
                return null;

            return m_properties[ key ];
        }

        /// <summary>
        /// Dropping the table when it becomes empty brings the window back to the no-overrides
        /// state that GetPropertyValue and IsPropertyDefined test for with a null check.
        /// </summary>
        protected void RemovePropertyValue( object key )
        {
            if( m_properties == null )
                return;

            m_properties.Remove( key );

            if( m_properties.Count == 0 )
                m_properties = null;
        }

        /// <summary>
        /// False without a table; otherwise asks the table for the key's index.
        /// </summary>
        protected bool IsPropertyDefined( object key )
        {
            if( m_properties == null )
                return false;

            return ( m_properties.IndexOf( key ) != -1 );
        }

        /// <summary>
        /// Looks up the delegate stored under eventKey in the component's Events list and invokes
        /// it with this window as sender. DynamicInvoke accepts any delegate type, and exceptions
        /// thrown by handlers arrive wrapped in TargetInvocationException.
        /// </summary>
        protected void RaiseEvent( object eventKey, EventArgs e )
        {
            Delegate handler = this.Events[ eventKey ];

            if( handler != null )
            {
                handler.DynamicInvoke( new object[] { this, e } );
            }
        }





        /// <summary>
        /// Counts as active when the first child control has focus or the non-client flag is set;
        /// focus in any later child is not checked. The setter writes only the flag.
        /// </summary>
        internal bool IsActive
        {
            get
            {
                if( this.Controls.Count > 0 )
                    return this.Controls[ 0 ].Focused || m_ncActivated;

                return m_ncActivated;
            }
            set
            {
                m_ncActivated = value;
            }
        }


        /// <summary>
        /// Mirrors the flag that WndProc maintains; a value assigned here lasts until the next
        /// position message overwrites it.
        /// </summary>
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
        /// Changes the Selectable style only when the value actually changes.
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
                    this.SetStyle( ControlStyles.Selectable, value );
                }
            }
        }


        /// <summary>
        /// Read-only here; the corner changes through SetGripLocation.
        /// </summary>
        internal GripLocation GripLocation
        {
            get
            {
                return m_gripLocation;
            }
        }

        /// <summary>
        /// Builds the corner triangle that ScaleControls cuts out of child regions, using only the
        /// rectangle's Width and Height, so it is relative to the origin. Its legs are one
        /// scrollbar width across and one scrollbar height tall. Example: 200x100 with 17-pixel
        /// metrics and BottomRight gives (183,100), (200,83), (200,100). For None all three points
        /// stay at (0,0).
        /// </summary>
        private Point[] CalculateResizerLocationTriangle( Rectangle rectangle )
        {
            Point[] returnVal = new Point[ 3 ];

            switch( m_gripLocation )
            {
                case GripLocation.BottomRight:
                    returnVal[ 0 ] = new Point( rectangle.Width - SystemInformation.VerticalScrollBarWidth, rectangle.Height );
                    returnVal[ 1 ] = new Point( rectangle.Width, rectangle.Height - SystemInformation.HorizontalScrollBarHeight );
                    returnVal[ 2 ] = new Point( rectangle.Width, rectangle.Height );
                    break;
                case GripLocation.BottomLeft:
                    returnVal[ 0 ] = new Point( 0, rectangle.Height - SystemInformation.HorizontalScrollBarHeight );
                    returnVal[ 1 ] = new Point( SystemInformation.VerticalScrollBarWidth, rectangle.Height );
                    returnVal[ 2 ] = new Point( 0, rectangle.Height );
                    break;
                case GripLocation.TopLeft:
                    returnVal[ 0 ] = new Point( 0, SystemInformation.HorizontalScrollBarHeight );
                    returnVal[ 1 ] = new Point( 0, 0 );
                    returnVal[ 2 ] = new Point( SystemInformation.VerticalScrollBarWidth, 0 );
                    break;
                case GripLocation.TopRight:
                    returnVal[ 0 ] = new Point( rectangle.Width - SystemInformation.VerticalScrollBarWidth, 0 );
                    returnVal[ 1 ] = new Point( rectangle.Width, SystemInformation.HorizontalScrollBarHeight );
                    returnVal[ 2 ] = new Point( rectangle.Width, 0 );
                    break;
                case GripLocation.None:
                    break;
            }

            return returnVal;
        }

        #endregion InternalMethods

        #region ProtectedInternalProperties, Methods, and Events

        /// <summary>
        /// Adjusts the style and extended-style bits the native window is created with. It passes
        /// the current Width and Height so that the handle starts at the size set in the
        /// constructor.
        /// </summary>
        protected override CreateParams CreateParams
        {
            [UIPermission( SecurityAction.LinkDemand, Window = UIPermissionWindow.AllWindows )]
            get
            {
                CreateParams createParams = base.CreateParams;
                createParams.Style |= 0x00000008;
                createParams.Style &= ~0x00040000;
                createParams.ExStyle |= 0x00000008;
                createParams.ExStyle |= 0x00000080;
                createParams.Width = this.Width;
                createParams.Height = this.Height;

                return createParams;
            }
        }

        /// <summary>
        /// Focus on the form itself marks it active, matching what IsActive reports.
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
        /// Showing never calls base.SetVisibleCore: ShowWindow with SW_SHOWNA displays the window
        /// without activating it, and m_visible makes a repeated show a no-op. Hiding goes through
        /// the base, after owned forms are hidden first.
        /// </summary>
        protected override void SetVisibleCore( bool value )
        {
            if( value )
            {
                if( !m_visible )
                {
                    if( m_ownerTopMost )
                    {
                        User32.ShowWindow( this.Handle, Win32Constants.SW_SHOWNA );
                        // The window is first moved in z-order, then the owner is placed directly
                        // behind this window, all without moving, sizing or activating either one.
                        User32.SetWindowPos( this.Handle, new IntPtr( -1 ), 0, 0, 0, 0, Win32Constants.SWP_NOACTIVATE | Win32Constants.SWP_NOSIZE | Win32Constants.SWP_NOMOVE );
                        User32.SetWindowPos( this.OwnerHandle, this.Handle, 0, 0, 0, 0, Win32Constants.SWP_NOACTIVATE | Win32Constants.SWP_NOSIZE | Win32Constants.SWP_NOMOVE );
                    }
                    else
                    {
                        User32.ShowWindow( this.Handle, Win32Constants.SW_SHOWNA );
                    }

                    m_visible = true;
                }
            }
            else
            {
                // Hides owned forms first so that windows owned by this one do not stay on screen
                // after it is hidden.
                if( this.OwnedForms != null )
                {
                    foreach( Form ownedWW in this.OwnedForms )
                    {
                        ownedWW.Hide();
                    }
                }

                base.SetVisibleCore( value );
                m_visible = value;

                if( m_ownerTopMost )
                {
                    User32.SetWindowPos( this.OwnerHandle, new IntPtr( -1 ), 0, 0, 0, 0, Win32Constants.SWP_NOACTIVATE | Win32Constants.SWP_NOSIZE | Win32Constants.SWP_NOMOVE );
                }
            }
        }

        /// <summary>
        /// The grip is painted after base painting so that it sits on top of the background.
        /// </summary>
        protected override void OnPaint( PaintEventArgs e )
        {
            base.OnPaint( e );

            if( m_gripLocation != GripLocation.None )
            {
                this.PaintResizer( e.Graphics, this.BackColor, this.CalculateResizerLocation( this.ClientRectangle ) );
            }
        }

        /// <summary>
        /// Re-clips children after every bounds change while visible, because the grip triangle
        /// depends on the new client size.
        /// </summary>
        protected override void SetBoundsCore( int x, int y, int width, int height, BoundsSpecified specified )
        {
            base.SetBoundsCore( x, y, width, height, specified );

            if( ( m_gripLocation != GripLocation.None ) && ( this.Visible ) )
            {
                this.ScaleControls( this.ClientRectangle );
            }
        }

        protected override void OnResize( EventArgs e )
        {
            base.OnResize( e );

            if( ( m_gripLocation != GripLocation.None ) && ( this.Visible ) )
            {
                this.ScaleControls( this.ClientRectangle );
            }
            // Repaints the form without its children so that the grip is redrawn at its new
            // corner.
            this.Invalidate( false );
        }

        protected override void OnActivated( EventArgs e )
        {
            m_ncActivated = true;
            base.OnActivated( e );
        }

        /// <summary>
        /// Clears the flag before the subclass hook runs, and both happen before base.OnDeactivate
        /// raises the Deactivate event.
        /// </summary>
        protected override void OnDeactivate( EventArgs e )
        {
            m_ncActivated = false;
            OnDeactivateCore();

            base.OnDeactivate( e );
        }

        /// <summary>
        /// Empty extension point for subclasses, called on every deactivation.
        /// </summary>
        protected virtual void OnDeactivateCore()
        {
        }


        /// <summary>
        /// Messages handled here either return early to keep them from Form's own processing or
        /// fall through to base.WndProc at the end. Every handled case also updates m_ncActivated.
        /// </summary>
        [UIPermission( SecurityAction.LinkDemand, Window = UIPermissionWindow.AllWindows )]
        protected override void WndProc( ref Message m )
        {
            switch( m.Msg )
            {
                // Swallowing WM_SETFOCUS when focus is not allowed keeps the form's own focus
                // handling from running.
                case Win32Constants.WM_SETFOCUS:
                    {
                        if( !m_allowFocus )
                            return;

                        m_ncActivated = true;
                    }
                    break;

                // Decides whether a click may activate the window. When focus is not allowed,
                // every click is refused. When it is allowed, a click on the grip corner is still
                // refused, so dragging the grip does not take focus.
                case Win32Constants.WM_MOUSEACTIVATE:
                    {
                        bool allowFocus = m_allowFocus;

                        m_ncActivated = true;

                        if( allowFocus )
                        {
                            // The hit-test code sits in the low word of lParam. Example: with a
                            // BottomRight grip, a click reporting HTBOTTOMRIGHT sets allowFocus to
                            // false.
                            short hitTestCode = unchecked( ( short )( ( long )( m.LParam ) & 0xFFFF ) );

                            switch( m_gripLocation )
                            {
                                case GripLocation.BottomRight:
                                    allowFocus = ( hitTestCode != Win32Constants.HTBOTTOMRIGHT );
                                    break;
                                case GripLocation.BottomLeft:
                                    allowFocus = ( hitTestCode != Win32Constants.HTBOTTOMLEFT );
                                    break;
                                case GripLocation.TopLeft:
                                    allowFocus = ( hitTestCode != Win32Constants.HTTOPLEFT );
                                    break;
                                case GripLocation.TopRight:
                                    allowFocus = ( hitTestCode != Win32Constants.HTTOPRIGHT );
                                    break;
                            }
                        }

                        if( !allowFocus )
                        {
                            // Returning MA_NOACTIVATE without calling the base keeps the click
                            // from activating this window.
                            m.Result = new IntPtr( MA_NOACTIVATE );
                            m_ncActivated = false;

                            return;
                        }

                        m_ncActivated = true;
                    }
                    break;

                case WM_WINDOWPOSCHANGED:
                    {
                        m_ncActivated = false;
                        m_changingPosition = false;
                        break;
                    }

                case WM_WINDOWPOSCHANGING:
                    {
                        m_ncActivated = true;
                        m_changingPosition = true;
                        break;
                    }

                // Losing mouse capture ends the active state, e.g. after a grip drag finishes.
                case WM_CAPTURECHANGED:
                    {
                        m_ncActivated = false;
                        break;
                    }

                // A nonzero wParam asks for the frame to be drawn active. When focus is not
                // allowed, lParam is zeroed before default handling. When focus is allowed and the
                // frame is activating, the owner's frame is also drawn active, and the message
                // then goes straight to DefWndProc, bypassing Form's processing.
                case Win32Constants.WM_NCACTIVATE:
                    {
                        if( !m_allowFocus )
                            m.LParam = IntPtr.Zero;

                        if( m.WParam == IntPtr.Zero )
                        {
                            m_ncActivated = false;
                        }
                        else
                        {
                            m_ncActivated = true;

                            if( m_allowFocus )
                            {
                                if( !m_activatingParent )
                                {
                                    IntPtr hwndParent = this.OwnerHandle;

                                    // Set before sending, so a nested WM_NCACTIVATE that arrives
                                    // during the send skips this block; finally clears it even if
                                    // the send throws.
                                    m_activatingParent = true;
                                    try
                                    {
                                        // keep the parent window "windishly" active

                                        Messages.SendMessage(
                                            hwndParent,
                                            Win32Constants.WM_NCACTIVATE,
                                            1,
                                            0 );

                                        // The import takes the update rectangle by reference, so a
                                        // zeroed RECT is supplied alongside the frame and
                                        // invalidate flags.
                                        User32.RECT bounds = new User32.RECT();

                                        ResizableFloatingWindow.RedrawWindow( hwndParent, ref bounds,
                                            IntPtr.Zero, RDW_FRAME | RDW_INVALIDATE );

                                        // Forces the active-frame request for this window's own
                                        // default processing.
                                        m.WParam = new IntPtr( 1 );
                                    }
                                    finally
                                    {
                                        m_activatingParent = false;
                                    }
                                }

                                this.DefWndProc( ref m );
                                return;

                            }
                        }
                    }
                    break;

                // WM_NCHITTEST carries the cursor in screen coordinates, and Bounds of a top-level
                // form is also in screen coordinates, so the two can be compared directly.
                case Win32Constants.WM_NCHITTEST:
                    {
                        if( this.Resizer_WM_NCHITTEST( ref m, this.Bounds ) )
                        {
                            return;
                        }
                    }
                    break;

                default:
                    break;
            }

            base.WndProc( ref m );
        }


        /// <summary>
        /// Disposes the component container only on managed disposal, then lets the form release
        /// its own resources.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
                components.Dispose();

            base.Dispose( disposing );
        }

        #endregion ProtectedInternalProperties, Methods, and Events

        #region PrivatesStatics

        /// <summary>
        /// Returns the grip square in the same coordinate space as area, one scrollbar width wide
        /// and one scrollbar height tall. Example: area (0,0,200,100) with 17-pixel metrics and
        /// BottomRight gives (183,83,17,17). None and unrecognised values give Rectangle.Empty,
        /// which PaintResizer ignores.
        /// </summary>
        internal Rectangle CalculateResizerLocation( Rectangle area )
        {
            switch( m_gripLocation )
            {
                case GripLocation.BottomRight:
                    return new Rectangle( area.Right - SystemInformation.VerticalScrollBarWidth,
                        area.Bottom - SystemInformation.HorizontalScrollBarHeight,
                        SystemInformation.VerticalScrollBarWidth,
                        SystemInformation.HorizontalScrollBarHeight );

                case GripLocation.BottomLeft:
                    return new Rectangle( area.X, area.Bottom - SystemInformation.HorizontalScrollBarHeight,
                        SystemInformation.VerticalScrollBarWidth,
                        SystemInformation.HorizontalScrollBarHeight );

                case GripLocation.TopLeft:
                    return new Rectangle( area.X, area.Y, SystemInformation.VerticalScrollBarWidth,
                        SystemInformation.HorizontalScrollBarHeight );

                case GripLocation.TopRight:
                    return new Rectangle( area.Right - SystemInformation.VerticalScrollBarWidth, area.Y,
                        SystemInformation.VerticalScrollBarWidth, SystemInformation.HorizontalScrollBarHeight );

                case GripLocation.None:
                    return Rectangle.Empty;

                default:
                    return Rectangle.Empty;
            }
        }

        /// <summary>
        /// Gives every child except WinPanel instances an unbounded region minus the grip triangle,
        /// so those children neither paint nor take mouse input in the grip corner. One Region
        /// instance is shared by all of them.
        /// </summary>
        internal void ScaleControls( Rectangle rectangle )
        {
            if( m_gripLocation == GripLocation.None )
                return;

            GraphicsPath graphicsPath = new GraphicsPath();
            graphicsPath.AddPolygon( this.CalculateResizerLocationTriangle( rectangle ) );

            Region selectedRegion = new Region();
            selectedRegion.Exclude( graphicsPath );

            foreach( Control ctrl in this.Controls )
            {
                if( !( ctrl is WinPanel ) )
                {
                    ctrl.Region = selectedRegion;
                }
            }
        }

        /// <summary>
        /// Draws the size grip into an offscreen bitmap and copies it to drawRectangle's location.
        /// The grip is drawn 4 pixels larger than the bitmap, so part of it is clipped at the
        /// edges. The bitmap is drawn for the bottom-right corner and then rotated or flipped for
        /// the other corners. Empty or negative sizes return before a Bitmap is created.
        /// </summary>
        internal void PaintResizer( Graphics graphics, Color backColor, Rectangle drawRectangle )
        {
            if( ( drawRectangle.Width <= 0 ) || ( drawRectangle.Height <= 0 ) )
                return;

            using( Bitmap paintArea = new Bitmap( drawRectangle.Width, drawRectangle.Height ) )
            {
                using( Graphics gp = Graphics.FromImage( paintArea ) )
                {
                    ControlPaint.DrawSizeGrip( gp, backColor, 0, 0, drawRectangle.Width + 4, drawRectangle.Height + 4 );

                    switch( m_gripLocation )
                    {
                        case GripLocation.BottomLeft:
                            // Rotating 90 degrees clockwise moves the bottom-right grip to the
                            // bottom-left; FlipXY moves it to the top-left, and 270 degrees moves
                            // it to the top-right.
                            paintArea.RotateFlip( RotateFlipType.Rotate90FlipNone );
                            break;
                        case GripLocation.TopLeft:
                            paintArea.RotateFlip( RotateFlipType.RotateNoneFlipXY );
                            break;
                        case GripLocation.TopRight:
                            paintArea.RotateFlip( RotateFlipType.Rotate270FlipNone );
                            break;
                    }

                    graphics.DrawImage( paintArea, drawRectangle.Location );
                }
            }
        }

        /// <summary>
        /// Unpacks the cursor from lParam through Point(int), which takes X from the low word and Y
        /// from the high word. If the point is in the grip square of seekRectangle, it stores the
        /// matching corner hit code and returns true, so WndProc skips base processing and Windows
        /// resizes from that corner. Otherwise it returns false and leaves m untouched.
        /// </summary>
        internal bool Resizer_WM_NCHITTEST( ref Message m, Rectangle seekRectangle )
        {
            if( m_gripLocation != GripLocation.None )
            {
                Point mousePosition = new Point( ( int )m.LParam );

                if( this.IsMouseOverResizer( mousePosition.X, mousePosition.Y, seekRectangle ) )
                {
                    switch( m_gripLocation )
                    {
                        case GripLocation.BottomRight:
                            {
                                m.Result = new IntPtr( Win32Constants.HTBOTTOMRIGHT );
                                return true;
                            }
                        case GripLocation.BottomLeft:
                            {
                                m.Result = new IntPtr( Win32Constants.HTBOTTOMLEFT );
                                return true;
                            }
                        case GripLocation.TopRight:
                            {
                                m.Result = new IntPtr( Win32Constants.HTTOPRIGHT );
                                return true;
                            }
                        case GripLocation.TopLeft:
                            {
                                m.Result = new IntPtr( Win32Constants.HTTOPLEFT );
                                return true;
                            }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Bounds are inclusive at both ends, and both axes use VerticalScrollBarWidth as the
        /// square's size. Example: seekRectangle (100,50,200,100), width 17, BottomRight: x must be
        /// in 283..300 and y in 133..150. None returns false.
        /// </summary>
        internal bool IsMouseOverResizer( int x, int y, Rectangle seekRectangle )
        {
            if( m_gripLocation != GripLocation.None )
            {
                switch( m_gripLocation )
                {
                    case GripLocation.BottomRight:
                        {
                            if( ( x >= ( seekRectangle.X + seekRectangle.Width - SystemInformation.VerticalScrollBarWidth ) )
                                && ( x <= ( seekRectangle.X + seekRectangle.Width ) )
                                && ( y >= ( seekRectangle.Y + seekRectangle.Height - SystemInformation.VerticalScrollBarWidth ) )
                                && ( y <= ( seekRectangle.Y + seekRectangle.Height ) ) )
                            {
                                return true;
                            }

                            break;
                        }
                    case GripLocation.BottomLeft:
                        {
                            if( ( x >= ( seekRectangle.X ) )
                                && ( x <= ( seekRectangle.X + SystemInformation.VerticalScrollBarWidth ) )
                                && ( y >= ( seekRectangle.Y + seekRectangle.Height - SystemInformation.VerticalScrollBarWidth ) )
                                && ( y <= ( seekRectangle.Y + seekRectangle.Height ) ) )
                            {
                                return true;
                            }

                            break;
                        }
                    case GripLocation.TopLeft:
                        {
                            if( ( x >= ( seekRectangle.X ) )
                                && ( x <= ( seekRectangle.X + SystemInformation.VerticalScrollBarWidth ) )
                                && ( y >= ( seekRectangle.Y ) )
                                && ( y <= ( seekRectangle.Y + SystemInformation.VerticalScrollBarWidth ) ) )
                            {
                                return true;
                            }

                            break;
                        }
                    case GripLocation.TopRight:
                        {
                            if( ( x >= ( seekRectangle.X + seekRectangle.Width - SystemInformation.VerticalScrollBarWidth ) )
                                && ( x <= ( seekRectangle.X + seekRectangle.Width ) )
                                && ( y >= ( seekRectangle.Y ) )
                                && ( y <= ( seekRectangle.Y + SystemInformation.VerticalScrollBarWidth ) ) )
                            {
                                return true;
                            }

                            break;
                        }
                }
            }
            return false;
        }

        /// <summary>
        /// Only stores the corner; painting picks it up at the next paint, and child clipping at
        /// the next resize or bounds change while visible.
        /// </summary>
        internal void SetGripLocation( Xceed.UI.GripLocation gripLocation )
        {
            m_gripLocation = gripLocation;
        }

        #endregion PrivatesStatics

        #region IThemed Members

        /// <summary>
        /// Does nothing unless a UIStyle override is stored. Otherwise it removes the override and
        /// any stored theme, raises UIStyleChanged and repaints the window and its children.
        /// </summary>
        public void ResetUIStyle()
        {
            if( this.IsPropertyDefined( StaticPropertyKeys.UIStyleKey ) )
            {
                this.RemovePropertyValue( StaticPropertyKeys.UIStyleKey );

                this.ResetTheme();
                this.OnUIStyleChanged( EventArgs.Empty );

                this.Invalidate( true );
            }
        }

        [Description( "Indicates the appearance of the control/editor." )]
        [Category( "Appearance" )]
        public virtual UIStyle UIStyle
        {
            // Resolution order: stored override, then the parent's IThemed style, then
            // UIStyle.System.
            get
            {
                object style = this.GetPropertyValue( StaticPropertyKeys.UIStyleKey );

                if( style != null )
                    return ( UIStyle )style;

                IThemed isp = this.Parent as IThemed;
                if( isp != null )
                    return isp.UIStyle;

                return UIStyle.System;
            }
            set
            {
                new System.InvalidOperationException( @"UIStyle cannot be set on a ResizeableForm. Set this property on the DropDownControl or the parent control." );
            }
        }

        /// <summary>
        /// Designer serialization pattern: the property is written out only while an override is
        /// stored.
        /// </summary>
        private bool ShouldSerializeUIStyle()
        {
            return this.IsPropertyDefined( StaticPropertyKeys.UIStyleKey );
        }

        /// <summary>
        /// Handlers live in the component's Events list under the static key that OnUIStyleChanged
        /// passes to RaiseEvent.
        /// </summary>
        [Description( "Raised when the value of the UIStyle property is changed." )]
        [Category( "Property Changed" )]
        public event EventHandler UIStyleChanged
        {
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

        [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
        [Browsable( false )]
        [EditorBrowsable( EditorBrowsableState.Never )]
        public virtual Theme Theme
        {
            // Same fallback chain as UIStyle: stored theme, then the parent's theme, then
            // ThemeCache.System.
            get
            {
                object theme = this.GetPropertyValue( StaticPropertyKeys.ThemeKey );

                if( theme != null )
                    return ( Theme )theme;

                IThemed isp = this.Parent as IThemed;
                if( isp != null )
                    return isp.Theme;

                return ThemeCache.System;
            }
        }

        private void ResetTheme()
        {
            if( this.IsPropertyDefined( StaticPropertyKeys.ThemeKey ) )
                this.RemovePropertyValue( StaticPropertyKeys.ThemeKey );
        }

        /// <summary>
        /// A null value clears the stored theme. A value equal to the stored one returns early and
        /// avoids a repaint; any other value is stored and the window and its children are
        /// invalidated.
        /// </summary>
        private void SetUserTheme( Theme value )
        {
            if( value == null )
            {
                this.ResetTheme();
                return;
            }

            if( ( value.Equals( this.GetPropertyValue( StaticPropertyKeys.ThemeKey ) ) ) )
                return;

            this.Properties[ StaticPropertyKeys.ThemeKey ] = value;
            this.Invalidate( true );
        }
        #endregion IThemed Members
    }

    /// <summary>
    /// Identity-only keys: each field is a distinct new object, so lookups in property tables and
    /// Events lists match by reference and no two keys can collide. The abstract class with a
    /// protected constructor serves only as a holder for these static fields.
    /// </summary>
    internal abstract class StaticPropertyKeys
    {
        protected StaticPropertyKeys()
        {
        }

        // Events

        public static readonly object DropDownControlChangedEventKey = new object();
        public static readonly object DroppedDownChangedEventKey = new object();
        public static readonly object DropDownOpeningEventKey = new object();

        //DropDownAllowFocus
        public static readonly object DropDownAllowFocusKey = new object();
        public static readonly object DropDownAllowFocusChangedEventKey = new object();

        //DropDownGripLocation
        public static readonly object DropDownGripLocationKey = new object();
        public static readonly object DropDownGripLocationChangedEventKey = new object();

        //DropDownDirection
        public static readonly object DropDownDirectionKey = new object();
        public static readonly object DropDownDirectionChangedEventKey = new object();

        //DropDownMinSize
        public static readonly object DropDownMinSizeKey = new object();
        public static readonly object DropDownMinSizeChangedEventKey = new object();

        //DropDownMaxSize
        public static readonly object DropDownMaxSizeKey = new object();
        public static readonly object DropDownMaxSizeChangedEventKey = new object();

        //DropDownResizable
        public static readonly object DropDownResizableKey = new object();
        public static readonly object DropDownResizableChangedEventKey = new object();

        //DropDownAnchor
        public static readonly object DropDownAnchorKey = new object();
        public static readonly object DropDownAnchorChangedEventKey = new object();

        // UIStyle
        public static readonly object UIStyleKey = new object();
        public static readonly object UIStyleChangedEventKey = new object();

        // Theme
        public static readonly object ThemeKey = new object();

        //ResourceAssemblyKey
        public static readonly object ResourceAssemblyKey = new object();
    }
}
