using System;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using Xceed.Grid.Samples.SampleData;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Xceed.Grid.Samples.Tests
{
  /// <summary>
  /// Puts the grid and the editors behind their licence checks the way their designers do
  /// (Licenser.Unlock), creates a demo through its DemoStarter and shows it on a form.
  /// </summary>
  internal static class Harness
  {
    public static void Unlock()
    {
      Xceed.Grid.Licenser.Unlock();
      Xceed.Editors.Licenser.Unlock();
      Xceed.Tests.Desktop.Listen();
    }

    /// <summary>
    /// Runs the program's Main: the placeholder key it sets is refused by the licence check.
    /// </summary>
    public static void MainStopsAtTheLicenceCheck( Type mainEntry )
    {
      MethodInfo main = mainEntry.Assembly.EntryPoint;
      Assert.NotNull( main );
      Assert.Equal( mainEntry, main.DeclaringType );

      TargetInvocationException error = Assert.Throws<TargetInvocationException>( () => main.Invoke( null, null ) );
      Assert.IsType<LicenseException>( error.InnerException );
    }

    public static DataSet Northwind()
    {
      return DataProvider.GetNorthwindDataSet();
    }

    /// <summary>
    /// Shows the demo control the way the Live Explorer does: docked in the play area of a form.
    /// </summary>
    public static Form Show( Control demo )
    {
      Form form = new Form();
      form.StartPosition = FormStartPosition.Manual;
      form.Location = new Point( 0, 0 );
      form.ClientSize = new Size( 816, 590 );
      demo.Dock = DockStyle.Fill;
      form.Controls.Add( demo );
      form.Show();
      Pump();
      return form;
    }

    public static void Pump()
    {
      Xceed.Tests.Desktop.Pump();
    }

    /// <summary>
    /// Drives the real X pointer and keyboard (xdotool) and lets the controls see the events.
    /// </summary>
    public static void Input( params object[] arguments )
    {
      Xceed.Tests.Desktop.Xdo( arguments );
    }

    public static void MoveTo( Control control, Point point )
    {
      Point screen = control.PointToScreen( point );
      Input( "mousemove", screen.X, screen.Y );
    }

    public static T Find<T>( Control root, string name ) where T : Control
    {
      Control[] found = root.Controls.Find( name, true );
      Assert.True( found.Length > 0, name + " not found" );
      return Assert.IsAssignableFrom<T>( found[ 0 ] );
    }

    public static T FindFirst<T>( Control root ) where T : Control
    {
      foreach( Control child in root.Controls )
      {
        if( child is T )
          return ( T )child;

        T found = FindFirst<T>( child );

        if( found != null )
          return found;
      }

      return null;
    }

    public static int VisibleDataRows( GridControl grid )
    {
      int count = 0;

      foreach( DataRow row in grid.DataRows )
      {
        if( ( ( GridElement )row ).Visible )
          count++;
      }

      return count;
    }
  }
}
