/*
 * Sets the grid library's license key, then hands control to DemoStarter.StartDemo.
 */
using System;

using Xceed.Grid.Samples;

namespace Xceed.Grid.Samples
{
  public class MainEntry
  {
    [STAThread]
    static void Main()
    {
      Xceed.Grid.Licenser.LicenseKey = "<LICENSE_KEY>";
      Xceed.Grid.Samples.DemoStarter.StartDemo();
    }
  }
}
