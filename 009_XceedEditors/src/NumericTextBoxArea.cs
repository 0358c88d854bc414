/*
 * Text-entry area of a WinNumericTextBox that keeps the typed raw text, the control's Value and
 * the drop-down calculator in step. Each raw text change is converted to edit text, fully
 * validated and parsed through the parent, then passed on to the calculator.
 * SynchValueOnRawTextChanged lets callers write text without that round trip. Keystrokes go to the
 * calculator while it is dropped down or in in-line mode; otherwise only edits that still parse as
 * a number are accepted. Masking and multiline input are disabled.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Xceed.UI;

namespace Xceed.Editors
{
  public class NumericTextBoxArea : TextBoxArea
  {
    public NumericTextBoxArea()
    {
      // Numeric entry uses no mask; a mask can only be set through InternalSetMask.
      m_flags[MASK_SupportsMasking] = false;
      m_synchValueOnRawTextChanged = true;
    }

    public NumericTextBoxArea( NumericTextBoxArea template )
      : base( template )
    {
      m_synchValueOnRawTextChanged = template.m_synchValueOnRawTextChanged;
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new bool Multiline
    {
      get
      {
        return base.Multiline;
      }
      // Every assignment throws, even of false, so the area stays single-line.
      set
      {
        //	Multiline should stay false at all times for table-editor
        throw new NotSupportedException( "The WinNumericTextBox does not support multiple lines." );
      }
    }

    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new event EventHandler MultilineChanged
    {
      add
      {
        base.MultilineChanged += value;
      }
      remove
      {
        base.MultilineChanged -= value;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    [EditorBrowsable( EditorBrowsableState.Never )]
    public new bool AcceptsReturn
    {
      get
      {
        return base.AcceptsReturn;
      }
      set
      {
        base.AcceptsReturn = value;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public new string Mask
    {
      get
      {
        return base.Mask;
      }
    }

    protected internal override void SetMaskCore( string mask )
    {
      // Public mask changes are rejected; internal code uses InternalSetMask, which calls the base
      // implementation directly.
      throw new InvalidOperationException( "The mask of the TextBoxArea of the WinNumericTextBox cannot be modified." );
    }

    internal void InternalSetMask( string mask )
    {
      base.SetMaskCore( mask );
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public new char MaskPromptChar
    {
      get
      {
        return base.MaskPromptChar;
      }
    }

    public override object Clone()
    {
      return new NumericTextBoxArea( this );
    }

    [Description( "The raw (non-formatted) text entered in the textbox area without the literals of the mask." )]
    [Category( "Data" )]
    [DefaultValue( "" )]
    [Localizable( true )]
    [RefreshProperties( RefreshProperties.Repaint )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new string RawText
    {
      get
      {
        return base.RawText;
      }
      set
      {
        base.RawText = value;
      }
    }

    protected override bool IsInputKey( Keys keyData )
    {
      // Drop-down command keys are claimed first, whatever the mode.
      if( IsDropDownCommandKey( keyData ) )
        return true;

      WinNumericTextBox winTextBox = this.ParentWinTextBox;

      // While the calculator owns input, it decides which keys and characters count as input; with
      // no drop-down control the base rules apply.
      if( (winTextBox.DroppedDown) || (winTextBox.InputMode == NumericInputModes.InLineCalculator) )
      {
        IKeyboardHandling dropDown = winTextBox.DropDownControl;
        if( dropDown != null )
          return dropDown.IsInputKey( keyData );
      }

      return base.IsInputKey( keyData );
    }

    protected override bool IsInputChar( char charCode )
    {
      WinNumericTextBox winTextBox = this.ParentWinTextBox;

      if( (winTextBox.DroppedDown) || (winTextBox.InputMode == NumericInputModes.InLineCalculator) )
      {
        IKeyboardHandling dropDown = winTextBox.DropDownControl;
        if( dropDown != null )
          return dropDown.IsInputChar( charCode );
      }

      return base.IsInputChar( charCode );
    }

    protected override void ValidateTextCore( string editText, bool fullValidation )
    {
      // Base checks run first; the numeric checks below run only for full validation.
      base.ValidateTextCore( editText, fullValidation );

      if( fullValidation )
      {
        WinNumericTextBox winTextBox = this.ParentWinTextBox;

        object parsedValue;
        // Text the parent cannot parse to its DataType fails here, before the range and decimals
        // checks.
        if( winTextBox.TryParse( editText, out parsedValue ) == false )
          throw new InvalidOperationException( "The text could not be converted into the datatype specified by the WinNumericTextBox's DataType property." );

        object nullValue = winTextBox.NullValue;

        // A value equal to NullValue skips the range and decimals checks, so it is accepted even
        // outside MinValue..MaxValue.
        if( winTextBox.CompareObjects( parsedValue, nullValue ) != 0 )
        {
          if( winTextBox.ValueIsInRange( parsedValue ) == false )
            throw new InvalidOperationException( "The parsed text represents a value that is less than WinNumericTextBox's MinValue or greater than the WinNumericTextBox's MaxValue." );

          if( this.ValidateDecimalsCount( editText ) == false )
            throw new InvalidOperationException( "The parsed text contains more decimals than defined by the WinNumericTextBox's Decimals property." );
        }
      }
    }

    protected internal override string FormatToDisplayText( string rawText )
    {
      // Never throws: unparsable text or any exception yields the raw text unchanged, so the
      // display still shows what was typed.
      try
      {
        WinNumericTextBox winTextBox = this.ParentWinTextBox;

        object parsedValue;
        string editText = this.FormatToEditText( rawText );
        if( winTextBox.TryParse( editText, out parsedValue ) == false )
          return rawText;

        // The null value shows DisplayNullText; any other value is formatted with the display
        // specifier and provider rather than the edit ones.
        if( winTextBox.CompareObjects( parsedValue, winTextBox.NullValue ) == 0 )
          return winTextBox.DisplayNullText;
        else
          return winTextBox.GetValueAsString( parsedValue, winTextBox.DisplayFormatSpecifier, winTextBox.ActiveDisplayFormatProvider );
      }
      catch
      {
        return rawText;
      }
    }

    protected override void OnRawTextChanged( EventArgs e )
    {
      // Skipped while a caller writes raw text it synchronizes itself, such as the calculator's
      // Equal result or a cache restore.
      if( m_synchValueOnRawTextChanged )
      {
        string editText = this.FormatToEditText( this.RawText );

        try
        {
          // A validation failure is swallowed before SetValueCore runs, leaving Value as it was;
          // the drop-down below is still updated from the same text.
          this.SynchControlValue( editText );
        }
        catch
        {
        }

        this.SynchDropDownValue( editText );
      }

      //If InLineCalc, we need to keep caret at last position in the edit text.
      if( ParentWinTextBox.InputMode == NumericInputModes.InLineCalculator )
        this.MoveCaretToEnd();

      base.OnRawTextChanged( e );
    }

    //Forces EqualPending to always be False when validated.
    protected override void OnValidating( CancelEventArgs e )
    {
      WinNumericTextBox winTextBox = this.ParentWinTextBox;
      // In in-line mode, a pending Equal is executed before validation so the text holds a
      // computed result rather than an unfinished formula.
      if( winTextBox.InputMode == NumericInputModes.InLineCalculator )
      {
        DropDownCalculator calc = winTextBox.DropDownControl as DropDownCalculator;
        if( calc.EqualPending )
        {
          try
          {
            // Calculation errors are ignored; the current text is refreshed either way.
            calc.ExecuteFunction( CalculatorFunctions.Equal, false, true );
          }
          catch
          {
          }
          this.RefreshCurrentText();
        }
      }

      base.OnValidating( e );
    }

    //Always move caret(Selection) to end when in InLineCalculator mode and SelectOnFocus is False. (Since you can always type-in or through calc).
    //This solves some issues with RawText being cleared before focus is set on the textbox area.
    protected override void OnMouseDown( MouseEventArgs e )
    {
      if( (ParentWinTextBox.InputMode == NumericInputModes.InLineCalculator) && (this.SelectOnFocus == false) )
        MoveCaretToEnd();

      base.OnMouseDown( e );
    }

    internal WinNumericTextBox ParentWinTextBox
    {
      get
      {
        // Null if the parent is not a WinNumericTextBox; the members here dereference it without a
        // check.
        return base.ParentWinTextBox as WinNumericTextBox;
      }
    }

    internal bool SynchValueOnRawTextChanged
    {
      get
      {
        return m_synchValueOnRawTextChanged;
      }
      set
      {
        m_synchValueOnRawTextChanged = value;
      }
    }

    /// <summary>
    /// Snapshot order: base text state, then the control's Value, then the calculator's state if
    /// the drop-down control is a DropDownCalculator.
    /// </summary>
    internal override void CacheState()
    {
      base.CacheState();

      m_cachedValue = this.ParentWinTextBox.Value;

      DropDownCalculator calc = this.ParentWinTextBox.DropDownControl as DropDownCalculator;

      if( calc != null )
        calc.CacheState();
    }

    internal override void RestoreCachedState()
    {
      //Since we already know the value we're going to set, we skip those calls (most expensive call is TryParse).

      m_synchValueOnRawTextChanged = false;
      try
      {
        // The finally sets the flag back to true even if the base restore throws.
        base.RestoreCachedState();
      }
      finally
      {
        m_synchValueOnRawTextChanged = true;
      }

      // Value is set straight from the snapshot, after the base text has been restored.
      this.ParentWinTextBox.SetValueCore( m_cachedValue, false );

      DropDownCalculator calc = this.ParentWinTextBox.DropDownControl as DropDownCalculator;

      if( calc != null )
      {
        calc.RestoreCachedState();

        try
        {
          // With an Equal pending the raw text holds a formula, so the value is re-synchronized
          // from the text only when none is pending; failures are ignored.
          if( !calc.EqualPending )
            this.SynchControlValue( this.FormatToEditText( this.RawText ) );
        }
        catch
        {
        }
      }
    }

    internal override void ProcessKeyDown( KeyEventArgs e )
    {
      //Only process the command kevys, if we need to test if the drop-down is active, we need to do it for each KeyPress as it can be activated by character first.
      if( IsDropDownCommandKey( e.KeyData ) )
      {
        // Command keys always take the base handling.
        base.ProcessKeyDown( e );
      }
      else
      {
        WinNumericTextBox winTextBox = this.ParentWinTextBox;

        // Other keys go to the calculator when it is dropped down or in in-line mode, and are
        // marked handled so the base does not also edit the text.
        if( (winTextBox.DroppedDown) || (winTextBox.InputMode == NumericInputModes.InLineCalculator) )
        {
          ((DropDownCalculator)winTextBox.DropDownControl).SimulateKeyDown( e );
          e.Handled = true;
        }
        else
          base.ProcessKeyDown( e );
      }
    }

    internal override void ProcessKeyPress( KeyPressEventArgs e )
    {
      WinNumericTextBox winTextBox = this.ParentWinTextBox;

      // Characters follow the same routing as ProcessKeyDown.
      if( (winTextBox.DroppedDown) || (winTextBox.InputMode == NumericInputModes.InLineCalculator) )
      {
        ((DropDownCalculator)winTextBox.DropDownControl).SimulateKeyPress( e );
        e.Handled = true;
      }
      else
      {
        base.ProcessKeyPress( e );
      }
    }

    internal override void ModifyText( int selectionStart, int selectionLength, string inputString )
    {
      WinNumericTextBox winTextBox = this.ParentWinTextBox;

      // The text is not edited directly while the calculator owns input; it changes only through
      // the calculator.
      if( (winTextBox.DroppedDown) || (winTextBox.InputMode == NumericInputModes.InLineCalculator) )
        return;

      //When nothing is entered, there is no need to validate.
      if( inputString.Length > 0 )
      {
        NumberFormatInfo editNumberFormat = winTextBox.ActiveEditFormatProvider;
        string negativeSignString = editNumberFormat.NegativeSign;
        string decimalSeparatorString = editNumberFormat.NumberDecimalSeparator;

        // A single typed character from the parent's negative-sign or decimal input lists is
        // replaced by the edit culture's own sign or separator, so alternative keys produce the
        // same text.
        if( inputString.Length == 1 )
        {
          char charInput = inputString[ 0 ];

          if( this.IsNegativeInputChar( charInput ) )
            inputString = negativeSignString;
          else if( this.IsDecimalInputChar( charInput ) )
            inputString = decimalSeparatorString;
        }

        int rawStartIndex, rawLength;
        // The visible selection is mapped to raw-text positions, and a candidate text is built by
        // replacing that range with the input.
        this.ConvertSelectionToRawText( selectionStart, selectionLength, out rawStartIndex, out rawLength );
        string newRawText = this.RawText.Remove( rawStartIndex, rawLength );
        newRawText = newRawText.Insert( rawStartIndex, inputString );

        //Special cases(values that applied that TryParse fails on).
        if( ( newRawText == negativeSignString ) || ( newRawText.EndsWith( decimalSeparatorString ) ) || ( newRawText.EndsWith( "e" ) ) || (newRawText.EndsWith( "E" ) ) || (newRawText.EndsWith("e"+negativeSignString) ) || (newRawText.EndsWith("E"+negativeSignString) ) )
          newRawText = newRawText.Insert( newRawText.Length, "0" );

        // The special cases above append '0' only to the candidate: with '-' and '.' as sign and
        // separator, '-', '12.', '1e' and '1e-' are checked as '-0', '12.0', '1e0' and '1e-0',
        // while the base still inserts the original input; a candidate failing this format check
        // drops the keystroke.
        if( winTextBox.ValidateStringFormat( newRawText, WinNumericTextBox.EditNumberStyle, winTextBox.ActiveEditFormatProvider ) == false )
          return;
      }

      // Empty input, such as a deletion, skips all checks and goes straight to the base.
      base.ModifyText( selectionStart, selectionLength, inputString );
    }

    internal void SynchControlValue( string editText )
    {
      WinNumericTextBox winTextBox = this.ParentWinTextBox;

      //This will throw exception if some verification fails.
      this.ValidateText( editText, true );

      object parsedValue;
      // The TryParse result is not checked because the full validation above has already parsed
      // the same text.
      winTextBox.TryParse( editText, out parsedValue );

      winTextBox.SetValueCore( parsedValue, false );
    }

    internal void SynchDropDownValue( string editText )
    {
      WinNumericTextBox winTextBox = this.ParentWinTextBox;

      //We don't want to synchronize the drop down value if it hasn't yet been generated.
      if( winTextBox.DropDownInstantiated == false )
        return;

      // Empty text resets the calculator to zero and unparsable text leaves it unchanged; parsing
      // uses the edit format provider so separators match the raw text.
      BigDouble bigValue;
      if( editText == string.Empty )
      {
        bigValue = BigDouble.Zero;
      } //This allows us to reset the DropDown value when the raw text is set to an empty string.
      else
      {
        //Won't update the DropDown's value if the text is not parsable.
        try
        {
          bigValue = BigDouble.Parse( editText, winTextBox.ActiveEditFormatProvider );
        }
        catch
        {
          return;
        }
      }

      ((DropDownCalculator)winTextBox.DropDownControl).InitializeValue( bigValue );
    }

    /// <summary>
    /// Membership test: the parent's allowed characters are joined into a string and searched, and
    /// a character not found returns false.
    /// </summary>
    private bool IsDigitInputChar( char charCode )
    {
      char[] arrDigitInputChars = ParentWinTextBox.DigitInputChars;

      StringBuilder allDigitChars = new StringBuilder();
      allDigitChars.Insert( 0, arrDigitInputChars );

      if( allDigitChars.ToString().IndexOf( charCode ) == -1 )
        return false;

      return true;
    }

    /// <summary>
    /// Same membership test against the parent's decimal separator input characters.
    /// </summary>
    private bool IsDecimalInputChar( char charCode )
    {
      char[] arrDecimalSeparatorInputChars = ParentWinTextBox.DecimalSeparatorInputChars;

      StringBuilder allDecimalSeparatorChars = new StringBuilder();
      allDecimalSeparatorChars.Insert( 0, arrDecimalSeparatorInputChars );

      if( allDecimalSeparatorChars.ToString().IndexOf( charCode ) == -1 )
        return false;

      return true;
    }

    /// <summary>
    /// Same membership test against the parent's negative sign input characters.
    /// </summary>
    private bool IsNegativeInputChar( char charCode )
    {
      char[] arrNegativeSignInputChars = ParentWinTextBox.NegativeSignInputChars;

      StringBuilder allNegativeSignChars = new StringBuilder();
      allNegativeSignChars.Insert( 0, arrNegativeSignInputChars );

      if( allNegativeSignChars.ToString().IndexOf( charCode ) == -1 )
        return false;

      return true;
    }

    private bool IsExponentInputChar( char charCode )
    {
      // Both cases of e count, matching the 'e' and 'E' special cases in ModifyText.
      if( (charCode == 'e') || (charCode == 'E') )
        return true;

      return false;
    }

    private bool ValidateDecimalsCount( string editText )
    {
      int decimals = this.ParentWinTextBox.Decimals;

      // -1 means no limit on decimals.
      if( decimals == -1 )
        return true;

      try
      {
        NumberFormatInfo editFormat = this.ParentWinTextBox.ActiveEditFormatProvider;
        // The count comes from the area's current RawText, split into a BigDouble significand and
        // exponent, not from the editText argument.
        BigDouble parsedValue = BigDouble.Parse( this.RawText, editFormat );

        decimal significantDigits = parsedValue.Significant;
        int exponent = parsedValue.Exponent;
        NumberFormatInfo invariantCulture = CultureInfo.InvariantCulture.NumberFormat;
        string decSeparator = invariantCulture.NumberDecimalSeparator;

        string significantText = significantDigits.ToString( invariantCulture );
        int indexOfDecimalSeparator = significantText.IndexOf( invariantCulture.NumberDecimalSeparator );

        if( indexOfDecimalSeparator == -1 )
        {
          // With no separator in the significand, only a negative exponent adds decimals: exponent
          // -3 fails against Decimals 2, while exponent -2 passes.
          if( ( exponent < 0 ) && ( Math.Abs( exponent ) > decimals ) )
            return false;

          return true;
        }

        // The number of decimals is the significand's fraction digits minus the exponent:
        // significand text '1.234' with exponent 1 gives 3 - 1 = 2, which passes for Decimals 2;
        // with exponent 0 it gives 3 and fails.
        int significantDecimalCount = significantText.Remove( 0, indexOfDecimalSeparator + decSeparator.Length ).Length;
        if( significantDecimalCount - exponent > decimals )
          return false;

        return true;
      }
      catch
      {
        // Any parse or formatting failure counts as too many decimals.
        return false;
      }
    }

    private void MoveCaretToEnd()
    {
      // Length is cleared first so that moving the start to Text.Length leaves a bare caret at the
      // end.
      this.SelectionLength = 0;
      this.SelectionStart = this.Text.Length;
    }

    /// <summary>
    /// True except while a caller writes raw text it synchronizes itself.
    /// </summary>
    private bool m_synchValueOnRawTextChanged;
    private object m_cachedValue;
  }
}
