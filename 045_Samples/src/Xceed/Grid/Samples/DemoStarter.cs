/*
 * Launches the error display sample in its own window, or hands it to a host application as a
 * control.
 */
using System.Data;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
  public class DemoStarter
  {
    public static void StartDemo()
    {
      // Blocks in the message loop until the returned start-up form closes.
      Application.Run( XceedUnifiedLook.GetStartUpForm( new ErrorDisplay(), "Error display" ) );
    }

    public static System.Windows.Forms.Control GetDemoControl( System.Data.DataSet northWindDataSet )
    {
      return new Xceed.Grid.Samples.ErrorDisplay( northWindDataSet );
    }
  }
}
