using System;
using System.Windows.Forms;
using Xunit;

namespace Xceed.Editors.Tests
{
  public class CalculatorTests
  {
    private static decimal Run( WinCalculator calculator, params CalculatorFunctions[] functions )
    {
      foreach( CalculatorFunctions function in functions )
        calculator.ExecuteFunction( function );

      return ( decimal )calculator.GetValue( typeof( decimal ) );
    }

    [Fact]
    public void E6_CalculatorEvaluatesWithPrecedenceAndParentheses()
    {
      Harness.Unlock();
      WinCalculator calculator = new WinCalculator();

      using( Form form = Harness.Show( calculator ) )
      {
        // 2 + 3 x 4 = 14 (x before +)
        Assert.Equal( 14m, Run( calculator, CalculatorFunctions.Two, CalculatorFunctions.Add, CalculatorFunctions.Three,
          CalculatorFunctions.Multiply, CalculatorFunctions.Four, CalculatorFunctions.Equal ) );

        // ( 2 + 3 ) x 4 = 20
        calculator.ExecuteFunction( CalculatorFunctions.Clear );
        Assert.Equal( 20m, Run( calculator, CalculatorFunctions.OpenParenthesis, CalculatorFunctions.Two, CalculatorFunctions.Add,
          CalculatorFunctions.Three, CalculatorFunctions.CloseParenthesis, CalculatorFunctions.Multiply, CalculatorFunctions.Four,
          CalculatorFunctions.Equal ) );

        // 1 / 4 = 0.25, then - 1 chained on the result
        calculator.ExecuteFunction( CalculatorFunctions.Clear );
        Assert.Equal( 0.25m, Run( calculator, CalculatorFunctions.One, CalculatorFunctions.Divide, CalculatorFunctions.Four, CalculatorFunctions.Equal ) );
        Assert.Equal( -0.75m, Run( calculator, CalculatorFunctions.Subtract, CalculatorFunctions.One, CalculatorFunctions.Equal ) );
      }
    }

    [Fact]
    public void E6_DivisionByZeroPutsTheCalculatorInErrorUntilCleared()
    {
      Harness.Unlock();
      WinCalculator calculator = new WinCalculator();

      using( Form form = Harness.Show( calculator ) )
      {
        CalculatorErrors error = ( CalculatorErrors )( -1 );
        calculator.Error += delegate( object sender, CalculatorErrorEventArgs e ) { error = e.Error; };

        Run( calculator, CalculatorFunctions.Five, CalculatorFunctions.Divide, CalculatorFunctions.Zero, CalculatorFunctions.Equal );
        Assert.Equal( CalculatorErrors.DivisionByZero, error );
        Assert.Throws<InvalidOperationException>( () => calculator.ExecuteFunction( CalculatorFunctions.One ) );

        calculator.ExecuteFunction( CalculatorFunctions.Clear );
        Assert.Equal( 7m, Run( calculator, CalculatorFunctions.Seven, CalculatorFunctions.Equal ) );
      }
    }

    [Fact]
    public void E6_OperatorRightAfterAnOpenParenthesisIsRefusedAndTheParenthesisKept()
    {
      Harness.Unlock();
      WinCalculator calculator = new WinCalculator();

      using( Form form = Harness.Show( calculator ) )
      {
        calculator.ExecuteFunction( CalculatorFunctions.One );
        calculator.ExecuteFunction( CalculatorFunctions.Add );
        calculator.ExecuteFunction( CalculatorFunctions.OpenParenthesis );
        Assert.Throws<NotSupportedException>( () => calculator.ExecuteFunction( CalculatorFunctions.Add ) );

        // The parenthesis is still open: 1 + ( 2 ) x 3 = 7
        Assert.Equal( 7m, Run( calculator, CalculatorFunctions.Two, CalculatorFunctions.CloseParenthesis,
          CalculatorFunctions.Multiply, CalculatorFunctions.Three, CalculatorFunctions.Equal ) );
      }
    }

    [Fact]
    public void E6_FormulaBoxIsLaidOutOnTheSideItsPositionNames()
    {
      Harness.Unlock();
      WinCalculator calculator = new WinCalculator();
      calculator.FormulaBox.Position = FormulaBoxPositions.Top;

      using( Form form = Harness.Show( calculator ) )
      {
        Control formula = calculator.FormulaTextBox;
        Control panel = calculator.Controls[ 0 ] == formula ? calculator.Controls[ 1 ] : calculator.Controls[ 0 ];
        Assert.True( formula.Bottom <= panel.Top, "Top: formula box " + formula.Bounds + ", buttons " + panel.Bounds );

        calculator.FormulaBox.Position = FormulaBoxPositions.Bottom;
        Assert.True( panel.Bottom <= formula.Top, "Bottom: formula box " + formula.Bounds + ", buttons " + panel.Bounds );
      }
    }

    [Fact]
    public void E6_BigNumbersSubtractAndParseATrailingSign()
    {
      System.Globalization.CultureInfo invariant = System.Globalization.CultureInfo.InvariantCulture;

      // 1 - 1E40 is -1E40, not 1E40.
      BigDouble difference = BigDouble.Parse( "1", invariant ) - BigDouble.Parse( "1E40", invariant );
      Assert.Equal( "-1E+40", difference.ToString( invariant ) );

      // "1.5-" is -1.5, not -0.15.
      Assert.Equal( "-1.5", BigDouble.Parse( "1.5-", invariant ).ToString( invariant ) );
    }

    [Fact]
    public void E6_ButtonImageStaysWhenAssignedAgainAndClearsWithNoImage()
    {
      Harness.Unlock();
      WinCalculator calculator = new WinCalculator();

      using( Form form = Harness.Show( calculator ) )
      using( System.Drawing.Bitmap image = new System.Drawing.Bitmap( 8, 8 ) )
      {
        CalculatorButtonAppearance appearance = calculator.ButtonStyles[ CalculatorFunctions.Seven ].Appearance;

        appearance.Image = image;
        appearance.Image = image;
        Assert.Same( image, appearance.Image );

        appearance.Image = null;
        Assert.Null( appearance.Image );
      }
    }
  }
}
