/*
 * Implements a themed push button that tracks its pressed, hover, default and mnemonic state in
 * one bit vector and paints itself through a theme. Most optional settings are kept in the
 * inherited property store only while they differ from a default. Reading a setting falls back to
 * that default, resetting removes the stored entry, and each change raises its own keyed event.
 * Mouse release, space-key release, mnemonics, reflected command messages and PerformClick all end
 * in OnClick, which copies DialogResult to the owning form before raising Click. A
 * DropDownContainer is created on demand, shown and hidden through DroppedDown, and closed again
 * when the button is hidden, disabled, disposed or sent Escape.
 */
using System;
using System.Security.Permissions;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Specialized;
using Xceed.UI;
using Xceed.Utils;
using Xceed.Utils.Licensing;
using Xceed.Utils.Win32;
using Xceed.Utils.Drawing;
using ImageStyle = Xceed.UI.ImageStyle;

namespace Xceed.Editors
{
  /// <summary>
  /// Button that a form can use as its accept or cancel button through IButtonControl, that can
  /// open a dropdown through ISupportDropDown, and that can be copied through ICloneable. Transient
  /// visual state lives in m_flags. Nearly every optional setting lives in the inherited property
  /// store under the static keys declared below, so an unset setting uses no storage and reads back
  /// its default.
  /// </summary>
  [ToolboxItem( true )]
  [Designer( "Xceed.Editors.Design.WinButtonDesigner,Xceed.Editors.Design" )]
  [ToolboxBitmap( typeof( WinButton ) )]
  public class WinButton : ThemedControl, IButtonControl, ISupportDropDown, ICloneable
  {
    #region Static members

    /// <summary>
    /// Cloned once at type load so this shared copy is never the framework's GenericDefault
    /// instance itself. PaintText clones it again before setting HotkeyPrefix, so the shared copy
    /// stays unchanged across paints.
    /// </summary>
    private static readonly StringFormat GenericDefaultStringFormat = ( StringFormat )StringFormat.GenericDefault.Clone();

    /// <summary>
    /// Public key that the StrongNameIdentityPermission demands compare against. The demands sit on
    /// the callerType constructor and on AdjustToSystemColors.
    /// </summary>
    private const string CallerPublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2";

    /// <summary>
    /// Win32 message identifiers that WndProc intercepts. Every other message goes straight to the
    /// base class.
    /// </summary>
    private const int WM_KILLFOCUS = 0x0008;
    private const int WM_CANCELMODE = 0x001F;
    private const int WM_LBUTTONUP = 0x0202;
    private const int WM_RBUTTONUP = 0x0205;
    private const int WM_MBUTTONUP = 0x0208;
    private const int WM_CAPTURECHANGED = 0x0215;
    /// <summary>
    /// Reflected WM_COMMAND: the 0x2000 reflection offset added to WM_COMMAND (0x0111). WndProc
    /// reads the notification code from its WParam.
    /// </summary>
    private const int WM_REFLECT_COMMAND = 0x2111;

    #endregion

    #region EventKeys static fields

    /// <summary>
    /// Each setting uses two identity keys: one for its value in the property store and one for its
    /// handler list in Events. The keys are compared by reference only.
    /// </summary>
    private static readonly object MarginsChangedEventKey = new object();
    private static readonly object MarginsKey = new object();

    private static readonly object DialogResultChangedEventKey = new object();
    private static readonly object DialogResultKey = new object();

    private static readonly object BackgroundImageAlignmentKey = new object();
    private static readonly object BackgroundImageAlignmentChangedEventKey = new object();

    private static readonly object BackgroundImageStyleKey = new object();
    private static readonly object BackgroundImageStyleChangedEventKey = new object();

    private static readonly object ButtonTypeKey = new object();
    private static readonly object ButtonTypeChangedEventKey = new object();

    private static readonly object ImagePropertyKey = new object();
    private static readonly object ImageChangedEventKey = new object();

    private static readonly object ImageAlignKey = new object();
    private static readonly object ImageAlignChangedEventKey = new object();

    private static readonly object TextAlignKey = new object();
    private static readonly object TextAlignChangedEventKey = new object();

    private static readonly object AutoSizeModeKey = new object();
    private static readonly object AutoSizeModeChangedEventKey = new object();

    private static readonly object FlatStyleKey = new object();
    private static readonly object FlatStyleChangedEventKey = new object();

    private static readonly object AllowDropDownPropertyKey = new object();
    private static readonly object AllowDropDownChangedEventKey = new object();

    #endregion

    #region Fields

    /// <summary>
    /// Property-store key for HandledISupportDropDown. Unlike the keys above, it is not readonly.
    /// </summary>
    private static object HandledISupportDropDownKey = new object();

    /// <summary>
    /// Single-bit masks into m_flags. They are filled in by the static constructor, because each
    /// mask is built from the previous one.
    /// </summary>
    private static readonly int MASK_isMouseDown;
    private static readonly int MASK_isMouseOver;
    private static readonly int MASK_isDefault;
    private static readonly int MASK_useMnemonics;

    private static readonly int MASK_isMousePressed;
    private static readonly int MASK_inButtonUp;

    /// <summary>
    /// Key under which the push-simulation timer is stored. Dispose can then find it and stop a
    /// tick that is still pending.
    /// </summary>
    private static readonly object TimerKey = new object();

    /// <summary>
    /// Holds the six bits named by the MASK_ fields. BitVector32 is a struct, so the copy
    /// constructor copies every bit of the template by value.
    /// </summary>
    private BitVector32 m_flags = new BitVector32( 0 );
    /// <summary>
    /// When true, VerifyLicense returns at once. It is set in design mode, by the
    /// strong-name-protected constructor, and copied from a clone's template.
    /// </summary>
    private bool m_fullyUnlock = false;

    /// <summary>
    /// Set only while PaintIdleButton runs. OnPaint then skips its own three paint steps and only
    /// raises the Paint event.
    /// </summary>
    private bool m_paintHandledBefore = false;

    /// <summary>
    /// Stays null until a dropdown control is set (or created in a subclass). Dispose disposes it
    /// and sets it back to null.
    /// </summary>
    private DropDownContainer m_dropDownContainer = null;

    #endregion

    #region Constructors

    /// <summary>
    /// Registers the embedded font that PaintImage draws its pin glyphs with, then builds the
    /// masks. Each CreateMask(previous) returns the next higher bit, so isDefault=1, isMouseDown=2,
    /// isMouseOver=4, useMnemonics=8, isMousePressed=16 and inButtonUp=32.
    /// </summary>
    static WinButton()
    {
      PrivateFontManager.AddFontResource( "Xceed.Editors.Resources.Visualui.TTF" );

      MASK_isDefault = BitVector32.CreateMask();
      MASK_isMouseDown = BitVector32.CreateMask( MASK_isDefault );
      MASK_isMouseOver = BitVector32.CreateMask( MASK_isMouseDown );
      MASK_useMnemonics = BitVector32.CreateMask( MASK_isMouseOver );

      MASK_isMousePressed = BitVector32.CreateMask( MASK_useMnemonics );
      MASK_inButtonUp = BitVector32.CreateMask( MASK_isMousePressed );
    }

    public WinButton()
    {
      // In the designer the instance is marked unlocked, so later VerifyLicense calls return at
      // once. At run time the license is checked before any styles are set, so a failure throws
      // before Initialize runs.
      if( LicenseManager.UsageMode == LicenseUsageMode.Designtime )
      {
        m_fullyUnlock = true;
      }
      else
      {
        this.VerifyLicense();
      }

      Initialize();
    }

    /// <summary>
    /// Both demands require the immediate caller, and any derived class, to be signed with
    /// CallerPublicKey. Callers that pass get an instance that skips VerifyLicense. The callerType
    /// argument itself is not read.
    /// </summary>
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = CallerPublicKey )]
    [StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = CallerPublicKey )]
    public WinButton( System.Type callerType )
    {
      m_fullyUnlock = true;
      Initialize();
    }

    /// <summary>
    /// Chains to the parameterless constructor, so the license check and Initialize happen before
    /// ButtonType is assigned and raises ButtonTypeChanged.
    /// </summary>
    public WinButton( ButtonType buttonType )
      : this()
    {
      this.ButtonType = buttonType;
    }

    public WinButton( string text )
      : this()
    {
      this.Text = text;
    }

    /// <summary>
    /// Copy constructor used by Clone. m_flags is copied after Initialize, so the template's
    /// UseMnemonic bit replaces the true that Initialize sets. The template's pressed and hover
    /// bits come along as well.
    /// </summary>
    protected WinButton( WinButton template )
      : base( template )
    {
      m_fullyUnlock = template.m_fullyUnlock;
      this.Initialize();

      m_flags = template.m_flags;

      // Clears any handled-dropdown entry, so the copy starts with none, whatever the base copy
      // carried over.
      this.HandledISupportDropDown = null;

      // The dropdown container is duplicated with the copy as its owner rather than shared, so
      // closing one button's dropdown leaves the other's alone.
      if( template.m_dropDownContainer != null )
      {
        m_dropDownContainer = new DropDownContainer( template.m_dropDownContainer, this );
      }
    }

    /// <summary>
    /// Sets control styles and the mnemonic bit. The constructors call it only after their license
    /// handling, and the copy constructor then overwrites the flags.
    /// </summary>
    private void Initialize()
    {
      //let us paint ourownself with a parent already set in place
      this.SetStyle( ControlStyles.Opaque, false );
      // Not opaque and accepting transparent BackColor, so a parent can show through wherever the
      // theme leaves pixels unpainted.
      this.SetStyle( ControlStyles.SupportsTransparentBackColor, true );

      // Double buffering with all painting in WM_PAINT avoids flicker from the separate
      // background, image and text passes in OnPaint.
      this.SetStyle( ControlStyles.DoubleBuffer, true );

      this.SetStyle( ControlStyles.UserPaint, true );
      this.SetStyle( ControlStyles.AllPaintingInWmPaint, true );
      this.SetStyle( ControlStyles.ResizeRedraw, true );

      // Standard click handling is off because OnClick is raised explicitly from OnMouseUp,
      // OnKeyUp, WndProc and PerformClick. With it on, the base mouse-up handling would also raise
      // Click.
      this.SetStyle( ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, false );

      // Goes through the property setter, which sets the bit and invalidates.
      this.UseMnemonic = true;
    }

    /// <summary>
    /// Inside a WinTextBox the button docks to the trailing edge: Right for left-to-right text and
    /// Left when RightToLeft is Yes. Anywhere else it is undocked.
    /// </summary>
    public void ResetDock()
    {
      if( ( this.Parent != null ) && ( this.Parent is WinTextBox ) )
      {
        if( this.RightToLeft == RightToLeft.Yes )
          this.Dock = System.Windows.Forms.DockStyle.Left;
        else
          this.Dock = System.Windows.Forms.DockStyle.Right;
      }
      else
      {
        this.Dock = System.Windows.Forms.DockStyle.None;
      }
    }

    /// <summary>
    /// Redeclared with new but forwards unchanged to the base property. ResetDock supplies the
    /// reset behavior that depends on the parent.
    /// </summary>
    public new DockStyle Dock
    {
      get
      {
        return base.Dock;
      }
      set
      {
        base.Dock = value;
      }
    }

    #endregion

    #region Margins Property

    /// <summary>
    /// Margins.Empty here. The Margins getter returns it when nothing is stored, and the setter
    /// treats an equal value as a reset.
    /// </summary>
    protected internal virtual Margins DefaultMargins
    {
      get
      {
        return Margins.Empty;
      }
    }

    /// <summary>
    /// Acts only when the current value differs from the default. It then removes the stored entry,
    /// repaints and raises MarginsChanged, so a reset that changes nothing raises no event.
    /// </summary>
    public void ResetMargins()
    {
      if( this.Margins != this.DefaultMargins )
      {
        this.RemovePropertyValue( MarginsKey );
        this.Invalidate();

        this.OnMarginsChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Designer serialization check: true only while the effective margins differ from
    /// DefaultMargins.
    /// </summary>
    private bool ShouldSerializeMargins()
    {
      return ( this.Margins != this.DefaultMargins );
    }

    [Description( "Raised when the value of the Margins property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler MarginsChanged
    {
      add
      {
        Events.AddHandler( MarginsChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( MarginsChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raises MarginsChanged through the base class's keyed event dispatch. Overrides should call
    /// this to keep the event firing.
    /// </summary>
    protected virtual void OnMarginsChanged( EventArgs e )
    {
      this.RaiseEvent( MarginsChangedEventKey, e );
    }

    #endregion

    #region Margins Property

    [Description( "The width of the button's margins, in pixels." )]
    [Category( "Appearance" )]
    public Margins Margins
    {
      get
      {
        // Returns the stored Margins if there is one. Otherwise it returns DefaultMargins, which
        // can vary per subclass.
        object margins = this.GetPropertyValue( MarginsKey );

        if( margins != null )
          return ( Margins )margins;
        else
          return this.DefaultMargins;
      }
      set
      {
        // An equal value changes nothing and raises no event. A value equal to the default goes
        // through ResetMargins, so defaults are never stored. Any other value is stored, repainted
        // and announced. For example, assigning Margins.Empty while margins are stored removes the
        // entry.
        if( value.Equals( this.Margins ) )
          return;

        if( value == this.DefaultMargins )
        {
          this.ResetMargins();
        }
        else
        {
          this.Properties[ MarginsKey ] = value;
          this.Invalidate();

          this.OnMarginsChanged( EventArgs.Empty );
        }
      }
    }
    #endregion

    #region DialogResult Property

    [Description( "The value that is returned to the parent form when the button is clicked." )]
    [Category( "Behavior" )]
    [DefaultValue( DialogResult.None )]
    public DialogResult DialogResult
    {
      get
      {
        // DialogResult.None is never stored, so an absent entry reads back as None.
        if( this.IsPropertyDefined( DialogResultKey ) )
          return ( DialogResult )this.GetPropertyValue( DialogResultKey );
        else
          return DialogResult.None;
      }
      set
      {
        // The comparison is against the raw stored object, which is null when nothing is stored.
        if( object.Equals( value, this.GetPropertyValue( DialogResultKey ) ) )
          return;

        // Values outside the enum throw InvalidEnumArgumentException before anything changes, for
        // example (DialogResult)42. None removes the entry and every other defined value is
        // stored. OnClick later copies the value to the form.
        if( Enum.IsDefined( typeof( DialogResult ), value ) )
        {
          if( value == DialogResult.None )
            this.RemovePropertyValue( DialogResultKey );
          else
            this.Properties[ DialogResultKey ] = value;

          this.OnDialogResultChanged( EventArgs.Empty );
        }
        else
        {
          throw new InvalidEnumArgumentException( "value", ( int )value, typeof( DialogResult ) );
        }
      }
    }

    [Description( "Raised when the value of the DialogResult property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler DialogResultChanged
    {
      add
      {
        Events.AddHandler( DialogResultChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( DialogResultChangedEventKey, value );
      }
    }

    protected virtual void OnDialogResultChanged( EventArgs e )
    {
      this.RaiseEvent( DialogResultChangedEventKey, e );
    }

    #endregion

    #region IButtonControll Members

    /// <summary>
    /// With simulatePush false this is just PerformClick. Otherwise it sets the mouse-down bit and
    /// repaints synchronously with Update, so the pressed look appears at once. It then starts a
    /// Windows Forms timer, whose Tick runs on the UI thread after the timer's default interval, to
    /// release the bit and perform the click.
    /// </summary>
    public void PerformClick( bool simulatePush )
    {
      if( !simulatePush )
      {
        // If we don't want to show the button state, just call PerformClick.

        this.PerformClick();
        return;
      }

      // Simulate a mouse push so that we can show the state visually.

      m_flags[ MASK_isMouseDown ] = true;

      this.Invalidate();
      this.Update();

      // Use a timer to pop the button back up shortly.

      Timer timer = new Timer();
      // Stored so that Dispose can stop it. A second call before the first tick replaces this
      // entry, but each timer still stops and disposes itself in its own Tick handler.
      this.Properties[ TimerKey ] = timer;

      timer.Tick += new EventHandler( this.Timer_ReleaseSimulatePushAndPerformClick );

      timer.Start();
    }

    /// <summary>
    /// Does nothing unless the button can be selected, that is, when it is enabled and visible.
    /// </summary>
    public void PerformClick()
    {
      if( !this.CanSelect )
        return;

      bool isValid = true;
      // Validation runs on the containing ContainerControl first. If a control there fails
      // validation, no click is raised and the form's DialogResult stays unchanged.
      IContainerControl containerControlInternal = this.GetContainerControl();
      if( containerControlInternal != null )
      {
        ContainerControl containerControl = containerControlInternal as ContainerControl;
        if( containerControl != null )
        {
          isValid = containerControl.Validate();
        }
      }

      if( isValid )
      {
        this.Invalidate();
        this.OnClick( EventArgs.Empty );
      }
    }
    #endregion IButtonControll Members

    #region Appearance Properties

    /// <summary>
    /// 75 by 23 pixels for a newly created button.
    /// </summary>
    protected override Size DefaultSize
    {
      get
      {
        return new Size( 75, 23 );
      }
    }

    #region BackgroundImageAlignment

    [Description( "The alignment of the button's background image." )]
    [Category( "Appearance" )]
    [DefaultValue( ContentAlignment.MiddleCenter )]
    public ContentAlignment BackgroundImageAlignment
    {
      get
      {
        // MiddleCenter is the default and is never stored.
        if( this.IsPropertyDefined( BackgroundImageAlignmentKey ) )
          return ( ContentAlignment )this.GetPropertyValue( BackgroundImageAlignmentKey );
        else
          return ContentAlignment.MiddleCenter;
      }
      set
      {
        // Compares against the raw stored value. A non-default value is stored and repainted.
        // MiddleCenter removes any stored entry. In both cases BackgroundImageAlignmentChanged is
        // raised afterwards.
        if( value.Equals( this.GetPropertyValue( BackgroundImageAlignmentKey ) ) )
          return;

        if( value != ContentAlignment.MiddleCenter )
        {
          this.Properties[ BackgroundImageAlignmentKey ] = value;
          this.Invalidate();
        }
        else
        {
          if( this.IsPropertyDefined( BackgroundImageAlignmentKey ) )
          {
            this.RemovePropertyValue( BackgroundImageAlignmentKey );
            this.Invalidate();
          }
        }

        this.OnBackgroundImageAlignmentChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the BackgroundImageAlignment property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler BackgroundImageAlignmentChanged
    {
      add
      {
        Events.AddHandler( BackgroundImageAlignmentChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( BackgroundImageAlignmentChangedEventKey, value );
      }
    }

    protected virtual void OnBackgroundImageAlignmentChanged( EventArgs e )
    {
      this.RaiseEvent( BackgroundImageAlignmentChangedEventKey, e );
    }

    #endregion

    #region BackgroundImageStyle

    [Description( "The style of the button's background image. " )]
    [Category( "Appearance" )]
    [DefaultValue( ImageStyle.Stretch )]
    public ImageStyle BackgroundImageStyle
    {
      get
      {
        // Stretch is the default and is never stored.
        if( this.IsPropertyDefined( BackgroundImageStyleKey ) )
          return ( ImageStyle )this.GetPropertyValue( BackgroundImageStyleKey );
        else
          return ImageStyle.Stretch;
      }
      set
      {
        // Same storage rule as BackgroundImageAlignment, with Stretch as the value that is never
        // kept in the store.
        if( value.Equals( this.GetPropertyValue( BackgroundImageStyleKey ) ) )
          return;

        if( value != ImageStyle.Stretch )
        {
          this.Properties[ BackgroundImageStyleKey ] = value;
          this.Invalidate();
        }
        else
        {
          if( this.IsPropertyDefined( BackgroundImageStyleKey ) )
          {
            this.RemovePropertyValue( BackgroundImageStyleKey );
            this.Invalidate();
          }
        }

        this.OnBackgroundImageStyleChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the BackgroundImageStyle property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler BackgroundImageStyleChanged
    {
      add
      {
        Events.AddHandler( BackgroundImageStyleChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( BackgroundImageStyleChangedEventKey, value );
      }
    }

    protected virtual void OnBackgroundImageStyleChanged( EventArgs e )
    {
      this.RaiseEvent( BackgroundImageStyleChangedEventKey, e );
    }
    #endregion

    #region ButtonType

    /// <summary>
    /// Goes through the setter, which removes the entry only for the Standard/User pair. A subclass
    /// whose DefaultButtonType differs therefore stores its default explicitly.
    /// </summary>
    public void ResetButtonType()
    {
      this.ButtonType = this.DefaultButtonType;
    }

    /// <summary>
    /// Tests the fixed Standard/User pair rather than DefaultButtonType. Any button whose effective
    /// type differs from that pair is serialized.
    /// </summary>
    private bool ShouldSerializeButtonType()
    {
      ButtonType buttonType = this.ButtonType;

      return ( ( buttonType.BackgroundImageType != ButtonBackgroundImageType.Standard ) ||
               ( buttonType.ImageType != ButtonImageType.User ) );
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    protected virtual ButtonType DefaultButtonType
    {
      get
      {
        // Returns a new ButtonType instance on each read, so callers may modify the result without
        // affecting other buttons.
        return new ButtonType( ButtonBackgroundImageType.Standard, ButtonImageType.User );
      }
    }

    [Description( "Indicates the appearance of the button." )]
    [Category( "Appearance" )]
    [MergableProperty( false )]
    public ButtonType ButtonType
    {
      get
      {
        // Stored as the ButtonType object itself, so a later change to that object's members shows
        // up here without the setter running again.
        if( this.IsPropertyDefined( ButtonTypeKey ) )
          return this.GetPropertyValue( ButtonTypeKey ) as ButtonType;
        else
          return this.DefaultButtonType;
      }
      // There is no equality check, so every assignment repaints and raises ButtonTypeChanged. The
      // value must not be null, because its members are read before anything else.
      set
      {
        // Do not set default value explicitly. Instead, remove this property from the PropertyStore.

        if( ( value.BackgroundImageType == ButtonBackgroundImageType.Standard ) &&
            ( value.ImageType == ButtonImageType.User ) )
        {
          this.RemovePropertyValue( ButtonTypeKey );
        }
        else
        {
          this.Properties[ ButtonTypeKey ] = value;
        }

        this.Invalidate();
        this.OnButtonTypeChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the ButtonType property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler ButtonTypeChanged
    {
      add
      {
        Events.AddHandler( ButtonTypeChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( ButtonTypeChangedEventKey, value );
      }
    }

    protected virtual void OnButtonTypeChanged( EventArgs e )
    {
      this.RaiseEvent( ButtonTypeChangedEventKey, e );
    }

    #endregion

    #region Image

    [Description( "The image that is displayed on the button." )]
    [Category( "Appearance" )]
    public Image Image
    {
      // Falls back to DefaultImage, which is null in this class.
      get
      {
        if( this.IsPropertyDefined( ImagePropertyKey ) )
          return ( Image )this.GetPropertyValue( ImagePropertyKey );
        else
          return this.DefaultImage;
      }
      // Assigning null is the same as calling ResetImage.
      set
      {
        if( value == null )
        {
          this.ResetImage();
          return;
        }

        // Compares by reference, so assigning the same Image object again repaints nothing and
        // raises no event.
        if( this.IsPropertyDefined( ImagePropertyKey ) &&
            ( this.GetPropertyValue( ImagePropertyKey ) == value ) )
          return;

        this.Properties[ ImagePropertyKey ] = value;
        this.Invalidate();

        this.OnImageChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Returns <b>null</b>.
    /// </summary>
    protected virtual Image DefaultImage
    {
      get
      {
        return null;
      }
    }

    /// <summary>
    /// Removes a stored image, repaints and raises ImageChanged. If no image is stored, nothing
    /// happens.
    /// </summary>
    public void ResetImage()
    {
      if( this.IsPropertyDefined( ImagePropertyKey ) )
      {
        this.RemovePropertyValue( ImagePropertyKey );
        this.Invalidate();

        this.OnImageChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Serialized only when an image was explicitly assigned, not when DefaultImage supplies one.
    /// </summary>
    private bool ShouldSerializeImage()
    {
      return this.IsPropertyDefined( ImagePropertyKey );
    }

    [Description( "Raised when the value of the Image property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler ImageChanged
    {
      add
      {
        Events.AddHandler( ImageChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( ImageChangedEventKey, value );
      }
    }

    protected virtual void OnImageChanged( EventArgs e )
    {
      this.RaiseEvent( ImageChangedEventKey, e );
    }
    #endregion

    #region ImageAlign

    [Description( "The alignment of the button's image" )]
    [Category( "Appearance" )]
    [DefaultValue( ContentAlignment.MiddleCenter )]
    [Localizable( true )]
    public ContentAlignment ImageAlign
    {
      // MiddleCenter is the default and is never stored. The value is Localizable, so resources
      // can carry it.
      get
      {
        object imageAlign = this.GetPropertyValue( ImageAlignKey );

        if( imageAlign != null )
          return ( ContentAlignment )imageAlign;
        else
          return ContentAlignment.MiddleCenter;
      }
      // A value equal to the stored one is ignored. MiddleCenter removes any stored entry and
      // other values are stored. Every assignment that passes the first check repaints and raises
      // ImageAlignChanged.
      set
      {
        object imageAlign = this.GetPropertyValue( ImageAlignKey );

        if( value.Equals( imageAlign ) )
          return;

        if( value != ContentAlignment.MiddleCenter )
        {
          this.Properties[ ImageAlignKey ] = value;
        }
        else
        {
          if( imageAlign != null )
            this.RemovePropertyValue( ImageAlignKey );
        }

        this.Invalidate();
        this.OnImageAlignChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the ImageAlign property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler ImageAlignChanged
    {
      add
      {
        Events.AddHandler( ImageAlignChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( ImageAlignChangedEventKey, value );
      }
    }

    protected virtual void OnImageAlignChanged( EventArgs e )
    {
      this.RaiseEvent( ImageAlignChangedEventKey, e );
    }
    #endregion

    #region TextAlign

    [Description( "The alignment of the button's text." )]
    [Category( "Appearance" )]
    [DefaultValue( ContentAlignment.MiddleCenter )]
    [Localizable( true )]
    public ContentAlignment TextAlign
    {
      // Same storage rule as ImageAlign, with MiddleCenter as the value that is never stored.
      // PaintText later mirrors left and right alignments for right-to-left text.
      get
      {
        object textAlign = this.GetPropertyValue( TextAlignKey );

        if( textAlign != null )
          return ( ContentAlignment )textAlign;
        else
          return ContentAlignment.MiddleCenter;
      }
      // Any change that passes the equality check repaints and raises TextAlignChanged.
      set
      {
        object textAlign = this.GetPropertyValue( TextAlignKey );

        if( value.Equals( textAlign ) )
          return;

        if( value != ContentAlignment.MiddleCenter )
        {
          this.Properties[ TextAlignKey ] = value;
        }
        else
        {
          if( textAlign != null )
            this.RemovePropertyValue( TextAlignKey );
        }

        this.Invalidate();
        this.OnTextAlignChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the TextAlign property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler TextAlignChanged
    {
      add
      {
        Events.AddHandler( TextAlignChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( TextAlignChangedEventKey, value );
      }
    }

    protected virtual void OnTextAlignChanged( EventArgs e )
    {
      this.RaiseEvent( TextAlignChangedEventKey, e );
    }
    #endregion

    #region Text

    [Description( "The text associated with the button." )]
    [Category( "Appearance" )]
    [Localizable( true )]
    public override string Text
    {
      get
      {
        return base.Text;
      }
      // Repaints after the base assignment, so PaintText draws the new string. It also matters for
      // mnemonics, since ProcessMnemonic matches against Text.
      set
      {
        base.Text = value;
        this.Invalidate();
      }

    }

    #endregion

    #region AutoSizeMode Property

    /// <summary>
    /// Compares the effective mode with a default that depends on the parent, so a button inside a
    /// WinTextBox serializes differently from a free-standing one.
    /// </summary>
    private bool ShouldSerializeAutoSizeMode()
    {
      return ( this.AutoSizeMode != this.DefaultAutoSizeMode );
    }

    /// <summary>
    /// ScrollBarWidth only when the parent is a WinTextBox, this button is that box's
    /// DropDownButton, and the button is also in its SideButtons. Everywhere else the default is
    /// None. The result changes when the button is reparented.
    /// </summary>
    protected virtual AutoSizeMode DefaultAutoSizeMode
    {
      get
      {
        WinTextBox parentTextBox = this.Parent as WinTextBox;

        if( ( parentTextBox != null ) &&
            ( parentTextBox.DropDownButton == this ) &&
            ( parentTextBox.SideButtons.Contains( this ) ) )
          return AutoSizeMode.ScrollBarWidth;
        else
          return AutoSizeMode.None;
      }
    }

    /// <summary>
    /// Always raises AutoSizeModeChanged, even when nothing was stored. The size is re-applied
    /// first according to the default mode.
    /// </summary>
    public void ResetAutoSizeMode()
    {
      if( this.GetPropertyValue( AutoSizeModeKey ) != null )
        this.RemovePropertyValue( AutoSizeModeKey );

      this.UpdateSizeUsingAutoSize();

      this.OnAutoSizeModeChanged( EventArgs.Empty );
    }

    /// <summary>
    /// Snaps the button to system scroll bar metrics. For example, with a vertical scroll bar width
    /// of 17, a 75x23 button in ScrollBarWidth mode becomes 17x23. None, and any value not listed,
    /// leaves the size alone.
    /// </summary>
    internal void UpdateSizeUsingAutoSize()
    {
      switch( this.AutoSizeMode )
      {
        case AutoSizeMode.ScrollBarWidth:
          {
            // Each dimension is written only when it differs. When this runs from OnSizeChanged,
            // the nested size change finds the size already correct and stops after one step.
            if( this.Width != SystemInformation.VerticalScrollBarWidth )
              this.Width = SystemInformation.VerticalScrollBarWidth;
          }
          break;

        case AutoSizeMode.ScrollBarHeight:
          {
            if( this.Height != SystemInformation.HorizontalScrollBarHeight )
              this.Height = SystemInformation.HorizontalScrollBarHeight;
          }
          break;

        case AutoSizeMode.ScrollBarWidthAndHeight:
          {
            if( this.Width != SystemInformation.VerticalScrollBarWidth )
              this.Width = SystemInformation.VerticalScrollBarWidth;

            if( this.Height != SystemInformation.HorizontalScrollBarHeight )
              this.Height = SystemInformation.HorizontalScrollBarHeight;
          }
          break;
      }
    }

    [Description( "Indicates if the size of the WinButton control should automatically be adjusted according to specific system defined values. ." )]
    [Category( "Behavior" )]
    public AutoSizeMode AutoSizeMode
    {
      get
      {
        object autoSizeMode = this.GetPropertyValue( AutoSizeModeKey );

        if( autoSizeMode != null )
          return ( AutoSizeMode )autoSizeMode;
        else
          return this.DefaultAutoSizeMode;
      }
      // Unlike most setters here, any defined value is stored explicitly, even one equal to the
      // default. ShouldSerializeAutoSizeMode still compares values, so storing the default is not
      // serialized.
      set
      {
        if( value.Equals( this.AutoSizeMode ) )
          return;

        if( Enum.IsDefined( typeof( AutoSizeMode ), value ) )
        {
          this.Properties[ AutoSizeModeKey ] = value;
          this.UpdateSizeUsingAutoSize();

          this.OnAutoSizeModeChanged( EventArgs.Empty );
        }
        else
        {
          // Values outside the AutoSizeMode enum are rejected before anything is stored.
          throw new InvalidEnumArgumentException( "value", ( int )value, typeof( AutoSizeMode ) );
        }
      }
    }

    [Description( "Raised when the value of the AutoSizeMode property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler AutoSizeModeChanged
    {
      add
      {
        Events.AddHandler( AutoSizeModeChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( AutoSizeModeChangedEventKey, value );
      }
    }

    protected virtual void OnAutoSizeModeChanged( EventArgs e )
    {
      this.RaiseEvent( AutoSizeModeChangedEventKey, e );
    }

    #endregion

    #region FlatStyle
    [Description( "The button's flat style appearance." )]
    [Category( "Appearance" )]
    [DefaultValue( FlatStyle.Standard )]
    public FlatStyle FlatStyle
    {
      get
      {
        // Standard is the default and is never stored. UIState turns Flat and Popup into
        // flat-rendering bits and adds nothing for Standard.
        object flatStyle = this.GetPropertyValue( FlatStyleKey );

        if( flatStyle != null )
          return ( FlatStyle )flatStyle;
        else
          return FlatStyle.Standard;
      }
      set
      {
        // FlatStyle.System is refused before the equality check, so assigning it always throws,
        // even if the current style is Standard.
        if( value == FlatStyle.System )
          throw new NotSupportedException( "FlatStyle.System is not supported by " + this.GetType().ToString() + "." );

        object flatStyle = this.GetPropertyValue( FlatStyleKey );

        if( value.Equals( this.FlatStyle ) )
          return;

        // A defined value other than the current one repaints and raises FlatStyleChanged.
        // Standard removes the entry instead of storing it.
        if( Enum.IsDefined( typeof( FlatStyle ), value ) )
        {
          if( value != FlatStyle.Standard )
            this.Properties[ FlatStyleKey ] = value;
          else
          {
            if( flatStyle != null )
              this.RemovePropertyValue( FlatStyleKey );
          }

          this.Invalidate();
          this.OnFlatStyleChanged( EventArgs.Empty );
        }
        else
        {
          throw new InvalidEnumArgumentException( "value", ( int )value, typeof( FlatStyle ) );
        }
      }
    }

    [Description( "Raised when the value of the FlatStyle property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler FlatStyleChanged
    {
      add
      {
        Events.AddHandler( FlatStyleChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( FlatStyleChangedEventKey, value );
      }
    }

    protected virtual void OnFlatStyleChanged( EventArgs e )
    {
      this.RaiseEvent( FlatStyleChangedEventKey, e );
    }

    #endregion
    #endregion

    #region Behavior Properties

    #region UseMnemonic

    [Category( "Behavior" )]
    [Description( "Indicates if the button interprets an ampersand character (&) in its Text property to be an access key prefix character." )]
    [DefaultValue( true )]
    public bool UseMnemonic
    {
      // Kept as a bit in m_flags rather than in the property store, so it is copied by the clone
      // constructor and raises no changed event. It controls both underlining in PaintText and
      // ProcessMnemonic.
      get
      {
        return m_flags[ MASK_useMnemonics ];
      }
      set
      {
        m_flags[ MASK_useMnemonics ] = value;
        this.Invalidate();
      }
    }
    #endregion

    #endregion

    #region DropDown Properties

    #region AllowDropDown

    [Description( "Indicates if the dropdown can be shown." )]
    [Category( "DropDown" )]
    public bool AllowDropDown
    {
      get
      {
        // When nothing is stored, DefaultAllowDropDown (true here) applies.
        object allowDropDown = this.GetPropertyValue( AllowDropDownPropertyKey );

        if( allowDropDown != null )
          return ( bool )allowDropDown;
        else
          return this.DefaultAllowDropDown;
      }
      // A value equal to the raw stored one is ignored, and the default value goes through
      // ResetAllowDropDown. Storing false first closes an open dropdown, so a closed button never
      // shows a disallowed dropdown.
      set
      {
        if( value.Equals( this.GetPropertyValue( AllowDropDownPropertyKey ) ) )
          return;

        if( value.Equals( this.DefaultAllowDropDown ) )
        {
          this.ResetAllowDropDown();
        }
        else
        {
          this.Properties[ AllowDropDownPropertyKey ] = value;

          if( !value )
            this.DroppedDown = false;

          OnAllowDropDownChanged( EventArgs.Empty );
        }
      }
    }

    protected virtual bool DefaultAllowDropDown
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// If the default itself forbids dropdowns, any open dropdown is closed before
    /// AllowDropDownChanged is raised. If nothing was stored, nothing happens.
    /// </summary>
    public void ResetAllowDropDown()
    {
      if( this.IsPropertyDefined( AllowDropDownPropertyKey ) )
      {
        this.RemovePropertyValue( AllowDropDownPropertyKey );

        if( !this.DefaultAllowDropDown )
          this.DroppedDown = false;

        OnAllowDropDownChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Serialized only while an explicit value is stored.
    /// </summary>
    private bool ShouldSerializeAllowDropDown()
    {
      return this.IsPropertyDefined( AllowDropDownPropertyKey );
    }

    [Description( "Raised when the value of the AllowDropDown property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler AllowDropDownChanged
    {
      add
      {
        Events.AddHandler( AllowDropDownChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( AllowDropDownChangedEventKey, value );
      }
    }

    protected virtual void OnAllowDropDownChanged( EventArgs e )
    {
      this.RaiseEvent( AllowDropDownChangedEventKey, e );
    }
    #endregion

    #region DropDownGripLocation

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public GripLocation DropDownGripLocation
    {
      // Returns the enum's default value until a dropdown container exists. After that it reflects
      // the container's grip position.
      get
      {
        if( m_dropDownContainer == null )
        {
          return default( GripLocation );
        }

        return m_dropDownContainer.GripLocation;
      }
    }
    #endregion DropDownGripLocation

    #region DropDownResizable

    /// <summary>
    /// The DropDown* settings share their keys with other controls through StaticPropertyKeys.
    /// Serialization here depends only on whether a value is stored.
    /// </summary>
    private bool ShouldSerializeDropDownResizable()
    {
      return ( this.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey ) );
    }

    protected virtual bool DefaultDropDownResizable
    {
      get
      {
        return true;
      }
    }

    [Description( "Indicates if the DropDownControl is resizable." )]
    [Category( "DropDown" )]
    public bool DropDownResizable
    {
      get
      {
        // Returns the stored flag when present, otherwise DefaultDropDownResizable, which is true
        // in this class.
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey ) )
        {
          return (bool)this.Properties[StaticPropertyKeys.DropDownResizableKey];
        }
        else
        {
          return this.DefaultDropDownResizable;
        }
      }
      // A value equal to the raw stored one is ignored. The default goes through
      // ResetDropDownResizable. Any other value is stored and announced.
      set
      {
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownResizableKey ) ) )
          return;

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

    [Description( "Raised when the value of the DropDownResizable property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler DropDownResizableChanged
    {
      add
      {
        Events.AddHandler( StaticPropertyKeys.DropDownResizableChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( StaticPropertyKeys.DropDownResizableChangedEventKey, value );
      }
    }

    protected virtual void OnDropDownResizableChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownResizableChangedEventKey, e );
    }

    /// <summary>
    /// Removes the explicit value and raises the changed event. If nothing was stored, nothing
    /// happens.
    /// </summary>
    public void ResetDropDownResizable()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownResizableKey );
        this.OnDropDownResizableChanged( EventArgs.Empty );
      }
    }

    #endregion

    #region DropDownControl

    [Description( "The control displayed in the button's dropdown area when the DroppedDown property is set to true." )]
    [Category( "DropDown" )]
    [DefaultValue( (string) null )]
    public Control DropDownControl
    {
      // Without a container the getter asks CreateDefaultDropDownControl, which returns null in
      // this class, so the result is null and no container is created. Once a container exists,
      // its current control is returned.
      get
      {
        if( m_dropDownContainer == null )
        {
          Control dropDownControl = this.CreateDefaultDropDownControl();

          if( dropDownControl != null )
          {
            m_dropDownContainer = new DropDownContainer( this, this.DropDownSize, this.DropDownAllowFocus );
            m_dropDownContainer.SetDropDownControlToDefault( dropDownControl );
          }

          return dropDownControl;
        }

        return m_dropDownContainer.DropDownControl;
      }
      // Setting the same control again does nothing. Otherwise the core setter installs it and
      // DropDownControlChanged follows.
      set
      {
        if( value == this.DropDownControl )
          return;

        SetDropDownControlCore( value );

        OnDropDownControlChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// The first control creates the container, sized from that control and given the current
    /// DropDownAllowFocus. Later controls reuse the container. When no container exists yet,
    /// control must not be null, because its Size is read.
    /// </summary>
    protected virtual void SetDropDownControlCore( Control control )
    {
      if( m_dropDownContainer == null )
      {
        m_dropDownContainer = new DropDownContainer( this, control.Size, this.DropDownAllowFocus );
      }

      m_dropDownContainer.DropDownControl = control;
    }

    /// <summary>
    /// Override point for subclasses that supply a built-in dropdown control. The DropDownControl
    /// getter and ResetDropDownControl both call it.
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
        Events.AddHandler( StaticPropertyKeys.DropDownControlChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( StaticPropertyKeys.DropDownControlChangedEventKey, value );
      }
    }

    protected virtual void OnDropDownControlChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownControlChangedEventKey, e );
    }

    /// <summary>
    /// Without a container there is nothing to reset and no event is raised. Otherwise the default
    /// control, null here, is installed in the container and the change is announced.
    /// </summary>
    public void ResetDropDownControl()
    {
      if( m_dropDownContainer == null )
        return;

      Control dropDownControl = CreateDefaultDropDownControl();
      m_dropDownContainer.SetDropDownControlToDefault( dropDownControl );

      OnDropDownControlChanged( EventArgs.Empty );
    }

    #endregion

    #region DroppedDown
    [DefaultValue( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public bool DroppedDown
    {
      // The dropdown counts as open exactly when its container is visible, so it is always false
      // before a container exists.
      get
      {
        if( m_dropDownContainer == null )
        {
          return false;
        }
        return m_dropDownContainer.Visible;
      }
      set
      {
        // The opening checks run before the equality check. Setting true while the dropdown is
        // already open, but the button is now disabled, still throws InvalidOperationException.
        if( value )
        {
          if( !this.AllowDropDown )
            throw new InvalidOperationException( "An attempt was made to open the DropDownControl while the AllowDropDown property is set to false." );

          if( ( this.Visible == false ) || ( this.Enabled == false ) )
            throw new InvalidOperationException( "An attempt was made to drop-down a control while it is invisible or disabled." );

          // In this class a non-null DropDownControl means the container exists, and the Show call
          // below relies on that.
          if( this.DropDownControl == null )
            throw new InvalidOperationException( "An attempt was made to drop-down a control that does not exist." );
        }

        if( value == this.DroppedDown )
          return;

        if( value )
        {
          // Handlers of DropDownOpening can cancel. In that case nothing is shown and
          // DroppedDownChanged is not raised. Closing has no cancel step and no preconditions.
          CancelEventArgs ea = new CancelEventArgs( false );
          OnDropDownOpening( ea );
          if( ea.Cancel )
            return;

          m_dropDownContainer.Show();
        }
        else
        {
          m_dropDownContainer.Hide();
        }

        this.OnDroppedDownChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Closing happens before the base raises VisibleChanged, so handlers already see DroppedDown
    /// false.
    /// </summary>
    protected override void OnVisibleChanged( EventArgs e )
    {
      if( !this.Visible && this.DroppedDown )
        this.DroppedDown = false;

      base.OnVisibleChanged( e );
    }

    /// <summary>
    /// Keeps an open dropdown attached to the button when the button moves within its parent.
    /// </summary>
    protected override void OnLocationChanged( EventArgs e )
    {
      if( ( m_dropDownContainer != null ) && ( m_dropDownContainer.Visible ) )
      {
        m_dropDownContainer.Relocate();
      }
      base.OnLocationChanged( e );
    }

    /// <summary>
    /// Any Enabled change closes an open dropdown. Together with the opening checks, this keeps a
    /// dropdown from staying open on a disabled button.
    /// </summary>
    protected override void OnEnabledChanged( EventArgs e )
    {
      if( this.DroppedDown )
        this.DroppedDown = false;

      base.OnEnabledChanged( e );
    }

    /// <summary>
    /// Repaints so the Focused bit that UIState reads from Focused disappears from the drawn state.
    /// </summary>
    protected override void OnLostFocus( EventArgs e )
    {
      this.Invalidate();
      base.OnLostFocus( e );
    }

    [Description( "Raised when the value of the DroppedDown property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler DroppedDownChanged
    {
      add
      {
        Events.AddHandler( StaticPropertyKeys.DroppedDownChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( StaticPropertyKeys.DroppedDownChangedEventKey, value );
      }
    }

    protected virtual void OnDroppedDownChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DroppedDownChangedEventKey, e );
    }

    #endregion

    #region DropDownOpening

    [Description( "Raised when the DropDownControl associated with the button is opening." )]
    [Category( "Behavior" )]
    public event CancelEventHandler DropDownOpening
    {
      add
      {
        Events.AddHandler( StaticPropertyKeys.DropDownOpeningEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( StaticPropertyKeys.DropDownOpeningEventKey, value );
      }
    }

    /// <summary>
    /// Receives the CancelEventArgs created by DroppedDown. Setting e.Cancel to true there stops
    /// the dropdown from opening.
    /// </summary>
    protected virtual void OnDropDownOpening( CancelEventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownOpeningEventKey, e );
    }

    #endregion

    #region DropDownDirection
    private bool ShouldSerializeDropDownDirection()
    {
      return ( this.DropDownDirection != this.DefaultDropDownDirection );
    }

    /// <summary>
    /// Automatic unless a subclass overrides it. The setter uses this value to decide between
    /// storing and resetting.
    /// </summary>
    protected virtual DropDownDirection DefaultDropDownDirection
    {
      get
      {
        return DropDownDirection.Automatic;
      }
    }

    [Description( "The direction in which the button's dropdown will open." )]
    [Category( "DropDown" )]
    public DropDownDirection DropDownDirection
    {
      get
      {
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownDirectionKey ) )
        {
          return ( DropDownDirection )this.Properties[ StaticPropertyKeys.DropDownDirectionKey ];
        }
        else
        {
          return this.DefaultDropDownDirection;
        }
      }
      // Same pattern as DropDownResizable: an equal stored value is ignored, the default resets,
      // and anything else is stored and announced.
      set
      {
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownDirectionKey ) ) )
          return;

        if( value == this.DefaultDropDownDirection )
        {
          this.ResetDropDownDirection();
        }
        else
        {
          this.Properties[ StaticPropertyKeys.DropDownDirectionKey ] = value;

          OnDropDownDirectionChanged( EventArgs.Empty );
        }
      }
    }

    /// <summary>
    /// Removes the explicit direction and raises the changed event. If nothing was stored, nothing
    /// happens.
    /// </summary>
    public void ResetDropDownDirection()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownDirectionKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownDirectionKey );

        OnDropDownDirectionChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the DropDownDirection property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler DropDownDirectionChanged
    {
      add
      {
        Events.AddHandler( StaticPropertyKeys.DropDownDirectionChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( StaticPropertyKeys.DropDownDirectionChangedEventKey, value );
      }
    }

    protected virtual void OnDropDownDirectionChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownDirectionChangedEventKey, e );
    }

    #endregion

    #region DropDownSize

    /// <summary>
    /// Never serialized, because the size is derived from the dropdown control rather than kept in
    /// the property store.
    /// </summary>
    private bool ShouldSerializeDropDownSize()
    {
      return false;
    }

    [Description( "The size of the dropdown." )]
    [Category( "DropDown" )]
    public Size DropDownSize
    {
      // Adds two pixels to each dimension of the dropdown control. For example, a 200x150 control
      // reports 202x152. Without a control the size is Size.Empty.
      get
      {
        if( this.DropDownControl != null )
        {
          Size controlSize = this.DropDownControl.Size;

          controlSize.Height += 2;
          controlSize.Width += 2;

          return controlSize;
        }

        return Size.Empty;
      }
      // Requires a dropdown control, otherwise InvalidOperationException. When the control snaps
      // to integral sizes, the requested height or width is replaced by its preferred value plus
      // two.
      set
      {
        Control dropDownControl = this.DropDownControl;

        if( dropDownControl == null )
          throw new InvalidOperationException( "Cannot set a dropdown size when there are no associated dropdown control to resize." );

        ISupportIntegralResizing resizing = dropDownControl as ISupportIntegralResizing;

        if( resizing != null )
        {
          if( resizing.IntegralHeight == true )
          {
            // For example, if a request of 155 in height makes GetPreferredHeight return 150, the
            // height becomes 152.
            value.Height = resizing.GetPreferredHeight( value.Height ) + 2;
          }
          if( resizing.IntegralWidth == true )
          {
            value.Width = resizing.GetPreferredWidth( value.Width ) + 2;
          }
        }

        // Written to the container, which exists whenever DropDownControl is non-null in this
        // class.
        m_dropDownContainer.Size = value;
      }
    }
    #endregion DropDownSize

    #region DropDownMinSize

    /// <summary>
    /// Removes the explicit minimum and raises DropDownMinSizeChanged. If nothing was stored,
    /// nothing happens.
    /// </summary>
    public void ResetDropDownMinSize()
    {
      if( IsPropertyDefined( StaticPropertyKeys.DropDownMinSizeKey ) )
      {
        RemovePropertyValue( StaticPropertyKeys.DropDownMinSizeKey );
        OnDropDownMinSizeChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the DropDownMinSize property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler DropDownMinSizeChanged
    {
      add
      {
        Events.AddHandler( StaticPropertyKeys.DropDownMinSizeChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( StaticPropertyKeys.DropDownMinSizeChangedEventKey, value );
      }
    }

    protected virtual void OnDropDownMinSizeChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownMinSizeChangedEventKey, e );
    }

    protected virtual Size DefaultDropDownMinSize
    {
      get
      {
        // 0 by 0, so by default there is no lower limit.
        return new Size( 0, 0 );
      }
    }

    private bool ShouldSerializeDropDownMinSize()
    {
      return ( this.DropDownMinSize != this.DefaultDropDownMinSize );
    }

    [Description( "The minimum size of the DropDownControl can have when it is resized." )]
    [Category( "DropDown" )]
    public Size DropDownMinSize
    {
      get
      {
        object resizeMinSize = this.GetPropertyValue( StaticPropertyKeys.DropDownMinSizeKey );

        if( resizeMinSize != null )
          return ( Size )resizeMinSize;
        else
          return this.DefaultDropDownMinSize;
      }
      // The default is checked before the stored value, so assigning 0x0 always goes through the
      // reset path. Any other size is stored unless it equals the one already stored.
      set
      {
        if( value.Equals( this.DefaultDropDownMinSize ) )
        {
          this.ResetDropDownMinSize();
        }
        else
        {
          object resizeMinSize = this.GetPropertyValue( StaticPropertyKeys.DropDownMinSizeKey );

          if( value.Equals( resizeMinSize ) )
            return;

          this.Properties[ StaticPropertyKeys.DropDownMinSizeKey ] = value;
          this.OnDropDownMinSizeChanged( EventArgs.Empty );
        }
      }
    }
    #endregion DropDownMinSize

    #region DropDownMaxSize

    /// <summary>
    /// Removes the explicit maximum and raises DropDownMaxSizeChanged. If nothing was stored,
    /// nothing happens.
    /// </summary>
    public void ResetDropDownMaxSize()
    {
      if( IsPropertyDefined( StaticPropertyKeys.DropDownMaxSizeKey ) )
      {
        RemovePropertyValue( StaticPropertyKeys.DropDownMaxSizeKey );
        OnDropDownMaxSizeChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the DropDownMaxSize property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler DropDownMaxSizeChanged
    {
      add
      {
        Events.AddHandler( StaticPropertyKeys.DropDownMaxSizeChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( StaticPropertyKeys.DropDownMaxSizeChangedEventKey, value );
      }
    }

    protected virtual void OnDropDownMaxSizeChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownMaxSizeChangedEventKey, e );
    }

    protected virtual Size DefaultDropDownMaxSize
    {
      get
      {
        // 32767 by 32767 is the default upper bound. ShouldSerializeDropDownMaxSize compares
        // against this value.
        return new Size( 32767, 32767 );
      }
    }

    private bool ShouldSerializeDropDownMaxSize()
    {
      return ( this.DropDownMaxSize != this.DefaultDropDownMaxSize );
    }

    [Description( "The maximum size of the DropDownControl can have when it is resized." )]
    [Category( "DropDown" )]
    public Size DropDownMaxSize
    {
      get
      {
        object resizeMaxSize = this.GetPropertyValue( StaticPropertyKeys.DropDownMaxSizeKey );

        if( resizeMaxSize != null )
          return ( Size )resizeMaxSize;
        else
          return this.DefaultDropDownMaxSize;
      }
      set
      {
        // Same order as DropDownMinSize: default first, then a no-op for a value equal to the
        // stored one, then store and announce.
        if( value.Equals( this.DefaultDropDownMaxSize ) )
        {
          this.ResetDropDownMaxSize();
        }
        else
        {
          object resizeMaxSize = this.GetPropertyValue( StaticPropertyKeys.DropDownMaxSizeKey );

          if( value.Equals( resizeMaxSize ) )
            return;

          this.Properties[ StaticPropertyKeys.DropDownMaxSizeKey ] = value;
          this.OnDropDownMaxSizeChanged( EventArgs.Empty );
        }
      }
    }
    #endregion DropDownMaxSize

    #region DropDownAllowFocus

    private bool ShouldSerializeDropDownAllowFocus()
    {
      return ( this.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey ) );
    }

    /// <summary>
    /// False here, so a dropdown does not take focus unless a value is stored.
    /// </summary>
    protected virtual bool DefaultDropDownAllowFocus
    {
      get
      {
        return false;
      }
    }

    [Description( "Indicates if the button's DropDownControl can receive the focus." )]
    [Category( "DropDown" )]
    public bool DropDownAllowFocus
    {
      get
      {
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey ) )
        {
          return (bool)this.Properties[ StaticPropertyKeys.DropDownAllowFocusKey ];
        }
        else
        {
          return this.DefaultDropDownAllowFocus;
        }
      }
      // Besides storing the value, this pushes it into an existing container. A container created
      // later receives the current value through its constructor in SetDropDownControlCore.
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
          this.Properties[ StaticPropertyKeys.DropDownAllowFocusKey ] = value;

          if( m_dropDownContainer != null )
          {
            m_dropDownContainer.AllowFocus = value;
          }

          OnDropDownAllowFocusChanged( EventArgs.Empty );
        }
      }
    }

    [Description( "Raised when the value of the DropDownAllowFocus property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler DropDownAllowFocusChanged
    {
      add
      {
        Events.AddHandler( StaticPropertyKeys.DropDownAllowFocusChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( StaticPropertyKeys.DropDownAllowFocusChangedEventKey, value );
      }
    }

    protected virtual void OnDropDownAllowFocusChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownAllowFocusChangedEventKey, e );
    }

    /// <summary>
    /// Puts the container back to the default focus behavior before announcing the change, so the
    /// property and the container agree.
    /// </summary>
    public void ResetDropDownAllowFocus()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownAllowFocusKey );

        if( m_dropDownContainer != null )
        {
          m_dropDownContainer.AllowFocus = this.DefaultDropDownAllowFocus;
        }

        OnDropDownAllowFocusChanged( EventArgs.Empty );
      }
    }

    #endregion

    #region DropDownAnchor

    private bool ShouldSerializeDropDownAnchor()
    {
      return ( this.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey ) );
    }

    /// <summary>
    /// Anchors on the leading side: Right when RightToLeft is Yes, otherwise Left. While nothing is
    /// stored, the effective anchor follows RightToLeft changes.
    /// </summary>
    protected virtual DropDownAnchor DefaultDropDownAnchor
    {
      get
      {
        if( this.RightToLeft == RightToLeft.Yes )
          return DropDownAnchor.Right;
        else
          return DropDownAnchor.Left;
      }
    }

    [Description( "The location of the DropDownControl's anchor." )]
    [Category( "DropDown" )]
    public DropDownAnchor DropDownAnchor
    {
      get
      {
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey ) )
        {
          return ( DropDownAnchor )this.Properties[ StaticPropertyKeys.DropDownAnchorKey ];
        }
        else
        {
          return this.DefaultDropDownAnchor;
        }
      }
      // There is no comparison with the default, so assigning the default stores it explicitly.
      // From then on the anchor no longer follows RightToLeft and ShouldSerializeDropDownAnchor
      // returns true until ResetDropDownAnchor runs.
      set
      {
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownAnchorKey ) ) )
          return;

        this.Properties[ StaticPropertyKeys.DropDownAnchorKey ] = value;

        OnDropDownAnchorChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the DropDownAnchor property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler DropDownAnchorChanged
    {
      add
      {
        Events.AddHandler( StaticPropertyKeys.DropDownAnchorChangedEventKey, value );
      }
      remove
      {
        Events.RemoveHandler( StaticPropertyKeys.DropDownAnchorChangedEventKey, value );
      }
    }

    protected virtual void OnDropDownAnchorChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownAnchorChangedEventKey, e );
    }

    /// <summary>
    /// Removes the explicit anchor, which makes the anchor follow RightToLeft again, and raises the
    /// changed event.
    /// </summary>
    public void ResetDropDownAnchor()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownAnchorKey );

        OnDropDownAnchorChanged( EventArgs.Empty );
      }
    }

    #endregion DropDownAnchor
    #endregion DropDown Properties

    #region Miscellaneous

    #region DropDown Members

    /// <summary>
    /// Checks AllowDropDown itself and then goes through DroppedDown. That setter repeats the
    /// check, adds the visibility, enabled and control checks, and raises DropDownOpening.
    /// </summary>
    public virtual void OpenDropDown()
    {
      if( !this.AllowDropDown )
        throw new InvalidOperationException( "An attempt was made to open the DropDownControl while the AllowDropDown property is set to false." );

      this.DroppedDown = true;
    }

    /// <summary>
    /// Closing through DroppedDown has no preconditions. It does nothing if the dropdown is already
    /// closed.
    /// </summary>
    public virtual void CloseDropDown()
    {
      this.DroppedDown = false;
    }

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Virtual so that derived buttons can return their own type. Here the copy constructor does
    /// the work, including duplicating the dropdown container.
    /// </summary>
    public virtual object Clone()
    {
      return new WinButton( this );
    }

    #endregion

    #endregion

    #region IThemedControl implementation

    /// <summary>
    /// Re-applies the auto-size mode before the base reacts to system changes, because the target
    /// sizes are system scroll bar metrics that may have changed. It has the same strong-name
    /// demands as the protected constructor.
    /// </summary>
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = CallerPublicKey )]
    [StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = CallerPublicKey )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public override void AdjustToSystemColors()
    {
      this.UpdateSizeUsingAutoSize();
      base.AdjustToSystemColors();
    }

    #endregion

    #region IButtonControlImplementation

    /// <summary>
    /// IButtonControl callback through which a form marks or unmarks this button as its default.
    /// IsDefault then adds the AcceptButton bit to UIState.
    /// </summary>
    public virtual void NotifyDefault( bool value )
    {
      this.IsDefault = value;
    }

    /// <summary>
    /// Shows a pressed look for one timer interval without raising Click. The release happens in
    /// Timer_ReleaseSimulatePush.
    /// </summary>
    public void SimulatePush()
    {
      m_flags[ MASK_isMouseDown ] = true;

      this.Invalidate();
      this.Update();

      Timer timer = new Timer();
      this.Properties[ TimerKey ] = timer;
      timer.Tick += new EventHandler( this.Timer_ReleaseSimulatePush );
      timer.Start();
    }

    /// <summary>
    /// Does nothing once the button is disposed. Otherwise the timer is stopped and disposed on its
    /// first tick, so each push releases exactly once. The TimerKey entry is removed and the
    /// pressed look is cleared with a synchronous repaint.
    /// </summary>
    private void Timer_ReleaseSimulatePush( object sender, EventArgs e )
    {
      if( !this.IsDisposed )
      {
        Timer timer = sender as Timer;
        if( timer != null )
        {
          timer.Stop();
          timer.Dispose();
        }

        this.RemovePropertyValue( TimerKey );

        m_flags[ MASK_isMouseDown ] = false;

        this.Invalidate();
        this.Update();
      }
    }

    /// <summary>
    /// Releases first, so the button is drawn up again before Click handlers run. PerformClick can
    /// still refuse the click when the button cannot be selected or validation fails.
    /// </summary>
    private void Timer_ReleaseSimulatePushAndPerformClick( object sender, EventArgs e )
    {
      if( !this.IsDisposed )
      {
        this.Timer_ReleaseSimulatePush( sender, e );

        this.PerformClick();
      }
    }

    #endregion

    #region Private Members

    /// <summary>
    /// Set through NotifyDefault. Repainting is requested only when a window handle exists, since a
    /// button without a handle has nothing to redraw yet.
    /// </summary>
    protected bool IsDefault
    {
      get
      {
        return m_flags[ MASK_isDefault ];
      }
      set
      {
        if( m_flags[ MASK_isDefault ] == value )
          return;

        m_flags[ MASK_isDefault ] = value;
        if( this.IsHandleCreated )
          this.Invalidate();
      }
    }

    /// <summary>
    /// Derived from UIState, so it reads false while the button is disabled and also while it is
    /// pressed, because the Down bit takes precedence over Hot.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [Browsable( false )]
    public bool HasMouseOver
    {
      get
      {
        return this.UIState.IsHot;
      }
    }

    /// <summary>
    /// Also derived from UIState. It therefore reads false while the button is disabled, even if
    /// the mouse-down bit is set.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    [Browsable( false )]
    public bool HasMouseDown
    {
      get
      {
        return this.UIState.IsDown;
      }
    }

    /// <summary>
    /// Builds the painting state as bit flags. Disabled excludes every interaction bit. Otherwise
    /// Down wins over Hot, and AcceptButton and Focused are added on top. For example, an enabled,
    /// hovered, default, focused Popup button yields Hot | AcceptButton | Focused | Popup.
    /// </summary>
    private Xceed.UI.ButtonUIState UIState
    {
      get
      {
        int state = 0;

        if( !this.Enabled )
        {
          state = ( ( state ) | Xceed.UI.ButtonUIState.Disabled );
        }
        else
        {
          // handle the pressed or "normal" states...

          if( m_flags[ MASK_isMouseDown ] )
          {
            state = ( ( state ) | Xceed.UI.ButtonUIState.Down );
          }
          else
          {
            if( m_flags[ MASK_isMouseOver ] )
            {
              state = ( ( state ) | Xceed.UI.ButtonUIState.Hot );
            }
          }

          // handle the default state

          if( m_flags[ MASK_isDefault ] )
          {
            if( state == 0 )
            {
              state = Xceed.UI.ButtonUIState.AcceptButton;
            }
            else
            {
              state = ( ( state ) | Xceed.UI.ButtonUIState.AcceptButton );
            }
          }

          // handle the focused state

          if( this.Focused )
          {
            state = ( ( state ) | Xceed.UI.ButtonUIState.Focused );
          }

          //most cases, we are in 'normal' state because no flags
          //were raised above. Make sure the state is tagged as normal
          if( state == 0 )
          {
            state = 0;
          }
        }

        // now, in all cases, handle the flat rendering state...

        switch( this.FlatStyle )
        {
          case FlatStyle.Flat:
            {
              state = ( ( state ) | Xceed.UI.ButtonUIState.Flat );
            }
            break;

          case FlatStyle.Popup:
            {
              state = ( ( state ) | Xceed.UI.ButtonUIState.Popup );
            }
            break;
        }

        return new Xceed.UI.ButtonUIState( state );
      }
    }
    #endregion

    #region Overriden Members
    /// <summary>
    /// Intercepts messages that the managed mouse and focus handlers would miss or handle too late.
    /// The button-up cases run the base handler inside a guarded region so that the capture-change
    /// case can tell it apart.
    /// </summary>
    protected override void WndProc( ref Message m )
    {
      switch( m.Msg )
      {
        case WM_REFLECT_COMMAND:
          {
            // The high word of WParam holds the notification code, and zero (BN_CLICKED) raises
            // the click. The message is never passed to the base.
            if( ( int )( long )m.WParam >> 0x10 == 0 )
              this.OnClick( EventArgs.Empty );
          }
          return;

        // Losing focus, cancel mode or mouse capture while the left button is held clears the
        // pressed bits. Otherwise the button could stay drawn as pressed after some other window
        // took the mouse.
        case WM_KILLFOCUS:
        case WM_CANCELMODE:
        case WM_CAPTURECHANGED:
          {
            // If the l button is no longer down, we no longer want to be in the pressed state.
            // Make sure we are clearing any flags that are set - there are some messages that
            // prevent our WM_LBUTTONUP from getting handled properly.

            if( !m_flags[ MASK_inButtonUp ] )
            {
              if( m_flags[ MASK_isMousePressed ] )
              {
                m_flags[ MASK_isMousePressed ] = false;

                if( m_flags[ MASK_isMouseDown ] )
                {
                  m_flags[ MASK_isMouseDown ] = false;

                  this.Invalidate();
                  this.Update();
                }
              }
            }
          }
          break;

        case WM_LBUTTONUP:
        case WM_RBUTTONUP:
        case WM_MBUTTONUP:
          {
            // The finally block clears inButtonUp even if a MouseUp handler throws. Otherwise
            // every later capture change would be ignored.
            try
            {
              m_flags[ MASK_inButtonUp ] = true;
              base.WndProc( ref m );
            }
            finally
            {
              m_flags[ MASK_inButtonUp ] = false;
            }

            return;
          }
      }

      base.WndProc( ref m );
    }

    /// <summary>
    /// Clicks only when mnemonics are on, the button is enabled and visible, and the character
    /// matches the &amp;-prefixed letter of Text. For example, Text "&amp;Save" responds to S.
    /// Anything else is passed to the base.
    /// </summary>
    protected override bool ProcessMnemonic( char inputChar )
    {
      if( this.UseMnemonic && this.CanProcessMnemonic() && Control.IsMnemonic( inputChar, this.Text ) )
      {
        this.PerformClick();
        return true;
      }

      return base.ProcessMnemonic( inputChar );
    }

    /// <summary>
    /// The dropdown is closed, which raises DroppedDownChanged, before its container is disposed,
    /// because closing uses the container. A timer that is still pending is stopped, so its Tick
    /// cannot run against this button.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if( m_dropDownContainer != null )
        {
          this.DroppedDown = false;
          m_dropDownContainer.Dispose();
          m_dropDownContainer = null;
        }

        Timer timer = this.GetPropertyValue( TimerKey ) as Timer;
        if( timer != null )
        {
          timer.Stop();
          timer.Dispose();
        }
      }

      base.Dispose( disposing );
    }

    /// <summary>
    /// Copies DialogResult, even None, to the owning form before Click is raised. When the form is
    /// shown modally, a non-None value closes it.
    /// </summary>
    protected override void OnClick( EventArgs e )
    {
      Form form = this.FindForm();

      if( form != null )
      {
        form.DialogResult = this.DialogResult;
      }

      base.OnClick( e );
    }

    /// <summary>
    /// Escape closes an open dropdown and reports the key as handled, so it does not also reach the
    /// form's cancel handling. Every other key, and Escape while closed, goes to the base.
    /// </summary>
    protected override bool ProcessDialogKey( Keys keyData )
    {
      if( keyData == Keys.Escape )
      {
        if( this.DroppedDown )
        {
          this.DroppedDown = false;
          return true;
        }
      }

      return base.ProcessDialogKey( keyData );
    }

    /// <summary>
    /// Space is marked handled on key-down so the click happens only on release, in OnKeyUp.
    /// </summary>
    protected override void OnKeyDown( KeyEventArgs e )
    {
      base.OnKeyDown( e );

      if( e.Handled )
        return;

      if( e.KeyCode == Keys.Space )
        e.Handled = true;
    }

    /// <summary>
    /// A space release clicks unless a KeyUp handler already handled it. Keyboard clicks show no
    /// pressed look, because the mouse-down bit is never set here.
    /// </summary>
    protected override void OnKeyUp( KeyEventArgs e )
    {
      base.OnKeyUp( e );

      if( e.Handled )
        return;

      if( e.KeyCode == Keys.Space )
      {
        e.Handled = true;
        this.OnClick( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Repaints so UIState picks up the Focused bit.
    /// </summary>
    protected override void OnGotFocus( EventArgs e )
    {
      this.Invalidate();
      base.OnGotFocus( e );
    }

    /// <summary>
    /// Only the left button arms the click. isMousePressed records that the press began here, and
    /// isMouseDown drives the pressed drawing. The update at the end paints the new state at once.
    /// </summary>
    protected override void OnMouseDown( MouseEventArgs e )
    {
      if( e.Button == MouseButtons.Left )
      {
        m_flags[ MASK_isMouseDown ] = true;
        m_flags[ MASK_isMousePressed ] = true;

        this.Invalidate();

        // Takes focus on press, as a standard button does, when it can be selected and is not
        // already focused.
        if( this.CanSelect && !this.Focused )
        {
          this.Focus();
        }
      }

      base.OnMouseDown( e );
      this.Update();
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      // Clicks only for a left-button press that started on this button. The bits are cleared
      // before OnClick, so Click handlers see the button as released.
      if( ( e.Button == MouseButtons.Left ) && m_flags[ MASK_isMousePressed ] )
      {
        bool mouseDown = m_flags[ MASK_isMouseDown ];

        m_flags[ MASK_isMouseDown ] = false;
        m_flags[ MASK_isMousePressed ] = false;

        this.Invalidate();

        //mouse up outside the control does not click
        if( mouseDown )
        {
          Point screenPoint = this.PointToScreen( new Point( e.X, e.Y ) );

          if( User32.WindowFromPoint( new User32.POINT( screenPoint.X, screenPoint.Y ) ) == this.Handle )
          {
            this.OnClick( EventArgs.Empty );
          }
        }
      }

      base.OnMouseUp( e );
      this.Update();
    }

    /// <summary>
    /// While a press started here is held, leaving the client area drops the pressed look and
    /// coming back restores it. For example, drag out, back in and release clicks, while drag out
    /// and release does not.
    /// </summary>
    protected override void OnMouseMove( MouseEventArgs e )
    {
      if( ( e.Button != MouseButtons.None ) && m_flags[ MASK_isMousePressed ] )
      {
        // check if mouse button pressed was released outside the area of the button,
        // in that case, cancel the mousedown state so that the button appears
        // in the normal state instead.

        if( !this.ClientRectangle.Contains( e.X, e.Y ) )
        {
          if( m_flags[ MASK_isMouseDown ] == true )
          {
            m_flags[ MASK_isMouseDown ] = false;
            this.Invalidate();
          }
        }
        else
        {
          // the mouse is back inside the button while still pressed, so restore
          // the pressed appearance.

          if( m_flags[ MASK_isMouseDown ] == false )
          {
            m_flags[ MASK_isMouseDown ] = true;
            this.Invalidate();
          }
        }
      }

      base.OnMouseMove( e );
      this.Update();
    }

    /// <summary>
    /// Hover is tracked only through the enter and leave notifications. The synchronous update
    /// shows the hot state at once.
    /// </summary>
    protected override void OnMouseEnter( EventArgs e )
    {
      m_flags[ MASK_isMouseOver ] = true;

      this.Invalidate();
      this.Update();

      base.OnMouseEnter( e );
    }

    /// <summary>
    /// Clears the pressed look as well, but keeps isMousePressed, so OnMouseMove can restore the
    /// pressed look if the pointer comes back while the button is still held.
    /// </summary>
    protected override void OnMouseLeave( EventArgs e )
    {
      m_flags[ MASK_isMouseOver ] = false;
      m_flags[ MASK_isMouseDown ] = false;

      this.Invalidate();
      this.Update();

      base.OnMouseLeave( e );
    }

    /// <summary>
    /// Re-applies the auto-size mode on every size change, so a size set from outside is snapped
    /// back to the system metric. An open dropdown is moved along with the button.
    /// </summary>
    protected override void OnSizeChanged( EventArgs e )
    {
      this.UpdateSizeUsingAutoSize();

      if( ( m_dropDownContainer != null ) && ( m_dropDownContainer.Visible ) )
      {
        m_dropDownContainer.Relocate();
      }

      this.Invalidate();
      base.OnSizeChanged( e );
    }

    /// <summary>
    /// Paints the full client area with the current UIState, both parts of ButtonType and full
    /// opacity. The 12-argument overload is used, so themed combined painting can apply.
    /// </summary>
    protected virtual void PaintBackground( PaintEventArgs e )
    {
      Rectangle buttonRect = this.ClientRectangle;

      WinButton.PaintBackground( e, this.Theme, this.ForeColor, this.BackColor, buttonRect, this.UIState,
        this.BackgroundImage, this.BackgroundImageAlignment, this.ButtonType.BackgroundImageType, this.BackgroundImageStyle, this.ButtonType.ImageType, 1.0d );
    }

    protected virtual void PaintImage( PaintEventArgs e )
    {
      // Image cannot be painted onto background painted in visual manner.

      Xceed.UI.Adaptive.UserPreferenceTheme theme = this.Theme as Xceed.UI.Adaptive.UserPreferenceTheme;
      // Under visual rendering, PaintBackground already draws the glyph for these matching
      // background and image pairs, for example Combo with ScrollDown. Drawing the image again
      // would paint it twice.
      if( theme != null && theme.IsVisualRendered )
      {
        ButtonType buttonType = this.ButtonType;

        switch( buttonType.BackgroundImageType )
        {
          case ButtonBackgroundImageType.Close:
            {
              if( buttonType.ImageType == ButtonImageType.Close )
                return;
            }
            break;

          case ButtonBackgroundImageType.Combo:
            {
              if( buttonType.ImageType == ButtonImageType.ScrollDown )
                return;
            }
            break;

          case ButtonBackgroundImageType.SpinDown:
            {
              if( buttonType.ImageType == ButtonImageType.SpinDown )
                return;
            }
            break;

          case ButtonBackgroundImageType.SpinLeft:
            {
              if( buttonType.ImageType == ButtonImageType.SpinLeft )
                return;
            }
            break;

          case ButtonBackgroundImageType.SpinRight:
            {
              if( buttonType.ImageType == ButtonImageType.SpinRight )
                return;
            }
            break;

          case ButtonBackgroundImageType.SpinUp:
            {
              if( buttonType.ImageType == ButtonImageType.SpinUp )
                return;
            }
            break;

          case ButtonBackgroundImageType.Help:
            {
              if( buttonType.ImageType == ButtonImageType.Help )
                return;
            }
            break;

          case ButtonBackgroundImageType.Caption:
            {
              if( ( buttonType.ImageType == ButtonImageType.Minimize ) ||
                  ( buttonType.ImageType == ButtonImageType.Maximize ) ||
                  ( buttonType.ImageType == ButtonImageType.Restore ) )
                return;
            }
            break;
        }
      }

      Rectangle imageRect = this.ClientRectangle;
      // Shrinks the area by the margins. The top of ClientRectangle is 0, so Bottom equals Height.
      // For example, a 75x23 client area with 2-pixel margins on every side becomes (2, 2, 71,
      // 19).
      if( this.Margins != Margins.Empty )
      {
        imageRect = new Rectangle( imageRect.Left + this.Margins.Left,
                                   imageRect.Top + this.Margins.Top,
                                   imageRect.Width - this.Margins.Right - this.Margins.Left,
                                   imageRect.Bottom - this.Margins.Bottom - this.Margins.Top );
      }

      WinButton.PaintImage( e, this.Theme, imageRect, this.UIState, this.ForeColor, this.BackColor, this.ButtonType.ImageType, this.Image, this.ImageAlign );
    }

    /// <summary>
    /// Applies the same margin shrink as PaintImage. Text is drawn disabled only when UIState is
    /// disabled, and alignment is mirrored for right-to-left text.
    /// </summary>
    protected virtual void PaintText( PaintEventArgs e )
    {
      Rectangle textRect = this.ClientRectangle;
      if( this.Margins != Margins.Empty )
      {
        textRect = new Rectangle( textRect.Left + this.Margins.Left,
                                  textRect.Top + this.Margins.Top,
                                  textRect.Width - this.Margins.Right - this.Margins.Left,
                                  textRect.Bottom - this.Margins.Bottom - this.Margins.Top );
      }
      WinButton.PaintText( e, textRect, this.TextAlign, this.RightToLeft == RightToLeft.Yes, this.Font, this.Text, this.ForeColor, this.BackColor, !this.UIState.IsDisabled, this.UseMnemonic );
    }

    /// <summary>
    /// Order matters: the background is painted first, then the image and then the text over it.
    /// While PaintIdleButton is drawing, these steps are skipped and only the base raises Paint.
    /// </summary>
    protected override void OnPaint( PaintEventArgs e )
    {
      if( !m_paintHandledBefore )
      {
        this.PaintBackground( e );
        this.PaintImage( e );
        this.PaintText( e );
      }

      base.OnPaint( e );
    }

    /// <summary>
    /// Draws this button's look in its idle state into a caller's PaintEventArgs, filling its clip
    /// rectangle, with text supplied by the caller. An empty clip rectangle paints nothing.
    /// </summary>
    internal void PaintIdleButton( PaintEventArgs e, string text )
    {
      if( e.ClipRectangle.Height <= 0 )
        return;

      if( e.ClipRectangle.Width <= 0 )
        return;

      // Set before calling OnPaint, so OnPaint only raises Paint handlers instead of repainting
      // over this drawing. The finally block clears it even if drawing throws.
      m_paintHandledBefore = true;

      Rectangle textRect = e.ClipRectangle;

      if( this.Margins != Margins.Empty )
      {
        textRect = new Rectangle( textRect.Left + this.Margins.Left,
                                  textRect.Top + this.Margins.Top,
                                  textRect.Width - this.Margins.Right - this.Margins.Left,
                                  textRect.Height - this.Margins.Bottom - this.Margins.Top );
      }

      try
      {
        // State 0 means no hot, pressed, default, focused or flat bits. The text's enabled flag
        // still comes from the real UIState.
        ButtonUIState idleButtonUIState = new ButtonUIState( 0 );

        // The 11-argument overload passes ButtonImageType.User, so none of the themed
        // combined-button branches that need a matching image type are taken.
        WinButton.PaintBackground( e, this.Theme, this.ForeColor, this.BackColor, textRect, idleButtonUIState,
          this.BackgroundImage, this.BackgroundImageAlignment, this.ButtonType.BackgroundImageType, this.BackgroundImageStyle, 1.0d );
        WinButton.PaintImage( e, this.Theme, textRect, idleButtonUIState, this.ForeColor, this.BackColor, this.ButtonType.ImageType, this.Image, this.ImageAlign );
        WinButton.PaintText( e, textRect, this.TextAlign, this.RightToLeft == RightToLeft.Yes, this.Font, text, this.ForeColor, this.BackColor, !this.UIState.IsDisabled, this.UseMnemonic );

        this.OnPaint( e );
      }
      finally
      {
        m_paintHandledBefore = false;
      }
    }

    #endregion

    #region SupportDropDown Members
    /// <summary>
    /// Another ISupportDropDown that this button handles, kept in the property store. The copy
    /// constructor clears it.
    /// </summary>
    internal ISupportDropDown HandledISupportDropDown
    {
      get
      {
        return this.Properties[ HandledISupportDropDownKey ] as ISupportDropDown;
      }
      set
      {
        // Refusing the button itself prevents it from pointing at itself. Assigning null removes
        // the entry instead of storing null.
        if( value == this )
          throw new ArgumentException( "A control cannot set itself as its dropdown control." );

        if( value == null )
        {
          this.RemovePropertyValue( HandledISupportDropDownKey );
        }
        else
        {
          this.Properties[ HandledISupportDropDownKey ] = value;
        }
      }
    }

    #endregion

    #region Internal Static Helper Methods for Helper Classes

    #region PaintText Static Method

    /// <summary>
    /// Mirrors left and right alignments when rightToLeft is true. For example, TopLeft becomes
    /// TopRight. The three Center alignments stay as they are.
    /// </summary>
    internal static void PaintText( PaintEventArgs e, Rectangle rectangle, ContentAlignment textAlign, bool rightToLeft, Font font, string text, Color foreColor, Color backColor, bool enabled, bool useMnemonics )
    {
      bool shouldHandleTextAlign = true;

      switch( textAlign )
      {
        case ContentAlignment.TopLeft:
          {
            if( shouldHandleTextAlign && rightToLeft )
              textAlign = ContentAlignment.TopRight;
          }
          break;

        case ContentAlignment.BottomLeft:
          {
            if( shouldHandleTextAlign && rightToLeft )
              textAlign = ContentAlignment.BottomRight;
          }
          break;

        case ContentAlignment.MiddleLeft:
          {
            if( shouldHandleTextAlign && rightToLeft )
              textAlign = ContentAlignment.MiddleRight;
          }
          break;

        case ContentAlignment.TopRight:
          {
            if( shouldHandleTextAlign && rightToLeft )
              textAlign = ContentAlignment.TopLeft;
          }
          break;

        case ContentAlignment.BottomRight:
          {
            if( shouldHandleTextAlign && rightToLeft )
              textAlign = ContentAlignment.BottomLeft;
          }
          break;

        case ContentAlignment.MiddleRight:
          {
            if( shouldHandleTextAlign && rightToLeft )
              textAlign = ContentAlignment.MiddleLeft;
          }
          break;
      }

      // With mnemonics on, a per-call copy of the shared format is set to show hotkey prefixes, so
      // "&Save" draws an underlined S. The using block disposes that copy after drawing.
      if( useMnemonics )
      {
        using( StringFormat format = ( StringFormat )WinButton.GenericDefaultStringFormat.Clone() )
        {
          format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
          Xceed.Utils.Drawing.DrawTool.DrawString( e.Graphics, rectangle, text, font, foreColor, backColor, enabled, textAlign, format );
        }
      }
      else
      {
        Xceed.Utils.Drawing.DrawTool.DrawString( e.Graphics, rectangle, text, font, foreColor, backColor, enabled, textAlign, WinButton.GenericDefaultStringFormat );
      }
    }
    #endregion

    #region PaintImage Static Method

    /// <summary>
    /// Chooses how each ButtonImageType is drawn: theme glyphs receive uiState and draw the state
    /// themselves, embedded icons go through PaintIcon, and font glyphs go through DrawTool. Types
    /// without a case, and User, draw the caller's image when it is not null.
    /// </summary>
    internal static void PaintImage( PaintEventArgs e, Theme theme, Rectangle rectangle, ButtonUIState uiState,
                                     Color foreColor, Color backColor, 
                                     ButtonImageType imageType, Image image, ContentAlignment imageAlign )
    {
      switch( imageType )
      {
        case ButtonImageType.HorizontalChevron:
          {
            theme.PaintHorizontalChevronGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0d );
          }
          break;

        case ButtonImageType.VerticalChevron:
          {
            theme.PaintVerticalChevronGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0d );
          }
          break;

        case ButtonImageType.Close:
          {
            theme.PaintCloseGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0d );
          }
          break;

        case ButtonImageType.HelpContents:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.HelpContents.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.Copy:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Copy.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.Expand:
          {
            // Glyphs drawn outside the theme move one pixel down and right while pressed, which
            // gives a pushed-in look. The same offset is applied in the cases below and in
            // PaintIcon.
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }

            theme.PaintTree( e.Graphics, rectangle, new TreeUIState( 0 ), foreColor, backColor, 1.0d );
          }
          break;

        case ButtonImageType.Collapse:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }

            theme.PaintTree( e.Graphics, rectangle, new TreeUIState( TreeUIState.Expanded ), foreColor, backColor, 1.0d );
          }
          break;

        case ButtonImageType.Current:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Current.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.Cut:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Cut.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.Delete:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Delete.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.DiagonalPin:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }

            // Drawn with the private font that the static constructor registered, at 0.8 of the
            // rectangle's scale.
            Xceed.Utils.Drawing.DrawTool.DrawStringAsGlyphWithPrivateFontManager( e.Graphics, rectangle, "VisualUI", 0.8f, "C", foreColor, backColor, !uiState.IsDisabled, 1.0d );
          }
          break;

        case ButtonImageType.Edit:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Edition.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.Error:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Error.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.Find:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Find.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.FindInFiles:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.FindInFiles.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.FullScreen:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.FullScreen.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.Help:
          {
            int glyphSide = ( int )Math.Round( Math.Max( 0.1, Math.Min( rectangle.Width, rectangle.Height ) ) );
            Xceed.Utils.Drawing.DrawTool.CalculateGlyphWithAlign( rectangle, new Size( glyphSide, glyphSide ), imageAlign );
            theme.PaintHelpGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0d );
          }
          break;

        case ButtonImageType.HorizontalPin:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }

            Xceed.Utils.Drawing.DrawTool.DrawStringAsGlyphWithPrivateFontManager( e.Graphics, rectangle, "VisualUI", 0.8f, "B", foreColor, backColor, !uiState.IsDisabled, 1.0d );
          }
          break;

        case ButtonImageType.HelpIndex:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.HelpIndex.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.Insertion:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Insertion.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.Maximize:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }

            Xceed.Utils.Drawing.DrawTool.DrawStringAsGlyph( e.Graphics, rectangle, "Marlett", 0.8f, "1", foreColor, backColor, !uiState.IsDisabled, 1.0d );
          }
          break;

        case ButtonImageType.Minimize:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }

            Xceed.Utils.Drawing.DrawTool.DrawStringAsGlyph( e.Graphics, rectangle, "Marlett", 0.8f, "0", foreColor, backColor, !uiState.IsDisabled, 1.0d );
          }
          break;

        case ButtonImageType.Minus:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }

            Xceed.Utils.Drawing.DrawTool.DrawStringAsGlyph( e.Graphics, rectangle, "Arial", 0.95f, "-", foreColor, backColor, !uiState.IsDisabled, 1.0d );
          }
          break;

        case ButtonImageType.File:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.File.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.NewFile:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.NewFile.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.Check:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }

            Xceed.Utils.Drawing.DrawTool.DrawStringAsGlyph( e.Graphics, rectangle, "Marlett", 0.8f, "a", foreColor, backColor, !uiState.IsDisabled, 1.0d );
          }
          break;

        case ButtonImageType.OpenFile:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.OpenFile.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.Paste:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Paste.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.Plus:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }

            Xceed.Utils.Drawing.DrawTool.DrawStringAsGlyph( e.Graphics, rectangle, "Arial", 0.95f, "+", foreColor, backColor, !uiState.IsDisabled, 1.0d );
          }
          break;

        case ButtonImageType.Preview:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Preview.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.Print:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Print.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.Redo:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Redo.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.Restore:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }

            Xceed.Utils.Drawing.DrawTool.DrawStringAsGlyph( e.Graphics, rectangle, "Marlett", 0.8f, "2", foreColor, backColor, !uiState.IsDisabled, 1.0d );
          }
          break;

        case ButtonImageType.Save:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Save.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.SaveAll:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.SaveAll.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.ScrollDown:
          {
            theme.PaintScrollDownGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0d );
          }
          break;

        case ButtonImageType.ScrollUp:
          {
            theme.PaintScrollUpGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0d );
          }
          break;

        case ButtonImageType.ScrollLeft:
          {
            theme.PaintScrollLeftGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0d );
          }
          break;

        case ButtonImageType.ScrollRight:
          {
            theme.PaintScrollRightGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0d );
          }
          break;

        case ButtonImageType.Search:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Search.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.SpinDown:
          {
            theme.PaintSpinDownGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0d );
          }
          break;

        case ButtonImageType.SpinUp:
          {
            theme.PaintSpinUpGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0d );
          }
          break;

        case ButtonImageType.SpinLeft:
          {
            theme.PaintSpinLeftGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0d );
          }
          break;

        case ButtonImageType.SpinRight:
          {
            theme.PaintSpinRightGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0d );
          }
          break;

        case ButtonImageType.Play:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Play.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.Exclamation:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Exclamation.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.Undo:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Undo.ico", imageAlign, ImageStyle.Stretch, uiState, 1.0d );
          }
          break;

        case ButtonImageType.VerticalPin:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }

            Xceed.Utils.Drawing.DrawTool.DrawStringAsGlyphWithPrivateFontManager( e.Graphics, rectangle, "VisualUI", 0.8f, "D", foreColor, backColor, !uiState.IsDisabled, 1.0d );
          }
          break;

        // User and any unlisted type share this branch. A null image leaves the area showing only
        // the background.
        case ButtonImageType.User:
        default:
          {
            if( image != null )
            {
              Xceed.Utils.Drawing.DrawTool.DrawTrueImage( e.Graphics, rectangle, image, imageAlign, !uiState.IsDisabled, 1.0d );
            }
          }
          break;
      }
    }
    #endregion

    #region PaintBackground Static Method

    #region Xceed.Drawing overloaded PaintBackground (big boy)

    /// <summary>
    /// Convenience overload that passes ButtonImageType.User as the image type. With that value,
    /// the themed branches that draw a combined button and glyph never apply, and Caption falls
    /// through to its caption background.
    /// </summary>
    internal static void PaintBackground( PaintEventArgs e, Theme theme, Color foreColor, Color backColor, Rectangle rectangle, ButtonUIState uiState, Image backgroundImage,
      ContentAlignment backgroundImageAlignment, ButtonBackgroundImageType backgroundImageType,
      ImageStyle backgroundImageStyle, double opacity )
    {
      WinButton.PaintBackground( e, theme, foreColor, backColor, rectangle, uiState, backgroundImage, backgroundImageAlignment,
        backgroundImageType, backgroundImageStyle, ButtonImageType.User, opacity );
    }

    /// <summary>
    /// Fills the rectangle with backColor first, so themes that leave pixels unpainted show the
    /// button color. Background types without a case, including Standard, use the theme's plain
    /// button.
    /// </summary>
    internal static void PaintBackground( PaintEventArgs e, Theme theme, Color foreColor, Color backColor, Rectangle rectangle, ButtonUIState uiState, Image backgroundImage,
      ContentAlignment backgroundImageAlignment, ButtonBackgroundImageType backgroundImageType,
      ImageStyle backgroundImageStyle, ButtonImageType buttonImageType, double opacity )
    {
      using( SolidBrush background = new SolidBrush( backColor ) )
      {
        e.Graphics.FillRectangle( background, rectangle );
      }

      switch( backgroundImageType )
      {
        case ButtonBackgroundImageType.User:
          {
            // Only a user background image is offset by one pixel when pressed. Themed backgrounds
            // receive uiState and show the pressed state themselves.
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }

            Xceed.Utils.Drawing.DrawTool.DrawImage( e.Graphics, rectangle, backgroundImage, backgroundImageAlignment, (Xceed.Utils.Drawing.ImageStyle)backgroundImageStyle, !uiState.IsDisabled, opacity );
          }
          break;

        case ButtonBackgroundImageType.Combo:
          {
            Xceed.UI.Adaptive.UserPreferenceTheme userPreferenceTheme = theme as Xceed.UI.Adaptive.UserPreferenceTheme;
            // A full themed combo button is drawn only when the theme renders visually and the
            // image type is ScrollDown. PaintImage skips its own glyph in exactly that case.
            if( userPreferenceTheme != null && userPreferenceTheme.IsVisualRendered && buttonImageType == ButtonImageType.ScrollDown )
            {
              theme.PaintComboBoxButton( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                backgroundImageAlignment, backgroundImageStyle, opacity );
            }
            else
            {
              theme.PaintComboBoxButtonBackground( e.Graphics, rectangle, uiState, foreColor, backColor, opacity );
            }
          }
          break;

        case ButtonBackgroundImageType.Close:
          {
            Xceed.UI.Adaptive.UserPreferenceTheme userPreferenceTheme = theme as Xceed.UI.Adaptive.UserPreferenceTheme;
            if( userPreferenceTheme != null && userPreferenceTheme.IsVisualRendered && buttonImageType == ButtonImageType.Close )
            {
              theme.PaintCloseButton( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                backgroundImageAlignment, backgroundImageStyle, opacity );
            }
            else
            {
              theme.PaintCloseButtonBackground( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                backgroundImageAlignment, backgroundImageStyle, opacity );
            }
          }
          break;

        case ButtonBackgroundImageType.ToolBar:
          {
            theme.PaintToolBarButton( e.Graphics, rectangle, uiState, foreColor, backColor, opacity );
          }
          break;

        case ButtonBackgroundImageType.Caption:
          {
            Xceed.UI.Adaptive.UserPreferenceTheme userPreferenceTheme = theme as Xceed.UI.Adaptive.UserPreferenceTheme;
            // Under visual rendering the caption image type chooses a themed minimize, maximize or
            // restore button. Any other image type, or a theme without visual rendering, gets the
            // plain caption background.
            if( userPreferenceTheme != null && userPreferenceTheme.IsVisualRendered )
            {
              if( buttonImageType == ButtonImageType.Minimize )
              {
                theme.PaintMinimizeButton( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                  backgroundImageAlignment, backgroundImageStyle, opacity );
              }
              else if( buttonImageType == ButtonImageType.Maximize )
              {
                theme.PaintMaximizeButton( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                  backgroundImageAlignment, backgroundImageStyle, opacity );
              }
              else if( buttonImageType == ButtonImageType.Restore )
              {
                theme.PaintRestoreButton( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                  backgroundImageAlignment, backgroundImageStyle, opacity );
              }
              else
              {
                theme.PaintCaptionButtonBackground( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                  backgroundImageAlignment, backgroundImageStyle, opacity );
              }
            }
            else
            {
              theme.PaintCaptionButtonBackground( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                backgroundImageAlignment, backgroundImageStyle, opacity );
            }
          }
          break;

        case ButtonBackgroundImageType.Help:
          {
            Xceed.UI.Adaptive.UserPreferenceTheme userPreferenceTheme = theme as Xceed.UI.Adaptive.UserPreferenceTheme;
            if( userPreferenceTheme != null && userPreferenceTheme.IsVisualRendered && buttonImageType == ButtonImageType.Help )
            {
              theme.PaintHelpButton( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                backgroundImageAlignment, backgroundImageStyle, opacity );
            }
            else
            {
              theme.PaintHelpButtonBackground( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                backgroundImageAlignment, backgroundImageStyle, opacity );
            }
          }
          break;

        case ButtonBackgroundImageType.SpinDown:
          {
            Xceed.UI.Adaptive.UserPreferenceTheme userPreferenceTheme = theme as Xceed.UI.Adaptive.UserPreferenceTheme;
            if( userPreferenceTheme != null && userPreferenceTheme.IsVisualRendered && buttonImageType == ButtonImageType.SpinDown )
            {
              theme.PaintSpinDownButton( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                backgroundImageAlignment, backgroundImageStyle, opacity );
            }
            else
            {
              theme.PaintSpinDownButtonBackground( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                backgroundImageAlignment, backgroundImageStyle, opacity );
            }
          }
          break;

        case ButtonBackgroundImageType.SpinLeft:
          {
            Xceed.UI.Adaptive.UserPreferenceTheme userPreferenceTheme = theme as Xceed.UI.Adaptive.UserPreferenceTheme;
            if( userPreferenceTheme != null && userPreferenceTheme.IsVisualRendered && buttonImageType == ButtonImageType.SpinLeft )
            {
              theme.PaintSpinLeftButton( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                backgroundImageAlignment, backgroundImageStyle, opacity );
            }
            else
            {
              theme.PaintSpinLeftButtonBackground( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                backgroundImageAlignment, backgroundImageStyle, opacity );
            }
          }
          break;

        case ButtonBackgroundImageType.SpinRight:
          {
            Xceed.UI.Adaptive.UserPreferenceTheme userPreferenceTheme = theme as Xceed.UI.Adaptive.UserPreferenceTheme;
            if( userPreferenceTheme != null && userPreferenceTheme.IsVisualRendered && buttonImageType == ButtonImageType.SpinRight )
            {
              theme.PaintSpinRightButton( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                backgroundImageAlignment, backgroundImageStyle, opacity );
            }
            else
            {
              theme.PaintSpinRightButtonBackground( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                backgroundImageAlignment, backgroundImageStyle, opacity );
            }
          }
          break;

        case ButtonBackgroundImageType.SpinUp:
          {
            Xceed.UI.Adaptive.UserPreferenceTheme userPreferenceTheme = theme as Xceed.UI.Adaptive.UserPreferenceTheme;
            if( userPreferenceTheme != null && userPreferenceTheme.IsVisualRendered && buttonImageType == ButtonImageType.SpinUp )
            {
              theme.PaintSpinUpButton( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                backgroundImageAlignment, backgroundImageStyle, opacity );
            }
            else
            {
              theme.PaintSpinUpButtonBackground( e.Graphics, rectangle, uiState, foreColor, backColor, backgroundImage,
                backgroundImageAlignment, backgroundImageStyle, opacity );
            }
          }
          break;

        // Toolbar and chevron backgrounds ignore the background image and its alignment and style
        // arguments.
        case ButtonBackgroundImageType.Chevron:
          {
            theme.PaintHorizontalChevronButtonBackground( e.Graphics, rectangle, uiState, foreColor, backColor, opacity );
          }
          break;

        default:
          {
            theme.PaintButton( e.Graphics, rectangle, uiState, foreColor, backColor, opacity );
          }
          break;
      }
    }
    #endregion

    #endregion

    #endregion Helper Methods for Helper Classes

    #region Internal Methods

    /// <summary>
    /// A mnemonic may fire only while the button is both enabled and visible.
    /// </summary>
    internal bool CanProcessMnemonic()
    {
      if( !this.Enabled || !this.Visible )
        return false;

      return true;
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Returns without checking when the instance was unlocked in the designer or by the
    /// strong-name-protected constructor. Otherwise the license is verified, and any failure
    /// propagates to the constructor.
    /// </summary>
    internal void VerifyLicense()
    {
      if( m_fullyUnlock )
        return;

      Licenser.VerifyLicense();
    }

    /// <summary>
    /// Loads the named embedded icon from this assembly on each paint and disposes it after
    /// drawing. The resource must exist, because a missing name yields a null stream and
    /// Image.FromStream fails.
    /// </summary>
    private static void PaintIcon( System.Drawing.Graphics graphics, System.Drawing.Rectangle rectangle, string imageName,
      System.Drawing.ContentAlignment imageAlign, Xceed.UI.ImageStyle imageStyle, Xceed.UI.ButtonUIState uiState, double opacity )
    {
      if( uiState.IsDown == true )
      {
        rectangle.Offset( 1, 1 );
      }

      using( Stream resource = typeof( WinButton ).Assembly.GetManifestResourceStream( imageName ) )
      {
        Image image = Image.FromStream( resource );
        Xceed.Utils.Drawing.DrawTool.DrawImage( graphics, rectangle, image, imageAlign, (Xceed.Utils.Drawing.ImageStyle)imageStyle, !uiState.IsDisabled, opacity );
        image.Dispose();
      }
    }

    #endregion
  }
}
