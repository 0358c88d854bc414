using System;
using System.Windows.Forms;
using Xunit;

namespace Xceed.Editors.Tests
{
  public class NumericTests
  {
    [Fact]
    public void E3_NumericTextBoxTypesWithinRangeAndComputesInItsCalculator()
    {
      Harness.Unlock();
      WinNumericTextBox box = new WinNumericTextBox();
      box.Width = 200;
      box.DataType = typeof( decimal );
      box.MinValue = 0m;
      box.MaxValue = 1000m;

      using( Form form = Harness.Show( box ) )
      {
        // The calculator follows the typed text once it exists.
        Assert.NotNull( box.DropDownControl );

        Harness.Type( box, "123.5" );
        Assert.Equal( 123.5m, box.Value );

        // The fourth digit would pass MaxValue: it is refused and the value stays 500.
        Harness.Type( box, "5000" );
        Assert.Equal( 500m, box.Value );

        Harness.Type( box, "12" );
        box.DroppedDown = true;
        Harness.Pump();
        WinCalculator calculator = box.DropDownControl;
        Assert.True( calculator.Visible );

        // Its buttons take clicks of the real mouse.
        NumericTests.Click( calculator, CalculatorFunctions.Multiply );
        NumericTests.Click( calculator, CalculatorFunctions.Three );
        NumericTests.Click( calculator, CalculatorFunctions.Equal );
        Assert.Equal( 36m, box.Value );
        Assert.True( calculator.Visible );

        // Keys typed while it is open reach it (Mono focuses the drop-down, which hands them on).
        Harness.Mouse( "type", "--delay", "15", "'+4='" );
        Assert.True( calculator.Visible );
        Assert.Equal( 40m, box.Value );

        box.DroppedDown = false;
        Harness.Pump();
      }
    }

    [Fact]
    public void AnInt16ValueOrLimitSeveralUnitsOutsideTheRangeIsHeldToIt()
    {
      Harness.Unlock();
      WinNumericTextBox box = new WinNumericTextBox();
      box.DataType = typeof( short );
      box.MinValue = ( short )10;
      box.MaxValue = ( short )20;

      Assert.Throws<ArgumentOutOfRangeException>( () => box.Value = ( short )5 );
      Assert.Throws<ArgumentOutOfRangeException>( () => box.Value = ( short )25 );

      // A MaxValue below MinValue pulls MinValue down with it, and the reverse.
      box.MaxValue = ( short )5;
      Assert.Equal( ( short )5, box.MinValue );
      box.MinValue = ( short )30;
      Assert.Equal( ( short )30, box.MaxValue );
    }

    /// <summary>
    /// Clicks the calculator's button of a function with the real mouse (its panel holds one
    /// button a function, in their order).
    /// </summary>
    private static void Click( WinCalculator calculator, CalculatorFunctions function )
    {
      Control button = NumericTests.FindButton( calculator, function );
      System.Drawing.Point point = button.PointToScreen( new System.Drawing.Point( button.Width / 2, button.Height / 2 ) );
      Harness.Mouse( "mousemove", point.X, point.Y, "click", 1 );
    }

    private static Control FindButton( WinCalculator calculator, CalculatorFunctions function )
    {
      foreach( Control control in calculator.Controls )
      {
        if( control.Controls.Count == Enum.GetNames( typeof( CalculatorFunctions ) ).Length )
          return control.Controls[ ( int )function ];
      }

      throw new InvalidOperationException( "no button panel" );
    }
  }
}
