/*
 * A numeric text box that serves as an in-place grid cell editor. While focused it shows the bare
 * number and filters keystrokes, so only digits, one decimal separator and a leading negative sign
 * (which the sign key toggles) reach the TextBox. On losing focus it parses the text into Value
 * and shows it again using FormatSpecifier and FormatProvider. Validation checks the typed text
 * against Length, Decimals and AllowedSigns, and cancels and raises ValidationError on failure. A
 * nested editor object implements the grid's ICellEditor contract, and the control's explicit
 * interface members forward to it. Per-keystroke flags are set in OnKeyDown, read in OnKeyPress
 * and cleared in OnKeyUp, so the three handlers depend on running in that order.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace Xceed.Grid.Editors
{
  [DefaultEvent( "ValueChanged" )]
  [DefaultProperty( "Value" )]
  [ToolboxItem( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  public class GridNumericTextBox : TextBox, ICellEditor, ICellEditorPositioning
  {
    /// <summary>
    /// Holds the per-cell editing state for the grid: whether the incoming value was null or
    /// DBNull, and which appearance and format properties should follow the cell rather than the
    /// control's own settings.
    /// </summary>
    private class NumericTextBoxCellEditor : ICellEditor
    {
      public NumericTextBoxCellEditor( GridNumericTextBox gridNumericTextBox )
      {
        m_gridNumericTextBox = gridNumericTextBox;
      }

      /// <summary>
      /// Null and DBNull cannot be stored in Value, whose setter throws on null and on non-numeric
      /// types, so both are shown as 0 and remembered here for GetControlValue to restore.
      /// </summary>
      public void SetControlValue( object value, IFormatProvider customFormatProvider )
      {
        m_valueWasNull = false;
        m_valueWasDBNull = false;

        if( value == null )
        {
          m_valueWasNull = true;
          m_gridNumericTextBox.Value = 0;
        }
        else if( value == DBNull.Value )
        {
          m_valueWasDBNull = true;
          m_gridNumericTextBox.Value = 0;
        }
        else
        {
          m_gridNumericTextBox.Value = value;
        }

        if( m_gridNumericTextBox.m_selectOnFocus )
          m_gridNumericTextBox.SelectAll();
        else
          m_gridNumericTextBox.SelectionLength = 0;
      }

      /// <summary>
      /// ResolveValue runs first so that text typed but not yet committed by a focus change is
      /// parsed into Value. If the cell held DBNull and the text is empty, parsing gives 0L, whose
      /// string is "0", so DBNull is returned. An explicitly typed 0 takes the same path.
      /// </summary>
      public object GetControlValue()
      {
        m_gridNumericTextBox.ResolveValue();

        object returnValue = m_gridNumericTextBox.Value;

        if( m_valueWasNull || m_valueWasDBNull )
        {
          if( returnValue.ToString() == "0" )
          {
            if( m_valueWasDBNull )
              return DBNull.Value;
            else
              return null;
          }
        }

        return returnValue;
      }

      /// <summary>
      /// On the first activation only, each appearance or format property that ShouldSerializeValue
      /// reports as set on the control stops following the cell. Every later activation copies only
      /// the properties that still follow the cell from the merged display style and the cell.
      /// </summary>
      public void ActivateControl( Cell cell )
      {
        if( !m_ambientnessChecked )
        {
          m_ambientnessChecked = true;

          PropertyDescriptor backColorProperty = TypeDescriptor.GetProperties( m_gridNumericTextBox )[ "BackColor" ];

          if( ( backColorProperty != null ) && ( backColorProperty.ShouldSerializeValue( m_gridNumericTextBox ) ) )
            m_useCellBackColor = false;

          backColorProperty = TypeDescriptor.GetProperties( m_gridNumericTextBox )[ "ForeColor" ];

          if( ( backColorProperty != null ) && ( backColorProperty.ShouldSerializeValue( m_gridNumericTextBox ) ) )
            m_useCellForeColor = false;

          backColorProperty = TypeDescriptor.GetProperties( m_gridNumericTextBox )[ "Font" ];

          if( ( backColorProperty != null ) && ( backColorProperty.ShouldSerializeValue( m_gridNumericTextBox ) ) )
            m_useCellFont = false;

          backColorProperty = TypeDescriptor.GetProperties( m_gridNumericTextBox )[ "FormatProvider" ];

          if( ( backColorProperty != null ) && ( backColorProperty.ShouldSerializeValue( m_gridNumericTextBox ) ) )
            m_useCellFormatProvider = false;

          backColorProperty = TypeDescriptor.GetProperties( m_gridNumericTextBox )[ "FormatSpecifier" ];

          if( ( backColorProperty != null ) && ( backColorProperty.ShouldSerializeValue( m_gridNumericTextBox ) ) )
            m_useCellFormatSpecifier = false;
        }

        // When no property follows the cell, the merged display style is never fetched.
        if( ( !m_useCellBackColor ) && ( !m_useCellForeColor ) && ( !m_useCellFont ) && ( !m_useCellFormatProvider ) && ( !m_useCellFormatSpecifier ) )
          return;

        StatelessVisualGridElementStyle displayStyle = cell.GetMergedDisplayVisualStyle();

        try
        {
          if( ( m_useCellFont ) && ( displayStyle.Font != null ) )
            m_gridNumericTextBox.Font = displayStyle.Font;
        }
        catch( ArgumentException )
        {
          // Ignore exception if font was disposed.
        }

        // The FormatSpecifier setter throws ArgumentNullException, a kind of ArgumentException,
        // when the cell's specifier is null; that case is caught here and leaves the previous
        // specifier in place.
        try
        {
          if( m_useCellFormatProvider )
            m_gridNumericTextBox.FormatProvider = cell.FormatProvider;

          if( m_useCellFormatSpecifier )
            m_gridNumericTextBox.FormatSpecifier = cell.FormatSpecifier;
        }
        catch( ArgumentException )
        {
        }

        try
        {
          if( m_useCellBackColor )
          {
            Color backColor = displayStyle.BackColor;

            // A TextBox rejects a transparent back color with ArgumentException, so the same color
            // is retried with full opacity.
            try
            {
              m_gridNumericTextBox.BackColor = backColor;
            }
            catch( ArgumentException )
            {
              // Force opacity to 255
              m_gridNumericTextBox.BackColor = Color.FromArgb( 255, backColor );
            }
          }

          if( m_useCellForeColor )
          {
            Color foreColor = displayStyle.ForeColor;

            try
            {
              // Uses the same fallback as the back color: if the color is rejected, it is retried
              // with alpha forced to 255.
              m_gridNumericTextBox.ForeColor = foreColor;
            }
            catch( ArgumentException )
            {
              // Force opacity to 255
              m_gridNumericTextBox.ForeColor = Color.FromArgb( 255, foreColor );
            }
          }
        }
        catch( ArgumentException )
        {
        }
      }

      /// <summary>
      /// Only the keypad decimal and minus keys start editing by key code; digits and the culture's
      /// separator and sign start it through IsActivationChar.
      /// </summary>
      public bool IsActivationKey( Keys keyData )
      {
        if( ( keyData == Keys.Decimal ) || ( keyData == Keys.Subtract ) )
          return true;

        return false;
      }

      /// <summary>
      /// The separator and sign are compared as strings because the culture may define them as more
      /// than one character, in which case a single char never matches.
      /// </summary>
      public bool IsActivationChar( char charCode )
      {
        if( !Char.IsControl( charCode ) )
        {
          if( ( Char.IsDigit( charCode ) ) || ( charCode.ToString() == m_gridNumericTextBox.DecimalSeparator ) ||
            ( charCode.ToString() == m_gridNumericTextBox.NegativeSign ) )
            return true;
        }

        return false;
      }

      public bool IsInputKey( Keys keyData )
      {
        // Return false to make the cell edition stop
        if( ( keyData == Keys.Up ) || ( keyData == Keys.Down ) )
          return false;

        // if no selection, make sure we are not at the end of the text when pressing right
        // or the beginning when pressing left.
        if( m_gridNumericTextBox.SelectionLength == 0 )
        {
          // With the caret at the start and nothing selected, Left is given back to the grid so it
          // can move to the previous cell.
          if( ( keyData == Keys.Left ) && ( m_gridNumericTextBox.SelectionStart == 0 ) )
            return false;

          // With the caret at or past the end of the text, Right is given back to the grid in the
          // same way.
          if( ( keyData == Keys.Right ) && ( m_gridNumericTextBox.SelectionStart >= m_gridNumericTextBox.TextLength ) )
            return false;
        }

        // Any other key uses the TextBox's own IsInputKey, reached through the internal wrapper on
        // the outer control.
        return m_gridNumericTextBox.InternalIsInputKey( keyData );
      }

      public bool IsInputChar( char charCode )
      {
        return m_gridNumericTextBox.InternalIsInputChar( charCode );
      }

      public Control Control
      {
        get
        {
          return m_gridNumericTextBox;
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
      /// Neither method measures the content; both fitted sizes report -1.
      /// </summary>
      public int GetFittedWidth()
      {
        return -1;
      }

      public int GetFittedHeight( AutoHeightMode mode )
      {
        return -1;
      }

      /// <summary>
      /// Makes the property inspection in ActivateControl run once per editor instead of on every
      /// activation.
      /// </summary>
      private bool m_ambientnessChecked = false;
      private GridNumericTextBox m_gridNumericTextBox = null;
      /// <summary>
      /// Set by SetControlValue and read by GetControlValue so that an untouched zero goes back as
      /// the original null or DBNull.
      /// </summary>
      private bool m_valueWasNull = false;
      private bool m_valueWasDBNull = false;

      /// <summary>
      /// These start as true and become false only when ActivateControl finds that property
      /// explicitly set on the control.
      /// </summary>
      private bool m_useCellBackColor = true;
      private bool m_useCellForeColor = true;
      private bool m_useCellFont = true;
      private bool m_useCellFormatProvider = true;
      private bool m_useCellFormatSpecifier = true;
    }


    /// <summary>
    /// Borderless and without auto-size, so the grid's bounds decide the editor size.
    /// </summary>
    public GridNumericTextBox()
    {
      this.BorderStyle = BorderStyle.None;
      this.AutoSize = false;
      this.WordWrap = true;
      this.ScrollBars = ScrollBars.None;
      this.AcceptsReturn = false;
      this.AcceptsTab = false;
      // Created before any interface call can arrive, because every explicit ICellEditor member
      // forwards to this object.
      m_cellEditor = new NumericTextBoxCellEditor( this );

      // Max length cannot be set when the WordWrap is set to true and is MultiLine. (.NET error)
      base.MaxLength = int.MaxValue;
    }

    // Properties
    [Category( "Appearance" )]
    [DefaultValue( -1 )]
    [Description( "The maximum number of digits which can be entered after the decimal point." )]
    [RefreshProperties( RefreshProperties.Repaint )]
    public int Decimals
    {
      get
      {
        return m_decimals;
      }
      // -1 means no limit on fractional digits. Length is raised to stay at least Decimals: with
      // Length 5, setting Decimals to 8 sets Length to 8. The Length setter then finds 8 < 8
      // false, so the two setters do not keep calling each other.
      set
      {
        if( value < -1 )
          throw new ArgumentOutOfRangeException( "Decimals",
            value, "Decimals must be greater than or equal to -1." );

        if( m_decimals == value )
          return;

        m_decimals = value;

        if( ( value > this.Length ) && ( this.Length >= 0 ) )
          this.Length = value;

        this.OnDecimalsChanged( EventArgs.Empty );
      }
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the Decimals property is changed." )]
    public event EventHandler DecimalsChanged;
    protected virtual void OnDecimalsChanged( EventArgs e )
    {
      if( this.DecimalsChanged != null )
        this.DecimalsChanged( this, e );
    }

    [Category( "Appearance" )]
    [DefaultValue( -1 )]
    [Description( "The maximum number of digits that can be entered." )]
    [RefreshProperties( RefreshProperties.Repaint )]
    public int Length
    {
      get
      {
        return m_length;
      }
      // -1 means no digit limit. Decimals is lowered to stay within Length: with Decimals 4,
      // setting Length to 2 sets Decimals to 2. An unlimited Decimals of -1 is left alone.
      set
      {
        if( value < -1 )
          throw new ArgumentOutOfRangeException( "Length", value, "Length must be greater than or equal to -1." );

        if( m_length == value )
          return;

        m_length = value;

        if( ( value >= 0 ) && ( value < this.Decimals ) && ( this.Decimals >= 0 ) )
          this.Decimals = value;

        this.OnLengthChanged( EventArgs.Empty );
      }
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the Length property is changed." )]
    public event EventHandler LengthChanged;
    protected virtual void OnLengthChanged( EventArgs e )
    {
      if( this.LengthChanged != null )
        this.LengthChanged( this, e );
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public override int MaxLength
    {
      get
      {
        return base.MaxLength;
      }
      // Digit limits come from Length and Decimals, which OnValidating checks, so the base
      // MaxLength stays at int.MaxValue as set in the constructor.
      set
      {
        throw new NotSupportedException( "The MaxLength property cannot be set for the NumericTextBox control" );
      }
    }

    [Category( "Behavior" )]
    [DefaultValue( true )]
    [Description( "Indicates if the entire content of the GridNumericTextBox should be selected when it gets focus." )]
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

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the SelectOnFocus property is changed." )]
    public event EventHandler SelectOnFocusChanged;
    protected virtual void OnSelectOnFocusChanged( EventArgs e )
    {
      if( this.SelectOnFocusChanged != null )
        this.SelectOnFocusChanged( this, e );
    }

    [Category( "Behavior" )]
    [DefaultValue( Signs.Both )]
    [Description( "Indicates if the numeric value entered in the editor can be negative, positive or either." )]
    public Signs AllowedSigns
    {
      get
      {
        return m_sign;
      }
      set
      {
        if( m_sign == value )
          return;

        m_sign = value;
        this.OnAllowedSignsChanged( EventArgs.Empty );
      }
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the AllowedSigns property is changed." )]
    public event EventHandler AllowedSignsChanged;
    protected virtual void OnAllowedSignsChanged( EventArgs e )
    {
      if( this.AllowedSignsChanged != null )
        this.AllowedSignsChanged( this, e );
    }

    [Category( "Appearance" )]
    [Description( "The format that will be used to display the editor's content." )]
    [DefaultValue( "" )]
    [Localizable( true )]
    [TypeConverter( "Xceed.Grid.Design.FormatSpecifierConverter,Xceed.Grid.v4.3.Design,Version=4.3.20076.12370,Culture=neutral,PublicKeyToken=ba83ff368b7563c6" )]
    public string FormatSpecifier
    {
      get
      {
        return m_formatSpecifier;
      }
      // The text is reformatted only when not focused, because while focused it holds the bare
      // editable number that OnLostFocus later formats.
      set
      {
        if( value == null )
          throw new ArgumentNullException( "FormatSpecifier" );

        if( value == m_formatSpecifier )
          return;

        m_formatSpecifier = value;

        if( !this.Focused )
          this.Text = this.FormatDisplayedText();

        this.OnFormatSpecifierChanged( EventArgs.Empty );
      }
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the FormatSpecifier property is changed." )]
    public event EventHandler FormatSpecifierChanged;
    protected virtual void OnFormatSpecifierChanged( EventArgs e )
    {
      if( this.FormatSpecifierChanged != null )
        this.FormatSpecifierChanged( this, e );
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [DefaultValue( null )]
    public IFormatProvider FormatProvider
    {
      get
      {
        return m_formatProvider;
      }
      // Null means NumberFormatInfo.GetInstance falls back to the current culture's number format
      // in every helper that reads this.
      set
      {
        if( value == m_formatProvider )
          return;

        m_formatProvider = value;

        if( !this.Focused )
          this.Text = this.FormatDisplayedText();

        this.OnFormatProviderChanged( EventArgs.Empty );
      }
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the FormatProvider property is changed." )]
    public event EventHandler FormatProviderChanged;
    protected virtual void OnFormatProviderChanged( EventArgs e )
    {
      if( this.FormatProviderChanged != null )
        this.FormatProviderChanged( this, e );
    }

    [Category( "Appearance" )]
    [DefaultValue( 0 )]
    [Description( "The numeric value of the editor without seperators or other formatting characters." )]
    public object Value
    {
      get
      {
        return m_value;
      }
      // Only the numeric types accepted by IsNumericType are stored; any other type, or null,
      // throws before the value changes.
      set
      {
        if( value == null )
          throw new ArgumentNullException( "Value" );

        if( !this.IsNumericType( value.GetType() ) )
          throw new ArgumentOutOfRangeException( "Value", value, "Value must be a numeric value type." );

        if( m_value == value )
          return;

        m_value = value;

        // While focused, the visible raw text is refreshed to match the new value; when not
        // focused, the text is left as it is.
        if( this.Focused )
          this.SetTextToUnformatedVersion();

        this.OnValueChanged( EventArgs.Empty );
      }
    }

    [Category( "Property Changed" )]
    [Description( "Raised when the value of the Value property is changed." )]
    public event EventHandler ValueChanged;
    protected virtual void OnValueChanged( EventArgs e )
    {
      if( this.ValueChanged != null )
        this.ValueChanged( this, e );
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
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

    [DefaultValue( BorderStyle.None )]
    public BorderStyle BorderStyle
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

    [Category( "Focus" )]
    [Description( "Raised when the text entered into the editor fails the validation process." )]
    public event EventHandler ValidationError;

    //Fields
    private IFormatProvider m_formatProvider = null;
    private const BorderStyle DefaultBorderStyle = BorderStyle.None;
    /// <summary>
    /// Set in OnKeyDown, read by OnKeyPress for the same keystroke, and cleared in OnKeyUp.
    /// </summary>
    private bool m_backSpacePressed = false;
    private bool m_substractPressed = false;
    private bool m_decimalPressed = false;
    /// <summary>
    /// Track whether the current text already holds a decimal separator and a leading negative
    /// sign, so that OnKeyPress can reject a second separator and toggle the sign.
    /// </summary>
    private bool m_hasDecimalSeparator = false;
    private bool m_isNegative = false;
    private bool m_clipboardOperation = false;
    private int m_decimals = -1;
    private int m_length = -1;
    private bool m_selectOnFocus = true;
    private Signs m_sign = Signs.Both;
    private string m_formatSpecifier = string.Empty;
    private object m_value = 0;
    /// <summary>
    /// Text captured at focus loss before it is reformatted, so validation sees what was typed. It
    /// is null while focused, and then OnValidating reads Text directly.
    /// </summary>
    private string m_rawText = null;
    private NumericTextBoxCellEditor m_cellEditor = null;

    //Helpers
    private int IntegralPartLength
    {
      // Digits allowed before the separator. For example, Length 6 and Decimals 2 give 4, Decimals
      // -1 gives 6, and Length -1 gives -1, which means unlimited.
      get
      {
        if( this.Length < 0 )
          return -1;
        else if( this.Decimals < 0 )
          return this.Length;
        else
          return this.Length - this.Decimals;
      }
    }
    private string NegativeSign
    {
      get
      {
        return NumberFormatInfo.GetInstance( this.FormatProvider ).NegativeSign;
      }
    }
    /// <summary>
    /// Currency and percent specifiers use their own separators. "C2" and "c" give the currency
    /// separator, "P" gives the percent separator. "C100" is out of the 0 to 99 range, and "Cx"
    /// throws inside the parse and is caught, so both fall through to the plain number separator.
    /// </summary>
    private string DecimalSeparator
    {
      get
      {
        if( ( this.FormatSpecifier.StartsWith( "c" ) ) || ( this.FormatSpecifier.StartsWith( "C" ) ) ||
          ( this.FormatSpecifier.StartsWith( "p" ) ) || ( this.FormatSpecifier.StartsWith( "P" ) ) )
        {
          string optionalParameter = this.FormatSpecifier.Substring( 1 );
          if( optionalParameter != string.Empty )
          {
            try
            {
              int decimals = int.Parse( optionalParameter, CultureInfo.InvariantCulture );

              if( ( decimals >= 0 ) && ( decimals <= 99 ) )
              {
                if( ( this.FormatSpecifier.StartsWith( "c" ) ) ||
                  ( this.FormatSpecifier.StartsWith( "C" ) ) )
                  return NumberFormatInfo.GetInstance( this.FormatProvider ).CurrencyDecimalSeparator;
                else
                  return NumberFormatInfo.GetInstance( this.FormatProvider ).PercentDecimalSeparator;
              }
            }
            catch
            {
            }
          }
          else
          {
            if( ( this.FormatSpecifier.StartsWith( "c" ) ) ||
              ( this.FormatSpecifier.StartsWith( "C" ) ) )
              return NumberFormatInfo.GetInstance( this.FormatProvider ).CurrencyDecimalSeparator;
            else
              return NumberFormatInfo.GetInstance( this.FormatProvider ).PercentDecimalSeparator;
          }
        }

        return NumberFormatInfo.GetInstance( this.FormatProvider ).NumberDecimalSeparator;
      }
    }

    //Overrides
    protected override void OnGotFocus( EventArgs e )
    {
      // Switches to the unformatted number so the user edits digits instead of currency or percent
      // text, and clears m_rawText so validation reads the live text.
      base.OnGotFocus( e );

      this.SetTextToUnformatedVersion();
      if( m_selectOnFocus )
        this.SelectAll();
      else
        this.SelectionLength = 0;

      m_rawText = null;
    }

    /// <summary>
    /// KeyPress only sees characters, so these flags record keys whose characters are not digits.
    /// Backspace arrives as a control character and the keypad keys may not produce the culture's
    /// sign or separator. The listed Ctrl and Shift combinations produce control characters that
    /// would otherwise be swallowed.
    /// </summary>
    protected override void OnKeyDown( KeyEventArgs e )
    {
      if( ( e.KeyCode == Keys.Back ) && ( !e.Control ) )
        m_backSpacePressed = true;

      if( e.KeyCode == Keys.Subtract )
        m_substractPressed = true;

      if( e.KeyCode == Keys.Decimal )
        m_decimalPressed = true;

      if( e.Control && !e.Shift && !e.Alt )
      {
        //Ctrl + ...
        if( ( e.KeyCode == Keys.C ) || ( e.KeyCode == Keys.Insert ) ||
          ( e.KeyCode == Keys.X ) || ( e.KeyCode == Keys.V ) || ( e.KeyCode == Keys.Delete ) )
          m_clipboardOperation = true;
      }
      else if( e.Shift && !e.Control && !e.Alt )
      {
        //Shift + ...
        if( ( e.KeyCode == Keys.Delete ) || ( e.KeyCode == Keys.Insert ) )
          m_clipboardOperation = true;
      }

      base.OnKeyDown( e );
    }

    /// <summary>
    /// Starting from handled swallows every character except those that pass the test below, such
    /// as letters and spaces.
    /// </summary>
    protected override void OnKeyPress( KeyPressEventArgs e )
    {
      //Make sure the event is not passed to TextBox
      e.Handled = true;

      string negativeSign = this.NegativeSign;
      string decimalSeparator = this.DecimalSeparator;

      if( Char.IsDigit( e.KeyChar ) || ( e.KeyChar.ToString() == decimalSeparator ) ||
        ( e.KeyChar.ToString() == negativeSign ) || m_backSpacePressed || m_substractPressed || m_decimalPressed ||
        m_clipboardOperation )
      {
        //Send key to TextBox to process unless if is a negative sign or a
        //decimal separator and we already have one
        e.Handled = false;

        // The sign is always toggled at the front, wherever the caret is. With text "12" and the
        // caret at 2, the result is "-12" with the caret at 3; pressing again gives "12" with the
        // caret at 2. The character itself is never inserted.
        if( ( e.KeyChar.ToString() == negativeSign ) || m_substractPressed )
        {
          int textIndex = this.SelectionStart;
          e.Handled = true;

          if( m_isNegative )
          {
            //The sign character will be automatically inserted if needed.
            this.Text = this.Text.Remove( 0, negativeSign.Length );

            this.SelectionStart = ( textIndex > negativeSign.Length ) ?
              textIndex - negativeSign.Length : 0;
          }
          else
          {
            this.Text = this.Text.Insert( 0, negativeSign );
            this.SelectionStart = textIndex + negativeSign.Length;
          }

          m_isNegative = !m_isNegative;
        }
        else
        {
          // Keeps the caret after an existing sign so that digits cannot be typed in front of it.
          if( ( this.SelectionStart < negativeSign.Length ) && ( this.SelectionLength == 0 ) && ( m_isNegative ) )
            this.SelectionStart = negativeSign.Length;

          // A second separator is accepted only when the selection contains the existing one and
          // so replaces it. For example, with "1.5" fully selected the separator is allowed, while
          // with the caret after "1" it is swallowed.
          if( ( e.KeyChar.ToString() == decimalSeparator ) || m_decimalPressed )
          {
            if( m_hasDecimalSeparator )
            {
              e.Handled = ( Text.IndexOf( decimalSeparator, this.SelectionStart, this.SelectionLength ) != -1 ) ?
                false : true;

              // The keypad decimal key may not produce the culture's separator character, so the
              // selection is replaced with the real separator by hand and the key's own character
              // is suppressed.
              if( ( m_decimalPressed ) && ( !e.Handled ) )
              {
                int textIndex = this.SelectionStart;
                e.Handled = true;
                this.Text = this.Text.Remove( textIndex, this.SelectionLength );
                this.Text = this.Text.Insert( textIndex, decimalSeparator );
                this.SelectionStart = textIndex + decimalSeparator.Length;
              }
            }
            else
            {
              // First separator in the text. A typed separator character then passes through to
              // the TextBox, while the keypad key is converted as above.
              m_hasDecimalSeparator = true;

              if( m_decimalPressed )
              {
                int textIndex = this.SelectionStart;
                e.Handled = true;
                this.Text = this.Text.Remove( textIndex, this.SelectionLength );
                this.Text = this.Text.Insert( textIndex, decimalSeparator );
                this.SelectionStart = textIndex + decimalSeparator.Length;
              }
            }
          }
        }
      }

      base.OnKeyPress( e );
    }

    /// <summary>
    /// A deletion or paste may have removed the separator or the sign, so both flags are cleared
    /// here when the text no longer holds them. This method only ever clears them, never sets them.
    /// </summary>
    protected override void OnKeyUp( KeyEventArgs e )
    {
      if( Text.IndexOf( this.DecimalSeparator ) == -1 )
        m_hasDecimalSeparator = false;

      if( !Text.StartsWith( this.NegativeSign ) )
        m_isNegative = false;

      m_backSpacePressed = false;
      m_substractPressed = false;
      m_decimalPressed = false;
      m_clipboardOperation = false;

      base.OnKeyUp( e );
    }

    /// <summary>
    /// The order matters: the raw text is saved first, then Value is parsed from it, and only then
    /// is Text replaced by the formatted display string.
    /// </summary>
    protected override void OnLostFocus( EventArgs e )
    {
      //Backup text before converting
      //This will be used when validating to display cancel error message
      m_rawText = this.Text;

      base.OnLostFocus( e );

      this.ResolveValue();

      this.Text = this.FormatDisplayedText();
    }

    //Private methods
    private object ParseNumericText( string text )
    {
      // Text with no digits gives 0L. Text containing the separator is parsed as double, with
      // currency style for "c" and "C" specifiers; anything else is parsed as Int64. For example,
      // "-1.5" gives -1.5 and "42" gives 42L. Bad text throws to the caller.
      if( this.IsEmpty( text ) )
        return 0L;


      if( text.IndexOf( this.DecimalSeparator ) != -1 )
      {
        if( ( this.FormatSpecifier.StartsWith( "c" ) ) || ( this.FormatSpecifier.StartsWith( "C" ) ) )
          return Double.Parse( text, NumberStyles.Currency, NumberFormatInfo.GetInstance( this.FormatProvider ) );
        else
          return Double.Parse( text, NumberStyles.Float, NumberFormatInfo.GetInstance( this.FormatProvider ) );
      }
      else
      {
        return Int64.Parse( text, NumberStyles.Any, NumberFormatInfo.GetInstance( this.FormatProvider ) );
      }
    }

    /// <summary>
    /// A parse failure keeps the previous Value. The negative flag is then cleared for a
    /// non-negative double or Int64; other value types leave it unchanged.
    /// </summary>
    private void ResolveValue()
    {
      //parse the text into value
      try
      {
        this.Value = this.ParseNumericText( this.Text );
      }
      catch
      {
        // If a value can't be resolved from the text, just leave the value
        // to it's original value (which was set following focus).
      }

      //Check for negative
      if( this.Value is double )
      {
        if( ( double )this.Value >= 0 )
          m_isNegative = false;
      }
      else if( ( this.Value is Int64 ) && ( ( Int64 )this.Value >= 0 ) )
      {
        m_isNegative = false;
      }
    }

    protected virtual void OnValidationError( EventArgs e )
    {
      if( this.ValidationError != null )
        this.ValidationError( this, e );
    }

    /// <summary>
    /// Measures the digits before and after the separator in the typed text, ignoring leading
    /// zeros, trailing fractional zeros and the sign. For example, "007.500" becomes "7.5", giving
    /// 1 integral digit and 1 decimal digit. Checks run in a fixed order and each runs only if the
    /// earlier ones passed.
    /// </summary>
    protected override void OnValidating( CancelEventArgs e )
    {
      base.OnValidating( e );

      if( !e.Cancel )
      {
        string rawText = ( m_rawText != null ) ? m_rawText : this.Text;

        //Remove leading zero but leave if the one previous to the decimal point
        rawText = rawText.TrimStart( '0' );

        int integralLength = 0;
        int decimalLength = 0;

        //Remove trailing zero
        int decimalPosition = rawText.IndexOf( this.DecimalSeparator );
        if( decimalPosition >= 0 )
          rawText = rawText.TrimEnd( '0' );

        //Get length of integral part
        string text = ( decimalPosition == -1 ) ? rawText : rawText.Substring( 0, decimalPosition );
        if( text.StartsWith( this.NegativeSign ) )
          text = text.Remove( 0, this.NegativeSign.Length );

        integralLength = text.Length;

        //Get length of decimal part
        if( decimalPosition >= 0 )
        {
          text = ( decimalPosition + this.DecimalSeparator.Length < rawText.Length ) ?
            rawText.Substring( decimalPosition + this.DecimalSeparator.Length ) : string.Empty;

          decimalLength = text.Length;
        }

        // For example, with Length 5 and Decimals 2 the integral limit is 3, so "1234.5" with 4
        // integral digits fails.
        if( ( this.IntegralPartLength >= 0 ) && ( integralLength > 0 ) && ( integralLength > this.IntegralPartLength ) )
        {
          e.Cancel = true;
          if( this.SelectOnFocus )
            this.SelectAll();
          this.OnValidationError( EventArgs.Empty );
        }

        if( !e.Cancel && ( this.Decimals >= 0 ) && ( decimalLength > 0 ) && ( decimalLength > this.Decimals ) )
        {
          e.Cancel = true;
          if( this.SelectOnFocus )
            this.SelectAll();
          this.OnValidationError( EventArgs.Empty );
        }

        //Check if the total length exceeds maximum length
        if( !e.Cancel && ( this.Length >= 0 ) && ( this.Decimals < 0 ) && ( integralLength + decimalLength > this.Length ) )
        {
          // This check is reached only when Decimals is -1, so Length caps integral and fractional
          // digits together. With Length 4, "12.345" has 2 + 3 = 5 digits and fails.
          e.Cancel = true;
          if( this.SelectOnFocus )
            this.SelectAll();
          this.OnValidationError( EventArgs.Empty );
        }

        //Check if the allowed signs are respected
        if( !e.Cancel && ( this.AllowedSigns != Signs.Both ) )
        {
          // Negative requires a leading sign and Positive forbids one, so an empty text fails
          // under Negative.
          if( ( ( this.AllowedSigns == Signs.Negative ) && !( rawText.StartsWith( this.NegativeSign ) ) ) ||
            ( ( this.AllowedSigns == Signs.Positive ) && ( rawText.StartsWith( this.NegativeSign ) ) ) )
          {
            e.Cancel = true;
            if( this.SelectOnFocus )
              this.SelectAll();
            this.OnValidationError( EventArgs.Empty );
          }
        }

        if( !e.Cancel )
        {
          //Parse to numeric value
          try
          {
            // The result is discarded; only whether parsing throws matters here.
            this.ParseNumericText( rawText );
          }
          catch
          {
            e.Cancel = true;
            if( this.SelectOnFocus )
              this.SelectAll();
            this.OnValidationError( EventArgs.Empty );
          }
        }
      }
    }

    /// <summary>
    /// Zero shows as empty so typing starts fresh. Otherwise the culture's number separator is
    /// swapped for the one DecimalSeparator reports, so the text matches what OnKeyPress accepts,
    /// and then both text flags are synced to the new text.
    /// </summary>
    private void SetTextToUnformatedVersion()
    {
      if( this.Value.ToString() == "0" )
      {
        this.Text = string.Empty;
      }
      else
      {
        //Make sure number decimal separator is set to decimal separator
        string text = String.Format( NumberFormatInfo.GetInstance( this.FormatProvider ), "{0}", this.Value );

        text = text.Replace( NumberFormatInfo.GetInstance( this.FormatProvider ).NumberDecimalSeparator, this.DecimalSeparator );

        this.Text = text;
      }

      m_hasDecimalSeparator = ( Text.IndexOf( this.DecimalSeparator ) == -1 ) ? false : true;
      m_isNegative = ( Text.StartsWith( this.NegativeSign ) );
    }


    /// <summary>
    /// Uses FormatProvider with or without FormatSpecifier. With no provider, a specifier is
    /// applied using the current culture. With neither, the value's own ToString is used.
    /// </summary>
    private string FormatDisplayedText()
    {
      //if formatprovider is null we use culture specific provider
      string returnValue = string.Empty;

      if( this.FormatProvider != null )
      {
        if( this.FormatSpecifier.Length > 0 )
          returnValue = string.Format( this.FormatProvider, "{0:" + this.FormatSpecifier + "}", this.Value );
        else
          returnValue = string.Format( this.FormatProvider, "{0}", this.Value );
      }
      else if( this.FormatSpecifier.Length > 0 )
      {
        returnValue = string.Format( CultureInfo.CurrentCulture, "{0:" + this.FormatSpecifier + "}", this.Value );
      }
      else
      {
        returnValue = this.Value.ToString();
      }

      return returnValue;
    }

    /// <summary>
    /// Char is accepted along with the signed integer types, byte, float, double and decimal; no
    /// other unsigned type is in the list.
    /// </summary>
    private bool IsNumericType( Type dataType )
    {
      return ( dataType == Xceed.Utils.SystemTypes.Int32Type ) || ( dataType == Xceed.Utils.SystemTypes.CharType ) || ( dataType == Xceed.Utils.SystemTypes.ByteType )
        || ( dataType == Xceed.Utils.SystemTypes.Int64Type ) || ( dataType == Xceed.Utils.SystemTypes.Int16Type )
        || ( dataType == Xceed.Utils.SystemTypes.DoubleType ) || ( dataType == Xceed.Utils.SystemTypes.DecimalType )
        || ( dataType == Xceed.Utils.SystemTypes.SingleType );
    }

    /// <summary>
    /// Text made only of a sign and/or a separator, with or without surrounding whitespace, counts
    /// as empty. For example, "-." and " " both parse as 0L.
    /// </summary>
    private bool IsEmpty( string text )
    {
      string trimmedText = text.Trim();
      return ( text == this.NegativeSign ) || ( text == this.DecimalSeparator ) ||
        ( text == this.NegativeSign + this.DecimalSeparator )
        || ( trimmedText == string.Empty ) || ( trimmedText == this.NegativeSign ) || ( trimmedText == this.DecimalSeparator ) ||
        ( trimmedText == this.NegativeSign + this.DecimalSeparator );
    }

    /// <summary>
    /// Give the nested editor access to the TextBox's protected IsInputKey and IsInputChar.
    /// </summary>
    internal bool InternalIsInputKey( Keys keyData )
    {
      return this.IsInputKey( keyData );
    }

    internal bool InternalIsInputChar( char charCode )
    {
      return this.IsInputChar( charCode );
    }

    #region ICellEditor Members

    internal ICellEditor CellEditor
    {
      get
      {
        return m_cellEditor;
      }
    }

    /// <summary>
    /// The explicit interface members all forward to the nested editor, so the grid and CellEditor
    /// reach the same state.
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
    /// Only a borderless editor is inset from the cell. For example, bounds at (0,0) of size 100x20
    /// become (3,1) of size 93x18.
    /// </summary>
    void ICellEditorPositioning.CalculateEditorBounds( Cell cell, ref Rectangle bounds )
    {
      if( this.BorderStyle == BorderStyle.None )
      {
        bounds.Y += 1;
        bounds.Height -= 2;
        bounds.X += 3;
        bounds.Width -= 7;
      }
    }

    #endregion

  }
}
