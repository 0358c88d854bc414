using System;

using Xceed.Grid.Samples;
using Xceed.Grid;
using Xceed;
using Xceed.Editors;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// Licensing comes before StartDemo, which is where the grid gets created.
  /// </summary>
  public class MainEntry
  {
    [ System.STAThread,
      LoaderOptimization( LoaderOptimization.SingleDomain ) ]
    private static void Main() 
    {
      //Set your license key for Xceed Grid
            Licenser.LicenseKey = @"YOUR-LICENSE-KEY";
      //Start the demo.
      DemoStarter.StartDemo();
    }
  }
}
