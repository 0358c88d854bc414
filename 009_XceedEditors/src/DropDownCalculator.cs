/*
 * Calculator hosted in the drop-down of a WinNumericTextBox and kept in step with that control's
 * text area in both directions. When Equal completes, the result is written into the area's raw
 * text and the control's value. In in-line calculator mode, every formula box update is mirrored
 * into the raw text. InitializeValue sets the calculator from the text while suppressing that
 * mirroring. CacheState and RestoreCachedState save and bring back the calculator's working state
 * together with the text area's own cache, and the Simulate methods let the text area forward
 * keystrokes.
 */
using System;
using Xceed.Editors;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing;

namespace Xceed.Editors
{
  internal class DropDownCalculator : WinCalculator, ICloneable
  {
    public DropDownCalculator() : base( typeof( DropDownCalculator ) )
    {
      // The calculator never takes focus itself; input reaches it through SimulateKeyDown and
      // SimulateKeyPress.
      base.CanSelect = false;
    }

    internal void SimulateKeyPress( KeyPressEventArgs e )
    {
      this.OnKeyPress( e );
    }

    internal void SimulateKeyDown( KeyEventArgs e )
    {
      this.OnKeyDown( e );
    }

    public DropDownCalculator( DropDownCalculator template ) : base( template )
    {
      m_initializingValue = template.m_initializingValue;
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    protected override bool DefaultCanSelect
    {
      get
      {
        return false;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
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

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public new string Name
    {
      get
      {
        return base.Name;
      }
      set
      {
        base.Name = value;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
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

    protected override EnhancedBorderStyle DefaultBorderStyle
    {
      get
      {
        return EnhancedBorderStyle.None;
      }
    }

    public override object Clone()
    {
      return new DropDownCalculator( this );
    }

    internal void InitializeValue( BigDouble value )
    {
      // While this flag is set, OnFormulaBoxUpdated does not write into the text area, so a value
      // pushed in from the text does not echo back into the raw text that triggered it.
      m_initializingValue = true;
      this.SetValue( value );
      m_initializingValue = false;
    }

    protected override void OnFunctionExecuted( CalculatorFunctionEventArgs e )
    {
      WinNumericTextBox winNumericTextBox = this.ParentWinNumericTextBox;

      // Acts only when hosted for a WinNumericTextBox and no equal is pending.
      if( (winNumericTextBox != null) && (this.EqualPending == false) )
      {
        if( e.Function == CalculatorFunctions.Equal )
        {
          NumericTextBoxArea textBoxArea = winNumericTextBox.TextBoxArea;

          // Any failure in formatting, validating or synchronizing is swallowed, so the base
          // handling below still runs.
          try
          {
            // The edit format provider is used so the text area can parse the result back;
            // ValidateText with false runs only the non-full checks.
            string representation = this.GetValueRepresentation( winNumericTextBox.ActiveEditFormatProvider );

            string editText = textBoxArea.FormatToEditText( representation );
            textBoxArea.ValidateText( editText, false );

            // Sync is off so the raw text change does not re-parse and push the value back into
            // this calculator; the control value is then set explicitly from the new raw text.
            textBoxArea.SynchValueOnRawTextChanged = false;
            textBoxArea.SetRawTextCore( representation );
            textBoxArea.SynchValueOnRawTextChanged = true;
            textBoxArea.SynchControlValue( textBoxArea.RawText );
          }
          catch
          {
          }
        }
      }

      base.OnFunctionExecuted( e );
    }

    protected override void OnFormulaBoxUpdated( EventArgs e )
    {
      WinNumericTextBox winNumericTextBox = this.ParentWinNumericTextBox;

      // Mirroring happens only in in-line calculator mode, where the text area shows the formula,
      // and never during InitializeValue.
      if( (m_initializingValue == false) && (winNumericTextBox != null) && (winNumericTextBox.InputMode == NumericInputModes.InLineCalculator) )
      {
        NumericTextBoxArea textBoxArea = winNumericTextBox.TextBoxArea;
        // With sync off, the formula text is shown but not parsed into the control's value.
        textBoxArea.SynchValueOnRawTextChanged = false;
        textBoxArea.SetRawTextCore( this.FormulaTextBox.Text );
        textBoxArea.SynchValueOnRawTextChanged = true;
      }

      base.OnFormulaBoxUpdated( e );
    }

    private WinNumericTextBox ParentWinNumericTextBox
    {
      get
      {
        // Null when the calculator is not inside a DropDownContainer or its bound control is not a
        // WinNumericTextBox.
        DropDownContainer parentContainer = this.Parent as DropDownContainer;
        if( parentContainer == null )
          return null;

        return parentContainer.BoundControl as WinNumericTextBox;
      }
    }

    internal void CacheState()
    {
      m_cachedEqualPending = this.EqualPending;
      m_cachedCalcState = this.CalculatorState;
      // The builder is copied through its constructor so that later edits to the live builder
      // leave the snapshot intact.
      m_cachedBuilder = new ExpressionBuilder( this.ExpressionBuilder );
      m_cachedNumberInProgress = this.NumberInProgress;
      m_cachedCurrentNumber = this.CurrentNumber;
    }

    internal void RestoreCachedState()
    {
      this.EqualPending = m_cachedEqualPending;
      this.CalculatorState = m_cachedCalcState;
      this.ExpressionBuilder = m_cachedBuilder;
      this.NumberInProgress = m_cachedNumberInProgress;
      this.InternalSetCurrentNumber( m_cachedCurrentNumber );
      // The snapshot builder is handed to the calculator and its reference dropped, so each
      // snapshot is restored once; a CacheState call is expected before each restore.
      m_cachedBuilder = null;
      this.UpdateFormulaBox();
    }

    private bool m_initializingValue;
    private bool m_cachedEqualPending;
    private ExpressionBuilder m_cachedBuilder;
    private WinCalculator.CalculatorStates m_cachedCalcState;
    private string m_cachedCurrentNumber;
    private bool m_cachedNumberInProgress;
  }
}
