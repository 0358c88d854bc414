using System.Windows.Forms;
using System.Data;

namespace Xceed.Grid.Samples
{
    //---------------------------------------------//
    // Load and run the CustomUI demo through XceedUnifiedLook Demo Manager
    //---------------------------------------------//

    public class DemoStarter
    {
        /// <summary>
        /// Application.Run blocks until the startup form closes, so this call owns the message
        /// loop.
        /// </summary>
        public static void StartDemo()
        {
            Form startupForm = XceedUnifiedLook.GetStartUpForm( new CustomUI(), "Custom painting" );
            
            Application.Run( startupForm );
        }

        //---------------------------------------------//
        // Load CustomUI demo inside any container
        //---------------------------------------------//
        
        public static Control GetDemoControl( System.Data.DataSet northWindDataSet)
        {
            // No form or message loop is created here; the caller places the control.
            return new CustomUI( northWindDataSet );
        }
    }
}
