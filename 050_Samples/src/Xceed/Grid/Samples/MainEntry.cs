/*
 * Sets the license key first, then starts the standalone demo.
 */
using System;

namespace Xceed.Grid.Samples
{
public class MainEntry
{
  [STAThread]
  private static void Main()
  {
    Licenser.LicenseKey = "YOUR-LICENSE-KEY";

    DemoStarter.StartDemo();
  }
}
}
