using System;
using System.Drawing;
using System.Windows.Forms;
using Xceed.UI;

namespace Examples
{
  /// <summary>
  /// Opens a form with one themed control per UI style: WindowsClassic, WindowsXP (the built-in
  /// skins) and System (the system's visual style, or the classic look where the platform has
  /// none). Each control paints a button, a check box and a scroll bar in their normal, hot,
  /// pressed and disabled states.
  ///   Examples.exe ui [--seconds N] [--save file.png]
  /// --seconds closes the form after N seconds; --save also writes the form drawn to a bitmap.
  /// Xceed.UI has no licence check (its callers, the grid and the editors, have theirs).
  /// </summary>
  public static class UIExample
  {
    public static int Run( string[] args )
    {
      int seconds = 0;
      string save = null;

      for( int i = 0; i < args.Length; i++ )
      {
        if( args[ i ] == "--seconds" && i + 1 < args.Length )
          seconds = int.Parse( args[ ++i ] );
        else if( args[ i ] == "--save" && i + 1 < args.Length )
          save = args[ ++i ];
        else
        {
          Console.Error.WriteLine( "usage: Examples.exe ui [--seconds N] [--save file.png]" );
          return 2;
        }
      }

      Form form = new Form();
      form.Text = "Xceed.UI themes";
      form.StartPosition = FormStartPosition.Manual;
      form.Location = new Point( 0, 0 );
      form.ClientSize = new Size( 3 * 250 + 20, 230 );
      form.BackColor = Color.White;

      UIStyle[] styles = { UIStyle.WindowsClassic, UIStyle.WindowsXP, UIStyle.System };
      for( int i = 0; i < styles.Length; i++ )
      {
        StatesControl control = new StatesControl();
        control.UIStyle = styles[ i ];
        control.Bounds = new Rectangle( 5 + i * 255, 5, 250, 220 );
        form.Controls.Add( control );
        Console.WriteLine( "{0,-15} theme: {1}", styles[ i ], control.Theme.Name );
      }

      if( seconds > 0 )
        Snapshot.CloseAfter( form, seconds, save );

      Application.Run( form );
      return 0;
    }

    /// <summary>
    /// Paints, with the theme of its UI style, a button, a check box (checked) and a horizontal
    /// scroll bar in each of the four states.
    /// </summary>
    private class StatesControl : ThemedControl
    {
      protected override void OnPaint( PaintEventArgs e )
      {
        Theme theme = this.Theme;
        Graphics g = e.Graphics;
        g.Clear( SystemColors.Control );
        g.DrawString( this.UIStyle + " (" + theme.Name + ")", this.Font, Brushes.Black, 4, 4 );

        string[] names = { "normal", "hot", "pressed", "disabled" };
        int[] buttonFlags = { ButtonUIState.Normal, ButtonUIState.Hot, ButtonUIState.Down, ButtonUIState.Disabled };
        int[] checkFlags = { 0, CheckBoxUIState.Hot, CheckBoxUIState.Down, CheckBoxUIState.Disabled };
        int[] scrollFlags = { 0, ScrollBarUIState.ThumbHot | ScrollBarUIState.NextButtonHot, ScrollBarUIState.ThumbDown | ScrollBarUIState.PreviousButtonDown, ScrollBarUIState.Disabled };

        for( int i = 0; i < names.Length; i++ )
        {
          int y = 26 + i * 48;
          g.DrawString( names[ i ], this.Font, Brushes.Black, 4, y + 4 );

          theme.PaintButton( g, new Rectangle( 62, y, 60, 22 ), new ButtonUIState( buttonFlags[ i ] ), this.ForeColor, this.BackColor, 1d );

          Rectangle box = Rectangle.Empty, text = Rectangle.Empty;
          CheckBoxUIState check = new CheckBoxUIState( checkFlags[ i ] | ( i % 2 == 0 ? CheckBoxUIState.Checked : 0 ) );
          theme.CalculateCheckBoxRectangles( new Rectangle( 130, y, 40, 22 ), check, ContentAlignment.MiddleLeft, false, ref box, ref text );
          theme.PaintCheckBox( g, box, check, SystemColors.ControlText, SystemColors.Window, 1d );

          Rectangle bar = new Rectangle( 62, y + 25, 180, 17 );
          Rectangle pb = Rectangle.Empty, ps = Rectangle.Empty, th = Rectangle.Empty, ns = Rectangle.Empty, nb = Rectangle.Empty;
          ScrollBarUIState scroll = new ScrollBarUIState( scrollFlags[ i ] );
          theme.CalculateHorizontalScrollBarRectangles( bar, scroll, false, 0, 100, 30, 25, ref pb, ref ps, ref th, ref ns, ref nb );
          theme.PaintHorizontalScrollBar( g, bar, scroll, this.ForeColor, this.BackColor, 1d, pb, ps, th, ns, nb );
        }
      }
    }
  }
}
