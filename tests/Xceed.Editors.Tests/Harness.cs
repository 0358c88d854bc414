using System;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Xceed.Editors.Tests
{
  /// <summary>
  /// Puts the editors behind their licence check the way the designers do (Licenser.Unlock), and
  /// shows controls on a form so that their handles exist.
  /// </summary>
  internal static class Harness
  {
    public static void Unlock()
    {
      Licenser.Unlock();
      Xceed.Tests.Desktop.Listen();
    }

    public static Form Show( params Control[] controls )
    {
      Unlock();

      Form form = new Form();
      form.StartPosition = FormStartPosition.Manual;
      form.Location = new Point( 10, 10 );
      form.Size = new Size( 500, 400 );

      int y = 5;

      foreach( Control control in controls )
      {
        control.Location = new Point( 5, y );
        form.Controls.Add( control );
        y += control.Height + 5;
      }

      form.Show();
      Pump();
      return form;
    }

    public static void Pump()
    {
      Xceed.Tests.Desktop.Pump();
    }

    /// <summary>
    /// Moves/presses the real X pointer (xdotool) and lets the controls see the events.
    /// </summary>
    public static void Mouse( params object[] arguments )
    {
      Xceed.Tests.Desktop.Xdo( arguments );
    }

    /// <summary>
    /// Clicks into the box, selects its text and types the characters over it with the real
    /// keyboard (xdotool).
    /// </summary>
    public static void Type( WinTextBoxBase box, string text )
    {
      TextBoxArea area = box.TextBoxArea;
      Point point = area.PointToScreen( new Point( 3, area.Height / 2 ) );
      Mouse( "mousemove", point.X, point.Y, "click", 1 );
      area.SelectAll();
      Mouse( "type", "--delay", "15", "'" + text + "'" );
    }
  }
}
