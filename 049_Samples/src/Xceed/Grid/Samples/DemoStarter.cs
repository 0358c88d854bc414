using System.Data;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
	/// <summary>
	/// Provides an entry point to start this demo.
	/// </summary>
  public class DemoStarter
	{
		public static void StartDemo()
		{
			Application.Run( XceedUnifiedLook.GetStartUpForm( new GridReporting() , "Reporting" ) );
		}

		/// <summary>
		/// Passing null is allowed: InitGrid then loads the Northwind sample data itself.
		/// </summary>
		public static System.Windows.Forms.Control GetDemoControl( DataSet northWindDataSet )
		{ 
			return new GridReporting( northWindDataSet );
		}
	}
}
