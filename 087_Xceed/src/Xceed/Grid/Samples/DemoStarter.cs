/*
 * Builds a form hosting a DemoExplorer docked to fill it and runs it as the application's main
 * window, or returns a DemoExplorer over a supplied DataSet for embedding elsewhere.
 */
using System.Data;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
	public class DemoStarter
	{
		public static void StartDemo()
		{   
			DemoExplorer demoExplorer = new DemoExplorer();
			demoExplorer.Dock = DockStyle.Fill;	

			Form demoForm = new Form();
			// Defers layout until ResumeLayout, so these property changes apply in one pass.
			demoForm.SuspendLayout();

			demoForm.Icon = new System.Drawing.Icon( typeof( DemoStarter ).Assembly.GetManifestResourceStream( "Xceed.Grid.Samples.App.ico" ) );

			demoForm.Controls.Add( demoExplorer );
			demoForm.StartPosition = FormStartPosition.CenterScreen;
			demoForm.Size = new System.Drawing.Size( 1024, 750 );
			// Starts at 1024x750 and can grow but never shrink below that.
			demoForm.MinimumSize = demoForm.Size;
			demoForm.Name = "DemoExplorer";
			demoForm.Text = "Xceed Grid Live Explorer";

			demoForm.ResumeLayout();
			// Blocks until the form closes.
			Application.Run( demoForm );
		}

		public static Control GetDemoControl( DataSet northWindDataSet )
		{
			return new DemoExplorer( northWindDataSet );
		} 
	}
}
