using System;


namespace Xceed.Grid.Samples
{
  public class MainEntry
  {
    [STAThread]
    static void Main()
    {
      // The licence is set before StartDemo, so it applies before any grid is created.
      Licenser.LicenseKey = "YOUR-LICENSE-KEY";

      DemoStarter.StartDemo();
    }
  }
}
