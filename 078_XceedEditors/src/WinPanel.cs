/*
 * A scrollable, themed container panel that can host a pop-up control and manage a resizer grip
 * when it sits inside a ResizableFloatingWindow. Drop-down settings live in the inherited property
 * bag under static object keys; a missing key means the overridable Default value applies, and
 * every change raises its own event through RaiseEvent. The DropDownContainer is created lazily by
 * DropDownControl or SetDropDownControlCore, shown and hidden only through the DroppedDown setter,
 * and disposed with the panel. BorderStyle drives three things together: window styles in
 * CreateParams, the border width used for painting, and custom nonclient painting in WndProc.
 * WndProc also reroutes mouse input over the parent's resizer grip to that parent window.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Design;
using System.Collections.Specialized;
using System.ComponentModel;
using Xceed.Utils.Win32;
using Xceed.Utils.Win32.ThemesApi;

namespace Xceed.Editors
{
  /// <summary>
  /// Designer metadata: the designer type is named by string and is loaded from the separate design
  /// assembly, so this assembly carries no reference to it.
  /// </summary>
  [ToolboxItem( true )]
  [Designer( "Xceed.Editors.Design.PanelDesigner,Xceed.Editors.Design" )]
  [DesignerCategory( "Control" )]
  [ToolboxBitmap( typeof( Xceed.Editors.WinPanel ) )]
  [DefaultProperty( "BorderStyle" )]
  [DefaultEvent( "Paint" )]
  public class WinPanel : Xceed.UI.ThemedScrollableControl, Xceed.Editors.ISupportDropDown, System.ICloneable
  {
    #region Constructors
    /// <summary>
    /// Skips the license check by marking the panel fully unlocked. Both attributes demand a
    /// strong-name identity from callers and from derived types, so only code signed with that key
    /// can link to or inherit this constructor.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [System.Security.Permissions.StrongNameIdentityPermission( System.Security.Permissions.SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    [System.Security.Permissions.StrongNameIdentityPermission( System.Security.Permissions.SecurityAction.InheritanceDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    public WinPanel( System.Type callerType )
    {
      // Set before Initialize so that any later VerifyLicense call returns at once.
      m_fullyUnlock = true;

      Initialize();
    }

    public WinPanel()
    {
      // A panel placed on a design surface is always unlocked. At run time the check runs, and
      // because m_fullyUnlock is still false here it reaches Licenser.VerifyLicense.
      if( LicenseManager.UsageMode == LicenseUsageMode.Designtime )
        m_fullyUnlock = true;
      else
        VerifyLicense();

      Initialize();
    }

    /// <summary>
    /// Copy constructor used by Clone. It does not call Initialize, so padding and flags come from
    /// the template instead of being reset, and TabStop is left as the base copy made it.
    /// </summary>
    protected WinPanel( WinPanel template )
      : base( template )
    {
      m_fullyUnlock = template.m_fullyUnlock;

      // The control styles are per instance, so they must be applied again here and are not copied
      // from the template.
      this.InitializeStyles();

      m_flags = template.m_flags;
      m_padding = template.m_padding;

      // The drop-down container is copied only if the template had one, and the copy is bound to
      // this new panel as its owner; otherwise it stays null and is created lazily later.
      if( template.m_dropDownContainer != null )
        m_dropDownContainer = new DropDownContainer( template.m_dropDownContainer, this );
    }
    #endregion

    #region Initialize private method

    /// <summary>
    /// The order matters. Styles come first, then padding is reset to zero (which requests a frame
    /// redraw once a handle exists), and then TabStop is set false to match the DefaultValue
    /// declared on the TabStop override.
    /// </summary>
    private void Initialize()
    {
      this.InitializeStyles();
      this.UpdateDockedComponentsPosition();
      this.TabStop = false;
    }

    private void InitializeStyles()
    {
      // ResizeRedraw makes every resize repaint the whole client area, which keeps the resizer
      // grip drawn in OnPaint at the current corner.
      this.SetStyle( ControlStyles.ResizeRedraw, true );
      this.SetStyle( ControlStyles.ContainerControl, true );
      this.SetStyle( ControlStyles.SupportsTransparentBackColor, true );
    }
    #endregion

    #region TabStop Property

    /// <summary>
    /// Redeclared only so that DefaultValue(false) matches the false value Initialize assigns,
    /// which keeps the designer from persisting it.
    /// </summary>
    [DefaultValue( false )]
    public new bool TabStop
    {
      get
      {
        return base.TabStop;
      }
      set
      {
        base.TabStop = value;
      }
    }
    #endregion

    #region CreateParams Property ( Protected )

    /// <summary>
    /// Chooses the native border from BorderStyle. Fixed3D, or UIStyle under a theme whose name
    /// contains "Classic", gets only the client edge. FixedSingle, or UIStyle under any other
    /// theme, gets only the thin border. None leaves the base parameters untouched. Both styles are
    /// cleared first so that exactly one of them remains.
    /// </summary>
    protected override CreateParams CreateParams
    {
      get
      {
        CreateParams createParams = base.CreateParams;

        if( ( BorderStyle == EnhancedBorderStyle.Fixed3D ) ||
          ( ( BorderStyle == EnhancedBorderStyle.UIStyle ) && ( base.Theme.Name.IndexOf( "Classic" ) >= 0 ) ) )
        {

          // Remove the WS_EX_CLIENTEDGE extended style
          createParams.ExStyle &= ~( 0x00000200 );

          // Remove the WS_BORDER style
          createParams.Style &= ~( 0x00800000 );

          // Add the WS_EX_CLIENTEDGE extended style
          createParams.ExStyle |= 0x00000200;
        }
        else if( ( BorderStyle == EnhancedBorderStyle.FixedSingle ) ||
          ( ( BorderStyle == EnhancedBorderStyle.UIStyle ) && ( base.Theme.Name.IndexOf( "Classic" ) < 0 ) ) )
        {

          // Remove the WS_EX_CLIENTEDGE extended style
          createParams.ExStyle &= ~( 0x00000200 );

          // Remove the WS_BORDER style
          createParams.Style &= ~( 0x00800000 );

          // Add WS_BORDER style
          createParams.Style |= ( 0x00800000 );
        }

        return createParams;
      }
    }
    #endregion

    #region Margins Padding Property ( internal )

    /// <summary>
    /// Extra nonclient margins that WndProc subtracts from the client area on WM_NCCALCSIZE.
    /// UpdateDockedComponentsPosition sets them to zero on initialization, on a border style change
    /// and on a UI style change.
    /// </summary>
    internal Margins Padding
    {
      get
      {
        return m_padding;
      }
      set
      {
        // set padding structure internally
        m_padding = value;

        // Changing the margins alters the nonclient area, so the frame has to be redrawn for the
        // new values to show.
        this.InvalidateWindow();
      }
    }

    /// <summary>
    /// Only acts once a native handle exists; before that there is no window to redraw. It calls
    /// the RedrawWindow wrapper with a zeroed RECT and the Invalidate and Frame flags, so the
    /// request covers the nonclient border as well as the client area.
    /// </summary>
    private void InvalidateWindow()
    {
      if( this.IsHandleCreated == true )
      {
        User32.RECT rc = new User32.RECT();

        ResizableFloatingWindow.RedrawWindow(
          base.Handle,
          ref rc,
          IntPtr.Zero,
          (uint)( RedrawWindowFlags.Invalidate |
          RedrawWindowFlags.Frame ) );
      }
    }
    #endregion

    #region AllowDropDown Property

    #region AllowDropDownPropertyKey Static Read-Only Property

    /// <summary>
    /// Identity key for the AllowDropDown entry in the property bag. Only reference identity
    /// matters, so a plain object is used.
    /// </summary>
    private static readonly object AllowDropDownPropertyKey = new object();
    #endregion

    [Category( "DropDown" ), Description( "Indicates if the dropdown can be shown." )]
    public bool AllowDropDown
    {
      get
      {
        // An absent entry yields null here, and the default is then used. This is how "not set"
        // stays distinct from an explicit value.
        object value = this.GetPropertyValue( AllowDropDownPropertyKey );

        return ( value != null ) ? (bool)value : this.DefaultAllowDropDown;
      }
      set
      {
        // If the stored value equals the new one, nothing happens. When no entry exists, the
        // comparison is against null and is never equal.
        if( value.Equals( this.GetPropertyValue( AllowDropDownPropertyKey ) ) )
          return;

        // Setting the default removes the entry rather than storing it. For example, with the
        // default of true, setting false stores false, closes any open drop-down and raises the
        // event; setting true later goes through ResetAllowDropDown, which removes the entry and
        // raises the event again.
        if( value.Equals( this.DefaultAllowDropDown ) )
        {
          this.ResetAllowDropDown();
        }
        else
        {
          this.Properties[ AllowDropDownPropertyKey ] = value;

          // Forbidding the drop-down also closes it if it is open. The DroppedDown setter is a
          // no-op when it is already closed.
          if( value == false )
            this.DroppedDown = false;

          this.OnAllowDropDownChanged( EventArgs.Empty );
        }
      }
    }

    /// <summary>
    /// Gets a boolean that indicates the default value
    /// of the AllowDropDown property.
    /// </summary>
    protected virtual bool DefaultAllowDropDown
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Sets the AllowDropDown back to its default value.
    /// </summary>
    public void ResetAllowDropDown()
    {
      // Only acts when an explicit value exists, so a reset on an unset property raises no event.
      if( this.IsPropertyDefined( AllowDropDownPropertyKey ) == true )
      {
        this.RemovePropertyValue( AllowDropDownPropertyKey );

        // After removal the effective value becomes the default. A derived default of false must
        // therefore close an open drop-down, just as the setter does.
        if( this.DefaultAllowDropDown == false )
          this.DroppedDown = false;

        this.OnAllowDropDownChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Indicates if the AllowDropDown value should
    /// be persisted.
    /// </summary>
    private bool ShouldSerializeAllowDropDown()
    {
      return this.IsPropertyDefined( AllowDropDownPropertyKey );
    }

    #region AllowDropDownChanged Event

    #region AllowDropDownChangedEventKey Static Read-Only Property

    private static readonly object AllowDropDownChangedEventKey = new object();
    #endregion

    [Category( "Property Changed" ), Description( "Raised when the value of the AllowDropDown property is changed." )]
    public event EventHandler AllowDropDownChanged
    {
      add
      {
        this.Events.AddHandler( AllowDropDownChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( AllowDropDownChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raises the AllowDropDownChanged event.
    /// </summary>
    /// <param name="e">EventArgs that contains the event data.</param>
    protected virtual void OnAllowDropDownChanged( EventArgs e )
    {
      this.RaiseEvent( AllowDropDownChangedEventKey, e );
    }
    #endregion
    #endregion

    #region DropDownGripLocation Property ( Read-Only )

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public Xceed.UI.GripLocation DropDownGripLocation
    {
      get
      {
        // The grip location comes from the container, and is None while no container has been
        // created.
        return ( m_dropDownContainer != null ) ?
          m_dropDownContainer.GripLocation : Xceed.UI.GripLocation.None;
      }
    }
    #endregion

    #region DropDownResizable Property

    /// <summary>
    /// Indicates if the DropDownResizable value should
    /// be persisted.
    /// </summary>
    private bool ShouldSerializeDropDownResizable()
    {
      return this.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey );
    }

    /// <summary>
    /// Gets a boolean that indicates the default value
    /// of the DropDownResizable property.
    /// </summary>
    protected virtual bool DefaultDropDownResizable
    {
      get
      {
        return true;
      }
    }

    [Category( "DropDown" ), Description( "Indicates if the DropDownControl is resizable." )]
    public bool DropDownResizable
    {
      get
      {
        // Reads the bag directly and casts, falling back to the overridable default when no entry
        // exists.
        return
          this.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey )
          ? (bool)this.Properties[ StaticPropertyKeys.DropDownResizableKey ]
          : this.DefaultDropDownResizable;
      }
      set
      {
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownResizableKey ) ) )
          return;

        // As with AllowDropDown, a value equal to the default clears the entry, so only
        // non-default values are persisted through ShouldSerializeDropDownResizable.
        if( value == this.DefaultDropDownResizable )
        {
          this.ResetDropDownResizable();
        }
        else
        {
          this.Properties[ StaticPropertyKeys.DropDownResizableKey ] = value;

          this.OnDropDownResizableChanged( EventArgs.Empty );
        }
      }
    }

    #region DropDownResizableChanged Event

    [Category( "Property Changed" ), Description( "Raised when the value of the DropDownResizable property is changed." )]
    public event EventHandler DropDownResizableChanged
    {
      add
      {
        this.Events.AddHandler( StaticPropertyKeys.DropDownResizableChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( StaticPropertyKeys.DropDownResizableChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raises the DropDownResizableChanged event.
    /// </summary>
    /// <param name="e">EventArgs that contains the event data.</param>
    protected virtual void OnDropDownResizableChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownResizableChangedEventKey, e );
    }
    #endregion

    /// <summary>
    /// Sets the DropDownResizable back to its default value.
    /// </summary>
    public void ResetDropDownResizable()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey ) == true )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownResizableKey );

        this.OnDropDownResizableChanged( EventArgs.Empty );
      }
    }
    #endregion

    #region DropDownControl Property

    [Category( "DropDown" ), Description( "The control displayed in the panel's dropdown area when the DroppedDown property is set to true." )]
    [DefaultValue( null )]
    public Control DropDownControl
    {
      get
      {
        // Lazy creation: with no container yet, a derived class may supply a default control. If
        // it does, a container sized to that control is built and the control is marked as the
        // default. The base method returns null, so the getter then returns null and creates
        // nothing; it will ask again on the next read.
        if( m_dropDownContainer == null )
        {
          Control dropDownControl = this.CreateDefaultDropDownControl();

          if( dropDownControl != null )
          {
            // The container takes the current DropDownAllowFocus value at construction. Later
            // changes are pushed to it by the DropDownAllowFocus setter.
            m_dropDownContainer = new DropDownContainer( this, dropDownControl.Size, this.DropDownAllowFocus );
            m_dropDownContainer.SetDropDownControlToDefault( dropDownControl );
          }

          return dropDownControl;
        }
        else
        {
          return m_dropDownContainer.DropDownControl;
        }
      }
      set
      {
        // The comparison goes through the getter, which may itself create the default control and
        // container before the new value is applied.
        if( value == this.DropDownControl )
          return;

        this.SetDropDownControlCore( value );
        this.OnDropDownControlChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Sets the control for DropDown.
    /// </summary>
    /// <param name="control">
    /// Control to be set for Drop down.
    /// </param>
    protected virtual void SetDropDownControlCore( Control control )
    {
      // The first assignment creates the container and sizes it from the control being assigned.
      // Later assignments reuse the existing container.
      if( m_dropDownContainer == null )
      {
        m_dropDownContainer = new DropDownContainer( this, control.Size, this.DropDownAllowFocus );
      }

      m_dropDownContainer.DropDownControl = control;
    }

    /// <summary>
    /// Create The default control for DropDown.
    /// </summary>
    /// <returns></returns>
    protected virtual Control CreateDefaultDropDownControl()
    {
      return null;
    }

    #region DropDownControlChanged Event

    [Category( "Property Changed" ), Description( "Raised when the value of the DropDownControl property is changed." )]
    public event EventHandler DropDownControlChanged
    {
      add
      {
        this.Events.AddHandler( StaticPropertyKeys.DropDownControlChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( StaticPropertyKeys.DropDownControlChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raises the DropDownControlChanged event.
    /// </summary>
    /// <param name="e">EventArgs that contains the event data.</param>
    protected virtual void OnDropDownControlChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownControlChangedEventKey, e );
    }
    #endregion

    /// <summary>
    /// Sets the DropDownControl back to its default value.
    /// </summary>
    public void ResetDropDownControl()
    {
      // Without a container there is no control to reset. When one exists, a fresh default
      // (possibly null) is installed and the change event is raised even if nothing visibly
      // changed.
      if( m_dropDownContainer == null )
        return;

      Control dropDownControl = this.CreateDefaultDropDownControl();
      m_dropDownContainer.SetDropDownControlToDefault( dropDownControl );

      this.OnDropDownControlChanged( EventArgs.Empty );
    }
    #endregion

    #region DroppedDown Property

    [DefaultValue( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public bool DroppedDown
    {
      get
      {
        // The open state is the visibility of the container, so it is false while no container
        // exists.
        return
          ( m_dropDownContainer == null ) ?
          false : m_dropDownContainer.Visible;
      }
      set
      {
        // Opening is validated before the equality check below. Requesting true therefore throws
        // whenever AllowDropDown is false, the panel is hidden or disabled, or there is no
        // control, even if it is already open.
        if( value == true )
        {
          if( this.AllowDropDown == false )
          {
            throw new InvalidOperationException( "An attempt was made to open the DropDownControl while the AllowDropDown property is set to false." );
          }

          if( ( this.Visible == false ) || ( this.Enabled == false ) )
          {
            throw new InvalidOperationException( "An attempt was made to drop-down a control while it is invisible or disabled." );
          }

          // Reading DropDownControl may create the container lazily. Once this check passes,
          // m_dropDownContainer is non-null for Show below.
          if( this.DropDownControl == null )
          {
            throw new InvalidOperationException( "An attempt was made to drop-down a control that does not exist." );
          }
        }

        // Closing when already closed, or opening when already open, returns here without raising
        // DroppedDownChanged.
        if( value == this.DroppedDown )
          return;

        if( value == true )
        {
          // Handlers of DropDownOpening can veto the opening. A cancelled opening changes nothing
          // and raises no DroppedDownChanged.
          CancelEventArgs e = new CancelEventArgs( false );
          this.OnDropDownOpening( e );

          if( e.Cancel == true )
            return;

          m_dropDownContainer.Show();
        }
        else
        {
          // Only reached when the drop-down is open, which implies the container exists.
          m_dropDownContainer.Hide();
        }

        this.OnDroppedDownChanged( EventArgs.Empty );
      }
    }

    protected override void OnVisibleChanged( EventArgs e )
    {
      // Hiding the panel closes its drop-down first. The drop-down is never left showing for an
      // invisible owner, and reopening would throw anyway.
      if( ( this.Visible == false ) && ( this.DroppedDown == true ) )
        this.DroppedDown = false;

      base.OnVisibleChanged( e );
    }

    protected override void OnEnabledChanged( EventArgs e )
    {
      // Any change in the enabled state closes an open drop-down. An open one can only exist while
      // the panel was enabled, so in practice this handles disabling.
      if( this.DroppedDown == true )
        this.DroppedDown = false;

      base.OnEnabledChanged( e );
    }

    protected override void OnLostFocus( EventArgs e )
    {
      // Repaints on focus loss so that any focus-dependent appearance is refreshed.
      this.Invalidate();

      base.OnLostFocus( e );
    }

    #region DroppedDownChanged Event

    [Category( "Property Changed" ), Description( "Raised when the value of the DroppedDown property is changed." )]
    public event EventHandler DroppedDownChanged
    {
      add
      {
        this.Events.AddHandler( StaticPropertyKeys.DroppedDownChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( StaticPropertyKeys.DroppedDownChangedEventKey, value );
      }
    }
    #endregion

    #region DropDownOpening Event

    [Category( "Behavior" ), Description( "Raised when the DropDownControl associated with the panel is opening." )]
    public event System.ComponentModel.CancelEventHandler DropDownOpening
    {
      add
      {
        this.Events.AddHandler( StaticPropertyKeys.DropDownOpeningEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( StaticPropertyKeys.DropDownOpeningEventKey, value );
      }
    }

    /// <summary>
    /// Raises the DroppedDownChanged event.
    /// </summary>
    /// <param name="e">EventArgs that contains the event data.</param>
    protected virtual void OnDroppedDownChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DroppedDownChangedEventKey, e );
    }

    /// <summary>
    /// Receives the CancelEventArgs from the DroppedDown setter. Handlers set Cancel on the same
    /// instance, and the setter then reads it.
    /// </summary>
    protected virtual void OnDropDownOpening( CancelEventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownOpeningEventKey, e );
    }
    #endregion
    #endregion

    #region DropDownDirection Property

    /// <summary>
    /// Unlike the bag-based properties, this compares effective values. An explicit value equal to
    /// the default would not be persisted, although the setter never stores one.
    /// </summary>
    private bool ShouldSerializeDropDownDirection()
    {
      return ( this.DropDownDirection == this.DefaultDropDownDirection ) ? false : true;
    }

    protected virtual DropDownDirection DefaultDropDownDirection
    {
      get
      {
        return DropDownDirection.Automatic;
      }
    }

    [Category( "DropDown" ), Description( "The direction in which the panel's dropdown will open." )]
    public DropDownDirection DropDownDirection
    {
      get
      {
        return
          this.IsPropertyDefined( StaticPropertyKeys.DropDownDirectionKey )
          ? (DropDownDirection)this.Properties[ StaticPropertyKeys.DropDownDirectionKey ]
          : this.DefaultDropDownDirection;
      }
      set
      {
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownDirectionKey ) ) )
          return;

        // A value equal to the default clears the entry, and ResetDropDownDirection raises the
        // change event only if an entry existed.
        if( value == this.DefaultDropDownDirection )
        {
          this.ResetDropDownDirection();
        }
        else
        {
          this.Properties[ StaticPropertyKeys.DropDownDirectionKey ] = value;

          this.OnDropDownDirectionChanged( EventArgs.Empty );
        }
      }
    }

    #region DropDownDirectionChanged Event

    [Category( "Property Changed" ), Description( "Raised when the value of the DropDownDirection property is changed." )]
    public event EventHandler DropDownDirectionChanged
    {
      add
      {
        this.Events.AddHandler( StaticPropertyKeys.DropDownDirectionChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( StaticPropertyKeys.DropDownDirectionChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raises the DropDownDirectionChanged event.
    /// </summary>
    /// <param name="e">EventArgs that contains the event data.</param>
    protected virtual void OnDropDownDirectionChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownDirectionChangedEventKey, e );
    }
    #endregion

    /// <summary>
    /// Sets the DropDownDirection back to its default value.
    /// </summary>
    public void ResetDropDownDirection()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownDirectionKey ) == true )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownDirectionKey );

        this.OnDropDownDirectionChanged( EventArgs.Empty );
      }
    }
    #endregion

    #region DropDownSize Property

    /// <summary>
    /// Indicates if the DropDownSize value should
    /// be persisted.
    /// </summary>
    private bool ShouldSerializeDropDownSize()
    {
      // The size is never persisted. DropDownSize is computed from, and written to, the drop-down
      // control and container rather than stored in the bag.
      return false;
    }

    [Category( "DropDown" ), Description( "The size of the dropdown." )]
    public System.Drawing.Size DropDownSize
    {
      get
      {
        // Reading DropDownControl may create the default control and container.
        Control control = this.DropDownControl;

        if( control != null )
        {
          System.Drawing.Size size = control.Size;

          // Adds 2 to each dimension, presumably a one-pixel frame on each side. For example, a
          // 100x50 control reports 102x52.
          size.Height += 2;
          size.Width += 2;

          return size;
        }
        else
        {
          return System.Drawing.Size.Empty;
        }
      }
      set
      {
        // A non-null control implies the container exists, because both DropDownControl paths
        // create the container whenever they produce a control. That makes the direct use of
        // m_dropDownContainer below valid.
        Control control = this.DropDownControl;
        if( control == null )
          throw new InvalidOperationException( "Cannot set a dropdown size when there are no associated dropdown control to resize." );

        // Controls that snap to whole items are asked for their preferred size, and 2 is added
        // back for the frame. For example, a requested height of 150 with IntegralHeight set, and
        // GetPreferredHeight returning 144, gives a container height of 146.
        ISupportIntegralResizing supportIntegralResizing = control as ISupportIntegralResizing;

        if( supportIntegralResizing != null )
        {
          if( supportIntegralResizing.IntegralHeight == true )
            value.Height = supportIntegralResizing.GetPreferredHeight( value.Height ) + 2;

          if( supportIntegralResizing.IntegralWidth == true )
            value.Width = supportIntegralResizing.GetPreferredWidth( value.Width ) + 2;
        }

        m_dropDownContainer.Size = value;
      }
    }
    #endregion

    #region DropDownMinSize Property

    /// <summary>
    /// Removes the explicit minimum and raises the event only if one was stored.
    /// </summary>
    public void ResetDropDownMinSize()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownMinSizeKey ) == true )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownMinSizeKey );

        this.OnDropDownMinSizeChanged( EventArgs.Empty );
      }
    }

    #region DropDownMinSizeChanged

    [Category( "Property Changed" ), Description( "Raised when the value of the DropDownMinSize property is changed." )]
    public event EventHandler DropDownMinSizeChanged
    {
      add
      {
        this.Events.AddHandler( StaticPropertyKeys.DropDownMinSizeChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( StaticPropertyKeys.DropDownMinSizeChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raises the DropDownMinSizeChanged event.
    /// </summary>
    /// <param name="e">EventArgs that contains the event data.</param>
    protected virtual void OnDropDownMinSizeChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownMinSizeChangedEventKey, e );
    }
    #endregion

    protected virtual Size DefaultDropDownMinSize
    {
      get
      {
        // A 0x0 default minimum places no lower limit on resizing.
        return new Size( 0, 0 );
      }
    }

    /// <summary>
    /// Indicates if the DropDownMinSize value should
    /// be persisted.
    /// </summary>
    private bool ShouldSerializeDropDownMinSize()
    {
      return ( this.DropDownMinSize == this.DefaultDropDownMinSize ) ? false : true;
    }

    [Category( "DropDown" ), Description( "The minimum size of the DropDownControl can have when it is resized." )]
    public System.Drawing.Size DropDownMinSize
    {
      get
      {
        // Read from the bag with a null check, so an unset value falls back to the default without
        // a cast.
        object size = this.GetPropertyValue( StaticPropertyKeys.DropDownMinSizeKey );

        if( size != null )
          return (System.Drawing.Size)size;
        else
          return this.DefaultDropDownMinSize;
      }
      set
      {
        // The default is checked before the equality test. Setting the default always routes
        // through ResetDropDownMinSize, which is silent when nothing was stored.
        if( value.Equals( this.DefaultDropDownMinSize ) == true )
        {
          this.ResetDropDownMinSize();
          return;
        }

        object size = this.GetPropertyValue( StaticPropertyKeys.DropDownMinSizeKey );
        if( value.Equals( size ) == true )
          return;

        this.Properties[ StaticPropertyKeys.DropDownMinSizeKey ] = value;
        this.OnDropDownMinSizeChanged( EventArgs.Empty );
      }
    }
    #endregion

    #region DropDownMaxSize Property

    public void ResetDropDownMaxSize()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownMaxSizeKey ) == true )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownMaxSizeKey );

        this.OnDropDownMaxSizeChanged( EventArgs.Empty );
      }
    }

    #region DropDownMaxSizeChanged

    [Category( "Property Changed" ), Description( "Raised when the value of the DropDownMaxSize property is changed." )]
    public event EventHandler DropDownMaxSizeChanged
    {
      add
      {
        this.Events.AddHandler( StaticPropertyKeys.DropDownMaxSizeChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( StaticPropertyKeys.DropDownMaxSizeChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raises the DropDownMaxSizeChanged event.
    /// </summary>
    /// <param name="e">EventArgs that contains the event data.</param>
    protected virtual void OnDropDownMaxSizeChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownMaxSizeChangedEventKey, e );
    }
    #endregion

    protected virtual Size DefaultDropDownMaxSize
    {
      get
      {
        // The default maximum is 32767 in both dimensions.
        return new Size( short.MaxValue, short.MaxValue );
      }
    }

    /// <summary>
    /// Indicates if the DropDownMaxSize value should
    /// be persisted.
    /// </summary>
    private bool ShouldSerializeDropDownMaxSize()
    {
      return ( this.DropDownMaxSize == this.DefaultDropDownMaxSize ) ? false : true;
    }

    [Category( "DropDown" ), Description( "The maximum size of the DropDownControl can have when it is resized." )]
    public System.Drawing.Size DropDownMaxSize
    {
      get
      {
        object size = this.GetPropertyValue( StaticPropertyKeys.DropDownMaxSizeKey );

        if( size != null )
          return (System.Drawing.Size)size;
        else
          return this.DefaultDropDownMaxSize;
      }
      set
      {
        // Same order as DropDownMinSize: a value equal to the default clears the entry, any other
        // new value is stored and announced.
        if( value.Equals( this.DefaultDropDownMaxSize ) == true )
        {
          this.ResetDropDownMaxSize();
          return;
        }

        object size = this.GetPropertyValue( StaticPropertyKeys.DropDownMaxSizeKey );
        if( value.Equals( size ) == true )
          return;

        this.Properties[ StaticPropertyKeys.DropDownMaxSizeKey ] = value;
        this.OnDropDownMaxSizeChanged( EventArgs.Empty );
      }
    }
    #endregion

    #region DropDownAllowFocus Property

    /// <summary>
    /// Indicates if the DropDownAllowFocus value should
    /// be persisted.
    /// </summary>
    private bool ShouldSerializeDropDownAllowFocus()
    {
      return this.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey );
    }

    /// <summary>
    /// Gets a boolean that indicates the default value
    /// of the DropDownAllowFocus property.
    /// </summary>
    protected virtual bool DefaultDropDownAllowFocus
    {
      get
      {
        return false;
      }
    }

    [Category( "DropDown" ), Description( "Indicates if the panel's DropDownControl can receive the focus." )]
    [DefaultValue( false )]
    public bool DropDownAllowFocus
    {
      get
      {
        return
          this.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey )
          ? (bool)this.Properties[ StaticPropertyKeys.DropDownAllowFocusKey ]
          : this.DefaultDropDownAllowFocus;
      }
      set
      {
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownAllowFocusKey ) ) )
          return;

        if( value == this.DefaultDropDownAllowFocus )
        {
          this.ResetDropDownAllowFocus();
        }
        else
        {
          // Keeps an existing container in step. A container created later receives the value
          // through its constructor in DropDownControl or SetDropDownControlCore.
          this.Properties[ StaticPropertyKeys.DropDownAllowFocusKey ] = value;

          if( m_dropDownContainer != null )
            m_dropDownContainer.AllowFocus = value;

          this.OnDropDownAllowFocusChanged( EventArgs.Empty );
        }
      }
    }

    #region DropDownAllowFocusChanged Event

    [Category( "Property Changed" ), Description( "Raised when the value of the DropDownAllowFocus property is changed." )]
    public event EventHandler DropDownAllowFocusChanged
    {
      add
      {
        this.Events.AddHandler( StaticPropertyKeys.DropDownAllowFocusChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( StaticPropertyKeys.DropDownAllowFocusChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raises the DropDownAllowFocusChanged event.
    /// </summary>
    /// <param name="e">EventArgs that contains the event data.</param>
    protected virtual void OnDropDownAllowFocusChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownAllowFocusChangedEventKey, e );
    }
    #endregion

    /// <summary>
    /// Sets the DropDownAllowFocus back to its default value.
    /// </summary>
    public void ResetDropDownAllowFocus()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey ) == true )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownAllowFocusKey );

        // After removing the entry, the container gets the default explicitly, since it holds its
        // own copy of the setting.
        if( m_dropDownContainer != null )
          m_dropDownContainer.AllowFocus = this.DefaultDropDownAllowFocus;

        this.OnDropDownAllowFocusChanged( EventArgs.Empty );
      }
    }
    #endregion

    #region DropDownAnchor Property

    /// <summary>
    /// Indicates if the DropDownAnchor value should
    /// be persisted.
    /// </summary>
    private bool ShouldSerializeDropDownAnchor()
    {
      return this.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey );
    }

    protected virtual DropDownAnchor DefaultDropDownAnchor
    {
      get
      {
        // The default anchor follows reading direction: right when RightToLeft is Yes, otherwise
        // left. As a result, the effective anchor changes with RightToLeft whenever no explicit
        // value is stored.
        return ( this.RightToLeft == RightToLeft.Yes ) ? DropDownAnchor.Right : DropDownAnchor.Left;
      }
    }

    [Category( "DropDown" ), Description( "The location of the DropDownControl's anchor." )]
    public DropDownAnchor DropDownAnchor
    {
      get
      {
        return
          this.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey )
          ? (DropDownAnchor)this.Properties[ StaticPropertyKeys.DropDownAnchorKey ]
          : this.DefaultDropDownAnchor;
      }
      set
      {
        // This setter has no default-value branch. Any new value, even one equal to the current
        // default, is stored explicitly, and ShouldSerializeDropDownAnchor then reports true.
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownAnchorKey ) ) )
          return;

        this.Properties[ StaticPropertyKeys.DropDownAnchorKey ] = value;

        this.OnDropDownAnchorChanged( EventArgs.Empty );
      }
    }

    #region DropDownAnchorChanged Event

    [Category( "Property Changed" ), Description( "Raised when the value of the DropDownAnchor property is changed." )]
    public event EventHandler DropDownAnchorChanged
    {
      add
      {
        this.Events.AddHandler( StaticPropertyKeys.DropDownAnchorChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( StaticPropertyKeys.DropDownAnchorChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raises the DropDownAnchorChanged event.
    /// </summary>
    /// <param name="e">EventArgs that contains the event data.</param>
    protected virtual void OnDropDownAnchorChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownAnchorChangedEventKey, e );
    }
    #endregion

    /// <summary>
    /// Sets the DropDownAnchor back to its default value.
    /// </summary>
    public void ResetDropDownAnchor()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey ) == true )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownAnchorKey );

        this.OnDropDownAnchorChanged( EventArgs.Empty );
      }
    }
    #endregion

    #region Methods

    public virtual void OpenDropDown()
    {
      // Checks AllowDropDown itself before delegating. The DroppedDown setter then also checks
      // visibility, the enabled state and the presence of a control, and may still be cancelled by
      // DropDownOpening.
      if( this.AllowDropDown == false )
        throw new InvalidOperationException( "An attempt was made to open the DropDownControl while the AllowDropDown property is set to false." );

      this.DroppedDown = true;
    }

    public virtual void CloseDropDown()
    {
      this.DroppedDown = false;
    }
    #endregion

    #region BorderStyle Property

    /// <summary>
    /// Persisted only when the effective style differs from the overridable default, which is None
    /// in this class.
    /// </summary>
    private bool ShouldSerializeBorderStyle()
    {
      return ( this.BorderStyle == this.DefaultBorderStyle ) ? false : true;
    }

    protected virtual EnhancedBorderStyle DefaultBorderStyle
    {
      get
      {
        return EnhancedBorderStyle.None;
      }
    }

    public void ResetBorderStyle()
    {
      // Goes through the setter, so the default is stored explicitly rather than removed, and the
      // change event fires if the style differed.
      this.BorderStyle = this.DefaultBorderStyle;
    }

    [Category( "Appearance" ), Description( "The border style of the panel." )]
    public EnhancedBorderStyle BorderStyle
    {
      get
      {
        // Stored in the bag under BorderStyleKey. The unset case falls back to DefaultBorderStyle.
        if( this.IsPropertyDefined( BorderStyleKey ) )
          return (EnhancedBorderStyle)this.GetPropertyValue( BorderStyleKey );

        return this.DefaultBorderStyle;
      }
      set
      {
        // A new value is ignored only when one is already stored and equal. Assigning the default
        // to an unset property still stores it and raises the event.
        if( ( ( this.IsPropertyDefined( BorderStyleKey ) == true ) ) &&
          ( (EnhancedBorderStyle)this.GetPropertyValue( BorderStyleKey ) == value ) )
        {
          return;
        }

        this.Properties[ BorderStyleKey ] = value;

        // Padding is reset first, then UpdateStyles makes the window re-read CreateParams so that
        // the native border matches the new style. Only then are handlers notified, so they see
        // the updated window.
        this.UpdateDockedComponentsPosition();
        this.UpdateStyles();

        this.OnBorderStyleChanged( EventArgs.Empty );
      }
    }

    #region BorderStyleChanged Event

    #region BorderStyleChangedEventKey Static Read-Only Property

    private static readonly object BorderStyleChangedEventKey = new object();
    #endregion

    [Category( "Property Changed" ), Description( "Raised when the value of the BorderStyle property is changed." )]
    public event EventHandler BorderStyleChanged
    {
      add
      {
        this.Events.AddHandler( BorderStyleChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( BorderStyleChangedEventKey, value );
      }
    }

    /// <summary>
    /// Exposes the OnBorderStyleChanged method to subclasses in the same assembly.
    /// </summary>
    internal void InvokeExternalOnBorderStyleChanged( EventArgs e )
    {
      // Lets other types in the assembly raise BorderStyleChanged through the protected virtual,
      // so overrides in derived panels still run.
      this.OnBorderStyleChanged( e );
    }

    /// <summary>
    /// Raises the BorderStyleChanged event.
    /// </summary>
    /// <param name="e">EventArgs that contains the event data.</param>
    protected virtual void OnBorderStyleChanged( EventArgs e )
    {
      this.RaiseEvent( BorderStyleChangedEventKey, e );
    }
    #endregion

    #region BorderStyleKey Static Read-Only Property

    /// <summary>
    /// Identity key for the BorderStyle entry in the property bag.
    /// </summary>
    private static readonly object BorderStyleKey = new object();
    #endregion
    #endregion

    protected override Size DefaultSize
    {
      get
      {
        // A newly placed panel is 40 by 40 pixels.
        return new Size( 40, 40 );
      }
    }

    #region ICloneable Members

    public virtual object Clone()
    {
      // Copies through the protected copy constructor. A derived type must override this to return
      // its own type, because this always builds a WinPanel.
      return new WinPanel( this );
    }

    #endregion

    protected override void Dispose( bool disposing )
    {
      // Closing comes before disposal, so DroppedDownChanged is raised while the container is
      // still alive. Clearing the field afterwards makes later DroppedDown reads return false.
      if( disposing == true )
      {
        if( m_dropDownContainer != null )
        {
          this.DroppedDown = false;

          m_dropDownContainer.Dispose();
          m_dropDownContainer = null;
        }
      }

      base.Dispose( disposing );
    }

    #region DropDown Members

    protected override bool ProcessDialogKey( Keys keyData )
    {
      // Escape closes an open drop-down and is reported as handled, so it does not reach the form,
      // where it might trigger a cancel button. Other keys go to the base.
      if( ( keyData == Keys.Escape ) && ( this.DroppedDown == true ) )
      {
        this.DroppedDown = false;
        return true;
      }

      return base.ProcessDialogKey( keyData );
    }
    #endregion

    #region Event Handling
    #region OnUIStyleChanged (protected, virtual)

    protected override void OnUIStyleChanged( EventArgs e )
    {
      // A theme change can switch between classic and non-classic rendering, which changes the
      // border width, so padding is reset here too.
      this.UpdateDockedComponentsPosition();

      base.OnUIStyleChanged( e );
    }
    #endregion
    #endregion

    /// <summary>
    /// Draws the themed border only for UIStyle under a non-classic theme. Every other style
    /// returns early, because its border comes from the native styles set in CreateParams.
    /// PaintBordersCore calls this with a clip that excludes the client rectangle, so only the
    /// border ring is painted.
    /// </summary>
    protected virtual void PaintBorders( System.Windows.Forms.PaintEventArgs e )
    {
      User32.RECT rcWindow = new User32.RECT();

      // If the window rectangle cannot be read, nothing is painted. The painted area is the full
      // window size with its origin at 0,0, matching a window DC.
      if( User32.GetWindowRect( base.Handle, out rcWindow ) == false )
        return;

      System.Drawing.Rectangle paintedArea = new System.Drawing.Rectangle(
        0, 0, rcWindow.right - rcWindow.left, rcWindow.bottom - rcWindow.top );

      int textBoxUIState = 0;

      switch( BorderStyle )
      {
        case EnhancedBorderStyle.Fixed3D:
          return;

        case EnhancedBorderStyle.UIStyle:
          //Theme is classic, thus all style are 3d.
          if( base.Theme.Name.IndexOf( "Classic" ) >= 0 )
            return;

          //Theme is Vista, draw the parent background.
          if( base.Theme.Name.IndexOf( "Vista" ) >= 0 )
          {
            // Under a theme whose name contains "Vista", the parent background is drawn first
            // through a visual-style renderer, so any corners the border leaves unpainted show the
            // parent rather than stale pixels.
            System.Windows.Forms.VisualStyles.VisualStyleRenderer renderer =
              new System.Windows.Forms.VisualStyles.VisualStyleRenderer( "EDIT", 6, 1 );
            renderer.DrawParentBackground( e.Graphics, paintedArea, this );
          }

          textBoxUIState |= Xceed.UI.TextBoxUIState.ThreeDimensional;
          break;

        case EnhancedBorderStyle.None:
        case EnhancedBorderStyle.FixedSingle:
        default:
          return;
      }

      // Enabled panels use their own back color. Disabled ones add the Disabled state and use the
      // system control color.
      if( this.Enabled == true )
      {
        ( (Xceed.UI.IThemed)this ).Theme.PaintTextBoxBorders(
          e.Graphics, paintedArea, new Xceed.UI.TextBoxUIState( textBoxUIState ),
          this.ForeColor, this.BackColor, (double)1 );
      }
      else
      {
        textBoxUIState |= Xceed.UI.TextBoxUIState.Disabled;

        ( (Xceed.UI.IThemed)this ).Theme.PaintTextBoxBorders(
          e.Graphics, paintedArea, new Xceed.UI.TextBoxUIState( textBoxUIState ),
          this.ForeColor, SystemColors.Control, (double)1 );
      }
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      // The cursor is chosen on every move. It becomes a diagonal sizing cursor only when the
      // parent is a ResizableFloatingWindow with a grip and the pointer is over its resizer;
      // otherwise it reverts to this control's cursor.
      ResizableFloatingWindow resizableFloatingWindow = this.Parent as ResizableFloatingWindow;

      if( ( resizableFloatingWindow != null ) &&
        ( resizableFloatingWindow.GripLocation != Xceed.UI.GripLocation.None ) )
      {
        // The grip is handled in the client area unless both scrollbars are visible and the grip
        // sits in the matching bottom corner: bottom-right for left-to-right, bottom-left for
        // right-to-left. In that case the corner belongs to the nonclient area, and WM_NCHITTEST
        // and WM_NCLBUTTONDOWN handle it instead.
        if( ( ( this.RightToLeft != System.Windows.Forms.RightToLeft.Yes ) &&
          ( ( ( this.HScroll == false ) || ( this.VScroll == false ) ) ||
          ( resizableFloatingWindow.GripLocation != Xceed.UI.GripLocation.BottomRight ) ) ) ||
          ( ( this.RightToLeft == System.Windows.Forms.RightToLeft.Yes ) &&
          ( ( ( this.HScroll == false ) || ( this.VScroll == false ) ) ||
          ( resizableFloatingWindow.GripLocation != Xceed.UI.GripLocation.BottomLeft ) ) ) )
        {
          if( resizableFloatingWindow.IsMouseOverResizer( e.X, e.Y, this.ClientRectangle ) == true )
          {
            // Top-left and bottom-right grips resize along the same diagonal and use the NW-SE
            // cursor. The other corners use NE-SW.
            if( ( resizableFloatingWindow.GripLocation == Xceed.UI.GripLocation.BottomRight ) ||
              ( resizableFloatingWindow.GripLocation == Xceed.UI.GripLocation.TopLeft ) )
            {
              System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.SizeNWSE;
            }
            else
            {
              System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.SizeNESW;
            }
          }
          else
          {
            System.Windows.Forms.Cursor.Current = this.Cursor;
          }
        }
        else
        {
          System.Windows.Forms.Cursor.Current = this.Cursor;
        }
      }
      else
      {
        System.Windows.Forms.Cursor.Current = this.Cursor;
      }

      base.OnMouseMove( e );
    }

    protected override void OnPaint( System.Windows.Forms.PaintEventArgs e )
    {
      // Base painting runs first, so the resizer grip is drawn on top of whatever the base and
      // Paint handlers drew.
      base.OnPaint( e );

      ResizableFloatingWindow resizableFloatingWindow = this.Parent as ResizableFloatingWindow;

      if( ( resizableFloatingWindow != null ) &&
        ( resizableFloatingWindow.GripLocation != Xceed.UI.GripLocation.None ) )
      {
        // Same corner rule as OnMouseMove. When both scrollbars occupy the grip corner,
        // PaintBordersCore draws the grip in the nonclient area instead.
        if( ( ( this.RightToLeft != System.Windows.Forms.RightToLeft.Yes ) &&
          ( ( ( this.HScroll == false ) || ( this.VScroll == false ) ) ||
          ( resizableFloatingWindow.GripLocation != Xceed.UI.GripLocation.BottomRight ) ) ) ||
          ( ( this.RightToLeft == System.Windows.Forms.RightToLeft.Yes ) &&
          ( ( ( this.HScroll == false ) || ( this.VScroll == false ) ) ||
          ( resizableFloatingWindow.GripLocation != Xceed.UI.GripLocation.BottomLeft ) ) ) )
        {
          resizableFloatingWindow.PaintResizer( e.Graphics, this.BackColor,
            resizableFloatingWindow.CalculateResizerLocation( this.ClientRectangle ) );
        }
      }
    }

    /// <summary>
    /// Text is hidden from the property grid and from IntelliSense; the accessors only pass through
    /// to the base.
    /// </summary>
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public override string Text
    {
      get
      {
        return base.Text;
      }
      set
      {
        base.Text = value;
      }
    }

    /// <summary>
    /// Overriden to fixed the behavior of the resizer with the scrollbars
    /// </summary>
    /// <param name="mesg"></param>
    protected override void WndProc( ref System.Windows.Forms.Message mesg )
    {
      switch( mesg.Msg )
      {
        // Scrolling moves the client content. Invalidating makes OnPaint redraw the resizer grip
        // at the corner, and the message still goes on to the base after the switch.
        case 0x114: //WM_HSCROLL
          {
            this.Invalidate( false );
            break;
          }
        case 0x115: //WM_VSCROLL
          {
            this.Invalidate( false );
            break;
          }
        // Shrinks the proposed client rectangle by m_padding on each side, turning the margins
        // into nonclient space. For example, a Left margin of 3 moves the client left edge 3
        // pixels right. With the zero padding set by UpdateDockedComponentsPosition, nothing
        // changes. The message then goes on to the base.
        case (int)( Messages.WM_NCCALCSIZE )://0x0083
          {
            /*
              The WM_NCCALCSIZE message provides an opportunity
              to calculate the size, position, and valid contents
              of a window's client area. By handling this message,
              an application can define a client area smaller or
              larger than that determined by Windows. 
              */
            if( mesg.WParam == (IntPtr)( 0 ) )
            {
              /*
                If the wParam parameter is FALSE, lParam points to a RECT structure.
                On entry, the structure contains the proposed window rectangle for the window.
                On exit, the structure should contain the screen coordinates of the corresponding
                window client area.
              */
              User32.RECT rc = (User32.RECT)Marshal.PtrToStructure( mesg.LParam, typeof( User32.RECT ) );
              // The RECT is copied out, adjusted and written back in place. Without StructureToPtr
              // the changes would be lost.
              rc.right -= m_padding.Right;
              rc.left += m_padding.Left;
              rc.bottom -= m_padding.Bottom;
              rc.top += m_padding.Top;
              Marshal.StructureToPtr( rc, mesg.LParam, false );
            }
            else
            {
              // With wParam nonzero, only the first rectangle of NCCALCSIZE_PARAMS is adjusted.
              // The remaining members are written back unchanged.
              NCCALCSIZE_PARAMS winNCParam = (NCCALCSIZE_PARAMS)Marshal.PtrToStructure( mesg.LParam,
                typeof( NCCALCSIZE_PARAMS ) );

              winNCParam.rgrc0.right -= m_padding.Right;
              winNCParam.rgrc0.left += m_padding.Left;
              winNCParam.rgrc0.bottom -= m_padding.Bottom;
              winNCParam.rgrc0.top += m_padding.Top;
              //lParam points to an NCCALCSIZE_PARAMS structure. The first member of this structure
              //is a RECT that contains the proposed client rectangle for the window.
              Marshal.StructureToPtr( winNCParam, mesg.LParam, false );
            }
            break;
          }
        // A left click over the client-area resizer is turned into a nonclient click on the
        // parent, so the floating window starts its own resize. The hit test runs on a copy of the
        // message, so the original keeps its parameters.
        case 0x0201: //WM_LBUTTONDOWN
          {
            ResizableFloatingWindow resizableFloatingWindow = this.Parent as ResizableFloatingWindow;

            if( ( resizableFloatingWindow != null ) &&
              ( resizableFloatingWindow.GripLocation != Xceed.UI.GripLocation.None ) )
            {
              System.Windows.Forms.Message message = System.Windows.Forms.Message.Create( mesg.HWnd, mesg.Msg, mesg.WParam, mesg.LParam );

              if( ( ( this.RightToLeft != System.Windows.Forms.RightToLeft.Yes ) &&
                ( ( ( this.HScroll == false ) || ( this.VScroll == false ) ) ||
                ( resizableFloatingWindow.GripLocation != Xceed.UI.GripLocation.BottomRight ) ) ) ||
                ( ( this.RightToLeft == System.Windows.Forms.RightToLeft.Yes ) &&
                ( ( ( this.HScroll == false ) || ( this.VScroll == false ) ) ||
                ( resizableFloatingWindow.GripLocation != Xceed.UI.GripLocation.BottomLeft ) ) ) )
              {
                // When the copy hits the grip, mouse capture is released so the parent can track
                // the drag. The cursor is set, and the Result that Resizer_WM_NCHITTEST left in
                // the copy is sent as the hit-test code in wParam of WM_NCLBUTTONDOWN. The method
                // then returns without calling the base, so the panel itself never sees the click.
                if( resizableFloatingWindow.Resizer_WM_NCHITTEST( ref message, this.ClientRectangle ) == true )
                {
                  base.Capture = false;
                  if( ( resizableFloatingWindow.GripLocation == Xceed.UI.GripLocation.BottomRight ) ||
                    ( resizableFloatingWindow.GripLocation == Xceed.UI.GripLocation.TopLeft ) )
                  {
                    System.Windows.Forms.Cursor.Current = Cursors.SizeNWSE;
                  }
                  else
                  {
                    System.Windows.Forms.Cursor.Current = Cursors.SizeNESW;
                  }

                  Messages.SendMessage(
                    resizableFloatingWindow.Handle,
                    (uint)Messages.WM_NCLBUTTONDOWN,
                    message.Result,
                    IntPtr.Zero );

                  mesg.Result = IntPtr.Zero;
                  return;
                }
              }
            }

            break;
          }
        // The counterpart for the nonclient grip. This path applies only when both scrollbars are
        // visible and the grip is in the matching bottom corner, and it hit-tests against the
        // parent's bounds rather than the client rectangle.
        case (int)Messages.WM_NCLBUTTONDOWN:
          {
            ResizableFloatingWindow resizableFloatingWindow = this.Parent as ResizableFloatingWindow;

            if( ( resizableFloatingWindow != null ) &&
              ( resizableFloatingWindow.GripLocation != Xceed.UI.GripLocation.None ) )
            {
              System.Windows.Forms.Message message = System.Windows.Forms.Message.Create( mesg.HWnd, mesg.Msg, mesg.WParam, mesg.LParam );

              if( ( ( this.RightToLeft == System.Windows.Forms.RightToLeft.Yes ) &&
                ( ( this.HScroll == true ) && ( this.VScroll == true ) ) &&
                ( resizableFloatingWindow.GripLocation == Xceed.UI.GripLocation.BottomLeft ) ) ||
                ( ( this.RightToLeft != System.Windows.Forms.RightToLeft.Yes ) &&
                ( ( this.HScroll == true ) && ( this.VScroll == true ) ) &&
                ( resizableFloatingWindow.GripLocation == Xceed.UI.GripLocation.BottomRight ) ) )
              {
                if( resizableFloatingWindow.Resizer_WM_NCHITTEST( ref message, resizableFloatingWindow.Bounds ) == true )
                {
                  base.Capture = false;
                  Messages.SendMessage(
                    resizableFloatingWindow.Handle,
                    (uint)Messages.WM_NCLBUTTONDOWN,
                    message.Result,
                    IntPtr.Zero );

                  mesg.Result = IntPtr.Zero;
                  return;
                }
              }
            }
            break;
          }
        // With both scrollbars shown and the grip in the reading-direction corner, the hit test is
        // answered by the parent's resizer logic. On a hit, the message's Result as set through
        // the ref parameter is returned directly, without the base overriding it.
        case (int)Messages.WM_NCHITTEST:
          {
            ResizableFloatingWindow resizableFloatingWindow = this.Parent as ResizableFloatingWindow;

            if( ( resizableFloatingWindow != null ) &&
              ( resizableFloatingWindow.GripLocation != Xceed.UI.GripLocation.None ) &&
              ( ( this.HScroll == true ) && ( this.VScroll == true ) ) )
            {
              if( ( ( this.RightToLeft == System.Windows.Forms.RightToLeft.Yes ) &&
                ( resizableFloatingWindow.GripLocation == Xceed.UI.GripLocation.BottomLeft ) ) ||
                ( ( this.RightToLeft != System.Windows.Forms.RightToLeft.Yes ) &&
                ( resizableFloatingWindow.GripLocation == Xceed.UI.GripLocation.BottomRight ) ) )
              {
                if( resizableFloatingWindow.Resizer_WM_NCHITTEST( ref mesg, resizableFloatingWindow.Bounds ) == true )
                  return;
              }
            }
            break;
          }
        case (int)Messages.WM_NCPAINT:
          {
            // The base paints the standard frame first; the custom border and grip are drawn over
            // it.
            base.WndProc( ref mesg );

            HandleRef hWnd = new HandleRef( this, mesg.HWnd );
            // A window DC is used so that drawing can reach the nonclient area. It is released in
            // the finally block whether or not painting succeeds.
            HandleRef hdc = new HandleRef( this, User32.GetWindowDC( hWnd.Handle ) );
            HandleRef hRegion = new HandleRef( this, mesg.WParam );

            try
            {
              // Result is set to zero only when custom painting actually happened.
              if( this.PaintBordersCore( hWnd.Handle, hdc.Handle, hRegion.Handle ) == true )
                mesg.Result = IntPtr.Zero;
            }
            finally
            {
              if( hdc.Handle != IntPtr.Zero )
                User32.ReleaseDC( hWnd.Handle, hdc.Handle );
            }

            return;
          }
        // For WM_PRINT the base prints first. If the caller asked for the nonclient area, the
        // border and grip are drawn onto the supplied DC, which came with the message and so is
        // not released here.
        case (int)Messages.WM_PRINT:
          {
            base.WndProc( ref mesg );

            if( ( mesg.LParam.ToInt64() & (long)PrintWindowFlags.PRF_NONCLIENT ) != 0 )
            {
              HandleRef hWnd = new HandleRef( this, mesg.HWnd );
              HandleRef hdc = new HandleRef( this, mesg.WParam );

              this.PaintBordersCore( hWnd.Handle, hdc.Handle, IntPtr.Zero );
            }

            return;
          }
      }

      base.WndProc( ref mesg );
    }

    #region Private Methods
    #region UpdateDockedComponentsPosition Method (Private)

    /// <summary>
    /// Always sets all margins to zero through the Padding setter, which also redraws the frame
    /// when a handle exists.
    /// </summary>
    private void UpdateDockedComponentsPosition()
    {
      this.Padding = new Margins( 0 );
    }
    #endregion

    #region PaintBordersCore Method (Private)

    /// <summary>
    /// Draws the themed border and, when both scrollbars are shown, the nonclient resizer grip onto
    /// the given DC. It returns true only if it drew. A null DC, a failed GetWindowRect, or a style
    /// that needs neither returns false, which leaves the native painting as is.
    /// </summary>
    private bool PaintBordersCore( IntPtr hWnd, IntPtr hdc, IntPtr hRgn )
    {
      if( hdc == IntPtr.Zero )
        return false;

      bool isUiStyle_XPThemes =
        ( BorderStyle == EnhancedBorderStyle.UIStyle )
        && ( base.Theme.Name.IndexOf( "Classic" ) < 0 );

      if( ( isUiStyle_XPThemes == true ) || ( ( base.VScroll == true ) && ( base.HScroll == true ) ) )
      {
        using( Graphics graphics = Graphics.FromHdc( hdc ) )
        {
          User32.RECT rcWindow = new User32.RECT();

          if( User32.GetWindowRect( hWnd, out rcWindow ) == false )
            return false;

          Rectangle rcPaintedArea =
            new Rectangle( 0, 0, rcWindow.right - rcWindow.left, rcWindow.bottom - rcWindow.top );

          int borderWidth = this.GetBorderWidth();
          // The client rectangle is the window rectangle shrunk by the border width on every side.
          // For example, a 100x40 window with a 1-pixel border gives a client rectangle at 1,1 of
          // size 98x38.
          Rectangle rcClient = Rectangle.Inflate( rcPaintedArea, -borderWidth, -borderWidth );

          if( isUiStyle_XPThemes == true )
          {
            // Excluding the client rectangle limits PaintBorders to the border ring. The clip is
            // reset before the grip is painted.
            graphics.SetClip( rcClient, System.Drawing.Drawing2D.CombineMode.Exclude );

            this.PaintBorders( new System.Windows.Forms.PaintEventArgs( graphics, rcPaintedArea ) );

            graphics.ResetClip();
          }

          if( ( base.VScroll == true ) && ( base.HScroll == true ) )
          {
            ResizableFloatingWindow resizableFloatingWindow = this.Parent as ResizableFloatingWindow;

            if( ( resizableFloatingWindow != null ) &&
              ( resizableFloatingWindow.GripLocation != Xceed.UI.GripLocation.None ) )
            {
              // The grip is drawn here only in the corner that the scrollbars' size box occupies,
              // which is the case OnPaint skips. CalculateResizerLocation receives the inner
              // rectangle, so the grip stays inside the border.
              if( ( ( this.RightToLeft == System.Windows.Forms.RightToLeft.Yes ) &&
                ( resizableFloatingWindow.GripLocation == Xceed.UI.GripLocation.BottomLeft ) ) ||
                ( ( this.RightToLeft != System.Windows.Forms.RightToLeft.Yes ) &&
                ( resizableFloatingWindow.GripLocation == Xceed.UI.GripLocation.BottomRight ) ) )
              {
                resizableFloatingWindow.PaintResizer(
                  graphics, this.BackColor, resizableFloatingWindow.CalculateResizerLocation( rcClient ) );
              }
            }
          }

          return true;
        }
      }

      return false;
    }
    #endregion

    #region GetBorderWidth Method (Private)

    /// <summary>
    /// Border thickness in pixels per style. UIStyle counts as thin under a non-classic theme and
    /// as 3D under a theme whose name contains "Classic", matching the native styles chosen in
    /// CreateParams.
    /// </summary>
    private int GetBorderWidth()
    {
      switch( this.BorderStyle )
      {
        case EnhancedBorderStyle.None:
          return 0;

        case EnhancedBorderStyle.FixedSingle:
          return 1;

        case EnhancedBorderStyle.Fixed3D:
          return 2;

        case EnhancedBorderStyle.UIStyle:
          return ( base.Theme.Name.IndexOf( "Classic" ) < 0 ) ? 1 : 2;

        default:
          return 0;
      }
    }
    #endregion
    #endregion

    #region Fields

    /// <summary>
    /// Nonclient margins applied in WM_NCCALCSIZE. They are set only through the Padding property
    /// and copied by the copy constructor.
    /// </summary>
    private Margins m_padding;

    private static readonly int MASK_denyDropDown;

    /// <summary>
    /// Bit flags for the panel. The copy constructor carries them over to clones.
    /// </summary>
    private BitVector32 m_flags = new BitVector32( 0 );

    #region DropDownContainer Field

    /// <summary>
    /// Owned by the panel: created lazily, copied for clones, and disposed in Dispose.
    /// </summary>
    private DropDownContainer m_dropDownContainer;
    #endregion

    /// <summary>
    /// When true, VerifyLicense does nothing. It is set by the caller-type constructor, by
    /// design-time construction, or copied from a template.
    /// </summary>
    private bool m_fullyUnlock = false;
    #endregion Fields

    #region Static Constructor

    static WinPanel()
    {
      // CreateMask with no argument returns the first bit of a BitVector32.
      MASK_denyDropDown = BitVector32.CreateMask();
    }

    #endregion

    internal void VerifyLicense()
    {
      // An unlocked panel skips the check entirely; any other instance defers to Licenser.
      if( m_fullyUnlock == true )
        return;

      Licenser.VerifyLicense();
    }
  }
}
