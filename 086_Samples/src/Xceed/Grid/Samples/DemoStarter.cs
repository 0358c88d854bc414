using System.Windows.Forms;
using System.Data;
using Xceed.Grid;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// Summary description for DemoStarter.
  /// </summary>
  public class DemoStarter
  {
    /// <summary>
    /// Sample's internal call.
    /// </summary>
    public static void StartDemo()
    {
      // Wraps the GridRegions sample in the shared startup form and runs it as the main message
      // loop.
      Form demo = XceedUnifiedLook.GetStartUpForm( new GridRegions() , "Grid regions" );
      Application.Run( demo );
    }

    /// <summary>
    /// Supplies the sample as a control for a host that already holds the data set.
    /// </summary>
    public static Control GetDemoControl( DataSet northWindDataSet )
    {
      return new GridRegions( northWindDataSet );
    }
  }
}
