/*
 * Sets the grid library's licence key, then runs the grid regions demo form on the single-threaded
 * apartment main thread.
 */
using System;
using Xceed.Grid;

namespace Xceed.Grid.Samples
{
  /// <summary>
  /// Summary description for MainEntry.
  /// </summary>
  public class MainEntry
  {
    [LoaderOptimization( LoaderOptimization.SingleDomain )]
    [STAThread]
    static void Main()
    {
      Licenser.LicenseKey = "YOUR-LICENSE-KEY";
      DemoStarter.StartDemo();
    }
  }
}
