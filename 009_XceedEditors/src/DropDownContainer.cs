using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Xceed.Editors.Win32;
using Xceed.UI;
using Xceed.Utils.Win32;

namespace Xceed.Editors
{
  /// <summary>
  /// Popup that hosts at most one drop-down control for an ISupportDropDown editor. The container
  /// is kept 2 pixels wider and taller than its child. It chooses up or down placement on each
  /// show, and schedules its own close when focus leaves both the editor and the popup.
  /// </summary>
  [EditorBrowsable( EditorBrowsableState.Never )]
  public class DropDownContainer : ResizableFloatingWindow
  {
    /// <summary>
    /// Win32 message sent while the user drags a sizing border; its LParam points to a RECT that
    /// the handler may rewrite to constrain the drag.
    /// </summary>
    private const int WM_SIZING = 0x0214;
    private const uint WM_NCACTIVATE = 0x0086;
    private const int RDW_INVALIDATE = 0x0001;
    private const int RDW_UPDATENOW = 0x0100;
    private const int RDW_FRAME = 0x0400;

    // State.
    private ISupportDropDown m_boundISupportDropDown;

    // Cache
    // Better keep a ref instead of always re-created instances.
    private bool m_userDefinedDropDownControl = false;
    private NativeOwnerFloatingWindow m_nativeOwnerFloatingWindow = null;
    private MouseHook m_mouseHook = null;

    // Delayedloading, to prevent potential infinite loop..
    private bool m_delayedDropDownInProgress = false;

    #region Private Static Methods and Properties

    /// <summary>
    /// Leans toward keeping the popup open: a null bound object, or one with no drop-down control,
    /// never closes. A hidden bound Control always closes. Otherwise it closes only when focus is
    /// in neither the bound control's tree nor the tree of the drop-down control's parent.
    /// </summary>
    internal static bool DropDownShouldBeClosed( ISupportDropDown boundISupportDropDown )
    {
      // do not close unless absolutely positive.
      if( ( boundISupportDropDown == null ) || ( boundISupportDropDown.DropDownControl == null ) )
        return false;

      // if the control is not visible close the drop down window
      Control boundControl = boundISupportDropDown as Control;
      if( ( boundControl != null ) && ( !boundControl.Visible ) )
        return true;

      if( ( ChildControlHasFocus( boundISupportDropDown as Control ) ) || ( ChildControlHasFocus( boundISupportDropDown.DropDownControl.Parent ) ) )
        return false;

      return true;
    }

    /// <summary>
    /// Returns true only when CloseDropDown was actually called on the bound object.
    /// </summary>
    internal static bool CloseDropDownIfNecessary( ISupportDropDown boundISupportDropDown )
    {
      if( DropDownShouldBeClosed( boundISupportDropDown ) )
      {
        boundISupportDropDown.CloseDropDown();
        return true;
      }

      return false;
    }

    /// <summary>
    /// Recursive check of whether parentControl or any descendant has focus while its form is the
    /// application's active form. A null control, no active form, or a control not yet placed on a
    /// form all give false.
    /// </summary>
    internal static bool ChildControlHasFocus( Control parentControl )
    {
      if( parentControl == null )
        return false;

      Form activeForm = Form.ActiveForm;
      if( activeForm == null )
        return false;

      Form ownerForm = parentControl.FindForm();
      if( ownerForm == null )
        return false;

      // Return true if the active form displayed is the child OR the owner form, if the control has the focus.
      if( ( parentControl.Focused ) && ( ownerForm == activeForm ) )
        return true;

      if( parentControl.HasChildren == true )
      {
        //  iterate all child controls
        foreach( Control childControl in parentControl.Controls )
        {
          if( ChildControlHasFocus( childControl ) == true )
            return true;
        }
      }

      return false;
    }

    #endregion

    /// <summary>
    /// Leaves m_boundISupportDropDown null, so SetVisibleCore skips relocation for this instance.
    /// </summary>
    internal DropDownContainer( Form owner )
      : base( owner )
    {
    }

    /// <summary>
    /// Throws InvalidOperationException when the bound object is not a Control. FindForm can return
    /// null if the control is not yet on a form; Show fills Owner again in that case.
    /// </summary>
    internal DropDownContainer( ISupportDropDown boundISupportDropDown, Size initialSize, bool allowFocus )
      : base( initialSize, allowFocus )
    {
      m_boundISupportDropDown = boundISupportDropDown;

      // Check if the bound control is a Control implementing
      // ISupportDropDown, otherwise throw an exception
      Control boundControl = this.BoundCountrol;
      if( boundControl == null )
        throw new InvalidOperationException( "Type of bound control must an instance a child of type System.Windows.Form.Control." );

      // Update the parent form
      Form ownerForm = boundControl.FindForm();
      this.Owner = ownerForm;
    }

    /// <summary>
    /// Copies size, focus behaviour and the user-defined flag from template. Hooks are created for
    /// the new bound control only where the template had them, and are never shared with it.
    /// </summary>
    internal DropDownContainer( DropDownContainer template, ISupportDropDown boundISupportDropDown )
      : base( template.Size, template.AllowFocus )
    {
      m_boundISupportDropDown = boundISupportDropDown;
      m_userDefinedDropDownControl = template.m_userDefinedDropDownControl;

      if( template.m_nativeOwnerFloatingWindow != null )
        m_nativeOwnerFloatingWindow = new NativeOwnerFloatingWindow( this, m_boundISupportDropDown );

      Control boundControl = this.BoundCountrol;
      if( template.m_mouseHook != null )
        m_mouseHook = new MouseHook( boundControl );

      // Only Controls[0] is copied because OnControlAdded refuses a second child. ICloneable
      // content clones itself; anything else goes through ThemedControl.CloneControl.
      if( template.Controls.Count > 0 )
      {
        // in normal usage, only content control should be of type System.ICloneable
        // if not, clone the contained control
        ICloneable iCloneable = template.Controls[ 0 ] as ICloneable;
        if( iCloneable != null )
          this.Controls.Add( iCloneable.Clone() as Control );
        else
          this.Controls.Add( ThemedControl.CloneControl( template.Controls[ 0 ] ) );
      }
    }

    /// <summary>
    /// Drops the bound object so a disposed container no longer reaches the editor through theme
    /// lookups or close checks.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing == true )
      {
        m_boundISupportDropDown = null;
      }

      base.Dispose( disposing );
    }

    public Control BoundCountrol
    {
      get
      {
        return ( m_boundISupportDropDown as Control );
      }
    }

    /// <summary>
    /// The single hosted child, or null when the container is empty.
    /// </summary>
    internal Control DropDownControl
    {
      get
      {
        if( this.Controls.Count > 0 )
          return this.Controls[ 0 ];

        return null;
      }
      set
      {
        // Assigning the current child again only marks it as user-defined; no validation, clearing
        // or resizing happens.
        if( value == this.DropDownControl )
        {
          m_userDefinedDropDownControl = true;
          return;
        }

        // user is taking over the management of the dropdown control
        this.SetDropDownControlCore( value );
        m_userDefinedDropDownControl = true;
      }
    }

    /// <summary>
    /// Validation runs before Clear, so a rejected control leaves the current child in place. Clear
    /// goes through OnControlRemoved, which detaches the old child's handlers. A 200×150 child
    /// gives a 202×152 container; null leaves the container empty at its current size.
    /// </summary>
    private void SetDropDownControlCore( Control control )
    {
      this.ValidateDropDownControl( control );

      this.Controls.Clear();

      if( control != null )
      {
        this.Controls.Add( control );
        this.Size = new Size( control.Width + 2, control.Height + 2 );
      }
    }

    /// <summary>
    /// Same path as the setter, but marks the content as not user-defined.
    /// </summary>
    internal void SetDropDownControlToDefault( Control control )
    {
      this.SetDropDownControlCore( control );
      m_userDefinedDropDownControl = false;
    }

    /// <summary>
    /// Throws InvalidOperationException when AllowDropDown is false. The Owner fallback covers a
    /// bound control that had no form at construction.
    /// </summary>
    internal void Show()
    {
      Control boundControl = this.BoundCountrol;

      if( !m_boundISupportDropDown.AllowDropDown )
        throw new InvalidOperationException( "An attempt was made to open the DropDownControl while the AllowDropDown property is set to false." );

      if( this.Owner == null )
      {
        if( boundControl != null )
          this.Owner = boundControl.FindForm();
      }

      // Hooks are created lazily and released in Hide, so each show gets fresh ones.
      if( m_mouseHook == null )
        m_mouseHook = new MouseHook( boundControl );

      if( m_nativeOwnerFloatingWindow == null )
        m_nativeOwnerFloatingWindow = new NativeOwnerFloatingWindow( this, m_boundISupportDropDown );

      // Every handler attached below is detached in Hide with the same handler methods; the two
      // lists must stay identical.
      Form ownerForm = this.Owner;

      // make sure we know every time the bound control is closed
      boundControl.Leave += new EventHandler( this.Parent_Leave );
      boundControl.LostFocus += new EventHandler( this.Parent_LostFocus );
      boundControl.VisibleChanged += new EventHandler( this.Parent_VisibleChanged );

      // follow the owner form when it is deactivated or moved
      ownerForm.Deactivate += new EventHandler( this.Parent_LostFocus );
      ownerForm.LocationChanged += new EventHandler( this.Owner_LocationChanged );
      // Placed before base.Show so the window first appears at its final spot; SetVisibleCore
      // relocates again while becoming visible.
      this.Relocate();

      base.Show();
    }

    /// <summary>
    /// Undoes Show: disposes the hooks and detaches the same handlers. Removing with a new delegate
    /// works because delegates compare equal by target and method.
    /// </summary>
    internal void Hide()
    {
      if( m_mouseHook != null )
      {
        m_mouseHook.Dispose();
        m_mouseHook = null;
      }

      if( m_nativeOwnerFloatingWindow != null )
      {
        m_nativeOwnerFloatingWindow.Dispose();
        m_nativeOwnerFloatingWindow = null;
      }

      Form ownerForm = this.Owner;

      // remove event hooks
      Control boundControl = this.BoundCountrol;
      boundControl.Leave -= new EventHandler( this.Parent_Leave );
      boundControl.LostFocus -= new EventHandler( this.Parent_LostFocus );
      boundControl.VisibleChanged -= new EventHandler( this.Parent_VisibleChanged );
      ownerForm.Deactivate -= new EventHandler( this.Parent_LostFocus );
      ownerForm.LocationChanged -= new EventHandler( this.Owner_LocationChanged );

      base.Hide();

      if( this.AllowFocus )
      {
        // repaint the owner's non-client area when it is not the foreground window
        IntPtr foregroundWindow = ResizableFloatingWindow.GetForegroundWindow();
        if( ownerForm != Control.FromHandle( foregroundWindow ) )
        {
          // wParam 0 asks the owner to draw its frame as inactive; RedrawWindow with RDW_FRAME and
          // RDW_UPDATENOW then repaints that frame at once.
          Xceed.Utils.Win32.Messages.SendMessage( ownerForm.Handle, WM_NCACTIVATE, 0, 0 );
          Xceed.Utils.Win32.User32.RECT updateRect = new Xceed.Utils.Win32.User32.RECT();
          ResizableFloatingWindow.RedrawWindow( ownerForm.Handle, ref updateRect, IntPtr.Zero, RDW_INVALIDATE | RDW_UPDATENOW | RDW_FRAME );
        }
      }
    }

    /// <summary>
    /// Lets a WinTextBox editor's text area handle drop-down command keys first, so those keys
    /// still work while the popup holds focus; anything unhandled goes to the base.
    /// </summary>
    protected override bool ProcessDialogKey( Keys keyData )
    {
      WinTextBox boundWinTextBox = this.BoundCountrol as WinTextBox;
      if( ( boundWinTextBox != null ) && ( boundWinTextBox.TextBoxArea.ProcessDropDownCommandKey( keyData ) ) )
        return true;

      return base.ProcessDialogKey( keyData );
    }

    /// <summary>
    /// Deactivation only schedules the close for Application.Idle, where DelayedHideDropDown checks
    /// focus a second time.
    /// </summary>
    protected override void OnDeactivate( EventArgs e )
    {
      // delayed mechanism only useful on the Deactivate, not on the LostFocus
      this.InvokeDelayedHideDropDown( false );

      base.OnDeactivate( e );
    }

    /// <summary>
    /// Immediate check on deactivation; it closes only when focus is in neither the editor nor the
    /// popup.
    /// </summary>
    protected override void OnDeactivateCore()
    {
      ISupportDropDown isupportDropDown = this.m_boundISupportDropDown;

      if( isupportDropDown != null )
      {
        CloseDropDownIfNecessary( isupportDropDown );
      }

      base.OnDeactivateCore();
    }

    /// <summary>
    /// This runs after the control is already in the collection, so a count above one means a
    /// second child. The exception skips the base call and the handler subscriptions for that
    /// child.
    /// </summary>
    protected override void OnControlAdded( ControlEventArgs e )
    {
      if( this.Controls.Count > 1 )
        throw new InvalidOperationException( "Should not contain more than one control." );

      base.OnControlAdded( e );

      // Don't invalidate the child control if we're not initialized/in design.
      if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
      {
        // Use the child control's backcolor.  
        this.BackColor = e.Control.BackColor;

        // Make sure the control is visible
        e.Control.Visible = true;

        // Resize the child control to fit.
        if( ( GripLocation != GripLocation.None ) && ( this.Visible ) )
          this.ScaleControls( this.ClientRectangle );

        // Attached only outside design time, matching the same condition in OnControlRemoved so
        // subscriptions and removals stay paired.
        e.Control.LostFocus += new EventHandler( this.ChildControl_LostFocus );
        e.Control.SizeChanged += new EventHandler( this.ChildControl_SizeChanged );
      }
    }

    protected override void OnControlRemoved( ControlEventArgs e )
    {
      base.OnControlRemoved( e );

      // Don't invalidate the child control if we're not initialized/in design.
      if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
      {
        e.Control.LostFocus -= new EventHandler( this.ChildControl_LostFocus );
        e.Control.SizeChanged -= new EventHandler( this.ChildControl_SizeChanged );
      }
    }

    /// <summary>
    /// The child fills the client area minus 2 pixels in each dimension; with no child there is
    /// nothing to lay out.
    /// </summary>
    protected override void OnLayout( LayoutEventArgs levent )
    {
      Control ctrl = this.DropDownControl;
      if( ctrl == null )
        return;

      // A 202×152 container gives a 200×150 child, and ChildControl_SizeChanged maps that back to
      // 202×152, so the two handlers settle instead of resizing each other repeatedly.
      ctrl.SetBounds( 0, 0, this.Width - 2, this.Height - 2, BoundsSpecified.All );
    }

    protected override void SetVisibleCore( bool value )
    {
      if( ( value == true ) && ( m_boundISupportDropDown != null ) )
      {
        // We have to relocate the drop down each time we show it because the size of the control
        // depends on the location.  If the control is at the bottom edge of the screen we need to pop it
        // up above the editor and if it's in the center the size is larger.  This means that the location relative
        // to the editor changes each time we show it.
        this.Relocate();
      }

      base.SetVisibleCore( value );
    }

    protected override void WndProc( ref Message m )
    {
      int msg = m.Msg;

      // While the user drags a border, the dragged rectangle is replaced with the constrained one
      // from RecalculatePreferredRectangle. Returning 1 marks the message handled, and the base
      // WndProc is skipped. Without a child the drag goes through unchanged.
      if( ( msg == WM_SIZING ) && ( Controls.Count > 0 ) )
      {
        Xceed.Utils.Win32.User32.RECT rect = ( Xceed.Utils.Win32.User32.RECT )Marshal.PtrToStructure( m.LParam, typeof( Xceed.Utils.Win32.User32.RECT ) );

        Rectangle newRect = RecalculatePreferredRectangle( GripLocation,
                                                           Rectangle.FromLTRB( rect.left, rect.top, rect.right, rect.bottom ) );

        rect = new Xceed.Utils.Win32.User32.RECT();
        rect.left = newRect.Left;
        rect.top = newRect.Top;
        rect.right = newRect.Right;
        rect.bottom = newRect.Bottom;
        Marshal.StructureToPtr( rect, m.LParam, true );

        m.Result = new IntPtr( 1 );
        return;
      }

      base.WndProc( ref m );
    }

    #region Private Methods

    /// <summary>
    /// Resizes first, because a Right anchor and upward placement both depend on the popup's final
    /// Width and Height. With a Right anchor, a 120-pixel editor and a 200-pixel popup, x is -80 in
    /// editor coordinates so the right edges line up. Upward placement uses y = -Height so the
    /// popup's bottom touches the editor's top.
    /// </summary>
    internal void Relocate()
    {
      DropDownDirection dropDownDirection = this.ReCalculateAutoDropDown();
      ISupportDropDown isupportDropDown = this.m_boundISupportDropDown;

      if( isupportDropDown == null )
        return;

      Control boundControl = ( isupportDropDown as Control );
      DropDownAnchor anchor = isupportDropDown.DropDownAnchor;
      if( dropDownDirection == DropDownDirection.Down )
      {
        if( anchor == DropDownAnchor.Left )
          this.Location = boundControl.PointToScreen( new Point( 0, boundControl.Height ) );
        else
          this.Location = boundControl.PointToScreen( new Point( ( boundControl.Width - this.Width ), boundControl.Height ) );
      }
      else
      {
        if( anchor == DropDownAnchor.Left )
          this.Location = boundControl.PointToScreen( new Point( 0, -this.Height ) );
        else
          this.Location = boundControl.PointToScreen( new Point( ( boundControl.Width - this.Width ), -this.Height ) );
      }

      // update again the grip, if necessary.
      if( GripLocation != GripLocation.None )
        this.ScaleControls( ClientRectangle );
    }

    // Only delay the close of the window if most likely a user generated action has taken place
    // that may toggle the focus state. Typical situations involved where the action is on the parent
    // contorl or the an external focus change. This has(refactorde) into it's own function to support the different
    // situations that may need it.
    internal void InvokeDelayedHideDropDown( bool forceInvoke )
    {
      // if the drop down should not be closed, do not delay
      if( ( forceInvoke == false ) && ( DropDownShouldBeClosed( this.m_boundISupportDropDown ) == false ) )
        return;

      // forceInvoke skips the close check, because on Leave the popup may not yet hold focus;
      // DelayedHideDropDown checks again before closing. The flag keeps a single Application.Idle
      // subscription. Nothing is scheduled while hidden, or while the popup itself is active and
      // can take focus.
      if( ( m_delayedDropDownInProgress == false ) && ( this.Visible == true ) )
      {
        // Handler hook market for cleanup.
        if( ( IsActive == false ) || ( AllowFocus == false ) )
        {
          // Set before subscribing; cleared only in DelayedHideDropDown.
          m_delayedDropDownInProgress = true;
          Application.Idle += new EventHandler( this.DelayedHideDropDown );
        }
      }
    }

    /// <summary>
    /// Rejects a TextBoxArea, the bound control itself, and any ancestor of the bound control. A
    /// bound control placed anywhere inside a DropDownContainer cannot take a drop-down control at
    /// all. Null passes.
    /// </summary>
    private void ValidateDropDownControl( Control dropDownControl )
    {
      if( dropDownControl is TextBoxArea )
        throw new ArgumentException( "A TextBoxArea cannot be set as a dropdown control." );

      Control boundControl = this.m_boundISupportDropDown as Control;

      // cannot be self           
      if( dropDownControl == boundControl )
        throw new ArgumentException( "A control cannot set itself as its dropdown." );

      Control parent = boundControl.Parent;
      while( parent != null )
      {
        // cannot be a parent
        if( parent == dropDownControl )
          throw new ArgumentException( "A parent control cannot be set as the dropdown of a child control." );

        // cannot be part of another active dropDown container
        if( parent is DropDownContainer )
          throw new ArgumentException( "A control cannot be part of another active dropdown control." );

        parent = parent.Parent;
      }
    }

    // return the actual drop down direction
    private DropDownDirection ReCalculateAutoDropDown()
    {
      // cache value
      DropDownAnchor anchor = this.m_boundISupportDropDown.DropDownAnchor;
      // Resolves Auto to Down or Up, chooses the grip corner, and resizes the popup to its
      // constrained preferred size at the current bounds. An explicit Down or Up is returned
      // unchanged.
      DropDownDirection direction = this.m_boundISupportDropDown.DropDownDirection;

      // we have to relocate the drop down each time we show it because the size of the control
      // depends on the location.  If the control is at the bottom edge of the screen we need to pop it
      // up above the editor and if it's in the center the size is larger.  This means that the location relative
      // to the editor changes each time we show it.

      Control boundControl = this.m_boundISupportDropDown as Control;
      Point pt = boundControl.PointToScreen( Point.Empty );

      int editorHeight = boundControl.Height;
      int editorTop = pt.Y;

      Rectangle monitorRect = Screen.FromPoint( pt ).Bounds;

      // we just don't have the right now, so we need to let the UI auto-adjust the direction
      if( direction == DropDownDirection.Auto )
      {
        // Measured against the full monitor bounds using the current Height. Editor top 900,
        // height 20, popup 150, monitor bottom 1080: the sum is 1070, which fits, so Down. An
        // editor top of 1000 gives 1170, too low; the up test 1000 - 20 - 150 = 830 is above the
        // top, so Up. If neither test passes, Down.
        if( ( editorTop + editorHeight + this.Height ) <= monitorRect.Bottom )
        {
          // DropDown down if the space if enough
          direction = DropDownDirection.Down;
        }
        else
        {
          // Drop Up if the space is enough
          if( ( editorTop - editorHeight - this.Height ) >= monitorRect.Top )
            direction = DropDownDirection.Up;
          else
            direction = DropDownDirection.Down;
        }
      }

      // The grip sits on the corner away from both the anchored edge and the editor, so resizing
      // never moves the edge that touches the editor.
      if( this.m_boundISupportDropDown.DropDownResizable == false )
        this.SetGripLocation( GripLocation.None );
      else
      {
        // NOTE:  When you sizing up or down, you're also sizing left or right.  All four can't be used.
        switch( anchor )
        {
          case DropDownAnchor.Right:
            if( direction == DropDownDirection.Down )
              this.SetGripLocation( GripLocation.BottomLeft );
            else
              this.SetGripLocation( GripLocation.TopLeft );
            break;

          case DropDownAnchor.Left:
          default:
            if( direction == DropDownDirection.Up )
              this.SetGripLocation( GripLocation.TopRight );
            else
              this.SetGripLocation( GripLocation.BottomRight );
            break;
        }
      }

      // Only the size is taken; Relocate sets the location afterwards.
      this.Size = this.RecalculatePreferredRectangle( this.GripLocation, this.Bounds ).Size;

      return direction;
    }

    /// <summary>
    /// The grip names the corner being dragged; the opposite corner stays fixed and its screen sets
    /// the limits. The steps are: preferred size, then clamp the available space to the screen and
    /// DropDownMaxSize, then refit to that space, then apply DropDownMinSize last so the minimum
    /// wins over the screen and the maximum. Without a child, or with GripLocation.None, the
    /// rectangle comes back unchanged.
    /// </summary>
    private Rectangle RecalculatePreferredRectangle( GripLocation gripPosition, Rectangle rectangle )
    {
      Control dropDown = this.DropDownControl;
      if( dropDown == null )
        return rectangle;

      ISupportIntegralResizing integralDropDownControl = dropDown as ISupportIntegralResizing;

      int right = rectangle.Right;
      int bottom = rectangle.Bottom;
      int left = rectangle.Left;
      int top = rectangle.Top;


      // Integral controls choose their own size for a given width or height. 2 pixels are added
      // back to each result to match the container's extra 2 pixels; if GetPreferredHeight(300)
      // returned 288, the height becomes 290.
      if( integralDropDownControl != null )
      {
        switch( gripPosition )
        {
          // Left and top are fixed; right and bottom move.
          case GripLocation.BottomRight:
            // Bottom and right are unbounded
            right = left + ( integralDropDownControl.IntegralWidth ? ( integralDropDownControl.GetPreferredWidth( rectangle.Width ) + 2 ) : rectangle.Width );
            bottom = top + ( integralDropDownControl.IntegralHeight ? ( integralDropDownControl.GetPreferredHeight( rectangle.Height ) + 2 ) : rectangle.Height );
            Screen screenBottomRight = Screen.FromPoint( new Point( left, top ) );
            int screenBottom = screenBottomRight.Bounds.Bottom;
            int screenRight = screenBottomRight.Bounds.Right;

            if( screenRight - left > m_boundISupportDropDown.DropDownMaxSize.Width )
              screenRight = left + m_boundISupportDropDown.DropDownMaxSize.Width;

            if( screenBottom - top > m_boundISupportDropDown.DropDownMaxSize.Height )
              screenBottom = top + m_boundISupportDropDown.DropDownMaxSize.Height;

            // Re-evaluate the size via the delta.
            if( screenRight < right )
              right = left + ( integralDropDownControl.IntegralWidth ? ( integralDropDownControl.GetPreferredWidth( screenRight - left ) + 2 ) : ( screenRight - left ) );

            if( screenBottom < bottom )
              bottom = top + ( integralDropDownControl.IntegralHeight ? ( integralDropDownControl.GetPreferredHeight( screenBottom - top ) + 2 ) : ( screenBottom - top ) );

            if( right - left < m_boundISupportDropDown.DropDownMinSize.Width )
              right = left + m_boundISupportDropDown.DropDownMinSize.Width;

            if( bottom - top < m_boundISupportDropDown.DropDownMinSize.Height )
              bottom = top + m_boundISupportDropDown.DropDownMinSize.Height;

            return Rectangle.FromLTRB( left, top, right, bottom );

          // Right and top are fixed; left and bottom move.
          case GripLocation.BottomLeft:
            left = right - ( integralDropDownControl.IntegralWidth ?
              ( integralDropDownControl.GetPreferredWidth( rectangle.Size.Width ) + 2 ) :
              rectangle.Size.Width );

            bottom = top + ( integralDropDownControl.IntegralHeight ?
              ( integralDropDownControl.GetPreferredHeight( rectangle.Size.Height ) + 2 ) :
              rectangle.Size.Height );

            Screen screenBottomLeft = Screen.FromPoint( new Point( right, top ) );
            int screenBottom1 = screenBottomLeft.Bounds.Bottom;
            int screenLeft = screenBottomLeft.Bounds.Left;

            if( right - screenLeft > m_boundISupportDropDown.DropDownMaxSize.Width )
              screenLeft = right - m_boundISupportDropDown.DropDownMaxSize.Width;

            if( screenBottom1 - top > m_boundISupportDropDown.DropDownMaxSize.Height )
              screenBottom1 = top + m_boundISupportDropDown.DropDownMaxSize.Height;

            //Re-evaluate the size via the delta.
            if( screenLeft > left )
              left = right - ( integralDropDownControl.IntegralWidth ? ( integralDropDownControl.GetPreferredWidth( right - screenLeft ) + 2 ) : ( right - screenLeft ) );

            if( screenBottom1 < bottom )
              bottom = top + ( integralDropDownControl.IntegralHeight ? ( integralDropDownControl.GetPreferredHeight( screenBottom1 - top ) + 2 ) : ( screenBottom1 - top ) );

            if( right - left < m_boundISupportDropDown.DropDownMinSize.Width )
              left = right - m_boundISupportDropDown.DropDownMinSize.Width;

            if( bottom - top < m_boundISupportDropDown.DropDownMinSize.Height )
              bottom = top + m_boundISupportDropDown.DropDownMinSize.Height;

            return Rectangle.FromLTRB( left, top, right, bottom );

          // Right and bottom are fixed; left and top move.
          case GripLocation.TopLeft:
            left = right - ( integralDropDownControl.IntegralWidth ?
              ( integralDropDownControl.GetPreferredWidth( rectangle.Size.Width ) + 2 ) :
              rectangle.Size.Width );

            top = bottom - ( integralDropDownControl.IntegralHeight ?
              ( integralDropDownControl.GetPreferredHeight( rectangle.Size.Height ) + 2 ) :
              rectangle.Size.Height );

            Screen screenTopLeft = Screen.FromPoint( new Point( right, bottom ) );
            int screenTop1 = screenTopLeft.Bounds.Top;
            int screenLeft1 = screenTopLeft.Bounds.Left;

            if( right - screenLeft1 > m_boundISupportDropDown.DropDownMaxSize.Width )
              screenLeft1 = right - m_boundISupportDropDown.DropDownMaxSize.Width;

            if( bottom - screenTop1 > m_boundISupportDropDown.DropDownMaxSize.Height )
              screenTop1 = bottom - m_boundISupportDropDown.DropDownMaxSize.Height;

            //Re-evaluate the size via the delta.
            if( screenLeft1 > left )
              left = right - ( integralDropDownControl.IntegralWidth ? ( integralDropDownControl.GetPreferredWidth( right - screenLeft1 ) + 2 ) : ( right - screenLeft1 ) );

            if( screenTop1 > top )
              top = bottom - ( integralDropDownControl.IntegralHeight ? ( integralDropDownControl.GetPreferredHeight( bottom - screenTop1 ) + 2 ) : ( bottom - screenTop1 ) );

            if( right - left < m_boundISupportDropDown.DropDownMinSize.Width )
              left = right - m_boundISupportDropDown.DropDownMinSize.Width;

            if( bottom - top < m_boundISupportDropDown.DropDownMinSize.Height )
              top = bottom - m_boundISupportDropDown.DropDownMinSize.Height;

            return Rectangle.FromLTRB( left, top, right, bottom );

          // Left and bottom are fixed; right and top move.
          case GripLocation.TopRight:
            right = left + ( integralDropDownControl.IntegralWidth ?
              ( integralDropDownControl.GetPreferredWidth( rectangle.Size.Width ) + 2 ) :
              rectangle.Size.Width );

            top = bottom - ( integralDropDownControl.IntegralHeight ?
              ( integralDropDownControl.GetPreferredHeight( rectangle.Size.Height ) + 2 ) :
              rectangle.Size.Height );

            Screen screenRightTop = Screen.FromPoint( new Point( left, bottom ) );
            int screenTop = screenRightTop.Bounds.Top;
            int screenRight1 = screenRightTop.Bounds.Right;

            if( screenRight1 - left > m_boundISupportDropDown.DropDownMaxSize.Width )
              screenRight1 = left + m_boundISupportDropDown.DropDownMaxSize.Width;

            if( bottom - screenTop > m_boundISupportDropDown.DropDownMaxSize.Height )
              screenTop = bottom - m_boundISupportDropDown.DropDownMaxSize.Height;

            //Re-evaluate the size via the delta.
            if( screenRight1 < right )
              right = left + ( integralDropDownControl.IntegralWidth ? ( integralDropDownControl.GetPreferredWidth( screenRight1 - left ) + 2 ) : ( screenRight1 - left ) );

            if( screenTop > top )
              top = bottom - ( integralDropDownControl.IntegralHeight ? ( integralDropDownControl.GetPreferredHeight( bottom - screenTop ) + 2 ) : ( bottom - screenTop ) );

            if( right - left < m_boundISupportDropDown.DropDownMinSize.Width )
              right = left + m_boundISupportDropDown.DropDownMinSize.Width;

            if( bottom - top < m_boundISupportDropDown.DropDownMinSize.Height )
              top = bottom - m_boundISupportDropDown.DropDownMinSize.Height;

            return Rectangle.FromLTRB( left, top, right, bottom );
        }
      }
      else
      {
        // non-Integer dropdown control resize.
        switch( gripPosition )
        {
          // Left 100, top 500, right 400, bottom 900 on a 1920×1080 screen with a 250×300 maximum:
          // the space is capped at right 350 and bottom 800, so the result is 100, 500, 350, 800.
          case GripLocation.BottomRight:
            // Bottom and right are unbounded
            Screen screenBottomRight = Screen.FromPoint( new Point( left, top ) );
            int screenBottom = screenBottomRight.Bounds.Bottom;
            int screenRight = screenBottomRight.Bounds.Right;

            if( screenRight - left > m_boundISupportDropDown.DropDownMaxSize.Width )
              screenRight = left + m_boundISupportDropDown.DropDownMaxSize.Width;

            if( screenBottom - top > m_boundISupportDropDown.DropDownMaxSize.Height )
              screenBottom = top + m_boundISupportDropDown.DropDownMaxSize.Height;

            if( screenRight < right )
              right = screenRight;

            if( screenBottom < bottom )
              bottom = screenBottom;

            if( right - left < m_boundISupportDropDown.DropDownMinSize.Width )
              right = left + m_boundISupportDropDown.DropDownMinSize.Width;

            if( bottom - top < m_boundISupportDropDown.DropDownMinSize.Height )
              bottom = top + m_boundISupportDropDown.DropDownMinSize.Height;

            break;

          case GripLocation.BottomLeft:
            Screen screenBottomLeft = Screen.FromPoint( new Point( right, top ) );
            int screenBottom1 = screenBottomLeft.Bounds.Bottom;
            int screenLeft = screenBottomLeft.Bounds.Left;

            if( right - screenLeft > m_boundISupportDropDown.DropDownMaxSize.Width )
              screenLeft = right - m_boundISupportDropDown.DropDownMaxSize.Width;

            if( screenBottom1 - top > m_boundISupportDropDown.DropDownMaxSize.Height )
              screenBottom1 = top + m_boundISupportDropDown.DropDownMaxSize.Height;

            if( screenLeft > left )
              left = screenLeft;

            if( screenBottom1 < bottom )
              bottom = screenBottom1;

            if( right - left < m_boundISupportDropDown.DropDownMinSize.Width )
              left = right - m_boundISupportDropDown.DropDownMinSize.Width;

            if( bottom - top < m_boundISupportDropDown.DropDownMinSize.Height )
              bottom = top + m_boundISupportDropDown.DropDownMinSize.Height;

            break;

          case GripLocation.TopLeft:
            Screen screenTopLeft = Screen.FromPoint( new Point( right, bottom ) );
            int screenTop1 = screenTopLeft.Bounds.Top;
            int screenLeft1 = screenTopLeft.Bounds.Left;

            if( right - screenLeft1 > m_boundISupportDropDown.DropDownMaxSize.Width )
              screenLeft1 = right - m_boundISupportDropDown.DropDownMaxSize.Width;

            if( bottom - screenTop1 > m_boundISupportDropDown.DropDownMaxSize.Height )
              screenTop1 = bottom - m_boundISupportDropDown.DropDownMaxSize.Height;

            if( screenLeft1 > left )
              left = screenLeft1;

            if( screenTop1 > top )
              top = screenTop1;

            if( right - left < m_boundISupportDropDown.DropDownMinSize.Width )
              left = right - m_boundISupportDropDown.DropDownMinSize.Width;

            if( bottom - top < m_boundISupportDropDown.DropDownMinSize.Height )
              top = bottom - m_boundISupportDropDown.DropDownMinSize.Height;

            break;

          case GripLocation.TopRight:

            Screen screenRightTop = Screen.FromPoint( new Point( left, bottom ) );
            int screenTop = screenRightTop.Bounds.Top;
            int screenRight1 = screenRightTop.Bounds.Right;

            if( screenRight1 - left > m_boundISupportDropDown.DropDownMaxSize.Width )
              screenRight1 = left + m_boundISupportDropDown.DropDownMaxSize.Width;

            if( bottom - screenTop > m_boundISupportDropDown.DropDownMaxSize.Height )
              screenTop = bottom - m_boundISupportDropDown.DropDownMaxSize.Height;

            if( screenRight1 < right )
              right = screenRight1;

            if( screenTop > top )
              top = screenTop;

            if( right - left < m_boundISupportDropDown.DropDownMinSize.Width )
              right = left + m_boundISupportDropDown.DropDownMinSize.Width;

            if( bottom - top < m_boundISupportDropDown.DropDownMinSize.Height )
              top = bottom - m_boundISupportDropDown.DropDownMinSize.Height;

            break;
        }
      }

      // Reached by every non-integral case and by any grip value that no case handles.
      return Rectangle.FromLTRB( left, top, right, bottom );
    }

    #endregion

    #region Event Handlers

    private void ChildControl_SizeChanged( object sender, EventArgs e )
    {
      // we want to keep the reference to the drop down control and not the container for cloning purposes
      Control userControl = this.DropDownControl;
      // Keeps the container 2 pixels larger than the child whenever the child resizes itself.
      this.Size = new Size( ( userControl.Width + 2 ), ( userControl.Height + 2 ) );
    }

    /// <summary>
    /// Loss of focus in the child is checked at once, without the idle delay.
    /// </summary>
    private void ChildControl_LostFocus( object sender, EventArgs e )
    {
      CloseDropDownIfNecessary( m_boundISupportDropDown );
    }

    private void Parent_Leave( object sender, EventArgs e )
    {
      // do not close if too soon in the sequence. OS bug when we manually check focus. Drop down does not have focus at the very moment.
      this.InvokeDelayedHideDropDown( true );
    }

    private void Parent_LostFocus( object sender, EventArgs e )
    {
      this.InvokeDelayedHideDropDown( false );
    }

    private void Parent_VisibleChanged( object sender, EventArgs e )
    {
      // Only hiding the editor matters; becoming visible is ignored.
      if( this.BoundCountrol.Visible == false )
        this.InvokeDelayedHideDropDown( false );
    }

    /// <summary>
    /// Keeps the popup beside the editor while the owner form moves.
    /// </summary>
    private void Owner_LocationChanged( object sender, EventArgs e )
    {
      // keep the drop down attached to the bound control when the owner form moves
      if( this.Visible )
        this.Relocate();
    }

    private void DelayedHideDropDown( object sender, EventArgs e )
    {
      // Detached first so the handler runs once per scheduling. The flag is cleared so a later
      // deactivation can schedule again, even when this pass returns early.
      Application.Idle -= new EventHandler( this.DelayedHideDropDown );
      m_delayedDropDownInProgress = false;

      // Deactivate event 'bug'. Sometimes the drop down is not yet in the WindowsCollection,
      // therefore IsActive will not return true though it is. Second pass for true validation.
      if( DropDownShouldBeClosed( m_boundISupportDropDown ) == false )
        return;

      // let the control manage the hide of the drop down
      m_boundISupportDropDown.DroppedDown = false;
    }

    #endregion

    #region overriden IThemed Explicit members

    [
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    Browsable( false ),
    EditorBrowsable( EditorBrowsableState.Never )
    ]
    public override Theme Theme
    {
      // Follows the bound editor's theme when it is IThemed, so the popup matches it.
      get
      {
        IThemed iThemed = m_boundISupportDropDown as IThemed;
        if( iThemed != null )
          return iThemed.Theme;

        return base.Theme;
      }
    }

    [
    Description( "Indicates the appearance of the control/editor." ),
    Category( "Appearance" )
    ]
    public override UIStyle UIStyle
    {
      get
      {
        IThemed iThemed = m_boundISupportDropDown as IThemed;
        if( iThemed != null )
          return iThemed.UIStyle;

        return base.UIStyle;
      }
      // The setter stores on the base, but the getter returns the bound editor's style whenever it
      // is IThemed, so a set value shows only when it is not.
      set
      {
        base.UIStyle = value;
      }
    }

    #endregion
  }
}
