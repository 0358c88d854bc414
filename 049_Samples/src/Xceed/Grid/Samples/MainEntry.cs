using System;

namespace Xceed.Grid.Samples
{
	/// <summary>
	/// Provides an entry point to execute this demo.
	/// </summary>
  public class MainEntry
	{
		[ STAThread ]
		static void Main()
		{
			// Set before StartDemo creates the first grid.
			Xceed.Grid.Licenser.LicenseKey = "<LICENSE_KEY>";
			DemoStarter.StartDemo();
		}
	}
}
