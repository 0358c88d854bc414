/*
 * Hosts a panel that can open a dropdown control in a DropDownContainer, draws its own border in
 * some border styles, and turns resize-grip clicks into resize input for a ResizableFloatingWindow
 * parent. Most dropdown settings live in the inherited property store under static keys. Each
 * setter returns early when the value is unchanged, removes the stored entry when the value equals
 * the virtual default, and raises a matching changed event through RaiseEvent. The container is
 * created lazily, either by the DropDownControl getter or by SetDropDownControlCore, and
 * DroppedDown shows or hides it after checks and a cancelable DropDownOpening event. WndProc
 * shrinks the client area by m_padding on WM_NCCALCSIZE and paints borders on WM_NCPAINT and
 * WM_PRINT through PaintBordersCore.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Xceed.UI;
using Xceed.Utils.Win32;
// <Snippet140>

namespace Xceed.Editors{

  /// <summary>
  /// The Designer attribute names its designer type by a string, so that type is looked up at
  /// design time in the named assembly and is not referenced at compile time.
  /// </summary>
  [
  Designer( "Xceed.Editors.Design.PanelDesigner,Xceed.Editors.Design" )
  ]
  [ToolboxItem(true)]
  [DesignerCategory("Control")]
  [ToolboxBitmap(typeof(WinPanel))]
  [DefaultProperty("BorderStyle")]
  [DefaultEvent("Paint")]
  public class WinPanel : Xceed.UI.ThemedScrollableControl, ISupportDropDown /* <snippet1401> */, ICloneable/* </snippet1401> */
  {
    #region Class Data
    /// <summary>
    /// Extra inset on each side, applied in WM_NCCALCSIZE before the base computes the client area.
    /// It is set to zero margins during Initialize and again on each BorderStyle or UI style
    /// change; the copy constructor takes the template's value instead.
    /// </summary>
    private Xceed.Editors.Margins m_padding;
    #endregion Class Data

    #region Data

    /// <summary>
    /// These objects serve only as identity keys into the inherited property store and the Events
    /// list, so each one must stay a distinct instance. The other keys used here come from
    /// StaticPropertyKeys.
    /// </summary>
    private static readonly object AllowDropDownPropertyKey = new object();
    private static readonly object AllowDropDownChangedEventKey = new object();
    private static readonly object  BorderStyleChangedEventKey = new object();
    private static readonly object BorderStyleKey = new object();

    // <Snippet503>

    private System.Collections.Specialized.BitVector32 m_flags = new BitVector32( 0 );
    /// <summary>
    /// BitVector32.CreateMask() with no argument returns the lowest bit, 1. m_flags is copied from
    /// the template in the copy constructor.
    /// </summary>
    private static readonly int MASK_denyDropDown = BitVector32.CreateMask();
    // </Snippet503>

    private DropDownContainer m_dropDownContainer;

    /// <summary>
    /// Declares the GDI entry point that creates a rectangular region; any region handle it returns
    /// is a GDI object owned by the caller.
    /// </summary>
    [DllImport( "Gdi32.dll", EntryPoint = "CreateRectRgn" )]
    private static extern IntPtr CreateRectRgn( int nLeftRect, int nTopRect, int nRightRect, int nBottomRect );

    /// <summary>
    /// Declares the GDI entry point that combines two source regions into a destination region,
    /// using the given combine mode.
    /// </summary>
    [DllImport( "Gdi32.dll", EntryPoint = "CombineRgn" )]
    private static extern int CombineRgn( IntPtr hrgnDest, IntPtr hrgnSrc1, IntPtr hrgnSrc2, int fnCombineMode );
    #endregion Data
    #region Construction

    /// <summary>
    /// The callerType argument is ignored, so this runs the same initialization as the
    /// parameterless constructor. EditorBrowsable(Never) hides it from code completion.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public WinPanel( Type callerType )
    {
      this.Initialize();
    }

    // <Snippet141>
    public WinPanel()
    {
      this.Initialize();
    }
    // </Snippet141>

    protected WinPanel( WinPanel template )
      : base( template )
    {
      // The copy path calls only InitializeStyles and not Initialize, so
      // UpdateDockedComponentsPosition does not run and the template's padding survives.
      this.InitializeStyles();
      // BitVector32 is a struct, so this assignment copies the flag bits rather than sharing them.
      m_flags = template.m_flags;
      m_padding = template.m_padding;

      if ( template.m_dropDownContainer != null )
      {
        // The clone gets its own container object, built from the template's container and bound
        // to this panel, instead of pointing at the template's container.
        m_dropDownContainer = new Xceed.Editors.DropDownContainer( template.m_dropDownContainer, this );
      }
    }

    /// <summary>
    /// Order matters here. Styles are set first; the padding reset then calls InvalidateWindow,
    /// which does nothing because no handle exists yet; TabStop false matches the DefaultValue
    /// declared on the TabStop property.
    /// </summary>
    private void Initialize()
    {
      this.InitializeStyles();
      this.UpdateDockedComponentsPosition();
      this.TabStop = false;
    }

    /// <summary>
    /// ResizeRedraw repaints the whole client area on resize, which the resizer grip drawn at a
    /// client corner in OnPaint relies on. SupportsTransparentBackColor allows a BackColor with
    /// alpha below 255.
    /// </summary>
    private void InitializeStyles()
    {
      this.SetStyle( ControlStyles.ResizeRedraw, true );
      this.SetStyle( ControlStyles.ContainerControl, true );
      this.SetStyle( ControlStyles.SupportsTransparentBackColor, true );
    }

    #endregion Construction

    #region Properties

    #region TabStop

    /// <summary>
    /// TabStop is redeclared only to attach DefaultValue(false), which matches what Initialize
    /// sets, so the designer does not serialize the default.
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

    #endregion TabStop

    #region CreateParams Property

    /// <summary>
    /// Maps BorderStyle onto native window styles. Fixed3D, or UIStyle with a theme whose Name
    /// contains "Classic", gets WS_EX_CLIENTEDGE. FixedSingle, or UIStyle with any other theme,
    /// gets WS_BORDER. None leaves the base styles as they are. The BorderStyle setter calls
    /// UpdateStyles so the live window picks this up again.
    /// </summary>
    protected override System.Windows.Forms.CreateParams CreateParams
    {
      get
      {
        System.Windows.Forms.CreateParams createParams = base.CreateParams;

        if( ( this.BorderStyle == Xceed.Editors.EnhancedBorderStyle.Fixed3D )
          || ( ( this.BorderStyle == Xceed.Editors.EnhancedBorderStyle.UIStyle )
            && ( this.Theme.Name.IndexOf( "Classic" ) >= 0 ) ) )
        {
          // Both border bits are cleared before one is set, so changing styles never leaves a
          // window with both an edge and a border.
          createParams.ExStyle &= ~( ( int )WindowExStyles.WS_EX_CLIENTEDGE );
          createParams.Style &= ~( ( int )WindowStyles.WS_BORDER );
          createParams.ExStyle |= ( int )WindowExStyles.WS_EX_CLIENTEDGE;
        }
        else if( ( this.BorderStyle == Xceed.Editors.EnhancedBorderStyle.FixedSingle )
          || ( ( this.BorderStyle == Xceed.Editors.EnhancedBorderStyle.UIStyle )
          && ( this.Theme.Name.IndexOf( "Classic" ) < 0 ) ) )
        {
          createParams.ExStyle &= ~( ( int )WindowExStyles.WS_EX_CLIENTEDGE );
          createParams.Style &= ~( ( int )WindowStyles.WS_BORDER );
          createParams.Style |= ( int )WindowStyles.WS_BORDER;
        }

        return createParams;
      }
    }

    #endregion CreateParams Property

    #region DockedComponents Property
    /// <summary>
    /// Internal padding read by the WM_NCCALCSIZE handler. Assigning it invalidates the window
    /// frame so the non-client area is repainted.
    /// </summary>
    internal Xceed.Editors.Margins Padding
    {
      get
      {
        return m_padding;
      }
      set
      {
        m_padding = value;
        this.InvalidateWindow();
      }
    }

    /// <summary>
    /// Checking IsHandleCreated first matters because reading Handle would otherwise force the
    /// window to be created. RDW_FRAME brings the non-client area into the invalidation as well as
    /// the client area.
    /// </summary>
    private void InvalidateWindow()
    {
      if( this.IsHandleCreated )
      {
        Xceed.Utils.Win32.User32.RECT invalidRect = new Xceed.Utils.Win32.User32.RECT();
        ResizableFloatingWindow.RedrawWindow( base.Handle, ref invalidRect, System.IntPtr.Zero, ( int )( RedrawWindowFlags.RDW_INVALIDATE | RedrawWindowFlags.RDW_FRAME ) );
      }
    }
    #endregion DockedComponents Property
    #region AllowDropDown

    [
    Category( "DropDown" ),
    Description("Indicates if the dropdown can be shown.")
    ]
    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/propety[@name="AllowDropDown"]/docs/*'/>
    public bool AllowDropDown
    {
      get
      {
        object val;

        // A null result means nothing is stored, so the virtual default applies.
        val = GetPropertyValue( AllowDropDownPropertyKey );

        if (val != null)
          return (bool)val;

        return this.DefaultAllowDropDown;
      }
      set
      {
        // When nothing is stored, GetPropertyValue yields null and value.Equals(null) is false, so
        // the first explicit assignment is never skipped here.
        if (value.Equals(GetPropertyValue(AllowDropDownPropertyKey)))
          return;

        // Assigning the default removes the stored entry instead of storing it, so
        // ShouldSerializeAllowDropDown turns false and the value follows any override of
        // DefaultAllowDropDown. With the default of true: setting false stores false, closes the
        // dropdown and raises the event; setting true afterwards goes through Reset, which removes
        // the entry and raises the event again.
        if (value.Equals(this.DefaultAllowDropDown))
        {
          ResetAllowDropDown();
          return;
        }

        Properties[AllowDropDownPropertyKey] = value;

        // Closing never throws, because the DroppedDown setter only validates when opening.
        if (value == false)
          this.DroppedDown = false;

        OnAllowDropDownChanged(EventArgs.Empty);
      }
    }

    protected virtual bool DefaultAllowDropDown
    {
      get
      {
        return true;
      }
    }

    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/method[@name="ResetAllowDropDown"]/docs/*'/>
    public void ResetAllowDropDown()
    {
      // Only a stored value counts as a change, so resetting an already-default property raises no
      // event. If a subclass makes the default false, an open dropdown is closed.
      if (IsPropertyDefined(AllowDropDownPropertyKey))
      {
        this.RemovePropertyValue(AllowDropDownPropertyKey);

        if (this.DefaultAllowDropDown == false)
          this.DroppedDown = false;

        OnAllowDropDownChanged(EventArgs.Empty);
      }
    }

    /// <summary>
    /// The designer finds private ShouldSerialize methods by naming convention and uses them to
    /// decide whether to write the property.
    /// </summary>
    private bool ShouldSerializeAllowDropDown()
    {
      return IsPropertyDefined(AllowDropDownPropertyKey);
    }
    #endregion AllowDropDown
    #region AllowDropDownChanged

    [
    Category( "Property Changed" ),
    Description("Raised when the value of the AllowDropDown property is changed.")
    ]
    public event EventHandler AllowDropDownChanged
    {
      add
      {
        // Handlers live in the inherited Events list under the key and are invoked by RaiseEvent
        // with the same key.
        this.Events.AddHandler(AllowDropDownChangedEventKey, value);
      }
      remove
      {
        this.Events.RemoveHandler(AllowDropDownChangedEventKey, value);
      }
    }

    /// <include file='Xceed.UI.doc.xml' path='doc/EventBase/method[@name="OnEventChanged"]/docs/*'/>
    protected virtual void OnAllowDropDownChanged( EventArgs e )
    {
      this.RaiseEvent( AllowDropDownChangedEventKey, e );
    }

    #endregion AllowDropDownChanged
    #region DropDownGripLocation

    [
    Browsable( false ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )
    ]
    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/propety[@name="DropDownGripLocation"]/docs/*'/>
    public Xceed.UI.GripLocation DropDownGripLocation
    {
      get
      {
        // There is no container until a dropdown control exists, so no grip is reported.
        if( m_dropDownContainer == null )
          return GripLocation.None;

        return m_dropDownContainer.GripLocation;
      }
    }

    #endregion DropDownGripLocation
    #region DropDownResizable
    private bool ShouldSerializeDropDownResizable()
    {
      return IsPropertyDefined(StaticPropertyKeys.DropDownResizableKey);
    }

    protected virtual bool DefaultDropDownResizable
    {
      get
      {
        return true;
      }
    }

    [
    Category( "DropDown" ),
    Description("Indicates if the DropDownControl is resizable.")
    ]
    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/propety[@name="DropDownResizable"]/docs/*'/>
    public bool DropDownResizable
    {
      /// <include file='Xceed.UI.doc.xml' path='doc/ShadowColorProperty/propety[@name="get"]/docs/*'/>
      get /* <snippet3108> */
      {
        // The stored value is unboxed directly, so the only thing ever stored under this key is a
        // bool, written by the setter.
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey ) )
          return (bool)Properties[StaticPropertyKeys.DropDownResizableKey];

        return this.DefaultDropDownResizable;
      }

      /// <include file='Xceed.UI.doc.xml' path='doc/ShadowColorProperty/propety[@name="set"]/docs/*'/>
      set /* <snippet3109> */
      {
        // Same pattern as AllowDropDown: unchanged values are ignored, the default clears the
        // entry, and any other value is stored and then announced.
        if (value.Equals(GetPropertyValue(StaticPropertyKeys.DropDownResizableKey)))
          return;

        if (value == this.DefaultDropDownResizable)
        {
          ResetDropDownResizable();
          return;
        }

        Properties[StaticPropertyKeys.DropDownResizableKey] = value;

        OnDropDownResizableChanged(EventArgs.Empty);
      }
    }

    #endregion DropDownResizable
    #region DropDownResizableChanged

    [
    Category( "Property Changed" ),
    Description("Raised when the value of the DropDownResizable property is changed.")
    ]

    // <Snippet3110>
    public event EventHandler DropDownResizableChanged
    {
      add
      {
        // <snippet3110>
        this.Events.AddHandler(StaticPropertyKeys.DropDownResizableChangedEventKey, value);
        // </Snippet3110>
        // </snippet3110>
      }
      remove
      {
        this.Events.RemoveHandler(StaticPropertyKeys.DropDownResizableChangedEventKey, value);
      }
    }

    /// <include file='Xceed.UI.doc.xml' path='doc/EventBase/method[@name="OnEventChanged"]/docs/*'/>
    protected virtual void OnDropDownResizableChanged( EventArgs e )
    {
      // <snippet3130>
      this.RaiseEvent( StaticPropertyKeys.DropDownResizableChangedEventKey, e );
      // </snippet3130>
    }

    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/method[@name="ResetDropDownResizable"]/docs/*'/>
    public void ResetDropDownResizable()
    {
      // Raises the change event only when a stored value was actually removed.
      if (IsPropertyDefined(StaticPropertyKeys.DropDownResizableKey))
      {
        this.RemovePropertyValue(StaticPropertyKeys.DropDownResizableKey);

        OnDropDownResizableChanged(EventArgs.Empty);
      }
    }
    #endregion DropDownResizableChanged
    #region DropDownControl

    [
    Category( "DropDown" ),
    Description("The control displayed in the panel's dropdown area when the DroppedDown property is set to true."),
    DefaultValue( null )
    ]
    public System.Windows.Forms.Control DropDownControl
    {
      get
      {
        // The container is created lazily. On first read, CreateDefaultDropDownControl is
        // consulted; this class returns null, so no container is made and null is returned. A
        // subclass factory's control becomes the installed default, and the container is sized to
        // that control and given the current DropDownAllowFocus. Any read of this property can
        // therefore create the container, including reads from DroppedDown and DropDownSize.
        if( m_dropDownContainer == null )
        {
          Control control = this.CreateDefaultDropDownControl();

          if( control != null )
          {
            m_dropDownContainer =
              new DropDownContainer( this,
              control.Size,
              this.DropDownAllowFocus );
            m_dropDownContainer.SetDropDownControlToDefault( control );
          }

          return control;
        }

        return m_dropDownContainer.DropDownControl;
      }
      set
      {
        // This comparison uses the getter, which may first build the default container. Assigning
        // the same reference raises no event.
        if( value == this.DropDownControl )
          return;

        this.SetDropDownControlCore( value );

        OnDropDownControlChanged(EventArgs.Empty);
      }
    }

    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/method[@name="SetDropDownControlCore"]/docs/*'/>
    protected virtual void SetDropDownControlCore( Control control )
    {
      // Through the DropDownControl setter, a null value never arrives here without a container:
      // the getter returns null first and the equality check exits. A direct call with null before
      // any container exists would fail on control.Size.
      if( m_dropDownContainer == null )
        m_dropDownContainer = new DropDownContainer( this, control.Size, this.DropDownAllowFocus );

      m_dropDownContainer.DropDownControl = control;
    }

    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/method[@name="CreateDefaultDropDownControl"]/docs/*'/>
    protected virtual Control CreateDefaultDropDownControl()
    {
      // The base panel has no default dropdown control. Overrides that return a control make the
      // DropDownControl getter create the container on first read.
      return null;
    }
    #endregion DropDownControl
    #region DropDownControlChanged

    [
    Category( "Property Changed" ),
    Description("Raised when the value of the DropDownControl property is changed.")
    ]
    public event EventHandler DropDownControlChanged
    {
      add
      {
        this.Events.AddHandler(StaticPropertyKeys.DropDownControlChangedEventKey, value);
      }
      remove
      {
        this.Events.RemoveHandler(StaticPropertyKeys.DropDownControlChangedEventKey, value);
      }
    }

    /// <include file='Xceed.UI.doc.xml' path='doc/EventBase/method[@name="OnEventChanged"]/docs/*'/>
    protected virtual void OnDropDownControlChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownControlChangedEventKey, e );
    }

    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/method[@name="ResetDropDownControl"]/docs/*'/>
    public void ResetDropDownControl()
    {
      // Does nothing until a container exists. Otherwise it calls the factory again, installs the
      // result as the default control, and raises the change event even when the control is
      // effectively unchanged.
      if( m_dropDownContainer == null )
        return;

      Control control = this.CreateDefaultDropDownControl();
      m_dropDownContainer.SetDropDownControlToDefault( control );

      OnDropDownControlChanged(EventArgs.Empty);
    }

    #endregion DropDownControlChanged
    #region DroppedDown

    [
    Browsable( false ),
    DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ),
    DefaultValue( false )
    ]
    public bool DroppedDown
    {
      get
      {
        // Without a container there is nothing to show, so the panel counts as closed.
        if( m_dropDownContainer == null )
          return false;

        return m_dropDownContainer.Visible;
      }
      set
      {
        // The checks run only when opening and only before the unchanged test, so setting true
        // while already open still throws if any condition now fails.
        if( value == true )
        {
          if( this.AllowDropDown == false )
            throw new InvalidOperationException( "An attempt was made to open the DropDownControl while the AllowDropDown property is set to false." );

          if( ( this.Visible == false ) || ( this.Enabled == false ) )
            throw new InvalidOperationException( "An attempt was made to drop-down a control while it is invisible or disabled." );

          // Reading DropDownControl here also guarantees the container exists when a control
          // exists, which the Show call below depends on.
          if( this.DropDownControl == null )
            throw new InvalidOperationException( "An attempt was made to drop-down a control that does not exist." );

          // FindForm walks up the parent chain, so a panel that is not yet placed on a form cannot
          // open its dropdown.
          if( this.FindForm() == null )
            throw new InvalidOperationException( "Cannot drop-down an invisible control or a control that is not on a form." );
        }

        // Opening an open dropdown, or closing a closed one, raises no events.
        if (value == this.DroppedDown)
          return;

        if( value == true )
        {
          // Handlers may set Cancel to true. The dropdown then stays closed and DroppedDownChanged
          // is not raised.
          CancelEventArgs e = new CancelEventArgs( false );
          OnDropDownOpening( e );

          if( e.Cancel == true )
            return;

          m_dropDownContainer.Show();
        }
        else
        {
          // This branch is reached only when DroppedDown was true, which requires a container, so
          // m_dropDownContainer is not null here.
          m_dropDownContainer.Hide();
        }

        // Raised after the container has been shown or hidden, and only for a real change that was
        // not canceled.
        OnDroppedDownChanged( EventArgs.Empty );
      }
    }

    protected override void OnVisibleChanged( EventArgs e )
    {
      // Opening requires Visible, so hiding the panel also closes its dropdown before the base
      // raises VisibleChanged.
      if( ( this.Visible == false ) && (this.DroppedDown == true ) )
        this.DroppedDown = false;

      base.OnVisibleChanged( e );
    }

    protected override void OnEnabledChanged( EventArgs e )
    {
      // Closes the dropdown on any Enabled change, in either direction.
      if( this.DroppedDown == true )
        this.DroppedDown = false;

      base.OnEnabledChanged( e );
    }

    protected override void OnLostFocus( EventArgs e )
    {
      // Repaints the client area so anything drawn for the focused state is redrawn when focus
      // leaves.
      this.Invalidate();
      base.OnLostFocus( e );
    }
    #endregion DroppedDown
    #region DroppedDownChanged

    [
    Category( "Property Changed" ),
    Description("Raised when the value of the DroppedDown property is changed.")
    ]
    public event EventHandler DroppedDownChanged
    {
      add
      {
        this.Events.AddHandler(StaticPropertyKeys.DroppedDownChangedEventKey, value);
      }
      remove
      {
        this.Events.RemoveHandler(StaticPropertyKeys.DroppedDownChangedEventKey, value);
      }
    }

    #endregion DroppedDownChanged
    #region DropDownOpening

    [
    Description("Raised when the DropDownControl associated with the panel is opening."),
    Category("Behavior")
    ]
    public event CancelEventHandler DropDownOpening
    {
      add
      {
        this.Events.AddHandler(StaticPropertyKeys.DropDownOpeningEventKey, value);
      }
      remove
      {
        this.Events.RemoveHandler(StaticPropertyKeys.DropDownOpeningEventKey, value);
      }
    }

    #endregion DropDownOpening

    #region DropDownOpening
    /// <include file='Xceed.UI.doc.xml' path='doc/EventBase/method[@name="OnEventChanged"]/docs/*'/>
    protected virtual void OnDroppedDownChanged( EventArgs e )
    {
      // Raised from the DroppedDown setter after each real open or close.
      this.RaiseEvent( StaticPropertyKeys.DroppedDownChangedEventKey, e );
    }

    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/method[@name="OnDropDownOpening"]/docs/*'/>
    protected virtual void OnDropDownOpening( CancelEventArgs e )
    {
      // Handlers receive the same CancelEventArgs that the DroppedDown setter checks afterwards.
      this.RaiseEvent( StaticPropertyKeys.DropDownOpeningEventKey, e );
    }

    #endregion DropDownOpening
    #region DropDownDirection
    /// <summary>
    /// Compares values instead of checking for a stored entry; the two agree because the setter
    /// never stores the default.
    /// </summary>
    private bool ShouldSerializeDropDownDirection()
    {
      return ( this.DropDownDirection != this.DefaultDropDownDirection );
    }

    protected virtual DropDownDirection DefaultDropDownDirection
    {
      get
      {
        return DropDownDirection.Automatic;
      }
    }

    [
    Category( "DropDown" ),
    Description("The direction in which the panel's dropdown will open.")
    ]
    public DropDownDirection DropDownDirection
    {
      get
      {
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownDirectionKey ) )
          return ( DropDownDirection )Properties[ StaticPropertyKeys.DropDownDirectionKey ];

        return this.DefaultDropDownDirection;
      }
      set
      {
        // Unchanged values are ignored, the default clears the entry, and any other value is
        // stored and announced.
        if( value.Equals( GetPropertyValue( StaticPropertyKeys.DropDownDirectionKey ) ) )
          return;

        if( value == this.DefaultDropDownDirection )
        {
          this.ResetDropDownDirection();
          return;
        }

        Properties[ StaticPropertyKeys.DropDownDirectionKey ] = value;

        OnDropDownDirectionChanged( EventArgs.Empty );
      }
    }

    #endregion DropDownDirection
    #region DropDownDirectionChanged

    [
    Category( "Property Changed" ),
    Description("Raised when the value of the DropDownDirection property is changed.")
    ]
    public event EventHandler DropDownDirectionChanged
    {
      add
      {
        this.Events.AddHandler(StaticPropertyKeys.DropDownDirectionChangedEventKey, value);
      }
      remove
      {
        this.Events.RemoveHandler(StaticPropertyKeys.DropDownDirectionChangedEventKey, value);
      }
    }

    /// <include file='Xceed.UI.doc.xml' path='doc/EventBase/method[@name="OnEventChanged"]/docs/*'/>
    protected virtual void OnDropDownDirectionChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownDirectionChangedEventKey, e );
    }

    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/method[@name="ResetDropDownDirection"]/docs/*'/>
    public void ResetDropDownDirection()
    {
      // Raises the change event only when a stored direction was actually removed.
      if (this.IsPropertyDefined(StaticPropertyKeys.DropDownDirectionKey))
      {
        this.RemovePropertyValue(StaticPropertyKeys.DropDownDirectionKey);
        this.OnDropDownDirectionChanged(EventArgs.Empty);
      }
    }

    #endregion DropDownDirectionChanged
    #region DropDownSize

    /// <summary>
    /// Because of this, DropDownSize never appears in generated designer code.
    /// </summary>
    private bool ShouldSerializeDropDownSize()
    {
      // Allways return false when using the designer or when scripting and controls are created
      // from deserialization, the dropdownsize must be sized to same size as add into its dropdowncontrol.     
      return false;
    }

    [
    Category( "DropDown" ),
    Description("The size of the dropdown.")
    ]
    public Size DropDownSize
    {
      get
      {
        // Reading DropDownControl may create the default container as a side effect.
        if (this.DropDownControl != null)
        {
          Size dropDownSize = DropDownControl.Size;

          // The reported size is the control's size plus 2 on each axis. A 100x50 control reports
          // 102x52.
          dropDownSize.Height += 2;
          dropDownSize.Width += 2;

          return dropDownSize;
        }

        return Size.Empty;
      }
      set
      {
        // Reading DropDownControl ensures the container exists whenever a control exists, so the
        // assignment to m_dropDownContainer.Size below has a target.
        Control control = this.DropDownControl;

        if (control == null)
          throw new InvalidOperationException("Cannot set a dropdown size when there are no associated dropdown control to resize.");

        ISupportIntegralResizing iisir = control as ISupportIntegralResizing;

        // Controls that size in whole rows or columns may adjust the requested size, and 2 is then
        // added back. For example, if GetPreferredHeight(120) returned 112, the height becomes
        // 114. The (int) cast truncates any fraction.
        if (iisir != null)
        {
          if (iisir.IntegralHeight)
            value.Height = (int)(iisir.GetPreferredHeight(value.Height)) + 2;

          if (iisir.IntegralWidth)
            value.Width = (int)(iisir.GetPreferredWidth(value.Width)) + 2;
        }

        // For a control without integral sizing, the value reaches the container unchanged, with
        // no 2 added.
        m_dropDownContainer.Size = value;
      }
    }

    public void ResetDropDownMinSize()
    {
      // Raises the change event only when a stored minimum was actually removed.
      if (this.IsPropertyDefined(StaticPropertyKeys.DropDownMinSizeKey))
      {
        this.RemovePropertyValue(StaticPropertyKeys.DropDownMinSizeKey);
        OnDropDownMinSizeChanged(System.EventArgs.Empty);
      }
    }

    #endregion DropDownSize

    #region DropDownMinSizeChanged

    [
    Category( "Property Changed" ),
    Description("Raised when the value of the DropDownMinSize property is changed.")
    ]
    public event EventHandler DropDownMinSizeChanged
    {
      add
      {
        this.Events.AddHandler(StaticPropertyKeys.DropDownMinSizeChangedEventKey, value);
      }
      remove
      {
        this.Events.RemoveHandler(StaticPropertyKeys.DropDownMinSizeChangedEventKey, value);
      }
    }

    /// <include file='Xceed.UI.doc.xml' path='doc/EventBase/method[@name="OnEventChanged"]/docs/*'/>
    protected virtual void OnDropDownMinSizeChanged(System.EventArgs e)
    {
      RaiseEvent(StaticPropertyKeys.DropDownMinSizeChangedEventKey, e);
    }

    /// <summary>
    /// A zero minimum on both axes is the unset state; ShouldSerializeDropDownMinSize compares
    /// against it.
    /// </summary>
    protected virtual System.Drawing.Size DefaultDropDownMinSize
    {
      get
      {
        return new Size(0, 0);
      }
    }

    #endregion DropDownMinSizeChanged
    #region DropDownMinSize

    private bool ShouldSerializeDropDownMinSize()
    {
      return (this.DropDownMinSize != this.DefaultDropDownMinSize);
    }

    [
    Category( "DropDown" ),
    Description("The minimum size of the DropDownControl can have when it is resized.")
    ]
    public Size DropDownMinSize
    {
      get
      {
        object val = GetPropertyValue(StaticPropertyKeys.DropDownMinSizeKey);

        if (val != null)
          return (System.Drawing.Size)val;

        return this.DefaultDropDownMinSize;
      }
      set
      {
        // Unlike the other setters, the default test comes before the equality test. Assigning the
        // default when nothing is stored calls Reset, which finds no entry and raises nothing.
        if (value.Equals(this.DefaultDropDownMinSize))
        {
          this.ResetDropDownMinSize();
          return;
        }

        object val = GetPropertyValue(StaticPropertyKeys.DropDownMinSizeKey);

        // A stored Size is boxed, so Equals compares the width and height values, not references.
        if (value.Equals(val))
          return;

        Properties[StaticPropertyKeys.DropDownMinSizeKey] = value;
        OnDropDownMinSizeChanged(System.EventArgs.Empty);
      }
    }
    #endregion DropDownMinSize
    #region DropDownMaxSizeChanged

    /// <summary>
    /// Raises the change event only when a stored maximum was actually removed.
    /// </summary>
    public void ResetDropDownMaxSize()
    {
      if (this.IsPropertyDefined(StaticPropertyKeys.DropDownMaxSizeKey))
      {
        this.RemovePropertyValue(StaticPropertyKeys.DropDownMaxSizeKey);
        OnDropDownMaxSizeChanged(System.EventArgs.Empty);
      }
    }

    [
    Category( "Property Changed" ),
    Description("Raised when the value of the DropDownMaxSize property is changed.")
    ]
    public event EventHandler DropDownMaxSizeChanged
    {
      add
      {
        this.Events.AddHandler(StaticPropertyKeys.DropDownMaxSizeChangedEventKey, value);
      }
      remove
      {
        this.Events.RemoveHandler(StaticPropertyKeys.DropDownMaxSizeChangedEventKey, value);
      }
    }

    /// <include file='Xceed.UI.doc.xml' path='doc/EventBase/method[@name="OnEventChanged"]/docs/*'/>
    protected virtual void OnDropDownMaxSizeChanged(System.EventArgs e)
    {
      RaiseEvent(StaticPropertyKeys.DropDownMaxSizeChangedEventKey, e);
    }

    protected virtual System.Drawing.Size DefaultDropDownMaxSize
    {
      get
      {
        // ShouldSerializeDropDownMaxSize compares against this value, so only a changed maximum is
        // written by the designer.
        return new Size(0x7fff, 0x7fff);
      }
    }

    #endregion DropDownMaxSizeChanged
    #region DropDownMaxSize

    private bool ShouldSerializeDropDownMaxSize()
    {
      return (this.DropDownMaxSize != this.DefaultDropDownMaxSize);
    }

    [
    Category( "DropDown" ),
    Description("The maximum size of the DropDownControl can have when it is resized.")
    ]
    public Size DropDownMaxSize
    {
      get
      {
        object val = GetPropertyValue(StaticPropertyKeys.DropDownMaxSizeKey);

        if (val != null)
          return (System.Drawing.Size)val;

        return this.DefaultDropDownMaxSize;
      }
      set
      {
        // Same order as DropDownMinSize: the default check resets first, and only then are
        // unchanged values skipped.
        if (value.Equals(this.DefaultDropDownMaxSize))
        {
          this.ResetDropDownMaxSize();
          return;
        }

        object val = GetPropertyValue(StaticPropertyKeys.DropDownMaxSizeKey);

        if (value.Equals(val))
          return;

        Properties[StaticPropertyKeys.DropDownMaxSizeKey] = value;
        OnDropDownMaxSizeChanged(System.EventArgs.Empty);
      }
    }
    #endregion DropDownMaxSize

    #region DropDownAllowFocus
    /// <summary>
    /// The designer uses this method rather than the DefaultValue attribute on the property, so an
    /// explicitly stored false is not serialized only because it matches.
    /// </summary>
    private bool ShouldSerializeDropDownAllowFocus()
    {
      return IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey );
    }

    protected virtual bool DefaultDropDownAllowFocus
    {
      get
      {
        return false;
      }
    }

    [
    Category( "DropDown" ),
    Description("Indicates if the panel's DropDownControl can receive the focus."),
    DefaultValue( false )
    ]
    public bool DropDownAllowFocus
    {
      get
      {
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey ) )
          return ( bool )Properties[ StaticPropertyKeys.DropDownAllowFocusKey ];

        return this.DefaultDropDownAllowFocus;
      }
      set
      {
        // Unchanged values are ignored, the default clears the entry, and any other value is
        // stored and announced.
        if( value.Equals( GetPropertyValue( StaticPropertyKeys.DropDownAllowFocusKey ) ) )
          return;

        if( value == this.DefaultDropDownAllowFocus )
        {
          this.ResetDropDownAllowFocus();
          return;
        }

        Properties[ StaticPropertyKeys.DropDownAllowFocusKey ] = value;

        // An existing container is updated right away. A container created later receives the
        // current value through its constructor, so the two stay in step.
        if( this.m_dropDownContainer != null )
          this.m_dropDownContainer.AllowFocus = value;

        OnDropDownAllowFocusChanged( EventArgs.Empty );
      }
    }

    #endregion DropDownAllowFocus

    #region DropDownAllowFocusChanged

    [
    Category( "Property Changed" ),
    Description("Raised when the value of the DropDownAllowFocus property is changed.")
    ]
    public event EventHandler DropDownAllowFocusChanged
    {
      add
      {
        this.Events.AddHandler(StaticPropertyKeys.DropDownAllowFocusChangedEventKey, value);
      }
      remove
      {
        this.Events.RemoveHandler(StaticPropertyKeys.DropDownAllowFocusChangedEventKey, value);
      }
    }

    /// <include file='Xceed.UI.doc.xml' path='doc/EventBase/method[@name="OnEventChanged"]/docs/*'/>
    protected virtual void OnDropDownAllowFocusChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownAllowFocusChangedEventKey, e );
    }

    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/method[@name="ResetDropDownAllowFocus"]/docs/*'/>
    public void ResetDropDownAllowFocus()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownAllowFocusKey );

        // After removing the stored value, the container is set back to the default so it matches
        // what the getter now reports.
        if( this.m_dropDownContainer != null )
          this.m_dropDownContainer.AllowFocus = this.DefaultDropDownAllowFocus;

        OnDropDownAllowFocusChanged( EventArgs.Empty );
      }
    }

    #endregion DropDownAllowFocusChanged

    #region DropDownAnchor
    private bool ShouldSerializeDropDownAnchor()
    {
      return IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey );
    }

    protected virtual DropDownAnchor DefaultDropDownAnchor
    {
      get
      {
        // The default depends on RightToLeft: Right for Yes, and Left otherwise, including
        // Inherit.
        if( this.RightToLeft == RightToLeft.Yes )
          return Editors.DropDownAnchor.Right;

        return Editors.DropDownAnchor.Left;
      }
    }

    [
    Category( "DropDown" ),
    Description("The location of the DropDownControl's anchor.")
    ]
    public DropDownAnchor DropDownAnchor
    {
      get
      {
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey ) )
          return ( DropDownAnchor )Properties[ StaticPropertyKeys.DropDownAnchorKey ];

        return this.DefaultDropDownAnchor;
      }
      set
      {
        // This setter has no default check, so even a value equal to the default is stored. Once
        // assigned explicitly, the anchor stops following RightToLeft until ResetDropDownAnchor
        // removes it.
        if( value.Equals( GetPropertyValue( StaticPropertyKeys.DropDownAnchorKey ) ) )
          return;

        Properties[ StaticPropertyKeys.DropDownAnchorKey ] = value;

        OnDropDownAnchorChanged( EventArgs.Empty );
      }
    }

    #endregion DropDownAnchor

    #region DropDownAnchorChanged

    [
    Category( "Property Changed" ),
    Description("Raised when the value of the DropDownAnchor property is changed.")
    ]
    public event EventHandler DropDownAnchorChanged
    {
      add
      {
        this.Events.AddHandler(StaticPropertyKeys.DropDownAnchorChangedEventKey, value);
      }
      remove
      {
        this.Events.RemoveHandler(StaticPropertyKeys.DropDownAnchorChangedEventKey, value);
      }
    }

    /// <include file='Xceed.UI.doc.xml' path='doc/EventBase/method[@name="OnEventChanged"]/docs/*'/>
    protected virtual void OnDropDownAnchorChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownAnchorChangedEventKey, e );
    }

    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/method[@name="ResetDropDownAnchor"]/docs/*'/>
    public void ResetDropDownAnchor()
    {
      // Removing the entry brings back the RightToLeft-dependent default, and the change event is
      // raised.
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownAnchorKey );
        this.OnDropDownAnchorChanged( EventArgs.Empty );
      }
    }

    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/method[@name="OpenDropDown1"]/docs/*'/>
    public virtual void OpenDropDown()
    {
      // This repeats the first check of the DroppedDown setter; the visible, enabled, control and
      // form checks still come from that setter.
      if( this.AllowDropDown == false )
        throw new InvalidOperationException( "An attempt was made to open the DropDownControl while the AllowDropDown property is set to false." );

      this.DroppedDown = true;
    }

    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/method[@name="CloseDropDown1"]/docs/*'/>
    public virtual void CloseDropDown()
    {
      // Closing never throws and does nothing when the dropdown is already closed.
      this.DroppedDown = false;
    }
    #endregion DropDownAnchor
    #region BorderStyle

    /// <summary>
    /// Compares values rather than checking for a stored entry, because ResetBorderStyle stores the
    /// default explicitly.
    /// </summary>
    private bool ShouldSerializeBorderStyle()
    {
      return ( this.BorderStyle != this.DefaultBorderStyle );
    }

    protected virtual Xceed.Editors.EnhancedBorderStyle DefaultBorderStyle
    {
      get
      {
        return Xceed.Editors.EnhancedBorderStyle.None;
      }
    }

    public void ResetBorderStyle()
    {
      // Unlike the other Reset methods, this goes through the setter and stores the default value
      // rather than removing the entry.
      this.BorderStyle = this.DefaultBorderStyle;
    }

    [
    Category( "Appearance" ),
    Description("The border style of the panel.")
    ]
    public Xceed.Editors.EnhancedBorderStyle BorderStyle
    {
      get
      {
        // The border style has its own key declared in this class, not one from
        // StaticPropertyKeys.
        if( this.IsPropertyDefined( BorderStyleKey ) )
          return ( Xceed.Editors.EnhancedBorderStyle )this.GetPropertyValue( BorderStyleKey );

        return this.DefaultBorderStyle;
      }
      set
      {
        // Only a stored, equal value is skipped. The first assignment always stores the value and
        // refreshes, even when it equals the default.
        if( ( this.IsPropertyDefined( BorderStyleKey ) )
        && ( ( Xceed.Editors.EnhancedBorderStyle )this.GetPropertyValue( BorderStyleKey ) == value ) )
          return;

        this.Properties[ BorderStyleKey ] = value;

        // Order matters: the padding reset invalidates the frame, UpdateStyles reapplies
        // CreateParams to the live window, and only then do handlers see the change.
        UpdateDockedComponentsPosition();
        this.UpdateStyles();
        this.OnBorderStyleChanged( EventArgs.Empty );
      }
    }

    #endregion BorderStyle

    #region BorderStyleChanged

    [
    Category( "Property Changed" ),
    Description("Raised when the value of the BorderStyle property is changed.")
    ]
    public event EventHandler BorderStyleChanged
    {
      add
      {
        this.Events.AddHandler(BorderStyleChangedEventKey, value);
      }
      remove
      {
        this.Events.RemoveHandler(BorderStyleChangedEventKey, value);
      }
    }

    /// <summary>
    /// Lets other code in the assembly raise BorderStyleChanged without changing the stored value.
    /// </summary>
    internal void InvokeExternalOnBorderStyleChanged( EventArgs e )
    {
      this.OnBorderStyleChanged( e );
    }

    /// <include file='Xceed.UI.doc.xml' path='doc/EventBase/method[@name="OnEventChanged"]/docs/*'/>
    protected virtual void OnBorderStyleChanged( EventArgs e )
    {
      this.RaiseEvent( BorderStyleChangedEventKey, e );
    }

    #endregion BorderStyleChanged

    #endregion Properties

    // <Snippet142>
    #region Methods

    #region DefaultSize Property

    protected override System.Drawing.Size DefaultSize
    {
      get
      {
        // Used by WinForms for a new panel that has no explicit size.
        return ( new System.Drawing.Size( 40, 40 ) );
      }
    }
    #endregion DefaultSize Property

    #region ICloneable Members

    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/method[@name="Clone"]/docs/*'/>
    public virtual object Clone()
    {
      // This always creates a WinPanel, so subclasses need their own override to clone their own
      // type.
      return new WinPanel( this );
    }

    #endregion ICloneable  Members

    #region Dispose

    protected override void Dispose( bool disposing )
    {
      // Only on explicit disposal, not from a finalizer, is the dropdown closed, so the container
      // is not left shown for a panel that no longer exists.
      if( disposing )
      {
        this.DroppedDown = false;
      }

      base.Dispose( disposing );
    }

    #endregion Dispose

    #region ProcessDialogKey Override

    // <Snippet712>
    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/method[@name="ProcessDialogKey"]/docs/*'/>
    protected override bool ProcessDialogKey( System.Windows.Forms.Keys keyData )
    {
      // Escape is consumed only while the dropdown is open; otherwise normal dialog-key handling,
      // such as closing a form, runs.
      if( ( keyData == System.Windows.Forms.Keys.Escape ) && ( this.DroppedDown ) )
      {
        // Escape : Close the dropdown.
        this.DroppedDown = false;
        return true;
      }

      return base.ProcessDialogKey( keyData );
    }
    // </Snippet712>

    #endregion ProcessDialogKey Override

    #region OnUIStyleChanged Override

    // <Snippet143>
    protected override void OnUIStyleChanged( EventArgs e )
    {
      // Resets the padding, which invalidates the frame, before the base reacts to the new UI
      // style.
      UpdateDockedComponentsPosition();
      base.OnUIStyleChanged( e );
    }
    // </Snippet143>

    #endregion OnUIStyleChanged Override

    #region Border Methods

    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/method[@name="PaintBorders"]/docs/*'/>
    // <Snippet144>
    protected virtual void PaintBorders(
      System.Windows.Forms.PaintEventArgs e )
    {
      // Called by PaintBordersCore with a Graphics built on the window DC. The bounds therefore
      // cover the whole window, non-client area included, starting at 0,0. A window rect with left
      // 100 and right 250 gives a width of 150.
      Xceed.Utils.Win32.User32.RECT Rect;
      Rect = new Xceed.Utils.Win32.User32.RECT();

      if( Xceed.Utils.Win32.User32.GetWindowRect( this.Handle, out Rect ) == false )
        return;

      //correction Items 712
      System.Drawing.Rectangle bounds = new Rectangle( 0, 0, ( Rect.right - Rect.left ), ( Rect.bottom - Rect.top ) );

      int state = 0;

      // Only UIStyle with a theme whose Name lacks "Classic" is drawn here. Every other style
      // returns, leaving the native border from CreateParams in place.
      switch( this.BorderStyle )
      {
      //<snippet10011>
      case EnhancedBorderStyle.Fixed3D:
        return;
      case EnhancedBorderStyle.UIStyle:
        if( this.Theme.Name.IndexOf( "Classic" ) >= 0 )
          return;
        // State is a bit set; ThreeDimensional is added here, and Disabled may be added below.
        state |= TextBoxUIState.ThreeDimensional;
        break;
      case EnhancedBorderStyle.None:
      case EnhancedBorderStyle.FixedSingle:
        return;
      default:
        return;
      //</snippet10011>
      }

      //<snippet10012>
      if( this.Enabled == true )
      {
        this.Theme.PaintTextBoxBorders(
          e.Graphics, bounds,
          new TextBoxUIState( state ),
          this.ForeColor, this.BackColor, 1.0 );
      }
      else
      {
        // A disabled panel also gets the Disabled flag and is drawn on SystemColors.Control
        // instead of its own BackColor.
        state |= TextBoxUIState.Disabled;
        this.Theme.PaintTextBoxBorders(
          e.Graphics, bounds,
          new TextBoxUIState( state ),
          this.ForeColor, SystemColors.Control, 1.0 );
      }
      //</snippet10012>
    }
    // </Snippet144>

    // <Snippet719>
    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/method[@name="OnMouseMove"]/docs/*'/>
    protected override void OnMouseMove( MouseEventArgs e )
    {
      // The resizer is handled in client coordinates only when the panel sits directly inside a
      // ResizableFloatingWindow that has a grip.
      ResizableFloatingWindow parent = this.Parent as ResizableFloatingWindow;

      if( ( parent != null ) && ( parent.GripLocation != GripLocation.None ) )
      {
        // When both scrollbars show and the grip is at the reading-side bottom corner (BottomRight
        // left to right, BottomLeft right to left), the grip sits in the non-client scroll corner.
        // WM_NCHITTEST handles that case, so this client-side path is skipped.
        if( ( this.RightToLeft != RightToLeft.Yes )
          && ( !( this.HScroll && this.VScroll && ( parent.GripLocation == GripLocation.BottomRight ) ) ) )
        {
          if( parent.IsMouseOverResizer( e.X, e.Y, this.ClientRectangle ) )
          {
            // Diagonal grips choose a diagonal cursor: BottomRight and TopLeft resize along NW-SE,
            // and the other corners along NE-SW.
            if( ( parent.GripLocation == GripLocation.BottomRight ) || ( parent.GripLocation == GripLocation.TopLeft ) )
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
            // Away from the grip, the control's own Cursor is restored so a resize cursor does not
            // linger.
            System.Windows.Forms.Cursor.Current = this.Cursor;
          }
        }
        else if( ( this.RightToLeft == RightToLeft.Yes )
          && ( !( this.HScroll && this.VScroll && ( parent.GripLocation == GripLocation.BottomLeft ) ) ) )
        {
          if( parent.IsMouseOverResizer( e.X, e.Y, this.ClientRectangle ) )
          {
            if( ( parent.GripLocation == GripLocation.BottomRight ) || ( parent.GripLocation == GripLocation.TopLeft ) )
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
    // </Snippet719>

    /// <include file='Xceed.Editors.doc.xml' path='doc/WinPanel/method[@name="OnPaint1"]/docs/*'/>
    protected override void OnPaint( System.Windows.Forms.PaintEventArgs e )
    {
      // The base paints first so the grip is drawn on top. The condition below is the same
      // client-side grip test used by OnMouseMove.
      base.OnPaint( e );

      ResizableFloatingWindow parent = this.Parent as ResizableFloatingWindow;

      if( ( parent != null ) && ( parent.GripLocation != GripLocation.None ) )
      {
        if( ( ( this.RightToLeft != RightToLeft.Yes ) && ( !( this.HScroll && this.VScroll && ( parent.GripLocation == GripLocation.BottomRight ) ) ) )
          || ( ( this.RightToLeft == RightToLeft.Yes ) && ( !( this.HScroll && this.VScroll && ( parent.GripLocation == GripLocation.BottomLeft ) ) ) ) )
        {
          // The grip is placed from ClientRectangle, which matches where OnMouseMove and
          // WM_LBUTTONDOWN hit-test it.
          parent.PaintResizer( e.Graphics, this.BackColor, parent.CalculateResizerLocation( this.ClientRectangle ) );
        }
      }
    }

    #endregion Border Methods

    #region Text Property

    ///<summary>
    ///Overrides Control.Text.
    ///</summary>
    [
    Browsable( false ),
    EditorBrowsable( EditorBrowsableState.Never )
    ]
    public override string Text
    {
      // Text is kept only to hide it from the property grid and code completion; the value passes
      // straight through to the base.
      get
      {
        return base.Text;
      }
      set
      {
        base.Text = value;
      }
    }

    #endregion Text Property

    #region WndProc Override

    // <Snippet145>
    // <Snippet722>
    protected override void WndProc( ref Message mesg )
    {
      int msg = mesg.Msg;

      switch( msg )
      {
      // After scrolling, the whole client area is repainted so anything OnPaint draws at fixed
      // client positions, such as the grip, is redrawn there. Passing false leaves child controls
      // out of the invalidation.
      case Win32Constants.WM_HSCROLL:
        this.Invalidate( false );
        break;
      case Win32Constants.WM_VSCROLL:
        this.Invalidate( false );
        break;
      // The message is changed in place and then falls through to base.WndProc, so the base
      // computes the client area from the already-shrunk rectangle. With a padding of 2 on each
      // side, a rect of 0,0,100,50 becomes 2,2,98,48 before the base subtracts borders and
      // scrollbars.
      case Win32Constants.WM_NCCALCSIZE:

        // When wParam is zero, lParam points to a single RECT. Otherwise it points to
        // NCCALCSIZE_PARAMS, whose first rectangle is the one that becomes the client area.
        if( mesg.WParam == IntPtr.Zero )
        {
          Xceed.Utils.Win32.User32.RECT newRect = ( Xceed.Utils.Win32.User32.RECT )Marshal.PtrToStructure( mesg.LParam, typeof( Xceed.Utils.Win32.User32.RECT ) );
          newRect.right -= m_padding.Right;
          newRect.left += m_padding.Left;
          newRect.bottom -= m_padding.Bottom;
          newRect.top += m_padding.Top;
          // Passing false tells the marshaler not to free the old contents of the caller-owned
          // buffer before writing.
          Marshal.StructureToPtr( newRect, mesg.LParam, false );
        }
        else
        {
          NCCALCSIZE_PARAMS calcSize = ( NCCALCSIZE_PARAMS )Marshal.PtrToStructure( mesg.LParam, typeof( NCCALCSIZE_PARAMS ) );
          calcSize.rgrc0.right -= m_padding.Right;
          calcSize.rgrc0.left += m_padding.Left;
          calcSize.rgrc0.bottom -= m_padding.Bottom;
          calcSize.rgrc0.top += m_padding.Top;
          Marshal.StructureToPtr( calcSize, mesg.LParam, false );
        }

        break;
      // A click on the client-side grip is turned into a non-client button-down on the parent,
      // using the hit-test code the parent's helper wrote into m.Result. The parent's window then
      // handles it as a press on that edge or corner. Capture is released first so the panel does
      // not keep the mouse, and returning skips the panel's own click handling.
      case Win32Constants.WM_LBUTTONDOWN:
        // The parent ant the target of the message is resizable?
        {
          ResizableFloatingWindow parent = this.Parent as ResizableFloatingWindow;

          if( ( parent != null ) && ( parent.GripLocation != GripLocation.None ) )
          {
            // The copy gives the hit-test helper a separate Message whose Result can be written
            // without touching mesg.
            Message m = Message.Create( mesg.HWnd, mesg.Msg, mesg.WParam, mesg.LParam );

            if( ( this.RightToLeft != RightToLeft.Yes )
            &&!( this.HScroll && this.VScroll && ( parent.GripLocation == GripLocation.BottomRight ) ) )
            {
              if( parent.Resizer_WM_NCHITTEST( ref m, this.ClientRectangle ) )
              {
                this.Capture = false;

                if( ( parent.GripLocation == GripLocation.BottomRight ) || ( parent.GripLocation == GripLocation.TopLeft ) )
                {
                  System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.SizeNWSE;
                }
                else
                {
                  System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.SizeNESW;
                }

                Xceed.Utils.Win32.Messages.SendMessage( parent.Handle, Win32Constants.WM_NCLBUTTONDOWN, m.Result, IntPtr.Zero );
                mesg.Result = IntPtr.Zero;
                return;
              }
            }
            else  if( ( this.RightToLeft == RightToLeft.Yes )
            && !( this.HScroll && this.VScroll && ( parent.GripLocation == GripLocation.BottomLeft ) ) )
            {
              if( parent.Resizer_WM_NCHITTEST( ref m, this.ClientRectangle ) )
              {
                this.Capture = false;

                if( ( parent.GripLocation == GripLocation.BottomRight ) || ( parent.GripLocation == GripLocation.TopLeft ) )
                {
                  System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.SizeNWSE;
                }
                else
                {
                  System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.SizeNESW;
                }

                Xceed.Utils.Win32.Messages.SendMessage( parent.Handle, Win32Constants.WM_NCLBUTTONDOWN, m.Result, IntPtr.Zero );
                mesg.Result = IntPtr.Zero;
                return;
              }
            }
          }
          break;
        }
      // Traced case by case, the nested conditions come down to the non-client grip case. Left to
      // right, the outer test needs both scrollbars and BottomRight, and the inner test then
      // passes. Right to left, the outer test passes, and the inner test needs both scrollbars and
      // BottomLeft. A hit is again forwarded to the parent as WM_NCLBUTTONDOWN.
      case Win32Constants.WM_NCLBUTTONDOWN:

        // The parent ant the target of the message is resizable?
        {
          ResizableFloatingWindow parent = this.Parent as ResizableFloatingWindow;

          if( ( parent != null ) && ( parent.GripLocation != GripLocation.None ) )
          {
            Message m = Message.Create( mesg.HWnd, mesg.Msg, mesg.WParam, mesg.LParam );

            if( ( this.RightToLeft == RightToLeft.Yes )
              || ( this.HScroll && this.VScroll && ( parent.GripLocation == GripLocation.BottomRight ) ) )
            {
              if( ( this.RightToLeft != RightToLeft.Yes )
                || ( this.HScroll && this.VScroll && ( parent.GripLocation == GripLocation.BottomLeft ) ) )
              {
                if( parent.Resizer_WM_NCHITTEST( ref m, parent.Bounds ) )
                {
                  this.Capture = false;
                  Xceed.Utils.Win32.Messages.SendMessage( parent.Handle,
                    Win32Constants.WM_NCLBUTTONDOWN, m.Result, IntPtr.Zero );
                  mesg.Result = IntPtr.Zero;
                  return;
                }
              }
            }
          }
          break;
        }
      // Only when both scrollbars show and the grip is in the reading-side bottom corner does the
      // parent's helper hit-test the message itself. On a hit, mesg goes back as that helper left
      // it, and base is skipped.
      case Win32Constants.WM_NCHITTEST:
        {
          ResizableFloatingWindow parent = this.Parent as ResizableFloatingWindow;

          if( ( parent != null ) && ( parent.GripLocation != GripLocation.None ) )
          {
            if( this.HScroll && this.VScroll )
            {
              if( ( ( this.RightToLeft == RightToLeft.Yes ) && ( parent.GripLocation == GripLocation.BottomLeft ) )
                  || ( ( this.RightToLeft != RightToLeft.Yes ) && ( parent.GripLocation == GripLocation.BottomRight ) ) )
              {
                if( parent.Resizer_WM_NCHITTEST( ref mesg, parent.Bounds ) )
                {
                  return;
                }
              }
            }

          }
          break;
        }

      case Win32Constants.WM_NCPAINT:
        {
          // The base draws the standard frame first; PaintBordersCore then draws over it on the
          // whole-window DC.
          base.WndProc( ref mesg );
          HandleRef hwnd = new HandleRef( this, mesg.HWnd );
          // A DC from GetWindowDC must be given back with ReleaseDC. The finally block does that
          // even if painting throws.
          HandleRef hdc = new HandleRef( this, Xceed.Utils.Win32.User32.GetWindowDC( hwnd.Handle ) );
          HandleRef hRgn = new HandleRef( this, mesg.WParam );

          try
          {
            if( this.PaintBordersCore( hwnd.Handle,
              hdc.Handle, hRgn.Handle ) == true )
            {
              // A zero result is set only when PaintBordersCore reports that it drew something.
              mesg.Result = System.IntPtr.Zero;
            }
          }
          finally
          {
            if( hdc.Handle != IntPtr.Zero )
              Xceed.Utils.Win32.User32.ReleaseDC( hwnd.Handle, hdc.Handle );
          }

          // Returns here so the message is not passed to base.WndProc a second time at the end.
          return;
        }

      case Win32Constants.WM_PRINT:
        {
          // For WM_PRINT, wParam is a DC supplied by the caller, so it is drawn on but not
          // released here. Borders are added only when the PRF_NONCLIENT flag in lParam asks for
          // the non-client area.
          base.WndProc( ref mesg );

          if( ( ( int )( IntPtr )mesg.LParam & Win32Constants.PRF_NONCLIENT ) != 0 )
          {
            HandleRef hwnd = new HandleRef( this, mesg.HWnd );
            HandleRef hdc = new HandleRef( this, mesg.WParam );
            this.PaintBordersCore( hwnd.Handle, hdc.Handle, System.IntPtr.Zero );
          }
        }

        return;

      }

      // All other messages, and any handled case that ends with break, reach the default
      // processing here.
      base.WndProc( ref mesg );
    }
    // </Snippet722>

    #endregion WndProc Override
    #region Borders & Padding

    private void UpdateDockedComponentsPosition()
    {
      // Margins(0) sets every side to zero, and the Padding setter then invalidates the frame.
      this.Padding = new Margins(0);
    }

    /// <summary>
    /// Returns true only when it drew something: either the themed border (bClassicUIStyle, which
    /// is true for UIStyle with a theme whose Name lacks "Classic") or the grip in the scroll
    /// corner. It returns false for a zero DC, when neither case applies, or when GetWindowRect
    /// fails.
    /// </summary>
    private bool PaintBordersCore(
      IntPtr hWnd,
      IntPtr hdc,
      IntPtr hRgn )
    {
      if( hdc == IntPtr.Zero )
        return false;

      bool bClassicUIStyle = ( ( this.BorderStyle == EnhancedBorderStyle.UIStyle )
        && ( this.Theme.Name.IndexOf( "Classic" ) < 0 ) );

      if( bClassicUIStyle || ( this.VScroll && this.HScroll ) )
      {
        using( System.Drawing.Graphics graphics =
          System.Drawing.Graphics.FromHdc( hdc ) )
        {
          Xceed.Utils.Win32.User32.RECT windowRect;

          if( Xceed.Utils.Win32.User32.GetWindowRect( hWnd, out windowRect ) == false )
            return false;

          // The window rectangle is moved to the origin because the DC covers the whole window. A
          // window 150x80 wide gives 0,0,150,80.
          System.Drawing.Rectangle clipRectangle = new Rectangle( 0, 0,
            ( windowRect.right - windowRect.left ), ( windowRect.bottom - windowRect.top ) );

          // With a border width of 1, the inner region of that 150x80 window becomes 1,1,148,78.
          int borderSize = GetBorderWidth();

          // Calculate the innerregion

          System.Drawing.Rectangle innerRegion = Rectangle.Inflate( clipRectangle, -borderSize, -borderSize );

          if( bClassicUIStyle )
          {
            // Excluding the inner region limits PaintBorders to the border ring, so the client
            // area is not painted over. The clip is reset before the grip is drawn.
            graphics.SetClip( innerRegion, System.Drawing.Drawing2D.CombineMode.Exclude );
            this.PaintBorders( new System.Windows.Forms.PaintEventArgs( graphics, clipRectangle ) );
            graphics.ResetClip();
          }

          // With both scrollbars shown, the box where they meet is non-client, so a grip at the
          // reading-side bottom corner is painted here from innerRegion in window coordinates
          // instead of in OnPaint.
          if( this.HScroll && this.VScroll )
          {
            ResizableFloatingWindow parent = this.Parent as ResizableFloatingWindow;

            if( ( parent != null ) && ( parent.GripLocation != GripLocation.None ) )
            {
              if( ( ( this.RightToLeft == RightToLeft.Yes ) && ( parent.GripLocation == GripLocation.BottomLeft ) )
                  || ( ( this.RightToLeft != RightToLeft.Yes ) && ( parent.GripLocation == GripLocation.BottomRight ) ) )
              {
                parent.PaintResizer( graphics, this.BackColor, parent.CalculateResizerLocation( innerRegion ) );
              }
            }
          }

          return( true );
        }
      }

      return( false );
    }

    /// <summary>
    /// Mirrors CreateParams: the styles that get WS_BORDER return 1, the WS_EX_CLIENTEDGE styles
    /// return 2, and None returns 0.
    /// </summary>
    private int GetBorderWidth()
    {
      switch( this.BorderStyle )
      {
      case Xceed.Editors.EnhancedBorderStyle.None:
        return 0;

      case Xceed.Editors.EnhancedBorderStyle.FixedSingle:
        return 1;

      case Xceed.Editors.EnhancedBorderStyle.Fixed3D:
        return 2;

      case Xceed.Editors.EnhancedBorderStyle.UIStyle:
        // UIStyle follows the theme: a Name without "Classic" returns 1, like FixedSingle, and
        // otherwise 2, like Fixed3D.
        if( this.Theme.Name.IndexOf( "Classic" ) < 0 )
          return 1;

        return 2;

      default:
        return 0;
      }
    }
    #endregion Borders & Padding

    #endregion Methods
    // </Snippet142>

  }
}
// </Snippet140>
