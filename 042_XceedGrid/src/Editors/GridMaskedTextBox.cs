/*
 * Implements a masked text box that works both as an in-place grid cell editor and as a cell
 * painter. The user's input is kept in RawText, and Text shows that input merged with the Mask's
 * literals. Mask slots are '#', '9', 'A', 'a', '@' and '&', which IsCharValid checks. A backslash
 * makes the next mask character a literal, and a leading '>' or '<' upper- or lower-cases input;
 * that prefix is stripped before every walk of the mask. Keystrokes pass through OnKeyDown,
 * OnKeyPress and OnKeyUp in turn: OnKeyDown does deletes, caret moves and clipboard work and sets
 * m_handledOnKeyDown so OnKeyPress swallows the character, OnKeyPress sends typed characters to
 * ModifyText, and OnKeyUp clears the per-keystroke flags. Most helpers translate between three
 * positions: the caret in Text, the index in the mask string (which also counts escape
 * backslashes) and the index in RawText (which counts only filled slots).
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Globalization;
using Xceed.Utils;
using System.Drawing;

namespace Xceed.Grid.Editors
{
  /// <summary>
  /// TextBox that edits and paints grid cell values through a mask. When the clean mask (Mask minus
  /// any case prefix) is blank, it acts as an ordinary text box whose RawText is copied from Text
  /// after each key. With only '&gt;' or '&lt;' it applies casing to RawText directly. Otherwise
  /// all editing goes through the mask-aware helpers below.
  /// </summary>
  [DefaultEvent( "RawTextChanged" )]
  [DefaultProperty( "RawText" )]
  [ToolboxItem( false )]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public class GridMaskedTextBox: TextBox, ICellEditor, ICellEditorPositioning, ICellViewer
  {
    #region Internal Class

    /// <summary>
    /// ICellEditor implementation for the owning box. It remembers whether the incoming value was
    /// null or DBNull and which appearance properties the box set for itself. The outer class's
    /// explicit ICellEditor members all forward to it.
    /// </summary>
    private class MaskedTextBoxCellEditor : ICellEditor
    {

      #region Private Fields

      /// <summary>
      /// Set on the first ActivateControl, so the three use-cell flags below are worked out once
      /// per editor rather than on every activation.
      /// </summary>
      private bool m_ambientnessChecked;
      private GridMaskedTextBox m_gridMaskedTextBox;
      /// <summary>
      /// With m_valueWasDBNull, set by SetControlValue so GetControlValue can hand back null or
      /// DBNull.Value, rather than an empty string, when the box is left empty.
      /// </summary>
      private bool m_valueWasNull;
      private bool m_valueWasDBNull;

      /// <summary>
      /// These stay true while the box has not set its own BackColor, ForeColor or Font; such
      /// properties are copied from the cell style on activation.
      /// </summary>
      private bool m_useCellBackColor = true;
      private bool m_useCellForeColor = true;
      private bool m_useCellFont = true;

      #endregion

      public MaskedTextBoxCellEditor( GridMaskedTextBox gridMaskedTextBox )
      {
        m_gridMaskedTextBox = gridMaskedTextBox;
      }

      /// <summary>
      /// null and DBNull both load an empty RawText. Any other value is converted to a string with
      /// the given format provider. The RawText setter then rebuilds Text from it without checking
      /// slot rules.
      /// </summary>
      public void SetControlValue( object value, IFormatProvider customFormatProvider )
      {
        // Both flags are cleared first, so a null or DBNull from an earlier value cannot leak into
        // this value's GetControlValue.
        m_valueWasNull = false;
        m_valueWasDBNull = false;

        if( value == null )
        {
          m_valueWasNull = true;
          m_gridMaskedTextBox.RawText = String.Empty;
        }
        else if( value == DBNull.Value )
        {
          m_valueWasDBNull = true;
          m_gridMaskedTextBox.RawText = String.Empty;
        }
        else
        {
          m_gridMaskedTextBox.RawText = ( string )XceedConvert.ChangeType( value, SystemTypes.StringType, customFormatProvider );
        }

        // Caret or selection is reset for the new content by the same rule that a focus gain uses.
        m_gridMaskedTextBox.DoSelectOnFocus();
      }

      /// <summary>
      /// Returns the raw text, without mask literals. An empty RawText maps back to DBNull.Value or
      /// null only when that is what was loaded. An empty box loaded from a real value returns an
      /// empty string, and typing into a box loaded from null returns the typed string.
      /// </summary>
      public object GetControlValue()
      {
        if( m_gridMaskedTextBox.RawText == String.Empty )
        {
          if( m_valueWasNull || m_valueWasDBNull )
          {
            if( m_valueWasDBNull )
              return DBNull.Value;

            return null;
          }
        }

        return m_gridMaskedTextBox.RawText;
      }

      /// <summary>
      /// Copies font and colors from the cell's display style onto the box before editing, skipping
      /// each property the box has set for itself.
      /// </summary>
      public void ActivateControl( Cell cell )
      {
        if( !m_ambientnessChecked )
        {
          m_ambientnessChecked = true;
          // ShouldSerializeValue reports a value set explicitly on the box rather than a default
          // or inherited one. Such a property is left alone on this and every later activation,
          // because the check runs only once.
          PropertyDescriptor prop = TypeDescriptor.GetProperties( m_gridMaskedTextBox )[ "BackColor" ];
          if( prop != null )
          {
            if( prop.ShouldSerializeValue( m_gridMaskedTextBox ) )
              m_useCellBackColor = false;
          }

          prop = TypeDescriptor.GetProperties( m_gridMaskedTextBox )[ "ForeColor" ];
          if( prop != null )
          {
            if( prop.ShouldSerializeValue( m_gridMaskedTextBox ) )
              m_useCellForeColor = false;
          }

          prop = TypeDescriptor.GetProperties( m_gridMaskedTextBox )[ "Font" ];
          if( prop != null )
          {
            if( prop.ShouldSerializeValue( m_gridMaskedTextBox ) )
              m_useCellFont = false;
          }
        }

        // If nothing should be tranfered, get out.
        if( !m_useCellBackColor && !m_useCellForeColor && !m_useCellFont )
          return;

        // Only Font, BackColor and ForeColor of this style are used here.
        StatelessVisualGridElementStyle s = cell.GetMergedDisplayVisualStyle();

        try
        {
          bool processFont = m_useCellFont;
          // A null style font leaves the box font unchanged, and an ArgumentException from the
          // assignment is ignored.
          if( ( processFont ) && ( s.Font != null ) )
            m_gridMaskedTextBox.Font = s.Font;
        }
        catch( ArgumentException ) { }

        try
        {
          if( m_useCellBackColor )
          {
            Color color = s.BackColor;

            try
            {
              // If the box rejects the color with an ArgumentException, the same color is retried
              // with alpha forced to 255; for example, half-transparent red becomes opaque red.
              m_gridMaskedTextBox.BackColor = color;
            }
            catch( ArgumentException )
            {
              m_gridMaskedTextBox.BackColor = Color.FromArgb( 255, color );
            }
          }

          if( m_useCellForeColor )
          {
            Color color = s.ForeColor;

            try
            {
              m_gridMaskedTextBox.ForeColor = color;
            }
            catch( ArgumentException )
            {
              m_gridMaskedTextBox.ForeColor = Color.FromArgb( 255, color );
            }
          }
        }
        catch( ArgumentException ) { }
      }

      /// <summary>
      /// No key by itself starts editing; only characters do, through IsActivationChar.
      /// </summary>
      public bool IsActivationKey( Keys keyData )
      {
        // No activation key

        return false;
      }

      /// <summary>
      /// Any non-control character activates the editor. Under StrictValidation with a non-blank
      /// mask, the character must also fit the first input slot. With mask '(999)', the scan skips
      /// '(' and stops at index 1, so '5' activates and 'x' does not. A mask with no input slot
      /// rejects every character.
      /// </summary>
      public bool IsActivationChar( char charCode )
      {
        if( !Char.IsControl( charCode ) )
        {
          if (m_gridMaskedTextBox.StrictValidation)
          {
            // m_casedMask means the first character is '>' or '<', which is not part of the
            // pattern, so it is dropped before indexing.
            string mask = ( m_gridMaskedTextBox.m_casedMask ) ? m_gridMaskedTextBox.Mask.Substring(1) : m_gridMaskedTextBox.Mask;
            int maskIndex = 0;
            if( mask.Trim() != String.Empty )
            {
              // Skips literal characters and escaped slot characters. An escape backslash is
              // skipped as well, because it is not in MaskChars.
              while( ( maskIndex < mask.Length ) && ( Array.IndexOf( m_gridMaskedTextBox.MaskChars, mask[ maskIndex ] ) == -1 || ( Array.IndexOf( m_gridMaskedTextBox.MaskChars, mask[ maskIndex ] ) != -1 && m_gridMaskedTextBox.MaskCharIsLiteralAt( maskIndex ) ) ) )
                ++maskIndex;

              if (maskIndex >= mask.Length)
                return false;

              if (!m_gridMaskedTextBox.IsCharValid(mask[maskIndex], charCode))
                return false;
            }
          }

          return true;
        }

        return false;
      }

      /// <summary>
      /// Up and Down are never claimed by the box. Left at the start or Right at the end, with
      /// nothing selected, are not claimed either. Every other key falls back to the TextBox's own
      /// IsInputKey.
      /// </summary>
      public bool IsInputKey( Keys keyData )
      {
        // make sure we don't go outside the mask when using the right/down arrow key
        // (the down arrow seems to cause trouble)

        if( keyData == Keys.Down || keyData == Keys.Up )
          return false;

        // With text selected, the arrow keys stay with the box, where OnKeyDown collapses the
        // selection.
        if( m_gridMaskedTextBox.SelectionLength == 0 )
        {
          if( keyData == Keys.Left )
          {
            // make sure that we don't go outside the mask
            if( m_gridMaskedTextBox.SelectionStart == 0 )
              return false;
          }

          if( keyData == Keys.Right )
          {
            // make sure that we don't go outside the mask
            if( ( m_gridMaskedTextBox.SelectionStart ) >= m_gridMaskedTextBox.TextLength )
              return false;
          }
        }

        // InternalIsInputKey and InternalIsInputChar expose the protected TextBox members to this
        // nested class.
        return m_gridMaskedTextBox.InternalIsInputKey( keyData );
      }

      public bool IsInputChar( char charCode )
      {
        return m_gridMaskedTextBox.InternalIsInputChar( charCode );
      }

      public Control Control
      {
        get
        {
          return m_gridMaskedTextBox;
        }
      }

      public bool InPlace
      {
        get
        {
          return true;
        }
      }

      public bool HandleActivationClick
      {
        get
        {
          return true;
        }
      }

      /// <summary>
      /// The editor side reports -1 for both width and height; measuring is done by the ICellViewer
      /// members of the owning box.
      /// </summary>
      public int GetFittedWidth()
      {
        return -1;
      }

      public int GetFittedHeight( AutoHeightMode mode )
      {
        return -1;
      }
    }
    #endregion

    #region Private constants

    /// <summary>
    /// Used by the constructor and matched by the DefaultValue on BorderStyle, so the designer
    /// serializes only a non-default border.
    /// </summary>
    private const BorderStyle DefaultBorderStyle = BorderStyle.None;

    #endregion Private constants

    #region Private members and Internal Class

    /// <summary>
    /// Backing field for Overwrite. When true and nothing is selected, a typed character replaces
    /// the raw character in its slot instead of being inserted.
    /// </summary>
    private bool m_overwrite;
    /// <summary>
    /// True when Mask starts with '&gt;' (upper case) or '&lt;' (lower case). Every mask walk then
    /// uses Mask.Substring(1) as the clean mask.
    /// </summary>
    private bool m_casedMask;
    /// <summary>
    /// Set in OnKeyDown when a key was dealt with there, or in plain mode left to the TextBox, so
    /// OnKeyPress does not also insert its character. Cleared in OnKeyUp.
    /// </summary>
    private bool m_handledOnKeyDown;
    /// <summary>
    /// Set for Ctrl+C in masked mode, so OnKeyPress lets the resulting control character reach the
    /// TextBox instead of ModifyText. Cleared in OnKeyUp.
    /// </summary>
    private bool m_clipboardOperation;
    /// <summary>
    /// True when the caret sits at the start of the selection, after a leftward Shift-arrow or
    /// mouse drag. GetCurrentCursorPosition and the MoveCursor helpers then use SelectionStart
    /// instead of the selection end.
    /// </summary>
    private bool m_reverseSelection;
    /// <summary>
    /// Set when Ctrl is held in the unmasked modes, so OnKeyPress does not treat the key as typing.
    /// Cleared in OnKeyUp.
    /// </summary>
    private bool m_control;
    /// <summary>
    /// Active caret end captured at key-down or mouse-down, compared afterwards to detect a
    /// reversed selection.
    /// </summary>
    private int m_previousCursorPos;
    private MaskedTextBoxCellEditor m_cellEditor;
    /// <summary>
    /// Never null, because the setter rejects null.
    /// </summary>
    private string m_mask = String.Empty;
    /// <summary>
    /// Only the characters placed in input slots, in order, with no literals or padding. Text is
    /// always rebuilt from it through Merge.
    /// </summary>
    private string m_rawText = String.Empty;
    private bool m_strictValidation = true;
    private bool m_selectOnFocus = true;
    /// <summary>
    /// Input slot characters: '9' digit; '#' digit or space; 'A' letter or digit; 'a' letter, digit
    /// or space; '@' letter; '&amp;' printable character. Any other mask character is a literal.
    /// </summary>
    private char[] m_maskChars = new char[] { '#', '9', 'A', 'a', '@', '&' };
    /// <summary>
    /// While false, the Text setter stores its value as is. RawText and SetText turn it off around
    /// their own assignments, so the merged string is not parsed back into RawText.
    /// </summary>
    private bool m_validateText = true;
    
    #endregion

    #region Constructors

    /// <summary>
    /// Configures a borderless box without auto-size or scroll bars that does not accept Enter or
    /// Tab. It then builds the context menu and the cell editor adapter, which keeps a reference
    /// back to this box.
    /// </summary>
    public GridMaskedTextBox()
    {
      this.BorderStyle = DefaultBorderStyle;
      this.AutoSize = false;
      this.WordWrap = true;
      this.ScrollBars = ScrollBars.None;
      this.AcceptsReturn = false;
      this.AcceptsTab = false;

      this.CreateContextMenu();

      m_cellEditor = new MaskedTextBoxCellEditor( this );
    }

    #endregion

    #region CharacterCasing Property

    /// <summary>
    /// Passes through to TextBox but is hidden from the designer and not serialized. Masked input
    /// takes its casing from a '&gt;' or '&lt;' prefix in Mask instead.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new CharacterCasing CharacterCasing
    {
      get
      {
        return base.CharacterCasing;
      }

      set
      {
        base.CharacterCasing = value;
      }
    }

    #endregion CharacterCasing Property

    #region Mask Property

    [Category("Behavior")]
    [DefaultValue("")]
    [Localizable(true)]
    [Description("The mask used to edit the content of a cell.")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public string Mask
    {
      get
      {
        return m_mask;
      }

      // A new mask is applied by re-merging the current RawText against it with validation. A mask
      // that cannot hold the existing raw text therefore throws and leaves the old mask in place.
      set
      {
        if( value == null )
          throw new ArgumentNullException( "Mask" );
        
        if( m_mask == value )
          return;

        // Only the first character is checked; a '>' or '<' anywhere else is part of the pattern.
        if (value.StartsWith(">") || value.StartsWith("<"))
          m_casedMask = true;
        else
          m_casedMask = false;

        string oldMask = m_mask;
        m_mask = value;

        try
        {
          // SetText throws a GridException when RawText has a character invalid for its slot or
          // more characters than the mask has slots. MaskChanged is raised only after SetText
          // succeeds.
          this.SetText();
          this.OnMaskChanged(EventArgs.Empty);
        }
        catch
        {
          // The mask and the case flag derived from it are both restored before rethrowing, so the
          // two never disagree.
          m_mask = oldMask;
          m_casedMask = oldMask.StartsWith(">") || oldMask.StartsWith("<");
          throw;
        }
        finally
        {
          // SetText clears m_validateText before the point where it can throw, so the flag must be
          // re-enabled here on every path.
          m_validateText = true;
        }
      }
    }

    /// <summary>
    /// Occurs when the value of the Mask property is changed.
    /// </summary>
    [Category("Property Changed")]
    [Description("Raised when the valus of the Mask property is changed.")]
    public event EventHandler MaskChanged;

    /// <summary>
    /// Raises the <b>MaskChanged</b> event.
    /// </summary>
    /// <param name="e">An EventArgs containing the event data.</param>
    protected virtual void OnMaskChanged(EventArgs e)
    {
      if (this.MaskChanged != null)
        this.MaskChanged(this, e);
    }

    #endregion Mask Property

    #region RawText Property

    [Category("Appearance")]
    [DefaultValue("")]
    [Localizable(true)]
    [Description("The raw (non-formatted) text entered in the GridMaskedTextBox without the literals of the mask.")]
    [RefreshProperties(RefreshProperties.Repaint)]
    public string RawText
    {
      get
      {
        return m_rawText;
      }

      // Rebuilds Text from the new raw text with Merge, which pads empty slots with spaces and
      // checks no slot rules. Raw text that does not fit the mask is caught by OnValidating or by
      // a later Mask change.
      set
      {
        if( value == null )
          throw new ArgumentNullException( "RawText" );
        
        if( m_rawText == value )
          return;

        m_rawText = value;
        // Validation is switched off so the Text setter does not re-parse the merged string
        // through ValidateText, which would assign RawText again.
        m_validateText = false;
        this.Text = this.Merge();
        m_validateText = true;

        this.OnRawTextChanged(EventArgs.Empty);
      }
    }

    /// <summary>
    /// Occurs when the value of the RawText property is changed.
    /// </summary>
    [Category("Property Changed")]
    [Description("Raised when the value of the RawText property is changed.")]
    public event EventHandler RawTextChanged;

    /// <summary>
    /// Raises the RawTextChanged event.
    /// </summary>
    /// <param name="e">An EventArgs containing the event data.</param>
    protected virtual void OnRawTextChanged(EventArgs e)
    {
      if (this.RawTextChanged != null)
        this.RawTextChanged(this, e);
    }

    #endregion RawText Property

    #region StrictValidation Property

    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Indicates whether the editor's content should be validated while it is being entered")]
    public bool StrictValidation
    {
      get
      {
        return m_strictValidation;
      }

      set
      {
        if (m_strictValidation == value)
          return;

        m_strictValidation = value;

        this.OnStrictValidationChanged(EventArgs.Empty);
      }
    }

    /// <summary>
    /// Occurs when the value of the StrictValidation property is changed.
    /// </summary>
    [Category("Property Changed")]
    [Description("Raised when the value of the StrictValidation property is changed.")]
    public event EventHandler StrictValidationChanged;

    /// <summary>
    /// Raises the StrictValidationChanged event.
    /// </summary>
    /// <param name="e">An EventArgs containing the event data.</param>
    protected virtual void OnStrictValidationChanged(EventArgs e)
    {
      if (this.StrictValidationChanged != null)
        this.StrictValidationChanged(this, e);
    }

    #endregion StrictValidation Property

    #region Text Property

    /// <summary> 
    /// The formatted text entered in the GridMaskedTextBox. 
    /// </summary>
    [Category("Appearance")]
    [DefaultValue("")]
    [Description("The formatted text entered in the GridMaskedTextBox.")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override string Text
    {
      get { return base.Text; }
      // With validation on, the value is parsed as formatted text by ValidateText, which also
      // updates RawText and can throw ArgumentException. RawText and SetText assign with
      // validation off.
      set
      {
        if( value == null )
          throw new ArgumentNullException( "Text" );

        if( m_validateText )
          base.Text = this.ValidateText(value);
        else
          base.Text = value;
      }
    }

    #endregion Text Property

    #region Overwrite Property

    [Category("Behavior")]
    [DefaultValue(false)]
    [Description("Indicates if existing text in the GridMaskedTextBox can be overwritten when keys are pressed.")]
    public bool Overwrite
    {
      get
      {
        return m_overwrite;
      }

      set
      {
        if (m_overwrite == value)
          return;

        m_overwrite = value;

        this.OnOverwriteChanged(EventArgs.Empty);
      }
    }

    /// <summary>
    /// Occurs when the value of the Overwrite property is changed.
    /// </summary>
    [Category("Property Changed")]
    [Description("Raised when the value of the Overwrite property is changed.")]
    public event EventHandler OverwriteChanged;

    /// <summary>
    /// Raises the OverwriteChanged event.
    /// </summary>
    /// <param name="e">An EventArgs containing the event data.</param>
    protected virtual void OnOverwriteChanged(EventArgs e)
    {
      if (this.OverwriteChanged != null)
        this.OverwriteChanged(this, e);
    }

    #endregion Overwrite Property

    #region SelectOnFocus Property

    [Category("Behavior")]
    [DefaultValue(true)]
    [Description("Indicates if the entire content of the GridMaskedTextBox should be selected when it gets focus.")]
    public bool SelectOnFocus
    {
      get
      {
        return m_selectOnFocus;
      }

      set
      {
        if( m_selectOnFocus == value )
          return;

        m_selectOnFocus = value;

        this.OnSelectOnFocusChanged( EventArgs.Empty );
      }
    }

    /// <summary>
    /// Occurs when the value of the SelectOnFocus property is changed.
    /// </summary>
    [Category("Property Changed")]
    [Description("Raised when the value of the SelectOnFocus property is changed.")]
    public event EventHandler SelectOnFocusChanged;

    /// <summary>
    /// Raises the SelectOnFocusChanged event.
    /// </summary>
    /// <param name="e">An EventArgs containing the event data.</param>
    protected virtual void OnSelectOnFocusChanged( EventArgs e )
    {
      if( this.SelectOnFocusChanged != null )
        this.SelectOnFocusChanged( this, e );
    }

    #endregion SelectOnFocus Property

    #region BorderStyle Property

    /// <summary>
    /// Re-declared to give the designer a default of None, matching the constructor.
    /// </summary>
    [DefaultValue( BorderStyle.None )]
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

    #endregion BorderStyle Property

    #region Events

    /// <summary>
    /// Occurs when the text entered into the editor does not match the mask.
    /// </summary>
    [Category("Focus")]
    [Description("Raised when the text entered into the editor does not match the mask.")]
    public event EventHandler ValidationError;

    #endregion Events

    #region Mask property
    /// <summary>
    /// Cuts the current selected portion of the editing mask and text from this and moves it to the Clipboard.
    /// </summary>
    public new void Cut()
    {
      // With a blank clean mask, the TextBox cut runs and RawText is copied from Text. Otherwise
      // the formatted selection, literals included, goes to the clipboard, and the selection's
      // input characters are removed from RawText through ModifyTextOnDelete. Nothing happens
      // without a selection.
      string cleanMask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );
      if( cleanMask.Trim() == String.Empty )
      {
        base.Cut();
        this.RawText = this.Text;
        return;
      }

      if( this.SelectionLength == 0 )
        return;

      // The second argument keeps the data on the clipboard after the application exits.
      Clipboard.SetDataObject( this.SelectedText, true );

      this.ModifyTextOnDelete( base.SelectionStart, this.SelectionLength );
    }

    /// <summary>
    /// Replaces the currently selected portion of text in this GridMaskedTextBox with the contents of the Clipboard.
    /// </summary>
    public new void Paste()
    {
      // With a blank clean mask, the TextBox paste runs and RawText is resynced from Text.
      // Otherwise the clipboard string replaces the raw characters under the selection, or is
      // inserted at the caret. It is then filtered by ValidateRawPaste, and the caret is moved
      // past what was pasted.
      string cleanMask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );
      if( cleanMask.Trim() == string.Empty )
      {
        base.Paste();
        this.RawText = this.Text;
        return;
      }

      string clipboardText = string.Empty;
      try
      {
        // Any failure reading the clipboard, and any non-string content, end the paste silently.
        clipboardText = ( string )( Clipboard.GetDataObject().GetData( "System.String" ) );
      }
      catch
      {
        return;
      }

      if( clipboardText == null )
        return;

      int currentCursorPos = base.SelectionStart;

      // Converts the caret to a mask index. Each non-literal backslash before the caret takes a
      // mask index but no position in Text, so the index is pushed one further for each.
      int entryIndexInMask = base.SelectionStart;
      int entryIndexInText = 0;
			
			int i;
      // The bound grows as the index grows, so backslashes that the shift itself brings into range
      // are counted too.
      for(i = 0; i < entryIndexInMask && i < cleanMask.Length; i++)
      {
        if( cleanMask[ i ] == '\\' && !this.MaskCharIsLiteralAt( i ) )
          ++entryIndexInMask;
      }

      // If the caret lands on an escape backslash, the index steps onto the character it escapes;
      // for mask '\9-99', caret 0 becomes mask index 1.
      if( ( entryIndexInMask < cleanMask.Length ) && cleanMask[ entryIndexInMask ] == '\\' && !this.MaskCharIsLiteralAt( entryIndexInMask ) )
				++entryIndexInMask;

      // Counts the raw characters the selection covers. The length is widened by the escape
      // backslashes inside it, then each input slot in the range, and each position past the mask,
      // counts one. For mask '99-99' with Text positions 1 to 3 selected ('2-3'), slots 1 and 3
      // give two raw characters.
      if( this.SelectionLength > 0 )
      {
        int selectionLength = this.SelectionLength;
        for( int i2 = 0; i2 < selectionLength; i2++ )
        {
          if( ( entryIndexInMask + i2 < cleanMask.Length )
            && ( cleanMask[ entryIndexInMask + i2 ] == '\\' )
            && ( !this.MaskCharIsLiteralAt( entryIndexInMask + i2 ) ) )
          {
            ++selectionLength;
          }
        }

        for( int index = entryIndexInMask; index < ( entryIndexInMask + selectionLength ); index++ )
        {
          if( index < cleanMask.Length )
          {
            if( ( Array.IndexOf( this.MaskChars, cleanMask[ index ] ) != -1 ) && ( !this.MaskCharIsLiteralAt( index ) ) )
              ++entryIndexInText;
          }
          else
            ++entryIndexInText;
        }
      }
     
      // rawStart is the RawText index of the paste point: the number of input slots before
      // entryIndexInMask, with positions past the mask counting as slots.
      int rawStart = 0;
      for( int i3 = 0; i3 < entryIndexInMask; i3++ )
      {
        if( i3 < cleanMask.Length )
        {
          if( ( Array.IndexOf( this.MaskChars, cleanMask[ i3 ] ) != -1 ) && ( !this.MaskCharIsLiteralAt( i3 ) ) )
            ++rawStart;
        }
        else
          ++rawStart;
      }

      int rawCurrentLength = this.RawText.Length;
      // Pasting inside the existing raw text removes the covered characters, clamped to what
      // exists, and inserts the clipboard there. Pasting at or past the end appends instead,
      // because RawText has no gaps.
      if( rawStart < rawCurrentLength )
      {
        string tamperedRawText = this.RawText;
        if( entryIndexInText > 0 )
        {
          if( entryIndexInText > ( this.RawText.Length - rawStart ) )
            entryIndexInText = this.RawText.Length - rawStart;

          tamperedRawText = tamperedRawText.Remove( rawStart, entryIndexInText );

          // Length after the removal, so the caret walk below counts only the net growth.
          rawCurrentLength = tamperedRawText.Length;
        }
        
        tamperedRawText = tamperedRawText.Insert( rawStart, clipboardText );

        tamperedRawText = this.ValidateRawPaste( tamperedRawText, rawStart, entryIndexInMask, clipboardText.Length );

        this.RawText = tamperedRawText;

        this.SelectionLength = 0;
      }
      else
      {
        string tamperedRawText = this.RawText + clipboardText;

        tamperedRawText = this.ValidateRawPaste( tamperedRawText, this.RawText.Length, entryIndexInMask, clipboardText.Length );

        this.RawText = tamperedRawText;
      }

      // Places the caret by walking the mask from the paste point: the Text position advances for
      // each displayed character, and the raw growth is counted down at each input slot. For mask
      // '99-99', empty RawText and '1234' pasted at 0, RawText becomes '1234' and Text '12-34'.
      // The walk passes five displayed characters, so the caret ends at 5.
      int actualStart = currentCursorPos;
      int rawIndex = entryIndexInMask;
      int difference = this.RawText.Length - rawCurrentLength;
      while( difference > 0 )
      {
        if( rawIndex < cleanMask.Length )
        {
          if( ( Array.IndexOf( this.MaskChars, cleanMask[ rawIndex ] ) != -1 ) && ( !this.MaskCharIsLiteralAt( rawIndex ) ) )
            --difference;

          // Escape backslashes are not displayed, so they do not move the caret.
          if( ( cleanMask[ rawIndex ] != '\\' ) || ( ( cleanMask[ rawIndex] == '\\' ) && this.MaskCharIsLiteralAt( rawIndex ) ) )
            ++actualStart;
        }
        else
        {
          --difference;
          ++actualStart;
        }
        ++rawIndex;

      }
      
      base.SelectionStart = actualStart;
    }

    /// <summary>
    /// IsCharValid is virtual as well, so a subclass can change the slot set together with its
    /// rules. Every mask walk in this class tests slot membership through this property.
    /// </summary>
    protected virtual char[] MaskChars
    {
      get
      {
        return m_maskChars;
      }
    }

    protected virtual bool IsCharValid( char maskChar, char charToValidate )
    {
      switch( maskChar )
      {
        // Digit
        case '9':
          if( Char.IsDigit( charToValidate ) )
            return true;
          break;

        // Digit or space
        case '#':
          if( ( Char.IsDigit( charToValidate ) )
            || ( Char.IsWhiteSpace( charToValidate ) ) )
          {
            return true;
          }
          break;

        // Alphanumeric, required
        case 'A':
          if( Char.IsLetterOrDigit( charToValidate ) )
            return true;
          break;

        // Alphanumeric, optional
        case 'a':
          if( ( Char.IsLetterOrDigit( charToValidate ) )
              || ( Char.IsWhiteSpace( charToValidate ) ) )
          {
            return true;
          }
          break;

        // Alphabetic, required
        case '@':
          if( Char.IsLetter( charToValidate ) )
            return true;
          break;

        // Any character, required
        case '&':
          if( ( ( charToValidate >= ' ' ) && ( charToValidate <= '~' ) )
              || ( ( charToValidate >= '\u0080' ) && ( charToValidate <= '\u00FF' ) ) )
          {
            return true;
          }
          break;
      }

      return false;
    }
    
    /// <summary>
    /// Every focus gain reapplies SelectOnFocus: either select everything, or put the caret at the
    /// first empty slot.
    /// </summary>
    protected override void OnGotFocus( EventArgs e )
    {
      base.OnGotFocus( e );

      this.DoSelectOnFocus();
    }

    /// <summary>
    /// Handles a key in one of three modes chosen from the mask: masked (non-blank clean mask),
    /// case-only ('&gt;' or '&lt;' alone) and plain. Only keys left with e.Handled false reach the
    /// TextBox's own key handling at the end.
    /// </summary>
    protected override void OnKeyDown( KeyEventArgs e )
    {
      // In masked mode every key starts out handled. The cases below release the keys the TextBox
      // should process, such as Shift-selection, Home and Ctrl+C.
      string mask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );
      if( mask.Trim() != String.Empty )
      {
        // simulate a masked textbox
        e.Handled = true;
        m_handledOnKeyDown = true;
        // Active caret end before the key, compared later in UpdateReverseSelection.
        m_previousCursorPos = this.GetCurrentCursorPosition();

        switch( e.KeyCode )
        {
          // Enter and Escape are swallowed without any edit.
          case Keys.Enter:
          case Keys.Escape:
            break;

          // Shift+Delete cuts a selection, or with no selection takes the backspace path and
          // removes the raw character before the caret. Ctrl+Delete without a selection removes
          // everything from the caret to the end. Plain Delete removes the selection or the next
          // input character.
          case Keys.Delete:
            // SHIFT + DEL (Cut, or clear when nothing is selected)
            if( !e.Alt && e.Shift && !e.Control )
            {
              if( this.SelectionLength == 0 )
                this.ModifyTextOnBackSpace( base.SelectionStart, 0 );
              else
                this.Cut();
            }
            else if( !e.Alt && !e.Shift )
            {
              // Delete entire block of characters. Equivalent of Delete... or Clear in Word
              if( e.Control && this.SelectionLength == 0 )
                this.ModifyTextOnDelete( base.SelectionStart, this.Text.Length - base.SelectionStart );
              else
                this.ModifyTextOnDelete( base.SelectionStart, this.SelectionLength );
            }
            break;

          case Keys.Back:
            // BACK or SHIFT + BACK
            if( !e.Alt && !e.Control )
            {
              this.ModifyTextOnBackSpace( base.SelectionStart, this.SelectionLength );
            }
            break;

          // Shift+Right is left to the TextBox to extend the selection. Plain Right moves within
          // the entered content through MoveCursorToRight; Down below does the same.
          case Keys.Right:
            // SHIFT + Right arrow - used for text selection
            if( ( e.Shift ) )
            {
              e.Handled = false;
              m_handledOnKeyDown = false;
              break;
            }
            this.MoveCursorToRight( base.SelectionStart, this.SelectionLength );
            break;

          case Keys.Down:
            // SHIFT + DOWN - used for text selection
            if( ( e.Shift ) )
            {
              e.Handled = false;
              m_handledOnKeyDown = false;
              break;
            }
            this.MoveCursorToRight( base.SelectionStart, this.SelectionLength );
            break;

          // Shift+End is left to the TextBox. Plain End goes to the first empty slot through
          // MoveCursorToEnd.
          case Keys.End:
            // SHIFT + END - used for text selection
            if( ( e.Shift ) )
            {
              e.Handled = false;
              m_handledOnKeyDown = false;
              break;
            }
            this.MoveCursorToEnd( base.SelectionStart );
            break;

          // Home, with or without Shift, is always passed to the TextBox.
          case Keys.Home:
            // SHIFT + HOME - used for text selection
            e.Handled = false;
            m_handledOnKeyDown = false;
            break;

          // Plain Insert toggles Overwrite, Shift+Insert pastes through the mask, and any
          // Ctrl+Insert is released to the TextBox.
          case Keys.Insert:
            // INSERT
            if( !e.Alt && !e.Control && !e.Shift )
              this.Overwrite = !this.Overwrite;
            // SHIFT + INSERT (Paste from clipboard)
            else if( ( e.Shift ) && ( !e.Control ) && ( !e.Alt ) )
              this.Paste();

            // CTRL + INSERT (Copy into clipboard) is left to the base class
            if( ( e.Control ) )
            {
              e.Handled = false;
              m_handledOnKeyDown = false;
            }
            break;

          // With a selection and no Shift, the selection collapses through MoveCursorToLeft.
          // Otherwise the TextBox moves the caret. Shift marks the selection as reversed, because
          // extending leftward puts the caret at the selection start; Up below does the same.
          case Keys.Left:
            // SHIFT + Left arrow - used for text selection
            if (this.SelectionLength > 0 && !e.Shift)
            {
              this.MoveCursorToLeft(base.SelectionStart, this.SelectionLength);
              break;
            }

            if (e.Shift)
              this.m_reverseSelection = true;

            e.Handled = false;
            m_handledOnKeyDown = false;
            break;

          case Keys.Up:
            // SHIFT + UP - used for text selection
            if (this.SelectionLength > 0 && !e.Shift)
            {
              this.MoveCursorToLeft(base.SelectionStart, this.SelectionLength);
              break;
            }

            if (e.Shift)
              this.m_reverseSelection = true;

            e.Handled = false;
            m_handledOnKeyDown = false;
            break;

          // Ctrl+C goes to the TextBox, which copies the formatted text. Ctrl+X and Ctrl+V go
          // through the mask-aware Cut and Paste, and any other Ctrl combination stays handled and
          // is dropped. Keys without Ctrl are released so their character reaches OnKeyPress.
          default:
            if( ( e.Control )	)
            {
              if( e.KeyCode == Keys.C )
              {
                e.Handled = false;
                m_handledOnKeyDown = false;
                m_clipboardOperation = true;
              }
              else if( e.KeyCode == Keys.X )
              {
                this.Cut();
              }
              else if( e.KeyCode == Keys.V )
              {
                this.Paste();
              }
            }
            else
            {
              e.Handled = false;
              m_handledOnKeyDown = false;
            }
            break;
        }
      }
			else if( m_casedMask )
			{
				//do not allow editing of masked text
				switch ( e.KeyCode )
				{
					// Case-only mode: Backspace edits RawText directly, because with no literals a
					// Text position equals a RawText index.
					case Keys.Back	:
                        e.Handled = true;
						m_handledOnKeyDown = true;
						if( ( !e.Alt ) && ( !e.Control ) )
							this.ModifyRawTextOnBackSpace( base.SelectionStart, this.SelectionLength );
                        break;

					case Keys.Enter :
					case Keys.Escape :
                        e.Handled = true;
                        m_handledOnKeyDown = true;
                        break;

					case Keys.Insert :
						if( ( !e.Alt ) && ( !e.Control ) && ( !e.Shift ) )
						{
							e.Handled = true;
							m_handledOnKeyDown = true;
							this.Overwrite = !this.Overwrite;
						}
						break;

					// Ctrl+C copies here but is not marked e.Handled, so the TextBox also receives
					// the key. m_handledOnKeyDown keeps OnKeyPress from inserting the control
					// character.
					case Keys.C :
						if( e.Control )
						{
							m_handledOnKeyDown = true;
							base.Copy();
						}
						break;

					// Ctrl+V and Ctrl+X use Paste and Cut, which for a blank clean mask run the
					// TextBox operation and resync RawText from Text.
					case Keys.V :
						if( e.Control )
						{
							m_handledOnKeyDown = true;
							this.Paste();
						}
						break;

					case Keys.X :
						if( e.Control )
						{
							m_handledOnKeyDown = true;
							this.Cut();
						}
						break;

					// Any other Ctrl key sets m_control, so OnKeyPress does not insert its
					// character.
					default :
						if( e.Control )
							m_control = true;
                        break;

				}
			}				
			else //normal textbox
			{
				// Plain mode: Backspace, Enter and Escape are processed by the TextBox itself,
				// since e.Handled stays false. The flag only keeps OnKeyPress from the overwrite
				// step. Ctrl+C, Ctrl+V and Ctrl+X reach the TextBox the same way.
				switch( e.KeyCode )
				{
					case Keys.Back :
					case Keys.Enter :
					case Keys.Escape :
						m_handledOnKeyDown = true;
						break;

					case Keys.Insert :
						if( ( !e.Alt ) && ( !e.Control ) && ( !e.Shift ) )
						{
							e.Handled = true;
							m_handledOnKeyDown = true;
							this.Overwrite = !this.Overwrite;
						}
						break;

					default :
						if( e.Control )
						{
							if( ( e.KeyCode == Keys.C )
									|| ( e.KeyCode == Keys.V )
									|| ( e.KeyCode == Keys.X ) )
							{
								m_handledOnKeyDown = true;
								break;
							}
						}
						if( e.Control )
							m_control = true;
                        break;
                }
            }

        // Keys handled above never reach TextBox.OnKeyDown.
        if( !e.Handled )
          base.OnKeyDown( e );
    }

    /// <summary>
    /// Applies a typed character according to the mode OnKeyDown used. base.OnKeyPress is always
    /// called afterwards, and e.Handled decides whether the TextBox inserts the character itself.
    /// </summary>
    protected override void OnKeyPress( KeyPressEventArgs e )
    {
      string mask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );
      if( mask.Trim() != String.Empty )
      {
        // Masked mode: keys already dealt with on key-down are swallowed, and Ctrl+C's character
        // passes to the TextBox. Every other character goes through ModifyText, which may reject
        // it.
        if( m_handledOnKeyDown == true )
        {
          e.Handled = true;
        }
        else if( m_clipboardOperation == false )
        {
          e.Handled = true;
          this.ModifyText( base.SelectionStart, this.SelectionLength, e.KeyChar );
        }
      }
 			else if( this.m_casedMask )
			{
				// Case-only mode: the TextBox never inserts. The character is cased to match the
				// prefix and placed in RawText by ModifyRawText.
				e.Handled = true;

				if( ( m_handledOnKeyDown == false )
						&& ( m_control == false ) )
				{
					if( this.Mask.StartsWith( ">" ) )
						this.ModifyRawText( base.SelectionStart, this.SelectionLength, Char.ToUpper( e.KeyChar, CultureInfo.CurrentCulture ) );
					else
						this.ModifyRawText( base.SelectionStart, this.SelectionLength, Char.ToLower( e.KeyChar, CultureInfo.CurrentCulture ) );
				}

			}
			else
			{
				// Plain mode: the TextBox inserts the character itself. In Overwrite mode with no
				// selection, the character under the caret is first removed from RawText, so the
				// insertion replaces it. RawText is resynced from Text in OnKeyUp.
				if( ( m_handledOnKeyDown == false )
						&& ( m_control == false ) )
				{
					string tamperedRawText = RawText;
					int entryIndexInText = base.SelectionStart;

					if( ( Overwrite ) && ( this.SelectionLength == 0 ) && ( entryIndexInText < tamperedRawText.Length ) )
					{
						tamperedRawText = tamperedRawText.Remove( entryIndexInText, 1 );
						this.RawText = tamperedRawText;
						base.SelectionStart = entryIndexInText;
					}
				}
			}

			base.OnKeyPress(e);
		}

    // charPressed should already be Tampered with UpCase or LowCase depending
    // on the CharacterCasing property, at the place where this function is called it
    // already set
    private void ModifyRawText( int entryIndex, int selectionLength, char charPressed )
    {
      // Case-only insert, where Text and RawText share indexes, so entryIndex is used directly.
      // Overwrite with no selection replaces one character, a selection is replaced, and the caret
      // ends after the new character. For RawText 'ABC', caret 1, Overwrite on and 'X', the result
      // is 'AXC' with the caret at 2.
      string tamperedRawText = RawText;

      if( ( selectionLength == 0 )
        && ( Overwrite ) 
        && ( entryIndex < tamperedRawText.Length ) )
      {
        selectionLength = 1;
      }

      tamperedRawText = tamperedRawText.Remove( entryIndex, selectionLength );
      tamperedRawText = tamperedRawText.Insert( entryIndex, charPressed.ToString() );
      this.RawText = tamperedRawText;
      base.SelectionStart = entryIndex + 1;
    }

    private void ModifyRawTextOnBackSpace( int backSpaceIndex, int selectionLength )
    {
      // Removes the selection, or the character before the caret, and puts the caret where the
      // removal began. Backspace at position 0 with no selection does nothing.
      string tamperedRawText = RawText;

      // delete the selected substring if some is selected
      if( selectionLength > 0 )
      {
        tamperedRawText = tamperedRawText.Remove( backSpaceIndex, selectionLength );
        this.RawText = tamperedRawText;
        base.SelectionStart = backSpaceIndex;
      }
      else if( backSpaceIndex > 0 )
      {
        tamperedRawText = tamperedRawText.Remove( backSpaceIndex - 1, 1 );
        this.RawText = tamperedRawText;
        base.SelectionStart = backSpaceIndex - 1;
      }
    }

    /// <summary>
    /// Ends one keystroke. With a blank clean mask, RawText is copied from the Text the TextBox
    /// just edited; otherwise the reversed-selection flag is refreshed. The per-keystroke flags are
    /// reset last, because OnKeyPress runs between key-down and key-up and must still see them.
    /// </summary>
    protected override void OnKeyUp( KeyEventArgs e )
    {
      if( m_handledOnKeyDown == true )
        e.Handled = true;

      base.OnKeyUp( e );

      string cleanMask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );
      if( cleanMask.Trim() == string.Empty )
        this.RawText = this.Text;
      else
      {
        m_reverseSelection = this.UpdateReverseSelection();
      }

      m_handledOnKeyDown = false;
      m_clipboardOperation = false;
      m_control = false;
    }

    /// <summary>
    /// After the TextBox places the caret, a click beyond the entered content is pulled back, so
    /// the caret cannot sit past the first empty slot. The first loop finds the Text position just
    /// after the last raw character. The second loop steps over the literals that follow, stopping
    /// if it reaches the click position. With mask '(999) 999' and RawText '123', a click at 8
    /// leaves the caret at 6, while a click at 5 keeps 5.
    /// </summary>
    protected override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown( e );

      string cleanMask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );
      if( cleanMask.Trim() != String.Empty )
      {
        // entryIndexInText is number of characters of Input in the new text box.
        int entryIndexInText	= 0;
        int entryIndexInMask = 0;
        int effectiveEntryInMask = 0;

        while( entryIndexInText < RawText.Length )
        {
          if( entryIndexInMask < cleanMask.Length )
          {
            // is it an input mask character ?
            if( ( Array.IndexOf( this.MaskChars, cleanMask[ entryIndexInMask ] ) != -1 )
                && ( !this.MaskCharIsLiteralAt( entryIndexInMask ) ) )
            {
              entryIndexInText++;
            }

            if( ( cleanMask[ entryIndexInMask ] != '\\' )
              || ( ( cleanMask[ entryIndexInMask] == '\\' ) && this.MaskCharIsLiteralAt( entryIndexInMask ) ) )
            {
              ++effectiveEntryInMask;
            }
            entryIndexInMask++;
          }
          else
          {
            entryIndexInText++;
            effectiveEntryInMask++;
          }
        }

        // A click at or before the end of the entered content stays where the TextBox put the
        // caret.
        if( effectiveEntryInMask < base.SelectionStart )
        {
          int effectiveEntryIndexInMask = effectiveEntryInMask;

          while( ( entryIndexInMask < cleanMask.Length )
            && ( ( Array.IndexOf( this.MaskChars, cleanMask[ entryIndexInMask ] ) == -1 )
            || ( ( Array.IndexOf( this.MaskChars, cleanMask[ entryIndexInMask ] ) != -1 )
            && ( this.MaskCharIsLiteralAt( entryIndexInMask ) ) ) ) )
          {
            if( ( cleanMask[ entryIndexInMask ] != '\\' )
              || ( ( cleanMask[ entryIndexInMask] == '\\' ) && this.MaskCharIsLiteralAt( entryIndexInMask ) ) )
            {
              ++effectiveEntryIndexInMask;
            }

            entryIndexInMask++;

            if( ( effectiveEntryIndexInMask == base.SelectionStart ) )
              break;
          }

          if( effectiveEntryIndexInMask <= base.SelectionStart )
          {
            base.SelectionStart = effectiveEntryIndexInMask;
          }
          else
            base.SelectionStart = effectiveEntryInMask;
        }

        // Recorded so OnMouseUp can recognise a leftward drag.
        m_previousCursorPos = base.SelectionStart;
      }
    }

    /// <summary>
    /// If a selection now starts left of the mouse-down position, it was dragged leftward, so the
    /// caret is at its start and the selection is marked reversed. With nothing selected the mark
    /// is cleared.
    /// </summary>
    protected override void OnMouseUp( MouseEventArgs e )
    {
      base.OnMouseUp( e );

      string mask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );
      if( mask.Trim() != String.Empty )
      {
        if( this.SelectionLength > 0 )
        {
          if( this.m_previousCursorPos > base.SelectionStart )
          {
            m_reverseSelection = true;
          }
        }
        else
          m_reverseSelection = false;
      }
    }

    /// <summary>
    /// Raises the ValidationError event.
    /// </summary>
    /// <param name="e">An EventArgs containing the event data.</param>
    protected virtual void OnValidationError(EventArgs e)
    {
      if (this.ValidationError != null)
        this.ValidationError(this, e);
    }

    
    /// <summary>
    /// Before focus leaves, RawText must fit the mask. MergeWithValidation throws on a character
    /// invalid for its slot or on too many characters. Any exception cancels the validation,
    /// selects all text when SelectOnFocus is on and raises ValidationError. The merged string
    /// itself is discarded.
    /// </summary>
    protected override void OnValidating(CancelEventArgs e)
    {
      base.OnValidating(e);

      if (!e.Cancel)
      {
        try
        {
          this.MergeWithValidation();
        }
        catch
        {
          e.Cancel = true;
          if (this.SelectOnFocus)
            this.SelectAll();
          OnValidationError(EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// With SelectOnFocus, everything is selected. Otherwise the caret goes to the first empty
    /// input slot: the first loop passes the Text positions used by RawText, and the second skips
    /// the literals after them. Mask '99-99' with RawText '12' gives caret 3, after the '-'. With a
    /// blank clean mask, the selection is only cleared.
    /// </summary>
    private void DoSelectOnFocus()
    {
      if( m_selectOnFocus )
      {
        base.SelectAll();
        return;
      }

      this.SelectionLength = 0;
			string cleanMask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );
      if( cleanMask.Trim() != string.Empty )
      {
        int entryIndexInText = 0;
        int entryIndexInMask = 0;
        int effectiveEntryInMask = 0;

        // entryIndexInText is number of characters of Input in the new text box.
        while( entryIndexInText < RawText.Length )
        {
          if( entryIndexInMask < cleanMask.Length )
          {
            // is it an input mask character ?
            if( ( Array.IndexOf( this.MaskChars, cleanMask[ entryIndexInMask ] ) != -1 )
              && ( !this.MaskCharIsLiteralAt( entryIndexInMask ) ) )
            {
              entryIndexInText++;
            }

            if( ( cleanMask[ entryIndexInMask ] != '\\' )
              || ( ( cleanMask[ entryIndexInMask] == '\\' ) && this.MaskCharIsLiteralAt( entryIndexInMask ) ) )
            {
              ++effectiveEntryInMask;
            }
            entryIndexInMask++;
          }
          else
          {
            entryIndexInText++;
            effectiveEntryInMask++;
          }
        }

        while( ( entryIndexInMask < cleanMask.Length )
               && ( ( Array.IndexOf( this.MaskChars, cleanMask[ entryIndexInMask ] ) == -1 )
               || ( this.MaskCharIsLiteralAt( entryIndexInMask ) ) ) )
        {
          if( ( cleanMask[ entryIndexInMask ] != '\\' )
            || ( ( cleanMask[ entryIndexInMask] == '\\' ) && this.MaskCharIsLiteralAt( entryIndexInMask ) ) )
          {
            ++effectiveEntryInMask;
          }
          entryIndexInMask++;
        }
        
        base.SelectionStart = effectiveEntryInMask;

        this.SelectionLength = 0;
      }
    }

    /// <summary>
    /// Re-merges RawText under the current mask, throwing GridException if it does not fit, and
    /// stores the result in Text without parsing it back. Only the Mask setter calls it, and that
    /// setter resets m_validateText if this throws.
    /// </summary>
    private void SetText()
    {
      m_validateText = false;
      this.Text = this.MergeWithValidation();
      m_validateText = true;
    }

    /// <summary>
    /// Parses a formatted string against the mask. Each input slot must hold a character
    /// IsCharValid accepts, which is copied to both results; each literal must match exactly and is
    /// copied to the formatted result only. Escape backslashes consume no text, leftover text
    /// throws ArgumentException, and leftover mask is filled with spaces and literals. Mask '99-99'
    /// with text '12-3' gives RawText '123' and Text '12-3 '.
    /// </summary>
    private string ValidateText( string text )
    {
      string cleanMask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );
      if( cleanMask.Trim() != String.Empty )
      {
        string newText = String.Empty;
        string newRawText = String.Empty;

        // entryIndexInText is number of characters of Input in the new text box.
        int entryIndexInMask = 0;
        int entryIndexInText = 0;
        for( ; ( entryIndexInMask < cleanMask.Length ) && ( entryIndexInText < text.Length ); entryIndexInMask++ )
        {
          // does it matches the mask that we want to apply
          if( ( cleanMask[ entryIndexInMask ] != '\\' )
            || ( ( cleanMask[ entryIndexInMask] == '\\' ) && this.MaskCharIsLiteralAt( entryIndexInMask ) ) )
          {
            if( ( Array.IndexOf( this.MaskChars, cleanMask[ entryIndexInMask ] ) != -1 ) 
                && ( this.MaskCharIsLiteralAt( entryIndexInMask ) == false ) )
            {							
              if( this.IsCharValid( cleanMask[ entryIndexInMask ], text[ entryIndexInText ] ) )
              {
                newText += text[ entryIndexInText ].ToString();
                newRawText += text[ entryIndexInText ].ToString();
              }
              else
                throw new ArgumentException( "The mask cannot be applied to the specified text.", "text" );
            }
            else
            {
              if( cleanMask[ entryIndexInMask] == text[ entryIndexInText ] )
                newText += text[ entryIndexInText ].ToString();
              else
                throw new ArgumentException( "The mask cannot be applied to the specified text.", "text" );
            }
            ++entryIndexInText;
          }
        }

        if( entryIndexInText < text.Length )
          throw new ArgumentException( "The mask cannot be applied to the specified text.", "text" );

        // fill the rest of the mask with blanks and literals
        while( entryIndexInMask < cleanMask.Length )
        {
          if( ( Array.IndexOf( this.MaskChars, cleanMask[ entryIndexInMask ] ) != -1 ) 
              && ( this.MaskCharIsLiteralAt( entryIndexInMask ) == false ) )
          {
            newText += " ";
          }
          else if( ( cleanMask[ entryIndexInMask ] != '\\' )
                   || ( ( cleanMask[ entryIndexInMask ] == '\\')
                   && this.MaskCharIsLiteralAt( entryIndexInMask ) ) )
          {
            newText += cleanMask[ entryIndexInMask ].ToString();
          }

          entryIndexInMask++;
        }

        // Casing from the prefix is applied to both results, so the stored raw text matches what
        // is shown.
        if( this.m_casedMask )
        {
          if( this.Mask.StartsWith( ">" ) )
          {
            newRawText = newRawText.ToUpper( CultureInfo.CurrentCulture );
            newText = newText.ToUpper( CultureInfo.CurrentCulture );
          }
          else
          {
            newRawText = newRawText.ToLower( CultureInfo.CurrentCulture );
            newText = newText.ToLower( CultureInfo.CurrentCulture );
          }
        }

        // Assigning RawText here enters the Text setter with validation off, so the call does not
        // recurse.
        this.RawText = newRawText;
        return newText;
      }
      else
      {

				// Blank clean mask: the text only gets the prefix casing and becomes RawText
				// unchanged.
				if( m_casedMask )
				{
					if( this.Mask.StartsWith( ">" ) )
						text = text.ToUpper( CultureInfo.CurrentCulture );
					else
						text = text.ToLower( CultureInfo.CurrentCulture );
				}

        this.RawText = text;
        return text; // there are no mask to apply
      }
    }

    /// <summary>
    /// Filters the insertLength characters at rawIndex against the mask from entryIndexInMask. A
    /// character at an input slot is kept, and a character equal to the literal at its position is
    /// dropped. Escape backslashes and mismatched literals are stepped over without using up a
    /// character, and past the mask's end characters are kept. Slot rules are enforced later by
    /// MergeWithValidation, as in OnValidating. Mask '99-99' with '12-34' pasted at 0 gives '1234'.
    /// </summary>
    private string ValidateRawPaste( string rawText, int rawIndex, int entryIndexInMask, int insertLength )
    {
      string cleanMask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );
      // Raw text before the paste point is kept unchanged, and the text after the inserted run is
      // appended at the end.
      string tamperedRawText = rawText.Substring( 0, rawIndex );

      while( insertLength > 0 )
      {
        // does it matches the mask that we want to apply
        if( entryIndexInMask < cleanMask.Length )
        {
          if( ( Array.IndexOf( this.MaskChars, cleanMask[ entryIndexInMask ] ) != -1 ) 
              && ( this.MaskCharIsLiteralAt( entryIndexInMask ) == false ) )
          {
            tamperedRawText += rawText[ rawIndex ].ToString();

            rawIndex++;
            insertLength--;
          }
          else if( ( cleanMask[ entryIndexInMask ] != '\\' )
                   || ( ( cleanMask[ entryIndexInMask ] == '\\')
                   && this.MaskCharIsLiteralAt( entryIndexInMask ) ) )
          {
            if( cleanMask[ entryIndexInMask ] == rawText[ rawIndex ] )
            {
              rawIndex++;
              insertLength--;
            }
          }

          entryIndexInMask++;
        }
        else
        {
          tamperedRawText += rawText[ rawIndex ].ToString();

          rawIndex++;
          insertLength--;
        }

      }

      // at the end, append the rest of the raw text
      if( rawIndex < rawText.Length )
        tamperedRawText += rawText.Substring( rawIndex );

      return tamperedRawText;
    }

    #endregion Mask property

    #region ContextMenu

    /// <summary>
    /// Installs an empty menu that is refilled on each Popup. It takes the place of the TextBox's
    /// built-in edit menu, so cut, paste and delete go through the mask.
    /// </summary>
    private void CreateContextMenu()
    {
      this.ContextMenu = new ContextMenu();
      this.ContextMenu.Popup += new EventHandler( this.ContextMenu_PopUp );
    }

    /// <summary>
    /// Rebuilds the four items on every popup, so handlers are attached only to fresh items and
    /// never pile up. Copy, Cut and Delete are disabled without a selection, and Paste is always
    /// enabled. The indexes 0 to 3 follow the Add order.
    /// </summary>
    private void ContextMenu_PopUp( object sender, EventArgs e )
    {
      MenuItem copy = new MenuItem( "Copy" );
      MenuItem cut = new MenuItem( "Cut" );
      MenuItem paste = new MenuItem( "Paste" );
      MenuItem delete = new MenuItem( "Delete" );
      this.ContextMenu.MenuItems.Clear();
      this.ContextMenu.MenuItems.Add( copy );
      this.ContextMenu.MenuItems.Add( cut );
      this.ContextMenu.MenuItems.Add( paste );
      this.ContextMenu.MenuItems.Add( delete );

      if ( this.SelectionLength == 0 )
      {
        this.ContextMenu.MenuItems[ 0 ].Enabled = false;		// copy option
        this.ContextMenu.MenuItems[ 1 ].Enabled = false;		// cut option
        this.ContextMenu.MenuItems[ 3 ].Enabled = false;		// delete option
      }

      this.ContextMenu.MenuItems[ 0 ].Click += new EventHandler( this.MenuItemCopy_Click );
      this.ContextMenu.MenuItems[ 1 ].Click += new EventHandler( this.MenuItemCut_Click );
      this.ContextMenu.MenuItems[ 2 ].Click += new EventHandler( this.MenuItemPaste_Click );
      this.ContextMenu.MenuItems[ 3 ].Click += new EventHandler( this.MenuItemDelete_Click );
    }

    private void MenuItemCopy_Click( object sender, EventArgs e )
    {
      // Copies the formatted selection, literals included, through the TextBox.
      base.Copy();
    }

    private void MenuItemCut_Click( object sender, EventArgs e )
    {
      this.Cut();
    }

    private void MenuItemPaste_Click( object sender, EventArgs e )
    {
      this.Paste();
    }

    private void MenuItemDelete_Click( object sender, EventArgs e )
    {
      // Removes the selection's input characters through the mask, as the Delete key does.
      this.ModifyTextOnDelete( base.SelectionStart, this.SelectionLength );
    }

    #endregion ContextMenu

    #region Misc. Operations
    /// <summary>
    /// Returns the active end of the selection: its start when reversed, otherwise its end. With no
    /// selection, both are the caret.
    /// </summary>
    private int GetCurrentCursorPosition()
    {
      if( m_reverseSelection )
        return base.SelectionStart;
      
      return base.SelectionStart + this.SelectionLength;
    }

    /// <summary>
    /// Returns true only when text is still selected and the selection was already marked reversed,
    /// so the flag drops once the selection collapses.
    /// </summary>
    private bool UpdateReverseSelection()
    {
      if( this.SelectionLength ==  0 )
        return false;

      if( ( this.m_previousCursorPos > this.GetCurrentCursorPosition() )
        && ( m_reverseSelection ) )
      {
        return true;
      }

      if( m_reverseSelection )
        return true;

      return false;
    }

    /// <summary>
    /// Value of the mask part of the control... e.g. ( 123 ) 456-7890
    /// </summary>
    private string Merge()
    {
      return Merge( RawText );
    }

    /// <summary>
    /// Builds the displayed string from raw text. Each input slot takes the next raw character, or
    /// a space once they run out; escaped slot characters and other literals are copied, escape
    /// backslashes are dropped, and raw characters beyond the last slot are appended. No slot rules
    /// are checked. Mask '\9-99' with raw '45' gives '9-45'; mask '99-99' with raw '123' gives
    /// '12-3 '.
    /// </summary>
    private string Merge( string rawText )
    {
      string text = String.Empty;

      string cleanMask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );
      // A blank clean mask shows the raw text unchanged.
      if( cleanMask.Trim() == String.Empty )
      {
        text = rawText;
      }
      else
      {
        int entryIndexInMask = 0;
        int entryIndexInText = 0;

        while( entryIndexInMask < cleanMask.Length )
        {
          if(Array.IndexOf(MaskChars, cleanMask[entryIndexInMask]) != -1)
          {
            if(!MaskCharIsLiteralAt(entryIndexInMask))
            {
              if(entryIndexInText < rawText.Length)
              {
                text += rawText[entryIndexInText].ToString();

                ++entryIndexInMask;
                ++entryIndexInText;
              }
              else
              {
                text += " ";
                ++entryIndexInMask;
              }
            }
            else
            {
              text += cleanMask[entryIndexInMask].ToString();
              ++entryIndexInMask;
            }
          }
          else
          {
            if( ( cleanMask[ entryIndexInMask ] != '\\' )
              || ( ( cleanMask[ entryIndexInMask ] == '\\' ) && MaskCharIsLiteralAt( entryIndexInMask ) ) )
            {
              text += cleanMask[entryIndexInMask].ToString();
            }

            ++entryIndexInMask;
          }
        }

        // if there is something *after* the mask, then append that to the end up the text
        if( entryIndexInText < rawText.Length )
          text += rawText.Substring( entryIndexInText );
      }

      return text;
    }

    /// <summary>
    /// Value and validation of the mask part of the control...
    /// e.g. just like the Merge() but throw an exception if the RawText cannot be
    /// fully pasted into the mask.
    /// </summary>
    private string MergeWithValidation()
    {
      string text = String.Empty;

      string cleanMask = ( this.m_casedMask ) ? ( this.Mask.Substring(1) ) : ( this.Mask );
      if( cleanMask.Trim() == String.Empty )
      {
        text = RawText;
      }
      else
      {
        int entryIndexInMask = 0;
        int entryIndexInText = 0;

        while( entryIndexInMask < cleanMask.Length )
        {
          if( Array.IndexOf( MaskChars, cleanMask[ entryIndexInMask ] ) != -1 )
          {
            if( !MaskCharIsLiteralAt( entryIndexInMask ) )
            {
              if( entryIndexInText < this.RawText.Length )
              {
                // Unlike Merge, each raw character must pass IsCharValid for its slot; for
                // example, 'x' in a '9' slot throws.
                if( this.IsCharValid(cleanMask[entryIndexInMask], RawText[entryIndexInText]) )
                {
                  text += this.RawText[entryIndexInText].ToString();
                  ++entryIndexInMask;
                }
                else
                  throw new GridException( "The mask cannot be applied to the value of the RawText property." );

                ++entryIndexInText;
              }
              else
              {
                text += " ";
                ++entryIndexInMask;
              }
            }
            else
            {
              text += cleanMask[entryIndexInMask].ToString();
              ++entryIndexInMask;
            }
          }
          else
          {
            if( ( cleanMask[ entryIndexInMask ] != '\\' )
              || ( ( cleanMask[ entryIndexInMask ] == '\\' ) && this.MaskCharIsLiteralAt( entryIndexInMask ) ) )
            {
              text += cleanMask[entryIndexInMask].ToString();
            }

            ++entryIndexInMask;
          }
        }

        // Raw characters left over after the last slot also throw, where Merge would append them.
        if( entryIndexInText < this.RawText.Length )
          throw new GridException("The mask cannot be applied to the value of the RawText property because the length of the raw text exceeds the mask's accepted length.");
      }

      return text;
    }

    /// <summary>
    /// A mask position is literal when the character before it is a backslash that is not itself
    /// literal, and position 0 never is. The recursion resolves runs of backslashes: in a mask of
    /// two backslashes followed by '9', index 1 is a literal backslash and index 2 is an input slot
    /// again.
    /// </summary>
    private bool MaskCharIsLiteralAt( int maskIndex )
    {
      if( maskIndex <= 0 )
        return false;

      //Previous character is an escpape character
      string cleanMask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );

      if( cleanMask[ maskIndex - 1 ] != '\\' )
        return false;

      // previous char could be a literal... if so we don't want escape this element...
      if( this.MaskCharIsLiteralAt( maskIndex - 1 ) )
        return false;

      return true;
    }
    #endregion Misc. Operations

    #region Modify Text Operations

    /// <summary>
    /// Inserts a typed character in masked mode. The caret becomes a mask index, which moves to the
    /// selection's first slot or the next slot after the caret while entryIndex tracks skipped Text
    /// positions. A slot inside the raw text takes the character in place; a slot at or past the
    /// end appends it. StrictValidation rejects characters IsCharValid refuses and anything past
    /// the mask. The caret then moves to the next input slot.
    /// </summary>
    private void ModifyText( int entryIndex, int selectionLength, char charPressed )
    {
			string cleanMask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );

      int maskIndex = entryIndex;
      int numAvailablePossitions = 0;

			int i;

      for( i = 0; i < maskIndex && i < cleanMask.Length; i++)
      {
        if( cleanMask[ i ] == '\\' && !MaskCharIsLiteralAt( i ) )
          ++maskIndex;
      }

      if( ( maskIndex < cleanMask.Length ) &&  ( cleanMask[ maskIndex ] == '\\' ) && !MaskCharIsLiteralAt( maskIndex ) )
    		++maskIndex;

      // numAvailablePossitions becomes the number of raw characters the selection covers. The
      // index then advances over leading literals to the selection's first slot, and entryIndex
      // follows in Text positions.
      if( selectionLength > 0 )
      {
        int selectionLengthII = selectionLength;
        for( int index = 0; index < selectionLengthII; index++ )
        {
          if( ( maskIndex + index < cleanMask.Length )
            && ( cleanMask[ maskIndex + index ] == '\\' ) 
            && ( !MaskCharIsLiteralAt( maskIndex + index ) ) )
          {
            ++selectionLengthII;
          }
        }

        for( int index = maskIndex; index < ( maskIndex + selectionLengthII ); index++ )
        {
          if( index < cleanMask.Length )
          {
            if( ( Array.IndexOf( MaskChars, cleanMask[ index ] ) != -1 ) && ( !this.MaskCharIsLiteralAt( index ) ) )
              ++numAvailablePossitions;
          }
          else
            ++numAvailablePossitions;
        }

        int endLoopIndex = maskIndex + selectionLengthII;
        while( ( maskIndex < endLoopIndex ) && ( maskIndex < cleanMask.Length ) )
        {
          if( ( Array.IndexOf( MaskChars, cleanMask[ maskIndex ] ) != -1 ) && ( !this.MaskCharIsLiteralAt( maskIndex ) ) ) 
          {
            break;
          }

          if( ( cleanMask[ maskIndex ] != '\\' )
            || ( ( cleanMask[ maskIndex] == '\\' ) && this.MaskCharIsLiteralAt( maskIndex ) ) )
          {
            ++entryIndex;
          }

          ++maskIndex;
        }
      } // if( selectionLength > 0 )
      else
      {
        // Skips literals to the next slot. A slot exists if the mask has not ended, and without
        // StrictValidation one position past the mask is accepted as well.
        while( ( maskIndex < cleanMask.Length ) 
          && ( ( Array.IndexOf( MaskChars, cleanMask[ maskIndex ] ) == -1 ) 
          || ( ( Array.IndexOf( MaskChars, cleanMask[ maskIndex ] ) != -1 ) 
          && ( this.MaskCharIsLiteralAt( maskIndex ) ) ) ) )
        {
          if( ( cleanMask[ maskIndex ] != '\\' )
            || ( ( cleanMask[ maskIndex] == '\\' ) && this.MaskCharIsLiteralAt( maskIndex ) ) )
          {
            ++entryIndex;
          }

          ++maskIndex;
        }

        if( ( maskIndex < cleanMask.Length ) || ( !StrictValidation ) )
        {
          ++numAvailablePossitions;
        }
      }

      // Zero positions means no slot is left for the character, so the keystroke is dropped.
      if( numAvailablePossitions > 0 )
      {
        // RawText index of the target slot: the number of input slots before it, with positions
        // past the mask counting one each.
        int availableEntryIndex = 0;
        for( int index = 0; index < maskIndex; index++ )
        {
          if( index < cleanMask.Length )
          {
            if( ( Array.IndexOf( MaskChars, cleanMask[ index ] ) != -1 ) && ( !this.MaskCharIsLiteralAt( index ) ) )
              ++availableEntryIndex;
          }
          else
            ++availableEntryIndex;
        }

        // The target slot lies before the end of RawText, so the character goes in place rather
        // than being appended.
        if( availableEntryIndex < RawText.Length )
        {
          bool goodToGo = true;
          int tempMaskIndex = maskIndex;

          if( StrictValidation )
          {
            if( maskIndex >= cleanMask.Length )
              goodToGo = false;
            else if( !this.IsCharValid( cleanMask[ maskIndex ], charPressed ) )
              goodToGo = false;
          }

          if( goodToGo )
          {
            string tamperedRawText = RawText;
            // Clamped so the removal never runs past the end of RawText.
            if (numAvailablePossitions > RawText.Length - availableEntryIndex)
              numAvailablePossitions = RawText.Length - availableEntryIndex;

            // Without a selection or Overwrite nothing is removed, and later raw characters shift
            // one slot to the right.
            if( ( selectionLength > 0 ) || ( Overwrite ) )
              tamperedRawText = tamperedRawText.Remove( availableEntryIndex, numAvailablePossitions );

            if( this.m_casedMask )
            {
              if( !this.Mask.StartsWith( ">" ) )
                tamperedRawText = tamperedRawText.Insert( availableEntryIndex, charPressed.ToString().ToLower( CultureInfo.CurrentCulture ) );
              else
                tamperedRawText = tamperedRawText.Insert( availableEntryIndex, charPressed.ToString().ToUpper( CultureInfo.CurrentCulture ) );
            }
            else
              tamperedRawText = tamperedRawText.Insert( availableEntryIndex, charPressed.ToString() );

            this.RawText = tamperedRawText;

            // From the next mask index, literals are skipped and the caret goes before the
            // following input slot. At the end of the mask, the caret goes one past the typed
            // character instead.
            ++tempMaskIndex;

            // move to the next char after the mask char						
            int effectiveMaskIndex = entryIndex + 1;
            while( ( tempMaskIndex < cleanMask.Length ) 
                  && ( ( Array.IndexOf( MaskChars, cleanMask[ tempMaskIndex ] ) == -1 )
                       || ( ( Array.IndexOf( MaskChars, cleanMask[ tempMaskIndex ] ) != -1 ) 
                       && ( this.MaskCharIsLiteralAt( tempMaskIndex ) ) ) ) )
            {
              if( ( cleanMask[ tempMaskIndex ] != '\\' )
                || ( ( cleanMask[ tempMaskIndex] == '\\' ) && this.MaskCharIsLiteralAt( tempMaskIndex ) ) )
              {
                ++effectiveMaskIndex;
              }

              ++tempMaskIndex;
            }

            if( tempMaskIndex < cleanMask.Length )
              base.SelectionStart = effectiveMaskIndex;
            else
              base.SelectionStart = entryIndex + 1;

            this.SelectionLength = 0;

            return;
          }
        }
        else
        {
          // The slot is at or past the end of RawText. Because RawText has no gaps, the character
          // is appended after the Text position of the current content is recomputed. With mask
          // '99-99', RawText '12' and caret 2, typing '3' skips '-', is checked against slot 3,
          // makes RawText '123' and leaves the caret at 4.
          bool goodToGo = true;
          
          entryIndex = 0;
          availableEntryIndex = 0;
          maskIndex = 0;
          while( availableEntryIndex < RawText.Length )
          {
            if( maskIndex < cleanMask.Length )
            {
              if( ( Array.IndexOf( MaskChars, cleanMask[ maskIndex ] ) != -1 ) && ( !this.MaskCharIsLiteralAt( maskIndex ) ) )
                ++availableEntryIndex;

              if( ( cleanMask[ maskIndex ] != '\\' )
                || ( ( cleanMask[ maskIndex] == '\\' ) && this.MaskCharIsLiteralAt( maskIndex ) ) )
              {
                ++entryIndex;
              }
            }
            else
            {
              ++availableEntryIndex;
              ++entryIndex;
            }

            ++maskIndex;
          }

          while( ( maskIndex < cleanMask.Length )
               && ( ( Array.IndexOf( MaskChars, cleanMask[ maskIndex ] ) == -1 )
               || ( ( Array.IndexOf( MaskChars, cleanMask[ maskIndex ] ) != -1 )
               && ( this.MaskCharIsLiteralAt( maskIndex ) ) ) ) )
          {
            if( ( cleanMask[ maskIndex ] != '\\' )
              || ( ( cleanMask[ maskIndex] == '\\' ) && this.MaskCharIsLiteralAt( maskIndex ) ) )
            {
              ++entryIndex;
            }

            ++maskIndex;
          }

          if( StrictValidation )
          {
            if( maskIndex < cleanMask.Length )
            {
              // The post-increment moves maskIndex past the slot just filled, so the caret search
              // starts after it.
              if( this.IsCharValid( cleanMask[ maskIndex++], charPressed ) )
              {
                if( this.m_casedMask )
                {
                  this.RawText += ( this.Mask.StartsWith( ">" ) ) ? ( charPressed.ToString().ToUpper( CultureInfo.CurrentCulture ) ) : ( charPressed.ToString().ToLower( CultureInfo.CurrentCulture ) );
                }
                else
                  this.RawText += charPressed.ToString();
              }
              else
                goodToGo = false;
            }
            else
              goodToGo = false;
          }
          else
          {
            if( this.m_casedMask )
            {
              this.RawText += ( this.Mask.StartsWith( ">" ) ) ? ( charPressed.ToString().ToUpper( CultureInfo.CurrentCulture ) ) : ( charPressed.ToString().ToLower( CultureInfo.CurrentCulture ) );
            }
            else
              this.RawText += charPressed.ToString();
          }

          if( goodToGo )
          {
            // move to the next char after the mask char						
            int effectiveMaskIndex = entryIndex + 1;
            while( ( maskIndex < cleanMask.Length )
                 && ( ( Array.IndexOf( MaskChars, cleanMask[ maskIndex ] ) == -1 )
                 || ( ( Array.IndexOf( MaskChars, cleanMask[ maskIndex ] ) != -1 )
                 && ( this.MaskCharIsLiteralAt( maskIndex ) ) ) ) )
            {
              if( ( cleanMask[ maskIndex ] != '\\' )
                || ( ( cleanMask[ maskIndex] == '\\' ) && this.MaskCharIsLiteralAt( maskIndex ) ) )
              {
                ++effectiveMaskIndex;
              }

              ++maskIndex;
            }

            if( maskIndex < cleanMask.Length )
              base.SelectionStart = effectiveMaskIndex;
            else
              base.SelectionStart = entryIndex + 1;
          }
        }
      }
    }

    /// <summary>
    /// Removes raw characters for the Delete key: the selection's input characters, or with no
    /// selection the first input slot at or after the caret. Later raw characters move left into
    /// the freed slots, and the caret stays at deleteIndex. With mask '99-99', RawText '1234' and
    /// caret 2, Delete skips '-' and removes '3', giving RawText '124' and Text '12-4 '.
    /// </summary>
    private void ModifyTextOnDelete( int deleteIndex, int selectionLength )
    {
			string cleanMask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );

      int maskIndex = deleteIndex;
      int numAvailablePossitions = 0;

			int i;
      for( i = 0; i < maskIndex && i < cleanMask.Length; i++)
      {
        if( cleanMask[ i ] == '\\' && !MaskCharIsLiteralAt( i ) )
          ++maskIndex;
      }

      if( ( maskIndex < cleanMask.Length ) && ( cleanMask[ maskIndex ] == '\\' ) && !MaskCharIsLiteralAt( maskIndex ) )
        ++maskIndex;
      
      if( selectionLength > 0 )
      {
        int selectionLengthII = selectionLength;
        for( int i2 = 0; i2 < selectionLengthII; i2++ )
        {
          if( ( maskIndex + i2 < cleanMask.Length )
            && ( cleanMask[ maskIndex + i2 ] == '\\' )
            && ( !MaskCharIsLiteralAt( maskIndex + i2 ) ) )
          {
            ++selectionLengthII;
          }
        }
        for( int index = maskIndex; index < ( maskIndex + selectionLengthII ); index++ )
        {
          if( index < cleanMask.Length )
          {
            if( ( Array.IndexOf( MaskChars, cleanMask[ index ] ) != -1 ) && ( !this.MaskCharIsLiteralAt( index ) ) )
              ++numAvailablePossitions;
          }
          else
            ++numAvailablePossitions;
        }
      }
      else
      {
        // If no slot follows, maskIndex stops at the mask length, and the removal targets the
        // first raw character after all slots, if there is one.
        while( ( maskIndex < cleanMask.Length )
          && ( ( Array.IndexOf( MaskChars, cleanMask[ maskIndex ] ) == -1 )
            || ( ( Array.IndexOf( MaskChars, cleanMask[ maskIndex ] ) != -1 )
            && ( this.MaskCharIsLiteralAt( maskIndex ) ) ) ) )
        {
          ++maskIndex;
        }

        ++numAvailablePossitions;
      }

      int availableEntryIndex = 0;
      for( int index = 0; index < maskIndex; index++ )
      {
        if( index < cleanMask.Length )
        {
          if( ( Array.IndexOf( MaskChars, cleanMask[ index ] ) != -1 ) && ( !this.MaskCharIsLiteralAt( index ) ) )
            ++availableEntryIndex;
        }
        else
          ++availableEntryIndex;
      }


      // Nothing is removed when the target is at or past the end of RawText, for example Delete on
      // an empty slot.
      if( availableEntryIndex < RawText.Length )
      {
        if (numAvailablePossitions > RawText.Length - availableEntryIndex)
          numAvailablePossitions = RawText.Length - availableEntryIndex;

        this.RawText = RawText.Remove( availableEntryIndex, numAvailablePossitions );
      }

      base.SelectionStart = deleteIndex;

      return;
    }

    /// <summary>
    /// Removes raw characters for Backspace: the selection's input characters, or with no selection
    /// the nearest input slot before the caret. The caret then moves left of any literals in front
    /// of the removed slot. With mask '99-99', RawText '123' (Text '12-3 ') and caret 4, slot 3 is
    /// removed, giving '12', and the caret steps back over '-' to 2.
    /// </summary>
    private void ModifyTextOnBackSpace( int backSpaceIndex, int selectionLength )
    {
			string cleanMask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );
      // Tracks the Text position, while maskIndex moves through the mask string, which also holds
      // escape backslashes.
      int effectiveMaskIndex = backSpaceIndex;

      int maskIndex = backSpaceIndex;
      int numAvailablePossitions = 0;

			int i;
      for( i = 0; i < maskIndex && i < cleanMask.Length; i++)
      {
        if( cleanMask[ i ] == '\\' && !MaskCharIsLiteralAt( i ) )
          ++maskIndex;
      }

      if( selectionLength > 0 )
      {
        int selectionLengthII = selectionLength;
        for( int i3 = 0; i3 < selectionLengthII; i3++ )
        {
          if( ( maskIndex + i3 < cleanMask.Length )
            && ( cleanMask[ maskIndex + i3 ] == '\\' )
            && ( !MaskCharIsLiteralAt( maskIndex + i3 ) ) )
          {
            ++selectionLengthII;
          }
        }
        for( int index = maskIndex; index < ( maskIndex + selectionLengthII ); index++ )
        {
          if( index < cleanMask.Length )
          {
            if( ( Array.IndexOf( MaskChars, cleanMask[ index ] ) != -1 ) && ( !this.MaskCharIsLiteralAt( index ) ) )
              ++numAvailablePossitions;
          }
          else
            ++numAvailablePossitions;
        }	
      }
      else
      {
        // Looks at the character left of the caret. If it is a literal, the walk keeps moving left
        // to the previous input slot, lowering the Text position for each displayed character.
        --maskIndex;

        // count the effectiveMaskIndex (after we skip the unwanted guys)
        --effectiveMaskIndex;

        if( maskIndex < cleanMask.Length )
        {
          //Start at the position of backSpaceIndex to the left
          for( ; ( maskIndex >= 0 ) 
               && ( ( Array.IndexOf( MaskChars, cleanMask[ maskIndex ] ) == -1 )
               || ( ( Array.IndexOf( MaskChars, cleanMask[ maskIndex ] ) != -1 )
               && ( this.MaskCharIsLiteralAt( maskIndex ) ) ) ); maskIndex-- )
          {
            if( ( cleanMask[ maskIndex ] != '\\' )
              || ( ( cleanMask[ maskIndex] == '\\' ) && this.MaskCharIsLiteralAt( maskIndex ) ) )
            {
              --effectiveMaskIndex;
            }
          }
        }
				
        ++numAvailablePossitions;
      }

      // maskIndex is -1 when only literals lie before the caret, and then nothing is removed.
      if( maskIndex >= 0 )
      {
        int availableEntryIndex = 0;
        for( int index = 0; index < maskIndex; index++ )
        {
          if( index < cleanMask.Length )
          {
            if( ( Array.IndexOf( MaskChars, cleanMask[ index ] ) != -1 ) && ( !this.MaskCharIsLiteralAt( index ) ) )
              ++availableEntryIndex;
          }
          else
            ++availableEntryIndex;
        }

        // Backspace on an empty slot changes nothing, not even the caret. Otherwise the caret
        // starts at the removed slot's Text position and moves left over the literals before it.
        // If only literals precede the slot, the caret stays at the removed slot.
        if( availableEntryIndex < RawText.Length )
        {
          int tempMaskIndex = maskIndex;

          if (numAvailablePossitions > RawText.Length - availableEntryIndex)
            numAvailablePossitions = RawText.Length - availableEntryIndex;

          this.RawText = this.RawText.Remove( availableEntryIndex, numAvailablePossitions );

          int tempEffectiveMaskIndex = effectiveMaskIndex;

          --tempMaskIndex;
          if( tempMaskIndex < cleanMask.Length )
          {
            for( ; tempMaskIndex >= 0 
                 && ( Array.IndexOf( MaskChars, cleanMask[ tempMaskIndex ] ) == -1
                 || ( Array.IndexOf( MaskChars, cleanMask[ tempMaskIndex ] ) != -1
                 && this.MaskCharIsLiteralAt( tempMaskIndex ) ) ); tempMaskIndex-- )
            {
              if( ( cleanMask[ tempMaskIndex ] != '\\' )
                || ( ( cleanMask[ tempMaskIndex] == '\\' ) && this.MaskCharIsLiteralAt( tempMaskIndex ) ) )
              {
                --tempEffectiveMaskIndex;
              }
            }
          }

          if( tempMaskIndex >= 0 )
            base.SelectionStart = tempEffectiveMaskIndex;
          else
            base.SelectionStart = effectiveMaskIndex;
        }
      }
    }

    /// <summary>
    /// Collapses the selection and moves the caret one position right from its active end, but not
    /// into the empty part of the mask. The loop counts slots up to the position right of the
    /// caret; if that passes RawText, the caret is clamped to the end of the entered content. With
    /// mask '99-99', RawText '1' and caret 1, the caret stays at 1; with RawText '12', it moves to
    /// 2.
    /// </summary>
    private void MoveCursorToRight( int selectionStart, int selectionLength )
    {
			string cleanMask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );
      this.SelectionLength = 0;

      int numAvailablePossitions = 0;
      // Uses the parameters, which hold the selection as it was before SelectionLength was cleared
      // above.
      int cursorPosition = ( m_reverseSelection ) ? ( selectionStart ) : ( selectionStart + selectionLength );
      int numAvailablePositionsInMask = 0;
      for( int i = 0; i < cleanMask.Length; i++ )
      {
        if ( ( cleanMask[ i ] != '\\' )
          || ( ( cleanMask[ i] == '\\' ) && this.MaskCharIsLiteralAt( i ) ) )
        {
          ++numAvailablePositionsInMask;
        }
      }
      int totalPossitionsInMask = 0;
      int maskIndex = 0;
      int textPosition = 0;
      while( ( maskIndex < cleanMask.Length ) && ( textPosition < ( cursorPosition + 1 ) ) )
      {
        if( ( Array.IndexOf( MaskChars, cleanMask[ maskIndex ] ) != -1 ) && ( !this.MaskCharIsLiteralAt( maskIndex ) ) )
          ++numAvailablePossitions;

        if( ( cleanMask[ maskIndex ] != '\\' )
          || ( ( cleanMask[ maskIndex] == '\\' ) && this.MaskCharIsLiteralAt( maskIndex ) ) )
        {
          if( numAvailablePossitions <= RawText.Length )
            ++totalPossitionsInMask;

          ++textPosition;
        }
        ++maskIndex;
      }


      if( numAvailablePossitions <= RawText.Length )
      {
        // At the end of Text the caret does not move.
        base.SelectionStart = ( cursorPosition < this.Text.Length ) ? ( cursorPosition + 1 ) : ( cursorPosition );
      }
      else
        base.SelectionStart = totalPossitionsInMask;

      return;
    }

    /// <summary>
    /// Puts the caret after the entered content, then past any following literals to the next empty
    /// slot. If no slot remains, the caret stays right after the last raw character; if RawText
    /// runs beyond the mask, it goes to the end of Text. With mask '99-99', RawText '12' gives 3
    /// and RawText '1234' gives 5.
    /// </summary>
    private void MoveCursorToEnd( int cursorPosition )
    {
			string cleanMask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );
       this.SelectionLength = 0;

      int totalPossitionsInMask = 0;
			int i;
      for( i = 0; i < cleanMask.Length; i++ )
      {
        if ( ( cleanMask[ i ] != '\\' )
          || ( ( cleanMask[ i] == '\\' ) && this.MaskCharIsLiteralAt( i ) ) )
        {
          ++totalPossitionsInMask;
        }
      }

      int rawIndex = 0;
      int maskIndex = 0;
      int possitions = 0;
      while( ( rawIndex < RawText.Length ) && ( possitions < totalPossitionsInMask ) )
      {
        if( ( Array.IndexOf( MaskChars, cleanMask[ maskIndex ] ) != -1 ) && ( !this.MaskCharIsLiteralAt( maskIndex ) ) )
          ++rawIndex;

        if( ( cleanMask[ maskIndex ] != '\\' )
          || ( ( cleanMask[ maskIndex] == '\\' ) && this.MaskCharIsLiteralAt( maskIndex ) ) )
        {
          ++possitions;
        }
        ++maskIndex;
      }

      if( rawIndex < RawText.Length )
      {
        base.SelectionStart = this.Text.Length;
      }
      else
      {
        int storeIndex = possitions;
        while( ( possitions < totalPossitionsInMask )
          && ( ( Array.IndexOf( MaskChars, cleanMask[ maskIndex ] ) == -1 )
          || ( this.MaskCharIsLiteralAt( maskIndex ) ) ) )
        {
          if( ( cleanMask[ maskIndex ] != '\\' )
            || ( ( cleanMask[ maskIndex] == '\\' ) && this.MaskCharIsLiteralAt( maskIndex ) ) )
          {
            ++possitions;
          }
          ++maskIndex;
        }

        if( possitions < totalPossitionsInMask )
          base.SelectionStart = possitions;
        else
          base.SelectionStart = storeIndex;
      }
    }

    /// <summary>
    /// Collapses the selection from its active end. A reversed selection puts the caret one left of
    /// its start; otherwise the caret goes one left of the end, or to the end of the content if the
    /// selection end lies beyond it. At position 0 only the selection is cleared. With mask
    /// '99-99', RawText '1' and Text positions 0 to 4 selected, the caret ends at 1.
    /// </summary>
    private void MoveCursorToLeft( int selectionStart, int selectionLength )
    {
			string cleanMask = ( this.m_casedMask ) ? ( this.Mask.Substring( 1 ) ) : ( this.Mask );
      this.SelectionLength = 0;

      int cursorPosition = ( m_reverseSelection ) ? ( selectionStart ) : ( selectionStart + selectionLength );
      if( cursorPosition == 0 )
        return;

      int numAvailablePositionsInMask = 0;
      for( int i = 0; i < cleanMask.Length; i++ )
      {
        if ( ( cleanMask[ i ] != '\\' )
          || ( ( cleanMask[ i] == '\\' ) && this.MaskCharIsLiteralAt( i ) ) )
        {
          ++numAvailablePositionsInMask;
        }
      }

      int totalPossitionsInMask = 0;
      int numAvailablePossitions = 0;
      int maskIndex = 0;
      while( ( numAvailablePossitions < RawText.Length )
        && ( totalPossitionsInMask < cursorPosition ) )
      {
        if( maskIndex < cleanMask.Length )
        {
          if( ( Array.IndexOf( MaskChars, cleanMask[ maskIndex ] ) != -1 ) && ( !this.MaskCharIsLiteralAt( maskIndex ) ) )
            ++numAvailablePossitions;

          if( ( cleanMask[ maskIndex ] != '\\' )
            || ( ( cleanMask[ maskIndex] == '\\' ) && this.MaskCharIsLiteralAt( maskIndex ) ) )
          {
            ++totalPossitionsInMask;
          }
          maskIndex++;
        }
        else
        {
          ++numAvailablePossitions;
          ++totalPossitionsInMask;
        }
      }

      if( m_reverseSelection )
      {
        base.SelectionStart = cursorPosition - 1;
      }
      else
      {
        if( totalPossitionsInMask >= cursorPosition )
          base.SelectionStart = cursorPosition - 1;
        else
          base.SelectionStart = totalPossitionsInMask;
      }

      return;
    }

    #endregion Modify Text Operations

    #region ICellEditor Members

    /// <summary>
    /// InternalIsInputKey and InternalIsInputChar expose the protected TextBox members to the
    /// nested editor, which calls them after its own arrow-key checks.
    /// </summary>
    internal bool InternalIsInputKey( Keys keyData )
    {
      return IsInputKey( keyData );
    }

    internal bool InternalIsInputChar( char charCode )
    {
      return IsInputChar( charCode );
    }

    /// <summary>
    /// Gives internal callers the adapter itself; the explicit ICellEditor members below forward to
    /// the same object.
    /// </summary>
    internal ICellEditor CellEditor
    {
      get
      {
        return m_cellEditor;
      }
    }

    /// <summary>
    /// Each explicit ICellEditor member forwards to m_cellEditor, so the null/DBNull memory and the
    /// style flags live in one place.
    /// </summary>
    void ICellEditor.SetControlValue( object value, IFormatProvider customFormatProvider )
    {
      m_cellEditor.SetControlValue( value, customFormatProvider );
    }

    object ICellEditor.GetControlValue()
    {
      return m_cellEditor.GetControlValue();
    }

    void ICellEditor.ActivateControl( Cell cell )
    {
      m_cellEditor.ActivateControl( cell );
    }

    bool ICellEditor.IsActivationKey( Keys keyData )
    {
      return m_cellEditor.IsActivationKey( keyData );
    }

    bool ICellEditor.IsActivationChar( char charCode )
    {
      return m_cellEditor.IsActivationChar( charCode );
    }

    bool ICellEditor.IsInputKey( Keys keyData )
    {
      return m_cellEditor.IsInputKey( keyData );
    }

    bool ICellEditor.IsInputChar( char charCode )
    {
      return m_cellEditor.IsInputChar( charCode );
    }

    Control ICellEditor.Control
    {
      get
      {
        return m_cellEditor.Control;
      }
    }

    bool ICellEditor.InPlace
    {
      get
      {
        return m_cellEditor.InPlace;
      }
    }

    bool ICellEditor.HandleActivationClick
    {
      get
      {
        return m_cellEditor.HandleActivationClick;
      }
    }

    int ICellEditor.GetFittedWidth()
    {
      return m_cellEditor.GetFittedWidth();
    }

    int ICellEditor.GetFittedHeight( AutoHeightMode mode )
    {
      return m_cellEditor.GetFittedHeight( mode );
    }

    #endregion

    #region ICellEditorPositioning Members

    /// <summary>
    /// Only a borderless box is adjusted; for example, a 100 by 20 cell at (0, 0) becomes a 93 by
    /// 18 editor at (3, 1).
    /// </summary>
    void ICellEditorPositioning.CalculateEditorBounds( Cell cell, ref Rectangle bounds )
    {
      if( BorderStyle == BorderStyle.None )
      {
        // This control seems to need a few pixels to generate it's border.  These
        // values are magic numbers I arrived at experimentally.

        ++bounds.Y;
        bounds.Height -= 2;
        bounds.X += 3;
        bounds.Width -= 7;
      }
    }


    #endregion

    #region ICellViewer Members

    /// <summary>
    /// Paints the cell value as it would look in the box: merged with the mask and hidden by
    /// PasswordChar. It is drawn in the style's fore color and font with the cell's string format,
    /// inset one pixel on each side, and the method always returns true.
    /// </summary>
    bool ICellViewer.PaintCellValue( GridPaintEventArgs e, Cell cell )
    {
      string sText = this.GetDisplayedText( cell.Value );

      StatelessVisualGridElementStyle s = e.DisplayVisualStyle;

      using( Brush brush = new SolidBrush( s.ForeColor ) )
      {
        using( StringFormat sf = cell.GetStringFormat( s.HorizontalAlignment,
          s.VerticalAlignment,
          s.WordWrap,
          s.ClipPartialLine,
          s.Trimming ) )
        {
          Rectangle paintingRectangle = e.DisplayRectangle;
          paintingRectangle.Inflate( -1, -1 );
          e.Graphics.DrawString( sText, s.Font, brush, paintingRectangle, sf );
        }
      }

      return true;
    }

    /// <summary>
    /// Measures the displayed text on one line with the cell's style and format, then adds 2
    /// pixels; without a grid the result is 2. The Graphics from the paint manager is released in
    /// finally even if measuring throws.
    /// </summary>
    int ICellViewer.GetFittedWidth( Cell cell )
    {
      // In case this editor loses the focus while getting referenced, we will
      // simulate the text's content.
      string sText = this.GetDisplayedText( cell.Value );

      int fittedWidth = 0;

      GridControl grid = cell.GridControl;
      if( grid != null )
      {
        Graphics gr = grid.PaintManager.GetGraphics();

        try
        {
          StatelessVisualGridElementStyle s = cell.GetMergedDisplayVisualStyle();

          using( StringFormat sf = cell.GetStringFormat( s.HorizontalAlignment,
                                                         s.VerticalAlignment,
                                                         s.WordWrap,
                                                         s.ClipPartialLine,
                                                         s.Trimming ) )
          {
            fittedWidth = Size.Ceiling( gr.MeasureString( sText,
                                                        s.Font,
                                                        PointF.Empty,
                                                        sf ) ).Width;
          }
        }
        finally
        {
          grid.PaintManager.ReleaseGraphics();
        }
      }

      return fittedWidth + 2;
    }

    /// <summary>
    /// For AllContent, non-empty text is measured wrapped to the column width less the cell's left
    /// and right borders and 2 pixels, then 2 is added. For example, a 100-pixel column with
    /// 1-pixel borders wraps at 96. Empty text, or a missing grid or column, falls back to Minimum.
    /// Other modes return one line of the cell font's height, rounded up, plus 2.
    /// </summary>
    int ICellViewer.GetFittedHeight( Cell cell, AutoHeightMode mode )
    {
      int fittedHeight = 0;

      if( mode == AutoHeightMode.AllContent )
      {
        // In case this editor loses the focus while getting referenced, we will
        // simulate the text's content.
        string sText = this.GetDisplayedText( cell.Value );
        GridControl grid = cell.GridControl;
        Column column = cell.ParentColumn;

        // Expects at least one line of text even if empty.
        if( ( sText.Length != 0 ) && ( grid != null ) && ( column != null ) )
        {
          Graphics gr = grid.PaintManager.GetGraphics();

          try
          {
            StatelessVisualGridElementStyle s = cell.GetMergedDisplayVisualStyle();

            using( StringFormat sf = cell.GetStringFormat( s.HorizontalAlignment,
                                                           s.VerticalAlignment,
                                                           s.WordWrap,
                                                           s.ClipPartialLine,
                                                           s.Trimming ) )
            {
              Borders borders = cell.Borders;
              int width = column.Width - borders.Left - borders.Right - 2;
              fittedHeight = Size.Ceiling( gr.MeasureString( sText,
                                                           s.Font,
                                                           new SizeF( width, -1 ),
                                                           sf ) ).Height;
            }
          }
          finally
          {
            grid.PaintManager.ReleaseGraphics();
          }

          return fittedHeight + 2;
        }

        return ( ( ICellViewer )this ).GetFittedHeight( cell, AutoHeightMode.Minimum );
      }

      using( Graphics gr = cell.GridControl.CreateGraphics() )
      {
        fittedHeight = ( int )Math.Ceiling( cell.Font.GetHeight( gr ) );
      }

      return fittedHeight + 2;
    }
		#endregion

		#region PasswordMode support

		/// <summary>
		/// Formats a cell value as the box would show it. null becomes an empty string, and the
		/// value's ToString is merged with the current mask, so an empty value shows the literals
		/// with blank slots. A non-zero PasswordChar replaces every character, literals included.
		/// With mask '99-99', value 123 gives '12-3 ', or '*****' with PasswordChar '*'.
		/// </summary>
		private string GetDisplayedText( object cellValue )
		{
			if( cellValue == null )
				cellValue = string.Empty;
			
			string sText = Merge( cellValue.ToString() );
      
			if( PasswordChar != 0 )
				sText = new string( PasswordChar, sText.Length );

			return sText;
		}

		#endregion
	}
}
