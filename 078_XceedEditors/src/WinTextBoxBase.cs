/*
 * Implements an abstract container control that hosts an inner TextBoxArea as its editing surface
 * and passes text, fore color, focus, keystrokes and input-key checks to it. The container owns
 * the border style and text padding, which are kept in a property bag. CreateParams turns them
 * into window styles, and UpdateDockedComponentsPosition turns them into Padding on the inner box.
 * WndProc paints themed borders over the non-client frame and rewrites border mouse messages as
 * client messages. A custom control collection stops the inner box from being added twice or
 * removed, and mouse enter and leave on any child trigger a redraw so the hot border state stays
 * current.
 */
namespace Xceed.Editors
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Runtime.InteropServices;
  using System.Security.Permissions;
  using System.Windows.Forms;
  using System.Windows.Forms.VisualStyles;
  using Xceed.Utils.Win32;

  /// <summary>
  /// Subclasses supply the concrete editor, and CreateTextBoxArea is the hook for substituting a
  /// derived inner box.
  /// </summary>
  [ToolboxItem( false )]
  [Description( "Represents an extensible and themable textbox control for Windows Forms." )]
  [DesignerCategory( "Control" )]
  public abstract class WinTextBoxBase : WinButtonContainerControl, Xceed.UI.IKeyboardHandling
  {
    /// <summary>
    /// Public key used by the strong-name identity demands below, so only assemblies signed with
    /// the matching key can link to or inherit from the marked members.
    /// </summary>
    private const string StrongNamePublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2";

    /// <summary>
    /// Each object instance is an identity-only key for one entry in the event list or the property
    /// bag; lookups compare the references, not any value.
    /// </summary>
    private static readonly object BorderStyleChangedEventKey = new object();
    private static readonly object BorderStyleKey = new object();
    private static readonly object TextPaddingPropertyKey = new object();
    private static readonly object TextPaddingChangedEventKey = new object();

    /// <summary>
    /// True once BackColor has been given a non-empty color, even one equal to the default;
    /// ShouldSerializeBackColor returns it.
    /// </summary>
    private bool m_backColorIsSet = false;
    internal TextBoxArea m_textBoxArea;
    /// <summary>
    /// Set only by the callerType constructor; when it is true, both VerifyLicense overloads return
    /// without checking.
    /// </summary>
    private bool m_fullyUnlock;

    [DllImport( "Gdi32.dll", EntryPoint = "CreateRectRgn" )]
    private static extern IntPtr CreateRectRgn( int nLeftRect, int nTopRect, int nRightRect, int nBottomRect );

    [DllImport( "Gdi32.dll", EntryPoint = "CombineRgn" )]
    private static extern int CombineRgn( IntPtr hrgnDest, IntPtr hrgnSrc1, IntPtr hrgnSrc2, int fnCombineMode );

    #region Constructors, Initialize
    /// <summary>
    /// Marks the instance fully unlocked before the shared initialization runs; the link and
    /// inheritance demands limit this overload to code signed with StrongNamePublicKey.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = StrongNamePublicKey )]
    [StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = StrongNamePublicKey )]
    protected WinTextBoxBase( Type callerType )
    {
      m_fullyUnlock = true;
      this.DefaultInitialize();
    }

    protected WinTextBoxBase()
    {
      this.DefaultInitialize();
    }

    /// <summary>
    /// The ControlAdded and ControlRemoved handlers are attached before the inner box is created,
    /// so adding it in InitializeTextBoxArea already hooks its mouse events. Layout is suspended
    /// during setup and resumed with false, so no layout pass runs here.
    /// </summary>
    private void DefaultInitialize()
    {
      this.ControlAdded += new ControlEventHandler( this.control_ControlAdded );
      this.ControlRemoved += new ControlEventHandler( this.control_ControlRemoved );

      this.SuspendLayout();
      this.InitializeTextBoxArea();
      this.Initialize();

      // Writes base.BackColor directly and bypasses the override, so m_backColorIsSet stays false
      // and the default color is not serialized.
      base.BackColor = this.DefaultBackColor;
      // Matches DefaultSize, 216 by 20.
      this.Size = new Size( 216, 20 );
      // The container is not a tab stop itself; focus that reaches it is handed to the inner box
      // by the WM_SETFOCUS case in WndProc.
      this.TabStop = false;

      this.ResumeLayout( false );
    }

    /// <summary>
    /// If template holds no TextBoxArea, a fresh inner box is created. Otherwise the control at the
    /// same index in this instance's Controls is taken, and the as cast leaves m_textBoxArea null
    /// if that control is not a TextBoxArea.
    /// </summary>
    protected WinTextBoxBase( WinTextBoxBase template )
      : base( template )
    {
      this.Initialize();
      int textBoxIndex = template.Controls.IndexOf( template.m_textBoxArea );
      if( textBoxIndex < 0 )
        this.InitializeTextBoxArea();
      else
        m_textBoxArea = this.Controls[ textBoxIndex ] as TextBoxArea;
    }

    /// <summary>
    /// ResizeRedraw repaints on every resize so the borders follow the new size.
    /// </summary>
    private void Initialize()
    {
      this.SetStyle( ControlStyles.ResizeRedraw, true );
      this.SetStyle( ControlStyles.ContainerControl, true );
    }

    /// <summary>
    /// Mirrors control_ControlAdded: it detaches the four handlers from a child that is leaving, so
    /// that child no longer triggers redraws.
    /// </summary>
    private void control_ControlRemoved( object sender, ControlEventArgs e )
    {
      Control control = e.Control;

      control.ControlAdded -= new ControlEventHandler( this.control_ControlAdded );
      control.ControlRemoved -= new ControlEventHandler( this.control_ControlRemoved );
      control.MouseEnter -= new EventHandler( this.control_MouseEnter );
      control.MouseLeave -= new EventHandler( this.control_MouseLeave );
    }

    /// <summary>
    /// Also attaches itself to the new child's own ControlAdded and ControlRemoved events, so
    /// deeper descendants are tracked too. A mouse enter or leave anywhere in the tree then
    /// repaints the border, which keeps the Hot flag of UIState current.
    /// </summary>
    private void control_ControlAdded( object sender, ControlEventArgs e )
    {
      Control control = e.Control;

      control.ControlAdded += new ControlEventHandler( this.control_ControlAdded );
      control.ControlRemoved += new ControlEventHandler( this.control_ControlRemoved );
      control.MouseEnter += new EventHandler( this.control_MouseEnter );
      control.MouseLeave += new EventHandler( this.control_MouseLeave );
    }

    private void control_MouseLeave( object sender, EventArgs e )
    {
      this.InvalidateWindow();
    }

    private void control_MouseEnter( object sender, EventArgs e )
    {
      this.InvalidateWindow();
    }

    /// <summary>
    /// Factory hook; override it to return a derived TextBoxArea. It is called from
    /// InitializeTextBoxArea during construction, before a derived constructor body runs.
    /// </summary>
    protected virtual TextBoxArea CreateTextBoxArea()
    {
      return new TextBoxArea();
    }

    /// <summary>
    /// Padding is applied before the box is added to Controls, so it starts with the computed
    /// TextPadding. Controls.Add then goes through WinTextBoxControlCollection and raises
    /// ControlAdded.
    /// </summary>
    internal virtual void InitializeTextBoxArea()
    {
      m_textBoxArea = this.CreateTextBoxArea();

      this.UpdateDockedComponentsPosition();

      this.Controls.Add( m_textBoxArea );
    }
    #endregion

    #region Properties

    #region TextBoxArea Property

    [Description( "The TextBoxArea responsible for the text area of the WinTextBoxBase control." )]
    [Category( "Data" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [ReadOnly( true )]
    [TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
    public TextBoxArea TextBoxArea
    {
      get
      {
        return m_textBoxArea;
      }
    }

    #endregion

    #region AutoScroll Properties

    // We are hiding those properties, since they are not supported.
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public override bool AutoScroll
    {
      get
      {
        return base.AutoScroll;
      }
      set
      {
        base.AutoScroll = value;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public Point AutoScrollPosition
    {
      get
      {
        return base.AutoScrollPosition;
      }
      set
      {
        base.AutoScrollPosition = value;
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    public void SetAutoScrollMargin( int x, int y )
    {
      base.SetAutoScrollMargin( x, y );
    }


    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public Size AutoScrollMargin
    {
      get
      {
        return base.AutoScrollMargin;
      }
      set
      {
        base.AutoScrollMargin = value;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public Size AutoScrollMinSize
    {
      get
      {
        return base.AutoScrollMinSize;
      }
      set
      {
        base.AutoScrollMinSize = value;
      }
    }

    #endregion

    #region BackColor Properties

    protected virtual Color DefaultBackColor
    {
      get
      {
        return SystemColors.Window;
      }
    }

    public override Color BackColor
    {
      get
      {
        return base.BackColor;
      }
      // Color.Empty means reset: the flag is cleared and DefaultBackColor is applied. For any
      // other color, a value equal to one already set explicitly is ignored.
      set
      {
        if( value == Color.Empty )
        {
          m_backColorIsSet = false;
          base.BackColor = this.DefaultBackColor;
        }
        else
        {
          // When the new value equals the current one, the base setter raises no change event, so
          // the event is raised by hand below. For example, explicitly setting Window over the
          // default Window still marks the color as set and notifies listeners.
          bool valueHasChanged = !value.Equals( this.BackColor );

          if( !valueHasChanged && m_backColorIsSet )
            return;

          m_backColorIsSet = true;

          base.BackColor = value;

          if( !valueHasChanged )
            this.OnBackColorChanged( EventArgs.Empty );
        }

        // Runs for both branches and repaints the area behind the control, then reapplies the
        // window styles.
        this.InvalidateWindow();
      }
    }

    public override void ResetBackColor()
    {
      this.BackColor = Color.Empty;
    }

    /// <summary>
    /// Designer serialization hook found by its name: only an explicitly set BackColor is written.
    /// </summary>
    internal bool ShouldSerializeBackColor()
    {
      return m_backColorIsSet;
    }
    #endregion

    #region BackgroundImage Properties

    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public override Image BackgroundImage
    {
      get
      {
        return base.BackgroundImage;
      }
      set
      {
        // Setting is always rejected, while reading still returns the base value.
        throw new NotSupportedException( "Cannot set the background image on a " + this.GetType() + "." );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new event EventHandler BackgroundImageChanged
    {
      add
      {
        base.BackgroundImageChanged += value;
      }
      remove
      {
        base.BackgroundImageChanged -= value;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override void OnBackgroundImageChanged( EventArgs e )
    {
      base.OnBackgroundImageChanged( e );
    }
    #endregion

    #region BorderStyle Properties

    #region BorderStyle Property

    /// <summary>
    /// Used when BorderStyle has no stored value, and by ShouldSerializeBorderStyle and
    /// ResetBorderStyle.
    /// </summary>
    protected virtual EnhancedBorderStyle DefaultBorderStyle
    {
      get
      {
        return EnhancedBorderStyle.UIStyle;
      }
    }

    private bool ShouldSerializeBorderStyle()
    {
      return this.BorderStyle != this.DefaultBorderStyle;
    }

    public void ResetBorderStyle()
    {
      this.BorderStyle = this.DefaultBorderStyle;
    }

    [Description( "The border style of the textbox." )]
    [Category( "Appearance" )]
    public EnhancedBorderStyle BorderStyle
    {
      get
      {
        if( this.IsPropertyDefined( BorderStyleKey ) )
          return (EnhancedBorderStyle)this.GetPropertyValue( BorderStyleKey );

        return this.DefaultBorderStyle;
      }
      set
      {
        // The early exit applies only when a value is stored. Assigning the default while nothing
        // is stored still stores it and raises BorderStyleChanged.
        if( this.IsPropertyDefined( BorderStyleKey ) &&
          ( EnhancedBorderStyle )this.GetPropertyValue( BorderStyleKey ) == value )
          return;

        this.Properties[ BorderStyleKey ] = value;

        // UpdateStyles re-reads CreateParams, so the client-edge or border window style follows
        // the new BorderStyle.
        this.UpdateStyles();
        this.OnBorderStyleChanged( EventArgs.Empty );
      }
    }
    #endregion

    #region BorderStyleChanged Event

    [Description( "Raised when the value of the BorderStyle property is changed." )]
    [Category( "Property Changed" )]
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
    /// Lets other types in the assembly raise BorderStyleChanged through the overridable
    /// OnBorderStyleChanged.
    /// </summary>
    internal void InvokeExternalOnBorderStyleChanged( EventArgs e )
    {
      this.OnBorderStyleChanged( e );
    }

    protected virtual void OnBorderStyleChanged( EventArgs e )
    {
      this.RaiseEvent( BorderStyleChangedEventKey, e );
    }
    #endregion

    #endregion

    #region ContextMenu Property

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public override ContextMenu ContextMenu
    {
      get
      {
        return base.ContextMenu;
      }
      set
      {
        base.ContextMenu = value;
      }
    }

    #endregion

    #region ForeColor Properties

    public override Color ForeColor
    {
      get
      {
        // The color lives on the inner box; before the box exists, the getter returns Color.Empty
        // and the setter does nothing.
        if( m_textBoxArea == null )
          return Color.Empty;

        return m_textBoxArea.ForeColor;
      }
      set
      {
        if( m_textBoxArea == null )
          return;

        if( m_textBoxArea.ForeColor != value )
        {
          // base.ForeColor is kept in step with the inner box, and Invalidate(true) also repaints
          // the children.
          m_textBoxArea.ForeColor = value;
          base.ForeColor = value;

          this.OnForeColorChanged( EventArgs.Empty );
          this.Invalidate( true );
        }
      }
    }
    #endregion

    #region PreferredHeight Property
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public int PreferredHeight
    {
      get
      {
        // Delegates to the inner box, so the box must already exist.
        return m_textBoxArea.PreferredHeight;
      }
    }
    #endregion

    #region Text Properties

    protected override Size DefaultSize
    {
      get
      {
        return new Size( 216, 20 );
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    public new void ResetText()
    {
      base.ResetText();
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    [RefreshProperties( RefreshProperties.Repaint )]
    public override string Text
    {
      get
      {
        // Text is stored only in the inner box; before it exists, reads give an empty string and
        // writes are dropped.
        if( m_textBoxArea == null )
          return string.Empty;

        return m_textBoxArea.Text;
      }
      set
      {
        if( m_textBoxArea == null )
          return;

        m_textBoxArea.Text = value;
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new event EventHandler TextChanged
    {
      add
      {
        base.TextChanged += value;
      }
      remove
      {
        base.TextChanged -= value;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override void OnTextChanged( EventArgs e )
    {
      base.OnTextChanged( e );
    }

    /// <summary>
    /// Lets other types in the assembly raise the base TextChanged event.
    /// </summary>
    internal void InternalOnTextChanged( EventArgs e )
    {
      base.OnTextChanged( e );
    }
    #endregion

    #region TabStop Properties

    /// <summary>
    /// DefaultValue false matches the constructor's TabStop = false, so the designer omits the
    /// property unless it is changed.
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

    protected bool DefaultTabStop
    {
      get
      {
        return false;
      }
    }
    #endregion

    #region TextPadding Properties

    [Description( "The Text's padding." )]
    [Category( "Appearance" )]
    public Margins TextPadding
    {
      get
      {
        // When no padding is stored, the default is recomputed on every read from the current
        // BorderStyle and Theme, so unset padding follows border or theme changes.
        if( this.IsPropertyDefined( TextPaddingPropertyKey ) )
          return ( Margins )this.GetPropertyValue( TextPaddingPropertyKey );

        return this.DefaultTextPadding;
      }
      set
      {
        // Assigning the default clears any stored value instead of storing it. For example, with
        // FixedSingle, setting Margins(1) removes the entry, and ShouldSerializeTextPadding then
        // returns false.
        if( value == this.DefaultTextPadding )
        {
          this.ResetTextPadding();
          return;
        }

        if( this.IsPropertyDefined( TextPaddingPropertyKey ) &&
          ( Margins )this.GetPropertyValue( TextPaddingPropertyKey ) == value )
          return;

        this.Properties[ TextPaddingPropertyKey ] = value;

        // The inner box's padding is updated before TextPaddingChanged fires, so handlers see the
        // new layout.
        this.UpdateDockedComponentsPosition();
        this.OnTextPaddingChanged( EventArgs.Empty );
      }
    }

    protected virtual Margins DefaultTextPadding
    {
      get
      {
        return WinTextBoxBase.GetDefaultTextPadding( this.BorderStyle, this.Theme );
      }
    }

    public void ResetTextPadding()
    {
      // Acts, and raises the event, only when a value was stored.
      if( this.IsPropertyDefined( TextPaddingPropertyKey ) )
      {
        this.RemovePropertyValue( TextPaddingPropertyKey );
        this.UpdateDockedComponentsPosition();
        this.OnTextPaddingChanged( EventArgs.Empty );
      }
    }

    internal bool ShouldSerializeTextPadding()
    {
      return this.IsPropertyDefined( TextPaddingPropertyKey );
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the TextPadding property is changed." )]
    public event EventHandler TextPaddingChanged
    {
      add
      {
        this.Events.AddHandler( TextPaddingChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( TextPaddingChangedEventKey, value );
      }
    }

    protected virtual void OnTextPaddingChanged( EventArgs e )
    {
      this.RaiseEvent( TextPaddingChangedEventKey, EventArgs.Empty );
    }
    #endregion

    #endregion

    #region Methods

    internal void InvalidateWindow()
    {
      // Does nothing before the window handle exists. The display rectangle is converted to screen
      // and then to parent client coordinates so the parent redraws the area behind the control,
      // children included. UpdateStyles then reapplies the window styles from CreateParams.
      if( this.IsHandleCreated == false )
        return;

      if( this.Parent != null )
        this.Parent.Invalidate( this.Parent.RectangleToClient( this.RectangleToScreen( this.DisplayRectangle ) ), true );

      this.UpdateStyles();
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = StrongNamePublicKey )]
    public static Margins GetDefaultBorders( EnhancedBorderStyle borderStyle, Xceed.UI.Theme theme )
    {
      // Border thickness in pixels per side: Fixed3D gives 2, FixedSingle 1 and None 0. UIStyle
      // gives 2 when the theme name contains Classic and 1 otherwise, matching the client-edge or
      // single-border style chosen in CreateParams. Any other value gives Margins.Empty.
      switch( borderStyle )
      {
        case EnhancedBorderStyle.Fixed3D:
          return new Margins( 2 );
        case EnhancedBorderStyle.FixedSingle:
          return new Margins( 1 );
        case EnhancedBorderStyle.None:
          return new Margins( 0 );
        case EnhancedBorderStyle.UIStyle:
          if( theme.Name.IndexOf( "Classic" ) < 0 )
            return new Margins( 1 );
          else
            return new Margins( 2 );
      }
      return Margins.Empty;
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = StrongNamePublicKey )]
    public static Margins GetDefaultTextPadding( EnhancedBorderStyle borderStyle, Xceed.UI.Theme theme )
    {
      // For UIStyle the padding runs opposite to the border. A Classic theme name gives border 2
      // and padding 1, and any other name gives border 1 and padding 2, so both total 3 per side.
      // Fixed3D and FixedSingle give 1, None gives 0.
      switch( borderStyle )
      {
        case EnhancedBorderStyle.Fixed3D:
        case EnhancedBorderStyle.FixedSingle:
          return new Margins( 1 );
        case EnhancedBorderStyle.None:
          return new Margins( 0 );
        case EnhancedBorderStyle.UIStyle:
          if( theme.Name.IndexOf( "Classic" ) < 0 )
            return new Margins( 2 );
          else
            return new Margins( 1 );
      }

      return Margins.Empty;
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = StrongNamePublicKey )]
    public Margins GetBorders()
    {
      return WinTextBoxBase.GetDefaultBorders( this.BorderStyle, this.Theme );
    }

    /// <summary>
    /// Installs the collection that keeps the inner TextBoxArea from being re-added or removed.
    /// </summary>
    protected override Control.ControlCollection CreateControlsInstance()
    {
      return new WinTextBoxControlCollection( this );
    }

    protected override void OnStyleChanged( EventArgs e )
    {
      // Style changes, including those raised by UpdateStyles, recompute the inner box's padding
      // before the base handling runs.
      this.UpdateDockedComponentsPosition();

      base.OnStyleChanged( e );
    }

    protected override CreateParams CreateParams
    {
      get
      {
        CreateParams cp = base.CreateParams;

        // Both styles are cleared before one is set, so switching border kinds never leaves both
        // in place. Fixed3D and Classic UIStyle get the sunken client edge; FixedSingle and other
        // UIStyle themes get the thin border, over which PaintBordersCore draws the themed frame.
        // With None, neither branch runs and the base flags are returned untouched.
        if( this.BorderStyle == EnhancedBorderStyle.Fixed3D ||
            (this.BorderStyle == EnhancedBorderStyle.UIStyle && this.Theme.Name.IndexOf( "Classic" ) >= 0)
          )
        {
          cp.ExStyle &= ~( 0x00000200 );    //ClientEdge
          cp.Style &= ~( 0x00800000 );    //Border

          cp.ExStyle |= 0x00000200;        // ClientEdge
        }
        else if(
            this.BorderStyle == EnhancedBorderStyle.FixedSingle ||
            (this.BorderStyle == EnhancedBorderStyle.UIStyle && this.Theme.Name.IndexOf( "Classic" ) < 0)
          )
        {
          cp.ExStyle &= ~( 0x00000200 );	//ClientEdge
          cp.Style &= ~( 0x00800000 );	//Border

          cp.Style |= 0x00800000;    // Border
        }

        return cp;
      }
    }

    protected override void WndProc( ref Message mesg )
    {
      switch( mesg.Msg )
      {
        // The base handler draws the standard frame first, and the themed border is then painted
        // over it on a window DC. A zero Result is set only when PaintBordersCore drew something,
        // and the DC is released in finally even if painting throws.
        case 0x85:    //WM_NCPAINT
          {
            base.WndProc( ref mesg );

            HandleRef windowHandle = new HandleRef( this, mesg.HWnd );
            HandleRef windowDC = new HandleRef( this, User32.GetWindowDC( windowHandle.Handle ) );
            HandleRef regionBitmap = new HandleRef( this, mesg.WParam );

            try
            {
              if( this.PaintBordersCore( windowHandle.Handle, windowDC.Handle, regionBitmap.Handle ) )
                mesg.Result = IntPtr.Zero;
            }
            finally
            {
              if( windowDC.Handle != IntPtr.Zero )
                User32.ReleaseDC( windowHandle.Handle, windowDC.Handle );
            }
          }
          return;

        case 0x317:   //WM_PRINT
          {
            base.WndProc( ref mesg );

            // Bit 2 of lParam (PRF_NONCLIENT) asks for the non-client area too, so the border is
            // painted onto the DC that WM_PRINT carries in wParam.
            if( ( (long)mesg.LParam & 2 ) != 0 )
            {
              HandleRef windowHandle = new HandleRef( this, mesg.HWnd );
              HandleRef regionBitmap = new HandleRef( this, mesg.WParam );

              this.PaintBordersCore( windowHandle.Handle, regionBitmap.Handle, IntPtr.Zero );
            }
          }
          return;


        // WM_NCMOUSEMOVE: the control's cursor is shown over the border too, and the message then
        // goes to the base handler unchanged.
        case 0x00A0:
          Cursor.Current = this.Cursor;
          break;

        case 0x00A1:
        case 0x00A2:
        case 0x00A3:
        case 0x00A4:
        case 0x00A5:
        case 0x00A6:
        case 0x00A7:
        case 0x00A8:
        case 0x00A9:
          Cursor.Current = this.Cursor;
          // Window messages 0xA1 through 0xA9 are the non-client mouse messages. Adding 0x160 maps
          // each to its client-area counterpart, for example 0xA1 + 0x160 = 0x201. The base
          // handler then treats a click on the border like a click inside the control, so the
          // screen point and hit-test code become a client point and key-state flags.
          {
            // Screen coordinates are packed as signed 16-bit halves; the short casts keep negative
            // values on monitors left of or above the primary one. Example: lParam 0x00640032
            // gives screen point (50, 100), which PointToClient maps before the point is repacked.
            long packedPoint = (long)mesg.LParam;
            Point clientPoint = this.PointToClient( new Point( (short)( packedPoint & 0xFFFF ), (short)( ( packedPoint >> 16 ) & 0xFFFF ) ) );
            mesg.LParam = (IntPtr)( ( clientPoint.Y << 16 ) | ( clientPoint.X & 0xFFFF ) );
            // Non-client messages carry a hit-test code in wParam, while client mouse messages
            // expect key-state flags, so wParam is rebuilt from the current button and modifier
            // state.
            mesg.WParam = GetMouseKeyFlags();
          }
          mesg.Msg += 0x0160; // <-- WM_MOUSEMOVE, WM_LBUTTONDOWN, WM_LBUTTONUP, ...
          break;

        // Focus given to the container moves straight to the inner box, and the base handler is
        // skipped.
        case 0x0007: //WM_SETFOCUS
          m_textBoxArea.Select();
          mesg.Result = IntPtr.Zero;
          return;

        // Keystrokes that reach the container are sent synchronously to the inner box's window,
        // and focus moves there first if the container holds it. The inner box's return value
        // becomes this message's result.
        case 0x100: //WM_KEYDOWN
        case 0x101: //WM_KEYUP
        case 0x102: //WM_CHAR
        case 0x103: //WM_DEADCHAR
        case 0x107: //WM_SYSDEADCHAR
        case 0x109: //WM_UNICHAR
          if( this.Focused )
            m_textBoxArea.Focus();

          mesg.Result = (IntPtr)Messages.SendMessage( m_textBoxArea.Handle, (uint)mesg.Msg, mesg.WParam, mesg.LParam );
          return;

        case 0x0104: //WM_SYSKEYDOWN
        case 0x0105: //WM_SYSKEYUP
          // Only the wParam value 0x40020 falls through to base handling; every other system key
          // message is forwarded like an ordinary key.
          if( ( (int)(long)mesg.WParam ) != 0x40020 )
          {
            if( this.Focused )
              m_textBoxArea.Focus();

            mesg.Result = (IntPtr)Messages.SendMessage( m_textBoxArea.Handle, (uint)mesg.Msg, mesg.WParam, mesg.LParam );
            return;
          }
          break;
        case 0x106: //WM_SYSCHAR
          // The low 16 bits of wParam hold the character. Alt plus space goes to base handling,
          // and other system characters go to the inner box.
          if( ( ( ushort )( ( int )mesg.WParam ) ) != 0x20 )  //0x20 == space
          {
            if( this.Focused )
              m_textBoxArea.Focus();

            mesg.Result = (IntPtr)Messages.SendMessage( m_textBoxArea.Handle, (uint)mesg.Msg, mesg.WParam, mesg.LParam );
            return;
          }
          break;
      }

      base.WndProc( ref mesg );
    }

    /// <summary>
    /// Example: the left button held with Shift gives 0x0001 | 0x0004 = 0x0005.
    /// </summary>
    private static IntPtr GetMouseKeyFlags()
    {
      int flags = 0;
      MouseButtons buttons = Control.MouseButtons;
      Keys modifiers = Control.ModifierKeys;

      if( ( buttons & MouseButtons.Left ) != 0 ) flags |= 0x0001; //MK_LBUTTON
      if( ( buttons & MouseButtons.Right ) != 0 ) flags |= 0x0002; //MK_RBUTTON
      if( ( modifiers & Keys.Shift ) != 0 ) flags |= 0x0004; //MK_SHIFT
      if( ( modifiers & Keys.Control ) != 0 ) flags |= 0x0008; //MK_CONTROL
      if( ( buttons & MouseButtons.Middle ) != 0 ) flags |= 0x0010; //MK_MBUTTON
      if( ( buttons & MouseButtons.XButton1 ) != 0 ) flags |= 0x0020; //MK_XBUTTON1
      if( ( buttons & MouseButtons.XButton2 ) != 0 ) flags |= 0x0040; //MK_XBUTTON2

      return (IntPtr)flags;
    }

    /// <summary>
    /// Measures the whole window rather than the client area and draws from origin 0,0, matching
    /// window DC coordinates. Only UIStyle under a theme name without Classic is drawn. A Vista
    /// theme name first paints the parent background for the edit border part, and a disabled
    /// control passes SystemColors.Control as the back color.
    /// </summary>
    protected virtual void PaintBorders( PaintEventArgs e )
    {
      User32.RECT windowRect = new User32.RECT();
      if( User32.GetWindowRect( this.Handle, out windowRect ) == false )
        return;

      Rectangle windowBounds = new Rectangle( 0, 0, windowRect.right - windowRect.left, windowRect.bottom - windowRect.top );

      if( this.BorderStyle != EnhancedBorderStyle.UIStyle )
        return;

      if( this.Theme.Name.IndexOf( "Classic" ) >= 0 )
        return;

      if( this.Theme.Name.IndexOf( "Vista" ) >= 0 )
      {
        VisualStyleRenderer vsr = new VisualStyleRenderer( "EDIT", 6/*EP_EDITBORDER_NOSCROLL*/, 1 );
        vsr.DrawParentBackground( e.Graphics, windowBounds, this );
      }

      if( this.Enabled )
        this.Theme.PaintTextBoxBorders( e.Graphics, windowBounds, this.UIState, this.ForeColor, this.BackColor, 1 );
      else
        this.Theme.PaintTextBoxBorders( e.Graphics, windowBounds, this.UIState, this.ForeColor, SystemColors.Control, 1 );
    }

    protected override void OnGotFocus( EventArgs e )
    {
      // When the inner box has SelectOnFocus set, all its text is selected before the base raises
      // GotFocus.
      if( m_textBoxArea.SelectOnFocus )
        m_textBoxArea.SelectAll();

      base.OnGotFocus( e );
    }

    protected override bool IsInputChar( char charCode )
    {
      // Input-character and input-key decisions come from the inner box, so the container treats
      // the same keys as input; before the box exists, the base rules apply.
      if( m_textBoxArea == null )
        return base.IsInputChar( charCode );

      return ( (Xceed.UI.IKeyboardHandling)m_textBoxArea ).IsInputChar( charCode );
    }

    protected override bool IsInputKey( Keys keyData )
    {
      if( m_textBoxArea == null )
        return base.IsInputKey( keyData );

      return ( (Xceed.UI.IKeyboardHandling)m_textBoxArea ).IsInputKey( keyData );
    }
    #endregion

    /// <summary>
    /// Builds the flags passed to the theme painter. Fixed3D and UIStyle both map to Flat under a
    /// Classic theme name and to ThreeDimensional otherwise; FixedSingle is always Flat and None
    /// adds nothing. Example: an enabled, read-only, unfocused UIStyle box under another theme with
    /// the mouse over it yields ThreeDimensional, ReadOnly and Hot.
    /// </summary>
    internal Xceed.UI.TextBoxUIState UIState
    {
      get
      {
        int state = 0;

        switch( this.BorderStyle )
        {
          case EnhancedBorderStyle.Fixed3D:
          case EnhancedBorderStyle.UIStyle:
            if( this.Theme.Name.IndexOf( "Classic" ) >= 0 )
              state |= Xceed.UI.TextBoxUIState.Flat;
            else
              state |= Xceed.UI.TextBoxUIState.ThreeDimensional;
            break;
          case EnhancedBorderStyle.FixedSingle:
            state |= Xceed.UI.TextBoxUIState.Flat;
            break;
          case EnhancedBorderStyle.None:
            break;
        }

        if( this.Enabled == false )
          state |= Xceed.UI.TextBoxUIState.Disabled;

        if( this.TextBoxArea.ReadOnly )
          state |= Xceed.UI.TextBoxUIState.ReadOnly;

        if( this.TextBoxArea.Focused )
          state |= Xceed.UI.TextBoxUIState.Focused;

        // Hot tests the mouse position against the display rectangle in screen coordinates, so
        // only a repaint after a mouse enter or leave brings it up to date.
        if( this.RectangleToScreen( this.DisplayRectangle ).Contains( Control.MousePosition ) )
          state |= Xceed.UI.TextBoxUIState.Hot;

        return new Xceed.UI.TextBoxUIState( state );
      }
    }

    /// <summary>
    /// Excludes the inner TextBoxArea from the dock handling the base applies to other children;
    /// the box's spacing comes from the Padding set in UpdateDockedComponentsPosition.
    /// </summary>
    internal override bool CanDockingBeManagedForControl( Control control )
    {
      return base.CanDockingBeManagedForControl( control ) && ( !( control is TextBoxArea ) );
    }

    private bool PaintBordersCore( IntPtr hWnd, IntPtr hdc, IntPtr hRgn )
    {
      // Returns false, leaving the frame as the base drew it, when there is no DC, when the window
      // rectangle cannot be read, or when the style is not UIStyle under a theme name without
      // Classic.
      if( hdc == IntPtr.Zero )
        return false;

      if(
            this.BorderStyle == EnhancedBorderStyle.UIStyle &&
            this.Theme.Name.IndexOf( "Classic" ) < 0
        )
      {
        using( Graphics graphics = Graphics.FromHdc( hdc ) )
        {
          User32.RECT windowRect = new User32.RECT();
          if( User32.GetWindowRect( hWnd, out windowRect ) == false )
            return false;

          Rectangle windowBounds = new Rectangle( 0, 0, windowRect.right - windowRect.left, windowRect.bottom - windowRect.top );

          // Excluding the rectangle inset by one pixel limits drawing to the outermost 1-pixel
          // ring. For a 216 by 20 window, the excluded area is (1, 1, 214, 18), so only the frame
          // around it can be painted.
          graphics.SetClip( Rectangle.Inflate( windowBounds, -1, -1 ), System.Drawing.Drawing2D.CombineMode.Exclude );

          PaintEventArgs e = new PaintEventArgs( graphics, windowBounds );
          this.PaintBorders( e );

          return true;
        }
      }

      return false;
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = StrongNamePublicKey )]
    protected void UpdateDockedComponentsPosition()
    {
      // Sets the inner box's Padding from CalculatePadding; before the box exists, the value is
      // only computed. This runs when the box is created, after TextPadding changes and on style
      // changes.
      Margins calculatedPadding = this.CalculatePadding();

      if( m_textBoxArea != null )
        m_textBoxArea.Padding = calculatedPadding;
    }

    /// <summary>
    /// Override this to derive the inner box's Padding from TextPadding in some other way.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = StrongNamePublicKey )]
    protected virtual Margins CalculatePadding()
    {
      return this.TextPadding;
    }

    internal void VerifyLicense()
    {
      // Both overloads return at once for a fully unlocked instance and otherwise delegate the
      // check to Licenser.
      if( m_fullyUnlock )
        return;
      Licenser.VerifyLicense();
    }

    internal void VerifyLicense( FeatureID featureID )
    {        
      if( m_fullyUnlock )
        return;
      Licenser.VerifyLicense( featureID );
    }

    /// <summary>
    /// Collection created by CreateControlsInstance that guards the owner's TextBoxArea children.
    /// </summary>
    internal class WinTextBoxControlCollection : Control.ControlCollection
    {
      private Control m_owner;

      public WinTextBoxControlCollection( Control owner )
        : base( owner )
      {
        m_owner = owner;
      }

      /// <summary>
      /// A TextBoxArea from another parent is added normally; only one already parented here is
      /// skipped, so repeated Add calls neither duplicate nor reorder it.
      /// </summary>
      public override void Add( Control value )
      {
        // The textboxarea is already a child of the owner
        if( value is TextBoxArea && value.Parent == m_owner )
          return;

        base.Add( value );
      }

      /// <summary>
      /// Any TextBoxArea parented here, not only the one held in m_textBoxArea, makes Remove throw
      /// InvalidOperationException; other controls go to the base.
      /// </summary>
      public override void Remove( Control value )
      {
        // We don't want textboxarea to be removed
        if( value is TextBoxArea && value.Parent == m_owner )
          throw new InvalidOperationException( "An attempt was made to remove a TextBoxArea." );

        base.Remove( value );
      }
    }
  }
}
