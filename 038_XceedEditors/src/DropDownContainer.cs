using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xceed.Editors.Win32;
using Xceed.UI;
using Xceed.Utils.Win32;

namespace Xceed.Editors
{
  /// <summary>
  /// Represents a form that contains a ISupportDropDown control.
  /// </summary>
  [EditorBrowsable( EditorBrowsableState.Never )]
  public class DropDownContainer : ResizableFloatingWindow
  {
    /// <summary>
    /// Returns false when nothing is bound or there is no dropdown control, so callers do nothing.
    /// Returns true when the bound control is hidden, or when neither it nor the dropdown's parent
    /// holds focus in the active form.
    /// </summary>
    internal static bool DropDownShouldBeClosed( ISupportDropDown boundISupportDropDown )
    {
      // is our TextBoxArea even set up?
      if( boundISupportDropDown == null || boundISupportDropDown.DropDownControl == null )
        return false;

      Control control = boundISupportDropDown as Control;
      if( control != null )
      {
        // was our control even visible?
        if( control.Visible == false )
          return true;
      }

      // is our control or its dropdown focused?
      if( ChildControlHasFocus( boundISupportDropDown as Control ) ||
          ChildControlHasFocus( boundISupportDropDown.DropDownControl.Parent ) )
        return false;

      return true;
    }

    /// <summary>
    /// Closes through the bound ISupportDropDown rather than hiding this window directly. The
    /// return value tells the caller whether it closed.
    /// </summary>
    internal static bool CloseDropDownIfNecessary( ISupportDropDown boundISupportDropDown )
    {
      if( DropDownContainer.DropDownShouldBeClosed( boundISupportDropDown ) )
      {
        boundISupportDropDown.CloseDropDown();
        return true;
      }
      else
        return false;
    }

    /// <summary>
    /// Focus only counts when the control's form is the active form. The children are searched
    /// recursively, so focus on any descendant counts. A null control, no active form, or a control
    /// with no form all give false.
    /// </summary>
    internal static bool ChildControlHasFocus( Control parentControl )
    {
      if( parentControl == null )
        return false;

      // don't bother checking because there's no currently active Form
      Form activeForm = Form.ActiveForm;

      if( activeForm == null )
        return false;

      Form parentFormControl = parentControl.FindForm();

      if( parentFormControl == null )
        return false;

      // if it's got focus and it's in our current Form, it's active
      if( parentControl.Focused && parentFormControl == activeForm )
        return true;

      if( parentControl.HasChildren )
      {
        foreach( Control childControl in parentControl.Controls )
        {
          if( DropDownContainer.ChildControlHasFocus( childControl ) )
            return true;
        }
      }

      return false;
    }

    internal DropDownContainer( Control boundControl, Size initialSize, bool allowFocus )
      : base( boundControl, initialSize, allowFocus )
    {
      if( boundControl == null )
        throw new InvalidOperationException( "Type of bound control must an instance a child of type System.Windows.Form.Control." );
    }

    /// <summary>
    /// This builds a fresh container from a template. The native owner window and mouse hook are
    /// only created when the template had them, and they are bound to the new control rather than
    /// shared. The template's single child is cloned through ICloneable when possible; otherwise it
    /// is copied through ThemedControl.CloneControl.
    /// </summary>
    internal DropDownContainer( DropDownContainer template, ISupportDropDown boundISupportDropDown )
      : base( boundISupportDropDown as Control, template.Size, template.AllowFocus )
    {
      m_userDefinedDropDownControl = template.m_userDefinedDropDownControl;

      if( template.m_nativeOwnerFloatingWindow != null )
        m_nativeOwnerFloatingWindow = new NativeOwnerFloatingWindow( this, this.BoundISupportDropDown );

      Control boundControl = this.BoundControl as Control;

      if( template.m_mouseHook != null )
        m_mouseHook = new MouseHook( boundControl );

      if( template.Controls.Count > 0 )
      {
        // if the dropdown control is cloneable, try to clone it. Otherwise, create a non-cloned copy.
        ICloneable cloneable = template.Controls[ 0 ] as ICloneable;
        if( cloneable != null )
          this.Controls.Add( cloneable.Clone() as Control );
        else
          this.Controls.Add( Xceed.UI.ThemedControl.CloneControl( template.Controls[ 0 ] ) );
      }
    }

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
        // Assigning the current control again only marks it as user-defined, which skips
        // validation and the Controls reset.
        if( value == this.DropDownControl )
        {
          m_userDefinedDropDownControl = true;
        }
        else
        {
          this.SetDropDownControlCore( value );
          m_userDefinedDropDownControl = true;
        }
      }
    }

    /// <summary>
    /// Validation runs before Controls.Clear, so a rejected control leaves the existing one in
    /// place. The window is sized 2px larger than the control to leave a 1px border on each side: a
    /// 100x50 control gives a 102x52 window.
    /// </summary>
    private void SetDropDownControlCore( Control control )
    {
      ValidateDropDownControl( control );

      // remove any control we already had.
      this.Controls.Clear();

      if( control != null )
      {
        // add the new control and resize to the control's size
        this.Controls.Add( control );
        this.Size = new Size( control.Width + 2, control.Height + 2 );
      }
    }

    /// <summary>
    /// Marks the control as not user-defined, unlike the DropDownControl setter.
    /// </summary>
    internal void SetDropDownControlToDefault( Control control )
    {
      this.SetDropDownControlCore( control );
      m_userDefinedDropDownControl = false;
    }

    /// <summary>
    /// This throws when AllowDropDown is false. The owner handle is refreshed and the hook and
    /// native owner are created lazily before positioning. The bound control's focus and visibility
    /// events are hooked so the dropdown can hide itself. Relocate runs before base.Show so the
    /// window first appears at its final position and size.
    /// </summary>
    internal void Show()
    {
      Control boundControl = this.BoundControl as Control;
      if( this.BoundISupportDropDown.AllowDropDown == false )
        throw new InvalidOperationException( "An attempt was made to open the DropDownControl while the AllowDropDown property is set to false." );

      // ensure our ownerHandle is still valid
      this.RefreshOwnerHandle();

      if( m_mouseHook == null )
        m_mouseHook = new MouseHook( boundControl );

      if( m_nativeOwnerFloatingWindow == null )
        m_nativeOwnerFloatingWindow = new NativeOwnerFloatingWindow( this, this.BoundISupportDropDown );

      boundControl.Leave += new EventHandler( Parent_Leave );
      boundControl.LostFocus += new EventHandler( Parent_LostFocus );
      boundControl.VisibleChanged += new EventHandler( Parent_VisibleChanged );

      this.Relocate();

      base.Show();
    }

    /// <summary>
    /// A WinTextBox's TextBoxArea gets first chance at keys while the dropdown has focus. Only
    /// unhandled keys reach the base class.
    /// </summary>
    protected override bool ProcessDialogKey( Keys keyData )
    {
      WinTextBox bound = this.BoundControl as WinTextBox;
      if( bound != null )
      {
        // This is a handled command for the TextBoxArea
        if( bound.TextBoxArea.ProcessDropDownCommandKey( keyData ) )
          return true;
      }

      // not a handled command, let the base class try to process
      return base.ProcessDialogKey( keyData );
    }

    /// <summary>
    /// The hide is deferred to Application.Idle and only happens if the bound control and dropdown
    /// have both lost focus.
    /// </summary>
    protected override void OnDeactivate( EventArgs e )
    {
      this.InvokeDelayedHideDropDown( false );
      base.OnDeactivate( e );
    }

    protected override void OnDeactivateCore()
    {
      DropDownContainer.CloseDropDownIfNecessary( this.BoundISupportDropDown );
      base.OnDeactivateCore();
    }

    /// <summary>
    /// Only one child is allowed, because DropDownControl, OnLayout and the sizing code all read
    /// Controls[0]. The count already includes the new control here, so a second add throws.
    /// </summary>
    protected override void OnControlAdded( ControlEventArgs e )
    {
      if( this.Controls.Count > 1 )
        throw new InvalidOperationException( "Should not contain more than one control." );

      base.OnControlAdded( e );

      if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
      {
        // make us the same color as our newly added control
        this.BackColor = e.Control.BackColor;
        e.Control.Visible = true;

        // Grips are rescaled only while visible. A hidden container gets this from Relocate when
        // it is shown.
        if( this.GripLocation != GripLocation.None && this.Visible == true )
        {
          // this will set the size and update the positions of the grips
          this.ScaleControls( this.ClientRectangle );
        }

        // hook easy-close events
        e.Control.LostFocus += new EventHandler( this.ChildControl_LostFocus );
        e.Control.SizeChanged += new EventHandler( this.ChildControl_SizeChanged );
      }
    }

    protected override void OnControlRemoved( ControlEventArgs e )
    {
      base.OnControlRemoved( e );

      // These unhooks mirror the hooks in OnControlAdded, which are also skipped at design time.
      if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
      {
        // unhook easy-close events
        e.Control.LostFocus -= new EventHandler( this.ChildControl_LostFocus );
        e.Control.SizeChanged -= new EventHandler( this.ChildControl_SizeChanged );
      }
    }

    protected override void OnLayout( LayoutEventArgs levent )
    {
      Control control = this.DropDownControl;

      // Maintain 1px of highlight border (all around)
      if( control == null )
        return;

      // The child fills the window minus a 1px border on every side; a 102x52 window gives a
      // 100x50 child at (0,0).
      control.SetBounds( 0, 0, this.Width - 2, this.Height - 2,
        BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width | BoundsSpecified.Height );
    }

    protected override void SetVisibleCore( bool value )
    {
      // Relocating before becoming visible keeps the window from showing at a stale position.
      if( value && this.BoundISupportDropDown != null )
        this.Relocate();

      base.SetVisibleCore( value );
    }

    // Because we don't actually call Move() or Size() 
    // directly, all windows move and resize messages are sent to us.
    // This way we can refuse any move or resize we don't want.
    protected override void WndProc( ref Message m )
    {
      // WM_MOVING
      if( m.Msg == 532 && this.Controls.Count > 0 )
      {
        // We only affect our own bounds; no matter
        // what the textbox wants to do.
        User32.RECT rect = ( User32.RECT )
                           Marshal.PtrToStructure( m.LParam, typeof( User32.RECT ) );

        Rectangle newRect = RecalculatePreferredRectangle( this.GripLocation, Rectangle.FromLTRB( rect.left, rect.top, rect.right, rect.bottom ) );

        rect = new User32.RECT();
        rect.left = newRect.Left;
        rect.top = newRect.Top;
        rect.right = newRect.Right;
        rect.bottom = newRect.Bottom;

        Marshal.StructureToPtr( rect, m.LParam, true );
        m.Result = new IntPtr( 1 );
      }
      else
      {
        base.WndProc( ref m );
      }
    }

    /// <summary>
    /// ReCalculateAutoDropDown must run first because it sets the grip location and this.Size. The
    /// positions below subtract this.Width and this.Height, so they depend on that size.
    /// </summary>
    internal void Relocate()
    {
      DropDownDirection direction = this.ReCalculateAutoDropDown();

      if( this.BoundISupportDropDown == null )
        return;

      Control boundControl = this.BoundISupportDropDown as Control;
      DropDownAnchor anchor = this.BoundISupportDropDown.DropDownAnchor;

      // Down places the top edge at the bound control's bottom; Up places the bottom edge at its
      // top. A Right anchor lines up the right edges: a 120px-wide control with a 200px dropdown
      // gives x = -80.
      if( direction == DropDownDirection.Down )
      {
        if( anchor == DropDownAnchor.Left )
        {
          this.Location = boundControl.PointToScreen( new Point( 0, boundControl.Height ) );
        }
        else
        {
          this.Location = boundControl.PointToScreen( new Point( boundControl.Width - this.Width, boundControl.Height ) );
        }
      }
      else
      {
        if( anchor == DropDownAnchor.Left )
        {
          this.Location = boundControl.PointToScreen( new Point( 0, -this.Height ) );
        }
        else
        {
          this.Location = boundControl.PointToScreen( new Point( boundControl.Width - this.Width, -this.Height ) );
        }
      }

      if( this.GripLocation != GripLocation.None )
      {
        // this will set the size and update the positions of the grips
        this.ScaleControls( this.ClientRectangle );
      }
    }

    /// <summary>
    /// When forceInvoke is false, nothing happens unless DropDownShouldBeClosed agrees. The flag
    /// keeps Application.Idle from getting more than one handler. An active window that allows
    /// focus is left open.
    /// </summary>
    internal void InvokeDelayedHideDropDown( bool forceInvoke )
    {
      // see if the BoundISupportDropDown says the dropdown should be closed.
      // it won't be closed if the forceInvoke parameter is false.
      if( !forceInvoke && !DropDownContainer.DropDownShouldBeClosed( this.BoundISupportDropDown ) )
        return;

      if( m_delayedDropDownInProgress == false && this.Visible == true )
      {
        if( this.IsActive == false || this.AllowFocus == false )
        {
          m_delayedDropDownInProgress = true;
          Application.Idle += new EventHandler( this.DelayedHideDropDown );
        }
      }
    }

    /// <summary>
    /// This rejects a TextBoxArea, the bound control itself, any ancestor of the bound control, and
    /// any bound control that already sits inside another DropDownContainer.
    /// </summary>
    private void ValidateDropDownControl( Control dropDownControl )
    {
      if( dropDownControl is TextBoxArea )
        throw new ArgumentException( "A TextBoxArea cannot be set as a dropdown control." );

      Control boundControl = this.BoundISupportDropDown as Control;

      if( dropDownControl == boundControl )
        throw new ArgumentException( "A control cannot set itself as its dropdown." );

      // Verify that the dropdown control isn't a parent of us and that we
      // aren't part of another DropDown.

      // find parents
      for( Control testControl = boundControl.Parent; testControl != null;
        testControl = testControl.Parent )
      {
        if( testControl == dropDownControl )
          throw new ArgumentException( "A parent control cannot be set as the dropdown of a child control." );

        if( testControl is DropDownContainer )
          throw new ArgumentException( "A control cannot be part of another active dropdown control." );
      }
    }

    private DropDownDirection ReCalculateAutoDropDown()
    {
      DropDownAnchor anchor = this.BoundISupportDropDown.DropDownAnchor;
      DropDownDirection direction = this.BoundISupportDropDown.DropDownDirection;

      Control boundControl = this.BoundISupportDropDown as Control;

      // *relative to { Workspace Screen }
      Point screenRelativeBoundControlLocation = boundControl.PointToScreen( Point.Empty );
      int boundControlHeight = boundControl.Height;
      int boundControlTop = screenRelativeBoundControlLocation.Y;

      System.Drawing.Rectangle containingWorkingArea = Screen.GetWorkingArea( screenRelativeBoundControlLocation );

      // Auto chooses Down when the dropdown fits below the control within the working area.
      // Otherwise it chooses Up when that fits, and otherwise falls back to Down.
      if( direction == DropDownDirection.Auto )
      {
        // look DOWN for enough space, no scroll bars
        if( boundControlTop + boundControlHeight + this.Height <= containingWorkingArea.Bottom )
        {
          direction = DropDownDirection.Down;
        }
        else
        {
          // check up, still no scroll bars
          if( boundControlTop - boundControlHeight - this.Height >= containingWorkingArea.Top )
          {
            direction = DropDownDirection.Up;
          }
          else
          {
            //	otherwise, just make direction down, and it'll also pop a scroll bar.
            direction = DropDownDirection.Down;
          }
        }
      }

      // We need to do this because we can't have the vertical gripper on the top or the horizontal gripper
      // on the right if it would already be off the screen. If we were a normal form that have normally be
      // resized it wouldn't be an issue, but our anchorage to a parent dropdown control prevents the
      // normal resizing from occuring.

      // Setting up the correct grip location before calculating the preferred rectangle.
      if( this.BoundISupportDropDown.DropDownResizable == true )
      {
        if( anchor == DropDownAnchor.Right )
        {
          if( direction == DropDownDirection.Down )
            this.SetGripLocation( GripLocation.Top );
          else
            this.SetGripLocation( GripLocation.Left );
        }
        else
        {
          if( direction == DropDownDirection.Up )
            this.SetGripLocation( GripLocation.Right );
          else
            this.SetGripLocation( GripLocation.SizeAll );
        }
      }
      else
      {
        this.SetGripLocation( GripLocation.None );
      }

      // make sure we're the right size AFTER deciding the "up" and "left" gripper issue.
      this.Size = this.RecalculatePreferredRectangle( this.GripLocation, this.Bounds ).Size;

      // return our direction
      return direction;
    }

    /// <summary>
    /// The grip decides which corner stays fixed: SizeAll keeps left/top, Top keeps right/top, Left
    /// keeps right/bottom, and Right keeps left/bottom. Limits apply in this order:
    /// DropDownMaxSize, then the screen edge, then DropDownMinSize. Because the minimum comes last,
    /// it wins over both. For example, with max width 300, left 0, a 1024px screen and a 500px
    /// request, width becomes 300.
    /// </summary>
    private Rectangle RecalculatePreferredRectangle( GripLocation gripPosition, Rectangle rectangle )
    {
      if( this.DropDownControl == null )
        return rectangle;

      ISupportIntegralResizing integralControl = this.DropDownControl as ISupportIntegralResizing;

      // defaults
      int right = rectangle.Right;
      int bottom = rectangle.Bottom;
      int left = rectangle.Left;
      int top = rectangle.Top;

      // Integral controls report a preferred size for the space available, and 2 is added for the
      // border. A control that is not integral in one dimension uses the raw size for it.
      if( integralControl != null )
      {
        switch( gripPosition )
        {
          case GripLocation.SizeAll:
            right = left + ( integralControl.IntegralWidth == true ? integralControl.GetPreferredWidth( rectangle.Width ) + 2 : rectangle.Width );
            bottom = top + ( integralControl.IntegralHeight == true ? integralControl.GetPreferredHeight( rectangle.Height ) + 2 : rectangle.Height );

            //	bool useWorkingArea = appropriate only when we're completely uncovered and visible in the form
            //	but are some distance from any edge of the working area.
            Screen locationScreen = Screen.FromPoint( new Point( left, top ) );
            int screenBottom = locationScreen.Bounds.Bottom;
            int screenRight = locationScreen.Bounds.Right;

            if( ( screenRight - left ) > this.BoundISupportDropDown.DropDownMaxSize.Width )
              screenRight = left + this.BoundISupportDropDown.DropDownMaxSize.Width;
            if( ( screenBottom - top ) > this.BoundISupportDropDown.DropDownMaxSize.Height )
              screenBottom = top + this.BoundISupportDropDown.DropDownMaxSize.Height;

            // auto-scroll in case the Size rectangle is TOO BIG for the current screen
            if( screenRight < right )
              right = left + ( integralControl.IntegralWidth == true ? integralControl.GetPreferredWidth( screenRight - left ) + 2 : screenRight - left );

            if( screenBottom < bottom )
              bottom = top + ( integralControl.IntegralHeight == true ? integralControl.GetPreferredHeight( screenBottom - top ) + 2 : screenBottom - top );

            // don't shrink too small
            if( right - left < this.BoundISupportDropDown.DropDownMinSize.Width )
              right = left + this.BoundISupportDropDown.DropDownMinSize.Width;
            if( bottom - top < this.BoundISupportDropDown.DropDownMinSize.Height )
              bottom = top + this.BoundISupportDropDown.DropDownMinSize.Height;

            break;
          case GripLocation.Top:
            left = right - ( integralControl.IntegralWidth == true ? integralControl.GetPreferredWidth( rectangle.Size.Width ) + 2 : rectangle.Size.Width );
            bottom = top + ( integralControl.IntegralHeight == true ? integralControl.GetPreferredHeight( rectangle.Size.Height ) + 2 : rectangle.Size.Height );

            //	bool useWorkingArea = appropriate only when we're completely uncovered and visible in the form
            //	but are some distance from any edge of the working area.
            Screen locationScreen3 = Screen.FromPoint( new Point( right, top ) );
            int screenBottom3 = locationScreen3.Bounds.Bottom;
            int screenLeft3 = locationScreen3.Bounds.Left;

            if( ( right - screenLeft3 ) > this.BoundISupportDropDown.DropDownMaxSize.Width )
              screenLeft3 = right - this.BoundISupportDropDown.DropDownMaxSize.Width;
            if( ( screenBottom3 - top ) > this.BoundISupportDropDown.DropDownMaxSize.Height )
              screenBottom3 = top + this.BoundISupportDropDown.DropDownMaxSize.Height;

            // auto-scroll in case the Size rectangle is TOO BIG for the current screen
            if( screenLeft3 > left )
              left = right - ( integralControl.IntegralWidth == true ? integralControl.GetPreferredWidth( right - screenLeft3 ) + 2 : right - screenLeft3 );

            if( screenBottom3 < bottom )
              bottom = top + ( integralControl.IntegralHeight == true ? integralControl.GetPreferredHeight( screenBottom3 - top ) + 2 : screenBottom3 - top );

            // don't shrink too small
            if( right - left < this.BoundISupportDropDown.DropDownMinSize.Width )
              left = right - this.BoundISupportDropDown.DropDownMinSize.Width;
            if( bottom - top < this.BoundISupportDropDown.DropDownMinSize.Height )
              bottom = top + this.BoundISupportDropDown.DropDownMinSize.Height;

            break;
          case GripLocation.Left:
            left = right - ( integralControl.IntegralWidth == true ? integralControl.GetPreferredWidth( rectangle.Size.Width ) + 2 : rectangle.Size.Width );
            top = bottom - ( integralControl.IntegralHeight == true ? integralControl.GetPreferredHeight( rectangle.Size.Height ) + 2 : rectangle.Size.Height );

            //	bool useWorkingArea = appropriate only when we're completely uncovered and visible in the form
            //	but are some distance from any edge of the working area.
            Screen locationScreen2 = Screen.FromPoint( new Point( right, bottom ) );
            int screenTop2 = locationScreen2.Bounds.Top;
            int screenLeft2 = locationScreen2.Bounds.Left;

            if( ( right - screenLeft2 ) > this.BoundISupportDropDown.DropDownMaxSize.Width )
              screenLeft2 = right - this.BoundISupportDropDown.DropDownMaxSize.Width;
            if( ( bottom - screenTop2 ) > this.BoundISupportDropDown.DropDownMaxSize.Height )
              screenTop2 = bottom - this.BoundISupportDropDown.DropDownMaxSize.Height;

            // auto-scroll in case the Size rectangle is TOO BIG for the current screen
            if( screenLeft2 > left )
              left = right - ( integralControl.IntegralWidth == true ? integralControl.GetPreferredWidth( right - screenLeft2 ) + 2 : right - screenLeft2 );

            if( screenTop2 > top )
              top = bottom - ( integralControl.IntegralHeight == true ? integralControl.GetPreferredHeight( bottom - screenTop2 ) + 2 : bottom - screenTop2 );

            // don't shrink too small
            if( right - left < this.BoundISupportDropDown.DropDownMinSize.Width )
              left = right - this.BoundISupportDropDown.DropDownMinSize.Width;
            if( bottom - top < this.BoundISupportDropDown.DropDownMinSize.Height )
              top = bottom - this.BoundISupportDropDown.DropDownMinSize.Height;

            break;
          case GripLocation.Right:
            right = left + ( integralControl.IntegralWidth == true ? integralControl.GetPreferredWidth( rectangle.Size.Width ) + 2 : rectangle.Size.Width );
            top = bottom - ( integralControl.IntegralHeight == true ? integralControl.GetPreferredHeight( rectangle.Size.Height ) + 2 : rectangle.Size.Height );

            //	bool useWorkingArea = appropriate only when we're completely uncovered and visible in the form
            //	but are some distance from any edge of the working area.
            Screen locationScreen4 = Screen.FromPoint( new Point( left, bottom ) );
            int screenTop4 = locationScreen4.Bounds.Top;
            int screenRight4 = locationScreen4.Bounds.Right;

            if( ( screenRight4 - left ) > this.BoundISupportDropDown.DropDownMaxSize.Width )
              screenRight4 = left + this.BoundISupportDropDown.DropDownMaxSize.Width;
            if( ( bottom - screenTop4 ) > this.BoundISupportDropDown.DropDownMaxSize.Height )
              screenTop4 = bottom - this.BoundISupportDropDown.DropDownMaxSize.Height;

            // auto-scroll in case the Size rectangle is TOO BIG for the current screen
            if( screenRight4 < right )
              right = left + ( integralControl.IntegralWidth == true ? integralControl.GetPreferredWidth( screenRight4 - left ) + 2 : screenRight4 - left );

            if( screenTop4 > top )
              top = bottom - ( integralControl.IntegralHeight == true ? integralControl.GetPreferredHeight( bottom - screenTop4 ) + 2 : bottom - screenTop4 );

            // don't shrink too small
            if( right - left < this.BoundISupportDropDown.DropDownMinSize.Width )
              right = left + this.BoundISupportDropDown.DropDownMinSize.Width;
            if( bottom - top < this.BoundISupportDropDown.DropDownMinSize.Height )
              top = bottom - this.BoundISupportDropDown.DropDownMinSize.Height;

            break;
          case GripLocation.None:
            break;
          default:
            break;
        }

        return new Rectangle( left, top, right - left, bottom - top );
      }

      // Without integral resizing, the free edges are clamped directly to the screen or maximum
      // limit, with no preferred-size rounding.
      switch( gripPosition )
      {
        case GripLocation.SizeAll:
          //	bool useWorkingArea = appropriate only when we're completely uncovered and visible in the form
          //	but are some distance from any edge of the working area.
          Screen locationScreen = Screen.FromPoint( new Point( left, top ) );
          int screenBottom = locationScreen.Bounds.Bottom;
          int screenRight = locationScreen.Bounds.Right;

          if( ( screenRight - left ) > this.BoundISupportDropDown.DropDownMaxSize.Width )
            screenRight = left + this.BoundISupportDropDown.DropDownMaxSize.Width;
          if( ( screenBottom - top ) > this.BoundISupportDropDown.DropDownMaxSize.Height )
            screenBottom = top + this.BoundISupportDropDown.DropDownMaxSize.Height;

          // auto-scroll in case the Size rectangle is TOO BIG for the current screen
          if( screenRight < right )
            right = screenRight;
          if( screenBottom < bottom )
            bottom = screenBottom;

          // don't shrink too small
          if( right - left < this.BoundISupportDropDown.DropDownMinSize.Width )
            right = left + this.BoundISupportDropDown.DropDownMinSize.Width;
          if( bottom - top < this.BoundISupportDropDown.DropDownMinSize.Height )
            bottom = top + this.BoundISupportDropDown.DropDownMinSize.Height;

          break;

        case GripLocation.Top:
          //	bool useWorkingArea = appropriate only when we're completely uncovered and visible in the form
          //	but are some distance from any edge of the working area.
          Screen locationScreen3 = Screen.FromPoint( new Point( right, top ) );
          int screenBottom3 = locationScreen3.Bounds.Bottom;
          int screenLeft3 = locationScreen3.Bounds.Left;

          if( ( right - screenLeft3 ) > this.BoundISupportDropDown.DropDownMaxSize.Width )
            screenLeft3 = right - this.BoundISupportDropDown.DropDownMaxSize.Width;
          if( ( screenBottom3 - top ) > this.BoundISupportDropDown.DropDownMaxSize.Height )
            screenBottom3 = top + this.BoundISupportDropDown.DropDownMaxSize.Height;

          // auto-scroll in case the Size rectangle is TOO BIG for the current screen
          if( screenLeft3 > left )
            left = screenLeft3;
          if( screenBottom3 < bottom )
            bottom = screenBottom3;

          // don't shrink too small
          if( right - left < this.BoundISupportDropDown.DropDownMinSize.Width )
            left = right - this.BoundISupportDropDown.DropDownMinSize.Width;
          if( bottom - top < this.BoundISupportDropDown.DropDownMinSize.Height )
            bottom = top + this.BoundISupportDropDown.DropDownMinSize.Height;

          break;

        case GripLocation.Left:
          //	bool useWorkingArea = appropriate only when we're completely uncovered and visible in the form
          //	but are some distance from any edge of the working area.
          Screen locationScreen2 = Screen.FromPoint( new Point( right, bottom ) );
          int screenTop2 = locationScreen2.Bounds.Top;
          int screenLeft2 = locationScreen2.Bounds.Left;

          if( ( right - screenLeft2 ) > this.BoundISupportDropDown.DropDownMaxSize.Width )
            screenLeft2 = right - this.BoundISupportDropDown.DropDownMaxSize.Width;
          if( ( bottom - screenTop2 ) > this.BoundISupportDropDown.DropDownMaxSize.Height )
            screenTop2 = bottom - this.BoundISupportDropDown.DropDownMaxSize.Height;

          // auto-scroll in case the Size rectangle is TOO BIG for the current screen
          if( screenLeft2 > left )
            left = screenLeft2;
          if( screenTop2 > top )
            top = screenTop2;

          // don't shrink too small
          if( right - left < this.BoundISupportDropDown.DropDownMinSize.Width )
            left = right - this.BoundISupportDropDown.DropDownMinSize.Width;
          if( bottom - top < this.BoundISupportDropDown.DropDownMinSize.Height )
            top = bottom - this.BoundISupportDropDown.DropDownMinSize.Height;

          break;

        case GripLocation.Right:

          //	bool useWorkingArea = appropriate only when we're completely uncovered and visible in the form
          //	but are some distance from any edge of the working area.
          Screen locationScreen4 = Screen.FromPoint( new Point( left, bottom ) );
          int screenTop4 = locationScreen4.Bounds.Top;
          int screenRight4 = locationScreen4.Bounds.Right;

          if( ( screenRight4 - left ) > this.BoundISupportDropDown.DropDownMaxSize.Width )
            screenRight4 = left + this.BoundISupportDropDown.DropDownMaxSize.Width;
          if( ( bottom - screenTop4 ) > this.BoundISupportDropDown.DropDownMaxSize.Height )
            screenTop4 = bottom - this.BoundISupportDropDown.DropDownMaxSize.Height;

          // auto-scroll in case the Size rectangle is TOO BIG for the current screen
          if( screenRight4 < right )
            right = screenRight4;
          if( screenTop4 > top )
            top = screenTop4;

          // don't shrink too small
          if( right - left < this.BoundISupportDropDown.DropDownMinSize.Width )
            right = left + this.BoundISupportDropDown.DropDownMinSize.Width;
          if( bottom - top < this.BoundISupportDropDown.DropDownMinSize.Height )
            top = bottom - this.BoundISupportDropDown.DropDownMinSize.Height;

          break;

        case GripLocation.None:
          break;

        default:
          break;
      }

      return new Rectangle( left, top, right - left, bottom - top );
    }

    /// <summary>
    /// This keeps the window 2px larger than its child whenever the child resizes itself.
    /// </summary>
    private void ChildControl_SizeChanged( object sender, EventArgs e )
    {
      // forces us to the size of our child including the 2px border
      Control dropDownControl = this.DropDownControl;
      this.Size = new Size( dropDownControl.Width + 2, dropDownControl.Height + 2 );
    }

    private void ChildControl_LostFocus( object sender, EventArgs e )
    {
      // we might have a resize operation in progress now;
      // in this case, Form.ActiveForm will be our owner, and we won't want
      // to reset the dropdown to closed
      DropDownContainer.CloseDropDownIfNecessary( this.BoundISupportDropDown );
    }

    /// <summary>
    /// Leave forces a delayed hide, but DelayedHideDropDown checks the close condition again before
    /// closing.
    /// </summary>
    private void Parent_Leave( object sender, EventArgs e )
    {
      this.InvokeDelayedHideDropDown( true );
    }

    private void ParentLostFocus()
    {
      this.InvokeDelayedHideDropDown( false );
    }

    private void Parent_LostFocus( object sender, EventArgs e )
    {
      this.ParentLostFocus();
    }

    private void Parent_VisibleChanged( object sender, EventArgs e )
    {
      if( BoundControl.Visible == false )
        this.InvokeDelayedHideDropDown( false );
    }

    private void OwnerLocationChanged()
    {
      // re-align to bound textbox now
      if( this.Visible == true )
        this.Relocate();
    }

    private void Owner_LocationChanged( object sender, EventArgs e )
    {
      this.OwnerLocationChanged();
    }

    /// <summary>
    /// The handler unsubscribes and clears the flag first, so a later deactivation can schedule
    /// again. The condition is checked again at idle time because focus may have returned to the
    /// bound control or the dropdown since the hide was scheduled.
    /// </summary>
    private void DelayedHideDropDown( object sender, EventArgs e )
    {
      Application.Idle -= new EventHandler( this.DelayedHideDropDown );
      m_delayedDropDownInProgress = false;

      if( DropDownContainer.DropDownShouldBeClosed( this.BoundISupportDropDown ) == false )
        return;

      // we might have a resize operation in progress now;
      // in this case, Form.ActiveForm will be our owner, and we won't want
      // to reset the dropdown to closed
      this.BoundISupportDropDown.DroppedDown = false;
    }

    [Description( "Indicates the appearance of the control/editor." )]
    [Category( "Appearance" )]
    public override UIStyle UIStyle
    {
      get
      {
        // The theme follows the bound control when it implements IThemed, so the dropdown matches
        // its editor.
        IThemed boundThemed = this.BoundISupportDropDown as IThemed;
        if( boundThemed != null )
          return boundThemed.UIStyle;

        return base.UIStyle;
      }
      set
      {
        base.UIStyle = value;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public override Theme Theme
    {
      get
      {
        IThemed boundThemed = this.BoundISupportDropDown as IThemed;
        if( boundThemed != null )
          return boundThemed.Theme;

        return base.Theme;
      }
    }

    private bool m_userDefinedDropDownControl = false;
    private NativeOwnerFloatingWindow m_nativeOwnerFloatingWindow = null;
    private MouseHook m_mouseHook = null;
    private bool m_delayedDropDownInProgress = false;
  }
}
