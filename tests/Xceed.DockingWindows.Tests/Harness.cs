using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.DockingWindows.TabbedMdi;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Xceed.DockingWindows.Tests
{
  /// <summary>
  /// Begins behind the licence check through the code's own Licenser.Unlock, shows MDI forms and
  /// drives the real X pointer and keyboard (xdotool).
  /// </summary>
  internal static class Harness
  {
    public static void Unlock()
    {
      Licenser.Unlock();
      Xceed.Tests.Desktop.Listen();
    }

    /// <summary>
    /// An MDI form at (10,10) with children named "Document 1".."Document n", shown.
    /// </summary>
    public static Form ShowMdiForm( int children )
    {
      Unlock();

      Form form = new Form();
      form.IsMdiContainer = true;
      form.StartPosition = FormStartPosition.Manual;
      form.Location = new Point( 10, 10 );
      form.ClientSize = new Size( 600, 400 );
      form.Show();
      Pump();

      for( int i = 1; i <= children; i++ )
        ShowChild( form, "Document " + i );

      return form;
    }

    public static Form ShowChild( Form mdiForm, string text )
    {
      Form child = new Form();
      child.Text = text;
      child.BackColor = Color.White;
      child.MdiParent = mdiForm;
      child.Show();
      Pump();
      return child;
    }

    public static string[] TabTexts( TabbedMdiTabGroup group )
    {
      string[] texts = new string[ group.TabStrip.Tabs.Count ];

      for( int i = 0; i < texts.Length; i++ )
        texts[ i ] = group.TabStrip.Tabs[ i ].Text;

      return texts;
    }

    /// <summary>
    /// The middle of a tab on the screen.
    /// </summary>
    public static Point TabCenter( TabStrip.Tab tab )
    {
      Rectangle bounds = tab.Bounds;
      return tab.TabStrip.PointToScreen( new Point( bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2 ) );
    }

    /// <summary>
    /// The control drawn by DrawToBitmap, its children (and an MDI client's child forms) drawn one
    /// by one at their places: under Mono DrawToBitmap draws a control alone.
    /// </summary>
    public static Bitmap Draw( Control control )
    {
      Bitmap bitmap = new Bitmap( control.ClientSize.Width, control.ClientSize.Height );
      control.DrawToBitmap( bitmap, new Rectangle( Point.Empty, control.ClientSize ) );
      Examples.Snapshot.Draw( control, bitmap, Point.Empty );
      return bitmap;
    }

    public static void Pump()
    {
      Xceed.Tests.Desktop.Pump();
    }

    public static void Xdo( params object[] arguments )
    {
      Xceed.Tests.Desktop.Xdo( arguments );
    }
  }
}
