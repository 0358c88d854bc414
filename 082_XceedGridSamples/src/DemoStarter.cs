/*
 * Hosts the Arkanoid control in two ways. StartDemo builds a fixed-size dialog with the control's
 * menu, icon and closing handler, then runs the message loop. GetDemoControl wraps a new
 * Arkanoid(true) in a Panel that keeps it centred as the panel resizes.
 */
using System;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.ComponentModel;

namespace Xceed.Grid.Samples
{
  ///<summary>
  ///Launches the demo in Main and returns the control to include in the integrated AllDemos.
  ///</summary>
  public class DemoStarter
  {
    public static void StartDemo()
    {
      Arkanoid arkanoid = new Arkanoid();

      Form f = new Form();
      f.SuspendLayout();
      f.Controls.Add( arkanoid );
      f.ClientSize = new System.Drawing.Size( 768, 491 );
      f.Name = "Arkanoid";
      f.Text = "Xceed Grid Arkanoid";
      f.Closing += new CancelEventHandler( arkanoid.Arkanoid_Closing );
      f.FormBorderStyle = FormBorderStyle.FixedDialog;
      f.MaximizeBox = false;
      f.Menu = arkanoid.mnuMain;
      f.StartPosition = FormStartPosition.CenterScreen;
      f.Icon = arkanoid.ApplicationIcon;
      f.ResumeLayout( false );

      // Blocks until the form closes.
      System.Windows.Forms.Application.Run( f );
    }

    public static Control GetDemoControl( DataSet northWindDataSet )
    {
      Control returnControl = new System.Windows.Forms.Panel();
      returnControl.Controls.Add( new Arkanoid( true ) );
      returnControl.Resize += new System.EventHandler( control_Resize );
      return returnControl;
    }

    // A resize has occured on the control or demo, so we need to recenter the arkanoid
    private static void control_Resize( object sender, System.EventArgs e )
    {
      Control control = sender as Control;
      // Recentres only when the panel holds exactly one child.
      if( control.Controls.Count == 1 )
      {
        Control arkanoid = control.Controls[ 0 ];
        Size arkanoidSize = arkanoid.Size;
        
        Size ctrlSize = control.ClientSize;
        // Example: a 1000 by 600 panel and a 768 by 491 control give (116, 54). A panel smaller
        // than the control yields negative offsets.
        Point newPos = new Point( ( ctrlSize.Width - arkanoidSize.Width ) / 2, ( ctrlSize.Height - arkanoidSize.Height ) / 2 );
        arkanoid.Location = newPos;         
      }
    }
  }
}
