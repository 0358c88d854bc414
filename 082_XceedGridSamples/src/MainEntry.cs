/*
 * Entry point: sets the grid license key, then hands control to DemoStarter.
 */
using System;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
  public class MainEntry
  {
    [STAThread]
    [LoaderOptimization( LoaderOptimization.SingleDomain )]
    static void Main()
    {
      Licenser.LicenseKey = "YOUR-LICENSE-KEY";
      DemoStarter.StartDemo();
    }
  }
}
