/*
 * Program entry point: sets the grid license key, then starts the standalone demo.
 */
using System;
using System.Windows.Forms;
using Xceed.Grid;

namespace Xceed.Grid.Samples
{
   public class MainEntry
   {
      [STAThread]
      [LoaderOptimizationAttribute( LoaderOptimization.SingleDomain )]
      static void Main()
      {
         // Assigned before the demo starts, so it is set when the controls are built.
         Licenser.LicenseKey = "<LICENSE_KEY>";
         DemoStarter.StartDemo();
      }
   }
}
