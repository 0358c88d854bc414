/*
 * Builds the SolidFoundation demo either as a standalone application shown in a start-up form, or
 * as a control made from a supplied DataSet.
 */
using Xceed.Grid;
using Xceed.Grid.Editors;
using System.Windows.Forms;

namespace Xceed.Grid.Samples
{
    public class DemoStarter
    {
        #region Public Methods
        
        /// <summary>
        /// Blocks in Application.Run until the start-up form closes.
        /// </summary>
        public static void StartDemo()
        {
            SolidFoundation theDemo = new SolidFoundation();

            // Creates the start-up form holding the demo.
            Form testApp = XceedUnifiedLook.GetStartUpForm( theDemo, "Solid foundation" );

            // Runs the application.
            Application.Run( testApp );

        }

        /// <summary>
        /// Passes the caller's DataSet to the demo and leaves showing it to the caller.
        /// </summary>
        public static Control GetDemoControl( System.Data.DataSet northWindDataSet )
        {
            SolidFoundation control = new SolidFoundation( northWindDataSet );

            return control;
        }

        #endregion
    }
}
