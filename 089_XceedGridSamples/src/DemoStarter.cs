using System.Data;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
  public class DemoStarter
  {
    public static void StartDemo()
    {
      Application.Run( XceedUnifiedLook.GetStartUpForm( new UnboundMode(), "Unbound mode" ) );
    }

    public static System.Windows.Forms.Control GetDemoControl( System.Data.DataSet northWindDataSet )
    {
      // The grid is unbound: the shared data set is not used.
      return new UnboundMode();
    }
  }
}
