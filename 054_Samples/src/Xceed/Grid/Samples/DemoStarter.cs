/*
 * Launches the validation sample in its own window, or hands a new instance to a host to embed.
 */
using System.Windows.Forms;
using Xceed.Grid.Editors;
using System.Data;
using System.Resources;
using Xceed.Grid;
using Xceed.Editors;

namespace Xceed.Grid.Samples
{
  public class DemoStarter
  {
    public static void StartDemo()
    {
      Application.Run( XceedUnifiedLook.GetStartUpForm( new ValidationControl(), "Validation" ) );
    }

    /// <summary>
    /// Ignores the data set; each call returns a new control.
    /// </summary>
    public static Control GetDemoControl( System.Data.DataSet northWindDataSet )
    {
      return new ValidationControl();
    }
  }
}
