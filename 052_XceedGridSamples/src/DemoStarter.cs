using System.Data;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
  public class DemoStarter
  {
    public static void StartDemo()
    {
      Application.Run( XceedUnifiedLook.GetStartUpForm( new StandardPrinting(), "Standard printing" ) );
    }

    /// <summary>
    /// Returns the demo as a control built on the caller's data set, in place of its own start-up
    /// form.
    /// </summary>
    public static System.Windows.Forms.Control GetDemoControl( System.Data.DataSet northWindDataSet )
    {
      return new StandardPrinting( northWindDataSet );
    }
  }
}
