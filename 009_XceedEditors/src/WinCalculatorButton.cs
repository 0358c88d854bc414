/*
 * A calculator key bound to one CalculatorFunctions value: a click moves focus to the owning
 * WinCalculator, runs the function there, then raises the calculator's button-clicked event.
 */
using System;
using System.Windows.Forms;

namespace Xceed.Editors
{
  internal class WinCalculatorButton : WinButton, System.ICloneable
  {
    public WinCalculatorButton( CalculatorFunctions calculatorFunction ) : base( typeof( WinCalculatorButton ) )
    {
      this.CanSelect = false;
      m_function = calculatorFunction;
    }

    protected WinCalculatorButton( WinCalculatorButton template ) : base( ( WinButton )template )
    {
      m_function = template.m_function;
    }

    #region ICloneable Members

    public override object Clone()
    {
      return new WinCalculatorButton( this );
    }

    #endregion ICloneable Members

    protected override void OnClick( System.EventArgs e )
    {
      base.OnClick( e );

      WinCalculator winCalculator = this.ParentWinCalculator;

      if( winCalculator != null )
      {
        if( winCalculator.CanFocus && winCalculator.CanSelect )
          winCalculator.Focus();

        // Errors from the function are swallowed, so the event is still raised when the function
        // fails.
        try
        {
          winCalculator.ExecuteFunction( m_function, true, false );
        }
        catch
        {
        }

        winCalculator.RaiseButtonClickedEvent( new CalculatorFunctionEventArgs( m_function ) );
      }
    }

    internal CalculatorFunctions Function
    {
      get
      {
        return m_function;
      }
    }

    /// <summary>
    /// The owner sits two parents up, above the panel; null means the button is not yet placed, and
    /// OnClick then does only the base click.
    /// </summary>
    internal WinCalculator ParentWinCalculator
    {
      get
      {
        Control parent = this.Parent;
        if( parent == null )
          return null;

        parent = parent.Parent;
        if( parent == null )
          return null;

        return ( parent as WinCalculator );
      }
    }

    private CalculatorFunctions m_function;
  }
}
