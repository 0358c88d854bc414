/*
 * Sets the grid license key before anything else, then runs the demo on a single-threaded
 * apartment thread.
 */
using System;
using System.Windows.Forms;

using Xceed.Grid;

namespace Xceed.Grid.Samples
{
	public class MainEntry
	{

		[STAThread]
		[LoaderOptimization( LoaderOptimization.SingleDomain )]


		static void Main( )
		{
			Licenser.LicenseKey = ("YOUR-LICENSE-KEY");

			DemoStarter.StartDemo();
		}
	}
}
