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

      if( !s_listening )
      {
        // An exception in an event handler of the message loop would otherwise only be reported
        // by WinForms; here it fails the test at the next Pump.
        Application.ThreadException += delegate( object sender, System.Threading.ThreadExceptionEventArgs e ) { s_error = e.Exception; };
        s_listening = true;
      }
    }

    private static bool s_listening;
    private static Exception s_error;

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
      for( int i = 0; i < 5; i++ )
        Application.DoEvents();

      Exception error = s_error;
      s_error = null;

      if( error != null )
        throw new InvalidOperationException( "The message loop raised an exception.", error );
    }

    /// <summary>
    /// Moves/presses the real X pointer (xdotool) and lets the controls see the events.
    /// </summary>
    public static void Mouse( params object[] arguments )
    {
      using( System.Diagnostics.Process process = System.Diagnostics.Process.Start( new System.Diagnostics.ProcessStartInfo( "xdotool", string.Join( " ", Array.ConvertAll( arguments, a => a.ToString() ) ) ) { UseShellExecute = false } ) )
      {
        while( !process.WaitForExit( 20 ) )
          Pump();
      }

      for( int i = 0; i < 10; i++ )
      {
        System.Threading.Thread.Sleep( 20 );
        Pump();
      }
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
