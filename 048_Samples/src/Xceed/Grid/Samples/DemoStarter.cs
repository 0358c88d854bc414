using System.Windows.Forms;
using System.Data;


namespace Xceed.Grid.Samples
{
  ///<summary>
  /// This class is responsible for displaying the demo in the environment that was
  /// requested by the user, whether its the demo browser (maindemo) or it's own 
  /// separate window.
  ///</summary>
 public class DemoStarter
 {
    /// <summary>
    /// This is the method called by the demo browser to run the demo in its own Application
    /// instance.
    /// </summary>
    public static void StartDemo()
    {
      // Application.Run blocks until the start-up form closes. The sample is wrapped in the shared
      // demo look with its title.
      Application.Run( XceedUnifiedLook.GetStartUpForm( new MasterDetail(), "Master/detail" ) );
    }

 

    /// <summary>
    /// This method can be called through reflection to start the current demo with
    /// a pre-built Northwind DataSet.
    /// </summary>
    /// <param name="northWindDataSet">Northwind DataSet to use</param>
    /// <returns></returns>
    public static Control GetDemoControl( DataSet northWindDataSet )
    {
      // No message loop is started here. The caller hosts the returned control and supplies the
      // dataset it binds to.
      return new MasterDetail( northWindDataSet );
    }


  }
}
