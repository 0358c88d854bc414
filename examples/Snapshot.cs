using System;
using System.Drawing;
using System.Windows.Forms;

namespace Examples
{
  /// <summary>
  /// --seconds and --save of the WinForms examples: closes the form after N seconds, first writing it drawn to a
  /// bitmap.
  /// </summary>
  internal static class Snapshot
  {
    public static void CloseAfter( Form form, int seconds, string save )
    {
      Timer timer = new Timer();
      timer.Interval = seconds * 1000;
      timer.Tick += delegate
      {
        timer.Stop();

        if( save != null )
        {
          using( Bitmap bitmap = new Bitmap( form.ClientSize.Width, form.ClientSize.Height ) )
          {
            Draw( form, bitmap, Point.Empty );
            bitmap.Save( save );
            Console.WriteLine( "saved " + save );
          }
        }

        form.Close();
      };
      timer.Start();
    }

    /// <summary>
    /// The control's children drawn one by one at their places, inner ones too (under Mono
    /// DrawToBitmap draws a control alone).
    /// </summary>
    public static void Draw( Control parent, Bitmap bitmap, Point offset )
    {
      for( int i = parent.Controls.Count - 1; i >= 0; i-- )
      {
        Control child = parent.Controls[ i ];

        if( !child.Visible )
          continue;

        Rectangle bounds = child.Bounds;
        bounds.Offset( offset );
        child.DrawToBitmap( bitmap, bounds );
        Draw( child, bitmap, bounds.Location );
      }
    }
  }
}
