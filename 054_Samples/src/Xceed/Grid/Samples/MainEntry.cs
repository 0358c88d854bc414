/*
 * Sets the license key, then runs the validation demo on an STA thread.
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
      Licenser.LicenseKey = "YOUR-LICENSE-KEY";

      DemoStarter.StartDemo();
    }
  }
}
