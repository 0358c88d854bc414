/*
 * Launches the validation demo on its own in a unified-look startup form, or returns the bare
 * control so a host can embed it.
 */
using System.Data;
using System.Windows.Forms;
using Xceed.Grid;


namespace Xceed.Grid.Samples
{
    public class DemoStarter
    {
        public static void StartDemo()
        {
            // Unified Look
            Form mainForm = XceedUnifiedLook.GetStartUpForm(new ValidationControl(), "Validation");

            // Blocks while the message loop runs and returns when the form closes.
            Application.Run(mainForm);
        }

        public static Control GetDemoControl(DataSet northWindDataSet)
        {
            // Unified Look
            return new ValidationControl();
        }
    }
}
