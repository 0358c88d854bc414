/*
 * Implements a themed, owner-drawn push button that can also host a drop-down control, and
 * provides static painting routines that other code in the assembly can reuse to draw buttons.
 * Most settings live in the base class's sparse Properties store under static object keys, and a
 * setter removes the entry when the value returns to its default, so ShouldSerialize methods can
 * simply test whether a key is present. Mouse, keyboard, window messages and simulated pushes all
 * update bits in one BitVector32, and then call Invalidate and often Update. UIState turns those
 * bits into a ButtonUIState that drives the background, image and text passes in OnPaint. The
 * drop-down lives in a DropDownContainer that is created lazily and that this button owns and
 * disposes.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using System.Windows.Forms;
using System.Security.Permissions;
using Xceed.UI;
using Xceed.UI.Adaptive;
using Xceed.Utils.Win32;
using Xceed.Utils.Drawing;

namespace Xceed.Editors
{
  /// <summary>
  /// A button control that paints itself. It implements IButtonControl so a form can use it as its
  /// accept or cancel button, ISupportDropDown to open a hosted control below or beside it, and
  /// ICloneable through a protected copy constructor. The designer attribute points the Windows
  /// Forms designer at a separate design-time type by name, so that type is loaded only at design
  /// time.
  /// </summary>
  [ToolboxItem( true )]
  [Designer( "Xceed.Editors.Design.WinButtonDesigner,Xceed.Editors.Design" )]
  [ToolboxBitmap( typeof( WinButton ) )]
  public class WinButton: ThemedControl, IButtonControl, ISupportDropDown, ICloneable
  {
    #region Constructors

    /// <summary>
    /// Runs once per type, before any instance is built, so the masks below are ready when the
    /// first constructor touches m_flags.
    /// </summary>
    static WinButton()
    {
      // Since this control now needs VisualUI font, this will explicitly register a private font resource to enable use of this font internally,
      // even if this font is not installed as a local font.
      Xceed.Utils.Drawing.PrivateFontManager.AddFontResource( "Xceed.Editors.Resources.Visualui.TTF" );

      // Each CreateMask call returns the next bit after the one passed in, so the six masks are 1,
      // 2, 4, 8, 16 and 32, and all six state flags share the single 32-bit m_flags vector without
      // overlapping.
      MASK_isDefault = BitVector32.CreateMask();
      MASK_isMouseDown = BitVector32.CreateMask( MASK_isDefault );
      MASK_isMouseOver = BitVector32.CreateMask( MASK_isMouseDown );
      MASK_useMnemonics = BitVector32.CreateMask( MASK_isMouseOver );
      MASK_isMousePressed = BitVector32.CreateMask( MASK_useMnemonics );
      MASK_inButtonUp = BitVector32.CreateMask( MASK_isMousePressed );
    }
    /// <summary>
    /// Public constructor used by code and by the designer. It settles licensing first and then
    /// applies the control styles shared by every constructor.
    /// </summary>
    public WinButton()
    {
      // In the designer, LicenseManager reports design-time usage. The instance is then marked
      // unlocked so later VerifyLicense calls return at once.
      if( System.ComponentModel.LicenseManager.UsageMode
        == System.ComponentModel.LicenseUsageMode.Designtime )
      {
        m_fullyUnlock = true;
      }
      else
      {
        // At run time the license is checked here. Any exception it throws stops construction
        // before Initialize runs.
        this.VerifyLicense();
      }

      // Control styles and the mnemonic default are set after licensing, so a failed check leaves
      // no half-configured control.
      this.Initialize();
    }
    /// <summary>
    /// This constructor is guarded by link and inheritance demands for the strong-name key below,
    /// so only callers or subclasses signed with that key can bind to it. It marks the instance
    /// unlocked without calling VerifyLicense.
    /// </summary>
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = StrongNamePublicKey ),
      StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = StrongNamePublicKey )]
    public WinButton( Type callerType )
    {
      m_fullyUnlock = true;

      this.Initialize();
    }
    /// <summary>
    /// Goes through the public constructor so licensing and Initialize run first, then stores the
    /// appearance through the ButtonType setter, which also invalidates and raises
    /// ButtonTypeChanged.
    /// </summary>
    public WinButton( ButtonType buttonType )
      : this()
    {
      this.ButtonType = buttonType;
    }
    /// <summary>
    /// Same chaining as above. Text goes through the overridden setter, which also invalidates.
    /// </summary>
    public WinButton( string text )
      : this()
    {
      this.Text = text;
    }
    /// <summary>
    /// Copy constructor behind Clone. The base copy runs first, then this class's own state is
    /// copied over.
    /// </summary>
    protected WinButton( WinButton template )
      : base( template )
    {
      m_fullyUnlock = template.m_fullyUnlock;

      this.Initialize();

      // Replaces the whole flag vector, including the UseMnemonic bit that Initialize just set, so
      // the copy keeps the template's mnemonic, default-button and transient mouse bits.
      m_flags = template.m_flags;

      // The handled drop-down link belongs to the template and is not carried to the copy.
      this.HandledISupportDropDown = null;

      // A drop-down container is duplicated only when the template has one, and the copy is bound
      // to this new button as its owner.
      if( template.m_dropDownContainer != null )
      {
        m_dropDownContainer = new DropDownContainer( template.m_dropDownContainer, this );
      }
    }

    /// <summary>
    /// Shared style setup for all constructors. The button paints everything itself with double
    /// buffering and repaints on every resize.
    /// </summary>
    private void Initialize()
    {
      this.SetStyle( ControlStyles.Opaque, false );
      this.SetStyle( ControlStyles.SupportsTransparentBackColor, true );
      this.SetStyle( ControlStyles.DoubleBuffer, true );
      this.SetStyle( ControlStyles.UserPaint, true );
      this.SetStyle( ControlStyles.AllPaintingInWmPaint, true );
      this.SetStyle( ControlStyles.ResizeRedraw, true );
      // Turning off standard click handling stops the base Control from raising Click on mouse-up.
      // OnMouseUp, the Space key handling, WndProc and PerformClick raise Click themselves, which
      // avoids a second Click event.
      this.SetStyle( ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, false );
      // Goes through the property so the mnemonic bit in m_flags is set and a repaint is queued.
      this.UseMnemonic = true;
    }

    /// <summary>
    /// When the parent is a WinTextBox, the button docks to the trailing edge: right for
    /// left-to-right text and left when RightToLeft is Yes. Anywhere else, docking is cleared.
    /// </summary>
    public void ResetDock()
    {
      if( this.Parent != null && this.Parent is WinTextBox )
      {
        if( this.RightToLeft == RightToLeft.Yes )
          this.Dock = DockStyle.Left;
        else
          this.Dock = DockStyle.Right;
      }
      else
      {
        this.Dock = DockStyle.None;
      }
    }

    /// <summary>
    /// Redeclared with new and passing straight through to base.Dock, so that ResetDock above is
    /// the reset method the designer pairs with this property by the Reset&lt;Name&gt; naming
    /// convention.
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
    /// Subclasses can override this to give built-in padding. The Margins getter falls back to it,
    /// and the setter and ShouldSerializeMargins compare against it.
    /// </summary>
    protected internal virtual Margins DefaultMargins
    {
      get
      {
        return Xceed.Editors.Margins.Empty;
      }
    }
    /// <summary>
    /// Acts only when the current value differs from the default. It drops the stored entry so the
    /// getter falls back to DefaultMargins again, then repaints and notifies.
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
    /// Found by the Windows Forms designer through its ShouldSerialize&lt;Name&gt; naming
    /// convention. Margins are written out only when they differ from the default.
    /// </summary>
    private bool ShouldSerializeMargins()
    {
      return ( this.Margins != this.DefaultMargins );
    }

    /// <summary>
    /// Like every event in this class, handlers are kept in the component's Events list under a
    /// private static key instead of in a delegate field, so an event with no subscribers costs
    /// nothing per instance.
    /// </summary>
    [Description( "Raised when the value of the Margins property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler MarginsChanged
    {
      add
      {
        this.Events.AddHandler( MarginsChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( MarginsChangedEventKey, value );
      }
    }

    /// <summary>
    /// Raises the handlers stored under the matching key through the base class's RaiseEvent.
    /// Subclasses can override this to react before or instead of the handlers.
    /// </summary>
    protected virtual void OnMarginsChanged( EventArgs e )
    {
      this.RaiseEvent( MarginsChangedEventKey, e );
    }

    /// <summary>
    /// Spacing in pixels that PaintImage, PaintText and PaintIdleButton subtract from the client
    /// rectangle before drawing. A null result from the store means nothing is stored, so the
    /// default applies.
    /// </summary>
    [Description( "The width of the button's margins, in pixels." )]
    [Category( "Appearance" )]
    public Margins Margins
    {
      get
      {
        object oMargins = this.GetPropertyValue( MarginsKey );

        if( oMargins != null )
        {
          return ( ( Margins ) oMargins );
        }

        return this.DefaultMargins;
      }
      set
      {
        // Assigning the current value changes nothing and raises no event.
        if( value.Equals( this.Margins ) )
        {
          return;
        }

        // A value equal to the default is not stored. Reset removes any stored entry, so
        // ShouldSerializeMargins turns false.
        if( value == this.DefaultMargins )
        {
          this.ResetMargins();
          return;
        }

        this.Properties[ MarginsKey ] = value;
        this.Invalidate();
        this.OnMarginsChanged( EventArgs.Empty );
      }
    }

    #endregion

    #region DialogResult Property

    /// <summary>
    /// Value that OnClick copies to the parent form's DialogResult. The default None is never
    /// stored, so only a non-None value takes space in the property store.
    /// </summary>
    [Description( "The value that is returned to the parent form when the button is clicked." )]
    [Category( "Behavior" )]
    [DefaultValue( DialogResult.None )]
    public DialogResult DialogResult
    {
      get
      {
        if( this.IsPropertyDefined( DialogResultKey ) )
        {
          return ( DialogResult ) this.GetPropertyValue( DialogResultKey );
        }

        return DialogResult.None;
      }
      set
      {
        // Compares against the stored boxed entry, so repeating the value that is already stored
        // is a no-op.
        if( Object.Equals( value, this.GetPropertyValue( DialogResultKey ) ) )
        {
          return;
        }

        // Rejects integers cast to DialogResult that the enum does not define, so bad values throw
        // InvalidEnumArgumentException instead of reaching the form.
        if( Enum.IsDefined( typeof( DialogResult ), value ) )
        {
          // None is the default that the getter returns when nothing is stored, so the entry is
          // removed rather than set.
          if( value == DialogResult.None )
          {
            this.RemovePropertyValue( DialogResultKey );
          }
          else
          {
            this.Properties[ DialogResultKey ] = value;
          }

          this.OnDialogResultChanged( EventArgs.Empty );
          return;
        }

        throw new InvalidEnumArgumentException( "value", ( int ) value, typeof( DialogResult ) );
      }
    }
    [Description( "Raised when the value of the DialogResult property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler DialogResultChanged
    {
      add
      {
        this.Events.AddHandler( DialogResultChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( DialogResultChangedEventKey, value );
      }
    }

    protected virtual void OnDialogResultChanged( EventArgs e )
    {
      this.RaiseEvent( DialogResultChangedEventKey, e );
    }

    #endregion

    #region SimulatePush Methods

    /// <summary>
    /// With simulatePush false this is a plain PerformClick. With true, the button is drawn pressed
    /// at once, and Click is raised later when the timer fires and
    /// Timer_ReleaseSimulatePushAndPerformClick releases the push.
    /// </summary>
    public void PerformClick( bool simulatePush )
    {
      if( !simulatePush )
      {
        this.PerformClick();
        return;
      }

      // Invalidate followed by Update paints the pressed look right away, before the timer delay
      // begins.
      m_flags[ MASK_isMouseDown ] = true;
      this.Invalidate();
      this.Update();

      // A Windows Forms timer ticks on the UI thread. Its Interval is not set here, so the library
      // default of 100 milliseconds decides how long the button looks pressed.
      Timer timer = new Timer();
      // The timer is kept in the property store so Dispose can stop it if the button goes away
      // before the tick. A second call replaces the stored reference. The earlier timer still
      // ticks once and disposes itself through its handler.
      this.Properties[ TimerKey ] = timer;

      timer.Tick += new EventHandler( this.Timer_ReleaseSimulatePushAndPerformClick );
      timer.Start();
    }

    /// <summary>
    /// Clicks the button from code, for example from ProcessMnemonic. It respects validation, so a
    /// container whose validation fails blocks the click.
    /// </summary>
    public void PerformClick()
    {
      // A disabled, hidden or otherwise unselectable button ignores programmatic clicks.
      if( !this.CanSelect )
        return;

      bool validate = true;
      // Validating the containing form or user control first gives focus-leaving controls the
      // chance to reject their values, as a real click would. With no ContainerControl above it,
      // validation counts as passed.
      IContainerControl container = this.GetContainerControl();
      if( container != null )
      {
        ContainerControl ctr = container as ContainerControl;
        if( ctr != null )
        {
          validate = ctr.Validate();
        }
      }

      if( validate )
      {
        this.Invalidate();
        // OnClick also pushes DialogResult to the form before the base Click event fires.
        this.OnClick( EventArgs.Empty );
      }
    }

    #endregion
           
    #region DefaultSize Property

    /// <summary>
    /// Size used when the designer or code creates the button without an explicit size: 75 by 23
    /// pixels.
    /// </summary>
    protected override Size DefaultSize
    {
      get
      {
        return new Size( 75, 23 );
      }
    }

    #endregion

    #region BackgroundImageAlignment Property

    /// <summary>
    /// Where the background image sits when the background type is User. MiddleCenter is the
    /// default and is never stored.
    /// </summary>
    [Description( "The alignment of the button's background image." )]
    [Category( "Appearance" )]
    [DefaultValue( typeof( ContentAlignment ), "MiddleCenter" )]
    public ContentAlignment BackgroundImageAlignment
    {
      get
      {
        if( this.IsPropertyDefined( BackgroundImageAlignmentKey ) )
        {
          return ( ContentAlignment ) this.GetPropertyValue( BackgroundImageAlignmentKey );
        }

        return ContentAlignment.MiddleCenter;
      }
      set
      {
        if( value.Equals( this.GetPropertyValue( BackgroundImageAlignmentKey ) ) )
        {
          return;
        }

        // Only non-default alignments are stored. Returning to MiddleCenter removes a stored
        // entry, so the DefaultValue attribute matches what is serialized.
        if( value != ContentAlignment.MiddleCenter )
        {
          this.Properties[ BackgroundImageAlignmentKey ] = value;
          this.Invalidate();
        }
        else if( this.IsPropertyDefined( BackgroundImageAlignmentKey ) )
        {
          this.RemovePropertyValue( BackgroundImageAlignmentKey );
          this.Invalidate();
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
        this.Events.AddHandler( BackgroundImageAlignmentChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( BackgroundImageAlignmentChangedEventKey, value );
      }
    }

    protected virtual void OnBackgroundImageAlignmentChanged( EventArgs e )
    {
      this.RaiseEvent( BackgroundImageAlignmentChangedEventKey, e );
    }

    #endregion

    #region BackgroundImageStyle Property

    /// <summary>
    /// How the background image is fitted into the button rectangle. Stretch is the default and is
    /// never stored.
    /// </summary>
    [Description( "The style of the button's background image. " )]
    [Category( "Appearance" )]
    [DefaultValue( ImageStyle.Stretch )]
    public ImageStyle BackgroundImageStyle
    {
      get
      {
        if( this.IsPropertyDefined( BackgroundImageStyleKey ) )
        {
          return ( ImageStyle ) this.GetPropertyValue( BackgroundImageStyleKey );
        }

        return ImageStyle.Stretch;
      }
      set
      {
        if( value.Equals( this.GetPropertyValue( BackgroundImageStyleKey ) ) )
        {
          return;
        }

        // Same store-or-remove rule as BackgroundImageAlignment, with Stretch as the default.
        if( value != ImageStyle.Stretch )
        {
          this.Properties[ BackgroundImageStyleKey ] = value;
          this.Invalidate();
        }
        else if( this.IsPropertyDefined( BackgroundImageStyleKey ) )
        {
          this.RemovePropertyValue( BackgroundImageStyleKey );
          this.Invalidate();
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
        this.Events.AddHandler( BackgroundImageStyleChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( BackgroundImageStyleChangedEventKey, value );
      }
    }

    protected virtual void OnBackgroundImageStyleChanged( EventArgs e )
    {
      this.RaiseEvent( BackgroundImageStyleChangedEventKey, e );
    }

    #endregion

    #region ButtonType Property

    /// <summary>
    /// Goes through the setter, so the entry is removed and ButtonTypeChanged is raised even if the
    /// type was already the default.
    /// </summary>
    public void ResetButtonType()
    {
      this.ButtonType = this.DefaultButtonType;
    }

    /// <summary>
    /// A button type is serialized unless it is the Standard background with a User image. That
    /// comparison is by parts, so a new ButtonType instance with those parts still counts as
    /// default.
    /// </summary>
    private bool ShouldSerializeButtonType()
    {
      ButtonType buttonType = this.ButtonType;

      return ( buttonType.BackgroundImageType != ButtonBackgroundImageType.Standard ) ||
        ( buttonType.ImageType != ButtonImageType.User );
    }
    /// <summary>
    /// Created fresh on every read, so callers never share or change one default instance. Hidden
    /// from the designer and from serialization.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    protected virtual ButtonType DefaultButtonType
    {
      get
      {
        return new ButtonType(
          ButtonBackgroundImageType.Standard,
          ButtonImageType.User );
      }
    }

    /// <summary>
    /// Pairs a background kind with an image kind. Both paint passes read it on every paint:
    /// PaintBackground chooses the theme routine from the first part and PaintImage chooses the
    /// glyph or icon from the second.
    /// </summary>
    [Description( "Indicates the appearance of the button." )]
    [Category( "Appearance" )]
    [MergableProperty( false )]
    public ButtonType ButtonType
    {
      get
      {
        if( this.IsPropertyDefined( ButtonTypeKey ) )
        {
          return this.GetPropertyValue( ButtonTypeKey ) as ButtonType;
        }

        return this.DefaultButtonType;
      }
      set
      {
        // The default pair is recognized by its parts, not by reference, and removes any stored
        // value. Any other pair is stored as given.
        if( ( value.BackgroundImageType == ButtonBackgroundImageType.Standard )
          && ( value.ImageType == ButtonImageType.User ) )
        {
          this.RemovePropertyValue( ButtonTypeKey );
        }
        else
        {
          this.Properties[ ButtonTypeKey ] = value;
        }

        // Unlike most setters here, there is no equality check. Every assignment repaints and
        // raises ButtonTypeChanged, even when the new pair equals the old one.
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
        this.Events.AddHandler( ButtonTypeChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( ButtonTypeChangedEventKey, value );
      }
    }

    protected virtual void OnButtonTypeChanged( EventArgs e )
    {
      this.RaiseEvent( ButtonTypeChangedEventKey, e );
    }

    #endregion

    #region Image Property

    /// <summary>
    /// User image drawn by the default branch of the static PaintImage, used when the ButtonType
    /// image kind is not one of the built-in glyphs or icons.
    /// </summary>
    [Description( "The image that is displayed on the button." )]
    [Category( "Appearance" )]
    public Image Image
    {
      get
      {
        if( this.IsPropertyDefined( ImagePropertyKey ) )
        {
          return ( Image ) this.GetPropertyValue( ImagePropertyKey );
        }

        return this.DefaultImage;
      }
      set
      {
        // Null means reset, which removes any stored image so the getter falls back to
        // DefaultImage.
        if( value == null )
        {
          this.ResetImage();
          return;
        }

        // Reference comparison. Assigning the same Image object again does nothing, while a
        // different object with identical pixels counts as a change.
        if( this.IsPropertyDefined( ImagePropertyKey ) && ( this.GetPropertyValue( ImagePropertyKey ) == value ) )
          return;

        this.Properties[ ImagePropertyKey ] = value;
        this.Invalidate();
        this.OnImageChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Subclasses can override this to supply an image that appears without being stored or
    /// serialized.
    /// </summary>
    protected virtual Image DefaultImage
    {
      get
      {
        return null;
      }
    }

    /// <summary>
    /// Acts only when an image is stored, so resetting an already-default image raises no
    /// ImageChanged.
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
    /// Serialization follows storage. Because null is never stored, only an assigned image is
    /// written out.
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
        this.Events.AddHandler( ImageChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( ImageChangedEventKey, value );
      }
    }

    protected virtual void OnImageChanged( EventArgs e )
    {
      this.RaiseEvent( ImageChangedEventKey, e );
    }

    #endregion

    #region ImageAlign Property

    /// <summary>
    /// Alignment of the image within the margin-reduced rectangle. It is also passed to icon
    /// drawing for the built-in icon image kinds.
    /// </summary>
    [Description( "The alignment of the button's image" )]
    [Category( "Appearance" )]
    [DefaultValue( typeof( ContentAlignment ), "MiddleCenter" )]
    [Localizable( true )]
    public ContentAlignment ImageAlign
    {
      get
      {
        object oImageAlign = this.GetPropertyValue( ImageAlignKey );

        if( oImageAlign != null )
        {
          return ( ContentAlignment ) oImageAlign;
        }

        return ContentAlignment.MiddleCenter;
      }
      set
      {
        object oImageAlign = this.GetPropertyValue( ImageAlignKey );

        if( value.Equals( oImageAlign ) )
        {
          return;
        }

        // MiddleCenter is not stored. A stored value is removed when MiddleCenter is assigned
        // again.
        if( value != ContentAlignment.MiddleCenter )
        {
          this.Properties[ ImageAlignKey ] = value;
        }
        else if( oImageAlign != null )
        {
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
        this.Events.AddHandler( ImageAlignChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( ImageAlignChangedEventKey, value );
      }
    }

    protected virtual void OnImageAlignChanged( EventArgs e )
    {
      this.RaiseEvent( ImageAlignChangedEventKey, e );
    }

    #endregion

    #region TextAlign Property

    /// <summary>
    /// Alignment of the text within the margin-reduced rectangle. Under RightToLeft, the static
    /// PaintText mirrors left and right alignments at draw time without changing the stored value.
    /// </summary>
    [Description( "The alignment of the button's text." )]
    [Category( "Appearance" )]
    [DefaultValue( typeof( ContentAlignment ), "MiddleCenter" )]
    [Localizable( true )]
    public ContentAlignment TextAlign
    {
      get
      {
        object oTextAlign = this.GetPropertyValue( TextAlignKey );

        if( oTextAlign != null )
        {
          return ( ContentAlignment ) oTextAlign;
        }

        return ContentAlignment.MiddleCenter;
      }
      set
      {
        object oTextAlign = this.GetPropertyValue( TextAlignKey );

        if( value.Equals( oTextAlign ) )
        {
          return;
        }

        // Same store-or-remove rule as ImageAlign. The check just above already covers assigning
        // the stored value again.
        if( value != ContentAlignment.MiddleCenter )
        {
          this.Properties[ TextAlignKey ] = value;
        }
        else if( oTextAlign != null )
        {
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
        this.Events.AddHandler( TextAlignChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( TextAlignChangedEventKey, value );
      }
    }

    protected virtual void OnTextAlignChanged( EventArgs e )
    {
      this.RaiseEvent( TextAlignChangedEventKey, e );
    }

    #endregion 

    #region Text Property

    /// <summary>
    /// Overridden only to repaint after the base stores the new text, since all text drawing
    /// happens in this class's OnPaint.
    /// </summary>
    [Description( "The text associated with the button." )]
    [Category( "Appearance" )]
    [Localizable( true )]
    public override string Text
    {
      get
      {
        return base.Text;
      }
      set
      {
        base.Text = value;

        this.Invalidate();
      }
    }

    #endregion

    #region AutoSizeMode Property

    /// <summary>
    /// Compares against DefaultAutoSizeMode, which depends on the parent. The same stored value can
    /// therefore be serialized under one parent and skipped under another.
    /// </summary>
    private bool ShouldSerializeAutoSizeMode()
    {
      return ( this.AutoSizeMode != this.DefaultAutoSizeMode );
    }

    /// <summary>
    /// A button that is both the parent WinTextBox's DropDownButton and one of its SideButtons
    /// defaults to the system vertical scroll-bar width. Any other button defaults to None. The
    /// result is computed on every read, so it follows reparenting.
    /// </summary>
    protected virtual AutoSizeMode DefaultAutoSizeMode
    {
      get
      {
        WinTextBox owner = this.Parent as WinTextBox;
        if( owner != null )
        {
          if( owner.DropDownButton == this && owner.SideButtons.Contains( this ) )
          {
            return AutoSizeMode.ScrollBarWidth;
          }
        }

        return AutoSizeMode.None;
      }
    }

    /// <summary>
    /// Drops any explicit mode, so the parent-dependent default applies again. The size is
    /// re-applied at once, and AutoSizeModeChanged is raised even if nothing was stored.
    /// </summary>
    public void ResetAutoSizeMode()
    {
      if( this.GetPropertyValue( AutoSizeModeKey ) != null )
      {
        this.RemovePropertyValue( AutoSizeModeKey );
      }

      this.UpdateSizeUsingAutoSize();

      this.OnAutoSizeModeChanged( EventArgs.Empty );
    }

    /// <summary>
    /// Forces width, height or both to the current system scroll-bar metrics. None leaves the size
    /// alone. For example, if the vertical scroll bar is 17 pixels wide, ScrollBarWidth makes a
    /// 75-pixel-wide button 17 wide and leaves its height unchanged.
    /// </summary>
    internal void UpdateSizeUsingAutoSize()
    {
      switch( this.AutoSizeMode )
      {
        case AutoSizeMode.ScrollBarWidth:
          {
            // Setting Width calls OnSizeChanged, which calls this method again. These inequality
            // checks make that second pass do nothing, so the resize does not loop.
            if( this.Width != SystemInformation.VerticalScrollBarWidth )
            {
              this.Width = SystemInformation.VerticalScrollBarWidth;
            }
          }
          break;

        case AutoSizeMode.ScrollBarHeight:
          {
            if( this.Height != SystemInformation.HorizontalScrollBarHeight )
            {
              this.Height = SystemInformation.HorizontalScrollBarHeight;
            }
          }
          break;

        // Applies both rules above. Each dimension is checked separately, so only the one that
        // differs is changed.
        case AutoSizeMode.ScrollBarWidthAndHeight:
          {
            if( this.Width != SystemInformation.VerticalScrollBarWidth )
            {
              this.Width = SystemInformation.VerticalScrollBarWidth;
            }

            if( this.Height != SystemInformation.HorizontalScrollBarHeight )
            {
              this.Height = SystemInformation.HorizontalScrollBarHeight;
            }
          }
          break;
      }
    }

    /// <summary>
    /// Chooses which system metric, if any, governs the button's size. When nothing is stored, the
    /// parent-dependent default applies.
    /// </summary>
    [Description( "Indicates if the size of the WinButton control should automatically be adjusted according to specific system defined values. ." )]
    [Category( "Behavior" )]
    public AutoSizeMode AutoSizeMode
    {
      get
      {
        object oAutoSizeMode = this.GetPropertyValue( AutoSizeModeKey );

        if( oAutoSizeMode != null )
        {
          return ( AutoSizeMode ) oAutoSizeMode;
        }

        return this.DefaultAutoSizeMode;
      }
      set
      {
        // Compares against the effective value, default included, so assigning the current value
        // does nothing.
        if( value.Equals( this.AutoSizeMode ) )
        {
          return;
        }

        // A valid value is stored even when it equals the default, and the size is applied at once
        // so the button snaps to the metric right away.
        if( Enum.IsDefined( typeof( AutoSizeMode ), value ) )
        {
          this.Properties[ AutoSizeModeKey ] = value;

          this.UpdateSizeUsingAutoSize();

          this.OnAutoSizeModeChanged( EventArgs.Empty );

          return;
        }

        throw new InvalidEnumArgumentException( "value", ( int ) value, typeof( AutoSizeMode ) );
      }
    }

    [Description( "Raised when the value of the AutoSizeMode property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler AutoSizeModeChanged
    {
      add
      {
        this.Events.AddHandler( AutoSizeModeChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( AutoSizeModeChangedEventKey, value );
      }
    }

    protected virtual void OnAutoSizeModeChanged( EventArgs e )
    {
      this.RaiseEvent( AutoSizeModeChangedEventKey, e );
    }

    #endregion

    #region FlatStyle Property

    /// <summary>
    /// Appearance variant turned into the Flat or Popup bit of UIState, which the theme reads.
    /// Standard is the default and is never stored.
    /// </summary>
    [Description( "The button's flat style appearance." )]
    [Category( "Appearance" )]
    [DefaultValue( FlatStyle.Standard )]
    public FlatStyle FlatStyle
    {
      get
      {
        object oFlatStyle = this.GetPropertyValue( FlatStyleKey );

        if( oFlatStyle != null )
        {
          return ( FlatStyle ) oFlatStyle;
        }

        return FlatStyle.Standard;
      }
      set
      {
        // Checked before the equality test, so assigning System always throws, even when the
        // current style is Standard.
        if( value == FlatStyle.System )
          throw new NotSupportedException( "FlatStyle.System is not supported by " + this.GetType().ToString() + "." );

        object oFlatStyle = this.GetPropertyValue( FlatStyleKey );

        if( value.Equals( this.FlatStyle ) )
        {
          return;
        }

        // Values the enum does not define fall through to InvalidEnumArgumentException. Returning
        // to Standard removes any stored entry.
        if( Enum.IsDefined( typeof( FlatStyle ), value ) )
        {
          if( value != FlatStyle.Standard )
          {
            this.Properties[ FlatStyleKey ] = value;
          }
          else if( oFlatStyle != null )
          {
            this.RemovePropertyValue( FlatStyleKey );
          }

          this.Invalidate();

          this.OnFlatStyleChanged( EventArgs.Empty );

          return;
        }

        throw new InvalidEnumArgumentException( "value", ( int ) value, typeof( FlatStyle ) );
      }
    }

    [Description( "Raised when the value of the FlatStyle property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler FlatStyleChanged
    {
      add
      {
        this.Events.AddHandler( FlatStyleChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( FlatStyleChangedEventKey, value );
      }
    }

    protected virtual void OnFlatStyleChanged( EventArgs e )
    {
      this.RaiseEvent( FlatStyleChangedEventKey, e );
    }

    #endregion

    #region UseMnemonic Property

    /// <summary>
    /// Kept as a bit in m_flags rather than in the property store. When true, an ampersand in Text
    /// underlines the next character and makes ProcessMnemonic respond to that key. The setter
    /// raises no change event.
    /// </summary>
    [Category( "Behavior" )]
    [Description( "Indicates if the button interprets an ampersand character (&) in its Text property to be an access key prefix character." )]
    [DefaultValue( true )]
    public bool UseMnemonic
    {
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

    #region AllowDropDown Property

    /// <summary>
    /// Gate checked by the DroppedDown setter and by OpenDropDown before a drop-down may open. When
    /// nothing is stored, the overridable default applies.
    /// </summary>
    [Description( "Indicates if the dropdown can be shown." )]
    [Category( "DropDown" )]
    public bool AllowDropDown
    {
      get
      {
        object oAllowDropDown = this.GetPropertyValue( AllowDropDownPropertyKey );

        if( oAllowDropDown != null )
        {
          return ( bool ) oAllowDropDown;
        }

        return this.DefaultAllowDropDown;
      }
      set
      {
        if( value.Equals( this.GetPropertyValue( AllowDropDownPropertyKey ) ) )
          return;

        // Assigning the default clears the stored entry instead of storing it, so
        // ShouldSerializeAllowDropDown reports an explicit value only.
        if( value.Equals( this.DefaultAllowDropDown ) )
        {
          this.ResetAllowDropDown();
          return;
        }

        this.Properties[ AllowDropDownPropertyKey ] = value;

        // Forbidding drop-down closes one that is open. Closing does not check AllowDropDown, so
        // it cannot throw here.
        if( value == false )
        {
          this.DroppedDown = false;
        }

        this.OnAllowDropDownChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Base default is true. A subclass returning false makes a freshly built button refuse to drop
    /// down until AllowDropDown is set.
    /// </summary>
    protected virtual bool DefaultAllowDropDown
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Closes an open drop-down only when the default it returns to forbids dropping down.
    /// </summary>
    public void ResetAllowDropDown()
    {
      if( this.IsPropertyDefined( AllowDropDownPropertyKey ) )
      {
        this.RemovePropertyValue( AllowDropDownPropertyKey );

        if( this.DefaultAllowDropDown == false )
        {
          this.DroppedDown = false;
        }

        this.OnAllowDropDownChanged( EventArgs.Empty );
      }
    }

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
        this.Events.AddHandler( AllowDropDownChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( AllowDropDownChangedEventKey, value );
      }
    }

    protected virtual void OnAllowDropDownChanged( EventArgs e )
    {
      this.RaiseEvent( AllowDropDownChangedEventKey, e );
    }

    #endregion

    #region DropDownResizable Property

    /// <summary>
    /// Reports where the container puts its resize grip. Before any container exists it reports
    /// Bottom.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public GripLocation DropDownGripLocation
    {
      get
      {
        if( m_dropDownContainer == null )
          return GripLocation.Bottom;

        return m_dropDownContainer.GripLocation;
      }
    }
    /// <summary>
    /// Reads a key from the shared StaticPropertyKeys table instead of a private key of this class.
    /// </summary>
    private bool ShouldSerializeDropDownResizable()
    {
      return this.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey );
    }

    protected virtual bool DefaultDropDownResizable
    {
      get
      {
        return true;
      }
    }

    /// <summary>
    /// Stores the preference and raises DropDownResizableChanged. No code here passes the value to
    /// the container.
    /// </summary>
    [Description( "Indicates if the DropDownControl is resizable." )]
    [Category( "DropDown" )]
    public bool DropDownResizable
    {
      get
      {
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey ) )
          return ( bool ) this.Properties[ StaticPropertyKeys.DropDownResizableKey ];

        return this.DefaultDropDownResizable;
      }
      set
      {
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownResizableKey ) ) )
          return;

        // As with the other drop-down settings, the default is represented by removing the entry,
        // not by storing it.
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

    public void ResetDropDownResizable()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownResizableKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownResizableKey );
        this.OnDropDownResizableChanged( EventArgs.Empty );
      }
    }

    #endregion

    #region DropDownControl Property

    /// <summary>
    /// Control shown inside the drop-down container. When no container exists yet, the getter asks
    /// CreateDefaultDropDownControl for one. Only a non-null result creates and fills a container,
    /// so with the base default of null, reads return null and allocate nothing.
    /// </summary>
    [Description( "The control displayed in the button's dropdown area when the DroppedDown property is set to true." )]
    [Category( "DropDown" )]
    [DefaultValue( null )]
    public Control DropDownControl
    {
      get
      {
        // A subclass that supplies a default control gets its container built the first time
        // anyone reads this property. Without one, each read calls CreateDefaultDropDownControl
        // again.
        if( m_dropDownContainer == null )
        {
          Control defaultDropDownControl = this.CreateDefaultDropDownControl();
          if( defaultDropDownControl != null )
          {
            m_dropDownContainer = new DropDownContainer( ( Control ) this,
              this.DropDownSize, this.DropDownAllowFocus );
            m_dropDownContainer.SetDropDownControlToDefault( defaultDropDownControl );
          }

          return defaultDropDownControl;
        }

        return m_dropDownContainer.DropDownControl;
      }
      set
      {
        // Compares against the getter, which may create the default control first, so assigning
        // the control already shown is a no-op.
        if( value == this.DropDownControl )
          return;

        this.SetDropDownControlCore( value );
        this.OnDropDownControlChanged( EventArgs.Empty );
      }
    }
    /// <summary>
    /// Builds the container on first use, sized to the incoming control, with focus permission
    /// taken from DropDownAllowFocus. Later assignments reuse that container and only swap its
    /// content.
    /// </summary>
    protected virtual void SetDropDownControlCore( Control control )
    {
      if( m_dropDownContainer == null )
      {
        m_dropDownContainer = new DropDownContainer( ( Control ) this, control.Size, this.DropDownAllowFocus );
      }

      m_dropDownContainer.DropDownControl = control;
    }

    /// <summary>
    /// Hook for subclasses that always show a built-in drop-down. The base returns null, meaning no
    /// default content.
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
    /// Does nothing before a container exists. Otherwise it puts back a freshly created default,
    /// which may be null, and always raises DropDownControlChanged.
    /// </summary>
    public void ResetDropDownControl()
    {
      if( m_dropDownContainer == null )
        return;

      Control defaultControl = this.CreateDefaultDropDownControl();

      m_dropDownContainer.SetDropDownControlToDefault( defaultControl );

      this.OnDropDownControlChanged( EventArgs.Empty );
    }

    #endregion

    #region DroppedDown Property

    /// <summary>
    /// Reflects and controls whether the drop-down is shown. It reads false while no container
    /// exists, so closing a button that never dropped down returns early.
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
        // Preconditions apply only to opening: the drop-down must be allowed, the button visible
        // and enabled, and a drop-down control available. Each failure throws
        // InvalidOperationException before any state changes.
        if( value == true )
        {
          if( this.AllowDropDown == false )
            throw new InvalidOperationException( "An attempt was made to open the DropDownControl while the AllowDropDown property is set to false." );

          if( ( this.Visible == false ) || ( this.Enabled == false ) )
            throw new InvalidOperationException( "An attempt was made to drop-down a control while it is invisible or disabled." );

          // Reading DropDownControl here may lazily build the container, so once this check
          // passes, m_dropDownContainer is non-null for the Show call below.
          if( this.DropDownControl == null )
            throw new InvalidOperationException( "An attempt was made to drop-down a control that does not exist." );
        }

        // Comes after the checks, so asking to open an already open drop-down still throws if the
        // button became disabled or hidden.
        if( value == this.DroppedDown )
          return;

        if( value == true )
        {
          // Handlers of DropDownOpening can set Cancel to veto the opening. In that case the
          // container stays hidden and no DroppedDownChanged event is raised.
          CancelEventArgs e = new CancelEventArgs( false );
          this.OnDropDownOpening( e );

          if( e.Cancel )
            return;

          m_dropDownContainer.Show();
        }
        else
        {
          // Reached only when the drop-down is currently shown, which means the container exists.
          m_dropDownContainer.Hide();
        }

        // Raised only after a real change in visibility, never for vetoed or redundant requests.
        this.OnDroppedDownChanged( EventArgs.Empty );
      }
    }
    /// <summary>
    /// Hiding the button closes its drop-down first, so an open popup is not left behind without an
    /// owner on screen.
    /// </summary>
    protected override void OnVisibleChanged( EventArgs e )
    {
      if( this.Visible == false && this.DroppedDown )
        this.DroppedDown = false;

      base.OnVisibleChanged( e );
    }
    /// <summary>
    /// A visible popup is moved along with the button. A hidden one is left alone and is placed
    /// when it is next shown.
    /// </summary>
    protected override void OnLocationChanged( EventArgs e )
    {
      if( m_dropDownContainer != null && m_dropDownContainer.Visible )
      {
        m_dropDownContainer.Relocate();
      }

      base.OnLocationChanged( e );
    }
    /// <summary>
    /// Runs on any change of Enabled while dropped down. The drop-down is closed before the base
    /// raises EnabledChanged.
    /// </summary>
    protected override void OnEnabledChanged( EventArgs e )
    {
      if( this.DroppedDown )
        this.DroppedDown = false;

      base.OnEnabledChanged( e );
    }
    /// <summary>
    /// Repaints so the focus state computed in UIState is cleared from the drawing.
    /// </summary>
    protected override void OnLostFocus( EventArgs e )
    {
      this.Invalidate();

      base.OnLostFocus( e );
    }
    #endregion

    #region DroppedDownChanged event handler, OnDropDownOpening event handler, OnDropDownChanged virtual and OnDropDownOpening virtual methods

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

    /// <summary>
    /// Cancelable event raised by the DroppedDown setter just before the container is shown.
    /// </summary>
    [Description( "Raised when the DropDownControl associated with the button is opening." )]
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

    protected virtual void OnDroppedDownChanged( EventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DroppedDownChangedEventKey, e );
    }

    /// <summary>
    /// Passes the same CancelEventArgs to handlers, so the caller can read Cancel after this
    /// returns.
    /// </summary>
    protected virtual void OnDropDownOpening( CancelEventArgs e )
    {
      this.RaiseEvent( StaticPropertyKeys.DropDownOpeningEventKey, e );
    }
    #endregion

    #region DropDownDirection Property

    /// <summary>
    /// Serialized only when different from the overridable default, which is Automatic in this
    /// class.
    /// </summary>
    private bool ShouldSerializeDropDownDirection()
    {
      return this.DropDownDirection != this.DefaultDropDownDirection;
    }
    protected virtual DropDownDirection DefaultDropDownDirection
    {
      get
      {
        return DropDownDirection.Automatic;
      }
    }

    /// <summary>
    /// Where the drop-down should open relative to the button. This class stores the value and
    /// raises DropDownDirectionChanged. Nothing here passes it to the container.
    /// </summary>
    [Description( "The direction in which the button's dropdown will open." )]
    [Category( "DropDown" )]
    public DropDownDirection DropDownDirection
    {
      get
      {
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownDirectionKey ) )
          return ( DropDownDirection ) this.Properties[ StaticPropertyKeys.DropDownDirectionKey ];

        return this.DefaultDropDownDirection;
      }
      set
      {
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownDirectionKey ) ) )
          return;

        if( value == this.DefaultDropDownDirection )
        {
          this.ResetDropDownDirection();
          return;
        }

        this.Properties[ StaticPropertyKeys.DropDownDirectionKey ] = value;
        this.OnDropDownDirectionChanged( EventArgs.Empty );
      }
    }
    public void ResetDropDownDirection()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownDirectionKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownDirectionKey );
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

    #endregion

    #region DropDownSize Property

    /// <summary>
    /// Always false. The size follows from the hosted control's own size, so it is never written
    /// out separately.
    /// </summary>
    private bool ShouldSerializeDropDownSize()
    {
      return false;
    }
    /// <summary>
    /// Outer size of the drop-down. It adds two pixels to each dimension of the hosted control, for
    /// example 200 by 150 becomes 202 by 152, and it is empty when there is no control.
    /// </summary>
    [Description( "The size of the dropdown." )]
    [Category( "DropDown" )]
    public Size DropDownSize
    {
      get
      {
        if( this.DropDownControl != null )
        {
          Size correctedDropDownSize = this.DropDownControl.Size;
          correctedDropDownSize.Height += 2;
          correctedDropDownSize.Width += 2;

          return correctedDropDownSize;
        }

        return Size.Empty;
      }
      set
      {
        // Setting a size requires a control. The read may create the default one, so afterwards a
        // container exists for the assignment below.
        Control dropDownControl = this.DropDownControl;
        if( dropDownControl == null )
        {
          throw new InvalidOperationException(
            "Cannot set a dropdown size when there are no associated dropdown control to resize." );
        }

        // Controls that size in fixed steps, such as whole rows, are asked for the nearest allowed
        // height or width. The same two-pixel allowance is then added back, so getter and setter
        // agree.
        ISupportIntegralResizing issir = dropDownControl as ISupportIntegralResizing;
        if( issir != null )
        {
          if( issir.IntegralHeight == true )
          {
            value.Height = issir.GetPreferredHeight( value.Height ) + 2;
          }

          if( issir.IntegralWidth == true )
          {
            value.Width = issir.GetPreferredWidth( value.Width ) + 2;
          }
        }

        // The adjusted size goes to the container, not to the hosted control.
        m_dropDownContainer.Size = value;
      }
  
    }

    #endregion

    #region DropDownMinSize Property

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
    /// No lower limit by default: zero by zero.
    /// </summary>
    protected virtual Size DefaultDropDownMinSize
    {
      get
      {
        return new Size( 0, 0 );
      }
    }

    private bool ShouldSerializeDropDownMinSize()
    {
      return this.DropDownMinSize != this.DefaultDropDownMinSize;
    }

    /// <summary>
    /// Smallest size the drop-down may be resized to. This class stores it and raises
    /// DropDownMinSizeChanged.
    /// </summary>
    [Description( "The minimum size of the DropDownControl can have when it is resized." )]
    [Category( "DropDown" )]
    public Size DropDownMinSize
    {
      get
      {
        object oMinSize = this.GetPropertyValue( StaticPropertyKeys.DropDownMinSizeKey );

        if( oMinSize != null )
        {
          return ( Size ) oMinSize;
        }

        return this.DefaultDropDownMinSize;
      }
      set
      {
        // The default check comes first, so assigning zero by zero always clears the entry, even
        // when nothing was stored.
        if( value.Equals( this.DefaultDropDownMinSize ) )
        {
          this.ResetDropDownMinSize();
          return;
        }

        object oMinSize = this.GetPropertyValue( StaticPropertyKeys.DropDownMinSizeKey );

        if( value.Equals( oMinSize ) )
        {
          return;
        }

        this.Properties[ StaticPropertyKeys.DropDownMinSizeKey ] = value;

        this.OnDropDownMinSizeChanged( EventArgs.Empty );
      }
    }

    #endregion

    #region DropDownMaxSize Property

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
    /// Effectively unlimited: 32767 pixels each way, the largest Int16 value.
    /// </summary>
    protected virtual Size DefaultDropDownMaxSize
    {
      get
      {
        return new Size( Int16.MaxValue, Int16.MaxValue );
      }
    }

    private bool ShouldSerializeDropDownMaxSize()
    {
      return this.DropDownMaxSize != this.DefaultDropDownMaxSize;
    }

    /// <summary>
    /// Largest size the drop-down may be resized to, stored with the same default-clears-entry rule
    /// as DropDownMinSize.
    /// </summary>
    [Description( "The maximum size of the DropDownControl can have when it is resized." )]
    [Category( "DropDown" )]
    public Size DropDownMaxSize
    {
      get
      {
        object oMaxSize = this.GetPropertyValue( StaticPropertyKeys.DropDownMaxSizeKey );

        if( oMaxSize != null )
        {
          return ( Size ) oMaxSize;
        }

        return this.DefaultDropDownMaxSize;
      }
      set
      {
        if( value.Equals( this.DefaultDropDownMaxSize ) )
        {
          this.ResetDropDownMaxSize();
          return;
        }

        object oMaxSize = this.GetPropertyValue( StaticPropertyKeys.DropDownMaxSizeKey );

        if( value.Equals( oMaxSize ) )
        {
          return;
        }

        this.Properties[ StaticPropertyKeys.DropDownMaxSizeKey ] = value;

        this.OnDropDownMaxSizeChanged( EventArgs.Empty );
      }
    }

    #endregion

    #region DropDownAllowFocus Property

    private bool ShouldSerializeDropDownAllowFocus()
    {
      return this.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey );
    }

    /// <summary>
    /// The hosted control cannot take focus unless this is overridden or DropDownAllowFocus is set.
    /// </summary>
    protected virtual bool DefaultDropDownAllowFocus
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Whether the hosted control can take the keyboard focus. It is given to a container when the
    /// container is built, and pushed to an existing one whenever it changes.
    /// </summary>
    [Description( "Indicates if the button's DropDownControl can receive the focus." )]
    [Category( "DropDown" )]
    public bool DropDownAllowFocus
    {
      get
      {
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAllowFocusKey ) )
          return ( bool ) this.Properties[ StaticPropertyKeys.DropDownAllowFocusKey ];

        return this.DefaultDropDownAllowFocus;
      }
      set
      {
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownAllowFocusKey ) ) )
          return;

        if( value == this.DefaultDropDownAllowFocus )
        {
          this.ResetDropDownAllowFocus();
          return;
        }

        this.Properties[ StaticPropertyKeys.DropDownAllowFocusKey ] = value;

        // A container built later reads DropDownAllowFocus when it is constructed, so only an
        // existing container needs updating here.
        if( m_dropDownContainer != null )
        {
          m_dropDownContainer.AllowFocus = value;
        }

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
    /// The container is set back to the default along with the stored entry, so container and
    /// property stay in agreement.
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

        this.OnDropDownAllowFocusChanged( EventArgs.Empty );
      }
    }

    #endregion

    #region DropDownAnchor Property

    private bool ShouldSerializeDropDownAnchor()
    {
      return this.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey );
    }
    /// <summary>
    /// Right-to-left buttons anchor the drop-down to their right edge, and others to their left
    /// edge. The value is recomputed on each read, so it follows RightToLeft changes while nothing
    /// is stored.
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
    /// <summary>
    /// Which edge of the button the drop-down lines up with. It is serialized only when a value was
    /// assigned explicitly.
    /// </summary>
    [Description( "The location of the DropDownControl's anchor." )]
    [Category( "DropDown" )]
    public DropDownAnchor DropDownAnchor
    {
      get
      {
        if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey ) )
          return ( DropDownAnchor ) this.Properties[ StaticPropertyKeys.DropDownAnchorKey ];

        return this.DefaultDropDownAnchor;
      }
      set
      {
        if( value.Equals( this.GetPropertyValue( StaticPropertyKeys.DropDownAnchorKey ) ) )
          return;


        // Unlike the other drop-down settings, an assigned value is stored even when it equals the
        // default. After any assignment, the property stays explicit until ResetDropDownAnchor is
        // called.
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

    public void ResetDropDownAnchor()
    {
      if( this.IsPropertyDefined( StaticPropertyKeys.DropDownAnchorKey ) )
      {
        this.RemovePropertyValue( StaticPropertyKeys.DropDownAnchorKey );
        this.OnDropDownAnchorChanged( EventArgs.Empty );
      }
    }

    #endregion

    #region OpenDropDown Method

    /// <summary>
    /// Checks AllowDropDown here and then goes through DroppedDown, which checks it again along
    /// with visibility, enabled state and whether a control exists.
    /// </summary>
    public virtual void OpenDropDown()
    {
      if( this.AllowDropDown == false )
        throw new InvalidOperationException( "An attempt was made to open the DropDownControl while the AllowDropDown property is set to false." );

      this.DroppedDown = true;
    }

    #endregion

    #region CloseDropDown Method

    /// <summary>
    /// Closing through DroppedDown raises DroppedDownChanged only when the drop-down was actually
    /// open.
    /// </summary>
    public virtual void CloseDropDown()
    {
      this.DroppedDown = false;
    }
    #endregion
        
    /// <summary>
    /// Returns a new WinButton built by the copy constructor. The copy gets its own drop-down
    /// container when this button has one.
    /// </summary>
    public virtual object Clone()
    {
      return new WinButton( this );
    }

    #region AdjustToSystemColors Method

    /// <summary>
    /// Restricted by the same strong-name link and inheritance demands as the unlocking
    /// constructor, and hidden from IntelliSense.
    /// </summary>
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = StrongNamePublicKey )]
    [StrongNameIdentityPermission( SecurityAction.InheritanceDemand, PublicKey = StrongNamePublicKey )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public override void AdjustToSystemColors()
    {
      // Scroll-bar sizes are system settings, so an auto-sized button is resized to the current
      // values before the base class refreshes its colors.
      this.UpdateSizeUsingAutoSize();
      base.AdjustToSystemColors();
    }

    #endregion

    /// <summary>
    /// Windows Forms calls this IButtonControl member when the button becomes or stops being the
    /// form's default button. The flag only changes how UIState marks the button for painting.
    /// </summary>
    public virtual void NotifyDefault( bool value )
    {
      this.IsDefault = value;
    }

    /// <summary>
    /// Shows a brief press without raising Click. This is the timer-driven first half of
    /// PerformClick(true), ending in Timer_ReleaseSimulatePush.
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
    /// Tick handler that ends a simulated push. The timer is single-use: it is stopped, disposed
    /// and removed from the store on its first tick.
    /// </summary>
    private void Timer_ReleaseSimulatePush( object sender, System.EventArgs e )
    {
      // If the control was disposed before the tick, Dispose has already stopped the stored timer,
      // so nothing here may touch the control.
      if( this.IsDisposed == true )
        return;

      Timer timer = sender as Timer;
      if( timer != null )
      {
        timer.Stop();
        timer.Dispose();
      }

      // Dropping the key keeps Dispose from stopping a timer that is already disposed.
      this.RemovePropertyValue( TimerKey );

      // Clearing the down bit and painting synchronously shows the release at once, before any
      // Click that follows.
      m_flags[ MASK_isMouseDown ] = false;
      this.Invalidate();
      this.Update();
    }

    /// <summary>
    /// The push is released first and the click performed afterwards, so handlers see the button
    /// drawn up. PerformClick still checks CanSelect and validation at this point.
    /// </summary>
    private void Timer_ReleaseSimulatePushAndPerformClick( object sender, System.EventArgs e )
    {
      if( this.IsDisposed == true )
        return;

      this.Timer_ReleaseSimulatePush( sender, e );
      this.PerformClick();
    }

    #region Protected Properties

    /// <summary>
    /// Set through NotifyDefault. It repaints only when a window handle exists, because before that
    /// there is nothing on screen to update.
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

        m_flags[ MASK_isDefault ] = value; // Bit masking for class property

        if( this.IsHandleCreated == false )
          return;

        this.Invalidate();
      }
    }

    /// <summary>
    /// True only while the button is enabled, the pointer is over it and no press is in progress,
    /// because UIState ranks Down above Hot and disables both.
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
    /// True while the button is drawn pressed, whether by a mouse press or by a simulated push.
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
    /// Builds the paint state from the flag bits on every read. For example, an enabled, focused
    /// default button under a pointer with no press gives Hot, AcceptButton and Focused, plus Flat
    /// when FlatStyle is Flat.
    /// </summary>
    ButtonUIState UIState
    {
      get
      {
        int uiState = 0;

        // A disabled button gets only the Disabled bit here. The pressed, hot, default and focus
        // bits are ignored.
        if( this.Enabled == false )
        {
          uiState |= ButtonUIState.Disabled;
        }
        else
        {
          // A press outranks hovering. Down and Hot are never set together.
          if( m_flags[ MASK_isMouseDown ] )
          {
            uiState |= ButtonUIState.Down;
          }
          else if( m_flags[ MASK_isMouseOver ] )
          {
            uiState |= ButtonUIState.Hot;
          }

          // The two branches give the same bits, because ORing into zero equals assigning.
          if( m_flags[ MASK_isDefault ] )
          {
            if( uiState == 0 )
            {
              uiState = ButtonUIState.AcceptButton;
            }
            else
            {
              uiState |= ButtonUIState.AcceptButton;
            }
          }

          if( this.Focused )
          {
            uiState |= ButtonUIState.Focused;
          }
        }

        // The style bit is added in every state, disabled included, so the theme can keep a flat
        // or popup look when greyed out.
        switch( this.FlatStyle )
        {
          case FlatStyle.Flat:
            uiState |= ButtonUIState.Flat;
            break;

          case FlatStyle.Popup:
            uiState |= ButtonUIState.Popup;
            break;
        }

        return new ButtonUIState( uiState );
      }
    }

    #endregion

    #region WndProc Method

    /// <summary>
    /// Handles capture loss and button-up messages at the window level, and turns reflected command
    /// notifications into clicks. Other messages go to the base unchanged.
    /// </summary>
    protected override void WndProc( ref Message m )
    {
      switch( m.Msg )
      {
        case WM_KILLFOCUS:
        case WM_CANCELMODE:
        case WM_CAPTURECHANGED:
          {
            // When focus, mode or mouse capture is lost in the middle of a press, the pressed and
            // down bits are cleared, so the button does not stay drawn pressed and the next
            // mouse-up does not click. Inside base button-up handling, the inButtonUp bit skips
            // this so OnMouseUp settles the press itself.
            if( m_flags[ MASK_inButtonUp ] == false && m_flags[ MASK_isMousePressed ] == true )
            {
              m_flags[ MASK_isMousePressed ] = false;

              if( m_flags[ MASK_isMouseDown ] == true )
              {
                m_flags[ MASK_isMouseDown ] = false;
                this.Invalidate();
                this.Update();

              }
            }

            // The base always sees these messages, including after the local reset.
            base.WndProc( ref m );
          }
          break;

        case WM_LBUTTONUP:
        case WM_RBUTTONUP:
        case WM_MBUTTONUP:
          {
            try
            {
              // The bit is held only while base processing of this button-up runs. The finally
              // block clears it even when a handler throws, so later capture-loss messages are
              // handled again.
              m_flags[ MASK_inButtonUp ] = true;
              base.WndProc( ref m );
            }
            finally
            {
              m_flags[ MASK_inButtonUp ] = false;
            }
          }
          break;

        case OCM_COMMAND:
          {
            // Reflected command messages come from the parent. Only a notification code of zero in
            // the high word of WParam raises Click.
            if( ( int ) m.WParam >> 16 == 0 ) // Check high word
            {
              this.OnClick( EventArgs.Empty );
            }
          }
          // Returns without calling the base, so the reflected message gets no further handling.
          return;

        default:
          base.WndProc( ref m );
          break;
      }
    }

    #endregion

    #region ProcessMnemonic Method

    /// <summary>
    /// Clicks through PerformClick, which includes container validation, only when mnemonics are
    /// on, the button is enabled and visible, and the pressed key matches the character after the
    /// ampersand in Text. Otherwise the base decides.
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

    #endregion

    #region Dispose Method

    /// <summary>
    /// Closes and disposes the owned drop-down container and stops any pending simulated-push timer
    /// before the base releases the window.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if( disposing )
      {
        if( m_dropDownContainer != null )
        {
          // Closing first raises DroppedDownChanged while the container still exists. The
          // reference is then cleared, so later reads of DroppedDown return false.
          DroppedDown = false;
          m_dropDownContainer.Dispose();
          m_dropDownContainer = null;
        }

        // A push may be pending from SimulatePush or PerformClick(true). Stopping its timer keeps
        // it from ticking against a disposed control.
        object oTimer = this.GetPropertyValue( TimerKey );
        Timer timer = oTimer as Timer;
        if( timer != null )
        {
          timer.Stop();
          timer.Dispose();
        }
      }

      base.Dispose( disposing );
    }

    #endregion

    #region OnClick Method

    /// <summary>
    /// Copies DialogResult to the owning form before the base raises Click, so Click handlers
    /// already see the form's result.
    /// </summary>
    protected override void OnClick( System.EventArgs e )
    {
      Form owner = this.FindForm();
      if( owner != null )
      {
        // Assigning a value other than None to the form's DialogResult closes a modal form. None
        // leaves it open, so ordinary buttons do not close their dialog.
        owner.DialogResult = this.DialogResult;
      }

      base.OnClick( e );
    }

    #endregion

    #region ProcessDialogKey Method

    /// <summary>
    /// While dropped down, Escape closes the drop-down and is consumed. Any other key goes to the
    /// base dialog-key handling.
    /// </summary>
    protected override bool ProcessDialogKey( Keys keyData )
    {
      if( ( keyData == Keys.Escape ) && ( this.DroppedDown == true ) )
      {
        this.DroppedDown = false;
        return true;
      }

      return base.ProcessDialogKey( keyData );
    }

    #endregion

    #region OnKeyDown Method

    /// <summary>
    /// Space is marked handled on key-down so that a Space press is consumed here. The click itself
    /// waits for key-up.
    /// </summary>
    protected override void OnKeyDown( System.Windows.Forms.KeyEventArgs e )
    {
      base.OnKeyDown( e );
      if( e.Handled )
        return;

      if( e.KeyCode == Keys.Space )
      {
        e.Handled = true;
      }
    }

    #endregion

    #region OnKeyUp Method

    /// <summary>
    /// Releasing Space raises Click directly, without PerformClick's CanSelect check and container
    /// validation. Handlers of the base KeyUp event can stop this by setting Handled first.
    /// </summary>
    protected override void OnKeyUp( System.Windows.Forms.KeyEventArgs e )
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

    #endregion

    #region OnGotFocus Method

    /// <summary>
    /// Repaints so UIState's Focused bit appears in the drawing. Invalidate queues the repaint, so
    /// it happens after the focus change completes.
    /// </summary>
    protected override void OnGotFocus( System.EventArgs e )
    {
      this.Invalidate();
      base.OnGotFocus( e );
    }

    #endregion

    #region OnMouseDown Method

    /// <summary>
    /// Only the left button starts a press. It sets both bits: pressed records that a press began
    /// here, and down records that it is currently drawn pressed, which OnMouseMove toggles.
    /// </summary>
    protected override void OnMouseDown( MouseEventArgs e )
    {
      if( e.Button == MouseButtons.Left )
      {
        m_flags[ MASK_isMouseDown ] = true;
        m_flags[ MASK_isMousePressed ] = true;
        this.Invalidate();

        // Takes focus on press when the button can be selected, as a standard button does.
        if( ( this.CanSelect ) && ( !this.Focused ) )
        {
          this.Focus();
        }
      }

      base.OnMouseDown( e );
      // The synchronous Update after the base handler paints the pressed look before any slow
      // MouseDown handler work continues.
      this.Update();
    }

    #endregion

    #region OnMouseUp Method

    /// <summary>
    /// Completes a press that began here with the left button. Releases of other buttons, or
    /// releases without a matching press, only pass through.
    /// </summary>
    protected override void OnMouseUp( MouseEventArgs e )
    {
      if( ( e.Button == MouseButtons.Left ) && m_flags[ MASK_isMousePressed ] == true )
      {
        // The down bit is captured before it is cleared. It is false when the pointer was dragged
        // off the button, and then no Click is raised.
        bool isMouseDown = m_flags[ MASK_isMouseDown ];

        m_flags[ MASK_isMouseDown ] = false;
        m_flags[ MASK_isMousePressed ] = false;
        this.Invalidate();

        if( isMouseDown )
        {
          Point p = this.PointToScreen( new Point( e.X, e.Y ) );
          // Even with the pointer inside the bounds, Click is raised only when the window under
          // the cursor is this button's own handle, so a window covering the button blocks the
          // click.
          if( Xceed.Utils.Win32.User32.WindowFromPoint( new Xceed.Utils.Win32.User32.POINT( p.X, p.Y ) ) == this.Handle )
          {
            this.OnClick( EventArgs.Empty );
          }
        }
      }

      base.OnMouseUp( e );
      this.Update();
    }

    #endregion    

    #region OnMouseMove Method

    /// <summary>
    /// While a press is in progress, the down bit follows the pointer: it drops when the pointer
    /// leaves the client area and returns when it comes back. Repaints happen only on a real
    /// change.
    /// </summary>
    protected override void OnMouseMove( MouseEventArgs e )
    {
      if( ( e.Button != MouseButtons.None ) && ( m_flags[ MASK_isMousePressed ] == true ) )
      {
        if( !this.ClientRectangle.Contains( e.X, e.Y ) )
        {
          if( m_flags[ MASK_isMouseDown ] == true )
          {
            m_flags[ MASK_isMouseDown ] = false;
            this.Invalidate();
          }
        }
        else if( m_flags[ MASK_isMouseDown ] == false )
        {
          m_flags[ MASK_isMouseDown ] = true;
          this.Invalidate();
        }
      }

      base.OnMouseMove( e );
      this.Update();
    }

    #endregion

    #region OnMouseEnter Method

    /// <summary>
    /// Sets the hover bit and paints at once, before MouseEnter handlers run.
    /// </summary>
    protected override void OnMouseEnter( EventArgs e )
    {
      m_flags[ MASK_isMouseOver ] = true;
      this.Invalidate();
      this.Update();

      base.OnMouseEnter( e );
    }

    #endregion

    #region OnMouseLeave Method

    /// <summary>
    /// Leaving clears both hover and down, but keeps the pressed bit. With the button still held,
    /// OnMouseMove can set down again when the pointer returns.
    /// </summary>
    protected override void OnMouseLeave( EventArgs e )
    {
      m_flags[ MASK_isMouseOver ] = false;
      m_flags[ MASK_isMouseDown ] = false;
      this.Invalidate();
      this.Update();

      base.OnMouseLeave( e );
    }

    #endregion

    /// <summary>
    /// Re-applies the auto-size rule first, so a size that breaks the rule is corrected in this
    /// same notification. An open popup is then moved to follow the button.
    /// </summary>
    protected override void OnSizeChanged( EventArgs e )
    {
      this.UpdateSizeUsingAutoSize();

      if( m_dropDownContainer != null && m_dropDownContainer.Visible == true )
      {
        m_dropDownContainer.Relocate();
      }

      this.Invalidate();

      base.OnSizeChanged( e );
    }

    #region OnPaint Method

    /// <summary>
    /// Paints the full client rectangle with the live UIState, passing the image kind so
    /// visual-style themes can draw combined button-and-glyph pictures. Margins do not apply to the
    /// background.
    /// </summary>
    protected virtual void PaintBackground( PaintEventArgs e )
    {
      Rectangle rectangle = this.ClientRectangle;

      WinButton.PaintBackground( e, this.Theme, this.ForeColor, this.BackColor, rectangle, this.UIState, this.BackgroundImage,
        this.BackgroundImageAlignment, this.ButtonType.BackgroundImageType, this.BackgroundImageStyle, this.ButtonType.ImageType, 1d );
    }

    /// <summary>
    /// Draws the glyph, icon or user image inside the margin-reduced rectangle, unless the
    /// background pass has already drawn a matching combined picture.
    /// </summary>
    protected virtual void PaintImage( PaintEventArgs e )
    {
      UserPreferenceTheme userPrefTheme = this.Theme as UserPreferenceTheme;
      // With a visual-style theme, PaintBackground draws the whole button, glyph included, for
      // each of these matching pairs, such as a Combo background with the ScrollDown image.
      // Returning here avoids drawing the glyph twice.
      if( userPrefTheme != null
        && userPrefTheme.IsVisualRendered == true )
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

      Rectangle rectangle = this.ClientRectangle;

      // For example, a 75 by 23 client area with margins of 3 left, 3 right, 2 top and 2 bottom
      // gives a rectangle at 3,2 sized 69 by 19. The client rectangle starts at zero, so Bottom
      // equals Height.
      if( this.Margins != Margins.Empty )
      {
        rectangle = new Rectangle(
          rectangle.Left + this.Margins.Left,
          rectangle.Top + this.Margins.Top,
          rectangle.Width - this.Margins.Right - this.Margins.Left,
          rectangle.Bottom - this.Margins.Bottom - this.Margins.Top );
      }

      WinButton.PaintImage( e, this.Theme, rectangle, this.UIState, this.ForeColor, this.BackColor, this.ButtonType.ImageType,
        this.Image, this.ImageAlign );
    }

    /// <summary>
    /// Draws the text inside the same margin-reduced rectangle. It is greyed when UIState reports
    /// Disabled, and ampersand handling follows UseMnemonic.
    /// </summary>
    protected virtual void PaintText( PaintEventArgs e )
    {
      Rectangle rectangle = this.ClientRectangle;

      if( this.Margins != Margins.Empty )
      {
        rectangle = new Rectangle(
          rectangle.Left + this.Margins.Left,
          rectangle.Top + this.Margins.Top,
          rectangle.Width - this.Margins.Right - this.Margins.Left,
          rectangle.Bottom - this.Margins.Bottom - this.Margins.Top );
      }

      WinButton.PaintText( e, rectangle, this.TextAlign, ( bool ) ( this.RightToLeft == RightToLeft.Yes ), this.Font,
        this.Text, this.ForeColor, this.BackColor, !this.UIState.IsDisabled, this.UseMnemonic );
    }

    /// <summary>
    /// Paint order is background, then image, then text, each over the last. The base call
    /// afterwards raises the Paint event, so user handlers draw on top.
    /// </summary>
    protected override void OnPaint( PaintEventArgs e )
    {
      // Set only while PaintIdleButton has already drawn the idle look. It keeps its nested
      // OnPaint from painting over that drawing, while still letting the base raise Paint.
      if( !m_paintHandledBefore )
      {
        this.PaintBackground( e );
        this.PaintImage( e );
        this.PaintText( e );
      }

      base.OnPaint( e );
    }

    #endregion

    #region PaintIdleButton Method

    /// <summary>
    /// Draws this button in its resting look onto another surface, with caller-supplied text
    /// instead of Text. The bounds come from the event's clip rectangle, not from the control's
    /// client area.
    /// </summary>
    internal void PaintIdleButton( PaintEventArgs e, string text )
    {
      // An empty or inverted clip area draws nothing and leaves the flag untouched.
      if( e.ClipRectangle.Height <= 0 || e.ClipRectangle.Width <= 0 )
        return;

      // Stays set for the nested OnPaint call below. The finally block resets it, so normal
      // painting resumes even if a Paint handler throws.
      m_paintHandledBefore = true;

      Rectangle rectangle = e.ClipRectangle;

      if( this.Margins != Margins.Empty )
      {
        rectangle = new Rectangle(
          rectangle.Left + this.Margins.Left,
          rectangle.Top + this.Margins.Top,
          rectangle.Width - this.Margins.Right - this.Margins.Left,
          rectangle.Height - this.Margins.Bottom - this.Margins.Top );
      }

      try
      {
        // State zero has no hover, press, default, focus or style bits, so the button is drawn
        // idle whatever the mouse is doing.
        ButtonUIState idleUIState = new ButtonUIState( 0 );

        // The overload without an image kind passes User, so the combined visual-style pictures
        // are never chosen here and the glyph comes from the image pass below.
        WinButton.PaintBackground( e, this.Theme, this.ForeColor, this.BackColor, rectangle, idleUIState,
          this.BackgroundImage, this.BackgroundImageAlignment, this.ButtonType.BackgroundImageType,
          this.BackgroundImageStyle, 1.0 );

        WinButton.PaintImage( e, this.Theme, rectangle, idleUIState, this.ForeColor, this.BackColor,
          this.ButtonType.ImageType, this.Image, this.ImageAlign );

        WinButton.PaintText( e, rectangle, this.TextAlign,
          ( bool ) ( this.RightToLeft == RightToLeft.Yes ), this.Font, text, this.ForeColor,
          this.BackColor, !this.UIState.IsDisabled, this.UseMnemonic );

        // Runs overrides and Paint handlers over the idle drawing. The flag makes the three paint
        // passes inside OnPaint skip themselves.
        this.OnPaint( e );
      }
      finally
      {
        m_paintHandledBefore = false;
      }
    }

    #endregion  

    #region HandledISupportDropDown

    /// <summary>
    /// Link to another drop-down participant, kept in the property store. Assigning the button
    /// itself throws, and assigning null removes the entry, so the getter then returns null.
    /// </summary>
    internal ISupportDropDown HandledISupportDropDown
    {
      get
      {
        return this.Properties[ HandledISupportDropDownKey ] as ISupportDropDown;
      }
      set
      {
        if( value == this )
          throw new ArgumentException( "A control cannot set itself as its dropdown control." );

        if( value == null )
        {
          this.RemovePropertyValue( HandledISupportDropDownKey );
          return;
        }

        this.Properties[ HandledISupportDropDownKey ] = value;
      }
    }

    #endregion

    #region Static Methods

    /// <summary>
    /// Shared text drawing. It mirrors horizontal alignment for right-to-left text and chooses a
    /// string format that either shows hotkey underlines or leaves the ampersand untouched.
    /// </summary>
    internal static void PaintText( PaintEventArgs e, Rectangle rectangle, ContentAlignment textAlign,
      bool rightToLeft, Font font, string text, Color foreColor, Color backColor, bool enabled, bool useMnemonics )
    {
      // Always true, so right-to-left mirroring alone decides each case below.
      bool hasTextAlign = true;
      switch( textAlign )
      {
        // Mirroring swaps left and right within the same row: BottomLeft becomes BottomRight,
        // MiddleRight becomes MiddleLeft, and so on. Center alignments have no case and stay as
        // they are.
        case ContentAlignment.BottomLeft:
          if( hasTextAlign && rightToLeft )
          {
            textAlign = ContentAlignment.BottomRight;
          }
          break;

        case ContentAlignment.BottomRight:
          if( hasTextAlign && rightToLeft )
          {
            textAlign = ContentAlignment.BottomLeft;
          }
          break;


        case ContentAlignment.MiddleLeft:
          if( hasTextAlign && rightToLeft )
          {
            textAlign = ContentAlignment.MiddleRight;
          }
          break;

        case ContentAlignment.MiddleRight:
          if( hasTextAlign && rightToLeft )
          {
            textAlign = ContentAlignment.MiddleLeft;
          }
          break;

        case ContentAlignment.TopLeft:
          if( hasTextAlign && rightToLeft )
          {
            textAlign = ContentAlignment.TopRight;
          }
          break;

        case ContentAlignment.TopRight:
          if( hasTextAlign && rightToLeft )
          {
            textAlign = ContentAlignment.TopLeft;
          }
          break;
      }

      // The shared format is cloned before HotkeyPrefix is changed, so the static instance other
      // callers use is never modified. The clone is disposed after drawing.
      if( useMnemonics )
      {
        using( StringFormat format = ( StringFormat ) GenericDefaultStringFormat.Clone() )
        {
          // With Show, an ampersand is hidden and the following character is underlined. An
          // ampersand pair appears as one ampersand.
          format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;

          DrawTool.DrawString( e.Graphics, rectangle, text, font, foreColor, backColor, enabled, textAlign, format );
        }
      }
      else
      {
        // Without mnemonics, the shared format draws the text with no hotkey processing.
        DrawTool.DrawString( e.Graphics, rectangle, text, font, foreColor, backColor, enabled, textAlign, GenericDefaultStringFormat );
      }
    }

    /// <summary>
    /// Shared image drawing, dispatched on the image kind. Some kinds ask the theme for a glyph,
    /// some load an icon embedded in the assembly, some draw a character from a font as a glyph,
    /// and the rest draw the caller's Image.
    /// </summary>
    internal static void PaintImage( PaintEventArgs e, Theme theme, Rectangle rectangle, ButtonUIState uiState,
      Color foreColor, Color backColor, ButtonImageType imageType, Image image, ContentAlignment imageAlign )
    {
      switch( imageType )
      {
        // Theme glyphs receive the full UIState, so the theme decides how a pressed or disabled
        // glyph looks.
        case ButtonImageType.HorizontalChevron:
          {
            theme.PaintHorizontalChevronGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0 );
          }
          break;

        case ButtonImageType.VerticalChevron:
          {
            theme.PaintVerticalChevronGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0 );
          }
          break;

        case ButtonImageType.Close:
          {
            theme.PaintCloseGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0 );
          }
          break;

        // Embedded icons go through PaintIcon, which loads the named manifest resource and shifts
        // it one pixel when pressed.
        case ButtonImageType.HelpContents:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.HelpContents.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.Copy:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Copy.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        // The tree expander glyph always gets a fresh tree state, collapsed here and expanded for
        // Collapse. Only the one-pixel offset reflects a press.
        case ButtonImageType.Expand:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }
            theme.PaintTree( e.Graphics, rectangle, new TreeUIState( 0 ), foreColor, backColor, 1.0 );
          }
          break;

        case ButtonImageType.Collapse:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }
            theme.PaintTree( e.Graphics, rectangle, new TreeUIState( TreeUIState.Expanded ), foreColor, backColor, 1.0 );
          }
          break;

        case ButtonImageType.Current:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Current.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.Cut:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Cut.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.Delete:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Delete.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        // Font glyphs are shifted one pixel right and down while pressed, to look pushed in. They
        // are drawn from the private font registered in the static constructor, so they work
        // without that font being installed.
        case ButtonImageType.DiagonalPin:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }
            DrawTool.DrawStringAsGlyphWithPrivateFontManager( e.Graphics, rectangle,
              "VisualUI", 0.8f, "C", foreColor, backColor, !uiState.IsDisabled, 1.0 );
          }
          break;

        case ButtonImageType.Edit:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Edition.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.Error:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Error.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.Find:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Find.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.FindInFiles:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.FindInFiles.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.FullScreen:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.FullScreen.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.Help:
          {
            int size = ( int ) Math.Round( Math.Max( 0.1, Math.Min( rectangle.Width, rectangle.Height ) ) );
            DrawTool.CalculateGlyphWithAlign( rectangle, new Size( size, size ), imageAlign );
            theme.PaintHelpGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0 );
          }
          break;

        case ButtonImageType.HorizontalPin:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }
            DrawTool.DrawStringAsGlyphWithPrivateFontManager( e.Graphics, rectangle,
              "VisualUI", 0.8f, "B", foreColor, backColor, !uiState.IsDisabled, 1.0 );
          }
          break;

        case ButtonImageType.HelpIndex:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.HelpIndex.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.Insertion:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Insertion.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.Maximize:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }
            // Character glyphs from installed fonts go through DrawStringAsGlyph. The 0.8 and 0.95
            // factors are passed with each character as its size setting.
            DrawTool.DrawStringAsGlyph( e.Graphics, rectangle, "Marlett", 0.8f, "1", foreColor, backColor, !uiState.IsDisabled, 1.0 );
          }
          break;

        case ButtonImageType.Minimize:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }
            DrawTool.DrawStringAsGlyph( e.Graphics, rectangle, "Marlett", 0.8f, "0", foreColor, backColor, !uiState.IsDisabled, 1.0 );
          }
          break;

        case ButtonImageType.Minus:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }
            DrawTool.DrawStringAsGlyph( e.Graphics, rectangle, "Arial", 0.95f, "-", foreColor, backColor, !uiState.IsDisabled, 1.0 );
          }
          break;

        case ButtonImageType.File:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.File.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.NewFile:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.NewFile.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.Check:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }
            DrawTool.DrawStringAsGlyph( e.Graphics, rectangle, "Marlett", 0.8f, "a", foreColor, backColor, !uiState.IsDisabled, 1.0 );
          }
          break;

        case ButtonImageType.OpenFile:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.OpenFile.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.Paste:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Paste.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.Plus:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }
            DrawTool.DrawStringAsGlyph( e.Graphics, rectangle, "Arial", 0.95f, "+", foreColor, backColor, !uiState.IsDisabled, 1.0 );
          }
          break;

        case ButtonImageType.Preview:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Preview.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.Print:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Print.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.Redo:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Redo.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.Restore:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }
            DrawTool.DrawStringAsGlyph( e.Graphics, rectangle, "Marlett", 0.8f, "2", foreColor, backColor, !uiState.IsDisabled, 1.0 );
          }
          break;

        case ButtonImageType.Save:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Save.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.SaveAll:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.SaveAll.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.ScrollDown:
          {
            theme.PaintScrollDownGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0 );
          }
          break;

        case ButtonImageType.ScrollUp:
          {
            theme.PaintScrollUpGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0 );
          }
          break;

        case ButtonImageType.ScrollLeft:
          {
            theme.PaintScrollLeftGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0 );
          }
          break;

        case ButtonImageType.ScrollRight:
          {
            theme.PaintScrollRightGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0 );
          }
          break;

        case ButtonImageType.Search:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Search.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.SpinDown:
          {
            theme.PaintSpinDownGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0 );
          }
          break;

        case ButtonImageType.SpinUp:
          {
            theme.PaintSpinUpGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0 );
          }
          break;

        case ButtonImageType.SpinLeft:
          {
            theme.PaintSpinLeftGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0 );
          }
          break;

        case ButtonImageType.SpinRight:
          {
            theme.PaintSpinRightGlyph( e.Graphics, rectangle, uiState, foreColor, backColor, 1.0 );
          }
          break;

        case ButtonImageType.Play:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Play.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.Exclamation:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Exclamation.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.Undo:
          {
            WinButton.PaintIcon( e.Graphics, rectangle, "Xceed.Editors.Icons.Undo.ico", imageAlign, ImageStyle.Normal, uiState, 1.0 );
          }
          break;

        case ButtonImageType.VerticalPin:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }
            DrawTool.DrawStringAsGlyphWithPrivateFontManager( e.Graphics, rectangle,
              "VisualUI", 0.8f, "D", foreColor, backColor, !uiState.IsDisabled, 1.0 );
          }
          break;

        // User and any kind not listed above end here. The caller's image is drawn with its
        // alignment and greyed when disabled. With no image, nothing is drawn.
        default:
          {
            if( image != null )
            {
              DrawTool.DrawTrueImage( e.Graphics, rectangle, image, imageAlign, !uiState.IsDisabled, 1.0 );
            }
          }
          break;
      }
    }

    /// <summary>
    /// Convenience overload that fixes the image kind at User. No visual-style combined branch
    /// matches User, so the theme draws only backgrounds.
    /// </summary>
    internal static void PaintBackground( PaintEventArgs e, Theme theme, Color foreColor, Color backColor, Rectangle rectangle,
      ButtonUIState uiState, Image backgroundImage, ContentAlignment backgroundImageAlignment, ButtonBackgroundImageType backgroundImageType,
      ImageStyle backgroundImageStyle, double opacity )
    {
      WinButton.PaintBackground( e, theme, foreColor, backColor, rectangle, uiState, backgroundImage, backgroundImageAlignment,
        backgroundImageType, backgroundImageStyle, ButtonImageType.User, opacity );
    }

    /// <summary>
    /// Fills the rectangle with the back color, then lets the background kind choose the theme
    /// routine. For several kinds, a visual-style theme whose image kind matches draws the whole
    /// button instead of only its background.
    /// </summary>
    internal static void PaintBackground( PaintEventArgs e, Theme theme, Color foreColor, Color backColor, Rectangle rectangle,
      ButtonUIState uiState, Image backgroundImage, ContentAlignment backgroundImageAlignment, ButtonBackgroundImageType backgroundImageType,
      ImageStyle backgroundImageStyle, ButtonImageType buttonImageType, double opacity )
    {
      // The solid fill comes first so transparent pixels in the theme drawing or the image show
      // the back color instead of stale content.
      using( SolidBrush brush = new SolidBrush( backColor ) )
      {
        e.Graphics.FillRectangle( brush, rectangle );
      }

      switch( backgroundImageType )
      {
        // User backgrounds draw the caller's image, shifted one pixel when pressed, instead of any
        // themed chrome.
        case ButtonBackgroundImageType.User:
          {
            if( uiState.IsDown == true )
            {
              rectangle.Offset( 1, 1 );
            }

            DrawTool.DrawImage( e.Graphics, rectangle, backgroundImage, backgroundImageAlignment, backgroundImageStyle, !uiState.IsDisabled, opacity );
          }
          break;

        case ButtonBackgroundImageType.Combo:
          {
            UserPreferenceTheme uiThemeUserPref = theme as UserPreferenceTheme;

            // The combined combo picture is used only for a visually rendered UserPreferenceTheme
            // paired with the ScrollDown image. Any other theme or image falls back to the plain
            // combo background.
            if( uiThemeUserPref != null &&
              ( uiThemeUserPref.IsVisualRendered == true && buttonImageType == ButtonImageType.ScrollDown ) )
            {
              theme.PaintComboBoxButton( e.Graphics, rectangle,
                uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
            }
            else
            {
              theme.PaintComboBoxButtonBackground( e.Graphics, rectangle, uiState, foreColor, backColor, opacity );
            }
          }
          break;

        case ButtonBackgroundImageType.Close:
          {
            UserPreferenceTheme uiThemeUserPref = theme as UserPreferenceTheme;

            if( uiThemeUserPref != null &&
              ( uiThemeUserPref.IsVisualRendered == true && buttonImageType == ButtonImageType.Close ) )
            {
              theme.PaintCloseButton( e.Graphics, rectangle,
                uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
            }
            else
            {
              theme.PaintCloseButtonBackground( e.Graphics, rectangle,
                uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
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
            UserPreferenceTheme uiThemeUserPref = theme as UserPreferenceTheme;

            // Caption backgrounds choose the minimize, maximize or restore picture from the image
            // kind. Any other image, or any theme that is not visually rendered, gets the generic
            // caption background.
            if( uiThemeUserPref != null && uiThemeUserPref.IsVisualRendered == true )
            {
              if( buttonImageType == ButtonImageType.Minimize )
              {
                theme.PaintMinimizeButton( e.Graphics, rectangle,
                                           uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
              }
              else if( buttonImageType == ButtonImageType.Maximize )
              {
                theme.PaintMaximizeButton( e.Graphics, rectangle,
                                           uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
              }
              else if( buttonImageType == ButtonImageType.Restore )
              {
                theme.PaintRestoreButton( e.Graphics, rectangle,
                                          uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
              }
              else
              {
                theme.PaintCaptionButtonBackground( e.Graphics, rectangle,
                                                    uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
              }
            }
            else
            {
              theme.PaintCaptionButtonBackground( e.Graphics, rectangle,
                                                uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
            }
          }
          break;

        case ButtonBackgroundImageType.Help:
          {
            UserPreferenceTheme uiThemeUserPref = theme as UserPreferenceTheme;

            if( uiThemeUserPref != null &&
              ( uiThemeUserPref.IsVisualRendered == true && buttonImageType == ButtonImageType.Help ) )
            {
              theme.PaintHelpButton( e.Graphics, rectangle,
                uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
            }
            else
            {
              theme.PaintHelpButtonBackground( e.Graphics, rectangle,
                uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
            }
          }
          break;

        case ButtonBackgroundImageType.SpinDown:
          {
            UserPreferenceTheme uiThemeUserPref = theme as UserPreferenceTheme;

            if( uiThemeUserPref != null &&
              ( uiThemeUserPref.IsVisualRendered == true && buttonImageType == ButtonImageType.SpinDown ) )
            {
              theme.PaintSpinDownButton( e.Graphics, rectangle,
                uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
            }
            else
            {
              theme.PaintSpinDownButtonBackground( e.Graphics, rectangle,
                uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
            }
          }
          break;


        case ButtonBackgroundImageType.SpinLeft:
          {
            UserPreferenceTheme uiThemeUserPref = theme as UserPreferenceTheme;

            if( uiThemeUserPref != null &&
              ( uiThemeUserPref.IsVisualRendered == true && buttonImageType == ButtonImageType.SpinLeft ) )
            {
              theme.PaintSpinLeftButton( e.Graphics, rectangle,
                uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
            }
            else
            {
              theme.PaintSpinLeftButtonBackground( e.Graphics, rectangle,
                uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
            }
          }
          break;


        case ButtonBackgroundImageType.SpinRight:
          {
            UserPreferenceTheme uiThemeUserPref = theme as UserPreferenceTheme;

            if( uiThemeUserPref != null &&
              ( uiThemeUserPref.IsVisualRendered == true && buttonImageType == ButtonImageType.SpinRight ) )
            {
              theme.PaintSpinRightButton( e.Graphics, rectangle,
                uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
            }
            else
            {
              theme.PaintSpinRightButtonBackground( e.Graphics, rectangle,
                uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
            }
          }
          break;

        case ButtonBackgroundImageType.SpinUp:
          {
            UserPreferenceTheme uiThemeUserPref = theme as UserPreferenceTheme;

            if( uiThemeUserPref != null &&
              ( uiThemeUserPref.IsVisualRendered == true && buttonImageType == ButtonImageType.SpinUp ) )
            {
              theme.PaintSpinUpButton( e.Graphics, rectangle,
                uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
            }
            else
            {
              theme.PaintSpinUpButtonBackground( e.Graphics, rectangle,
                uiState, foreColor, backColor, backgroundImage, backgroundImageAlignment, backgroundImageStyle, opacity );
            }
          }
          break;

        case ButtonBackgroundImageType.Chevron:
          {
            theme.PaintHorizontalChevronButtonBackground( e.Graphics, rectangle, uiState, foreColor, backColor, opacity );
          }
          break;

        // Background kinds without a case of their own, including Standard, get the theme's
        // regular push-button drawing.
        default:
          {
            theme.PaintButton( e.Graphics, rectangle, uiState, foreColor, backColor, opacity );
          }
          break;

      }
    }

    #endregion

    /// <summary>
    /// Mnemonics are processed only when the button is both enabled and visible.
    /// </summary>
    internal bool CanProcessMnemonic()
    {
      if( this.Enabled == false || this.Visible == false )
        return false;

      return true;
    }

    /// <summary>
    /// Returns at once for instances unlocked by design-time construction, the strong-name
    /// constructor or copying. Otherwise it asks Licenser, and any exception from that check
    /// propagates.
    /// </summary>
    internal void VerifyLicense()
    {
      if( m_fullyUnlock == true )
        return;

      Licenser.VerifyLicense();
    }

    /// <summary>
    /// Loads the named icon from this assembly's manifest resources on every call, draws it shifted
    /// one pixel when pressed, and disposes both the image and the stream afterwards.
    /// </summary>
    private static void PaintIcon( Graphics graphics, Rectangle rectangle, string imageName, ContentAlignment imageAlign,
      ImageStyle imageStyle, ButtonUIState uiState, double opacity )
    {
      if( uiState.IsDown == true )
      {
        rectangle.Offset( 1, 1 );
      }

      using( Stream stream = typeof( WinButton ).Assembly.GetManifestResourceStream( imageName ) )
      {
        Image image = Image.FromStream( stream );
        DrawTool.DrawImage( graphics, rectangle, image, imageAlign, imageStyle, !uiState.IsDisabled, opacity );
        image.Dispose();
      }
    }

    #region Private Fields

    /// <summary>
    /// Public key that the strong-name identity demands on the unlocking constructor and on
    /// AdjustToSystemColors compare against.
    /// </summary>
    private const string StrongNamePublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2";

    /// <summary>
    /// Standard Windows message identifiers handled by WndProc. The three before the button-up
    /// group signal loss of focus, mode or mouse capture.
    /// </summary>
    private const int WM_KILLFOCUS = 0x0008;
    private const int WM_CANCELMODE = 0x001F;
    private const int WM_CAPTURECHANGED = 0x0215;
    private const int WM_LBUTTONUP = 0x0202;
    private const int WM_RBUTTONUP = 0x0205;
    private const int WM_MBUTTONUP = 0x0208;
    /// <summary>
    /// Identifier of the reflected command message that WndProc turns into a click.
    /// </summary>
    private const int OCM_COMMAND = 0x2111;

    /// <summary>
    /// A private copy of the generic default format, used as-is when mnemonics are off and cloned
    /// again before any change when they are on.
    /// </summary>
    private static readonly StringFormat GenericDefaultStringFormat = ( StringFormat ) StringFormat.GenericDefault.Clone();

    #region Masks

    /// <summary>
    /// Bit masks into m_flags, assigned in the static constructor, one bit each.
    /// </summary>
    static readonly int MASK_isDefault;
    static readonly int MASK_isMouseDown;
    static readonly int MASK_isMouseOver;

    static readonly int MASK_useMnemonics;

    static readonly int MASK_isMousePressed;
    static readonly int MASK_inButtonUp;

    #endregion  

    #region Property keys

    /// <summary>
    /// Object identity is the whole key. Each property and each event has its own key, and every
    /// instance shares these same keys in its own store.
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

    #region Internal Static Fields

    /// <summary>
    /// Key for the HandledISupportDropDown link.
    /// </summary>
    private static object HandledISupportDropDownKey = new object();

    /// <summary>
    /// Key under which a pending simulated-push timer is kept until its tick or Dispose.
    /// </summary>
    private static readonly object TimerKey = new object();

    #endregion

    /// <summary>
    /// When true, VerifyLicense skips the license check.
    /// </summary>
    private bool m_fullyUnlock;

    /// <summary>
    /// Default, pressed, hover, mnemonic and press-tracking state in one vector, starting with
    /// every bit clear. Initialize then sets the mnemonic bit.
    /// </summary>
    private BitVector32 m_flags = new BitVector32( 0 );
    /// <summary>
    /// True only during PaintIdleButton's nested OnPaint call.
    /// </summary>
    private bool m_paintHandledBefore = false;
    /// <summary>
    /// Created lazily by the DropDownControl getter or SetDropDownControlCore. Owned by this
    /// button, disposed in Dispose and copied in the copy constructor.
    /// </summary>
    private DropDownContainer m_dropDownContainer = null;

    #endregion
  }
}
