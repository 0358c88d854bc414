using System;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;
using Xceed.UI;
using Xceed.UI.Classic;
using Xceed.UI.WindowsXP;
using Xunit;

namespace Xceed.UI.Tests
{
  /// <summary>
  /// A control of the test: paints a button, a check box and a horizontal scroll bar with the
  /// theme it gets from ThemedControl.
  /// </summary>
  internal class PartsControl : ThemedControl
  {
    public PartsControl()
    {
      this.Size = new Size( 120, 60 );
    }

    /// <summary>
    /// Builds the control from a template through ThemedControl's constructor.
    /// </summary>
    public PartsControl( PartsControl template )
      : base( template )
    {
    }

    protected override void OnPaint( PaintEventArgs e )
    {
      Theme theme = this.Theme;
      theme.PaintButton( e.Graphics, new Rectangle( 2, 2, 50, 22 ), new ButtonUIState( 0 ), this.ForeColor, this.BackColor, 1d );
      theme.PaintCheckBox( e.Graphics, new Rectangle( 60, 6, 13, 13 ), new CheckBoxUIState( CheckBoxUIState.Checked ), this.ForeColor, this.BackColor, 1d );

      Rectangle bar = new Rectangle( 2, 30, 116, 17 );
      Rectangle previousButton = Rectangle.Empty, previousShaft = Rectangle.Empty, thumb = Rectangle.Empty, nextShaft = Rectangle.Empty, nextButton = Rectangle.Empty;
      ScrollBarUIState state = new ScrollBarUIState( 0 );
      // The five rectangles start empty and are filled through ref by the theme. Painting then
      // uses them as given.
      theme.CalculateHorizontalScrollBarRectangles( bar, state, false, 0, 100, 30, 20, ref previousButton, ref previousShaft, ref thumb, ref nextShaft, ref nextButton );
      theme.PaintHorizontalScrollBar( e.Graphics, bar, state, this.ForeColor, this.BackColor, 1d, previousButton, previousShaft, thumb, nextShaft, nextButton );
    }
  }

  internal static class Pixels
  {
    public static Bitmap Draw( Action<Graphics> paint, int width, int height )
    {
      Bitmap bitmap = new Bitmap( width, height );
      using( Graphics graphics = Graphics.FromImage( bitmap ) )
      {
        // Magenta marks untouched pixels. Painted counts every other colour, so magenta drawn by a
        // theme would not be counted.
        graphics.Clear( Color.Magenta );
        paint( graphics );
      }
      return bitmap;
    }

    public static Bitmap Draw( Control control )
    {
      // The bitmap is not cleared first: DrawToBitmap renders the control's own background along
      // with OnPaint.
      Bitmap bitmap = new Bitmap( control.Width, control.Height );
      control.DrawToBitmap( bitmap, new Rectangle( Point.Empty, control.Size ) );
      return bitmap;
    }

    /// <summary>
    /// Walks the size of a. b must be at least as large, or GetPixel throws.
    /// </summary>
    public static int Differences( Bitmap a, Bitmap b )
    {
      int count = 0;
      for( int x = 0; x < a.Width; x++ )
        for( int y = 0; y < a.Height; y++ )
          if( a.GetPixel( x, y ).ToArgb() != b.GetPixel( x, y ).ToArgb() )
            count++;
      return count;
    }

    public static int Painted( Bitmap a )
    {
      int count = 0;
      for( int x = 0; x < a.Width; x++ )
        for( int y = 0; y < a.Height; y++ )
          if( a.GetPixel( x, y ).ToArgb() != Color.Magenta.ToArgb() )
            count++;
      return count;
    }
  }

  public class ThemeTests
  {
    // The same themed control painted with each theme the code offers.
    [Fact]
    public void ThemedControlPaintsDifferentlyWithEachTheme()
    {
      using( PartsControl control = new PartsControl() )
      {
        control.UIStyle = UIStyle.WindowsClassic;
        Assert.IsType<ClassicTheme>( control.Theme );
        Bitmap classic = Pixels.Draw( control );

        control.UIStyle = UIStyle.WindowsXP;
        Assert.IsType<WindowsXPTheme>( control.Theme );
        Bitmap xp = Pixels.Draw( control );

        // No visual styles under Mono/X11: the System theme falls back to the classic look.
        control.UIStyle = UIStyle.System;
        // The name shows which look the System style fell back to.
        Assert.Equal( "System.Classic", control.Theme.Name );
        Bitmap system = Pixels.Draw( control );

        // More than 500 of the 7200 pixels of the 120×60 control must differ.
        Assert.True( Pixels.Differences( classic, xp ) > 500 );
        Assert.Equal( 0, Pixels.Differences( classic, system ) );
      }
    }

    // Skins: a theme read from a skin resource file, with an image skin stretched on its
    // margins and a gradient skin.
    [Fact]
    public void SkinsFromResourceFilePaint()
    {
      // A fresh folder for each run, removed in finally even when an assert fails.
      string folder = Path.Combine( Path.GetTempPath(), "xceed-ui-" + Guid.NewGuid().ToString( "N" ) );
      Directory.CreateDirectory( folder );
      try
      {
        string file = Path.Combine( folder, "Red.resources" );
        using( ResourceWriter writer = new ResourceWriter( file ) )
        {
          // 24×24: a 3-pixel red border around an 18×18 blue centre, matching the 3,3,3,3 margins.
          Bitmap image = new Bitmap( 24, 24 );
          using( Graphics g = Graphics.FromImage( image ) )
          {
            g.Clear( Color.Red );
            g.FillRectangle( Brushes.Blue, 3, 3, 18, 18 );
          }
          writer.AddResource( "Button", "StretchImageSkin" );
          writer.AddResource( "Button.Image", image );
          writer.AddResource( "Button.Margins", "3,3,3,3" );
          writer.AddResource( "ButtonDown", "GradientSkin" );
          writer.AddResource( "ButtonDown.Color1", Color.White );
          writer.AddResource( "ButtonDown.Color2", Color.Black );
          writer.AddResource( "ButtonDown.GradientStyle", "Horizontal" );
        }

        WindowsXPTheme theme = new WindowsXPTheme( "Red", file );
        Assert.Equal( file, theme.ResourcesFileName );

        Bitmap idle = Pixels.Draw( g => theme.PaintButton( g, new Rectangle( 0, 0, 30, 30 ), new ButtonUIState( 0 ), 1d ), 30, 30 );
        // The 3-pixel border stays red; the centre is the blue part stretched.
        Assert.Equal( Color.Red.ToArgb(), idle.GetPixel( 1, 12 ).ToArgb() );
        // (1,12) lies in the left margin. (15,15) is the middle of the 30×30 button.
        Assert.Equal( Color.Blue.ToArgb(), idle.GetPixel( 15, 15 ).ToArgb() );

        Bitmap down = Pixels.Draw( g => theme.PaintButton( g, new Rectangle( 0, 0, 30, 30 ), new ButtonUIState( ButtonUIState.Down ), 1d ), 30, 30 );
        // A horizontal gradient from White to Black, so the left edge must be brighter than the
        // right.
        Assert.True( down.GetPixel( 2, 15 ).GetBrightness() > down.GetPixel( 27, 15 ).GetBrightness() );

        // A tiled image skin repeats its centre (18 pixels: 9 blue, then 9 green) at its own size.
        string tiles = Path.Combine( folder, "Tiles.resources" );
        using( ResourceWriter writer = new ResourceWriter( tiles ) )
        {
          // The centre splits into blue at x 3–11 and lime at x 12–20.
          Bitmap image = new Bitmap( 24, 24 );
          using( Graphics g = Graphics.FromImage( image ) )
          {
            g.Clear( Color.Red );
            g.FillRectangle( Brushes.Blue, 3, 3, 9, 18 );
            g.FillRectangle( Brushes.Lime, 12, 3, 9, 18 );
          }
          writer.AddResource( "Button", "TileImageSkin" );
          writer.AddResource( "Button.Image", image );
          writer.AddResource( "Button.Margins", "3,3,3,3" );
        }

        WindowsXPTheme tiled = new WindowsXPTheme( "Tiles", tiles );
        Bitmap wide = Pixels.Draw( g => tiled.PaintButton( g, new Rectangle( 0, 0, 60, 30 ), new ButtonUIState( 0 ), 1d ), 60, 30 );
        Assert.Equal( Color.Red.ToArgb(), wide.GetPixel( 1, 12 ).ToArgb() );
        // x = 16 is 13 past the start of the centre, in the lime half (9–17) of the first tile.
        Assert.Equal( Color.Lime.ToArgb(), wide.GetPixel( 3 + 13, 12 ).ToArgb() );
        // x = 43 is 40 past the start of the centre, which is 4 pixels into the third 18-pixel
        // tile, so blue.
        Assert.Equal( Color.Blue.ToArgb(), wide.GetPixel( 3 + 40, 12 ).ToArgb() );
      }
      finally
      {
        Directory.Delete( folder, true );
      }
    }

    // State painting of a button, a check box and a scroll bar.
    [Theory]
    [InlineData( "button" )]
    [InlineData( "checkbox" )]
    [InlineData( "scrollbar" )]
    public void WindowsXPPaintsEachStateOfEachPart( string part )
    {
      Theme theme = ThemeCache.WindowsXP;
      Bitmap normal = PaintPart( theme, part, "normal" );
      Bitmap hot = PaintPart( theme, part, "hot" );
      Bitmap pressed = PaintPart( theme, part, "pressed" );
      Bitmap disabled = PaintPart( theme, part, "disabled" );

      Assert.True( Pixels.Painted( normal ) > 0 );
      Bitmap[] all = { normal, hot, pressed, disabled };
      // Every pair of the four states, six in all. Index 2 is pressed and index 3 is disabled.
      for( int i = 0; i < all.Length; i++ )
        for( int j = i + 1; j < all.Length; j++ )
        {
          // An unchecked disabled check box is drawn with the pressed skin (WindowsXPTheme.Init).
          if( ( part == "checkbox" ) && ( i == 2 ) && ( j == 3 ) )
            Assert.Equal( 0, Pixels.Differences( pressed, disabled ) );
          else
            Assert.True( Pixels.Differences( all[ i ], all[ j ] ) > 0, part + ": states " + i + " and " + j + " look the same" );
        }
    }

    // Classic, as its painters say: a button shows only pressed (hot and disabled keep the normal
    // face); a check box shows pressed, and disabled draws as pressed; a scroll bar shows a
    // pressed arrow and the disabled bar, while the thumb looks the same in every state.
    [Fact]
    public void ClassicPaintsTheStatesItHas()
    {
      Theme theme = ThemeCache.WindowsClassic;

      Bitmap button = PaintPart( theme, "button", "normal" );
      Assert.True( Pixels.Painted( button ) > 0 );
      Assert.True( Pixels.Differences( button, PaintPart( theme, "button", "pressed" ) ) > 0 );
      Assert.Equal( 0, Pixels.Differences( button, PaintPart( theme, "button", "hot" ) ) );
      Assert.Equal( 0, Pixels.Differences( button, PaintPart( theme, "button", "disabled" ) ) );

      Bitmap checkBox = PaintPart( theme, "checkbox", "normal" );
      Bitmap pressedCheckBox = PaintPart( theme, "checkbox", "pressed" );
      Assert.True( Pixels.Differences( checkBox, pressedCheckBox ) > 0 );
      Assert.Equal( 0, Pixels.Differences( checkBox, PaintPart( theme, "checkbox", "hot" ) ) );
      Assert.Equal( 0, Pixels.Differences( pressedCheckBox, PaintPart( theme, "checkbox", "disabled" ) ) );

      Bitmap scrollBar = PaintPart( theme, "scrollbar", "normal" );
      // ThumbDown: the classic thumb looks the same when pressed.
      Assert.Equal( 0, Pixels.Differences( scrollBar, PaintPart( theme, "scrollbar", "pressed" ) ) );
      Assert.True( Pixels.Differences( scrollBar, PaintPart( theme, "scrollbar", "disabled" ) ) > 0 );
      Assert.True( Pixels.Differences( scrollBar, PaintPart( theme, "scrollbar", "arrow" ) ) > 0 );
    }

    // A pressed column header that is not sorted has no glyph: it paints its border alone.
    [Fact]
    public void PressedUnsortedColumnHeaderPaints()
    {
      Theme theme = ThemeCache.WindowsClassic;
      SortedColumnHeaderState state = new SortedColumnHeaderState();
      state.UI = SortedColumnHeaderState.SubStateUI.Down;
      Rectangle header = new Rectangle( 0, 0, 80, 20 );
      Rectangle text, glyph;
      theme.CalculateColumnHeaderRectangles( header, state, RightToLeft.No, 9, out text, out glyph );
      Bitmap painted = Pixels.Draw( g => theme.PaintColumnHeader( g, header, state, 1d, text, glyph ), 80, 20 );
      Assert.True( Pixels.Painted( painted ) > 0 );
    }

    // A row header state packs its three sub-states in one int and unpacks each of them back.
    [Fact]
    public void RowHeaderStateUnpacksEveryPosition()
    {
      // Each position must round-trip with the same UI and selection. A field that overlapped
      // another would fail for some position.
      foreach( RowHeaderState.SubStatePosition position in Enum.GetValues( typeof( RowHeaderState.SubStatePosition ) ) )
      {
        int state = RowHeaderState.SubStatesToState( RowHeaderState.SubStateUI.Down, RowHeaderState.SubStateSelection.Current, position );
        Assert.Equal( position, RowHeaderState.StateToSubStatePosition( state ) );
        Assert.Equal( RowHeaderState.SubStateUI.Down, RowHeaderState.StateToSubStateUI( state ) );
        Assert.Equal( RowHeaderState.SubStateSelection.Current, RowHeaderState.StateToSubStateSelection( state ) );
      }
    }

    private static Bitmap PaintPart( Theme theme, string part, string state )
    {
      switch( part )
      {
        case "button":
          {
            // Any other state name paints the normal button.
            int flags = ( state == "hot" ) ? ButtonUIState.Hot : ( state == "pressed" ) ? ButtonUIState.Down : ( state == "disabled" ) ? ButtonUIState.Disabled : ButtonUIState.Normal;
            return Pixels.Draw( g => theme.PaintButton( g, new Rectangle( 0, 0, 60, 24 ), new ButtonUIState( flags ), SystemColors.ControlText, SystemColors.Control, 1d ), 60, 24 );
          }
        case "checkbox":
          {
            // No Checked flag is set, so every state here is an unchecked box. 0 is the normal
            // state.
            int flags = ( state == "hot" ) ? CheckBoxUIState.Hot : ( state == "pressed" ) ? CheckBoxUIState.Down : ( state == "disabled" ) ? CheckBoxUIState.Disabled : 0;
            return Pixels.Draw( g =>
            {
              Rectangle box = Rectangle.Empty, text = Rectangle.Empty;
              // The box comes from the theme's layout of a 40×17 area, and only the box is
              // painted.
              theme.CalculateCheckBoxRectangles( new Rectangle( 0, 0, 40, 17 ), new CheckBoxUIState( flags ), ContentAlignment.MiddleLeft, false, ref box, ref text );
              theme.PaintCheckBox( g, box, new CheckBoxUIState( flags ), SystemColors.ControlText, SystemColors.Window, 1d );
            }, 40, 17 );
          }
        default:
          {
            // hot/pressed on the thumb; disabled on the whole bar; "arrow": the previous button pressed.
            int flags = ( state == "hot" ) ? ScrollBarUIState.ThumbHot : ( state == "pressed" ) ? ScrollBarUIState.ThumbDown : ( state == "disabled" ) ? ScrollBarUIState.Disabled : ( state == "arrow" ) ? ScrollBarUIState.PreviousButtonDown : 0;
            ScrollBarUIState uiState = new ScrollBarUIState( flags );
            return Pixels.Draw( g =>
            {
              Rectangle bar = new Rectangle( 0, 0, 150, 17 );
              Rectangle pb = Rectangle.Empty, ps = Rectangle.Empty, th = Rectangle.Empty, ns = Rectangle.Empty, nb = Rectangle.Empty;
              theme.CalculateHorizontalScrollBarRectangles( bar, uiState, false, 0, 100, 40, 30, ref pb, ref ps, ref th, ref ns, ref nb );
              theme.PaintHorizontalScrollBar( g, bar, uiState, SystemColors.ControlText, SystemColors.Control, 1d, pb, ps, th, ns, nb );
            }, 150, 17 );
          }
      }
    }
  }
}
