/*
 * Runs the rich cell editors demo standalone in a startup form, or returns it as a control built
 * on a supplied dataset.
 */
namespace Xceed.Grid.Samples
{
public class DemoStarter
{
  public static void StartDemo()
  { 
    System.Windows.Forms.Application.Run( XceedUnifiedLook.GetStartUpForm( new RichCellEditors(), "Rich cell editors" ) );
  }

  public static System.Windows.Forms.Control GetDemoControl( System.Data.DataSet northWindDataSet )
  {
    return new RichCellEditors( northWindDataSet );
  }
}
}
