/*
 * Starts a SolidFoundation sample either in its own window or as a control built over a supplied
 * data set.
 */
using System.Windows.Forms;
using System.Data;

using Xceed.Grid;

namespace Xceed.Grid.Samples
{
	public class DemoStarter
	{
		public static void StartDemo()
		{
			Form form = XceedUnifiedLook.GetStartUpForm( new SolidFoundation(), "Solid foundation" );

			Application.Run( form );
		}

		public static System.Windows.Forms.Control GetDemoControl( System.Data.DataSet northWindDataSet )
		{
			return new SolidFoundation( northWindDataSet );
		}
	}
}
