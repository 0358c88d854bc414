/*
 * Program entry point: sets the grid library's license key, then runs the standalone demo window.
 */
using System;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
	// Public class MainEntry - Demo entry point
	//
	public class MainEntry
	{
		[ LoaderOptimization( LoaderOptimization.SingleDomain ) ]
		[ STAThread ]
		static void Main()
		{
			Licenser.LicenseKey = "YOUR-LICENSE-KEY";
			DemoStarter.StartDemo();
		}
	}
}
