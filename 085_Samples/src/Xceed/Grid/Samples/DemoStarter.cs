/*
 * Builds the editor display demo either as a standalone window run on its own message loop, or as
 * a control over a caller's data set.
 */
using System.Data;
using System.Resources;
using System.Windows.Forms;


namespace Xceed.Grid.Samples
{
	public class DemoStarter
	{
		public static void StartDemo()
		{
			Form demoForm = XceedUnifiedLook.GetStartUpForm( new DynamicEditorDisplay(), "Dynamic editor display" );
			Application.Run( demoForm );
		}

		public static System.Windows.Forms.Control GetDemoControl( DataSet northWindDataSet )
		{
			return new DynamicEditorDisplay( northWindDataSet );
		}
	}
}
