/*
 * A panel control built on a themed scrollable base that can open a popup dropdown hosting another
 * control, and can draw a border chosen from several styles. Most options are kept in the base's
 * sparse property store. An option is stored only while it differs from its default, and each has
 * a matching Reset method, ShouldSerialize method and changed event. The dropdown lives in a
 * DropDownContainer that is created lazily, the first time a dropdown control is read or assigned.
 * DroppedDown is the single path that opens or closes it, and OpenDropDown, Escape, visibility,
 * enabled changes and disposal all go through it. When the parent is a ResizableFloatingWindow,
 * the panel paints and tracks that window's resize grip, either in the client area or in the frame
 * depending on the scrollbars.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Xceed.UI;
using Xceed.Utils.Win32;

namespace Xceed.Editors
{
  /// <summary>
  /// Panel control with an optional dropdown and a configurable border. It is cloneable through a
  /// copy constructor, and ISupportDropDown is implemented by OpenDropDown and CloseDropDown.
  /// </summary>
  [Designer( "Xceed.Editors.Design.PanelDesigner,Xceed.Editors.Design" )]
  [ToolboxItem( true )]
  [DesignerCategory( "Control" )]
  [ToolboxBitmap( typeof( Xceed.Editors.WinPanel ) )]
  [DefaultProperty( "BorderStyle" )]
  [DefaultEvent( "Paint" )]
  public class WinPanel : Xceed.UI.ThemedScrollableControl, ISupportDropDown, ICloneable
  {
    /// <summary>
    /// Margins returned by the internal Padding property. UpdateDockedComponentsPosition resets it
    /// to zero, and every assignment forces the window frame to redraw.
    /// </summary>
    private Margins m_padding;

    #region Private Static Members

    /// <summary>
    /// These keys are plain objects used only for their identity, as lookup keys into the base
    /// property store and the Events handler list. They are allocated once in the static
    /// constructor.
    /// </summary>
    private static readonly object AllowDropDownPropertyKey;
    private static readonly object AllowDropDownChangedEventKey;
    private static readonly object BorderStyleChangedEventKey;

    /// <summary>
    /// Key under which an explicitly set BorderStyle is stored. While no value is stored,
    /// DefaultBorderStyle applies.
    /// </summary>
    private static readonly object BorderStyleKey;

    /// <summary>
    /// When true, VerifyLicense returns at once. It is set by the Type constructor and at design
    /// time, and the copy constructor takes it from the template.
    /// </summary>
    private bool m_fullyUnlock;

    #endregion

    #region Private Members

    /// <summary>
    /// Per-instance bit flags. The copy constructor copies the whole vector from the template.
    /// </summary>
    private BitVector32 m_flags = new BitVector32( 0 );
    private static readonly int MASK_denyDropDown;

    #endregion

    #region Private DropDown Members

    /// <summary>
    /// Owns the popup window and the control it shows. It stays null until DropDownControl is read
    /// with a non-null default or assigned, and Dispose sets it back to null. While it is null,
    /// DroppedDown reads false and DropDownGripLocation reads None.
    /// </summary>
    private DropDownContainer m_dropDownContainer;

    #endregion

    /// <summary>
    /// Builds the shared keys and the bit mask once for all instances, before any constructor runs.
    /// </summary>
    static WinPanel()
    {
      AllowDropDownPropertyKey = new object();
      AllowDropDownChangedEventKey = new object();
      BorderStyleChangedEventKey = new object();
      BorderStyleKey = new object();

      // CreateMask with no argument returns the first bit, 1.
      MASK_denyDropDown = BitVector32.CreateMask();
    }

    /// <summary>
    /// Constructor hidden from IntelliSense. Linking to it or inheriting from it demands a caller
    /// signed with the strong-name key given in the attributes. It marks the instance unlocked, so
    /// no license check runs, and then performs the normal initialization.
    /// </summary>
    [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
    [System.Security.Permissions.StrongNameIdentityPermission( System.Security.Permissions.SecurityAction.LinkDemand, PublicKey="002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    [System.Security.Permissions.StrongNameIdentityPermission( System.Security.Permissions.SecurityAction.InheritanceDemand, PublicKey="002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    public WinPanel( Type callerType )
    {
      m_fullyUnlock = true;

      this.Initialize();
    }

    /// <summary>
    /// Public constructor. In the designer the instance is marked unlocked; at run time the license
    /// check runs before the styles and padding are set up.
    /// </summary>
    public WinPanel()
    {
      if( LicenseManager.UsageMode == LicenseUsageMode.Designtime )
      {
        m_fullyUnlock = true;
      }
      else
      {
        this.VerifyLicense();
      }

      this.Initialize();
    }

    /// <summary>
    /// Copy constructor used by Clone. It calls InitializeStyles but not Initialize, so padding is
    /// copied from the template instead of being reset, and TabStop is not forced to false here. A
    /// template that has a dropdown gets its container copied with this panel as the new owner, so
    /// the clone does not share the template's popup.
    /// </summary>
    protected WinPanel( WinPanel template )
      : base( template )
    {
      m_fullyUnlock = template.m_fullyUnlock;

      this.InitializeStyles();

      m_flags = template.m_flags;
      m_padding = template.m_padding;

      if( template.m_dropDownContainer != null )
        m_dropDownContainer = new DropDownContainer( template.m_dropDownContainer, this );
    }

    /// <summary>
    /// Shared setup for the two public constructors. The padding reset only redraws the frame if a
    /// handle already exists, which is normally not yet the case during construction.
    /// </summary>
    private void Initialize()
    {
      InitializeStyles();

      this.UpdateDockedComponentsPosition();

      this.TabStop = false;
    }

    /// <summary>
    /// ResizeRedraw makes the whole control repaint on every resize, which keeps the border and
    /// grip drawing correct. ContainerControl lets the panel manage focus among child controls, and
    /// SupportsTransparentBackColor allows a transparent BackColor.
    /// </summary>
    private void InitializeStyles()
    {
      this.SetStyle( ControlStyles.ResizeRedraw, true );
      this.SetStyle( ControlStyles.ContainerControl, true );
      this.SetStyle( ControlStyles.SupportsTransparentBackColor, true );
    }

    /// <summary>
    /// Redeclared only to attach DefaultValue(false), matching what Initialize sets, so the
    /// designer does not serialize the default.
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


    /// <summary>
    /// Maps BorderStyle onto native window styles. Both border bits are cleared before one is
    /// added, so at most one of them is ever set. Fixed3D, or UIStyle with a theme name containing
    /// "Classic", gets the sunken client edge; FixedSingle, or UIStyle with any other theme, gets
    /// the thin WS_BORDER. None keeps whatever the base produced. The BorderStyle setter calls
    /// UpdateStyles so this getter is read again.
    /// </summary>
    protected override CreateParams CreateParams
    {
      get
      {
        CreateParams cp = base.CreateParams;

        if( ( this.BorderStyle == EnhancedBorderStyle.Fixed3D ) || ( ( this.BorderStyle == EnhancedBorderStyle.UIStyle ) && ( this.Theme.Name.IndexOf( "Classic" ) >= 0 ) ) )
        {
          cp.ExStyle &= ~( int )WindowExStyles.WS_EX_CLIENTEDGE;
          cp.Style &= ~( int )WindowStyles.WS_BORDER;
          cp.ExStyle |= ( int )WindowExStyles.WS_EX_CLIENTEDGE;
        }
        else if( ( this.BorderStyle == EnhancedBorderStyle.FixedSingle ) || ( ( this.BorderStyle == EnhancedBorderStyle.UIStyle ) && ( this.Theme.Name.IndexOf( "Classic" ) < 0 ) ) )
        {
          cp.ExStyle &= ~( int )WindowExStyles.WS_EX_CLIENTEDGE;
          cp.Style &= ~( int )WindowStyles.WS_BORDER;
          cp.Style |= ( int )WindowStyles.WS_BORDER;
        }

        return cp;
      }
    }

    /// <summary>
    /// Internal margins. Setting them invalidates the frame but does not compare against the
    /// previous value, so every assignment redraws.
    /// </summary>
    internal Margins Padding
    {
      get { return m_padding; }
      set
      {
        m_padding = value;
        this.InvalidateWindow();
      }
    }


    /// <summary>
    /// Asks Windows to invalidate and redraw the non-client frame as well as the client area. It
    /// does nothing until a window handle exists.
    /// </summary>
    private void InvalidateWindow()
    {
      if( this.IsHandleCreated )
      {
        Xceed.Utils.Win32.User32.RECT rcUpdate = new Xceed.Utils.Win32.User32.RECT();

        ResizableFloatingWindow.RedrawWindow( this.Handle, ref rcUpdate, IntPtr.Zero, Xceed.Utils.Win32.Constants.RDW_FRAME | Xceed.Utils.Win32.Constants.RDW_INVALIDATE );
      }
    }

    /// <summary>
    /// A value is stored only when it differs from DefaultAllowDropDown; assigning the default
    /// removes the stored entry through ResetAllowDropDown. Turning the option off also closes an
    /// open dropdown before the changed event is raised.
    /// </summary>
    [Description( "Indicates if the dropdown can be shown." )]
    [Category( "DropDown" )]
    public bool AllowDropDown
    {
      get
      {
        object objAllowDropDown = this.GetPropertyValue( WinPanel.AllowDropDownPropertyKey );

        if( objAllowDropDown != null )
          return ( bool )objAllowDropDown;

        // Nothing is stored, so the overridable default applies.
        return this.DefaultAllowDropDown;
      }
      set
      {
        //nothing to do, just return
        if( value.Equals( this.GetPropertyValue( WinPanel.AllowDropDownPropertyKey ) ) )
          return;

        // Assigning the default value removes the stored entry instead of storing it, which keeps
        // ShouldSerializeAllowDropDown false.
        if( value.Equals( this.DefaultAllowDropDown ) )
        {
          this.ResetAllowDropDown();
          return;
        }

        this.Properties[ WinPanel.AllowDropDownPropertyKey ] = value;

        // If the dropdown is not allowed, make sure DroppedDown == false.
        // Setting this property to false will make DroppedDown property to be set to false too.
        if( value == false )
          this.DroppedDown = false;

        // Raised only after the stored value and the dropdown state are both up to date.
        this.OnAllowDropDownChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Default for AllowDropDown, which derived panels may override. When an override returns
    /// false, a reset also closes the dropdown.
    /// </summary>
    protected virtual bool DefaultAllowDropDown
    {
      get { return true; }
    }

    /// <summary>
    /// Acts only if a value is stored. Removing it reverts to the default, and the dropdown is
    /// closed if that default forbids it. The changed event is raised only when something was
    /// actually removed.
    /// </summary>
    public void ResetAllowDropDown()
    {
      if( this.IsPropertyDefined( WinPanel.AllowDropDownPropertyKey ) == true )
      {
        this.RemovePropertyValue( WinPanel.AllowDropDownPropertyKey );

        if( this.DefaultAllowDropDown == false )
          this.DroppedDown = false;

        this.OnAllowDropDownChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Located by the designer through the ShouldSerialize naming pattern. The property is written
    /// to code only while a value is stored.
    /// </summary>
    private bool ShouldSerializeAllowDropDown()
    {
      return this.IsPropertyDefined( WinPanel.AllowDropDownPropertyKey );
    }

    [Description( "Raised when the value of the AllowDropDown property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler AllowDropDownChanged
    {
      add
      {
        this.Events.AddHandler( WinPanel.AllowDropDownChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( WinPanel.AllowDropDownChangedEventKey, value );
      }
    }

    protected virtual void OnAllowDropDownChanged( EventArgs e )
    {
      this.RaiseEvent( WinPanel.AllowDropDownChangedEventKey, e );
    }

    /// <summary>
    /// Reports where the popup's resize grip sits, taken from the container, and None before any
    /// container exists. It is hidden from the designer and never serialized.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public GripLocation DropDownGripLocation
    {
      get
      {
        if( m_dropDownContainer == null )
          return GripLocation.None;

        return m_dropDownContainer.GripLocation;
      }
    }

    /// <summary>
    /// Serialized only while an explicit value sits in the store under the shared key.
    /// </summary>
    private bool ShouldSerializeDropDownResizable()
    {
      return this.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey );
    }

    protected virtual bool DefaultDropDownResizable
    {
      get { return true; }
    }

    /// <summary>
    /// Stored under a key from StaticPropertyKeys that is shared with other controls. It uses the
    /// same pattern as AllowDropDown: store only non-default values, reset when the default is
    /// assigned, then raise the changed event.
    /// </summary>
    [Description( "Indicates if the DropDownControl is resizable." )]
    [Category( "DropDown" )]
    public bool DropDownResizable
    {
      get
      {
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey ) )
          return ( bool )this.Properties[ StaticPropertyKeys.DropDownResizableKey ];

        return this.DefaultDropDownResizable;
      }
      set
      {
        //nothing to do, just return
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownResizableKey ) ) )
          return;

        // Assigning the default routes to the reset, which raises the event only if a stored value
        // existed.
        if( value == this.DefaultDropDownResizable )
        {
          this.ResetDropDownResizable();
          return;
        }

        this.Properties[ StaticPropertyKeys.DropDownResizableKey ] = value;

        this.OnDropDownResizableChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the DropDownResizable property is changed." )]
    [Category( "Property Changed" )]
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

    protected virtual void OnDropDownResizableChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownResizableChangedEventKey, e );
    }

    /// <summary>
    /// Removes any stored value and raises the changed event only when an entry was present.
    /// </summary>
    public void ResetDropDownResizable()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownResizableKey );

        this.OnDropDownResizableChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// The getter creates the container lazily. If no container exists, it asks
    /// CreateDefaultDropDownControl for a control. When that returns null, as in this class, it
    /// returns null and still creates nothing. A non-null default gets a container sized to that
    /// control, with the current DropDownAllowFocus value.
    /// </summary>
    [Description( "The control displayed in the panel's dropdown area when the DroppedDown property is set to true." )]
    [Category( "DropDown" )]
    [DefaultValue( null )]
    public Control DropDownControl
    {
      get
      {
        if( m_dropDownContainer == null )
        {
          Control dropDownControl = this.CreateDefaultDropDownControl();
          if( dropDownControl != null )
          {
            m_dropDownContainer = new DropDownContainer( this, dropDownControl.Size, DropDownAllowFocus );
            m_dropDownContainer.SetDropDownControlToDefault( dropDownControl );
          }
          return dropDownControl;
        }

        return m_dropDownContainer.DropDownControl;
      }
      set
      {
        // Reading the getter here may itself create the container from the default control, so
        // assigning that same default is a no-op.
        if( value == this.DropDownControl )
          return;

        // The core work is kept separate so derived panels can change how the control is attached
        // while the changed event is still raised here.
        this.SetDropDownControlCore( value );

        this.OnDropDownControlChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Creates the container on first use, sized to the given control and using the current focus
    /// setting, then hands the control to the container.
    /// </summary>
    protected virtual void SetDropDownControlCore( Control control )
    {
      if( m_dropDownContainer == null )
        m_dropDownContainer = new DropDownContainer( this, control.Size, DropDownAllowFocus );

      m_dropDownContainer.DropDownControl = control;
    }

    /// <summary>
    /// Hook for derived panels to supply the control shown when none is assigned. Here it returns
    /// null, so a plain panel has no dropdown until one is assigned.
    /// </summary>
    protected virtual Control CreateDefaultDropDownControl()
    {
      return null;
    }

    [Description( "Raised when the value of the DropDownControl property is changed." )]
    [Category( "Property Changed" )]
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

    protected virtual void OnDropDownControlChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownControlChangedEventKey, e );
    }

    /// <summary>
    /// Does nothing when no container exists. Otherwise it puts the default control back in the
    /// container, which may be null here, and raises the changed event without comparing against
    /// the previous control.
    /// </summary>
    public void ResetDropDownControl()
    {
      if( m_dropDownContainer == null )
        return;

      Control defaultControl = this.CreateDefaultDropDownControl();

      m_dropDownContainer.SetDropDownControlToDefault( defaultControl );

      OnDropDownControlChanged( EventArgs.Empty );
    }

    /// <summary>
    /// Reflects the container's visibility. The setter validates an open request before testing for
    /// a change, so asking to open while already open but disabled still throws. A close request
    /// never throws and does nothing without a container.
    /// </summary>
    [DefaultValue( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public bool DroppedDown
    {
      get
      {
        if( m_dropDownContainer == null )
          return false;

        return m_dropDownContainer.Visible;
      }
      set
      {
        if( value )
        {
          if( this.AllowDropDown == false )
            throw new InvalidOperationException( "An attempt was made to open the DropDownControl while the AllowDropDown property is set to false." );

          if( this.Visible == false || this.Enabled == false )
            throw new InvalidOperationException( "An attempt was made to drop-down a control while it is invisible or disabled." );

          // A non-null result also guarantees that m_dropDownContainer exists, because the getter
          // creates it whenever it returns a control.
          if( this.DropDownControl == null )
            throw new InvalidOperationException( "An attempt was made to drop-down a control that does not exist." );
        }

        // Past this point the state really changes, so each branch is followed by
        // DroppedDownChanged.
        if( value == this.DroppedDown )
          return;

        //if the control is to be shown
        if( value == true )
        {
          // Handlers of DropDownOpening can set Cancel. The dropdown then stays closed and
          // DroppedDownChanged is not raised.
          CancelEventArgs e = new CancelEventArgs( false );
          this.OnDropDownOpening( e );
          if( e.Cancel == true )
            return;

          m_dropDownContainer.Show();
        }
        else
        {
          // Reached only when DroppedDown was true, which implies the container exists.
          m_dropDownContainer.Hide();
        }

        this.OnDroppedDownChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Closes the dropdown before the base raises VisibleChanged, so handlers already see it
    /// closed.
    /// </summary>
    protected override void OnVisibleChanged( EventArgs e )
    {
      if( this.Visible == false && this.DroppedDown == true )
        this.DroppedDown = false;

      base.OnVisibleChanged( e );
    }

    /// <summary>
    /// Any change of Enabled while the dropdown is open closes it, whichever way Enabled changed.
    /// </summary>
    protected override void OnEnabledChanged( EventArgs e )
    {
      if( this.DroppedDown == true )
        this.DroppedDown = false;

      base.OnEnabledChanged( e );
    }

    /// <summary>
    /// Repaints the whole control when focus leaves.
    /// </summary>
    protected override void OnLostFocus( EventArgs e )
    {
      Invalidate();
      base.OnLostFocus( e );
    }

    [Description( "Raised when the value of the DroppedDown property is changed." )]
    [Category( "Property Changed" )]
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

    [Description( "Raised when the DropDownControl associated with the panel is opening." )]
    [Category( "Behavior" )]
    public event CancelEventHandler DropDownOpening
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
    /// Raised after the container has been shown or hidden.
    /// </summary>
    protected virtual void OnDroppedDownChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DroppedDownChangedEventKey, e );
    }

    /// <summary>
    /// Receives a CancelEventArgs, so DroppedDown reads Cancel after the handlers have run.
    /// </summary>
    protected virtual void OnDropDownOpening( CancelEventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownOpeningEventKey, e );
    }


    /// <summary>
    /// Unlike AllowDropDown, this compares the effective value with the default instead of checking
    /// whether a value is stored.
    /// </summary>
    private bool ShouldSerializeDropDownDirection()
    {
      return ( this.DropDownDirection != this.DefaultDropDownDirection );
    }

    /// <summary>
    /// Default direction, Automatic unless a derived panel overrides it.
    /// </summary>
    protected virtual DropDownDirection DefaultDropDownDirection
    {
      get { return DropDownDirection.Automatic; }
    }

    /// <summary>
    /// Same store-only-non-default pattern as the other dropdown options, kept under a shared
    /// StaticPropertyKeys key.
    /// </summary>
    [Description( "The direction in which the panel's dropdown will open." )]
    [Category( "DropDown" )]
    public DropDownDirection DropDownDirection
    {
      get
      {
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownDirectionKey ) )
          return ( DropDownDirection )this.Properties[ StaticPropertyKeys.DropDownDirectionKey ];

        return this.DefaultDropDownDirection;
      }
      set
      {
        // Nothing to do, just return.
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownDirectionKey ) ) )
          return;

        // Assigning the default clears the stored value rather than storing it.
        if( value == this.DefaultDropDownDirection )
        {
          this.ResetDropDownDirection();
          return;
        }

        this.Properties[ StaticPropertyKeys.DropDownDirectionKey ] = value;

        this.OnDropDownDirectionChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the DropDownDirection property is changed." )]
    [Category( "Property Changed" )]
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

    protected virtual void OnDropDownDirectionChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownDirectionChangedEventKey, e );
    }

    /// <summary>
    /// Raises the changed event only when a stored direction was removed.
    /// </summary>
    public void ResetDropDownDirection()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownDirectionKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownDirectionKey );

        this.OnDropDownDirectionChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// The size is always derived from the dropdown control, so the designer never writes it.
    /// </summary>
    private bool ShouldSerializeDropDownSize()
    {
      return false;
    }

    /// <summary>
    /// The getter adds 2 pixels to each side of the control's size. For example, a 100x50 control
    /// reads as 102x52. The setter requires a dropdown control. For controls that snap to whole
    /// items, it replaces the requested dimension with the control's preferred value plus the same
    /// 2 pixels before resizing the container.
    /// </summary>
    [Description( "The size of the dropdown." )]
    [Category( "DropDown" )]
    public Size DropDownSize
    {
      get
      {
        if( this.DropDownControl != null )
        {
          Size result = this.DropDownControl.Size;
          result.Height += 2;
          result.Width += 2;
          return result;
        }

        return System.Drawing.Size.Empty;
      }
      set
      {
        // Reading DropDownControl here may create the container from the default control, so the
        // assignment at the end has a container whenever this check passes.
        Control control = this.DropDownControl;
        if( control == null )
          throw new System.InvalidOperationException( "Cannot set a dropdown size when there are no associated dropdown control to resize." );

        // Controls implementing ISupportIntegralResizing get each dimension snapped separately,
        // and only where that dimension is marked integral.
        ISupportIntegralResizing resizer = control as ISupportIntegralResizing;
        if( resizer != null )
        {
          if( resizer.IntegralHeight == true )
            value.Height = resizer.GetPreferredHeight( value.Height ) + 2;
          if( resizer.IntegralWidth == true )
            value.Width = resizer.GetPreferredWidth( value.Width ) + 2;
        }

        // The container is resized, not the control directly. The requested size includes the
        // 2-pixel allowance.
        m_dropDownContainer.Size = value;
      }
    }

    /// <summary>
    /// Reverts to DefaultDropDownMinSize and raises the changed event only if a stored value was
    /// removed.
    /// </summary>
    public void ResetDropDownMinSize()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownMinSizeKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownMinSizeKey );

        this.OnDropDownMinSizeChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the DropDownMinSize property is changed." )]
    [Category( "Property Changed" )]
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

    protected virtual void OnDropDownMinSizeChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownMinSizeChangedEventKey, e );
    }

    /// <summary>
    /// Zero by zero, so by default the dropdown has no lower size limit.
    /// </summary>
    protected virtual Size DefaultDropDownMinSize
    {
      get { return new Size( 0, 0 ); }
    }

    /// <summary>
    /// Compares effective values, so it is true only while a non-default size is stored.
    /// </summary>
    private bool ShouldSerializeDropDownMinSize()
    {
      return ( this.DropDownMinSize != this.DefaultDropDownMinSize );
    }

    /// <summary>
    /// The setter checks against the default before comparing with the stored value. Assigning the
    /// default when nothing is stored therefore reaches a reset that finds nothing and raises no
    /// event.
    /// </summary>
    [Description( "The minimum size of the DropDownControl can have when it is resized." )]
    [Category( "DropDown" )]
    public Size DropDownMinSize
    {
      get
      {
        object objDropDownMinSize = this.GetPropertyValue( StaticPropertyKeys.DropDownMinSizeKey );

        if( objDropDownMinSize != null )
          return ( Size )objDropDownMinSize;

        return this.DefaultDropDownMinSize;
      }
      set
      {
        if( value.Equals( this.DefaultDropDownMinSize ) )
        {
          this.ResetDropDownMinSize();
          return;
        }

        // A null here, meaning nothing is stored, never equals a Size, so a first non-default
        // assignment always gets stored.
        object objDropDownMinSize = this.GetPropertyValue( StaticPropertyKeys.DropDownMinSizeKey );

        //nothing to do, just return
        if( value.Equals( objDropDownMinSize ) )
          return;

        this.Properties[ StaticPropertyKeys.DropDownMinSizeKey ] = value;

        this.OnDropDownMinSizeChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Same reset pattern as ResetDropDownMinSize, for the maximum size.
    /// </summary>
    public void ResetDropDownMaxSize()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownMaxSizeKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownMaxSizeKey );

        this.OnDropDownMaxSizeChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the DropDownMaxSize property is changed." )]
    [Category( "Property Changed" )]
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

    protected virtual void OnDropDownMaxSizeChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownMaxSizeChangedEventKey, e );
    }

    /// <summary>
    /// 32767 by 32767 is the default upper limit on the dropdown's size.
    /// </summary>
    protected virtual Size DefaultDropDownMaxSize
    {
      get { return new Size( 0x7FFF, 0x7FFF ); }
    }

    private bool ShouldSerializeDropDownMaxSize()
    {
      return ( this.DropDownMaxSize != this.DefaultDropDownMaxSize );
    }

    /// <summary>
    /// Mirrors DropDownMinSize: a stored value is used if present, otherwise the overridable
    /// default applies.
    /// </summary>
    [Description( "The maximum size of the DropDownControl can have when it is resized." )]
    [Category( "DropDown" )]
    public Size DropDownMaxSize
    {
      get
      {
        object objDropDownMaxSize = this.GetPropertyValue( StaticPropertyKeys.DropDownMaxSizeKey );

        if( objDropDownMaxSize != null )
          return ( Size )objDropDownMaxSize;

        return this.DefaultDropDownMaxSize;
      }
      set
      {
        if( value.Equals( this.DefaultDropDownMaxSize ) )
        {
          this.ResetDropDownMaxSize();
          return;
        }

        object objDropDownMaxSize = this.GetPropertyValue( StaticPropertyKeys.DropDownMaxSizeKey );

        //nothing to do, just return
        if( value.Equals( objDropDownMaxSize ) )
          return;

        this.Properties[ StaticPropertyKeys.DropDownMaxSizeKey ] = value;

        this.OnDropDownMaxSizeChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Serialized only while an explicit value is stored.
    /// </summary>
    private bool ShouldSerializeDropDownAllowFocus()
    {
      return this.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey );
    }

    /// <summary>
    /// By default the dropdown control cannot take focus. This value is passed to a new container
    /// when it is created.
    /// </summary>
    protected virtual bool DefaultDropDownAllowFocus
    {
      get { return false; }
    }

    [Description( "Indicates if the panel's DropDownControl can receive the focus." )]
    [Category( "DropDown" )]
    [DefaultValue( false )]
    public bool DropDownAllowFocus
    {
      get
      {
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey ) )
          return ( bool )this.Properties[ StaticPropertyKeys.DropDownAllowFocusKey ];

        return this.DefaultDropDownAllowFocus;
      }
      // Besides storing the value, the setter pushes it to an existing container. A container
      // created later reads the property itself when it is constructed.
      set
      {
        //nothing to do, just return
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownAllowFocusKey ) ) )
          return;

        if( value == this.DefaultDropDownAllowFocus )
        {
          this.ResetDropDownAllowFocus();
          return;
        }

        this.Properties[ StaticPropertyKeys.DropDownAllowFocusKey ] = value;

        if( m_dropDownContainer != null )
          m_dropDownContainer.AllowFocus = value;

        this.OnDropDownAllowFocusChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the DropDownAllowFocus property is changed." )]
    [Category( "Property Changed" )]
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

    protected virtual void OnDropDownAllowFocusChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownAllowFocusChangedEventKey, e );
    }

    /// <summary>
    /// Besides removing the stored value, it also restores the container's focus setting to the
    /// default, so the container never keeps a stale value.
    /// </summary>
    public void ResetDropDownAllowFocus()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownAllowFocusKey );
        if( m_dropDownContainer != null )
          m_dropDownContainer.AllowFocus = this.DefaultDropDownAllowFocus;

        this.OnDropDownAllowFocusChanged( EventArgs.Empty );
      }
    }

    private bool ShouldSerializeDropDownAnchor()
    {
      return this.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey );
    }

    /// <summary>
    /// The default follows reading direction: the right edge under RightToLeft.Yes, otherwise the
    /// left edge. Changing RightToLeft therefore moves the default anchor.
    /// </summary>
    protected virtual DropDownAnchor DefaultDropDownAnchor
    {
      get
      {
        if( this.RightToLeft == RightToLeft.Yes )
          return DropDownAnchor.Right;

        return DropDownAnchor.Left;
      }
    }

    /// <summary>
    /// Unlike the other dropdown setters, this one stores the value even when it equals the
    /// default. ShouldSerializeDropDownAnchor then returns true until ResetDropDownAnchor is
    /// called.
    /// </summary>
    [Description( "The location of the DropDownControl's anchor." )]
    [Category( "DropDown" )]
    public DropDownAnchor DropDownAnchor
    {
      get
      {
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey ) )
          return ( DropDownAnchor )this.Properties[ StaticPropertyKeys.DropDownAnchorKey ];

        return this.DefaultDropDownAnchor;
      }
      set
      {
        //nothing to do, just return
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownAnchorKey ) ) )
          return;

        this.Properties[ StaticPropertyKeys.DropDownAnchorKey ] = value;

        this.OnDropDownAnchorChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the DropDownAnchor property is changed." )]
    [Category( "Property Changed" )]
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

    protected virtual void OnDropDownAnchorChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownAnchorChangedEventKey, e );
    }

    /// <summary>
    /// Removes the stored anchor so the RightToLeft-based default applies again.
    /// </summary>
    public void ResetDropDownAnchor()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownAnchorKey );

        this.OnDropDownAnchorChanged( EventArgs.Empty );
      }
    }

    #region ISupportDropDown

    /// <summary>
    /// Displays the popup window containing the drop down control
    /// </summary>
    public virtual void OpenDropDown()
    {
      // Performs the same AllowDropDown check as the DroppedDown setter, before the remaining
      // visibility, enabled and control checks there.
      if( this.AllowDropDown == false )
        throw new InvalidOperationException( "An attempt was made to open the DropDownControl while the AllowDropDown property is set to false." );

      this.DroppedDown = true;
    }

    /// <summary>
    /// Closing goes through DroppedDown, so the event is raised only if the dropdown was open.
    /// </summary>
    public virtual void CloseDropDown()
    {
      this.DroppedDown = false;
    }

    #endregion

    /// <summary>
    /// Compares effective values, so an explicitly stored None still counts as default here.
    /// </summary>
    private bool ShouldSerializeBorderStyle()
    {
      return ( this.BorderStyle != this.DefaultBorderStyle );
    }

    protected virtual EnhancedBorderStyle DefaultBorderStyle
    {
      get { return EnhancedBorderStyle.None; }
    }

    /// <summary>
    /// Assigns the default through the setter, which stores it explicitly rather than removing the
    /// entry.
    /// </summary>
    public void ResetBorderStyle()
    {
      this.BorderStyle = this.DefaultBorderStyle;
    }

    /// <summary>
    /// The setter returns early only when an identical value is already stored. Otherwise it stores
    /// the value, resets the padding, which redraws the frame, and calls UpdateStyles so
    /// CreateParams applies the new window border, then raises BorderStyleChanged.
    /// </summary>
    [Description( "The border style of the panel." )]
    [Category( "Appearance" )]
    public EnhancedBorderStyle BorderStyle
    {
      get
      {
        if( this.IsPropertyDefined( WinPanel.BorderStyleKey ) == true )
          return ( EnhancedBorderStyle )this.GetPropertyValue( WinPanel.BorderStyleKey );

        return this.DefaultBorderStyle;
      }
      set
      {
        if( ( this.IsPropertyDefined( WinPanel.BorderStyleKey ) == true ) && ( ( EnhancedBorderStyle )this.GetPropertyValue( WinPanel.BorderStyleKey ) == value ) )
          return;

        this.Properties[ WinPanel.BorderStyleKey ] = value;

        this.UpdateDockedComponentsPosition();

        this.UpdateStyles();

        this.OnBorderStyleChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the BorderStyle property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler BorderStyleChanged
    {
      add
      {
        this.Events.AddHandler( WinPanel.BorderStyleChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( WinPanel.BorderStyleChangedEventKey, value );
      }
    }

    /// <summary>
    /// Lets other types in the assembly raise BorderStyleChanged through the overridable handler.
    /// </summary>
    internal void InvokeExternalOnBorderStyleChanged( EventArgs e )
    {
      this.OnBorderStyleChanged( e );
    }

    protected virtual void OnBorderStyleChanged( EventArgs e )
    {
      this.RaiseEvent( WinPanel.BorderStyleChangedEventKey, e );
    }

    /// <summary>
    /// A new panel starts at 40 by 40 pixels.
    /// </summary>
    protected override Size DefaultSize
    {
      get { return new Size( 40, 40 ); }
    }

    /// <summary>
    /// Cloning goes through the copy constructor, so the dropdown container is copied rather than
    /// shared.
    /// </summary>
    public virtual object Clone()
    {
      return new WinPanel( this );
    }

    /// <summary>
    /// Closes the dropdown through DroppedDown before disposing the container, so
    /// DroppedDownChanged fires while the container still exists. The field is then nulled, so
    /// later reads treat the panel as having no dropdown.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing && ( m_dropDownContainer != null ) )
      {
        this.DroppedDown = false;

        m_dropDownContainer.Dispose();
        m_dropDownContainer = null;
      }

      base.Dispose( disposing );
    }

    /// <summary>
    /// While the dropdown is open, Escape closes it and is reported as handled, so it does not
    /// reach the form. Every other key goes to the base.
    /// </summary>
    protected override bool ProcessDialogKey( Keys keyData )
    {
      if( ( keyData == Keys.Escape ) && ( DroppedDown == true ) )
      {
        DroppedDown = false;
        return true;
      }

      return base.ProcessDialogKey( keyData );
    }

    /// <summary>
    /// A UI style change resets the padding, which redraws the frame, before the base handles the
    /// change.
    /// </summary>
    protected override void OnUIStyleChanged( EventArgs e )
    {
      this.UpdateDockedComponentsPosition();
      base.OnUIStyleChanged( e );
    }


    /// <summary>
    /// Only UIStyle with a theme name not containing "Classic" draws anything here. The other
    /// styles return early because their border comes from the native window styles set in
    /// CreateParams. The bounding rectangle is the window's own size placed at the origin, since
    /// drawing happens in window coordinates that include the frame.
    /// </summary>
    protected virtual void PaintBorders( PaintEventArgs e )
    {
      Xceed.Utils.Win32.User32.RECT windowRect = new Xceed.Utils.Win32.User32.RECT();

      if( Xceed.Utils.Win32.User32.GetWindowRect( this.Handle, out windowRect ) == false )
        return;

      Rectangle windowBoundingRect = new Rectangle( 0, 0, windowRect.right - windowRect.left, windowRect.bottom - windowRect.top );

      int uiState = 0;

      switch( this.BorderStyle )
      {
        case EnhancedBorderStyle.Fixed3D:
          return;

        case EnhancedBorderStyle.UIStyle:
          {
            // A Classic theme uses the native sunken edge from CreateParams, so nothing is drawn.
            if( this.Theme.Name.IndexOf( "Classic" ) >= 0 )
              return;

            VisualStyleRenderer renderer;

            // Themes whose name contains "Vista" first get the parent's background drawn behind
            // the edit-box part, before the themed border is painted.
            if( this.Theme.Name.IndexOf( "Vista" ) >= 0 )
            {
              renderer = new VisualStyleRenderer( "EDIT", 6, 1 );
              renderer.DrawParentBackground( e.Graphics, windowBoundingRect, this );
            }

            uiState |= TextBoxUIState.ThreeDimensional;
          }
          break;

        case EnhancedBorderStyle.None:
        case EnhancedBorderStyle.FixedSingle:
          return;

        default:
          return;
      }

      // An enabled panel uses its own BackColor. A disabled one adds the Disabled state and uses
      // the system control color instead.
      if( this.Enabled == true )
      {
        ( ( IThemed )this ).Theme.PaintTextBoxBorders( e.Graphics, windowBoundingRect, new TextBoxUIState( uiState ), this.ForeColor, this.BackColor, 1 );
      }
      else
      {
        uiState |= TextBoxUIState.Disabled;

        ( ( IThemed )this ).Theme.PaintTextBoxBorders( e.Graphics, windowBoundingRect, new TextBoxUIState( uiState ), this.ForeColor, SystemColors.Control, 1 );
      }
    }


    /// <summary>
    /// Shows a diagonal resize cursor while the mouse is over the floating parent's grip. It skips
    /// the case where both scrollbars are visible and the grip sits in the bottom corner on the
    /// reading-direction side (BottomRight normally, BottomLeft under RightToLeft); that grip is
    /// drawn in the frame by PaintBordersCore instead. BottomRight and TopLeft grips use the NW-SE
    /// cursor, and the others use NE-SW.
    /// </summary>
    protected override void OnMouseMove( MouseEventArgs e )
    {
      ResizableFloatingWindow parent = this.Parent as ResizableFloatingWindow;

      if( ( parent != null ) && ( parent.GripLocation != GripLocation.None ) )
      {
        if( ( ( RightToLeft == RightToLeft.No ) && ( ( this.HScroll == false ) || ( this.VScroll == false ) || ( parent.GripLocation != GripLocation.BottomRight ) ) ) ||
          ( ( this.RightToLeft == RightToLeft.Yes ) && ( ( this.HScroll == false ) || ( this.VScroll == false ) || ( parent.GripLocation != GripLocation.BottomLeft ) ) ) )
        {
          if( parent.IsMouseOverResizer( e.X, e.Y, this.ClientRectangle ) )
          {
            if( ( parent.GripLocation == GripLocation.BottomRight ) || ( parent.GripLocation == GripLocation.TopLeft ) )
              Cursor.Current = Cursors.SizeNWSE;
            else
              Cursor.Current = Cursors.SizeNESW;
          }
          else
            Cursor.Current = this.Cursor;
        }
        else
          Cursor.Current = this.Cursor;
      }
      else
        Cursor.Current = this.Cursor;

      base.OnMouseMove( e );
    }

    /// <summary>
    /// The base paints first, then the grip is drawn on top in the client area. The condition is
    /// the same as in OnMouseMove, so the grip is drawn exactly where the cursor reacts to it.
    /// </summary>
    protected override void OnPaint( PaintEventArgs e )
    {
      base.OnPaint( e );

      ResizableFloatingWindow parent = this.Parent as ResizableFloatingWindow;

      if( ( parent != null ) && ( parent.GripLocation != GripLocation.None ) )
      {
        if( ( ( this.RightToLeft != RightToLeft.Yes ) && ( ( this.HScroll == false ) || ( this.VScroll == false ) || ( parent.GripLocation != GripLocation.BottomRight ) ) ) ||
          ( ( this.RightToLeft == RightToLeft.Yes ) && ( ( this.HScroll == false ) || ( this.VScroll == false ) || ( parent.GripLocation != GripLocation.BottomLeft ) ) ) )
        {
          // Paint the size grip.
          parent.PaintResizer( e.Graphics, this.BackColor, parent.CalculateResizerLocation( this.ClientRectangle ) );
        }
      }
    }

    /// <summary>
    /// Gets or sets a string indicating the text that is associated with the WinPanel.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [Browsable( false )]
    public override string Text
    {
      // Passes straight through to the base. It exists only to hide Text from the designer and
      // IntelliSense.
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
    /// Always sets zero margins. Its visible effect is the frame redraw that the Padding setter
    /// triggers.
    /// </summary>
    private void UpdateDockedComponentsPosition()
    {
      this.Padding = new Margins( 0 );
    }

    /// <summary>
    /// Paints the non-client area on the given device context. It returns false without drawing
    /// when the context is zero, the window rectangle cannot be read, or there is neither a themed
    /// border nor a pair of scrollbars. For a themed border, clipping excludes the inner rectangle
    /// so only the border ring is painted. For example, a border width of 1 on a 100x60 window
    /// leaves an inner rectangle of (1,1,98,58).
    /// </summary>
    private bool PaintBordersCore( IntPtr hWnd, IntPtr hdc, IntPtr hRgn )
    {
      if( hdc == IntPtr.Zero )
        return false;

      bool useVisualStyles = ( ( this.BorderStyle == EnhancedBorderStyle.UIStyle ) && ( this.Theme.Name.IndexOf( "Classic" ) < 0 ) );

      if( useVisualStyles || ( this.VScroll && this.HScroll ) )
      {
        using( Graphics g = Graphics.FromHdc( hdc ) )
        {
          Xceed.Utils.Win32.User32.RECT windowRect = new Xceed.Utils.Win32.User32.RECT();

          if( Xceed.Utils.Win32.User32.GetWindowRect( hWnd, out windowRect ) == false )
            return false;

          Rectangle windowBoundingRect = new Rectangle( 0, 0, windowRect.right - windowRect.left, windowRect.bottom - windowRect.top );

          int borderWidth = this.GetBorderWidth();

          Rectangle innerRect = Rectangle.Inflate( windowBoundingRect, -borderWidth, -borderWidth );

          if( useVisualStyles )
          {
            g.SetClip( innerRect, CombineMode.Exclude );
            this.PaintBorders( new PaintEventArgs( g, windowBoundingRect ) );
            g.ResetClip();
          }

          // With both scrollbars visible, the corner between them is outside the client area. A
          // grip in the bottom corner on the reading-direction side is therefore painted here, the
          // case that OnPaint and OnMouseMove skip.
          if( this.HScroll && this.VScroll )
          {
            ResizableFloatingWindow parent = this.Parent as ResizableFloatingWindow;

            if( ( parent != null ) && ( parent.GripLocation != GripLocation.None ) )
            {
              if( ( ( this.RightToLeft == RightToLeft.Yes ) && ( parent.GripLocation == GripLocation.BottomLeft ) ) ||
                ( ( this.RightToLeft != RightToLeft.Yes ) && ( parent.GripLocation == GripLocation.BottomRight ) ) )
              {
                // Paint the size grip.
                parent.PaintResizer( g, this.BackColor, parent.CalculateResizerLocation( innerRect ) );
              }
            }
          }

          return true;
        }
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Border thickness in pixels for each style, matching CreateParams: 1 for the thin WS_BORDER
    /// cases, 2 for the sunken client-edge cases. It is used to shrink the window rectangle to the
    /// area inside the border.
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
          {
            if( this.Theme.Name.IndexOf( "Classic" ) >= 0 )
              return 2;
            else
              return 1;
          }

        default:
          return 0;
      }
    }

    /// <summary>
    /// Skipped for unlocked instances. Otherwise it calls Licenser.VerifyLicense, which the public
    /// constructor reaches at run time.
    /// </summary>
    internal void VerifyLicense()
    {
      if( m_fullyUnlock )
        return;

      Xceed.Editors.Licenser.VerifyLicense();
    }

  }
}
