using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Xceed.Editors;

namespace Examples
{
  /// <summary>
  /// Opens a form with one of each editor, types into the masked and numeric boxes with the real
  /// keyboard (xdotool, under Xvfb), drops down the calendar and prints the values read back.
  ///   Examples.exe editors [--key LICENSEKEY] [--seconds N]
  /// The licensed editors (numeric box, date picker, button, check box, panel) need
  /// Licenser.LicenseKey; the answer the licence check gives is printed in their place. The text
  /// box, calendar, calculator and scroll bars have no licence check.
  /// </summary>
  public static class EditorsExample
  {
    public static int Run( string[] args )
    {
      string key = null;
      int seconds = 0;

      for( int i = 0; i < args.Length; i++ )
      {
        if( args[ i ] == "--key" && i + 1 < args.Length )
          key = args[ ++i ];
        else if( args[ i ] == "--seconds" && i + 1 < args.Length )
          seconds = int.Parse( args[ ++i ] );
        else
        {
          Console.Error.WriteLine( "usage: Examples.exe editors [--key LICENSEKEY] [--seconds N]" );
          return 2;
        }
      }

      if( key != null )
      {
        try
        {
          Licenser.LicenseKey = key;
          Console.WriteLine( "License key accepted." );
        }
        catch( LicenseException ex )
        {
          Console.WriteLine( "License refused: " + ex.Message );
        }
      }

      Form form = new Form();
      form.Text = "Xceed.Editors";
      form.StartPosition = FormStartPosition.Manual;
      form.Location = new Point( 0, 0 );
      form.ClientSize = new Size( 520, 420 );

      // Text box with a mask, and a drop-down calendar.
      WinTextBox masked = new WinTextBox();
      masked.TextBoxArea.Mask = "(999) 999-9999";
      WinTextBox dateBox = new WinTextBox();
      WinCalendar dropCalendar = new WinCalendar();
      dateBox.DropDownControl = dropCalendar;
      dropCalendar.SelectedDateChanged += delegate { dateBox.Text = dropCalendar.SelectedDate.ToShortDateString(); };

      WinCalendar calendar = new WinCalendar( true, true );
      calendar.Size = new Size( 220, 170 );
      WinCalculator calculator = new WinCalculator();
      WinHorizontalScrollBar scrollBar = new WinHorizontalScrollBar();
      scrollBar.Width = 200;

      Add( form, masked, new Rectangle( 10, 10, 200, 20 ) );
      Add( form, dateBox, new Rectangle( 10, 40, 200, 20 ) );
      Add( form, calendar, new Rectangle( 10, 100, 220, 170 ) );
      Add( form, calculator, new Rectangle( 250, 100, calculator.Width, calculator.Height ) );
      Add( form, scrollBar, new Rectangle( 10, 290, 200, scrollBar.Height ) );

      // The licensed editors.
      WinNumericTextBox numeric = Create( () => new WinNumericTextBox() );
      WinDatePicker datePicker = Create( () => new WinDatePicker() );
      WinButton button = Create( () => new WinButton( "Button" ) );
      WinCheckBox checkBox = Create( () => new WinCheckBox( "Check box" ) );
      WinPanel panel = Create( () => new WinPanel() );

      if( numeric != null )
      {
        numeric.DataType = typeof( decimal );
        Add( form, numeric, new Rectangle( 10, 70, 200, 20 ) );
      }

      Add( form, datePicker, new Rectangle( 250, 10, 200, 20 ) );
      Add( form, button, new Rectangle( 250, 40, 90, 24 ) );
      Add( form, checkBox, new Rectangle( 350, 40, 120, 24 ) );
      Add( form, panel, new Rectangle( 250, 300, 200, 60 ) );

      form.Show();
      Pump();

      TypeInto( masked, "5551234567" );
      Console.WriteLine( "Masked box:   text \"{0}\", raw text \"{1}\"", masked.Text, masked.TextBoxArea.RawText );

      if( numeric != null )
      {
        TypeInto( numeric, "1234.5" );
        Console.WriteLine( "Numeric box:  text \"{0}\", value {1}", numeric.Text, numeric.Value );
      }

      dateBox.DroppedDown = true;
      Pump();
      dropCalendar.SelectedDate = new DateTime( 2024, 3, 15 );
      Pump();
      Console.WriteLine( "Drop-down calendar shown: {0}, first month {1:MMMM yyyy}, picked {2}", dropCalendar.Visible, dropCalendar.FirstMonth, dateBox.Text );
      dateBox.DroppedDown = false;

      calculator.ExecuteFunction( CalculatorFunctions.Seven );
      calculator.ExecuteFunction( CalculatorFunctions.Multiply );
      calculator.ExecuteFunction( CalculatorFunctions.Six );
      calculator.ExecuteFunction( CalculatorFunctions.Equal );
      Console.WriteLine( "Calculator:   7 x 6 = {0}", calculator.GetValue( typeof( decimal ), CultureInfo.InvariantCulture ) );

      scrollBar.PerformScroll( ScrollType.LargeIncrement );
      Console.WriteLine( "Scroll bar:   value {0} after a large increment", scrollBar.Value );

      if( seconds > 0 )
      {
        Timer timer = new Timer();
        timer.Interval = seconds * 1000;
        timer.Tick += delegate { timer.Stop(); form.Close(); };
        timer.Start();
        Application.Run( form );
      }
      else
      {
        form.Close();
      }

      return 0;
    }

    private static T Create<T>( Func<T> create ) where T : Control
    {
      try
      {
        return create();
      }
      catch( LicenseException ex )
      {
        Console.WriteLine( "{0}: license refused: {1}", typeof( T ).Name, ex.Message );
        return null;
      }
    }

    private static void Add( Form form, Control control, Rectangle bounds )
    {
      if( control == null )
        return;

      control.Bounds = bounds;
      form.Controls.Add( control );
    }

    private static void Pump()
    {
      for( int i = 0; i < 10; i++ )
      {
        Application.DoEvents();
        System.Threading.Thread.Sleep( 10 );
      }
    }

    /// <summary>
    /// Clicks into the box and types with the X keyboard (xdotool).
    /// </summary>
    private static void TypeInto( WinTextBoxBase box, string text )
    {
      Point point = box.TextBoxArea.PointToScreen( new Point( 3, box.TextBoxArea.Height / 2 ) );
      Xdotool( "mousemove " + point.X + " " + point.Y + " click 1" );
      box.TextBoxArea.SelectAll();
      Xdotool( "type --delay 15 " + text );
    }

    private static void Xdotool( string arguments )
    {
      try
      {
        using( Process process = Process.Start( new ProcessStartInfo( "xdotool", arguments ) { UseShellExecute = false } ) )
        {
          while( !process.WaitForExit( 20 ) )
            Application.DoEvents();
        }
      }
      catch( Win32Exception )
      {
        Console.Error.WriteLine( "xdotool is needed to type into the boxes." );
      }

      Pump();
    }
  }
}
