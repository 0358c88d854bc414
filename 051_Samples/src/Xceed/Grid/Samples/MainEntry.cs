using System;
using Xceed.Grid;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
	/// <summary>
	/// Creates the demo to be executed (for build)
	/// </summary>
	public class MainEntry
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Set before StartDemo, since the grid controls are created there.
			Licenser.LicenseKey="YOUR-LICENSE-KEY";

			DemoStarter.StartDemo();  
		}
	}
}
