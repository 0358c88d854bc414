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

        calculator.ExecuteFunction( CalculatorFunctions.Multiply );
        calculator.ExecuteFunction( CalculatorFunctions.Three );
        calculator.ExecuteFunction( CalculatorFunctions.Equal );
        Harness.Pump();
        Assert.Equal( 36m, box.Value );

        box.DroppedDown = false;
        Harness.Pump();
      }
    }
  }
}
