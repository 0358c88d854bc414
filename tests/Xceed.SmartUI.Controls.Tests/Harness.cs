using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.SmartUI;
using Xceed.SmartUI.Controls;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

namespace Xceed.SmartUI.Controls.Tests
{
  /// <summary>Shows SmartControls on a form, drives the real X pointer and keyboard (xdotool) and draws controls to bitmaps.</summary>
  internal static class Harness
  {
    public static Form Show( params Control[] controls )
    {
      Xceed.Tests.Desktop.Listen();
      Form form = new Form();
      form.StartPosition = FormStartPosition.Manual;
      form.Location = new Point( 10, 10 );
      form.Size = new Size( 520, 400 );
      // docked in reverse order: a Fill control comes first
      foreach( Control control in controls )
        form.Controls.Add( control );
      form.Show();
      form.Activate();
      Pump();
      return form;
    }

    /// <summary>Calls back with the text of any item of the control (at any depth) that clicks.</summary>
    public static void WatchClicks( SmartControl control, Action<string> clicked )
    {
      WatchClicks( control.Items, clicked );
    }

    private static void WatchClicks( SmartItemCollection items, Action<string> clicked )
    {
      foreach( SmartItem item in items )
      {
        SmartItem watched = item;
        item.Click += delegate { clicked( watched.Text ); };
        WatchClicks( item.Items, clicked );
      }
    }

    public static void Pump()
    {
      Xceed.Tests.Desktop.Pump();
    }

    public static void XDo( params object[] arguments )
    {
      Xceed.Tests.Desktop.Xdo( arguments );
    }

    /// <summary>Clicks the middle of an item with the real pointer.</summary>
    public static void Click( SmartItem item )
    {
      Rectangle bounds = item.Bounds;
      Click( item.ParentSmartControl, new Point( bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2 ) );
    }

    public static void Click( Control control, Point client )
    {
      Point point = control.PointToScreen( client );
      XDo( "mousemove", point.X, point.Y );
      XDo( "click", 1 );
    }

    /// <summary>Presses keys with the real keyboard; the pointer goes to the test's form's bottom-right corner first (X gives the keys to the window under the pointer here).</summary>
    public static void Key( string keys )
    {
      Form form = Application.OpenForms.Count > 0 ? Application.OpenForms[ 0 ] : null;
      if( form != null )
      {
        Point corner = form.PointToScreen( new Point( form.ClientSize.Width - 2, form.ClientSize.Height - 2 ) );
        XDo( "mousemove", corner.X, corner.Y );
      }
      XDo( "key", keys );
    }

    public static Bitmap Draw( Control control )
    {
      Bitmap bitmap = new Bitmap( control.Width, control.Height );
      control.DrawToBitmap( bitmap, new Rectangle( Point.Empty, control.Size ) );
      return bitmap;
    }

    /// <summary>How many pixels of the area differ from its top-left pixel (something was drawn there).</summary>
    public static int Inked( Bitmap bitmap, Rectangle area )
    {
      area.Intersect( new Rectangle( Point.Empty, bitmap.Size ) );
      Color background = bitmap.GetPixel( area.X, area.Y );
      int count = 0;
      for( int x = area.Left; x < area.Right; x++ )
        for( int y = area.Top; y < area.Bottom; y++ )
          if( bitmap.GetPixel( x, y ).ToArgb() != background.ToArgb() )
            count++;
      return count;
    }

    public static int Count( Bitmap bitmap, Rectangle area, Color color )
    {
      int count = 0;
      for( int x = Math.Max( 0, area.Left ); x < Math.Min( bitmap.Width, area.Right ); x++ )
        for( int y = Math.Max( 0, area.Top ); y < Math.Min( bitmap.Height, area.Bottom ); y++ )
          if( bitmap.GetPixel( x, y ).ToArgb() == color.ToArgb() )
            count++;
      return count;
    }

    public static Color Middle( Bitmap bitmap, Rectangle area )
    {
      return bitmap.GetPixel( area.X + area.Width / 2, area.Y + 2 );
    }
  }
}
