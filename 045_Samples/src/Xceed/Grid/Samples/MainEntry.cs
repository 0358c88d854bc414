/*
 * Entry point that sets the grid license key, then runs the master/detail demo in its own window.
 */
using System;


namespace Xceed.Grid.Samples
{
  public class MainEntry
  {
    // Silence warning message
    #pragma warning disable 1591 //Missing XML comment for publicly visible type or member
    [STAThread]
    static void Main()
    {
      Licenser.LicenseKey = "YOUR-LICENSE-KEY";

      // Application.Run blocks here until the demo's start-up form closes.
      DemoStarter.StartDemo();
    }
    #pragma warning restore 1591
  }
}
