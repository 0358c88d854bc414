/*
 * Keeps a raw text string as the stored value of an inner text box and renders it, through a
 * nested masking helper, as edit text while focused and writable or as display text otherwise.
 * Typed characters, pastes, cuts and deletes go through mask-aware editing rather than letting the
 * native edit control change the text. Text is rebuilt from the raw text by RefreshCurrentText
 * through SetTextCore, which raises a flag so OnTextChanged does not parse it back. Validation
 * runs the mask check first and then the ValidatingText event. Padding is cut out of the
 * non-client area in WndProc and painted there, and drop-down keys are forwarded to a parent
 * implementing ISupportDropDown.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Xceed.Utils.Strings;
using Xceed.Utils.Win32;
using Xceed.UI;

namespace Xceed.Editors
{
  /// <summary>
  /// Derives from the WinForms TextBox, but its content lives in m_rawText and the visible Text is
  /// a formatted rendering of it. The rendering is refreshed whenever the raw text, mask, prompt
  /// char or max length changes. The parent is read as a WinTextBoxBase through ParentWinTextBox
  /// for back color and drop-down behaviour.
  /// </summary>
  [System.ComponentModel.TypeConverter( "Xceed.Editors.Design.BlankExpandableObjectConverter,Xceed.Editors.Design" ),
  System.ComponentModel.ToolboxItem( false )]
  public class TextBoxArea : System.Windows.Forms.TextBox, ICloneable, IKeyboardHandling
  {
    #region CONSTRUCTORS

    /// <summary>
    /// SupportsMasking is set first because the Mask getter returns empty and the setter throws
    /// while that flag is clear. The masking helper starts with the base MaxLength so its limit
    /// matches the native control.
    /// </summary>
    public TextBoxArea()
    {
      m_flags[ MASK_SupportsMasking ] = true;

      m_mask = new TextBoxAreaMasking( this.MaxLength );
      // The helper's MaskChars and ValidateChar overrides dereference this back-reference, so it
      // is set before PromptChar and Mask are assigned.
      m_mask.SetTextBoxArea( this );

      m_mask.PromptChar = this.DefaultMaskPromptChar;
      m_mask.Mask = this.DefaultMask;

      // Both strings start empty rather than null because many members read their Length or
      // compare them without a null check.
      m_rawText = string.Empty;
      m_cachedRawTextBeforeDroppedDown = string.Empty;
      m_strictValidation = true;

      // Fills the parent with no native border and no auto sizing; any frame is drawn in the
      // padding band that WndProc carves out instead.
      this.Dock = DockStyle.Fill;
      this.AutoSize = false;
      this.BorderStyle = BorderStyle.None;
    }

    [Obsolete( "The TextBoxArea( WinTextBoxBase ) constructor is obsolete and has been replaced by the TextBoxArea() constructor." )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public TextBoxArea( WinTextBoxBase winTextBoxBase )
      : this()
    {
    }

    /// <summary>
    /// Copy constructor used by Clone. It does not chain to the parameterless constructor, so each
    /// field is taken from the template. The BitVector32 flags are a struct and copy by value, and
    /// the masking helper is cloned and re-pointed at this instance.
    /// </summary>
    protected TextBoxArea( Xceed.Editors.TextBoxArea template )
    {
      m_flags = template.m_flags;
      m_mask = new TextBoxAreaMasking( template.m_mask );
      m_mask.SetTextBoxArea( this );

      m_overwrite = template.m_overwrite;
      m_padding = template.m_padding;
      m_rawText = template.m_rawText;
      m_strictValidation = template.m_strictValidation;

      // Copies the remaining TextBox properties, excluding Text, BackColor and AutoSize. Those
      // three are restored by hand below so their flags and side effects stay consistent.
      Xceed.UI.ThemedControl.CopyControlProperties(
        template,
        this,
        typeof( TextBox ),
        new string[] { "Text", "BackColor", "AutoSize" },
        null );

      // SetTextCore is used so OnTextChanged does not parse the copied text back into raw text.
      this.SetTextCore( template.Text );

      // Restores the color at the level it was set on the template. An explicit BackColor marks it
      // serialisable again, while a color assigned only through SetBackColorCore stays unmarked.
      if( template.ShouldSerializeBackColor() )
      {
        this.BackColor = template.BackColor;
      }
      else if( template.BaseBackColorAssigned() )
      {
        this.SetBackColorCore( template.BackColor );
      }

      this.CanSelect = template.CanSelect;

      // AutoSize was excluded from the property copy, so it is switched off here as in the
      // parameterless constructor.
      this.AutoSize = false;
    }
    #endregion CONSTRUCTORS

    #region CanSelect Property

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
      return ( this.CanSelect != this.DefaultCanSelect );
    }

    /// <summary>
    /// Backed by the Selectable control style rather than a field. UpdateStyles pushes the change
    /// to the native window, and only when the style actually changes.
    /// </summary>
    [Description( "Indicates if the TextBoxArea can be selected." )]
    [Category( "Behavior" )]
    [Browsable( true )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Visible )]
    public bool CanSelect
    {
      get
      {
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
    #endregion

    #region Anchor Property

    /// <summary>
    /// Re-declared with new only to hide it from the property grid and editor browsing; it passes
    /// straight through to the base, as do the Size, Location, Dock, BorderStyle and AutoSize
    /// members below.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new AnchorStyles Anchor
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

    #region Size Properties

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new Size Size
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
    public new event System.EventHandler SizeChanged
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
    protected override void OnSizeChanged( System.EventArgs e )
    {
      base.OnSizeChanged( e );
    }

    /// <summary>
    /// After the base resize, the parent area under this control is invalidated so the padding band
    /// is redrawn at the new size.
    /// </summary>
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected override void OnResize( System.EventArgs e )
    {
      base.OnResize( e );

      this.InvalidateWindow();
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new event System.EventHandler Resize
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

    #region Location Properties

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new Point Location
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
    public new event System.EventHandler LocationChanged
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
    protected override void OnLocationChanged( System.EventArgs e )
    {
      base.OnLocationChanged( e );
    }
    #endregion

    #region Dock Properties

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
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

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new event System.EventHandler DockChanged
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

    #region BorderStyle Properties

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new BorderStyle BorderStyle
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
    public new event System.EventHandler BorderStyleChanged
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

    #region BackgroundImage Properties

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new event System.EventHandler BackgroundImageChanged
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
    protected override void OnBackgroundImageChanged( System.EventArgs e )
    {
      base.OnBackgroundImageChanged( e );
    }
    #endregion

    #region BackColor Property

    /// <summary>
    /// Serialisation test for BackColor. It is true only after a non-empty value went through the
    /// public setter, and ResetBackColor clears it.
    /// </summary>
    private bool ShouldSerializeBackColor()
    {
      return m_flags[ MASK_BackColorExplicitelySet ];
    }

    /// <summary>
    /// Tracks whether the base color holds a non-empty value set by any path through
    /// SetBackColorCore, including colors inherited from the parent.
    /// </summary>
    private bool BaseBackColorAssigned()
    {
      return m_flags[ MASK_BaseBackColorSet ];
    }

    [Description( "The background color of the TextBoxArea." )]
    [Category( "Appearance" )]
    public override System.Drawing.Color BackColor
    {
      get
      {
        return base.BackColor;
      }
      set
      {
        // Assigning Color.Empty is treated as a reset, which takes the parent editor's color again
        // instead of storing Empty as an explicit value.
        if( value == System.Drawing.Color.Empty )
        {
          this.ResetBackColor();
          return;
        }

        m_flags[ MASK_BackColorExplicitelySet ] = true;
        this.SetBackColorCore( value );
      }
    }

    [EditorBrowsable( EditorBrowsableState.Never )]
    public void SetBackColorCore( System.Drawing.Color value )
    {
      base.BackColor = value;

      if( value == System.Drawing.Color.Empty )
      {
        m_flags[ MASK_BaseBackColorSet ] = false;
      }
      else
      {
        m_flags[ MASK_BaseBackColorSet ] = true;
      }

      InvalidateWindow();
    }

    /// <summary>
    /// Clears the explicit flag and takes the parent editor's current color through
    /// ParentWinTextBox.
    /// </summary>
    public override void ResetBackColor()
    {
      m_flags[ MASK_BackColorExplicitelySet ] = false;

      this.SetBackColorCore( this.ParentWinTextBox.BackColor );
    }
    #endregion BackColor Property

    #region AutoSize Properties

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new bool AutoSize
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
    public new event System.EventHandler AutoSizeChanged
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
    protected override void OnAutoSizeChanged( System.EventArgs e )
    {
      base.OnAutoSizeChanged( e );
    }
    #endregion

    #region SelectOnFocus Property
    /// <summary>
    /// Stored as a flag bit and read in OnGotFocus and in the left-button and mouse-move cases of
    /// WndProc, where the click that gives focus selects all text.
    /// </summary>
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

    #region HideCaret Property

    /// <summary>
    /// Combined with EnforceHideCaret through ShouldHideCaret. The setter reapplies the native
    /// caret state immediately, which has an effect only once a window handle exists.
    /// </summary>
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

        if( this.ShouldHideCaret )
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

    #region Mask Property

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
    [Editor( "Xceed.Editors.Design.MaskUIEditor,Xceed.Editors.Design", typeof( UITypeEditor ) ),
    RefreshProperties( RefreshProperties.Repaint )]
    public string Mask
    {
      // While masking is disabled through SetSupportsMasking, reads report no mask and writes
      // throw NotSupportedException.
      get
      {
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

    /// <summary>
    /// Applies a mask and rolls back on failure. A null mask throws, and an unchanged mask returns
    /// without raising MaskChanged. Clearing to an empty mask skips the validation step entirely.
    /// </summary>
    protected internal virtual void SetMaskCore( string mask )
    {
      if( mask == null )
        throw new ArgumentNullException( "Mask" );

      if( m_mask.Mask == mask )
        return;

      if( mask == string.Empty )
      {
        m_mask.Mask = mask;
        this.RefreshCurrentText();

        this.OnMaskChanged( EventArgs.Empty );

        return;
      }

      // Kept for the outer catch. Any exception after the assignment, including one from a
      // MaskChanged handler, puts the previous mask back and rethrows.
      string previousMask = m_mask.Mask;

      try
      {
        m_mask.Mask = mask;

        // Passing false lets StrictValidation decide whether length checks apply. With
        // StrictValidation off, the raw text is checked against the new mask without them.
        try
        {
          // Raw text is validated to ensure it still fits with the mask after it has been assigned.
          this.ValidateText( this.FormatToEditText( m_rawText ), false );
        }
        catch( Exception ex )
        {
          // The validation failure is wrapped so callers see an ArgumentException naming the mask
          // parameter, with the original exception as inner.
          throw new ArgumentException( "The mask could not be applied to the RawText.", "mask", ex );
        }

        this.RefreshCurrentText();

        this.OnMaskChanged( EventArgs.Empty );
      }
      catch
      {
        m_mask.Mask = previousMask;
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

    /// <summary>
    /// Resets to an empty mask, which is the value ShouldSerializeMask treats as not worth
    /// persisting.
    /// </summary>
    public void ResetMask()
    {
      this.SetMaskCore( string.Empty );
    }

    private bool ShouldSerializeMask()
    {
      return this.Mask != string.Empty;
    }

    /// <summary>
    /// Sets mask and raw text as one step: both are assigned, then the raw text rendered through
    /// the new mask is fully validated. On any failure, including one from MaskChanged or
    /// RawTextChanged handlers, both fields are restored and false is returned instead of throwing.
    /// Nulls throw because an empty string means cleared, and a call that matches both current
    /// values returns true at once.
    /// </summary>
    internal bool TrySetMaskAndRawText( string mask, string rawText )
    {
      if( mask == null )
        throw new ArgumentNullException( "mask", "string.Empty must be used to clear the mask." );

      if( rawText == null )
        throw new ArgumentNullException( "rawText", "string.Empty must be used to clear the raw text." );

      if( ( m_mask.Mask == mask ) && ( m_rawText == rawText ) )
        return true;

      bool masked = true;

      // Ideally, we'll wrap the call to "m_mask.SetMaskAndText()" but,
      // at this time, TextBoxAreaMasking is not being used neither by
      // MaskedTextBox nor MaskedLabel. Since MaskedLabel supports the
      // fusion/splitting of two MaskedLabels using the Padding property,
      // this operation has to be atomic.
      string oldMask = m_mask.Mask;
      string oldRawText = m_rawText;

      try
      {
        m_mask.Mask = mask;
        m_rawText = rawText;

        // Full validation is requested, so the base check applies length checks whatever
        // StrictValidation is.
        string editText = this.FormatToEditText( m_rawText );

        // The raw text is validated to ensure it still fits with the mask after it has been assigned.
        this.ValidateText( editText, true );

        // Events fire only for the parts that changed, and only after both fields are set, so
        // handlers see the new pair.
        if( mask != oldMask )
          this.OnMaskChanged( EventArgs.Empty );

        if( rawText != oldRawText )
          this.OnRawTextChanged( EventArgs.Empty );
      }
      catch
      {
        m_mask.Mask = oldMask;
        m_rawText = oldRawText;

        masked = false;
      }

      return masked;
    }
    #endregion

    #region Modified Property

    /// <summary>
    /// Backed by the TextModifiedByUser bit. SetRawTextCore sets it unless
    /// PreventModifiedAffectation is on, and the Text and RawText setters clear it. It therefore
    /// reflects edits from typing, pasting or deleting rather than programmatic assignment.
    /// </summary>
    public bool Modified
    {
      get
      {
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

    /// <summary>
    /// Stored in the control's Events list under a static key rather than a delegate field, and
    /// raised through RaiseEvent.
    /// </summary>
    [Description( "Raised when the value of the Modified property is changed" )]
    [Category( "Property Changed" )]
    public event EventHandler ModifiedChanged
    {
      add
      {
        this.Events.AddHandler( TextBoxArea.ModifiedChangedEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( TextBoxArea.ModifiedChangedEventKey, value );
      }
    }
    static readonly object ModifiedChangedEventKey = new object();

    protected virtual void OnModifiedChanged( EventArgs e )
    {
      this.RaiseEvent( ModifiedChangedEventKey, e );
    }
    #endregion

    #region Overwrite Property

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

    /// <summary>
    /// Read in ProcessKeyPress: when on and the caret sits inside the raw text, the typed character
    /// replaces the raw character at the caret. A bare Insert key toggles it in ProcessKeyDown.
    /// </summary>
    [Description( "Indicates if existing text can be overwritten when keys are pressed." )]
    [Category( "Behavior" )]
    public bool Overwrite
    {
      get
      {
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
    private bool m_overwrite;

    [Description( "Raised when the value of the Overwrite property is changed." )]
    [Category( "Property Changed" )]
    public event EventHandler OverwriteChanged;
    protected virtual void OnOverwriteChanged( EventArgs e )
    {
      if( this.OverwriteChanged != null )
        this.OverwriteChanged( this, e );
    }
    #endregion

    #region MaskPromptChar Property

    public void ResetMaskPromptChar()
    {
      this.MaskPromptChar = this.DefaultMaskPromptChar;
    }

    private bool ShouldSerializeMaskPromptChar()
    {
      return ( this.MaskPromptChar != this.DefaultMaskPromptChar );
    }

    /// <summary>
    /// Overridable default used by the constructor and by ResetMaskPromptChar.
    /// </summary>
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
      // This setter does not compare with the current value, so each assignment re-renders the
      // text and raises MaskPromptCharChanged.
      set
      {
        m_mask.PromptChar = value;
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

    #region Text Property

    /// <summary>
    /// Renders empty raw text in the format matching the current state: edit format while focused
    /// and writable, display format otherwise.
    /// </summary>
    protected virtual string DefaultText
    {
      get
      {
        if( this.IsBeingEdited )
          return this.FormatToEditText( string.Empty );

        return this.FormatToDisplayText( string.Empty );
      }
    }

    /// <summary>
    /// Text is never persisted; RawText is serialised instead through ShouldSerializeRawText, and
    /// Text is rebuilt from it.
    /// </summary>
    private bool ShouldSerializeText()
    {
      return false;
    }

    public override void ResetText()
    {
      this.ResetRawText();
    }

    [Description( "The text associated with the textbox." )]
    [Category( "Appearance" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [RefreshProperties( RefreshProperties.Repaint )]
    public override string Text
    {
      get
      {
        return base.Text;
      }
      // Null becomes empty. PreventModifiedAffectation stops SetRawTextCore from flagging the
      // assignment as a user edit, and Modified is cleared afterwards. The flag is dropped in
      // finally even when validation throws, and assigning the current Text only clears Modified.
      set
      {
        if( value == null )
          value = string.Empty;

        this.PreventModifiedAffectation = true;

        try
        {
          if( value == this.Text )
          {
            // m_modified is reset to make sure that a subsequent modification of the Text will trigger the m_modified = true;
            this.Modified = false;

            return;
          }

          try
          {
            // The whole edit-format string is fully validated, then turned back into raw text
            // through ParseFromEditText before being stored. Failures are rethrown as
            // ArgumentException.
            this.ValidateText( value, true );
            this.SetRawTextCore( this.ParseFromEditText( value ) );

            this.Modified = false;
          }
          catch( Exception ex )
          {
            throw new ArgumentException( "The Text is invalid.", "value", ex.InnerException );
          }
        }
        finally
        {
          this.PreventModifiedAffectation = false;
        }
      }
    }

    /// <summary>
    /// Changes the native text without reparsing it. The SettingBaseText bit makes OnTextChanged
    /// skip its validate-and-parse step, and it is cleared in finally so a throwing handler cannot
    /// leave it set. InitialSelectionDone is cleared so the next OnGotFocus places the caret again.
    /// </summary>
    internal void SetTextCore( string value )
    {
      m_flags[ MASK_SettingBaseText ] = true;

      try
      {
        base.Text = value;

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
      // Null throws. An equal value only clears Modified, and an empty value goes through
      // ResetRawText. Anything else is rendered in edit format and fully validated before being
      // stored, with failures rethrown as ArgumentException.
      set
      {
        if( value == null )
          throw new ArgumentNullException( "RawText" );

        if( m_rawText == value )
        {
          // m_modified is reset to make sure that a subsequent modification of the Text will trigger the m_modified = true;
          this.Modified = false;

          return;
        }

        this.PreventModifiedAffectation = true;

        try
        {
          if( value == string.Empty )
          {
            this.ResetRawText();

            this.Modified = false;

            return;
          }

          try
          {
            this.ValidateText( this.FormatToEditText( value ), true );
            this.SetRawTextCore( value );

            this.Modified = false;
          }
          catch( Exception ex )
          {
            throw new ArgumentException( "The RawText is invalid.", "value", ex );
          }
        }
        finally
        {
          this.PreventModifiedAffectation = false;
        }
      }
    }

    /// <summary>
    /// Low-level store used by typing, parsing and cache restore, with no validation of its own.
    /// Modified is set before the equality check, so even an unchanged value counts as an edit
    /// unless PreventModifiedAffectation is on. A new value re-renders Text and raises
    /// RawTextChanged. An empty value is delegated so the event fires only when there was text.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public void SetRawTextCore( string value )
    {
      if( !this.PreventModifiedAffectation )
        this.Modified = true;

      if( m_rawText == value )
        return;

      if( value == string.Empty )
      {
        this.ResetRawTextCore();
        return;
      }

      m_rawText = value;
      this.RefreshCurrentText();

      this.OnRawTextChanged( EventArgs.Empty );
    }

    private bool ShouldSerializeRawText()
    {
      if( this.RawText != string.Empty )
        return true;

      return false;
    }

    /// <summary>
    /// Clears Modified and empties the raw text. PreventModifiedAffectation stays on while
    /// RawTextChanged handlers run and is restored in finally.
    /// </summary>
    public void ResetRawText()
    {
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

    /// <summary>
    /// Does nothing when the raw text is already empty, so RawTextChanged is raised only for a real
    /// change.
    /// </summary>
    private void ResetRawTextCore()
    {
      if( m_rawText != string.Empty )
      {
        m_rawText = string.Empty;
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

    #region StrictValidation Property

    /// <summary>
    /// Read by ValidateTextCore, where true forces length checks even for partial validation.
    /// ModifyText also reads it, and there it blocks typing once the raw caret reaches the end of
    /// the raw-text mask.
    /// </summary>
    [Description( "Indicates whether the textbox's content should be validated against the Mask while it is being entered." )]
    [Category( "Behavior" )]
    [DefaultValue( true )]
    public bool StrictValidation
    {
      get
      {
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

    #region ValidatingText Event

    protected internal void ValidateText( string editText, bool fullValidation )
    {
      // To prevent the ValidatingText event from throwing unwanted exceptions (through user code),
      // it will never be raised if ValidateTextCore raises an exception. And the exception it raised
      // must be preserved and thrown later.
      try
      {
        this.ValidateTextCore( editText, fullValidation );
      }
      catch( Exception ex )
      {
        throw new InvalidOperationException( "The text could not be validated.", ex );
      }

      // Handlers receive the edit text and the full-validation flag and reject by setting Valid to
      // false. Exceptions thrown by handlers are not caught here and propagate through RaiseEvent.
      var e = new ValidatingTextEventArgs( editText, fullValidation, true );
      this.RaiseEvent( TextBoxArea.ValidatingTextEventKey, e );

      if( !e.Valid )
        throw new InvalidOperationException( "The text could not be validated. e.Valid returned false in the ValidatingText event." );
    }

    protected virtual void ValidateTextCore( string editText, bool fullValidation )
    {
      bool lengthValidation;

      if( this.StrictValidation || fullValidation )
      {
        // If the validation is not asked (by the caller) to be the full validation,
        // but the StrictValidation property is set to true, then we have to validate
        // the length validation but we have to be fault tolerant with the values.

        //                    valueValidation
        //                     false   true
        //                    -------------
        // fullValidation true| true   true
        //                    |
        //                false| false  true
        //                    -------------
        lengthValidation = true;
      }
      else
      {
        lengthValidation = false;
      }

      // The edit text is parsed back to raw form first, so the helper always checks raw text even
      // though callers pass formatted strings. The same lengthValidation value is passed for both
      // check arguments.
      TextMasking.ValidationStatus validationStatus = m_mask.ValidateRawText( this.ParseFromEditText( editText ), lengthValidation, lengthValidation );

      // The default enum value counts as success. TextTooLong gets its own message, and each other
      // status is reported as a mask mismatch.
      if( validationStatus == default( TextMasking.ValidationStatus ) )
        return;

      if( validationStatus == TextMasking.ValidationStatus.TextTooLong )
        throw new InvalidOperationException( "The length of the raw text exceeds the length of the mask." );

      throw new InvalidOperationException( "The mask cannot be applied to the raw text." );
    }

    [Description( "Raised when the Text is being validated after it has passed the basic mask validation." )]
    [Category( "Data" )]
    public event ValidatingTextEventHandler ValidatingText
    {
      add
      {
        this.Events.AddHandler( TextBoxArea.ValidatingTextEventKey, value );
      }
      remove
      {
        this.Events.RemoveHandler( TextBoxArea.ValidatingTextEventKey, value );
      }
    }
    static readonly object ValidatingTextEventKey = new object();

    #endregion

    #region ICloneable Members

    /// <summary>
    /// Virtual so a derived type can return its own copy; the base version goes through the
    /// protected copy constructor.
    /// </summary>
    public virtual object Clone()
    {
      return new Xceed.Editors.TextBoxArea( this );
    }

    #endregion

    #region IKeyboardHanding Members

    /// <summary>
    /// Explicit IKeyboardHandling members expose the protected IsInputKey and IsInputChar to code
    /// holding the interface.
    /// </summary>
    bool IKeyboardHandling.IsInputKey( Keys keyData )
    {
      return this.IsInputKey( keyData );
    }

    bool Xceed.UI.IKeyboardHandling.IsInputChar( char charCode )
    {
      return this.IsInputChar( charCode );
    }
    #endregion

    /// <summary>
    /// Fully validates and, only when valid, assigns Text. That assignment validates again and
    /// clears Modified.
    /// </summary>
    [Obsolete( "The Validate method is obsolete and has been replaced by the ValidateText method which only validates the text and no longer sets the Text property." )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public virtual bool Validate( string text )
    {
      bool isValid = this.ValidateText( text );

      if( isValid )
        this.Text = text;

      return isValid;
    }

    /// <summary>
    /// Boolean form of full validation: an exception from the mask check or from a ValidatingText
    /// handler yields false. Text is left unchanged.
    /// </summary>
    public bool ValidateText( string text )
    {
      try
      {
        this.ValidateText( text, true );
      }
      catch
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// True only for an empty selection at position 0 of the edit text; a non-empty selection
    /// starting at 0 returns false.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool CursorIsAtLeftMostPosition()
    {
      return ( ( this.SelectionLength == 0 ) && ( this.SelectionStart == 0 ) );
    }

    /// <summary>
    /// Maps the end of the raw text to its edit-text position and compares the caret with it. A
    /// caret anywhere in the trailing prompt area therefore also counts as rightmost. The caret end
    /// of a selection is chosen by GetCurrentCursorPosition.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool CursorIsAtRightMostPosition()
    {
      int rawTextLen = m_rawText.Length;
      int editTextSelectionStart;
      int editTextSelectionLength;
      m_mask.ConvertRawTextPositionToTextPosition( rawTextLen, 0, out editTextSelectionStart, out editTextSelectionLength );

      if( this.GetCurrentCursorPosition() < editTextSelectionStart )
        return false;

      return true;
    }

    /// <summary>
    /// The nested helper's MaskChars override reads this property, so overriding it here changes
    /// which mask characters the helper recognises. The default comes from the base masking class
    /// through DefaultMaskChars.
    /// </summary>
    protected virtual char[] MaskChars
    {
      get
      {
        return m_mask.DefaultMaskChars;
      }
    }

    /// <summary>
    /// Overwriten to update the text by applying the current mask after setting MaxLength.
    /// </summary>
    [RefreshProperties( RefreshProperties.Repaint )]
    public override int MaxLength
    {
      get
      {
        return base.MaxLength;
      }
      // Keeps the native limit and the helper's MaxTextLength in step, then re-renders the text
      // under the new limit.
      set
      {
        base.MaxLength = value;

        m_mask.MaxTextLength = value;
        this.RefreshCurrentText();
      }
    }

    /// <summary>
    /// Customises the native edit window. It shrinks the client area by m_padding, paints the
    /// padding band and extends hit testing to it. It also keeps the caret hidden on request,
    /// applies select-on-focus to mouse input, and replaces the native cut, clear and paste with
    /// mask-aware editing.
    /// </summary>
    protected override void WndProc( ref Message mesg )
    {
      switch( mesg.Msg )
      {
        case NativeMethods.WM_NCCALCSIZE:
          // With wParam zero, lParam points to a single RECT, and each side moves inward by its
          // padding. Example: a rect spanning 0 to 100 horizontally, with left 2 and right 3,
          // becomes 2 to 97.
          if( mesg.WParam == IntPtr.Zero )
          {
            Xceed.Utils.Win32.User32.RECT rect =
              (Xceed.Utils.Win32.User32.RECT)Marshal.PtrToStructure( mesg.LParam, typeof( Xceed.Utils.Win32.User32.RECT ) );

            rect.right -= m_padding.Right;
            rect.left += m_padding.Left;
            rect.bottom -= m_padding.Bottom;
            rect.top += m_padding.Top;

            Marshal.StructureToPtr( rect, mesg.LParam, false );
            mesg.Result = IntPtr.Zero;
          }
          else
          {
            // With wParam nonzero, lParam points to NCCALCSIZE_PARAMS. Only its first rectangle,
            // the proposed client area, is shrunk before the base handler continues.
            NCCALCSIZE_PARAMS param =
              (NCCALCSIZE_PARAMS)Marshal.PtrToStructure( mesg.LParam, typeof( NCCALCSIZE_PARAMS ) );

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

          // A zero result means the base found nothing at that point; points in the removed
          // padding band are then reported as HTCLIENT so clicks there still reach the control.
          // lParam carries packed screen coordinates, which Point(int) unpacks.
          if( ( mesg.Result == IntPtr.Zero ) && !this.ClientRectangle.Contains( this.PointToClient( new Point( mesg.LParam.ToInt32() ) ) ) )
            mesg.Result = new IntPtr( NativeMethods.HTCLIENT );

          break;

        case NativeMethods.WM_NCPAINT:
          base.WndProc( ref mesg );

          // wParam is the update region. GetWindowDC gives a context covering the whole window
          // including the non-client area, and it is released in finally even if painting throws.
          // A successful PaintBorders reports the message handled with a zero result.
          HandleRef hWndNcPaint = new HandleRef( this, mesg.HWnd );
          HandleRef hdcNcPaint = new HandleRef( this, Xceed.Utils.Win32.User32.GetWindowDC( hWndNcPaint.Handle ) );
          HandleRef hRgn = new HandleRef( this, mesg.WParam );

          try
          {
            if( PaintBorders( hWndNcPaint.Handle, hdcNcPaint.Handle, hRgn.Handle ) )
              mesg.Result = IntPtr.Zero;
          }
          finally
          {
            if( hdcNcPaint.Handle != IntPtr.Zero )
              Xceed.Utils.Win32.User32.ReleaseDC( hWndNcPaint.Handle, hdcNcPaint.Handle );
          }

          break;

        case NativeMethods.WM_PRINT:
          base.WndProc( ref mesg );

          HandleRef hWndPrint = new HandleRef( this, mesg.HWnd );
          HandleRef hdcPrint = new HandleRef( this, mesg.WParam );

          // Borders are drawn into the caller's device context only when the PRF_NONCLIENT flag
          // asks for the non-client area.
          if( ( (int)(IntPtr)mesg.LParam & NativeMethods.PRF_NONCLIENT ) != 0 )
          {
            this.PaintBorders( hWndPrint.Handle, hdcPrint.Handle, IntPtr.Zero );
          }

          break;

        case NativeMethods.WM_ACTIVATE:
        case NativeMethods.WM_SETFOCUS:
          base.WndProc( ref mesg );

          // After the base handler has processed activation or focus, the caret is hidden again
          // when HideCaret or EnforceHideCaret asks for it.
          if( this.ShouldHideCaret )
          {
            this.InternalHideCaret();
          }

          break;

        // Mouse button messages carry client coordinates. Over the padding band an I-beam pointer
        // is replaced by the default arrow for the current message.
        case NativeMethods.WM_RBUTTONDOWN:
        case NativeMethods.WM_MBUTTONDOWN:
        case NativeMethods.WM_XBUTTONDOWN:
          base.WndProc( ref mesg );

          Point pt1 = new Point( (int)(IntPtr)mesg.LParam );

          if( ( this.ClientRectangle.Contains( pt1 ) == false ) &&
              ( this.Cursor == Cursors.IBeam ) )
          {
            Cursor.Current = Cursors.Default;
          }

          break;

        case NativeMethods.WM_LBUTTONDOWN:
          // Records whether this click is the one giving focus, before the base handler changes
          // focus. WM_MOUSEMOVE and the select-on-focus check below read it.
          m_notFocusedBeforeDown = !this.Focused;
          base.WndProc( ref mesg );

          Point pt2 = new Point( (int)(IntPtr)mesg.LParam );

          if( ( this.ClientRectangle.Contains( pt2 ) == false ) &&
              ( this.Cursor == Cursors.IBeam ) )
          {
            Cursor.Current = Cursors.Default;
          }

          // With a hidden caret, each click forces the selection to all text or to zero length, so
          // no caret position shows. Otherwise select-all happens only for the click that gave
          // focus, and later clicks place the caret freely.
          if( this.ShouldHideCaret )
          {
            if( m_flags[ MASK_SelectOnFocus ] )
              this.SelectAll();
            else
              this.SelectionLength = 0;
          }
          else
          {
            if( m_flags[ MASK_SelectOnFocus ] && m_notFocusedBeforeDown && this.CanSelect && this.CanFocus )
              this.SelectAll();
          }

          break;

        case NativeMethods.WM_LBUTTONUP:
        case NativeMethods.WM_MOUSELEAVE:
          // Ends the focusing click so later drags reach the native control normally.
          m_notFocusedBeforeDown = false;
          base.WndProc( ref mesg );
          break;

        case NativeMethods.WM_MOUSEMOVE:
          // While the focusing click is held with SelectOnFocus on, the base handler never sees
          // the moves. Dragging therefore cannot shrink the select-all made on button down.
          if( ( !m_flags[ MASK_SelectOnFocus ] || !m_notFocusedBeforeDown ) )
            base.WndProc( ref mesg );

          Point pt4 = new Point( (int)(IntPtr)mesg.LParam );

          if( ( this.ClientRectangle.Contains( pt4 ) == false ) &&
              ( this.Cursor == Cursors.IBeam ) )
          {
            Cursor.Current = Cursors.Default;
          }

          // A drag with a hidden caret reapplies the forced selection so the drag does not expose
          // a caret position.
          if( ( Control.MouseButtons == MouseButtons.Left ) && this.ShouldHideCaret )
          {
            if( m_flags[ MASK_SelectOnFocus ] )
              this.SelectAll();
            else
              this.SelectionLength = 0;
          }
          break;

        case NativeMethods.WM_MOUSEACTIVATE:
        case NativeMethods.WM_MOUSEHOVER:
          base.WndProc( ref mesg );

          if( ( Control.MouseButtons == MouseButtons.Left ) && this.ShouldHideCaret )
          {
            if( m_flags[ MASK_SelectOnFocus ] )
              this.SelectAll();
            else
              this.SelectionLength = 0;
          }
          break;

        // Cut, clear and paste never reach the native control; they go through ModifyText so the
        // mask, MaxLength and StrictValidation apply.
        case NativeMethods.WM_CUT:
          this.ProcessWMCut();
          break;

        case NativeMethods.WM_CLEAR:
          this.ProcessWMClear();
          break;

        case NativeMethods.WM_PASTE:
          this.ProcessWMPaste();
          break;

        default:
          base.WndProc( ref mesg );
          break;
      }
    }

    /// <summary>
    /// Handles text changed by the native control. The new text is parsed and fully validated: if
    /// valid it becomes the raw text and sets Modified; otherwise Text is re-rendered from the old
    /// raw text, undoing the change. Changes made through SetTextCore skip this step, including
    /// that re-render, so it does not recurse. The parent editor is then notified.
    /// </summary>
    protected override void OnTextChanged( EventArgs e )
    {
      if( !m_flags[ MASK_SettingBaseText ] )
      {
        // Must validated that the text entered in textbox fit with the masks.
        try
        {
          string rawText = this.ParseFromEditText( this.Text );
          this.ValidateText( this.Text, true );

          this.SetRawTextCore( rawText );
        }
        catch
        {
          this.RefreshCurrentText();
        }
      }

      base.OnTextChanged( e );

      var parentWinTextBox = this.ParentWinTextBox;

      if( parentWinTextBox != null )
        parentWinTextBox.InternalOnTextChanged( e );
    }

    /// <summary>
    /// Tells whether or not a mask char can accept a particular character
    /// </summary>
    /// <param name="maskChar">The mask character in the mask</param>
    /// <param name="charToValidate">The character to check</param>
    /// <returns>True if mask is valid for charToValidate</returns>
    /// <remarks>
    /// Override this method to provide support for new mask chars.
    /// </remarks>
    protected virtual bool IsCharValid( char maskChar, char charToValidate )
    {
      return m_mask.DefaultValidateChar( maskChar, charToValidate );
    }

    /// <summary>
    /// Follows the parent only when this area's BackColor was never set explicitly. The parent's
    /// color is copied when it is explicit or differs from SystemColors.Window; otherwise the base
    /// color is cleared to Empty, which also clears BaseBackColorSet.
    /// </summary>
    protected override void OnParentBackColorChanged( EventArgs e )
    {
      if( !m_flags[ MASK_BackColorExplicitelySet ] && ( this.ParentWinTextBox != null ) )
      {
        if( this.ParentWinTextBox.ShouldSerializeBackColor() ||
            ( this.ParentWinTextBox.BackColor != SystemColors.Window ) )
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

    /// <summary>
    /// Cancels the WinForms Validating step when the stored raw text fails full validation, which
    /// keeps focus in the control. An event already cancelled is left alone.
    /// </summary>
    protected override void OnValidating( CancelEventArgs e )
    {
      if( !e.Cancel )
      {
        try
        {
          this.ValidateText( this.FormatToEditText( m_rawText ), true );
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

      if( m_flags[ MASK_SelectOnFocus ] || this.ShouldHideCaret )
      {
        // If property SelectOnFocus is true, the content of the textbox is re-selected every
        // time it gets the focus but only if it's content is not already entirely selected.
        if( m_flags[ MASK_SelectOnFocus ] )
        {
          if( this.SelectionLength != this.Text.Length )
            this.SelectAll();
        }
        else
        {
          // When HideCaret is true, it appears the caret is being displayed.
          // To really hide it, we have to set the SelectionLength to 0.

          this.SelectionLength = 0;
        }
      }
      else
      {
        // Without select-on-focus or a hidden caret, the caret moves to the edit position just
        // after the raw text in two cases. One is the first focus since the last SetTextCore
        // without a mouse button held; the other is a caret lying past that position. Example: raw
        // text ending at edit position 4 with the caret at 7 moves it to 4.
        int rawTextLen = m_rawText.Length;
        int selectionStartEditText;
        int dummy;

        m_mask.ConvertRawTextPositionToTextPosition( rawTextLen, 0, out selectionStartEditText, out dummy );

        if( ( !m_flags[ MASK_InitialSelectionDone ] && ( Control.MouseButtons == MouseButtons.None ) ) ||
             ( selectionStartEditText < this.SelectionStart ) )
        {
          this.SelectionLength = 0;
          this.SelectionStart = selectionStartEditText;
        }
      }

      // Set on each focus so later focus changes keep the user's caret until SetTextCore clears
      // the bit.
      m_flags[ MASK_InitialSelectionDone ] = true;
    }

    /// <summary>
    /// Switches the shown text to edit format on entry. Formatting errors are swallowed so entry
    /// proceeds with the current text.
    /// </summary>
    protected override void OnEnter( EventArgs e )
    {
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

    /// <summary>
    /// Switches to display format only when the raw text passes full validation; on failure the
    /// exception is swallowed and the edit-format text stays. Display and edit formats are
    /// identical unless FormatToDisplayText is overridden.
    /// </summary>
    protected override void OnLeave( EventArgs e )
    {
      m_flags[ MASK_TextAreaEntered ] = false;

      // If the value entered is not valid, we set the orginal value back.
      try
      {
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

    /// <summary>
    /// Keys the parent's drop-down uses are claimed as input keys, so they reach OnKeyDown instead
    /// of form-level processing such as accept and cancel buttons.
    /// </summary>
    protected override bool IsInputKey( Keys keyData )
    {
      if( this.IsDropDownCommandKey( keyData ) )
        return true;

      return base.IsInputKey( keyData );
    }

    /// <summary>
    /// KeyDown subscribers run first and can set Handled to skip the mask-aware processing.
    /// </summary>
    protected override void OnKeyDown( System.Windows.Forms.KeyEventArgs e )
    {
      base.OnKeyDown( e );

      if( e.Handled )
        return;

      this.ProcessKeyDown( e );
    }

    /// <summary>
    /// Runs drop-down commands for a parent implementing ISupportDropDown and returns true when the
    /// key was consumed. Alt+Up or Alt+Down toggles DroppedDown, and a failure while toggling
    /// returns false so the key is processed normally. Return and Escape act only while dropped
    /// down.
    /// </summary>
    internal bool ProcessDropDownCommandKey( System.Windows.Forms.Keys keyData )
    {
      var parentWinTextBox = this.ParentWinTextBox;

      ISupportDropDown supportDropDown = parentWinTextBox as ISupportDropDown;

      if( supportDropDown == null )
        return false;

      if( ( keyData == ( Keys.Up | Keys.Alt ) ) || ( keyData == ( Keys.Down | Keys.Alt ) ) )
      {
        try
        {
          supportDropDown.DroppedDown = !supportDropDown.DroppedDown;
          return true;
        }
        catch
        {
          return false;
        }
      }

      if( supportDropDown.DroppedDown )
      {
        if( keyData == Keys.Return )
        {
          supportDropDown.DroppedDown = false;
          return true;
        }
        else if( keyData == Keys.Escape )
        {
          // PreventModifiedAffectation = true will block the CustomTextBoxArea_RawTextChanged(...)
          // and the CustomTextBoxArea_ModifiedChanged(...) from being called. See why bellow.
          this.PreventModifiedAffectation = true;

          try
          {
            // Set only for the duration of the close, so members reading CancellingFromDropDown
            // then can tell a cancel from a normal close; it is cleared in finally.
            this.CancellingFromDropDown = true;

            try
            {
              supportDropDown.DroppedDown = false;
            }
            finally
            {
              this.CancellingFromDropDown = false;
            }

            // Restore the state back. The Text in the textbox is not the same as before,
            // even if we called the DroppedDown = false. If you don't understand, try
            // in the designer and type in a DateTimeBox and pick a date. Changed the date
            // several times and then use the arrows keys to move the selected item in the
            // editor (use the month part of the date, so the following characters after
            // the separator --> month/ ) and then type in some text. Then press escape -
            // your text will be erased.  Now, if you do the same thing but hit escape the
            // second time you press escape, the text won't be erased - just the changes
            // that appeared since you've been dropped down.
            this.RestoreCachedState();

            // Must put back the cursor (the focus).
            this.MoveCursorToEnd();
          }
          finally
          {
            this.PreventModifiedAffectation = false;
          }

          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Decides for each key whether the native control or this class handles it. Everything is
    /// marked handled up front, and cases opt back in by clearing both e.Handled and the
    /// HandledOnKeyDown bit; that bit also makes OnKeyPress drop the character of a handled key.
    /// The caret position is saved for selection-direction tracking.
    /// </summary>
    internal virtual void ProcessKeyDown( System.Windows.Forms.KeyEventArgs e )
    {
      if( this.ProcessDropDownCommandKey( e.KeyData ) )
      {
        e.Handled = true;
        m_flags[ MASK_HandledOnKeyDown ] = true;

        return;
      }

      // Only the bare Insert key toggles overwrite; Insert with modifiers falls through to the
      // switch below.
      if( e.KeyData == Keys.Insert )
      {
        e.Handled = true;
        m_flags[ MASK_HandledOnKeyDown ] = true;

        this.Overwrite = !this.Overwrite;

        return;
      }

      e.Handled = true;
      m_flags[ MASK_HandledOnKeyDown ] = true;
      m_previousCursorPos = this.GetCurrentCursorPosition();

      switch( e.KeyCode )
      {
        case Keys.Delete:
          // Plain Delete removes the selection, or one raw character after the caret. Ctrl+Delete
          // with no selection removes everything from the caret to the end of Text: with Text
          // length 10 and caret 4, the length passed is 6.
          if( !e.Alt && !e.Shift )
          {
            if( e.Control && ( this.SelectionLength == 0 ) )
            {
              this.ModifyTextOnDelete( this.SelectionStart, this.Text.Length - this.SelectionStart );
            }
            else
            {
              this.ModifyTextOnDelete( this.SelectionStart, this.SelectionLength );
            }

            break;
          }
          else if( e.Shift && ( !e.Alt && !e.Control ) )
          {
            // Shift+Delete with no selection erases the character before the caret, like
            // Backspace; with a selection it cuts.
            if( this.SelectionLength == 0 )
            {
              this.ModifyTextOnBackSpace( this.SelectionStart, 0 );
            }
            else
            {
              this.Cut();
            }

            break;
          }

          // Delete combined with Alt stays handled and does nothing.
          break;

        // Backspace is left to OnKeyPress, where the '\b' character goes through
        // ModifyTextOnBackSpace.
        case Keys.Back:
          e.Handled = false;
          m_flags[ MASK_HandledOnKeyDown ] = false;

          break;

        case Keys.Right:
        case Keys.Down:
          // The key stays handled, blocking the move, only for a bare press in single-line mode
          // with the caret at or past the raw end but before the end of Text. This keeps the caret
          // out of the trailing prompt area. Shift extends the selection natively, and the
          // direction is tracked on key up.
          if( e.Control || e.Shift || this.Multiline || !this.CursorIsAtRightMostPosition() || ( this.GetCurrentCursorPosition() == this.Text.Length ) )
          {
            e.Handled = false;

            if( e.Shift )
              m_flags[ MASK_HandledOnKeyDown ] = false;
          }

          break;

        // Bare End in single-line mode moves to the end of the raw text rather than the end of the
        // rendered mask. Shift+End and multiline End keep the native behaviour.
        case Keys.End:
          if( e.Shift )
          {
            e.Handled = false;
            m_flags[ MASK_HandledOnKeyDown ] = false;

            break;
          }

          if( this.Multiline )
          {
            e.Handled = false;
            m_flags[ MASK_HandledOnKeyDown ] = false;
          }
          else
          {
            this.MoveCursorToEnd();
          }

          break;

        case Keys.Home:
          e.Handled = false;
          m_flags[ MASK_HandledOnKeyDown ] = false;

          // Shift+Home extends the selection leftward, so the caret is marked as sitting at the
          // selection start.
          if( e.Shift )
          {
            m_flags[ MASK_ReverseSelection ] = true;
          }

          break;

        case Keys.Return:
          e.Handled = false;
          m_flags[ MASK_HandledOnKeyDown ] = false;

          break;

        // Reached only for Insert with modifiers. Shift+Insert pastes through the WM_PASTE
        // handling, and Ctrl+Insert goes to the native control.
        case Keys.Insert:
          if( e.Shift && ( !e.Control && !e.Alt ) )
            this.Paste();

          if( e.Control )
          {
            e.Handled = false;
            m_flags[ MASK_HandledOnKeyDown ] = false;
          }

          break;

        case Keys.Left:
        case Keys.Up:
          // User is extending selection on the left
          if( ( ( this.SelectionLength <= 0 ) || e.Shift ) && e.Shift )
          {
            // Shift+Left or Shift+Up marks the caret as sitting at the selection start.
            m_flags[ MASK_ReverseSelection ] = true;
          }

          e.Handled = false;
          m_flags[ MASK_HandledOnKeyDown ] = false;

          break;

        default:
          // Keys without Ctrl go on to OnKeyPress, as do Ctrl+Alt combinations, which Windows uses
          // for AltGr characters. Ctrl+C, Ctrl+X and Ctrl+V run the clipboard commands here. Other
          // Ctrl combinations stay handled and are swallowed.
          if( !e.Control || ( e.Control && e.Alt ) )
          {
            e.Handled = false;
            m_flags[ MASK_HandledOnKeyDown ] = false;

            break;
          }

          if( e.KeyCode == Keys.C )
          {
            this.Copy();

            break;
          }

          if( e.KeyCode == Keys.X )
          {
            this.Cut();

            break;
          }

          if( e.KeyCode == Keys.V )
          {
            this.Paste();
          }

          break;
      }
    }

    protected override void OnKeyPress( System.Windows.Forms.KeyPressEventArgs e )
    {
      base.OnKeyPress( e );

      // A key fully handled in ProcessKeyDown has its character dropped here, so Ctrl+V, for
      // example, does not also insert a control character.
      if( m_flags[ MASK_HandledOnKeyDown ] )
        e.Handled = true;

      if( e.Handled )
        return;

      this.ProcessKeyPress( e );
    }

    /// <summary>
    /// Closes the key cycle: the selection direction is recomputed and HandledOnKeyDown cleared so
    /// the next key starts fresh. If a KeyUp subscriber set Handled, neither happens.
    /// </summary>
    protected override void OnKeyUp( System.Windows.Forms.KeyEventArgs e )
    {
      base.OnKeyUp( e );

      if( e.Handled )
        return;

      if( m_flags[ MASK_HandledOnKeyDown ] )
        e.Handled = true;

      m_flags[ MASK_ReverseSelection ] = this.UpdateReverseSelection();
      m_flags[ MASK_HandledOnKeyDown ] = false;
    }

    /// <summary>
    /// After the native click, a caret placed past the end of the raw text is pulled back to the
    /// edit position just after it. That position is saved as the drag origin used by OnMouseUp.
    /// </summary>
    protected override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown( e );

      int rawTextLen = this.RawText.Length;
      int selectionStartEditText;
      int dummy;

      m_mask.ConvertRawTextPositionToTextPosition( rawTextLen, 0, out selectionStartEditText, out dummy );
      if( selectionStartEditText < this.SelectionStart )
        this.SelectionStart = selectionStartEditText;

      m_previousCursorPos = this.SelectionStart;
    }

    /// <summary>
    /// A selection is marked reversed when the drag started to the right of where the selection now
    /// begins, meaning the caret sits at its start. An empty selection clears the mark.
    /// </summary>
    protected override void OnMouseUp( MouseEventArgs e )
    {
      base.OnMouseUp( e );

      if( this.SelectionLength > 0 )
      {
        if( m_previousCursorPos > this.SelectionStart )
        {
          m_flags[ MASK_ReverseSelection ] = true;
        }
      }
      else
      {
        m_flags[ MASK_ReverseSelection ] = false;
      }
    }

    // These methods are protected, because none of them raises
    // an exception if value is null (nor string.Empty)
    protected internal virtual string FormatToDisplayText( string rawText )
    {
      // Display format defaults to edit format; overriding this lets a derived type show different
      // text while the area is not being edited.
      return this.FormatToEditText( rawText );
    }

    protected internal string FormatToEditText( string rawText )
    {
      return m_mask.Format( rawText );
    }

    protected internal string ParseFromEditText( string editText )
    {
      return m_mask.Parse( editText );
    }

    protected internal void ScrollToCaret()
    {
      base.ScrollToCaret();
    }


    /// <summary>
    /// Virtual wrappers over the helper's position mapping. The editing members in this class call
    /// the helper directly, so overriding these does not change their caret logic.
    /// </summary>
    protected virtual void ConvertSelectionToEditText( int rawTextSelectionStart, int rawTextSelectionLength, out int editTextSelectionStart, out int editTextSelectionLength )
    {
      m_mask.ConvertRawTextPositionToTextPosition( rawTextSelectionStart, rawTextSelectionLength,
                                                    out editTextSelectionStart, out editTextSelectionLength );
    }

    protected virtual void ConvertSelectionToRawText( int editTextSelectionStart, int editTextSelectionLength, out int rawTextSelectionStart, out int rawTextSelectionLength )
    {
      m_mask.ConvertTextPositionToRawTextPosition( editTextSelectionStart, editTextSelectionLength,
                                                    out rawTextSelectionStart, out rawTextSelectionLength );
    }

    /// <summary>
    /// Applies the stored caret setting once a native handle exists, since the HideCaret and
    /// EnforceHideCaret setters do nothing before that.
    /// </summary>
    protected override void OnHandleCreated( EventArgs e )
    {
      if( this.ShouldHideCaret )
        this.InternalHideCaret();
      else
        this.InternalShowCaret();

      base.OnHandleCreated( e );
    }

    /// <summary>
    /// Hides the caret whatever HideCaret says; the setter reapplies the caret state when the value
    /// changes.
    /// </summary>
    internal bool EnforceHideCaret
    {
      get
      {
        return m_flags[ MASK_EnforceHideCaret ];
      }
      set
      {
        if( m_flags[ MASK_EnforceHideCaret ] == value )
          return;

        m_flags[ MASK_EnforceHideCaret ] = value;

        if( this.ShouldHideCaret )
          this.InternalHideCaret();
        else
          this.InternalShowCaret();
      }
    }

    /// <summary>
    /// Inset of the client area inside the window: WndProc subtracts it in WM_NCCALCSIZE and
    /// PaintBorders fills it. UpdateStyles makes the window recompute its frame so a new inset
    /// takes effect.
    /// </summary>
    internal Margins Padding
    {
      get
      {
        return m_padding;
      }
      set
      {
        if( m_padding == value )
          return;

        m_padding = value;

        this.UpdateStyles();
      }
    }

    /// <summary>
    /// Null when there is no parent or the parent is not a WinTextBoxBase.
    /// </summary>
    internal WinTextBoxBase ParentWinTextBox
    {
      get
      {
        return this.Parent as WinTextBoxBase;
      }
    }

    internal Xceed.Editors.TextBoxArea.TextBoxAreaMasking TextBoxAreaMask
    {
      get
      {
        return m_mask;
      }
    }

    /// <summary>
    /// Suppresses the Modified = true that SetRawTextCore applies. The Text and RawText setters,
    /// ResetRawText and the Escape path of ProcessDropDownCommandKey set it around their work and
    /// clear it in finally.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never ), DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden ), Browsable( false )]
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

    #region Internal & Private Methods

    internal bool CancellingFromDropDown
    {
      get
      {
        return m_flags[ MASK_CancellingFromDropDown ];
      }
      set
      {
        m_flags[ MASK_CancellingFromDropDown ] = value;
      }
    }

    /// <summary>
    /// Turns mask support on or off. While off, Mask reads empty and throws on assignment, and the
    /// helper keeps its current mask.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public void SetSupportsMasking( bool supportsMasking )
    {
      m_flags[ MASK_SupportsMasking ] = supportsMasking;
    }

    /// <summary>
    /// Mirrors ProcessDropDownCommandKey for IsInputKey. Alt+Up and Alt+Down count only when a
    /// drop-down control exists and dropping down is allowed; Return and Escape count only while
    /// dropped down.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    public bool IsDropDownCommandKey( System.Windows.Forms.Keys keyData )
    {
      var parentWinTextBox = this.ParentWinTextBox;

      ISupportDropDown supportDropDown = parentWinTextBox as ISupportDropDown;

      if( supportDropDown == null )
        return false;

      if( ( keyData == ( Keys.Down | Keys.Alt ) ) || ( keyData == ( Keys.Up | Keys.Alt ) ) )
      {
        if( ( supportDropDown.DropDownControl == null ) || !supportDropDown.AllowDropDown )
          return false;

        return true;
      }

      if( supportDropDown.DroppedDown )
      {
        if( ( keyData == Keys.Return ) || ( keyData == Keys.Escape ) )
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Each character is marked handled so the native control inserts nothing; ReadOnly returns
    /// before that, leaving the event to native handling.
    /// </summary>
    internal virtual void ProcessKeyPress( System.Windows.Forms.KeyPressEventArgs e )
    {
      if( this.ReadOnly )
        return;

      e.Handled = true;

      int selectionLength = this.SelectionLength;
      int selectionStart = this.SelectionStart;

      if( e.KeyChar == '\b' ) // Backspace is  0x08 
      {
        this.ModifyTextOnBackSpace( selectionStart, selectionLength );

        return;
      }

      // With no selection, the caret is mapped to raw space. A caret past the raw end is snapped
      // to the edit position of that end, so typing in the prompt area appends. In overwrite mode
      // inside the raw text, a one-character selection is made so the typed character replaces it.
      if( selectionLength <= 0 )
      {
        int rawTextLen = m_rawText.Length;
        int rawTextSelectionStart;
        int rawTextSelectionLength;

        m_mask.ConvertTextPositionToRawTextPosition( selectionStart, selectionLength, out rawTextSelectionStart, out rawTextSelectionLength );

        if( rawTextSelectionStart > rawTextLen )
        {
          m_mask.ConvertRawTextPositionToTextPosition( rawTextLen, 0, out selectionStart, out selectionLength );
        }
        else if( this.Overwrite && ( rawTextSelectionStart < rawTextLen ) )
        {
          m_mask.ConvertRawTextPositionToTextPosition( rawTextSelectionStart, 1, out selectionStart, out selectionLength );
        }
      }

      this.ModifyText( selectionStart, selectionLength, e.KeyChar.ToString() );
    }

    /// <summary>
    /// Central edit routine for typing, paste, delete and backspace. It maps the edit-text
    /// selection to raw text, removes it, inserts the filtered input through SmartRawTextInsert and
    /// applies CharacterCasing. It then validates, stores the result and places the caret. A
    /// validation failure discards the edit silently.
    /// </summary>
    internal virtual void ModifyText( int textSelectionStart, int textSelectionLength, string inputString )
    {
      if( this.ReadOnly )
        return;

      // A lone control character is ignored in single-line mode; in multiline it continues, and
      // RectifyInputString decides what survives.
      if( ( inputString.Length == 1 ) && char.IsControl( inputString[ 0 ] ) && !this.Multiline )
        return;

      string rawText = this.RawText;
      int rawTextLen = rawText.Length;
      int rawTextSelectionLength = 0;
      bool strictValidation = this.StrictValidation;

      int rawTextSelectionStart;

      m_mask.ConvertTextPositionToRawTextPosition( textSelectionStart, textSelectionLength, out rawTextSelectionStart, out rawTextSelectionLength );

      if( rawTextSelectionLength > 0 )
      {
        // Clamps a selection that runs past the raw end, as when it covers trailing prompt
        // positions: raw length 5, start 3 and length 4 gives length 2.
        if( rawTextSelectionStart + rawTextSelectionLength > rawTextLen )
          rawTextSelectionLength = rawTextLen - rawTextSelectionStart;

        if( rawTextSelectionLength > 0 )
        {
          rawText = rawText.Remove( rawTextSelectionStart, rawTextSelectionLength );
          rawTextLen = rawText.Length;
        }
      }

      // If the caret is at the end of the mask and "strict" mode is on, we cannot add new characters.
      if( strictValidation && ( m_mask.RawTextMask != null ) )
      {
        if( rawTextSelectionStart >= m_mask.RawTextMask.Length )
          return;
      }

      inputString = this.RectifyInputString( rawText, rawTextSelectionStart, textSelectionStart, inputString );

      if( inputString.Length > 0 )
      {
        rawText = m_mask.SmartRawTextInsert( rawText, rawTextSelectionStart, textSelectionStart, inputString );

        // Casing is applied to the whole raw text after insertion, not only to the inserted part.
        switch( this.CharacterCasing )
        {
          case CharacterCasing.Upper:
            rawText = rawText.ToUpper();
            break;
          case CharacterCasing.Lower:
            rawText = rawText.ToLower();
            break;
        }
      }

      try
      {
        // Partial validation, so with StrictValidation off an incomplete value is accepted while
        // typing; OnValidating and OnLeave run the full check later.
        this.ValidateText( this.FormatToEditText( rawText ), false );
      }
      catch
      {
        return;
      }

      this.SetRawTextCore( rawText );

      if( this.SelectionLength != 0 )
        this.SelectionLength = 0;

      // Growth of the raw text relative to its length after removal. Example: raw "abc" with the
      // raw caret at 1; typing "x" gives "axbc", added 1, and the caret goes to raw 2. A pure
      // delete gives 0, leaving the caret at the removal start.
      int rawTextAddedLen = rawText.Length - rawTextLen;

      // New position of the caret is calculated in the Text position space
      // but the RawText add/remove length is considered to remain the same.
      // Furthermore if something is added to the RawText, it is put at the very end of
      // the texted copied (at the end of the current selection region) in the Text position space.
      m_mask.ConvertRawTextPositionToTextPosition( rawTextSelectionStart + rawTextAddedLen, 0, out textSelectionStart, out textSelectionLength );

      if( this.SelectionStart != textSelectionStart )
      {
        this.SelectionStart = textSelectionStart;
        this.ScrollToCaret();
      }
    }

    /// <summary>
    /// Re-renders Text from m_rawText in edit format while focused and writable, display format
    /// otherwise. It goes through SetTextCore so the result is not parsed back.
    /// </summary>
    internal void RefreshCurrentText()
    {
      string text = string.Empty;

      if( this.IsBeingEdited )
        text = this.FormatToEditText( m_rawText );
      else
        text = this.FormatToDisplayText( m_rawText );

      this.SetTextCore( text );
    }

    /// <summary>
    /// Collapses the selection and puts the caret just after the raw text in edit space, then
    /// scrolls it into view.
    /// </summary>
    internal void MoveCursorToEnd()
    {
      this.SelectionLength = 0;

      int rawTextLen = this.RawText.Length;
      int selectionStartEditText;
      int dummy;
      m_mask.ConvertRawTextPositionToTextPosition( rawTextLen, 0, out selectionStartEditText, out dummy );
      this.SelectionStart = selectionStartEditText;

      this.ScrollToCaret();
    }

    internal virtual void CacheState()
    {
      // Save the modified state since it will be reset in the process (because of the OnClear)
      // because the text will be changed to the default text.
      m_flags[ MASK_CachedModifiedBeforeDroppedDown ] = this.Modified;
      // Snapshot that RestoreCachedState writes back when Escape cancels the drop-down.
      m_cachedRawTextBeforeDroppedDown = this.RawText;
    }

    internal virtual void RestoreCachedState()
    {
      this.SetRawTextCore( m_cachedRawTextBeforeDroppedDown );

      // This is executed after SetRawTextCore() because SetRawTextCore() modifies the Modified state.
      this.Modified = m_flags[ MASK_CachedModifiedBeforeDroppedDown ];
    }

    /// <summary>
    /// Looks up the combined delegate stored under the key and calls it with this control and the
    /// arguments. DynamicInvoke lets one helper serve both EventHandler and
    /// ValidatingTextEventHandler, and it wraps handler exceptions in TargetInvocationException.
    /// </summary>
    internal void RaiseEvent( object eventKey, EventArgs e )
    {
      Delegate eh = this.Events[ eventKey ];
      if( eh != null )
        eh.DynamicInvoke( new object[] { this, e } );
    }

    /// <summary>
    /// True only while the control has focus and is writable; this chooses edit format over display
    /// format.
    /// </summary>
    private bool IsBeingEdited
    {
      get
      {
        if( this.Focused && !this.ReadOnly )
          return true;

        return false;
      }
    }

    /// <summary>
    /// EnforceHideCaret takes precedence over HideCaret.
    /// </summary>
    private bool ShouldHideCaret
    {
      get
      {
        if( this.EnforceHideCaret )
          return true;

        return this.HideCaret;
      }
    }

    /// <summary>
    /// Returns true only when a handle exists and the Win32 call succeeded; the callers in this
    /// class ignore the result.
    /// </summary>
    private bool InternalHideCaret()
    {
      if( this.IsHandleCreated && TextBoxArea.HideCaret32( this.Handle ) )
        return true;

      return false;
    }

    private bool InternalShowCaret()
    {
      if( this.IsHandleCreated && TextBoxArea.ShowCaret32( this.Handle ) )
        return true;

      return false;
    }

    /// <summary>
    /// The caret end of the selection: with start 2 and length 3 it is 5 normally and 2 when the
    /// selection is marked reversed.
    /// </summary>
    private int GetCurrentCursorPosition()
    {
      if( m_flags[ MASK_ReverseSelection ] )
        return this.SelectionStart;

      return this.SelectionStart + this.SelectionLength;
    }

    /// <summary>
    /// The reversed mark survives only while a selection exists and the mark was already set; an
    /// empty selection clears it.
    /// </summary>
    private bool UpdateReverseSelection()
    {
      if( this.SelectionLength == 0 )
        return false;

      if( ( m_previousCursorPos > this.GetCurrentCursorPosition() ) &&
          ( m_flags[ MASK_ReverseSelection ] ) )
      {
        return true;
      }

      if( m_flags[ MASK_ReverseSelection ] )
        return true;

      return false;
    }

    /// <summary>
    /// Turns a delete request in edit space into a raw range. An empty selection before the raw end
    /// becomes one raw character, the range is clamped to the raw length, and a range ending
    /// between '\r' and '\n' is widened to take the '\n'. Nothing happens when no raw character is
    /// covered, as with Delete in the prompt area.
    /// </summary>
    private void ModifyTextOnDelete( int selectionStart, int selectionLength )
    {
      if( this.ReadOnly )
        return;

      int rawTextLen = m_rawText.Length;
      int rawTextSelectionStart;
      int rawTextSelectionLength;

      m_mask.ConvertTextPositionToRawTextPosition( selectionStart, selectionLength, out rawTextSelectionStart, out rawTextSelectionLength );

      if( ( selectionLength == 0 ) && ( rawTextSelectionStart < rawTextLen ) )
      {
        rawTextSelectionLength = 1;
      }

      if( rawTextSelectionStart + rawTextSelectionLength > rawTextLen )
      {
        rawTextSelectionLength = rawTextLen - rawTextSelectionStart;
      }

      if( rawTextSelectionLength > 0 )
      {
        // First check if we are in the middle of the carriage return characters ("\r\n"),
        // in such a case, the selection length must be incremented to include the carriage return.
        if( ( ( rawTextSelectionStart + rawTextSelectionLength ) < rawTextLen ) &&
            ( m_rawText[ rawTextSelectionStart + rawTextSelectionLength - 1 ] == '\r' ) &&
            ( m_rawText[ rawTextSelectionStart + rawTextSelectionLength ] == '\n' ) )
        {
          rawTextSelectionLength++;
        }

        int selectionStartEditText, selectionLengthEditText;

        m_mask.ConvertRawTextPositionToTextPosition( rawTextSelectionStart, rawTextSelectionLength,
                                                      out selectionStartEditText, out selectionLengthEditText );

        this.ModifyText( selectionStartEditText, selectionLengthEditText, string.Empty );
      }
    }

    /// <summary>
    /// Deletes only when CalculateTextPositionOnBackSpace leaves a non-empty edit range.
    /// </summary>
    private void ModifyTextOnBackSpace( int textSelectionStart, int textSelectionLength )
    {
      if( this.ReadOnly )
        return;

      this.CalculateTextPositionOnBackSpace( ref textSelectionStart, ref textSelectionLength );

      if( textSelectionLength > 0 )
        this.ModifyText( textSelectionStart, textSelectionLength, string.Empty );
    }

    /// <summary>
    /// Filters input before insertion. Single-line input stops at the first CR or LF; multiline
    /// input turns CR, LF or CRLF into one Environment.NewLine each and keeps tabs. Other control
    /// characters are dropped. Example: "ab\r\ncd" gives "ab" in single-line mode and "ab",
    /// NewLine, "cd" in multiline.
    /// </summary>
    private string RectifyInputString( string rawText, int rawTextPositionStart, int textSelectionStart, string inputString )
    {
      int inputStringLength = inputString.Length;

      if( inputStringLength == 0 )
        return inputString;

      bool addCarriageReturn = this.Multiline;
      int idx = 0;
      bool lineFeedFound = false;
      StringBuilder buf = new StringBuilder( inputStringLength );

      while( ( idx < inputStringLength ) && ( !lineFeedFound ) )
      {
        char current = inputString[ idx ];

        switch( current )
        {
          case '\r':
            if( !addCarriageReturn )
            {
              lineFeedFound = true;
            }
            else
            {
              buf.Append( Environment.NewLine );
            }
            break;

          case '\n':
            if( !addCarriageReturn )
            {
              lineFeedFound = true;
            }
            else
            {
              int previous = idx - 1;

              if( ( previous < 0 ) || ( inputString[ previous ] != '\r' ) )
              {
                buf.Append( Environment.NewLine );
              }
            }
            break;

          case '\t':
            if( addCarriageReturn )
            {
              buf.Append( '\t' );
            }
            break;

          default:
            if( !char.IsControl( current ) )
            {
              buf.Append( current );
            }
            break;
        }

        idx++;
      }

      if( buf.Length == 0 )
        return buf.ToString();

      // Make sure the max length is respected...
      int maxLen = this.MaxLength;

      // A trial insertion measures the rendered length against MaxLength, and only the tail of the
      // input is trimmed. Example: MaxLength 10, rendered length 13 and input length 5 give diff
      // 3, keeping the first 2 characters. Input shorter than the excess yields an empty string.
      var inputNewString = m_mask.SmartRawTextInsert( rawText, rawTextPositionStart, textSelectionStart, buf.ToString() );

      string renderedText = this.FormatToEditText( inputNewString );

      if( renderedText.Length > maxLen )
      {
        int diff = renderedText.Length - maxLen;

        // Test just in case MaxLength is smaller than the difference...
        if( buf.Length < diff )
          return string.Empty;

        int index = buf.Length - diff;

        // If the cut would fall between '\r' and '\n', the '\r' goes as well so no half newline
        // remains.
        if( ( ( index > 0 ) && ( buf[ index ] == '\n' ) ) && ( buf[ index - 1 ] == '\r' ) )
        {
          buf.Remove( index - 1, diff + 1 );
        }
        else
        {
          buf.Remove( index, diff );
        }
      }

      return buf.ToString();
    }

    /// <summary>
    /// Backspace with no selection selects the raw character before the caret: raw caret 3 becomes
    /// start 2, length 1. At raw position 0 nothing is covered and the returned length is 0. A '\n'
    /// preceded by '\r' pulls the start back so the pair is deleted together.
    /// </summary>
    private void CalculateTextPositionOnBackSpace( ref int textSelectionStart, ref int textSelectionLength )
    {
      int rawTextLen = m_rawText.Length;
      int rawTextSelectionStart;
      int rawTextSelectionLength;

      m_mask.ConvertTextPositionToRawTextPosition( textSelectionStart, textSelectionLength, out rawTextSelectionStart, out rawTextSelectionLength );

      if( ( textSelectionLength == 0 ) && ( rawTextSelectionStart > 0 ) )
      {
        --rawTextSelectionStart;
        rawTextSelectionLength = 1;
      }

      if( rawTextSelectionStart + rawTextSelectionLength > rawTextLen )
      {
        rawTextSelectionLength = rawTextLen - rawTextSelectionStart;
      }

      if( rawTextSelectionLength > 0 )
      {
        // First check if we are in the middle of the carriage return characters ("\r\n"),
        // in such a case, the selection starting range has be decremted to include the
        // carriage return.
        if( ( rawTextSelectionStart > 0 ) &&
            ( m_rawText[ rawTextSelectionStart ] == '\n' ) &&
            ( m_rawText[ rawTextSelectionStart - 1 ] == '\r' ) )
        {
          rawTextSelectionStart--;
          rawTextSelectionLength++;
        }

        m_mask.ConvertRawTextPositionToTextPosition( rawTextSelectionStart, rawTextSelectionLength,
                                                      out textSelectionStart, out textSelectionLength );
      }
      else
      {
        textSelectionLength = 0;
      }
    }

    /// <summary>
    /// Paints the padding band by clipping out the padded client area from the window rectangle in
    /// window coordinates. Example: a 100 by 20 window with left 2, top 1, right 3 and bottom 1
    /// excludes the rectangle at (2, 1) sized 95 by 18. It returns false without a DC or window
    /// rectangle, so WndProc leaves the message result alone.
    /// </summary>
    private bool PaintBorders( IntPtr hWnd, IntPtr hdc, IntPtr hRgn )
    {
      if( hdc == IntPtr.Zero )
        return false;

      using( Graphics g = Graphics.FromHdc( hdc ) )
      {
        Xceed.Utils.Win32.User32.RECT windowRect;

        if( !Xceed.Utils.Win32.User32.GetWindowRect( hWnd, out windowRect ) )
          return false;

        Rectangle rect = new Rectangle( 0, 0, windowRect.right - windowRect.left, windowRect.bottom - windowRect.top );

        Rectangle clipRequiredRectangle = rect;
        clipRequiredRectangle.Offset( m_padding.Left, m_padding.Top );
        clipRequiredRectangle.Width -= m_padding.Left + m_padding.Right;
        clipRequiredRectangle.Height -= m_padding.Top + m_padding.Bottom;

        g.SetClip( clipRequiredRectangle, System.Drawing.Drawing2D.CombineMode.Exclude );
        this.PaintBordersCore( g, rect );
      }

      return true;
    }

    /// <summary>
    /// Override point for drawing the band. The graphics arrive already clipped, so filling the
    /// whole rectangle colours only the padding.
    /// </summary>
    [EditorBrowsable( EditorBrowsableState.Never )]
    protected virtual void PaintBordersCore( Graphics graphics, Rectangle windowRectangle )
    {
      // By default, fill with the background color of the TextBoxArea.
      using( Brush brush = new SolidBrush( this.BackColor ) )
      {
        graphics.FillRectangle( brush, windowRectangle );
      }
    }

    /// <summary>
    /// The native copy runs before the delete. Nothing happens with an empty selection or when
    /// ReadOnly.
    /// </summary>
    private void ProcessWMCut()
    {
      if( this.ReadOnly )
        return;

      if( this.SelectionLength == 0 )
        return;

      this.Copy();

      this.ModifyTextOnDelete( this.SelectionStart, this.SelectionLength );
    }

    /// <summary>
    /// Removes the selection, or one raw character after the caret when none is selected, through
    /// the same path as the Delete key.
    /// </summary>
    private void ProcessWMClear()
    {
      if( this.ReadOnly )
        return;

      this.ModifyTextOnDelete( this.SelectionStart, this.SelectionLength );
    }

    /// <summary>
    /// Any failure reading the clipboard, or the absence of string data, abandons the paste. The
    /// text then goes through ModifyText, which filters and trims it.
    /// </summary>
    private void ProcessWMPaste()
    {
      if( this.ReadOnly )
        return;

      string text = string.Empty;

      try
      {
        text = (string)Clipboard.GetDataObject().GetData( System.Windows.Forms.DataFormats.StringFormat );
      }
      catch
      {
        return;
      }

      if( text == null )
        return;

      this.ModifyText( this.SelectionStart, this.SelectionLength, text );
    }

    /// <summary>
    /// Invalidates the parent editor over the area this control covers, converted from screen to
    /// parent coordinates, including child controls. It does nothing before a handle exists or
    /// without a WinTextBoxBase parent.
    /// </summary>
    private void InvalidateWindow()
    {
      if( this.IsHandleCreated )
      {
        System.Windows.Forms.Control parentControl = this.ParentWinTextBox;

        if( parentControl != null )
        {
          parentControl.Invalidate( parentControl.RectangleToClient( RectangleToScreen( DisplayRectangle ) ), true );
        }
      }
    }
    #endregion

    #region NESTED CLASS
    /// <summary>
    /// Masking helper bound to its owning TextBoxArea. Its MaskChars and ValidateChar overrides
    /// call the owner's virtual members, whose defaults come back through DefaultMaskChars and
    /// DefaultValidateChar to the base class directly. This split lets derived types change mask
    /// characters without the calls looping.
    /// </summary>
    internal class TextBoxAreaMasking : Xceed.Utils.Strings.TextMasking
    {
      public TextBoxAreaMasking( int maxTextLength )
        : base( maxTextLength )
      {
      }

      public TextBoxAreaMasking( Xceed.Editors.TextBoxArea.TextBoxAreaMasking template )
        : base( template )
      {
      }

      public char[] DefaultMaskChars
      {
        get
        {
          return base.MaskChars;
        }
      }

      public bool DefaultValidateChar( char maskChar, char inputChar )
      {
        return base.ValidateChar( maskChar, inputChar );
      }

      protected override char[] MaskChars
      {
        get
        {
          return m_textBoxArea.MaskChars;
        }
      }

      public void SetTextBoxArea( Xceed.Editors.TextBoxArea textBoxArea )
      {
        m_textBoxArea = textBoxArea;
      }

      public override bool ValidateChar( char maskChar, char inputChar )
      {
        return m_textBoxArea.IsCharValid( maskChar, inputChar );
      }

      private Xceed.Editors.TextBoxArea m_textBoxArea;
    }
    #endregion

    #region PRIVATE FIELDS
    /// <summary>
    /// Packed boolean state; each MASK_ field below selects one bit.
    /// </summary>
    internal BitVector32 m_flags;

    /// <summary>
    /// Masks chained with BitVector32.CreateMask, each the previous one shifted left.
    /// HandledOnKeyDown is 1, ReverseSelection 2, and the last, CancellingFromDropDown, is 16384,
    /// the fifteenth bit.
    /// </summary>
    internal static readonly int MASK_HandledOnKeyDown = BitVector32.CreateMask();
    internal static readonly int MASK_ReverseSelection = BitVector32.CreateMask( TextBoxArea.MASK_HandledOnKeyDown );
    internal static readonly int MASK_TextAreaEntered = BitVector32.CreateMask( TextBoxArea.MASK_ReverseSelection );
    internal static readonly int MASK_HideCaret = BitVector32.CreateMask( TextBoxArea.MASK_TextAreaEntered );
    internal static readonly int MASK_SelectOnFocus = BitVector32.CreateMask( TextBoxArea.MASK_HideCaret );
    internal static readonly int MASK_BackColorExplicitelySet = BitVector32.CreateMask( TextBoxArea.MASK_SelectOnFocus );
    internal static readonly int MASK_SupportsMasking = BitVector32.CreateMask( TextBoxArea.MASK_BackColorExplicitelySet );
    internal static readonly int MASK_EnforceHideCaret = BitVector32.CreateMask( TextBoxArea.MASK_SupportsMasking );
    internal static readonly int MASK_InitialSelectionDone = BitVector32.CreateMask( TextBoxArea.MASK_EnforceHideCaret );
    internal static readonly int MASK_BaseBackColorSet = BitVector32.CreateMask( TextBoxArea.MASK_InitialSelectionDone );
    internal static readonly int MASK_SettingBaseText = BitVector32.CreateMask( TextBoxArea.MASK_BaseBackColorSet );
    internal static readonly int MASK_TextModifiedByUser = BitVector32.CreateMask( TextBoxArea.MASK_SettingBaseText );
    internal static readonly int MASK_CachedModifiedBeforeDroppedDown = BitVector32.CreateMask( TextBoxArea.MASK_TextModifiedByUser );
    internal static readonly int MASK_PreventModifiedAffectation = BitVector32.CreateMask( TextBoxArea.MASK_CachedModifiedBeforeDroppedDown );

    internal static readonly int MASK_CancellingFromDropDown = BitVector32.CreateMask( TextBoxArea.MASK_PreventModifiedAffectation );

    /// <summary>
    /// Source of the content; Text is rendered from it and parsed back into it.
    /// </summary>
    private string m_rawText;
    private bool m_strictValidation;

    /// <summary>
    /// Caret position saved on key down and mouse down, then compared in UpdateReverseSelection and
    /// OnMouseUp.
    /// </summary>
    private int m_previousCursorPos;
    /// <summary>
    /// True between a left-button press that gave focus and the following button up or mouse leave.
    /// </summary>
    private bool m_notFocusedBeforeDown;
    private Margins m_padding;

    private Xceed.Editors.TextBoxArea.TextBoxAreaMasking m_mask;
    /// <summary>
    /// Raw text saved by CacheState and written back by RestoreCachedState.
    /// </summary>
    private string m_cachedRawTextBeforeDroppedDown;

    /// <summary>
    /// Win32 caret calls used by InternalHideCaret and InternalShowCaret on this control's handle.
    /// </summary>
    [System.Runtime.InteropServices.DllImport( "user32.dll", EntryPoint = "HideCaret" )]
    internal static extern bool HideCaret32( IntPtr hndw );

    [System.Runtime.InteropServices.DllImport( "user32.dll", EntryPoint = "ShowCaret" )]
    internal static extern bool ShowCaret32( IntPtr hndw );
    #endregion PRIVATE FIELDS
  }
}
