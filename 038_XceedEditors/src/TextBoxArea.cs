/*
 * Hosts masked text editing inside a parent WinTextBoxBase editor. The unformatted m_rawText is
 * the real content, and the visible Text is always derived from it through the nested
 * TextBoxAreaMasking: in edit form while the area is focused and writable, in display form
 * otherwise (RefreshCurrentText). Keystrokes, deletions and pastes are intercepted.
 * OnKeyDown/ProcessKeyDown decide which keys are handled, and OnKeyPress/ProcessKeyPress feed
 * characters to ModifyText. ModifyText maps the selection to raw positions, filters and trims the
 * input, validates the result, commits it through SetRawTextCore and repositions the caret. All
 * boolean state lives in one BitVector32 whose masks the static constructor builds. WndProc carves
 * a padding band out of the client area and paints it with BackColor.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Windows.Forms;
using Xceed.UI;
using Xceed.Utils.ComponentModel;
using Xceed.Utils.Data;
using Xceed.Utils.Strings;
using Xceed.Utils.Win32;

namespace Xceed.Editors
{
  /// <summary>
  /// Hidden from the toolbox because the area lives inside a WinTextBoxBase parent, which it
  /// reaches through ParentWinTextBox. ICloneable is served by the protected copy constructor, and
  /// IKeyboardHandling by forwarding to the protected IsInputKey and IsInputChar.
  /// </summary>
  [ToolboxItem( false )]
  [TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" )]
  public class TextBoxArea : TextBox, ICloneable, IKeyboardHandling
  {
    // Constructors
    static TextBoxArea()
    {
      // Each CreateMask call chains from the previous mask, so every flag gets the next free bit
      // of m_flags: 1, then 2, then 4, and so on for the sixteen flags built here. A new flag must
      // be chained from the last one so that it does not share a bit with an existing flag.
      MASK_HandledOnKeyDown = BitVector32.CreateMask();
      MASK_ReverseSelection = BitVector32.CreateMask( MASK_HandledOnKeyDown );
      MASK_TextAreaEntered = BitVector32.CreateMask( MASK_ReverseSelection );
      MASK_HideCaret = BitVector32.CreateMask( MASK_TextAreaEntered );
      MASK_SelectOnFocus = BitVector32.CreateMask( MASK_HideCaret );
      MASK_BackColorExplicitelySet = BitVector32.CreateMask( MASK_SelectOnFocus );
      MASK_SupportsMasking = BitVector32.CreateMask( MASK_BackColorExplicitelySet );
      MASK_EnforceHideCaret = BitVector32.CreateMask( MASK_SupportsMasking );
      MASK_InitialSelectionDone = BitVector32.CreateMask( MASK_EnforceHideCaret );
      MASK_BaseBackColorSet = BitVector32.CreateMask( MASK_InitialSelectionDone );
      MASK_SettingBaseText = BitVector32.CreateMask( MASK_BaseBackColorSet );
      MASK_TextModifiedByUser = BitVector32.CreateMask( MASK_SettingBaseText );
      MASK_CachedModifiedBeforeDroppedDown = BitVector32.CreateMask( MASK_TextModifiedByUser );
      MASK_PreventModifiedAffectation = BitVector32.CreateMask( MASK_CachedModifiedBeforeDroppedDown );
      MASK_CancellingFromDropDown = BitVector32.CreateMask( MASK_PreventModifiedAffectation );
      mask_enableMaskOnEnter = BitVector32.CreateMask( MASK_CancellingFromDropDown );
    }

    public TextBoxArea()
    {
      // Masking is on by default. When SetSupportsMasking turns it off, the Mask getter reports an
      // empty string and the setter throws.
      m_flags[ MASK_SupportsMasking ] = true;
      // The mask is sized from the base MaxLength so both limits start equal; the MaxLength
      // override keeps them in step afterwards.
      m_mask = new TextBoxAreaMasking( this.MaxLength );
      // The masking object sends MaskChars and ValidateChar back through this reference, so it is
      // attached before PromptChar and Mask are assigned.
      m_mask.SetTextBoxArea( this );
      m_mask.PromptChar = this.DefaultMaskPromptChar;
      m_mask.Mask = this.DefaultMask;
      // The raw text and the drop-down cache start as empty strings because the rest of the class
      // compares them and reads their Length without null checks.
      m_rawText = string.Empty;
      m_cachedRawTextBeforeDroppedDown = string.Empty;
      this.m_strictValidation = true;
      // The area fills the parent's client space with no border and no auto-sizing of its own; any
      // spacing around the text comes from m_padding through WndProc.
      this.Dock = DockStyle.Fill;
      this.AutoSize = false;
      this.BorderStyle = BorderStyle.None;
      // Mono's TextBox constructor sets the window colour through BackColor: no colour was set on
      // this area, which follows its editor's.
      m_flags[ MASK_BackColorExplicitelySet ] = false;
    }

    /// <summary>
    /// The argument is not used; the area is set up exactly as by the parameterless constructor.
    /// </summary>
    [Obsolete( "The TextBoxArea( WinTextBoxBase ) constructor is obsolete and has been replaced by the TextBoxArea() constructor." )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public TextBoxArea( WinTextBoxBase winTextBoxBase )
      : this()
    {
    }

    protected TextBoxArea( TextBoxArea template )
    {
      // BitVector32 is a value type, so this copies every flag, including SupportsMasking,
      // HideCaret and SelectOnFocus, without linking the two instances.
      m_flags = template.m_flags;
      // The clone gets its own masking object built from the template's, then is attached to it so
      // callbacks reach the clone and not the template.
      m_mask = new TextBoxAreaMasking( template.m_mask );
      m_mask.SetTextBoxArea( this );
      this.m_overwrite = template.m_overwrite;
      this.m_padding = template.m_padding;
      this.m_rawText = template.m_rawText;
      this.m_strictValidation = template.m_strictValidation;

      // Text, BackColor and AutoSize are excluded from the generic copy because each needs its own
      // path below. Text goes through SetTextCore so that OnTextChanged does not parse it again
      // into raw text, since m_rawText is already copied.
      ThemedControl.CopyControlProperties( template, this, typeof( TextBox ), new string[] { "Text", "BackColor", "AutoSize" }, null );
      this.SetTextCore( template.Text );
      // A color the template set explicitly is assigned through BackColor so the clone also
      // records it as explicit. A color only inherited from the parent editor goes through
      // SetBackColorCore, which leaves the explicit flag alone.
      if( template.ShouldSerializeBackColor() )
      {
        this.BackColor = template.BackColor;
      }
      else if( template.BaseBackColorAssigned() )
      {
        this.SetBackColorCore( template.BackColor );
      }
      // CanSelect is copied separately because it is a control style and not a plain property.
      this.CanSelect = template.CanSelect;

      // Resetting AutoSize to its default value otherwise it could interfer with RecalculateBounds.
      this.AutoSize = false;
    }

    // DefaultCanSelect, CanSelect

    public void ResetCanSelect()
    {
      this.CanSelect = this.DefaultCanSelect;
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    protected virtual bool DefaultCanSelect
    {
      get
      {
        return true;
      }
    }

    private bool ShouldSerializeCanSelect()
    {
      // The designer persists CanSelect only when it differs from DefaultCanSelect, which
      // subclasses may override.
      return ( this.CanSelect != this.DefaultCanSelect );
    }

    [Description( "Indicates if the TextBoxArea can be selected." )]
    [Category( "Behavior" )]
    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public bool CanSelect
    {
      get
      {
        // CanSelect reads and writes ControlStyles.Selectable directly. UpdateStyles runs only on
        // an actual change, to push the new style to an existing window.
        return this.GetStyle( ControlStyles.Selectable );
      }
      set
      {
        if( this.GetStyle( ControlStyles.Selectable ) != value )
        {
          this.SetStyle( ControlStyles.Selectable, value );
          this.UpdateStyles();
        }
      }
    }

    #region Anchor Properties and Events

    /// <summary>
    /// The layout members in the regions below are redeclared with new only to hide them from the
    /// designer and the editor; every accessor and On method passes straight through to the base
    /// TextBox.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    new public AnchorStyles Anchor
    {
      get
      {
        return base.Anchor;
      }
      set
      {
        base.Anchor = value;
      }
    }

    #endregion

    #region Size Properties and Events

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    new public Size Size
    {
      get
      {
        return base.Size;
      }
      set
      {
        base.Size = value;
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    new public event EventHandler SizeChanged
    {
      add
      {
        base.SizeChanged += value;
      }
      remove
      {
        base.SizeChanged -= value;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override void OnSizeChanged( EventArgs e )
    {
      base.OnSizeChanged( e );
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override void OnResize( EventArgs e )
    {
      base.OnResize( e );
      // After the base resize, the matching rectangle of the parent editor is invalidated so the
      // parent repaints around the area's new bounds.
      this.InvalidateWindow();
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    new public event EventHandler Resize
    {
      add
      {
        base.Resize += value;
      }
      remove
      {
        base.Resize -= value;
      }
    }

    #endregion

    #region Location Properties and Events

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    new public Point Location
    {
      get
      {
        return base.Location;
      }
      set
      {
        base.Location = value;
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    new public event EventHandler LocationChanged
    {
      add
      {
        base.LocationChanged += value;
      }
      remove
      {
        base.LocationChanged -= value;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override void OnLocationChanged( EventArgs e )
    {
      base.OnLocationChanged( e );
    }

    #endregion

    #region Dock Properties and Events

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    new public DockStyle Dock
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

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    new public event EventHandler DockChanged
    {
      add
      {
        base.DockChanged += value;
      }
      remove
      {
        base.DockChanged -= value;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override void OnDockChanged( EventArgs e )
    {
      base.OnDockChanged( e );
    }

    #endregion

    #region BorderStyle Properties and Events

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    new public BorderStyle BorderStyle
    {
      get
      {
        return base.BorderStyle;
      }
      set
      {
        base.BorderStyle = value;
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    new public event EventHandler BorderStyleChanged
    {
      add
      {
        base.BorderStyleChanged += value;
      }
      remove
      {
        base.BorderStyleChanged -= value;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override void OnBorderStyleChanged( EventArgs e )
    {
      base.OnBorderStyleChanged( e );
    }

    #endregion

    #region BackgroundImage Events

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    new public event EventHandler BackgroundImageChanged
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

    #region BackColor Properties and Methods

    private bool ShouldSerializeBackColor()
    {
      // Only a color assigned through BackColor is serialized. Colors pushed in from the parent
      // editor by OnParentBackColorChanged or ResetBackColor leave this flag false.
      return m_flags[ MASK_BackColorExplicitelySet ];
    }

    private bool BaseBackColorAssigned()
    {
      // True whenever a non-empty color has been written into the base, whether explicit or
      // inherited. The copy constructor uses it to tell an inherited color from the default.
      return m_flags[ MASK_BaseBackColorSet ];
    }

    [Description( "The background color of the TextBoxArea." )]
    [Category( "Appearance" )]
    override public Color BackColor
    {
      get
      {
        return base.BackColor;
      }
      set
      {
        // Assigning Color.Empty acts as a reset: the explicit flag is cleared and the parent
        // editor's color is taken.
        if( value == Color.Empty )
        {
          this.ResetBackColor();
          return;
        }

        // Once this flag is set, OnParentBackColorChanged stops overriding the area's color with
        // the parent's.
        m_flags[ MASK_BackColorExplicitelySet ] = true;
        this.SetBackColorCore( value );
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    public void SetBackColorCore( Color value )
    {
      // SetBackColorCore writes the base color without touching the explicit flag.
      // BaseBackColorSet records whether a non-empty color now sits in the base, so Color.Empty
      // here means the area follows its default.
      base.BackColor = value;

      if( value == Color.Empty )
      {
        m_flags[ MASK_BaseBackColorSet ] = false;
      }
      else
      {
        m_flags[ MASK_BaseBackColorSet ] = true;
      }

      this.InvalidateWindow();
    }

    override public void ResetBackColor()
    {
      // The explicit flag is cleared first so later parent color changes flow in again. The area
      // then takes the parent editor's current color immediately.
      m_flags[ MASK_BackColorExplicitelySet ] = false;
      this.SetBackColorCore( this.ParentWinTextBox.BackColor );
    }

    #endregion

    #region AutoSize Properties and Events

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    new public bool AutoSize
    {
      get
      {
        return base.AutoSize;
      }
      set
      {
        base.AutoSize = value;
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    new public event EventHandler AutoSizeChanged
    {
      add
      {
        base.AutoSizeChanged += value;
      }
      remove
      {
        base.AutoSizeChanged -= value;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override void OnAutoSizeChanged( EventArgs e )
    {
      base.OnAutoSizeChanged( e );
    }

    #endregion

    #region SelectOnFocus Properties and Events

    [Description( "Indicates if the entire content of the textbox should be selected when it gets focus." )]
    [Category( "Behavior" )]
    [DefaultValue( false )]
    public bool SelectOnFocus
    {
      get
      {
        return m_flags[ MASK_SelectOnFocus ];
      }
      set
      {
        // The event is raised only on a real change. OnGotFocus reads this flag on every focus
        // gain.
        if( m_flags[ MASK_SelectOnFocus ] == value )
          return;

        m_flags[ MASK_SelectOnFocus ] = value;

        this.OnSelectOnFocusChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the SelectOnFocus property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler SelectOnFocusChanged;
    protected virtual void OnSelectOnFocusChanged( EventArgs e )
    {
      if( this.SelectOnFocusChanged != null )
        this.SelectOnFocusChanged( this, e );
    }

    #endregion

    #region HideCaret Properties and Events

    [Description( "Indicates if the caret should be hidden." )]
    [Category( "Behavior" )]
    [DefaultValue( false )]
    public bool HideCaret
    {
      get
      {
        return m_flags[ MASK_HideCaret ];
      }
      set
      {
        if( m_flags[ MASK_HideCaret ] == value )
          return;

        m_flags[ MASK_HideCaret ] = value;

        // The caret is updated at once through ShouldHideCaret, which also honors
        // EnforceHideCaret. Clearing HideCaret therefore leaves the caret hidden while
        // EnforceHideCaret is set. Without a window handle the native call does nothing, and
        // OnHandleCreated applies the state later.
        if( this.ShouldHideCaret == true )
          this.InternalHideCaret();
        else
          this.InternalShowCaret();

        this.OnHideCaretChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the HideCaret property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler HideCaretChanged;
    protected virtual void OnHideCaretChanged( EventArgs e )
    {
      if( this.HideCaretChanged != null )
        this.HideCaretChanged( this, e );
    }

    #endregion

    #region Mask Properties and Events

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    protected string DefaultMask
    {
      get
      {
        return string.Empty;
      }
    }

    [Description( "The mask applied to the textbox's text." )]
    [Category( "Appearance" )]
    [Localizable( true )]
    [RefreshPropertiesAttribute( RefreshProperties.Repaint )]
    [Editor( "Xceed.Editors.Design.MaskUIEditor,Xceed.Editors.Design", typeof( System.Drawing.Design.UITypeEditor ) )]
    public string Mask
    {
      get
      {
        // With masking disabled the getter reports no mask even though m_mask may still hold one;
        // the setter throws instead of ignoring the value.
        if( !m_flags[ MASK_SupportsMasking ] )
          return string.Empty;

        return m_mask.Mask;
      }
      set
      {
        if( !m_flags[ MASK_SupportsMasking ] )
          throw new NotSupportedException( "This control does not support masks." );

        this.SetMaskCore( value );
      }
    }

    protected internal virtual void SetMaskCore( string mask )
    {
      // Null is rejected; string.Empty is the way to clear the mask. Assigning the current mask
      // returns early without refreshing the text or raising MaskChanged.
      if( mask == null )
        throw new ArgumentNullException( "Mask" );

      if( m_mask.Mask == mask )
        return;

      // Checking if the Mask is empty.
      if( mask == string.Empty )
      {
        // Clearing the mask needs no compatibility check with the raw text, so the text is
        // reformatted and the event raised directly.
        m_mask.Mask = mask;

        //formatting current Text
        this.RefreshCurrentText();

        this.OnMaskChanged( EventArgs.Empty );
        return;
      }

      // Cache current Mask in case we need to reset it.
      string maskToRestore = m_mask.Mask;

      try
      {
        // The new mask is applied before validating so that FormatToEditText and ValidateTextCore
        // use it. The validation is partial (fullValidation false), so whether mask rules are
        // enforced depends on StrictValidation. If the raw text is longer than the new mask
        // allows, ValidateTextCore reports TextTooLong and an ArgumentException is thrown.
        m_mask.Mask = mask;

        // Checking if the RawText is compatible with the Mask.
        try
        {
          this.ValidateText( this.FormatToEditText( m_rawText ), false );
        }
        catch( Exception e )
        {
          throw new ArgumentException( "The mask could not be applied to the RawText.", "mask", e );
        }

        //formatting current Text
        this.RefreshCurrentText();

        this.OnMaskChanged( EventArgs.Empty );
      }
      catch
      {
        // Anything thrown inside the outer try reverts to the previous mask and is rethrown; this
        // includes RefreshCurrentText and MaskChanged handlers. The raw text itself is never
        // changed by SetMaskCore.
        m_mask.Mask = maskToRestore;
        throw;
      }
    }

    [Description( "Raised when the value of the Mask property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler MaskChanged;
    protected virtual void OnMaskChanged( EventArgs e )
    {
      if( this.MaskChanged != null )
        this.MaskChanged( this, e );
    }

    public void ResetMask()
    {
      // ResetMask calls SetMaskCore directly, so it works even when masking is disabled, whereas
      // the Mask setter would throw.
      this.SetMaskCore( string.Empty );
    }

    private bool ShouldSerializeMask()
    {
      return ( this.Mask != string.Empty );
    }

    /// <summary>
    /// Applies a mask and raw text together with full validation and reports failure as false
    /// instead of throwing. When both values are unchanged it returns true without validating.
    /// </summary>
    internal bool TrySetMaskAndRawText( string mask, string rawText )
    {
      // We clear the mask with String.Empty since mask cannot be null.
      if( mask == null )
        throw new ArgumentNullException( "mask", "string.Empty must be used to clear the mask." );

      // We clear the raw text with String.Empty since rawText cannot be null.
      if( rawText == null )
        throw new ArgumentNullException( "rawText", "string.Empty must be used to clear the raw text." );

      // Checking to see if the values changed.
      if( m_mask.Mask == mask && m_rawText == rawText )
        return true;

      bool validValue = true;

      // Cache current values in case we need to restore them.
      string maskToRestore = m_mask.Mask;
      string rawTextToRestore = m_rawText;

      try
      {
        // Both fields are assigned before formatting so FormatToEditText and ValidateText see the
        // new pair. Events are raised only for the values that actually changed.
        m_mask.Mask = mask;

        // Checking if TextToRestore and the Mask are compatible.
        m_rawText = rawText;
        string editText = this.FormatToEditText( m_rawText );
        this.ValidateText( editText, true );

        if( mask != maskToRestore )
          this.OnMaskChanged( EventArgs.Empty );

        if( rawText != rawTextToRestore )
          this.OnRawTextChanged( EventArgs.Empty );
      }
      catch
      {
        // Any failure, from validation or from an event handler, puts back both cached values so
        // the mask and raw text never end up mixed from two calls.
        m_mask.Mask = maskToRestore;
        m_rawText = rawTextToRestore;

        validValue = false;
      }

      return validValue;
    }

    #endregion

    #region Modified Properties and Events

    //We make sure to distinguish it from the base TextBox.Modified method and OnModifiedChanged event
    new public bool Modified
    {
      get
      {
        // This is the area's own modification flag, separate from the base TextBox.Modified.
        // SetRawTextCore sets it unless PreventModifiedAffectation is on. The Text and RawText
        // setters and ResetRawText clear it.
        return m_flags[ MASK_TextModifiedByUser ];
      }
      set
      {
        if( value == this.Modified )
          return;

        m_flags[ MASK_TextModifiedByUser ] = value;

        this.OnModifiedChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the Modified property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler ModifiedChanged
    {
      add
      {
        // Handlers are stored in the component's Events list under a private static key and
        // invoked through RaiseEvent.
        this.Events.AddHandler( TextBoxArea.ModifiedChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( TextBoxArea.ModifiedChangedEventKey, value );
      }
    }
    protected virtual void OnModifiedChanged( EventArgs e )
    {
      this.RaiseEvent( TextBoxArea.ModifiedChangedEventKey, e );
    }

    #endregion

    #region Overwrite Properties and Events

    public void ResetOverwrite()
    {
      this.Overwrite = this.DefaultOverwrite;
    }

    private bool ShouldSerializeOverwrite()
    {
      return ( this.Overwrite != this.DefaultOverwrite );
    }

    protected virtual bool DefaultOverwrite
    {
      get
      {
        return false;
      }
    }

    [Description( "Indicates if existing text can be overwritten when keys are pressed." )]
    [Category( "Behavior" )]
    public bool Overwrite
    {
      get
      {
        // ProcessKeyPress reads this to replace the raw character under the caret instead of
        // inserting; the Insert key toggles it in ProcessKeyDown.
        return m_overwrite;
      }
      set
      {
        if( m_overwrite == value )
          return;

        m_overwrite = value;

        this.OnOverwriteChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the Overwrite property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler OverwriteChanged;
    protected virtual void OnOverwriteChanged( EventArgs e )
    {
      if( this.OverwriteChanged != null )
        this.OverwriteChanged( this, e );
    }

    #endregion

    #region MaskPromptChar Properties and Events

    public void ResetMaskPromptChar()
    {
      this.MaskPromptChar = this.DefaultMaskPromptChar;
    }

    private bool ShouldSerializeMaskPromptChar()
    {
      return ( this.MaskPromptChar != this.DefaultMaskPromptChar );
    }

    protected virtual char DefaultMaskPromptChar
    {
      get
      {
        return '_';
      }
    }

    [Description( "The character used to prompt a user for input." )]
    [Category( "Appearance" )]
    [TypeConverter( "Xceed.Editors.Design.PaddingCharTypeConverter,Xceed.Editors.Design" )]
    [RefreshProperties( RefreshProperties.Repaint )]
    public char MaskPromptChar
    {
      get
      {
        return m_mask.PromptChar;
      }
      set
      {
        // There is no equality check, so every assignment reformats the text with the new prompt
        // character and raises the event.
        m_mask.PromptChar = value;

        // formatting current Text
        this.RefreshCurrentText();

        this.OnMaskPromptCharChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the MaskPromptChar property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler MaskPromptCharChanged;
    protected virtual void OnMaskPromptCharChanged( EventArgs e )
    {
      if( this.MaskPromptCharChanged != null )
        this.MaskPromptCharChanged( this, e );
    }

    #endregion

    #region Text Properties and Events

    protected virtual string DefaultText
    {
      get
      {
        // Returns a string of prompt chars if we are editing.
        if( this.IsBeingEdited == true )
          return this.FormatToEditText( string.Empty );

        return this.FormatToDisplayText( string.Empty );
      }
    }

    private bool ShouldSerializeText()
    {
      // Text is never serialized because it is derived; RawText carries the content instead.
      return false;
    }

    override public void ResetText()
    {
      // Resetting Text resets the raw text, which also clears Modified.
      this.ResetRawText();
    }

    [Description( "The text associated with the textbox." )]
    [Category( "Appearance" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [RefreshProperties( RefreshProperties.Repaint )]
    override public string Text
    {
      get
      {
        return base.Text;
      }
      set
      {
        // Unlike RawText, a null Text is accepted and treated as empty.
        if( value == null )
          value = string.Empty;

        // Programmatic assignment must not count as a user modification, so SetRawTextCore is told
        // to leave Modified alone. The finally block always lowers the flag again.
        this.PreventModifiedAffectation = true;

        try
        {
          // Checks if the value to be set is the same as the actual Text.
          if( value == this.Text )
          {
            this.Modified = false;
            return;
          }

          // Validates before setting the value.
          try
          {
            // The value must be valid edit text under full validation. ParseFromEditText then
            // strips the mask literals to get the raw text, and only that raw text is stored; the
            // visible text is rebuilt from it.
            this.ValidateText( value, true );

            // Changes to Text are converted to RawText.
            this.SetRawTextCore( this.ParseFromEditText( value ) );
            this.Modified = false;
          }
          catch( Exception e )
          {
            // ValidateText wraps the underlying failure, so its InnerException, the mask or event
            // failure, becomes the inner exception here.
            throw new ArgumentException( "The Text is invalid.", "value", e.InnerException );
          }
        }
        finally
        {
          this.PreventModifiedAffectation = false;
        }
      }
    }

    internal void SetTextCore( string value )
    {
      // While this flag is raised, OnTextChanged does not parse the text back into raw text. This
      // prevents the loop SetRawTextCore, RefreshCurrentText, SetTextCore, OnTextChanged,
      // SetRawTextCore. The finally block clears it even if the base assignment throws.
      m_flags[ MASK_SettingBaseText ] = true;
      try
      {
        base.Text = value;
        // Every replacement of the text clears InitialSelectionDone, so the next OnGotFocus again
        // places the caret at the end of the raw text.
        m_flags[ MASK_InitialSelectionDone ] = false;
      }
      finally
      {
        m_flags[ MASK_SettingBaseText ] = false;
      }
    }

    [Description( "The raw (non-formatted) text entered in the textbox area without the literals of the mask." )]
    [Category( "Data" )]
    [DefaultValue( "" )]
    [Localizable( true )]
    [RefreshProperties( RefreshProperties.Repaint )]
    public string RawText
    {
      get
      {
        return m_rawText;
      }
      set
      {
        // Null is rejected here; string.Empty clears the raw text.
        if( value == null )
          throw new ArgumentNullException( "RawText" );

        // An unchanged value only clears Modified, with no validation or event.
        if( m_rawText == value )
        {
          this.Modified = false;
          return;
        }

        this.PreventModifiedAffectation = true;

        try
        {
          // resetting RawText
          if( value == string.Empty )
          {
            // An empty value skips validation and goes through ResetRawText, which leaves Modified
            // false.
            this.ResetRawText();
            this.Modified = false;
            return;
          }

          // validating the RawText
          try
          {
            // The raw text is checked by formatting it to edit text and validating that with full
            // validation. This is the same check OnLeave and OnValidating apply.
            this.ValidateText( this.FormatToEditText( value ), true );
            this.SetRawTextCore( value );
            this.Modified = false;
          }
          catch( Exception e )
          {
            throw new ArgumentException( "The RawText is invalid.", "value", e );
          }
        }
        finally
        {
          this.PreventModifiedAffectation = false;
        }
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    public void SetRawTextCore( string value )
    {
      // Modified is raised before the equality test, so even an unchanged value coming from a user
      // edit marks the area modified, unless a caller has set PreventModifiedAffectation.
      if( this.PreventModifiedAffectation == false )
        this.Modified = true;

      if( m_rawText == value )
        return;

      if( value == string.Empty )
      {
        // Clearing goes through ResetRawTextCore, which refreshes the text and raises
        // RawTextChanged only if there was text to clear.
        this.ResetRawTextCore();
        return;
      }

      //Setting the new rawtext.
      m_rawText = value;

      //formatting current Text
      this.RefreshCurrentText();

      this.OnRawTextChanged( EventArgs.Empty );
    }

    private bool ShouldSerializeRawText()
    {
      if( this.RawText != string.Empty )
        return true;

      return false;
    }

    public void ResetRawText()
    {
      // The guard keeps ResetRawTextCore's path from touching Modified, and Modified is explicitly
      // cleared: a reset is never a user edit.
      this.PreventModifiedAffectation = true;

      try
      {
        this.Modified = false;
        this.ResetRawTextCore();
      }
      finally
      {
        this.PreventModifiedAffectation = false;
      }
    }

    private void ResetRawTextCore()
    {
      if( m_rawText != string.Empty )
      {
        m_rawText = string.Empty;

        //formatting current Text
        this.RefreshCurrentText();

        this.OnRawTextChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the RawText property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler RawTextChanged;
    protected virtual void OnRawTextChanged( EventArgs e )
    {
      if( this.RawTextChanged != null )
        this.RawTextChanged( this, e );
    }

    #endregion

    #region StrictValidation Properties and Events

    [Description( "Indicates whether the textbox's content should be validated against the Mask while it is being entered." )]
    [Category( "Behavior" )]
    [DefaultValue( true )]
    public bool StrictValidation
    {
      get
      {
        // Read by ValidateTextCore to decide whether partial validations check the mask, and by
        // ModifyText to refuse input past the end of the mask.
        return m_strictValidation;
      }
      set
      {
        if( m_strictValidation == value )
          return;

        m_strictValidation = value;

        this.OnStrictValidationChanged( EventArgs.Empty );
      }
    }

    [Description( "Raised when the value of the StrictValidation property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler StrictValidationChanged;
    protected virtual void OnStrictValidationChanged( EventArgs e )
    {
      if( this.StrictValidationChanged != null )
        this.StrictValidationChanged( this, e );
    }

    #endregion

    #region ValidatingText Events

    /// <summary>
    /// Validation has two stages. The mask check in ValidateTextCore comes first, and any failure
    /// there is wrapped in InvalidOperationException. The text then goes to ValidatingText handlers
    /// with Valid starting true.
    /// </summary>
    protected internal void ValidateText( string editText, bool fullValidation )
    {
      try
      {
        this.ValidateTextCore( editText, fullValidation );
      }
      catch( Exception e )
      {
        throw new InvalidOperationException( "The text could not be validated.", e );
      }

      ValidatingTextEventArgs vte = new ValidatingTextEventArgs( editText, fullValidation, true );

      // Raising the event.
      this.RaiseEvent( TextBoxArea.ValidatingTextEventKey, vte );

      // A handler that sets Valid to false rejects the text. Exceptions thrown by handlers arrive
      // wrapped in TargetInvocationException because RaiseEvent uses DynamicInvoke.
      if( vte.Valid == false )
        throw new InvalidOperationException( "The text could not be validated. e.Valid returned false in the ValidatingText event." );
    }

    protected virtual void ValidateTextCore( string editText, bool fullValidation )
    {
      bool validateMask;
      // The mask is skipped only when StrictValidation is off and the validation is partial. For
      // example, with StrictValidation false, keystrokes (partial) are not checked against the
      // mask, but the Text setter and OnLeave (full) still are.
      if( this.StrictValidation == false && fullValidation == false )
        validateMask = false;
      else
        validateMask = true;

      // The edit text is parsed back to raw text first, so mask literals and prompt characters are
      // not judged as input.
      Xceed.Utils.Strings.TextMasking.ValidationStatus validationStatus = m_mask.ValidateRawText( this.ParseFromEditText( editText ), validateMask, validateMask );

      if( validationStatus != TextMasking.ValidationStatus.Valid )
      {
        if( validationStatus == TextMasking.ValidationStatus.TextTooLong )
          throw new InvalidOperationException( "The length of the raw text exceeds the length of the mask." );
        else
          throw new InvalidOperationException( "The mask cannot be applied to the raw text." );
      }
    }

    [Description( "Raised when the Text is being validated after it has passed the basic mask validation." )]
    [Category( "Data" )]
    public event ValidatingTextEventHandler ValidatingText
    {
      add
      {
        this.Events.AddHandler( ValidatingTextEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( ValidatingTextEventKey, value );
      }
    }

    #endregion

    // Methods

    public virtual object Clone()
    {
      // Cloning goes through the protected copy constructor, so flags, mask, padding and raw text
      // are duplicated.
      return new TextBoxArea( this );
    }

    bool IKeyboardHandling.IsInputKey( Keys keyData )
    {
      return this.IsInputKey( keyData );
    }

    bool IKeyboardHandling.IsInputChar( char charCode )
    {
      return this.IsInputChar( charCode );
    }

    [Obsolete( "The Validate method is obsolete and has been replaced by the ValidateText method which only validates the text and no longer sets the Text property." )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public virtual bool Validate( string text )
    {
      // Validates with full validation and assigns Text only when the text passes.
      bool validValue = this.ValidateText( text );

      if( validValue == true )
        this.Text = text;

      return validValue;
    }

    public bool ValidateText( string text )
    {
      try
      {
        // Boolean form of full validation: any exception from the mask check or from
        // ValidatingText handlers yields false.
        this.ValidateText( text, true );
      }
      catch
      {
        return false;
      }

      return true;
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool CursorIsAtLeftMostPosition()
    {
      // True only when nothing is selected and the caret is at position 0.
      if( this.SelectionLength != 0 || this.SelectionStart != 0 )
        return false;

      return true;
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool CursorIsAtRightMostPosition()
    {
      // The end of the raw text is mapped into edit-text coordinates. The result is true when the
      // caret is at or past that point. For example, if a raw length of 2 maps to edit position 3,
      // the caret at 3 or later returns true, even if prompt characters follow.
      int rawTextLength = m_rawText.Length;

      // Find where the text cursor is in the now formatted text.
      int editTextSelectionStart;
      int editTextSelectionLength;
      m_mask.ConvertRawTextPositionToTextPosition( rawTextLength, 0, out editTextSelectionStart, out editTextSelectionLength );

      int currentCursorPosition = this.GetCurrentCursorPosition();
      if( currentCursorPosition < editTextSelectionStart )
        return false;

      return true;
    }

    protected virtual char[] MaskChars
    {
      get
      {
        // Subclasses can override MaskChars; TextBoxAreaMasking.MaskChars calls back here, and by
        // default the masking base class's own character set is returned.
        return m_mask.DefaultMaskChars;
      }
    }

    [RefreshProperties( RefreshProperties.Repaint )]
    public override int MaxLength
    {
      get
      {
        return base.MaxLength;
      }
      set
      {
        // The base limit and the mask's limit are kept equal, and the text is reformatted at once
        // so the new limit applies to what is shown.
        base.MaxLength = value;

        m_mask.MaxTextLength = value;

        //formatting current Text
        this.RefreshCurrentText();
      }
    }

    protected override void OnTextChanged( EventArgs e )
    {
      // Text changes that did not come from SetTextCore, such as native edits, are parsed into raw
      // text, fully validated and committed. If that fails, the shown text is rebuilt from the
      // unchanged raw text, which undoes the change.
      if( m_flags[ MASK_SettingBaseText ] == false )
      {
        try
        {
          string text = this.ParseFromEditText( base.Text );
          this.ValidateText( base.Text, true );
          this.SetRawTextCore( text );
        }
        catch
        {
          this.RefreshCurrentText();
        }
      }

      base.OnTextChanged( e );

      // After the area's own TextChanged, the change is forwarded to the parent editor so the
      // editor's notification follows the area's.
      WinTextBoxBase wtb = this.ParentWinTextBox;

      if( wtb != null )
        wtb.InternalOnTextChanged( e );
    }

    protected virtual bool IsCharValid( char maskChar, char charToValidate )
    {
      // Per-character validation hook. TextBoxAreaMasking.ValidateChar calls it, and the default
      // defers to the masking base class through DefaultValidateChar.
      return m_mask.DefaultValidateChar( maskChar, charToValidate );
    }

    protected override void OnParentBackColorChanged( EventArgs e )
    {
      // Parent color changes are ignored once the area has its own explicit color.
      if( m_flags[ MASK_BackColorExplicitelySet ] == false && this.ParentWinTextBox != null )
      {
        // The area adopts the parent color only when it is explicit or differs from
        // SystemColors.Window. For example, a parent set to Yellow makes the area Yellow, while a
        // parent back on the default window color gives the area Color.Empty, its own default.
        if( this.ParentWinTextBox.ShouldSerializeBackColor() == true
            || this.ParentWinTextBox.BackColor != SystemColors.Window )
        {
          this.SetBackColorCore( this.ParentWinTextBox.BackColor );
        }
        else
        {
          this.SetBackColorCore( Color.Empty );
        }
      }

      base.OnParentBackColorChanged( e );
    }

    protected override void OnValidating( System.ComponentModel.CancelEventArgs e )
    {
      // An already cancelled validation is left alone. Otherwise the raw text gets full
      // validation, and failure cancels so focus does not leave the area with invalid content.
      if( e.Cancel == false )
      {
        try
        {
          ValidateText( this.FormatToEditText( m_rawText ), true );
        }
        catch
        {
          e.Cancel = true;
        }
      }
      base.OnValidating( e );
    }

    protected override void OnGotFocus( EventArgs e )
    {
      base.OnGotFocus( e );

      // On focus gain: SelectOnFocus selects the whole text, a hidden caret collapses any
      // selection, and otherwise the caret is kept within the raw text.
      if( ( m_flags[ MASK_SelectOnFocus ] ) || ( this.ShouldHideCaret ) )
      {
        if( m_flags[ MASK_SelectOnFocus ] )
        {
          if( this.SelectionLength != this.Text.Length )
          {
            this.SelectAll();
          }
        }
        else
        {
          this.SelectionLength = 0;
        }
      }
      else
      {
        // Find where the text cursor is in the now formatted text
        int rawTextLength = m_rawText.Length;
        int editTextSelectionStart, editTextSelectionLength;
        // The caret goes to the end of the raw text on the first focus not caused by a mouse
        // button, or whenever it sits beyond that end. For example, if raw length 3 maps to edit
        // position 4 and the caret landed at 10, it is moved back to 4.
        m_mask.ConvertRawTextPositionToTextPosition( rawTextLength, 0, out editTextSelectionStart, out editTextSelectionLength );

        // condition below ensures that the cursor is placed at the end of the masked 
        // string if the initial selection has not been done yet.
        if( ( m_flags[ MASK_InitialSelectionDone ] == false && Control.MouseButtons == 0 )
            || ( editTextSelectionStart < this.SelectionStart ) )
        {
          this.SelectionLength = 0;
          this.SelectionStart = editTextSelectionStart;
        }
      }
      // Set after every focus gain and cleared by SetTextCore, so the first-focus placement
      // repeats after each text replacement.
      m_flags[ MASK_InitialSelectionDone ] = true;
      this.ParentWinTextBox.InvalidateWindow();
    }

    protected override void OnLostFocus( EventArgs e )
    {
      base.OnLostFocus( e );
      ParentWinTextBox.InvalidateWindow();
    }

    protected override void OnEnter( EventArgs e )
    {
      // Entering switches the shown text to the edit form. A formatting failure is ignored so the
      // focus change still completes.
      m_flags[ MASK_TextAreaEntered ] = true;

      try
      {
        string editText = this.FormatToEditText( m_rawText );
        this.SetTextCore( editText );
      }
      catch
      {
      }

      base.OnEnter( e );
    }

    protected override void OnLeave( EventArgs e )
    {
      m_flags[ MASK_TextAreaEntered ] = false;

      // Leaving switches to the display form only if the raw text passes full validation;
      // otherwise the edit form stays visible. Exceptions are swallowed so focus can move on.
      try
      {
        // Fully validates the rawText.
        string editText = this.FormatToEditText( m_rawText );
        this.ValidateText( editText, true );

        string displayText = this.FormatToDisplayText( m_rawText );
        this.SetTextCore( displayText );
      }
      catch
      {
      }

      base.OnLeave( e );
    }

    protected override bool IsInputKey( Keys keyData )
    {
      // Drop-down command keys are reported as input keys so they reach OnKeyDown instead of being
      // taken by dialog key processing.
      if( this.IsDropDownCommandKey( keyData ) )
        return true;

      return base.IsInputKey( keyData );
    }

    #region KeyDown Overriden methods

    protected override void OnKeyDown( KeyEventArgs e )
    {
      // Base handlers run first; if one of them handles the key, the masking logic is skipped.
      base.OnKeyDown( e );
      if( e.Handled )
        return;

      this.ProcessKeyDown( e );
    }

    internal bool ProcessDropDownCommandKey( Keys keyData )
    {
      // Drop-down keys apply only when the parent editor implements ISupportDropDown.
      ISupportDropDown isddTextbox = this.ParentWinTextBox as ISupportDropDown;

      if( isddTextbox == null )
        return false;

      // Alt+Down and Alt+Up toggle the drop-down. If toggling throws, the exception is swallowed
      // and false is returned, so the key is processed normally.
      if( ( keyData == (Keys.Alt | Keys.Down) ) || ( keyData == (Keys.Alt | Keys.Up) ) )
      {
        try
        {
          isddTextbox.DroppedDown = !isddTextbox.DroppedDown;
          return true;
        }
        catch
        {
        }
      }
      else if( isddTextbox.DroppedDown == true )
      {
        switch( keyData )
        {
          case Keys.Return:
          {
            // Return while dropped down closes it and keeps whatever the drop-down put into the
            // area.
            isddTextbox.DroppedDown = false;
            return true;
          }

          case Keys.Escape:
          {
            try
            {
              // Escape cancels. The flag stops the closing and restoring from marking the area
              // modified. CancellingFromDropDown is true only while DroppedDown is being set to
              // false, so code reacting to the close can tell a cancel from an accept.
              m_flags[ MASK_PreventModifiedAffectation ] = true;

              this.CancellingFromDropDown = true;

              try
              {
                isddTextbox.DroppedDown = false;
              }
              finally
              {
                this.CancellingFromDropDown = false;
              }

              // The raw text and Modified value saved by CacheState are put back, and the caret is
              // placed after the restored raw text.
              this.RestoreCachedState();
              this.MoveCursorToEnd();
            }
            finally
            {
              this.PreventModifiedAffectation = false;
            }

            return true;
          }
        }
      }

      return false;
    }

    internal virtual void ProcessKeyDown( KeyEventArgs e )
    {
      // Every path that handles a key also sets HandledOnKeyDown, so OnKeyPress suppresses the
      // character that follows; OnKeyUp clears the flag.
      if( this.ProcessDropDownCommandKey( e.KeyData ) == true )
      {
        e.Handled = true;
        m_flags[ MASK_HandledOnKeyDown ] = true;
        return;
      }

      // A plain Insert toggles overwrite mode; Insert with modifiers reaches the Keys.Insert case
      // below.
      if( e.KeyData == Keys.Insert )
      {
        e.Handled = true;
        m_flags[ MASK_HandledOnKeyDown ] = true;
        this.Overwrite = !this.Overwrite;
        return;
      }

      // The key is treated as handled by default, and the cases below hand specific keys back to
      // the standard TextBox. The caret position is saved for reverse-selection tracking.
      e.Handled = true;
      m_flags[ MASK_HandledOnKeyDown ] = true;
      m_previousCursorPos = this.GetCurrentCursorPosition();

      switch( e.KeyCode )
      {
        case Keys.Delete:
        {
          if( e.Alt == false && e.Shift == false )
          {
            // Ctrl+Delete with no selection deletes from the caret to the end of the text. Plain
            // Delete deletes the selection, or one raw character when there is none.
            if( e.Control == true && this.SelectionLength == 0 )
            {
              //ctrl+delete, with no selection.
              this.ModifyTextOnDelete( this.SelectionStart, this.Text.Length - this.SelectionStart );
            }
            else
            {
              // normal delete
              this.ModifyTextOnDelete( this.SelectionStart, this.SelectionLength );
            }
            return;
          }
          else if( e.Shift == true && e.Alt == false && e.Control == false )
          {
            // Shift + delete pressed
            if( this.SelectionLength == 0 )
              this.ModifyTextOnBackSpace( this.SelectionStart, 0 );
            else
              this.Cut();
            return;
          }
          break;
        }
        case Keys.Back:
        {
          // Backspace is left to the standard handling so the following KeyPress delivers
          // character 8, which ProcessKeyPress turns into a mask-aware deletion.
          e.Handled = false; //allow standard behavior
          m_flags[ MASK_HandledOnKeyDown ] = false;
          return;
        }
        case Keys.Right:
        case Keys.Down:
        {
          int length = this.Text.Length;


          // we don't pre-empt movement using right and down keys if:
          // a. user is using ctrl or shift or
          // b. the textbox is multiline or
          // c. cursor is not at right most position
          // d. textCursor is at the end of the text
          if( ( e.Control == true ) || ( e.Shift == true )
              || ( this.Multiline == true )
              || ( this.CursorIsAtRightMostPosition() == false )
              || ( this.GetCurrentCursorPosition() == (length) ) )
          {
            e.Handled = false;

            // With Shift the key is fully standard. With Ctrl, or in the other listed cases, the
            // caret moves normally but HandledOnKeyDown stays set, so any character that follows
            // is suppressed.
            if( e.Shift == true )
            {
              m_flags[ MASK_HandledOnKeyDown ] = false;
              return;
            }
          }

          break;
        }
        case Keys.End:
        {
          if( e.Shift == true )
          {
            e.Handled = false;
            m_flags[ MASK_HandledOnKeyDown ] = false;
            return;
          }

          if( this.Multiline == true )
          {
            e.Handled = false;
            m_flags[ MASK_HandledOnKeyDown ] = false;
            return;
          }

          // Plain End in a single-line area goes to the end of the raw text, not to the end of the
          // padded edit text.
          this.MoveCursorToEnd();

          return;
        }
        case Keys.Home:
        {
          // we exclude 'home' key from masking as it causes infinite loop when you combine with 'shift'.
          e.Handled = false;
          m_flags[ MASK_HandledOnKeyDown ] = false;

          // Home always keeps standard behavior. Shift+Home marks the selection as reversed so
          // GetCurrentCursorPosition treats SelectionStart as the caret.
          if( e.Shift == true )
          {
            m_flags[ MASK_ReverseSelection ] = true;
            return;
          }

          break;
        }
        case Keys.Return:
        {
          // We don't pre-empt return key, so we call the standard behavior
          e.Handled = false;
          m_flags[ MASK_HandledOnKeyDown ] = false;
          return;
        }
        case Keys.Insert:
        {
          // Only modified Insert reaches here: Shift+Insert pastes, Ctrl+Insert is left to the
          // standard handling, and other combinations are swallowed.
          if( (e.Shift == true) && (e.Control == false) && (e.Alt == false) )
            this.Paste();

          if( e.Control == true )
          {
            e.Handled = false;
            m_flags[ MASK_HandledOnKeyDown ] = false;
            return;
          }
          break;
        }
        case Keys.Left:
        case Keys.Up:
        {
          // Left and Up always move normally; with Shift the selection is recorded as growing
          // backwards.
          if( e.Shift == true )
          {
            m_flags[ MASK_ReverseSelection ] = true;
          }

          e.Handled = false;
          m_flags[ MASK_HandledOnKeyDown ] = false;
          return;
        }
        default:
        {
          // Keys without Ctrl, or with both Ctrl and Alt, are released so their characters reach
          // OnKeyPress.
          if( ( e.Control == false )
              || ( ( e.Control == true ) && ( e.Alt == true ) ) )
          {
            e.Handled = false;
            m_flags[ MASK_HandledOnKeyDown ] = false;
            return;
          }

          // Ctrl+C, Ctrl+X and Ctrl+V map to Copy, Cut and Paste; every other Ctrl shortcut stays
          // handled and does nothing.
          if( e.KeyCode == Keys.C )
          {
            this.Copy();
            return;
          }
          if( e.KeyCode == Keys.X )
          {
            this.Cut();
            return;
          }
          if( e.KeyCode == Keys.V )
          {
            this.Paste();
            return;
          }

          break;
        }
      }
    }

    #endregion

    #region KeyPress Overriden methods

    protected override void OnKeyPress( KeyPressEventArgs e )
    {
      base.OnKeyPress( e );

      // A key handled in OnKeyDown must not also insert its character.
      if( m_flags[ MASK_HandledOnKeyDown ] == true )
        e.Handled = true;

      if( e.Handled )
        return;

      this.ProcessKeyPress( e );
    }

    internal virtual void ProcessKeyPress( KeyPressEventArgs e )
    {
      // Read-only areas drop all typed characters; the event is left unhandled here.
      if( this.ReadOnly == true )
        return;

      //set e as handled
      e.Handled = true;

      // Cache information about the text selection.
      int selectionLength = this.SelectionLength;
      int selectionStart = this.SelectionStart;

      // Character 8 is Backspace, which deletes instead of inserting.
      if( e.KeyChar == 8 )
      {
        this.ModifyTextOnBackSpace( selectionStart, selectionLength );
        return;
      }

      // With no selection, the caret is first mapped to a raw-text position.
      if( selectionLength <= 0 )
      {
        int rawTextLength = this.RawText.Length;

        int rawTextSelectionStart;
        int rawTextSelectionLength;
        m_mask.ConvertTextPositionToRawTextPosition( selectionStart, selectionLength, out rawTextSelectionStart, out rawTextSelectionLength );

        //  If the selection point is outside of the rawtext. For example:
        //    raw text = '(111) 111-1111 e1234'
        //    user clicks at the end of the masked string, which is equal to 23.
        //    The cursor is now outside the raw text.
        if( (rawTextSelectionStart) > rawTextLength )
        {
          // Find where the text cursor is in the now formatted text
          m_mask.ConvertRawTextPositionToTextPosition( rawTextLength, 0, out selectionStart, out selectionLength );
        }
        else if( ( this.Overwrite == true ) && ( rawTextSelectionStart < rawTextLength ) )
        {
          //If we're in overwrite mode and the text under the cursor corresponds to a mask
          m_mask.ConvertRawTextPositionToTextPosition( rawTextSelectionStart, 1, out selectionStart, out selectionLength );
        }
      }

      this.ModifyText( selectionStart, selectionLength, e.KeyChar.ToString() );
      return;
    }

    internal virtual void ModifyText( int textSelectionStart, int textSelectionLength, string inputString )
    {
      // All edits go through here: typing, deleting, backspace and paste. An empty inputString
      // means delete the selection.
      if( this.ReadOnly == true )
        return;

      // Don't generate selected text when Enter,Escape or some other control characters if not multiline
      if( ( inputString.Length == 1 )
          && ( char.IsControl( inputString[ 0 ] ) == true )
          && ( this.Multiline == false ) )
      {
        return;
      }

      // We cache the raw text to later check the cleantext for length purposes.
      string rawText = this.RawText;
      int rawTextLength = rawText.Length;

      int rawTextSelectionLength = 0;
      bool strictValidation = this.StrictValidation;

      int rawTextSelectionStart;
      // The edit selection is mapped to raw coordinates and the selected raw characters are
      // removed. The length is clamped to the raw text: if raw "123" maps to start 2 length 5,
      // only one character is removed, leaving "12".
      m_mask.ConvertTextPositionToRawTextPosition( textSelectionStart, textSelectionLength, out rawTextSelectionStart, out rawTextSelectionLength );

      if( rawTextSelectionLength > 0 )
      {
        if( ( rawTextSelectionStart + rawTextSelectionLength ) > rawTextLength )
          rawTextSelectionLength = rawTextLength - rawTextSelectionStart;
        if( rawTextSelectionLength > 0 )
        {
          rawText = rawText.Remove( rawTextSelectionStart, rawTextSelectionLength );
          // The length is re-read after the removal, so the caret calculation below counts only
          // inserted characters.
          rawTextLength = rawText.Length;
        }
      }

      // validate that the character we are trying to insert doesn't exceed our mask. E.g. '(000) 000-0000.   
      // If we can't go forwards any further, then just 'return'.
      if( strictValidation == true && m_mask.RawTextMask != null && rawTextSelectionStart >= m_mask.RawTextMask.Length )
        return;

      // Rectification:
      // 1. Checking to see if filtering out some characters is necessary.
      // For example, Editors automatically filter out invalid characters like control characters
      // if the TextBoxArea should not contain multiple rows.
      //
      // 2. Truncating the inputString if it would make the rawText go beyond the Mask.RawText max length.
      inputString = this.RectifyInputString( rawText, rawTextSelectionStart, textSelectionStart, inputString );

      if( inputString.Length > 0 )
      {
        // identify the points in the raw text that  corresponds with the text selection start and the cleanup
        // text cleanup 
        rawText = m_mask.SmartRawTextInsert( rawText, rawTextSelectionStart, textSelectionStart, inputString );

        // CharacterCasing is applied to the whole raw text, not only to the inserted part.
        switch( this.CharacterCasing )
        {
          case CharacterCasing.Upper:
          {
            rawText = rawText.ToUpper();
            break;
          }
          case CharacterCasing.Lower:
          {
            rawText = rawText.ToLower();
            break;
          }
        }
      }

      try
      {
        // A failed partial validation abandons the edit silently: the raw text, the caret and
        // Modified are all left untouched.
        this.ValidateText( FormatToEditText( rawText ), false );
      }
      catch
      {
        return;
      }

      // Committing marks Modified unless PreventModifiedAffectation is on, and rebuilds the
      // visible text.
      this.SetRawTextCore( rawText );

      //Make sure the cursor doesn't change
      if( this.SelectionLength != 0 )
        this.SelectionLength = 0;

      int textSelectionStartNew;
      int textSelectionLengthNew;

      // Find where the text cursor is in the now formatted text
      m_mask.ConvertRawTextPositionToTextPosition( rawTextSelectionStart + ( rawText.Length - rawTextLength ), 0, out textSelectionStartNew, out textSelectionLengthNew );

      //Move it so that it is in the correct position
      if( this.SelectionStart != textSelectionStartNew )
      {
        this.SelectionStart = textSelectionStartNew;
        this.ScrollToCaret();
      }
    }

    #region RefreshCurrentText methods

    internal void RefreshCurrentText()
    {
      // This is the one place where visible text is rebuilt from m_rawText: edit form while
      // focused and writable, display form otherwise. SetTextCore keeps OnTextChanged from parsing
      // it back.
      string newText = string.Empty;
      if( this.IsBeingEdited == true )
        newText = this.FormatToEditText( m_rawText );
      else
        newText = this.FormatToDisplayText( m_rawText );

      this.SetTextCore( newText );
    }

    #endregion

    #region MoveCursor methods

    /// <summary>
    /// Move cursor to be end of raw data
    /// </summary>
    internal void MoveCursorToEnd()
    {
      // The caret goes after the last raw character, not after the trailing prompt characters of
      // the edit text.
      this.SelectionLength = 0; // always need to reset this to clear any selection

      int rawTextLength = this.RawText.Length;
      int editTextSelectionStart;
      int editTextSelectionLength;

      // Find where the text cursor is in the now formatted text
      m_mask.ConvertRawTextPositionToTextPosition( rawTextLength, 0, out editTextSelectionStart, out editTextSelectionLength );

      // Move it so that it is in the correct position
      this.SelectionStart = editTextSelectionStart;
      this.ScrollToCaret();
    }

    #endregion

    #region State Members

    internal virtual void CacheState()
    {
      // Saves Modified and the raw text so RestoreCachedState can undo whatever a drop-down
      // changed; Escape in ProcessDropDownCommandKey uses it.
      m_flags[ MASK_CachedModifiedBeforeDroppedDown ] = this.Modified;
      m_cachedRawTextBeforeDroppedDown = this.RawText;
    }

    internal virtual void RestoreCachedState()
    {
      // SetRawTextCore may set Modified, so the saved Modified value is written back afterwards.
      this.SetRawTextCore( m_cachedRawTextBeforeDroppedDown );
      this.Modified = m_flags[ MASK_CachedModifiedBeforeDroppedDown ];
    }

    #endregion

    #region Events Members

    internal void RaiseEvent( object eventKey, EventArgs e )
    {
      // DynamicInvoke with (this, e) serves both EventHandler and ValidatingTextEventHandler.
      // Handlers receive the same args object, which lets ValidateText read back Valid.
      Delegate del = this.Events[ eventKey ];

      if( del != null )
        del.DynamicInvoke( new object[] { this, e } );
    }

    #endregion

    #endregion

    protected override void OnKeyUp( KeyEventArgs e )
    {
      base.OnKeyUp( e );

      // The handled flag is cleared on every key release so the next key starts fresh, and the
      // reverse-selection state is recomputed from the current selection.
      if( e.Handled )
        return;

      if( m_flags[ MASK_HandledOnKeyDown ] == true )
        e.Handled = true;

      m_flags[ MASK_ReverseSelection ] = this.UpdateReverseSelection();
      m_flags[ MASK_HandledOnKeyDown ] = false;
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown( e );

      // After the base places the caret, a click past the raw text end is pulled back to that end.
      // The resulting position is saved so OnMouseUp can tell a backward drag.
      int rawTextLength = this.RawText.Length;
      int editTextSelectionStart;
      int editTextSelectionLength;

      // Find where the text cursor is in the now formatted text
      m_mask.ConvertRawTextPositionToTextPosition( rawTextLength, 0, out editTextSelectionStart, out editTextSelectionLength );

      if( editTextSelectionStart < this.SelectionStart )
        this.SelectionStart = editTextSelectionStart;

      m_previousCursorPos = this.SelectionStart;
    }

    protected override void OnMouseUp( MouseEventArgs e )
    {
      base.OnMouseUp( e );

      // A drag whose selection starts before the press point was made backwards; a plain click
      // clears the reverse state.
      if( this.SelectionLength > 0 )
      {
        if( m_previousCursorPos > this.SelectionStart )
          m_flags[ MASK_ReverseSelection ] = true;
      }
      else
      {
        m_flags[ MASK_ReverseSelection ] = false;
      }
    }

    protected internal virtual string FormatToDisplayText( string rawText )
    {
      // By default the display form equals the edit form; subclasses override this to show a
      // different form when not editing.
      return this.FormatToEditText( rawText );
    }

    protected internal string FormatToEditText( string rawText )
    {
      // Raw to edit text: the mask inserts its literals and prompt characters around the raw
      // characters.
      return m_mask.Format( rawText );
    }

    protected internal string ParseFromEditText( string editText )
    {
      // Edit to raw text, the inverse of FormatToEditText: mask literals and prompts are stripped.
      return m_mask.Parse( editText );
    }

    new protected internal void ScrollToCaret()
    {
      // Exposes the base ScrollToCaret to the rest of the assembly and to subclasses.
      base.ScrollToCaret();
    }

    protected virtual void ConvertSelectionToEditText( int rawTextSelectionStart, int rawTextSelectionLength, out int editTextSelectionStart, out int editTextSelectionLength )
    {
      // Overridable mapping between raw and edit positions; the class's own editing code calls
      // m_mask directly instead.
      m_mask.ConvertRawTextPositionToTextPosition( rawTextSelectionStart, rawTextSelectionLength, out editTextSelectionStart, out editTextSelectionLength );
    }

    protected virtual void ConvertSelectionToRawText( int editTextSelectionStart, int editTextSelectionLength, out int rawTextSelectionStart, out int rawTextSelectionLength )
    {
      m_mask.ConvertTextPositionToRawTextPosition( editTextSelectionStart, editTextSelectionLength, out rawTextSelectionStart, out rawTextSelectionLength );
    }

    protected override void OnHandleCreated( EventArgs e )
    {
      // Native caret calls need a handle, so the caret state set before the handle existed is
      // applied here.
      if( this.ShouldHideCaret == true )
        this.InternalHideCaret();
      else
        this.InternalShowCaret();

      base.OnHandleCreated( e );
    }

    #region Private Properties

    private bool IsBeingEdited
    {
      get
      {
        // Editing means focused and writable; this picks the edit form over the display form.
        if( (this.Focused == true) && (this.ReadOnly == false) )
          return true;

        return false;
      }
    }

    private bool ShouldHideCaret
    {
      get
      {
        // EnforceHideCaret overrides HideCaret: the caret is hidden when either one is set.
        if( this.EnforceHideCaret == true )
          return true;

        return this.HideCaret;
      }
    }

    #endregion

    #region Private Methods

    private bool InternalHideCaret()
    {
      // The Win32 call is made only with a handle and not on Unix; the result says whether it
      // succeeded.
      if( ( this.IsHandleCreated ) && !User32.IsUnix && ( HideCaret32( this.Handle ) == true ) )
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    // The caret calls of the 3.3 combo box.
    internal bool InternalHideCaret32()
    {
      // Internal access to the private caret helpers.
      return this.InternalHideCaret();
    }

    internal bool InternalShowCaret32()
    {
      return this.InternalShowCaret();
    }

    private bool InternalShowCaret()
    {
      if( ( this.IsHandleCreated ) && !User32.IsUnix && ShowCaret32( this.Handle ) == true )
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    private int GetCurrentCursorPosition()
    {
      // For a reversed selection the caret is at its start, otherwise at its end. For example,
      // with SelectionStart 2 and SelectionLength 3 the caret is at 2 if reversed, at 5 if not.
      if( m_flags[ MASK_ReverseSelection ] == true )
        return this.SelectionStart;
      else
        return this.SelectionStart + this.SelectionLength;
    }

    private bool UpdateReverseSelection()
    {
      //No selection, so no reverse selection.
      if( this.SelectionLength == 0 )
        return false;

      // whilst a selection contains non mask characters when selecting reverse direction,
      // we still maintain that m_reverseSelection is true.
      if( this.m_previousCursorPos > this.GetCurrentCursorPosition() && m_flags[ MASK_ReverseSelection ] )
        return true;

      if( m_flags[ MASK_ReverseSelection ] )
        return true;

      return false;
    }

    private void ModifyTextOnDelete( int selectionStart, int selectionLength )
    {
      if( this.ReadOnly == true )
        return;

      // The edit selection is mapped to raw coordinates; with no selection one raw character at
      // the caret is deleted, if the caret is inside the raw text.
      int rawTextLength = m_rawText.Length;

      int rawTextSelectionStart;
      int rawTextSelectionLength;
      m_mask.ConvertTextPositionToRawTextPosition( selectionStart, selectionLength, out rawTextSelectionStart, out rawTextSelectionLength );

      //Delete only one character if no selection was possible
      if( selectionLength == 0 && rawTextSelectionStart < rawTextLength )
      {
        rawTextSelectionLength = 1;
      }

      // The deletion is clamped to the end of the raw text; a caret past that end deletes nothing.
      if( rawTextSelectionStart + rawTextSelectionLength > rawTextLength )
        rawTextSelectionLength = rawTextLength - rawTextSelectionStart;

      if( rawTextSelectionLength > 0 )
      {
        // A deletion ending on '\r' directly followed by '\n' is extended to take the '\n' too, so
        // a line break is never split. For example, in raw "ab\r\ncd" with the caret at raw 2, the
        // length grows from 1 to 2.
        if( ( rawTextSelectionStart + rawTextSelectionLength < rawTextLength ) && ( m_rawText[ rawTextSelectionStart + rawTextSelectionLength - 1 ] == '\r' ) && ( m_rawText[ rawTextSelectionStart + rawTextSelectionLength ] == '\n' ) )
          rawTextSelectionLength++;

        int selectionStartNew;
        int selectionLengthNew;

        // The raw range is mapped back to edit coordinates and deleted through ModifyText with
        // empty input, so validation and caret placement match typing.
        m_mask.ConvertRawTextPositionToTextPosition( rawTextSelectionStart, rawTextSelectionLength, out selectionStartNew, out selectionLengthNew );

        this.ModifyText( selectionStartNew, selectionLengthNew, string.Empty );
      }
    }

    private void ModifyTextOnBackSpace( int textSelectionStart, int textSelectionLength )
    {
      if( this.ReadOnly == true )
        return;

      // CalculateTextPositionOnBackSpace turns the caret or selection into the edit range to
      // delete; a zero length means there is nothing to delete.
      this.CalculateTextPositionOnBackSpace( ref textSelectionStart, ref textSelectionLength );

      if( textSelectionLength > 0 )
        this.ModifyText( textSelectionStart, textSelectionLength, string.Empty );
    }

    private string RectifyInputString( string rawText, int rawTextPositionStart, int textSelectionStart, string inputString )
    {
      // Empty input is returned at once, since there is nothing to filter or trim.
      int initialInputStringLength = inputString.Length;

      // To work faster, we cancel any rectification if the string is empty.
      if( initialInputStringLength == 0 )
        return inputString;

      bool isMultilined = this.Multiline;

      // Filtering out any not-valid characters.
      int scan = 0;
      bool hasToBreak = false;

      StringBuilder stringBuilder = new StringBuilder( initialInputStringLength );

      // The input is scanned once, character by character; hasToBreak stops the scan early.
      while( (scan < initialInputStringLength) && (hasToBreak == false) )
      {
        char currentChar = inputString[ scan ];

        switch( currentChar )
        {
          case '\r':
          {
            // Do not allow <CR> non-associated <LF>
            if( isMultilined == false )
            {
              // In a single-line area the first '\r' or '\n' ends the input, and everything after
              // it is dropped. For example, pasting "12\r\n34" keeps "12".
              hasToBreak = true;
            }
            else
            {
              // Paste and keydown return generate \r\n by default
              stringBuilder.Append( Environment.NewLine );
            }
            break;
          }

          case '\n':
          {
            // Do not allow <CR> non-associated <LF>
            if( isMultilined == false )
            {
              hasToBreak = true;
            }
            else
            {
              int prevScan = scan - 1;

              // A '\n' adds a line break only when it does not follow '\r', so "\r\n" yields one
              // NewLine and a lone "\n" yields one as well.
              if( ( prevScan < 0 ) || ( inputString[ prevScan ] != '\r' ) )
                // Avoid duplicating Environment.NewLine if '\r' has already been inserted.
                stringBuilder.Append( Environment.NewLine );
            }
            break;
          }

          case '\t':
          {
            // Tabs are kept only in multiline areas; other control characters are always dropped.
            if( isMultilined == true )
              stringBuilder.Append( '\t' );

            break;
          }

          default:
          {
            if( char.IsControl( currentChar ) == false )
              stringBuilder.Append( currentChar );

            break;
          }
        }

        scan++;
      }

      if( stringBuilder.Length == 0 )
      {
        // no need to continue.
        return stringBuilder.ToString();
      }

      // Truncating the inputString if it would make the rawText go beyond the Mask.RawText max length.
      int maxTextLength = this.MaxLength;
      string rawTextToTest = m_mask.SmartRawTextInsert( rawText, rawTextPositionStart, textSelectionStart, stringBuilder.ToString() );
      string editTextToTest = this.FormatToEditText( rawTextToTest );

      if( editTextToTest.Length > maxTextLength )
      {
        // The excess is cut from the end of the input. For example, with MaxLength 10 and a
        // simulated edit text of 13, 3 characters go and "abcde" becomes "ab". If the input is
        // shorter than the excess, nothing is inserted.
        int charsToRemove = editTextToTest.Length - maxTextLength;
        if( stringBuilder.Length < charsToRemove )
        {
          return string.Empty;
        }

        int inputStringLength = stringBuilder.Length;
        int removeIndex = inputStringLength - charsToRemove;

        // Deciding how many characters to remove.
        if( ( removeIndex > 0 ) && ( stringBuilder[ removeIndex ] == '\n' ) && ( stringBuilder[ removeIndex - 1 ] == '\r' ) )
        {
          stringBuilder.Remove( removeIndex - 1, charsToRemove + 1 );
        }
        else
        {
          stringBuilder.Remove( removeIndex, charsToRemove );
        }
      }

      return stringBuilder.ToString();
    }

    private void CalculateTextPositionOnBackSpace( ref int textSelectionStart, ref int textSelectionLength )
    {
      int rawTextLength = m_rawText.Length;

      int rawTextSelectionStart;
      int rawTextSelectionLength;
      // The edit selection is mapped to raw coordinates; with no selection and a caret after raw
      // position 0, the raw character before the caret is chosen.
      m_mask.ConvertTextPositionToRawTextPosition( textSelectionStart, textSelectionLength, out rawTextSelectionStart, out rawTextSelectionLength );

      //Backspace will delete one character if no selection is available
      if( ( textSelectionLength == 0 ) && ( rawTextSelectionStart > 0 ) )
      {
        rawTextSelectionStart--;
        rawTextSelectionLength = 1;
      }

      // The range is clamped to the raw text, so a caret far into the prompt area removes nothing.
      if( rawTextSelectionStart + rawTextSelectionLength > rawTextLength )
        rawTextSelectionLength = rawTextLength - rawTextSelectionStart;

      if( rawTextSelectionLength > 0 )
      {
        // Deleting a '\n' that follows '\r' also deletes the '\r'. For example, in raw "ab\r\ncd"
        // with the caret at raw 4, the range becomes start 2, length 2.
        if( ( rawTextSelectionStart > 0 ) && ( m_rawText[ rawTextSelectionStart ] == '\n' ) && ( m_rawText[ rawTextSelectionStart - 1 ] == '\r' ) )
        {
          rawTextSelectionStart--;
          rawTextSelectionLength++;
        }

        // The raw range goes back to edit coordinates for ModifyText; a zero length tells
        // ModifyTextOnBackSpace to do nothing.
        m_mask.ConvertRawTextPositionToTextPosition( rawTextSelectionStart, rawTextSelectionLength, out textSelectionStart, out textSelectionLength );
      }
      else
      {
        textSelectionLength = 0;
      }
    }

    /// <summary>
    /// The padding (TextPadding, and the image band of a combo box) is the non-client band of
    /// the edit window: WM_NCCALCSIZE takes it off the client area and WM_NCPAINT/WM_PRINT paint
    /// it through PaintBorders (ported from the 3.3 text box area).
    /// </summary>
    protected override void WndProc( ref Message mesg )
    {
      switch( mesg.Msg )
      {
        case NativeMethods.WM_NCCALCSIZE:
          // A zero WParam means LParam points to a single RECT; otherwise it points to
          // NCCALCSIZE_PARAMS whose first rectangle becomes the client area. In both cases the
          // rectangle is shrunk by the padding before the base adjusts it. For example, a left
          // padding of 18 starts the client area 18 pixels in.
          if( mesg.WParam == IntPtr.Zero )
          {
            User32.RECT rect = ( User32.RECT )Marshal.PtrToStructure( mesg.LParam, typeof( User32.RECT ) );

            rect.right -= m_padding.Right;
            rect.left += m_padding.Left;
            rect.bottom -= m_padding.Bottom;
            rect.top += m_padding.Top;

            Marshal.StructureToPtr( rect, mesg.LParam, false );
            mesg.Result = IntPtr.Zero;
          }
          else
          {
            NCCALCSIZE_PARAMS param = ( NCCALCSIZE_PARAMS )Marshal.PtrToStructure( mesg.LParam, typeof( NCCALCSIZE_PARAMS ) );

            param.rgrc0.right -= m_padding.Right;
            param.rgrc0.left += m_padding.Left;
            param.rgrc0.bottom -= m_padding.Bottom;
            param.rgrc0.top += m_padding.Top;

            Marshal.StructureToPtr( param, mesg.LParam, false );
          }

          base.WndProc( ref mesg );
          break;

        case NativeMethods.WM_NCHITTEST:
          base.WndProc( ref mesg );

          // A point in the padding band is reported as client, so clicks there reach the box.
          if( ( mesg.Result == IntPtr.Zero ) && !this.ClientRectangle.Contains( this.PointToClient( new Point( mesg.LParam.ToInt32() ) ) ) )
            mesg.Result = new IntPtr( NativeMethods.HTCLIENT );

          break;

        case NativeMethods.WM_NCPAINT:
          // The base paints the non-client area first; PaintBorders then paints the padding band
          // through a window DC, which the finally block always releases.
          base.WndProc( ref mesg );

          IntPtr hdcNcPaint = User32.GetWindowDC( mesg.HWnd );

          try
          {
            if( this.PaintBorders( mesg.HWnd, hdcNcPaint, mesg.WParam ) )
              mesg.Result = IntPtr.Zero;
          }
          finally
          {
            if( hdcNcPaint != IntPtr.Zero )
              User32.ReleaseDC( mesg.HWnd, hdcNcPaint );
          }

          break;

        case NativeMethods.WM_PRINT:
          base.WndProc( ref mesg );

          // When a print request includes the non-client area, the band is painted onto the DC
          // supplied in WParam.
          if( ( ( int )mesg.LParam & NativeMethods.PRF_NONCLIENT ) != 0 )
            this.PaintBorders( mesg.HWnd, mesg.WParam, IntPtr.Zero );

          break;

        default:
          base.WndProc( ref mesg );
          break;
      }
    }

    private bool PaintBorders( IntPtr hWnd, IntPtr hdc, IntPtr hRgn )
    {
      // With no DC nothing is painted, and false tells WndProc not to change the message result.
      if( hdc == IntPtr.Zero )
        return false;

      using( Graphics g = Graphics.FromHdc( hdc ) )
      {
        User32.RECT rc;
        if( User32.GetWindowRect( hWnd, out rc ) == false )
          return false;

        // The window rectangle is rebased to (0,0) because the DC covers the whole window. The
        // inner padded rectangle is excluded from the clip, so only the band is drawn. For
        // example, a 100x20 window with a left padding of 18 leaves an inner rectangle at x 18,
        // width 82.
        Rectangle rect = new Rectangle( 0, 0, rc.right - rc.left, rc.bottom - rc.top );

        Rectangle paddedRectangle = rect;
        paddedRectangle.Offset( m_padding.Left, m_padding.Top );
        paddedRectangle.Width -= m_padding.Left + m_padding.Right;
        paddedRectangle.Height -= m_padding.Top + m_padding.Bottom;

        g.SetClip( paddedRectangle, System.Drawing.Drawing2D.CombineMode.Exclude );
        this.PaintBordersCore( g, rect );
      }

      return true;
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    protected virtual void PaintBordersCore( Graphics graphics, Rectangle windowRectangle )
    {
      // By default the band is filled with BackColor; subclasses override this to draw other
      // content in the band.
      using( Brush backBrush = new SolidBrush( this.BackColor ) )
      {
        graphics.FillRectangle( backBrush, windowRectangle );
      }
    }

    private void ProcessWMCut()
    {
      if( this.ReadOnly == true )
        return;

      if( this.SelectionLength == 0 )
        return;

      this.Copy();
      this.ModifyTextOnDelete( this.SelectionStart, this.SelectionLength );
    }

    private void ProcessWMClear()
    {
      if( this.ReadOnly == true )
        return;

      this.ModifyTextOnDelete( this.SelectionStart, this.SelectionLength );
    }

    private void ProcessWMPaste()
    {
      if( this.ReadOnly == true )
        return;

      string clipboardText = string.Empty;

      try
      {
        clipboardText = (string)Clipboard.GetDataObject().GetData( DataFormats.StringFormat );
      }
      catch
      {
        return;
      }

      if( clipboardText == null )
        return;

      int selectionStart = this.SelectionStart;
      int selectionLength = this.SelectionLength;

      this.ModifyText( selectionStart, selectionLength, clipboardText );
    }

    private void InvalidateWindow()
    {
      // Only with a handle and a WinTextBoxBase parent: the area's display rectangle is converted
      // to the parent's client coordinates and invalidated, children included.
      if( this.IsHandleCreated == true )
      {
        WinTextBoxBase parent = this.ParentWinTextBox;

        if( parent != null )
        {
          Rectangle rect = parent.RectangleToClient( this.RectangleToScreen( this.DisplayRectangle ) );
          parent.Invalidate( rect, true );
        }
      }
    }

    #endregion

    #region TextBoxAreaMasking Class

    /// <summary>
    /// Masking engine for one area. MaskChars and ValidateChar go back to the owning TextBoxArea,
    /// so overrides in TextBoxArea subclasses change how the mask works. SetTextBoxArea must be
    /// called before either is used.
    /// </summary>
    internal class TextBoxAreaMasking : TextMasking
    {
      // Constructors
      public TextBoxAreaMasking( int maxTextLength )
        : base( maxTextLength )
      {
      }

      public TextBoxAreaMasking( TextBoxAreaMasking template )
        : base( template )
      {
      }

      // Properties

      public char[] DefaultMaskChars
      {
        get
        {
          // Exposes the base character set so TextBoxArea.MaskChars can return it without calling
          // back into this overridden property, which would recurse.
          return base.MaskChars;
        }
      }

      protected override char[] MaskChars
      {
        get
        {
          return m_textBoxArea.MaskChars;
        }
      }

      // Methods

      public bool DefaultValidateChar( char maskChar, char inputChar )
      {
        // Calls base.ValidateChar, not the override, so TextBoxArea.IsCharValid's default does not
        // loop back into itself.
        return base.ValidateChar( maskChar, inputChar );
      }

      public void SetTextBoxArea( TextBoxArea textBoxArea )
      {
        m_textBoxArea = textBoxArea;
      }

      public override bool ValidateChar( char maskChar, char inputChar )
      {
        return m_textBoxArea.IsCharValid( maskChar, inputChar );
      }

      // Members
      private TextBoxArea m_textBoxArea;
    }
    #endregion

    #region API Members

    /// <summary>
    /// Native caret calls; callers invoke them only with a handle and not on Unix.
    /// </summary>
    [DllImport( "user32.dll", EntryPoint = "HideCaret" )]
    internal static extern bool HideCaret32( IntPtr hndw );

    [DllImport( "user32.dll", EntryPoint = "ShowCaret" )]
    internal static extern bool ShowCaret32( IntPtr hndw );
    #endregion

    #region Private Fields

    /// <summary>
    /// Packs every boolean state of the area; each bit is addressed by one of the MASK_ fields
    /// built in the static constructor.
    /// </summary>
    internal BitVector32 m_flags;

    internal static readonly int MASK_HandledOnKeyDown;
    internal static readonly int MASK_ReverseSelection;
    internal static readonly int MASK_TextAreaEntered;
    internal static readonly int MASK_HideCaret;
    internal static readonly int MASK_SelectOnFocus;
    internal static readonly int MASK_BackColorExplicitelySet;
    internal static readonly int MASK_SupportsMasking;
    internal static readonly int MASK_EnforceHideCaret;
    internal static readonly int MASK_InitialSelectionDone;
    internal static readonly int MASK_BaseBackColorSet;
    internal static readonly int MASK_SettingBaseText;
    internal static readonly int MASK_TextModifiedByUser;
    internal static readonly int MASK_CachedModifiedBeforeDroppedDown;
    internal static readonly int MASK_PreventModifiedAffectation;
    internal static readonly int MASK_CancellingFromDropDown;
    internal static readonly int mask_enableMaskOnEnter;

    /// <summary>
    /// Caret position saved at key down and at mouse down; compared later to detect a selection
    /// made backwards.
    /// </summary>
    private int m_previousCursorPos;

    private bool m_notFocusedBeforeDown;

    /// <summary>
    /// Width of the non-client band on each side, applied in WM_NCCALCSIZE and painted by
    /// PaintBorders.
    /// </summary>
    private Margins m_padding;

    private bool m_overwrite;

    /// <summary>
    /// The authoritative content, without mask literals; never null. Text is always derived from
    /// it.
    /// </summary>
    private string m_rawText;
    /// <summary>
    /// Keys for events stored in the Events list and raised through RaiseEvent.
    /// </summary>
    private static readonly object ModifiedChangedEventKey = new object();

    private TextBoxAreaMasking m_mask;

    private bool m_strictValidation;

    private static readonly object ValidatingTextEventKey = new object();
    /// <summary>
    /// Raw text saved by CacheState and put back by RestoreCachedState.
    /// </summary>
    private string m_cachedRawTextBeforeDroppedDown;

    #endregion Private Fields

    #region Internal Properties

    internal bool EnforceHideCaret
    {
      get
      {
        return m_flags[ MASK_EnforceHideCaret ];
      }
      set
      {
        // Forces the caret hidden regardless of HideCaret and applies the combined state at once.
        if( m_flags[ MASK_EnforceHideCaret ] == value )
          return;

        m_flags[ MASK_EnforceHideCaret ] = value;

        if( this.ShouldHideCaret == true )
          this.InternalHideCaret();
        else
          this.InternalShowCaret();

        return;
      }
    }

    internal Margins Padding
    {
      get
      {
        return m_padding;
      }
      set
      {
        // UpdateStyles makes the window recalculate its frame, so WM_NCCALCSIZE runs again with
        // the new padding.
        if( m_padding == value )
          return;

        m_padding = value;
        this.UpdateStyles();
      }
    }

    internal WinTextBoxBase ParentWinTextBox
    {
      get
      {
        // Null when the parent is not a WinTextBoxBase.
        return this.Parent as WinTextBoxBase;
      }
    }

    internal TextBoxAreaMasking TextBoxAreaMask
    {
      get
      {
        return m_mask;
      }
    }

    #endregion

    #region Internal And Private Members

    /// <summary>
    /// While true, SetRawTextCore leaves Modified alone. Callers raise it around programmatic
    /// changes and lower it in a finally block.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public bool PreventModifiedAffectation
    {
      get
      {
        return m_flags[ MASK_PreventModifiedAffectation ];
      }
      set
      {
        m_flags[ MASK_PreventModifiedAffectation ] = value;
      }
    }

    internal bool CancellingFromDropDown
    {
      get
      {
        // True only while ProcessDropDownCommandKey closes the drop-down because of Escape.
        return m_flags[ MASK_CancellingFromDropDown ];
      }
      set
      {
        m_flags[ MASK_CancellingFromDropDown ] = value;
      }
    }

    #endregion

    #region Utility Members

    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    public void SetSupportsMasking( bool supportsMasking )
    {
      // Turns mask support on or off; the Mask getter and setter check this flag.
      m_flags[ MASK_SupportsMasking ] = supportsMasking;
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    [StrongNameIdentityPermission( SecurityAction.LinkDemand, PublicKey = "002400000480000094000000060200000024000052534131000400000100010071E9D3E8FB4B521B04EA8F76D94C5FE657793FF51E88DD9DD1AD6D056525454770A74B63478A1B63ED2AD979E65BEE25DE44BA686242CE430F0C7DF1475C18BEB5467555F740961A969E5E411CA4567C73B471F32815041356C9A106309D46EF9F232CB4BB0B0746475B5DB8CE1D4FCF17D99A80A0F7205DFD03D43B109583C2" )]
    public bool IsDropDownCommandKey( Keys keyData )
    {
      // Mirrors ProcessDropDownCommandKey's key set. Alt+Down and Alt+Up count only when a
      // drop-down control exists and dropping down is allowed; Return and Escape count only while
      // the drop-down is open.
      ISupportDropDown isddTextbox = this.ParentWinTextBox as ISupportDropDown;

      if( isddTextbox == null )
        return false;

      if( keyData == ( Keys.Alt | Keys.Down ) || keyData == ( Keys.Alt | Keys.Up ) )
      {
        if( ( isddTextbox.DropDownControl != null ) && ( isddTextbox.AllowDropDown == true ) )
          return true;
      }
      else if( isddTextbox.DroppedDown == true )
      {
        switch( keyData )
        {
          case Keys.Return:
          case Keys.Escape:
          {
            return true;
          }
        }
      }

      return false;
    }

    #endregion
  }
}
