using System;
using System.Windows.Forms;

namespace Xceed.Tests
{
  /// <summary>
  /// The message loop and the real X pointer and keyboard (xdotool) for the WinForms tests (linked into the
  /// grid samples', SmartUI's and DockingWindows' tests).
  /// </summary>
  internal static class Desktop
  {
    private static bool s_listening;
    private static Exception s_error;

    /// <summary>An exception in an event handler of the message loop fails the test at the next Pump.</summary>
    public static void Listen()
    {
      if( !s_listening )
      {
        Application.ThreadException += delegate( object sender, System.Threading.ThreadExceptionEventArgs e ) { s_error = e.Exception; };
        s_listening = true;
      }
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

    public static void Xdo( params object[] arguments )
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
  }
}
