/*
 * Hosts one dropdown control in a floating, optionally resizable window tied to an editor that
 * implements ISupportDropDown. Show places the window below or above that editor, picks a grip
 * corner and fits the size to the screen, DropDownMaxSize and DropDownMinSize. It then installs a
 * mouse hook, a native owner window and focus handlers on the bound control. Hide disposes and
 * removes all of these. Focus loss, deactivation and visibility changes all go through
 * DropDownShouldBeClosed. They either close the dropdown at once or on the next Application.Idle,
 * after pending messages have run.
 */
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
  [EditorBrowsable( EditorBrowsableState.Never )]
  public class DropDownContainer : ResizableFloatingWindow 
  {
    #region Static Methods

    /// <summary>
    /// Returns false when there is nothing to close: no bound editor, or an editor without a
    /// dropdown control. A hidden bound control always asks for a close. Otherwise the dropdown
    /// stays open only while focus is inside the bound control or inside the dropdown control's
    /// parent, which is this container.
    /// </summary>
    internal static bool DropDownShouldBeClosed( ISupportDropDown boundISupportDropDown )
    {
      if( ( boundISupportDropDown == null ) || ( boundISupportDropDown.DropDownControl == null ) )
        return false;

      Control boundControl = boundISupportDropDown as Control;
      if( ( boundControl != null ) && ( boundControl.Visible == false ) )
        return true;

      if( ( ChildControlHasFocus( boundISupportDropDown as Control ) == true ) 
        || ( ChildControlHasFocus( boundISupportDropDown.DropDownControl.Parent ) == true ) )
        return false;
     
      return true;
    }


    /// <summary>
    /// Returns true only when it actually called CloseDropDown, so callers can tell whether the
    /// dropdown was closed.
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

    internal static bool ChildControlHasFocus( Control parentControl )
    {
      // Find if the parent or any of it's children have the focus.
      // If the parentControl, or a child of the parentControl have the focus (Control.Focused), we 
      // keep the dropdown open.
      if( parentControl == null )
        return false;

      // Form.ActiveForm is null when no form of the application is active, so focus there never
      // counts as focus on the editor.
      Form activeForm = Form.ActiveForm;

      if( activeForm == null )
        return false;

      Form parentControlForm = parentControl.FindForm();
      
      if( parentControlForm == null )
        return false;

      // Focused alone is not enough: the control's form must also be the active form, or a control
      // keeping stale focus in an inactive window would hold the dropdown open.
      if( ( parentControl.Focused == true ) && ( parentControlForm == activeForm ) )
      {
        return true;
      }

      if( parentControl.HasChildren == true )
      {
        // Recursive depth-first search that stops at the first focused descendant, so one focused
        // grandchild makes the whole subtree count as focused.
        foreach( Control c in parentControl.Controls )
        {
          if( ChildControlHasFocus( c ) == true )
          {
            return true;
          }
        }
      }

      return false;
    }
    #endregion

    #region Private Fields

    /// <summary>
    /// True after the DropDownControl setter ran, false after SetDropDownControlToDefault; the
    /// cloning constructor copies it.
    /// </summary>
    private bool                 m_userDefinedDropDownControl = false;
    /// <summary>
    /// Created lazily by Show and disposed and nulled by Hide; the cloning constructor creates a
    /// fresh one only if the template had one.
    /// </summary>
    private NativeOwnerFloatingWindow m_nativeOwnerFloatingWindow = null;
    /// <summary>
    /// Same lifetime as m_nativeOwnerFloatingWindow: it exists only between Show and Hide, or after
    /// cloning a template that was showing.
    /// </summary>
    private MouseHook m_mouseHook = null;
    /// <summary>
    /// Set while DelayedHideDropDown is subscribed to Application.Idle, so repeated hide requests
    /// add only one Idle handler.
    /// </summary>
    private bool                 m_delayedDropDownInProgress = false;

    #endregion

    #region Constructor

    internal DropDownContainer( Control boundControl, Size initialSize, bool allowFocus )
      : base( boundControl, initialSize, allowFocus )
    {
      // make sure that the boundControl type is valid
      if( boundControl == null )
      {
        // Only a null bound control is rejected here; the rest of the checks on the bound editor
        // happen in ValidateDropDownControl when a dropdown control is set.
        throw new InvalidOperationException( "Type of bound control must an instance a child of type System.Windows.Form.Control." );
      }
    }

    /// <summary>
    /// Used to support cloning.  Creates a new instance of the <see cref="DropDownContainer"/> class
    /// using the properties of the supplied <paramref name="template"/> <see cref="DropDownContainer"/>.
    /// </summary>
    /// <param name="template">Contains the properties we want to assign to the new instance.</param>
    /// <param name="boundISupportDropDown">The new instance's <see cref="ResizableFloatingWindow.BoundControl"/>.</param>
    internal DropDownContainer( DropDownContainer template, ISupportDropDown boundISupportDropDown )
      : base( boundISupportDropDown as Control, template.Size, template.AllowFocus )
    {
      // The hook and native owner window are not shared with the template; new ones are built for
      // the new bound control.
      m_userDefinedDropDownControl = template.m_userDefinedDropDownControl;

      if( template.m_nativeOwnerFloatingWindow != null )
      {
        m_nativeOwnerFloatingWindow = new NativeOwnerFloatingWindow( this, this.BoundISupportDropDown );
      }

      Control boundControl = this.BoundControl;

      if( template.m_mouseHook != null )
      {
        m_mouseHook = new MouseHook( boundControl );
      }

      // Only the first child is copied, because OnControlAdded allows at most one control in the
      // container.
      if( template.Controls.Count > 0 )
      {
        // This is done to support cloning if the control implements ICloneable.
        ICloneable control = template.Controls[ 0 ] as ICloneable;
        if( control != null )
        {
          this.Controls.Add( control.Clone() as Control );
        }
        else
        {
          this.Controls.Add( Xceed.UI.ThemedControl.CloneControl( template.Controls[ 0 ] ) );
        }
      }
    }

    #endregion

    #region Internal Properties

    /// <summary>
    /// The container holds at most one child, so index 0 is the dropdown control, or null when the
    /// container is empty.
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
        // Assigning the current control again skips validation and resizing but still marks the
        // control as user-defined.
        if( value == this.DropDownControl )
        {
          m_userDefinedDropDownControl = true;
          return;
        }

        this.SetDropDownControlCore( value );
        m_userDefinedDropDownControl = true;
      }
    }

    #endregion

    #region Private Methods
    private void SetDropDownControlCore( Control control )
    {
      // Validation runs before Clear, so a rejected control leaves the current dropdown in place.
      this.ValidateDropDownControl( control );

      this.Controls.Clear();

      if( control != null )
      {
        this.Controls.Add( control );
        // The 2 extra pixels match OnLayout, which sizes the child to Width - 2 by Height - 2. For
        // example, a 200x100 control gives a 202x102 container, and layout then sets the child
        // back to 200x100 at 0,0.
        this.Size = new Size( control.Width + 2, control.Height + 2 );
      }
    }

    /// <summary>
    /// Same as the setter, but it marks the control as default instead of user-defined.
    /// </summary>
    internal void SetDropDownControlToDefault( Control control )
    {
      this.SetDropDownControlCore( control );
      m_userDefinedDropDownControl = false;
    }

    /// <summary>
    /// Each call adds the three bound-control handlers, and Hide removes one of each, so Show and
    /// Hide calls must alternate.
    /// </summary>
    internal void Show()
    {
      Control boundControl = this.BoundControl;

      if( this.BoundISupportDropDown.AllowDropDown == false )
      {
        throw new InvalidOperationException( "An attempt was made to open the DropDownControl while the AllowDropDown property is set to false." );
      }

      // The owner handle is refreshed before the hook and native owner are created and before the
      // window is shown, so all of them use the current owner.
      this.RefreshOwnerHandle();

      if( m_mouseHook == null )
      {
        m_mouseHook = new MouseHook( boundControl );
      }

      if( m_nativeOwnerFloatingWindow == null )
      {
        m_nativeOwnerFloatingWindow = new NativeOwnerFloatingWindow( this, this.BoundISupportDropDown );
      }

      boundControl.Leave += new EventHandler( Parent_Leave );
      boundControl.LostFocus += new EventHandler( Parent_LostFocus );
      boundControl.VisibleChanged += new EventHandler( Parent_VisibleChanged );

      // The position and size are computed before base.Show, so the window first appears in its
      // final place.
      this.Relocate();

      base.Show();
    }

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

      Control boundControl = this.BoundControl;

      // Removing a new delegate works because delegates compare equal when they have the same
      // target and method.
      boundControl.Leave -= new EventHandler( Parent_Leave );
      boundControl.LostFocus -= new EventHandler( Parent_LostFocus );
      boundControl.VisibleChanged -= new EventHandler( Parent_VisibleChanged );

      // The window is hidden before the owner's caption is repainted, so the repaint runs with the
      // popup already gone.
      base.Hide();

      if( this.AllowFocus == true )
      {
        IntPtr foregroundWindow = ResizableFloatingWindow.GetForegroundWindow();

        if( this.OwnerHandle != foregroundWindow )
        {
          //Remove the active state from the owner window so that when clicking the parent
          //of the DropDownControl, we never lose the focus (and thus don't raise a LostFocus event).
          Messages.SendMessage( this.OwnerHandle, ( int )WindowMessages.WM_NCACTIVATE, 0, 0 );

          //Because the SendMessage will also change the state of the title of a window
          //we need to redraw the owner window.
          User32.RECT rectangle = new User32.RECT();
          ResizableFloatingWindow.RedrawWindow( this.OwnerHandle, ref rectangle, IntPtr.Zero, ( uint )RedrawFlags.RDW_FRAME | ( uint )RedrawFlags.RDW_INVALIDATE | ( uint )RedrawFlags.RDW_UPDATENOW );
        }
      }
    }


    #endregion

    #region Protected Methods
    protected override bool ProcessDialogKey( Keys keyData )
    {
      // When the bound editor is a WinTextBox, its TextBoxArea gets the key first. A key it
      // handles is consumed here and never reaches base dialog-key processing.
      WinTextBox winTextBox = this.BoundControl as WinTextBox;
      if( winTextBox != null )
      {
        // Process the ProcessDropDownCommandKey...
        if( winTextBox.TextBoxArea.ProcessDropDownCommandKey( keyData ) == true )
          return true;
      }

      return base.ProcessDialogKey( keyData );
    }

    protected override void OnDeactivate( EventArgs e )
    {
      // This is not a forced request, so the hide is queued only if DropDownShouldBeClosed agrees
      // at this moment, and it is checked again on Idle.
      this.InvokeDelayedHideDropDown( false );

      base.OnDeactivate( e );
    }

    protected override void OnDeactivateCore()
    {
      // Unlike OnDeactivate, this closes immediately when the focus rules say so, without waiting
      // for Idle.
      DropDownContainer.CloseDropDownIfNecessary( BoundISupportDropDown );
      base.OnDeactivateCore();
    }

    protected override void OnControlAdded( ControlEventArgs e )
    {
      // By this point the new control is already in Controls, so a count above one means a second
      // control was added; DropDownControl relies on there being a single child.
      if( this.Controls.Count > 1 )
        throw new InvalidOperationException( "Should not contain more than one control." );

      base.OnControlAdded( e );

      // At design time the child keeps its own colour and visibility, and no handlers are
      // attached, so none need removing in OnControlRemoved.
      if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
      {
        this.BackColor = e.Control.BackColor;

        e.Control.Visible = true;

        // Rescaling is needed only when a grip is shown and the window is visible. A hidden window
        // is rescaled by Relocate when it is next shown.
        if( ( this.GripLocation != GripLocation.None ) && ( this.Visible == true ) )
        {
          this.ScaleControls( this.ClientRectangle );
        }

        // LostFocus on the child can close the dropdown. SizeChanged keeps the container 2 pixels
        // larger than the child.
        e.Control.LostFocus += new EventHandler( ChildControl_LostFocus );
        e.Control.SizeChanged += new EventHandler( ChildControl_SizeChanged );
      }
    }

    protected override void OnControlRemoved( ControlEventArgs e )
    {
      base.OnControlRemoved( e );

      if( LicenseManager.UsageMode != LicenseUsageMode.Designtime )
      {
        e.Control.LostFocus -= new EventHandler( ChildControl_LostFocus );
        e.Control.SizeChanged -= new EventHandler( ChildControl_SizeChanged );
      }
    }

    /// <summary>
    /// Base layout is not called: the single child always fills the client area minus the 2-pixel
    /// margin added in SetDropDownControlCore.
    /// </summary>
    protected override void OnLayout( LayoutEventArgs levent )
    {
      Control control = this.DropDownControl;
      if( control == null )
        return;

      control.SetBounds( 0, 0, this.Width - 2, this.Height - 2, BoundsSpecified.All );
    }

    protected override void SetVisibleCore( bool value )
    {
      // Repositioning before the base makes the window visible, and only when an editor is bound,
      // because Relocate reads its anchor, direction and limits.
      if( ( value == true ) && ( this.BoundISupportDropDown != null ) )
      {
        this.Relocate();      
      }

      base.SetVisibleCore( value );
    }

    protected override void WndProc( ref Message m )
    {
      if( ( m.Msg == ( int )WindowMessages.WM_SIZING ) 
        && ( this.Controls.Count > 0 ))
      {
        // For WM_SIZING, LParam points to the RECT being dragged. It is replaced in place with the
        // rectangle fitted for the current grip corner, and the result of 1 reports that the
        // message was handled.
        User32.RECT rect = (User32.RECT)Marshal.PtrToStructure( m.LParam, typeof( User32.RECT ) );

        Rectangle prefRectangle = RecalculatePreferredRectangle( this.GripLocation, Rectangle.FromLTRB( rect.left, rect.top, rect.right, rect.bottom ) );

        Marshal.StructureToPtr( new User32.RECT(){ left = prefRectangle.Left, top = prefRectangle.Top, right = prefRectangle.Right, bottom = prefRectangle.Bottom }, m.LParam, true );
        m.Result = new IntPtr( 1 );
      }
      else if( ( m.Msg >= 0x100 ) && ( m.Msg <= 0x109 ) && ( this.AllowFocus == false ) && ( this.BoundControl is WinTextBoxBase ) )
      {
        // Mono focuses a form it shows: the keys of a popup that takes no focus go on to its
        // editor, which keeps them on Windows.
        m.Result = Messages.SendMessage( this.BoundControl.Handle, ( uint )m.Msg, m.WParam, m.LParam );
      }
      else
      {
        base.WndProc( ref m );
      }
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// ReCalculateAutoDropDown runs first because it also sets the grip and size, and the positions
    /// below use this.Width and this.Height. Example for a Right anchor, Down: an editor at screen
    /// 100,300 of size 150x20 and a 200x120 popup gives local point -50,20, which maps to screen
    /// 50,320, so the right edges line up.
    /// </summary>
    internal void Relocate()
    {
      DropDownDirection     newDirection   = this.ReCalculateAutoDropDown();

      if( BoundISupportDropDown == null )
        return;

      Control               parent         = this.BoundISupportDropDown as Control;
      DropDownAnchor        dropDownAnchor = this.BoundISupportDropDown.DropDownAnchor;

      if( newDirection == DropDownDirection.Down )
      {
        if( dropDownAnchor == DropDownAnchor.Left )
          this.Location = parent.PointToScreen( new Point( 0, parent.Height ) );
        else
          this.Location = parent.PointToScreen( new Point( parent.Width - this.Width, parent.Height ) );
      }
      else
      {
        // Up places the popup's bottom edge on the editor's top edge by using a local Y of
        // -Height.
        if( dropDownAnchor == DropDownAnchor.Left )
          this.Location = parent.PointToScreen( new Point( 0, -this.Height ) );
        else
          this.Location = parent.PointToScreen( new Point( parent.Width - this.Width, -this.Height ) );
      }

      // The grip was set during ReCalculateAutoDropDown, so controls are scaled to the new client
      // rectangle only when a grip is shown.
      if( this.GripLocation != GripLocation.None )
      {
        this.ScaleControls( this.ClientRectangle );
      }
    }

    /// <summary>
    /// A forced request, from Parent_Leave, skips the focus check. Either way nothing is queued
    /// when the popup is hidden, or when it is both active and focusable.
    /// </summary>
    internal void InvokeDelayedHideDropDown( bool forceInvoke )
    {
      if( ( forceInvoke == false ) && ( DropDownShouldBeClosed( this.BoundISupportDropDown ) == false ) )
        return;

      if( m_delayedDropDownInProgress == false )
      {
        if( ( this.Visible == true ) && ( ( this.IsActive == false ) || ( this.AllowFocus == false ) ) )
        {
          m_delayedDropDownInProgress = true;
          // Application.Idle runs once the message queue is empty, so the focus rules are checked
          // again after the pending focus messages have been handled.
          System.Windows.Forms.Application.Idle += new EventHandler( DelayedHideDropDown );
        }
      }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// A null control passes every check, which lets SetDropDownControlCore clear the container.
    /// </summary>
    private void ValidateDropDownControl( Control dropDownControl )
    {
      if( dropDownControl is TextBoxArea )
      {
        throw new ArgumentException( "A TextBoxArea cannot be set as a dropdown control." );
      }

      Control boundControl = BoundISupportDropDown as Control;

      if( dropDownControl == boundControl )
        throw new ArgumentException( "A control cannot set itself as its dropdown." );

      // This walks the bound editor's ancestors up to the top. It rejects the proposed dropdown if
      // it is one of them, and rejects any editor that already sits inside a DropDownContainer.
      for( Control parent = boundControl.Parent; parent != null; parent = parent.Parent )
      {
        if( parent == dropDownControl )
          throw new ArgumentException( "A parent control cannot be set as the dropdown of a child control." );

        // test for a dropdown container
        if( parent is DropDownContainer)
          throw new ArgumentException( "A control cannot be part of another active dropdown control." );
      }
    }

    /// <summary>
    /// Chooses the opening direction, sets the grip corner and resizes the window as a side effect,
    /// in that order; the size step depends on the grip just chosen.
    /// </summary>
    private DropDownDirection ReCalculateAutoDropDown()
    {
      DropDownAnchor    dropDownAnchor   = BoundISupportDropDown.DropDownAnchor;
      DropDownDirection dropDownDirection = BoundISupportDropDown.DropDownDirection;
      Control           control          = this.BoundISupportDropDown as Control;
      Point             parentLocation   = control.PointToScreen( Point.Empty );
      int               parentHeight     = control.Height;
      int               parentY          = parentLocation.Y;
      Rectangle         screenRectangle  = ( Screen.FromPoint( parentLocation ) ).Bounds;

      if( dropDownDirection == DropDownDirection.Automatic )
      {
        // Down wins whenever it fits below. Example: screen bottom 1080, editor Y 1000, height 20,
        // popup 150: 1170 exceeds 1080, and 1000 - 20 - 150 = 830 is at or below the top, so the
        // result is Up. When neither test passes, the result falls back to Down.
        if( parentY + parentHeight + this.Height <= screenRectangle.Bottom )
          dropDownDirection = DropDownDirection.Down;
        else if( parentY - parentHeight - this.Height >= screenRectangle.Top )
          dropDownDirection = DropDownDirection.Up;
        else
          dropDownDirection = DropDownDirection.Down;
      }

      if( this.BoundISupportDropDown.DropDownResizable == false )
      {
        this.SetGripLocation( GripLocation.None );
      }
      else
      {
        // The grip goes on the corner away from the anchored side and on the edge that opens away
        // from the editor. A Right anchor going Down gets BottomLeft, and a Left anchor going Up
        // gets TopRight.
        switch( dropDownAnchor )
        {
          case DropDownAnchor.Right:
            {
              if( dropDownDirection == DropDownDirection.Down )
                this.SetGripLocation( GripLocation.BottomLeft );
              else
                this.SetGripLocation( GripLocation.TopLeft );

              break;
            }
          default: // DropDownAnchor.Left
            {
              if( dropDownDirection == DropDownDirection.Up )
                this.SetGripLocation( GripLocation.TopRight );
              else
                this.SetGripLocation( GripLocation.BottomRight );

              break;
            }
        }
      }

      // Only the size is kept; Relocate sets the location afterwards from the anchor and
      // direction.
      this.Size = this.RecalculatePreferredRectangle( this.GripLocation, this.Bounds ).Size;

      return dropDownDirection;
    }

    /// <summary>
    /// The grip names the moving corner and the opposite corner stays fixed. Each edge that moves
    /// is limited by the bounds of the screen that holds the fixed corner, cut down to
    /// DropDownMaxSize and then raised to DropDownMinSize, so the minimum size wins over the screen
    /// and the maximum.
    /// </summary>
    private Rectangle RecalculatePreferredRectangle( GripLocation gripPosition, Rectangle rectangle )
    {
      if( this.DropDownControl == null )
        return rectangle;

      ISupportIntegralResizing resizeEngine = this.DropDownControl as ISupportIntegralResizing;

      int maxRight = rectangle.Right;
      int maxBottom = rectangle.Bottom;
      int minLeft = rectangle.Left;
      int minTop = rectangle.Top;

      // With integral resizing, the control's preferred width or height is used plus 2 pixels of
      // border. For example, if GetPreferredHeight(200) returns 192, the height becomes 194. When
      // that exceeds the limit, the control snaps again to the limited extent.
      if( resizeEngine != null )
      {
        switch( gripPosition )
        {
          // Left and top stay fixed; right and bottom move toward the bottom-right corner of the
          // screen.
          case GripLocation.BottomRight:
          {
            maxRight = minLeft + 
              ( resizeEngine.IntegralWidth ? resizeEngine.GetPreferredWidth( rectangle.Width ) + 2 : rectangle.Width );
            maxBottom = minTop + 
              ( resizeEngine.IntegralHeight ? resizeEngine.GetPreferredHeight( rectangle.Height ) + 2 : rectangle.Height );

            Rectangle screenRectangle = ( Screen.FromPoint( new Point( minLeft, minTop ) ) ).Bounds;

            int maxScreenBottom = screenRectangle.Bottom;
            int maxScreenRight = screenRectangle.Right;

            if( maxScreenRight - minLeft > this.BoundISupportDropDown.DropDownMaxSize.Width )
              maxScreenRight = minLeft + this.BoundISupportDropDown.DropDownMaxSize.Width;

            if( maxScreenBottom - minTop > this.BoundISupportDropDown.DropDownMaxSize.Height )
              maxScreenBottom = minTop + this.BoundISupportDropDown.DropDownMaxSize.Height;

            if( maxScreenRight < maxRight )
              maxRight = minLeft + 
              ( resizeEngine.IntegralWidth ? resizeEngine.GetPreferredWidth( maxScreenRight - minLeft ) + 2 : ( maxScreenRight - minLeft ) );

            if( maxScreenBottom < maxBottom )
              maxBottom = minTop + 
              ( resizeEngine.IntegralHeight ? resizeEngine.GetPreferredHeight( maxScreenBottom - minTop ) + 2 : ( maxScreenBottom - minTop ) );

            if( maxRight - minLeft < this.BoundISupportDropDown.DropDownMinSize.Width )
              maxRight = minLeft + this.BoundISupportDropDown.DropDownMinSize.Width;

            if( maxBottom - minTop < this.BoundISupportDropDown.DropDownMinSize.Height )
              maxBottom = minTop + this.BoundISupportDropDown.DropDownMinSize.Height;

            break;
          }
          // Right and top stay fixed; left moves toward the screen's left edge and bottom toward
          // its bottom.
          case GripLocation.BottomLeft:
          {
            minLeft = maxRight - 
              ( resizeEngine.IntegralWidth ? resizeEngine.GetPreferredWidth( rectangle.Size.Width ) + 2 : rectangle.Size.Width );
            maxBottom = minTop + 
              ( resizeEngine.IntegralHeight ? resizeEngine.GetPreferredHeight( rectangle.Size.Height ) + 2 : rectangle.Size.Height );

            Rectangle screenRectangle = ( Screen.FromPoint( new Point( maxRight, minTop ) ) ).Bounds;

            int maxScreenBottom = screenRectangle.Bottom;
            int minScreenLeft = screenRectangle.Left;

            if( maxRight - minScreenLeft > this.BoundISupportDropDown.DropDownMaxSize.Width )
              minScreenLeft = maxRight - this.BoundISupportDropDown.DropDownMaxSize.Width;

            if( maxScreenBottom - minTop > this.BoundISupportDropDown.DropDownMaxSize.Height )
              maxScreenBottom = minTop + this.BoundISupportDropDown.DropDownMaxSize.Height;

            if( minScreenLeft > minLeft )
              minLeft = maxRight - 
              ( resizeEngine.IntegralWidth ? resizeEngine.GetPreferredWidth( maxRight - minScreenLeft ) + 2 : ( maxRight - minScreenLeft ) );

            if( maxScreenBottom < maxBottom )
              maxBottom = minTop + 
              ( resizeEngine.IntegralHeight ? resizeEngine.GetPreferredHeight( maxScreenBottom - minTop ) + 2 : ( maxScreenBottom - minTop ) );

            if( maxRight - minLeft < this.BoundISupportDropDown.DropDownMinSize.Width )
              minLeft = maxRight - this.BoundISupportDropDown.DropDownMinSize.Width;

            if( maxBottom - minTop < this.BoundISupportDropDown.DropDownMinSize.Height )
              maxBottom = minTop + this.BoundISupportDropDown.DropDownMinSize.Height;

            break;
          }
          // Right and bottom stay fixed; left and top move toward the screen's top-left corner.
          case GripLocation.TopLeft:
          {
            minLeft = maxRight - 
              ( resizeEngine.IntegralWidth ? resizeEngine.GetPreferredWidth( rectangle.Size.Width ) + 2 : rectangle.Size.Width );
            minTop = maxBottom - 
              ( resizeEngine.IntegralHeight ? resizeEngine.GetPreferredHeight( rectangle.Size.Height ) + 2 : rectangle.Size.Height );

            Rectangle screenRectangle = ( Screen.FromPoint( new Point( maxRight, maxBottom ) ) ).Bounds;

            int minScreenTop = screenRectangle.Top;
            int minScreenLeft = screenRectangle.Left;

            if( maxRight - minScreenLeft > this.BoundISupportDropDown.DropDownMaxSize.Width )
              minScreenLeft = maxRight - this.BoundISupportDropDown.DropDownMaxSize.Width;

            if( maxBottom - minScreenTop > this.BoundISupportDropDown.DropDownMaxSize.Height )
              minScreenTop = maxBottom - this.BoundISupportDropDown.DropDownMaxSize.Height;

            if( minScreenLeft > minLeft )
              minLeft = maxRight -
              ( resizeEngine.IntegralWidth ? resizeEngine.GetPreferredWidth( maxRight - minScreenLeft ) + 2 : ( maxRight - minScreenLeft ) );

            if( minScreenTop > minTop )
              minTop = maxBottom -
              ( resizeEngine.IntegralHeight ? resizeEngine.GetPreferredHeight( maxBottom - minScreenTop ) + 2 : ( maxBottom - minScreenTop ) );

            if( maxRight - minLeft < this.BoundISupportDropDown.DropDownMinSize.Width )
              minLeft = maxRight - this.BoundISupportDropDown.DropDownMinSize.Width;

            if( maxBottom - minTop < this.BoundISupportDropDown.DropDownMinSize.Height )
              minTop = maxBottom - this.BoundISupportDropDown.DropDownMinSize.Height;

            break;
          }
          // Left and bottom stay fixed; right moves toward the screen's right edge and top toward
          // its top.
          case GripLocation.TopRight:
          {
            maxRight = minLeft + 
              ( resizeEngine.IntegralWidth ? resizeEngine.GetPreferredWidth( rectangle.Size.Width ) + 2 : rectangle.Size.Width );
            minTop = maxBottom - 
              ( resizeEngine.IntegralHeight ? resizeEngine.GetPreferredHeight( rectangle.Size.Height ) + 2 : rectangle.Size.Height );

            Rectangle screenRectangle = ( Screen.FromPoint( new Point( minLeft, maxBottom ) ) ).Bounds;

            int minScreenTop = screenRectangle.Top;
            int maxScreenRight = screenRectangle.Right;

            if( maxScreenRight - minLeft > this.BoundISupportDropDown.DropDownMaxSize.Width )
              maxScreenRight = minLeft + this.BoundISupportDropDown.DropDownMaxSize.Width;

            if( maxBottom - minScreenTop > this.BoundISupportDropDown.DropDownMaxSize.Height )
              minScreenTop = maxBottom - this.BoundISupportDropDown.DropDownMaxSize.Height;

            if( maxScreenRight < maxRight )
              maxRight = minLeft +
              ( resizeEngine.IntegralWidth ? resizeEngine.GetPreferredWidth( maxScreenRight - minLeft ) + 2 : ( maxScreenRight - minLeft ) );

            if( minScreenTop > minTop )
              minTop = maxBottom -
              ( resizeEngine.IntegralHeight ? resizeEngine.GetPreferredHeight( maxBottom - minScreenTop ) + 2 : ( maxBottom - minScreenTop ) );

            if( maxRight - minLeft < this.BoundISupportDropDown.DropDownMinSize.Width )
              maxRight = minLeft + this.BoundISupportDropDown.DropDownMinSize.Width;

            if( maxBottom - minTop < this.BoundISupportDropDown.DropDownMinSize.Height )
              minTop = maxBottom - this.BoundISupportDropDown.DropDownMinSize.Height;

            break;
          }
        }

        return new Rectangle( minLeft, minTop, maxRight - minLeft, maxBottom - minTop );
      }

      // Without integral resizing the edges are simply clamped. Example for BottomRight: rectangle
      // 100,100 of size 300x200, screen right 1920, max width 250. The limit becomes 350, so right
      // drops from 400 to 350 and the width to 250.
      switch( gripPosition )
      {
        case GripLocation.BottomRight:
          {
            Rectangle screenRectangle = ( Screen.FromPoint( new Point( minLeft, minTop ) ) ).Bounds;

            int maxScreenBottom = screenRectangle.Bottom;
            int maxScreenRight = screenRectangle.Right;

            if( maxScreenRight - minLeft > this.BoundISupportDropDown.DropDownMaxSize.Width )
              maxScreenRight = minLeft + this.BoundISupportDropDown.DropDownMaxSize.Width;  
            
            if( maxScreenBottom - minTop > this.BoundISupportDropDown.DropDownMaxSize.Height )
              maxScreenBottom = minTop + this.BoundISupportDropDown.DropDownMaxSize.Height;

            if( maxScreenRight < maxRight )
              maxRight = maxScreenRight;

            if( maxScreenBottom < maxBottom )
              maxBottom = maxScreenBottom;

            if( maxRight - minLeft < this.BoundISupportDropDown.DropDownMinSize.Width )
              maxRight = minLeft + this.BoundISupportDropDown.DropDownMinSize.Width;

            if( maxBottom - minTop < this.BoundISupportDropDown.DropDownMinSize.Height )
              maxBottom = minTop + this.BoundISupportDropDown.DropDownMinSize.Height;

            break;
          }
        // Mirror of BottomRight on the horizontal axis: the left edge is clamped up to the screen
        // or maximum limit, and the minimum width pushes it back left.
        case GripLocation.BottomLeft:
          {
            Rectangle screenRectangle = ( Screen.FromPoint( new Point( maxRight, minTop ) ) ).Bounds;

            int maxScreenBottom = screenRectangle.Bottom;
            int minScreenLeft = screenRectangle.Left;

            if( maxRight - minScreenLeft > this.BoundISupportDropDown.DropDownMaxSize.Width )
              minScreenLeft = maxRight - this.BoundISupportDropDown.DropDownMaxSize.Width;

            if( maxScreenBottom - minTop > this.BoundISupportDropDown.DropDownMaxSize.Height )
              maxScreenBottom = minTop + this.BoundISupportDropDown.DropDownMaxSize.Height;

            if( minScreenLeft > minLeft )
              minLeft = minScreenLeft;

            if( maxScreenBottom < maxBottom )
              maxBottom = maxScreenBottom;

            if( maxRight - minLeft < this.BoundISupportDropDown.DropDownMinSize.Width )
              minLeft = maxRight - this.BoundISupportDropDown.DropDownMinSize.Width;

            if( maxBottom - minTop < this.BoundISupportDropDown.DropDownMinSize.Height )
              maxBottom = minTop + this.BoundISupportDropDown.DropDownMinSize.Height;

            break;
          }
        // Both moving edges are clamped from below, to the higher of the screen's top-left edge
        // and the limits set by DropDownMaxSize.
        case GripLocation.TopLeft:
          {
            Rectangle screenRectangle = ( Screen.FromPoint( new Point( maxRight, maxBottom ) ) ).Bounds;

            int minScreenTop = screenRectangle.Top;
            int minScreenLeft = screenRectangle.Left;

            if( maxRight - minScreenLeft > this.BoundISupportDropDown.DropDownMaxSize.Width )
              minScreenLeft = maxRight - this.BoundISupportDropDown.DropDownMaxSize.Width;

            if( maxBottom - minScreenTop > this.BoundISupportDropDown.DropDownMaxSize.Height )
              minScreenTop = maxBottom - this.BoundISupportDropDown.DropDownMaxSize.Height;

            if( minScreenLeft > minLeft )
              minLeft = minScreenLeft;

            if( minScreenTop > minTop )
              minTop = minScreenTop;

            if( maxRight - minLeft < this.BoundISupportDropDown.DropDownMinSize.Width )
              minLeft = maxRight - this.BoundISupportDropDown.DropDownMinSize.Width;

            if( maxBottom - minTop < this.BoundISupportDropDown.DropDownMinSize.Height )
              minTop = maxBottom - this.BoundISupportDropDown.DropDownMinSize.Height;

            break;
          }
        // Right is clamped as in BottomRight and top as in TopLeft; the minimum width extends
        // right and the minimum height moves top upward.
        case GripLocation.TopRight:
          {
            Rectangle screenRectangle = ( Screen.FromPoint( new Point( minLeft, maxBottom ) ) ).Bounds;

            int minScreenTop = screenRectangle.Top;
            int maxScreenRight = screenRectangle.Right;

            if( maxScreenRight - minLeft > this.BoundISupportDropDown.DropDownMaxSize.Width )
              maxScreenRight = minLeft + this.BoundISupportDropDown.DropDownMaxSize.Width;

            if( maxBottom - minScreenTop > this.BoundISupportDropDown.DropDownMaxSize.Height )
              minScreenTop = maxBottom - this.BoundISupportDropDown.DropDownMaxSize.Height;

            if( maxScreenRight < maxRight )
              maxRight = maxScreenRight;

            if( minScreenTop > minTop )
              minTop = minScreenTop;

            if( maxRight - minLeft < this.BoundISupportDropDown.DropDownMinSize.Width )
              maxRight = minLeft + this.BoundISupportDropDown.DropDownMinSize.Width;

            if( maxBottom - minTop < this.BoundISupportDropDown.DropDownMinSize.Height )
              minTop = maxBottom - this.BoundISupportDropDown.DropDownMinSize.Height;

            break;
          }
      } 
      
      return new Rectangle( minLeft, minTop, maxRight - minLeft, maxBottom - minTop );
    }

    #endregion

    #region Control Event Handlers
    /// <summary>
    /// Keeps the 2-pixel margin when the child resizes itself. The resulting layout sets the child
    /// to the same size, so the loop stops there.
    /// </summary>
    private void ChildControl_SizeChanged( object sender, EventArgs e )
    {
      Control childControl = this.DropDownControl;
      this.Size = new Size( childControl.Width + 2, childControl.Height + 2 );
    }

    /// <summary>
    /// Closes immediately rather than on Idle when the child loses focus and the focus rules allow
    /// it.
    /// </summary>
    private void ChildControl_LostFocus( object sender, EventArgs e )
    {
      DropDownContainer.CloseDropDownIfNecessary( BoundISupportDropDown );
    }

    #endregion

    #region Parent Event Handlers

    private void Parent_Leave( object sender, EventArgs e )
    {
      // Leave is forced, so the hide is queued even while focus still seems to be inside, and the
      // rules decide again on Idle.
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
      // Only the change to hidden matters here. The request is not forced, but
      // DropDownShouldBeClosed always says yes for a hidden bound control.
      if( this.BoundControl.Visible == false )
      {
        this.InvokeDelayedHideDropDown( false );
      }
    }

    /// <summary>
    /// Repositions only while shown; a hidden popup is placed again by SetVisibleCore when it next
    /// appears.
    /// </summary>
    private void OwnerLocationChanged()
    {
      if( this.Visible == true )
        this.Relocate();
    }

    private void Owner_LocationChanged( object sender, EventArgs e )
    {
      this.OwnerLocationChanged();
    }

    private void DelayedHideDropDown( object sender, EventArgs e )
    {
      // Unsubscribes and clears the flag before checking, so a later request can queue again even
      // when this one decides not to close.
      Application.Idle -= new EventHandler( DelayedHideDropDown );
      m_delayedDropDownInProgress = false;

      if( DropDownShouldBeClosed( this.BoundISupportDropDown ) == false )
        return;

      // The dropdown is closed through the editor's DroppedDown property and not by hiding this
      // window directly.
      this.BoundISupportDropDown.DroppedDown = false;
    }

    #endregion

    #region Not browsable override, used specifically for designer/serialisation

    /// <summary>
    /// Gets or sets the current theme of a control.
    /// </summary>
    [Category( "Appearance" )]
    [Description( "Indicates the appearance of the control/editor." )]
    public override UIStyle UIStyle
    {
      get
      {
        // When the bound editor is themed, its style is returned, so the popup matches its editor.
        IThemed dropDownISupportDropDown = this.BoundISupportDropDown as IThemed;
        if( dropDownISupportDropDown != null )
          return dropDownISupportDropDown.UIStyle;

        return base.UIStyle;
      }
      set
      {
        // The setter only stores the value on the base. While the bound editor is IThemed, the
        // getter keeps returning the editor's style.
        base.UIStyle = value;
      }
    }

    /// <summary>
    /// Gets the <see cref="Theme"/> of the dropdown.
    /// </summary>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public override Theme Theme
    {
      get
      {
        // Same delegation as UIStyle: the bound editor's theme wins, and the base theme is used
        // only when the editor is not IThemed.
        IThemed dropDownISupportDropDown = this.BoundISupportDropDown as IThemed;
        if( dropDownISupportDropDown != null )
          return dropDownISupportDropDown.Theme;

        return base.Theme;
      }
    }
    #endregion Not browsable override, used specifically for designer/serialisation

  }
}
