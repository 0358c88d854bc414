/*
 * Static helpers that paint borders, boxes, lines, fills, gradients, images and glyph text with
 * GDI+, and that XOR-invert a drag frame with GDI. The opacity overloads for borders, boxes, lines
 * and fills multiply the color's alpha by the opacity and take its RGB from GetNearestColor; they
 * draw nothing when the color equals Color.Empty or Color.Transparent. Image drawing funnels into
 * DrawStretchImage, which hands off to DrawTileImage or DrawTrueImage, and disabled images pass
 * through grey color matrices. The move frame selects a pattern brush into a device context and
 * inverts each edge; the brush is built once, under a lock, and shared by every call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

using Xceed.Utils.Win32;

namespace Xceed.Utils.Drawing
{
  /// <summary>
  /// Holds only static members; the private constructor below means no instance can be created.
  /// </summary>
  internal sealed class DrawTool
  {
    /// <summary>
    /// Private and empty, so callers can only reach the static helpers.
    /// </summary>
    private DrawTool()
    {
    }

    /// <summary>
    /// Graphics.GetNearestColor, except under Mono, whose GetNearestColor ignores its argument and
    /// answers transparent black: there the color is kept as is.
    /// </summary>
    internal static Color GetNearestColor( Graphics graphics, Color color )
    {
      // Under Mono the caller's color is returned unchanged, so its RGB survives the
      // Color.FromArgb(alpha, color) calls that the opacity overloads make.
      if( DrawTool.IsMonoRuntime )
        return color;

      return graphics.GetNearestColor( color );
    }

    /// <summary>
    /// Type.GetType returns non-null for "Mono.Runtime" only when running on Mono. The check runs
    /// once, when the type is initialized, and the result is reused by every GetNearestColor call.
    /// </summary>
    private static readonly bool IsMonoRuntime = ( Type.GetType( "Mono.Runtime" ) != null );

    /// <summary>
    /// Draws a one-pixel frame just inside the rectangle: the bottom and right edges use
    /// rightBottomColor, the top and left edges use leftTopColor. Every segment goes through the
    /// opacity overload of DrawSolidColorLines with opacity 1, so GetNearestColor still applies.
    /// </summary>
    public static void DrawSolidBorder( Graphics graphics, Rectangle rectangle, Color leftTopColor, Color rightBottomColor )
    {
      // leftTop holds the bottom-left corner. For rectangle (10,20,5,4) the four points are
      // (10,23), (10,20), (14,20) and (14,23), because Right and Bottom are exclusive and the
      // frame stays inside.
      Point leftTop = new Point( rectangle.X, rectangle.Y + rectangle.Height - 1 );
      Point topLeft = new Point( rectangle.X, rectangle.Y );
      Point topRight = new Point( rectangle.X + rectangle.Width - 1, rectangle.Y );
      Point rightBottom = new Point( rectangle.X + rectangle.Width - 1, rectangle.Y + rectangle.Height - 1 );

      // The bottom and right edges are drawn first and own both shared corners. In the example,
      // the bottom runs from (10,23) to (14,23) and the right edge from (14,20) to (14,23).
      DrawSolidColorLines( graphics, leftTop, rightBottom, rightBottomColor, 1 );
      DrawSolidColorLines( graphics, topRight, rightBottom, rightBottomColor, 1 );

      // Pulling these points back by one pixel keeps the top and left edges off the corners
      // already painted. A semi-transparent color would otherwise blend twice there. In the
      // example, left becomes (10,20)-(10,22) and top becomes (10,20)-(13,20).
      leftTop.Y--;
      topRight.X--;
      DrawSolidColorLines( graphics, topLeft, leftTop, leftTopColor, 1 );
      DrawSolidColorLines( graphics, topLeft, topRight, leftTopColor, 1 );
    }
    /// <summary>
    /// Builds each color's alpha from the opacity and its RGB from the nearest color, then passes
    /// them to the four-color rectangle overload.
    /// </summary>
    public static void DrawSolidBorder( Graphics graphics, Point topLeft, Point bottomRight, Color leftTopColor, Color rightBottomColor, double opacity )
    {
      DrawSolidBorder(
        graphics,
        new Rectangle(
          topLeft.X, topLeft.Y,
          topLeft.X - bottomRight.X, topLeft.Y - bottomRight.Y ),
        Color.FromArgb( ( int )( leftTopColor.A * opacity ), DrawTool.GetNearestColor( graphics, leftTopColor ) ),
        Color.FromArgb( ( int )( rightBottomColor.A * opacity ), DrawTool.GetNearestColor( graphics, rightBottomColor ) ) );
    }

    /// <summary>
    /// Scales the alpha by truncation, for example A 255 with opacity 0.5 gives 127. An opacity
    /// outside 0..1 can push the alpha past 0..255, and Color.FromArgb then throws
    /// ArgumentException.
    /// </summary>
    public static void DrawSolidBorder( Graphics graphics, Rectangle rectangle, Color leftTopColor, Color rightBottomColor, double opacity )
    {
      leftTopColor = Color.FromArgb( ( int )( leftTopColor.A * opacity ), DrawTool.GetNearestColor( graphics, leftTopColor ) );
      rightBottomColor = Color.FromArgb( ( int )( rightBottomColor.A * opacity ), DrawTool.GetNearestColor( graphics, rightBottomColor ) );

      DrawSolidBorder( graphics, rectangle, leftTopColor, rightBottomColor );
    }

    /// <summary>
    /// Uses the system frame border size as the thickness of each edge.
    /// </summary>
    public static void DrawWindowMoveFrame( Rectangle rectangle )
    {
      DrawWindowMoveFrame( rectangle, SystemInformation.FrameBorderSize );
    }

    /// <summary>
    /// Uses the same thickness for the horizontal and the vertical edges.
    /// </summary>
    public static void DrawWindowMoveFrame( Rectangle rectangle, int thickness )
    {
      DrawWindowMoveFrame( rectangle, new Size( thickness, thickness ) );
    }

    /// <summary>
    /// Draws straight onto the whole desktop, so the frame can span any window. Because the edges
    /// are inverted, a second call with the same rectangle and thickness erases the frame.
    /// </summary>
    public static void DrawWindowMoveFrame( Rectangle rectangle, Size thickness )
    {
      // Under Mono there is no desktop window DC to invert: no frame is drawn.
      if( ( System.Environment.OSVersion.Platform == PlatformID.Unix ) || ( System.Environment.OSVersion.Platform == PlatformID.MacOSX ) )
        return;

      IntPtr hwnd = User32.GetDesktopWindow();
      // The device context covers the desktop window; the cache and lock-update options are
      // combined into one flags value.
      IntPtr hdc = User32.GetDCEx( hwnd, IntPtr.Zero, DeviceContextOption.DCX_WINDOW | DeviceContextOption.DCX_CACHE | DeviceContextOption.DCX_LOCKWINDOWUPDATE );

      try
      {
        DrawWindowMoveFrame( hdc, rectangle, thickness );
      }
      finally
      {
        // Runs in finally, so the desktop DC is released even when drawing throws.
        User32.ReleaseDC( hwnd, hdc );
      }
    }

    public static void DrawWindowMoveFrame( Graphics graphics, Rectangle rectangle )
    {
      DrawWindowMoveFrame( graphics, rectangle, SystemInformation.FrameBorderSize );
    }

    public static void DrawWindowMoveFrame( Graphics graphics, Rectangle rectangle, int thickness )
    {
      DrawWindowMoveFrame( graphics, rectangle, new Size( thickness, thickness ) );
    }

    /// <summary>
    /// Borrows the Graphics object's native HDC for the duration of the inversion. A null Graphics
    /// throws ArgumentNullException before anything is drawn.
    /// </summary>
    public static void DrawWindowMoveFrame( Graphics graphics, Rectangle rectangle, Size thickness )
    {
      if( graphics == null )
        throw new ArgumentNullException( "graphics" );

      // The Graphics object must not be used between GetHdc and ReleaseHdc, which is why the call
      // is wrapped in try/finally.
      IntPtr deviceContext = graphics.GetHdc();

      try
      {
        DrawWindowMoveFrame( deviceContext, rectangle, thickness );
      }
      finally
      {
        graphics.ReleaseHdc( deviceContext );
      }
    }

    /// <summary>
    /// Core of the move-frame overloads. It selects the shared pattern brush, inverts each edge
    /// rectangle with it, and then puts the original brush back.
    /// </summary>
    public static void DrawWindowMoveFrame( IntPtr deviceContext, Rectangle rectangle, Size thickness )
    {
      if( deviceContext == IntPtr.Zero )
        throw new ArgumentNullException( "deviceContext" );

      // Rectangle.IsEmpty is true only when X, Y, Width and Height are all zero, and Size.IsEmpty
      // only when both parts are zero. So (5,5,0,0) or a thickness of (0,3) still reach PatBlt.
      if( ( rectangle.IsEmpty ) || ( thickness.IsEmpty ) )
        return;

      // SelectObject returns the previously selected brush, which is kept so it can be restored.
      IntPtr oldBrush = Gdi32.SelectObject( deviceContext, DrawTool.WindowMoveFrameBrush );

      try
      {
        foreach( Rectangle edge in DrawTool.GetRectanglesFromThickness( rectangle, thickness ) )
        {
          // PATINVERT XORs the selected brush pattern with the destination pixels. That is why the
          // edge rectangles must not overlap: an overlap would be inverted twice and return to its
          // original pixels.
          Gdi32.PatBlt( deviceContext, edge.Left, edge.Top, edge.Width, edge.Height, PatBltOption.PATINVERT );
        }
      }
      finally
      {
        // Restores the DC's original brush even if a PatBlt call throws.
        Gdi32.SelectObject( deviceContext, oldBrush );
      }
    }

    /// <summary>
    /// Splits the frame into top, bottom, left and right strips that do not overlap. For
    /// (0,0,100,50) with thickness (4,4) the strips are (0,0,100,4), (0,46,100,4), (0,4,4,42) and
    /// (96,4,4,42).
    /// </summary>
    private static Rectangle[] GetRectanglesFromThickness( Rectangle rectangle, Size thickness )
    {
      Rectangle[] thicknessRect = null;
      // When the thicknesses leave no interior, the whole rectangle is returned as one block to
      // invert. For example, width 8 with thickness width 4 gives 8 <= 8.
      if( ( rectangle.Width <= ( thickness.Width * 2 ) ) || ( rectangle.Height <= ( thickness.Height * 2 ) ) )
      {
        thicknessRect = new Rectangle[] { rectangle };
      }
      else
      {
        thicknessRect = new Rectangle[ 4 ];
        thicknessRect[ 0 ] = rectangle;
        thicknessRect[ 0 ].Height = thickness.Height;
        thicknessRect[ 1 ] = rectangle;
        thicknessRect[ 1 ].Y = rectangle.Bottom - thickness.Height;
        thicknessRect[ 1 ].Height = thickness.Height;
        thicknessRect[ 2 ] = rectangle;
        thicknessRect[ 2 ].Width = thickness.Width;
        // The side strips start below the top strip and lose two thicknesses of height, so none of
        // the four strips overlap.
        thicknessRect[ 2 ].Y += thickness.Height;
        thicknessRect[ 2 ].Height -= ( thickness.Height * 2 );
        thicknessRect[ 3 ] = rectangle;
        thicknessRect[ 3 ].X = rectangle.Right - thickness.Width;
        thicknessRect[ 3 ].Width = thickness.Width;
        thicknessRect[ 3 ].Y += thickness.Height;
        thicknessRect[ 3 ].Height -= ( thickness.Height * 2 );
      }
      return thicknessRect;
    }

    /// <summary>
    /// Lazily creates the pattern brush on first use. The lock stops two threads from each creating
    /// one.
    /// </summary>
    private static IntPtr WindowMoveFrameBrush
    {
      get
      {
        lock( _windowMoveFrameBrushMonitor )
        {
          // If either GDI call fails, the field stays IntPtr.Zero and the next access tries again.
          // Callers can therefore receive IntPtr.Zero.
          if( _windowMoveFrameBrush == IntPtr.Zero )
          {
            // An 8 by 8 monochrome bitmap (one plane, one bit per pixel) built from eight rows of
            // pattern data.
            IntPtr bitmapMask = Gdi32.CreateBitmap( 8, 8, 1, 1, new short[] { 0x55, 0xaa, 0x55, 0xaa, 0x55, 0xaa, 0x55, 0xaa } );
            if( bitmapMask != IntPtr.Zero )
            {
              try
              {
                _windowMoveFrameBrush = Gdi32.CreatePatternBrush( bitmapMask );
              }
              finally
              {
                // The mask bitmap is deleted in finally, whether or not CreatePatternBrush
                // succeeded.
                Gdi32.DeleteObject( bitmapMask );
              }
            }
          }
        }
        return _windowMoveFrameBrush;
      }
    }

    /// <summary>
    /// Forwards with opacity 1, so both frames keep their colors' own alpha.
    /// </summary>
    public static void DrawThreeDimensionalBorder( Graphics graphics, Rectangle rectangle, Color leftTopColor, Color rightBottomColor, Color insideLeftTopColor, Color insideRightBottomColor )
    {
      DrawThreeDimensionalBorder( graphics, rectangle, leftTopColor, rightBottomColor, insideLeftTopColor, insideRightBottomColor, 1 );
    }

    /// <summary>
    /// Applies opacity and nearest-color to all four colors up front. It then forwards with opacity
    /// 1, so the alpha is not scaled a second time.
    /// </summary>
    public static void DrawThreeDimensionalBorder( Graphics graphics, Point topLeft, Point bottomRight, Color leftTopColor, Color rightBottomColor, Color insideLeftTopColor, Color insideRightBottomColor, double opacity )
    {
      DrawThreeDimensionalBorder(
        graphics,
        new Rectangle(
          topLeft.X, topLeft.Y,
          topLeft.X - bottomRight.X, topLeft.Y - bottomRight.Y ),
        Color.FromArgb( ( int )( leftTopColor.A * opacity ), DrawTool.GetNearestColor( graphics, leftTopColor ) ),
        Color.FromArgb( ( int )( rightBottomColor.A * opacity ), DrawTool.GetNearestColor( graphics, rightBottomColor ) ),
        Color.FromArgb( ( int )( insideLeftTopColor.A * opacity ), DrawTool.GetNearestColor( graphics, insideLeftTopColor ) ),
        Color.FromArgb( ( int )( insideRightBottomColor.A * opacity ), DrawTool.GetNearestColor( graphics, insideRightBottomColor ) ), 1 );
    }

    /// <summary>
    /// Draws two nested one-pixel frames. For (0,0,10,10) the outer frame takes the outer colors
    /// and the inner frame is (1,1,8,8) with the inside colors, both scaled by the same opacity.
    /// </summary>
    public static void DrawThreeDimensionalBorder( Graphics graphics, Rectangle rectangle, Color leftTopColor, Color rightBottomColor, Color insideLeftTopColor, Color insideRightBottomColor, double opacity )
    {
      DrawSolidBorder( graphics, rectangle, leftTopColor, rightBottomColor, opacity );

      // Each side shrinks by one pixel. A rectangle 2 or fewer pixels wide or high gives the inner
      // frame a zero or negative size.
      DrawSolidBorder(
        graphics,
        new Rectangle( rectangle.Left + 1, rectangle.Top + 1, rectangle.Width - 2, rectangle.Height - 2 ),
        insideLeftTopColor, insideRightBottomColor, opacity );
    }

    /// <summary>
    /// Outlines the rectangle with a one-pixel pen. Graphics.DrawRectangle includes the right and
    /// bottom coordinates, so (0,0,10,10) covers pixels 0 through 10 on each axis, one more than
    /// the DrawSolidBorder frame.
    /// </summary>
    public static void DrawSolidColorBox( Color color, Graphics graphics, Rectangle rectangle )
    {
      // Color equality also compares known-color identity, so only the named Color.Empty and
      // Color.Transparent values are skipped here.
      if( ( color != Color.Empty ) && ( color != Color.Transparent ) )
      {
        using( Pen pen = new Pen( color ) )
        {
          graphics.DrawRectangle( pen, rectangle );
        }
      }
    }

    /// <summary>
    /// Same outline as the plain overload, with the alpha scaled by the opacity and the RGB taken
    /// from GetNearestColor first.
    /// </summary>
    public static void DrawSolidColorBox( Graphics graphics, Rectangle rectangle, Color color, double opacity )
    {
      color = Color.FromArgb( ( int )( color.A * opacity ), DrawTool.GetNearestColor( graphics, color ) );

      if( ( color != Color.Empty ) && ( color != Color.Transparent ) )
      {
        using( Pen pen = new Pen( color ) )
        {
          graphics.DrawRectangle( pen, rectangle );
        }
      }
    }

    /// <summary>
    /// Axis-aligned segments are filled as a rectangle so that both end points are included; other
    /// segments are drawn with a one-pixel pen.
    /// </summary>
    public static void DrawSolidColorLines( Graphics graphics, Point point1, Point point2, Color color )
    {
      if( ( color != Color.Empty ) && ( color != Color.Transparent ) )
      {
        // Expects point1 to be the top or left end. The fill size is point2 minus point1 plus one,
        // so reversed points give a width or height of zero or less.
        if( ( point1.X == point2.X ) || ( point1.Y == point2.Y ) )
        {
          using( Brush brush = new SolidBrush( color ) )
          {
            // The plus one counts both end points. From (10,23) to (14,23) the fill is 5 by 1
            // pixels starting at (10,23).
            graphics.FillRectangle( brush, point1.X, point1.Y, ( point2.X - point1.X ) + 1, ( point2.Y - point1.Y ) + 1 );
          }
        }
        else
        {
          // Diagonal segments fall back to Graphics.DrawLine with a default-width pen.
          using( Pen pen = new Pen( color ) )
          {
            graphics.DrawLine( pen, point1, point2 );
          }
        }
      }
    }

    /// <summary>
    /// Like the plain overload, after scaling the alpha by the opacity and taking the RGB from
    /// GetNearestColor. DrawSolidBorder calls this overload with opacity 1.
    /// </summary>
    public static void DrawSolidColorLines( Graphics graphics, Point point1, Point point2, Color color, double opacity )
    {
      color = Color.FromArgb( ( int )( color.A * opacity ), DrawTool.GetNearestColor( graphics, color ) );

      if( ( color != Color.Empty ) && ( color != Color.Transparent ) )
      {
        if( ( point1.X == point2.X ) || ( point1.Y == point2.Y ) )
        {
          using( Brush brush = new SolidBrush( color ) )
          {
            graphics.FillRectangle( brush, point1.X, point1.Y, ( point2.X - point1.X ) + 1, ( point2.Y - point1.Y ) + 1 );
          }
        }
        else
        {
          using( Pen pen = new Pen( color ) )
          {
            graphics.DrawLine( pen, point1, point2 );
          }
        }
      }
    }

    /// <summary>
    /// Draws a connected polyline through the points in order. Graphics.DrawLines throws
    /// ArgumentException when fewer than two points are given.
    /// </summary>
    public static void DrawSolidColorLines( Graphics graphics, Point[] points, Color color )
    {
      if( ( color != Color.Empty ) && ( color != Color.Transparent ) )
      {
        using( Pen pen = new Pen( color ) )
        {
          // Unlike the two-point overloads, axis-aligned runs here are drawn with the pen, not
          // filled.
          graphics.DrawLines( pen, points );
        }
      }
    }

    /// <summary>
    /// Polyline version with opacity: the alpha is scaled and the RGB comes from GetNearestColor
    /// before the pen is built.
    /// </summary>
    public static void DrawSolidColorLines( Graphics graphics, Point[] points, Color color, double opacity )
    {
      color = Color.FromArgb( ( int )( color.A * opacity ), DrawTool.GetNearestColor( graphics, color ) );

      if( ( color != Color.Empty ) && ( color != Color.Transparent ) )
      {
        using( Pen pen = new Pen( color ) )
        {
          graphics.DrawLines( pen, points );
        }
      }
    }

    /// <summary>
    /// Fills the rectangle with a solid brush. Nothing is drawn when the width or height is zero or
    /// negative, or when the color is Color.Empty or Color.Transparent.
    /// </summary>
    public static void DrawSolidColor( Graphics graphics, Rectangle rectangle, Color color )
    {
      if( ( rectangle.Width > 0 && rectangle.Height > 0 ) && ( color != Color.Empty ) && ( color != Color.Transparent ) )
      {
        using( SolidBrush solidBrush = new SolidBrush( color ) )
        {
          graphics.FillRectangle( solidBrush, rectangle );
        }
      }
    }

    /// <summary>
    /// The size test and the color test run before the opacity is applied. The point pair is turned
    /// into a Rectangle from topLeft.
    /// </summary>
    public static void DrawSolidColor( Graphics graphics, Point topLeft, Point bottomRight, Color color, double opacity )
    {
      Rectangle rectangle = new Rectangle( topLeft.X, topLeft.Y, topLeft.X - bottomRight.X, topLeft.Y - bottomRight.Y );
      if( ( rectangle.Width > 0 && rectangle.Height > 0 ) && ( color != Color.Empty ) && ( color != Color.Transparent ) )
      {
        color = Color.FromArgb( ( int )( color.A * opacity ), DrawTool.GetNearestColor( graphics, color ) );

        using( SolidBrush solidBrush = new SolidBrush( color ) )
        {
          graphics.FillRectangle( solidBrush, rectangle );
        }
      }
    }

    /// <summary>
    /// The checks run on the caller's color, and only then are the opacity and nearest color
    /// applied.
    /// </summary>
    public static void DrawSolidColor( Graphics graphics, Rectangle rectangle, Color color, double opacity )
    {
      if( ( rectangle.Width > 0 && rectangle.Height > 0 ) && ( color != Color.Empty ) && ( color != Color.Transparent ) )
      {
        color = Color.FromArgb( ( int )( color.A * opacity ), DrawTool.GetNearestColor( graphics, color ) );

        using( SolidBrush solidBrush = new SolidBrush( color ) )
        {
          graphics.FillRectangle( solidBrush, rectangle );
        }
      }
    }

    /// <summary>
    /// Paints a two-color gradient in one of four directions and returns early when the rectangle
    /// is smaller than one pixel. In the Vertical and Horizontal modes, the first and last pixel
    /// rows or columns are filled solid so the exact end colors appear there.
    /// </summary>
    public static void DrawGradient( Graphics graphics, Rectangle rectangle, Color color1, Color color2, GradientStyle gradientStyle, double opacity )
    {
      int height = rectangle.Height;

      if( ( height < 1 ) || ( rectangle.Width < 1 ) )
        return;

      // Only the alpha is scaled, for example 200 times 0.5 gives 100. Unlike the border and fill
      // helpers, the RGB is used as given, without GetNearestColor.
      Color bgColor1 = Color.FromArgb( ( int )( color1.A * opacity ), ( int )color1.R, ( int )color1.G, ( int )( color1.B ) );
      Color bgColor2 = Color.FromArgb( ( int )( color2.A * opacity ), ( int )color2.R, ( int )color2.G, ( int )( color2.B ) );

      if( gradientStyle == GradientStyle.Vertical )
      {
        // A one-pixel-high band cannot show a gradient, so it is filled with the channel average
        // of both colors. For example, (255,200,0,0) and (255,0,0,101) give (255,100,0,50).
        if( height == 1 )
        {
          // Background height is only 1px, we need to merge the colors to show something.
          using( SolidBrush brush = new SolidBrush( DrawTool.MergeColors( new Color[] { bgColor1, bgColor2 } ) ) )
          {
            Rectangle bg = new Rectangle( rectangle.Left, rectangle.Top, rectangle.Width, 1 );
            graphics.FillRectangle( brush, bg );
          }
          return;
        }

        // Fill the top most line with bgColor1
        using( SolidBrush aTopBrush = new SolidBrush( bgColor1 ) )
        {
          Rectangle aTopBg = new Rectangle( rectangle.Left, rectangle.Top, rectangle.Width, 1 );
          graphics.FillRectangle( aTopBrush, aTopBg );
        }

        // Fill the bottom most line with bgColor2
        using( SolidBrush aBottomBrush = new SolidBrush( bgColor2 ) )
        {
          Rectangle aBottomBg = new Rectangle( rectangle.Left, rectangle.Bottom - 1, rectangle.Width, 1 );
          graphics.FillRectangle( aBottomBrush, aBottomBg );
        }

        // Gradient the middle.
        Rectangle middle = new Rectangle( rectangle.X, rectangle.Y + 1, rectangle.Width, height - 2 );
        // At height 2 the middle has height 0, so only the two solid rows are drawn.
        if( ( middle.Height >= 1 ) && ( middle.Width >= 1 ) )
        {
          // The brush spans the whole rectangle, not just the middle, so the middle rows take
          // their colors from their position within the full height.
          using( LinearGradientBrush linGrBrush = new LinearGradientBrush( rectangle, bgColor1, bgColor2, LinearGradientMode.Vertical ) )
          {
            graphics.FillRectangle( linGrBrush, middle );
          }
        }
      }
      else if( gradientStyle == GradientStyle.Horizontal )
      {
        // Gradient the middle.
        Rectangle middle = new Rectangle( rectangle.X + 1, rectangle.Y, rectangle.Width - 2, rectangle.Height );
        // At width 1 or 2 the middle width is negative or zero. Both the gradient and the left
        // column are then skipped, and only the right column is painted, in bgColor2.
        if( middle.Width > 0 )
        {
          using( LinearGradientBrush linGrBrush = new LinearGradientBrush( rectangle, bgColor1, bgColor2, LinearGradientMode.Horizontal ) )
          {
            graphics.FillRectangle( linGrBrush, middle );
          }

          // Fill the left most line with the color of bgColor1
          using( SolidBrush leftBrush = new SolidBrush( bgColor1 ) )
          {
            Rectangle left = new Rectangle( rectangle.Left, rectangle.Top, 1, rectangle.Height );
            graphics.FillRectangle( leftBrush, left );
          }
        }

        // Fill the right most line with the color of bgColor2
        using( SolidBrush rightBrush = new SolidBrush( bgColor2 ) )
        {
          // Always filled, even when the middle was skipped.
          Rectangle right = new Rectangle( rectangle.Right - 1, rectangle.Top, 1, rectangle.Height );
          graphics.FillRectangle( rightBrush, right );
        }
      }
      else if( gradientStyle == GradientStyle.DiagonalUp )
      {
        // Runs from the top-left to the bottom-right corner. The earlier size check ensures the
        // two points differ, which LinearGradientBrush requires.
        Point pt1 = rectangle.Location;
        Point pt2 = new Point( rectangle.Right, rectangle.Bottom );

        using( LinearGradientBrush linGrBrush = new LinearGradientBrush( pt1, pt2, bgColor1, bgColor2 ) )
        {
          graphics.FillRectangle( linGrBrush, rectangle );
        }
      }
      else if( gradientStyle == GradientStyle.DiagonalDown )
      {
        // Runs from the top-right to the bottom-left corner. Any gradientStyle other than the four
        // handled here draws nothing.
        Point pt1 = new Point( rectangle.Right, rectangle.Top );
        Point pt2 = new Point( rectangle.Left, rectangle.Bottom );

        using( LinearGradientBrush linGrBrush = new LinearGradientBrush( pt1, pt2, bgColor1, bgColor2 ) )
        {
          graphics.FillRectangle( linGrBrush, rectangle );
        }
      }
    }

    /// <summary>
    /// Draws a multi-stop gradient as consecutive two-color bands, one for each pair of
    /// neighbouring offsets. offsets sets the stop count, so colors must have at least as many
    /// entries, or indexing throws IndexOutOfRangeException.
    /// </summary>
    public static void DrawGradientMap( Graphics graphics, Rectangle rectangle, GradientStyle gradientStyle, double[] offsets, Color[] colors )
    {
      int colorsCount = offsets.Length;
      if( colorsCount == 0 )
        return;

      // A single stop is drawn as a one-pixel line across the rectangle at that offset, in the
      // stop's color.
      if( colorsCount == 1 )
      {
        double offset = offsets[ 0 ];
        Color color = colors[ 0 ];

        if( gradientStyle == GradientStyle.Vertical )
        {
          // The offset is a fraction of the height. With Y 10, height 100 and offset 0.25 the line
          // sits at (int)35 = 35.
          int heightOffsetRound = ( int )( rectangle.Y + rectangle.Height * offset );
          DrawTool.DrawSolidColorLines(
            graphics,
            new Point[] { new Point( rectangle.Left, heightOffsetRound ), new Point( rectangle.Right, heightOffsetRound ) },
            color );
        }
        else
        {
          int widthOffsetRound = ( int )( rectangle.X + rectangle.Width * offset );

          DrawTool.DrawSolidColorLines(
            graphics,
            new Point[] { new Point( widthOffsetRound, rectangle.Top ), new Point( widthOffsetRound, rectangle.Bottom ) },
            color );
        }
      }
      else
      {
        // Vertical styles stack the bands top to bottom. Every other style goes to the horizontal
        // branch and passes its own style on to DrawGradient.
        if( gradientStyle == GradientStyle.Vertical )
        {
          // Start at the level 0
          double offsetCur = offsets[ 0 ];
          Color colorCur = colors[ 0 ];

          int heightRealCur = ( int )( rectangle.Y + rectangle.Height * offsetCur );

          // Each pass draws one band from the previous stop to stop i, then makes stop i the start
          // of the next band. With rectangle (0,0,50,100), offsets {0,0.5,1} and colors {A,B,C},
          // this gives rows 0-50 from A to B and rows 50-100 from B to C.
          for( int i = 1; i < colorsCount; i++ )
          {
            Color color1 = colorCur;

            double offset2 = offsets[ i ];
            Color color2 = colors[ i ];

            int heightReal1 = heightRealCur;
            int heightReal2 = ( int )( rectangle.Bottom * offset2 );

            Rectangle rectGradient = Rectangle.FromLTRB( rectangle.Left, heightReal1, rectangle.Right, heightReal2 );

            // Opacity 1 keeps each stop's alpha. DrawGradient returns without drawing when a band
            // is less than one pixel high, for example when two offsets are equal.
            DrawTool.DrawGradient( graphics, rectGradient, color1, color2, gradientStyle, 1 );

            // Move to the next level
            offsetCur = offset2;
            colorCur = color2;
            heightRealCur = heightReal2;

            // Stops the loop once a band end lies past the rectangle's bottom, so later stops are
            // not drawn.
            if( heightRealCur > rectangle.Bottom )
              break;
          }
        }
        else
        {
          // Start at the level 0
          double offsetCur = offsets[ 0 ];
          Color colorCur = colors[ 0 ];

          int widthRealCur = ( int )( rectangle.X + rectangle.Width * offsetCur );

          // Same walk as the vertical branch, but along the width, with each band spanning the
          // rectangle's full height.
          for( int i = 1; i < colorsCount; i++ )
          {
            Color color1 = colorCur;

            double offset2 = offsets[ i ];
            Color color2 = colors[ i ];

            int widthReal1 = widthRealCur;
            int widthReal2 = ( int )( rectangle.Right * offset2 );

            Rectangle rectGradient = Rectangle.FromLTRB( widthReal1, rectangle.Top, widthReal2, rectangle.Bottom );

            DrawTool.DrawGradient( graphics, rectGradient, color1, color2, gradientStyle, 1 );

            // Move to the next level
            offsetCur = offset2;
            colorCur = color2;
            widthRealCur = widthReal2;

            if( widthRealCur > rectangle.Right )
              break;
          }
        }
      }
    }

    /// <summary>
    /// Returns a glyphSize rectangle positioned inside rectangle according to alignment. TopLeft
    /// and any value without a case keep the rectangle's top-left corner.
    /// </summary>
    public static Rectangle CalculateGlyphWithAlign( Rectangle rectangle, Size glyphSize, ContentAlignment alignment )
    {
      var top = rectangle.Top;
      var left = rectangle.Left;

      // Centering uses integer division. For rectangle (0,0,20,10) and glyph (8,4), MiddleCenter
      // gives left 6 and top 3. A glyph larger than the rectangle gets a negative offset, for
      // example (10-15)/2 = -2.
      switch( alignment )
      {
        case ContentAlignment.BottomCenter:
          top = rectangle.Bottom - glyphSize.Height;
          left += ( rectangle.Width - glyphSize.Width ) / 2;
          break;

        case ContentAlignment.BottomLeft:
          top = rectangle.Bottom - glyphSize.Height;
          break;

        case ContentAlignment.BottomRight:
          top = rectangle.Bottom - glyphSize.Height;
          left = rectangle.Right - glyphSize.Width;
          break;

        case ContentAlignment.MiddleRight:
          top += ( rectangle.Height - glyphSize.Height ) / 2;
          left = rectangle.Right - glyphSize.Width;
          break;

        case ContentAlignment.MiddleCenter:
          top += ( rectangle.Height - glyphSize.Height ) / 2;
          left += ( rectangle.Width - glyphSize.Width ) / 2;
          break;

        case ContentAlignment.MiddleLeft:
          top += ( rectangle.Height - glyphSize.Height ) / 2;
          break;

        case ContentAlignment.TopCenter:
          left += ( rectangle.Width - glyphSize.Width ) / 2;
          break;

        case ContentAlignment.TopRight:
          left = rectangle.Right - glyphSize.Width;
          break;
      }

      return new Rectangle( left, top, glyphSize.Width, glyphSize.Height );
    }

    /// <summary>
    /// Draws the image at its natural size when the Align style is used, without keeping the aspect
    /// ratio. A null image draws nothing.
    /// </summary>
    public static void DrawImage( Graphics graphics, Rectangle rectangle, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
    {
      if( backGroundImage == null )
        return;

      DrawImage( graphics, rectangle, backGroundImage, backGroundImageAlignment, backGroundImageStyle, enabled, opacity, false, backGroundImage.Size );
    }

    /// <summary>
    /// Dispatches on the image style: Stretch scales the whole image into rectangle, Tile repeats
    /// it, and Align places it at paintSize. Any other ImageStyle value draws nothing.
    /// </summary>
    public static void DrawImage( Graphics graphics, Rectangle rectangle, Image backGroundImage, ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity, bool preserveImageAspectRatio, Size paintSize )
    {
      if( backGroundImage == null )
        return;

      if( backGroundImageStyle == ImageStyle.Stretch )
      {
        DrawStretchImage( graphics, new Rectangle( 0, 0, backGroundImage.Width, backGroundImage.Height ), rectangle, backGroundImage, enabled, opacity, preserveImageAspectRatio );
      }
      else if( backGroundImageStyle == ImageStyle.Tile )
      {
        DrawTileImage( graphics, new Rectangle( 0, 0, backGroundImage.Width, backGroundImage.Height ), rectangle, backGroundImage, enabled, opacity );
      }
      else if( backGroundImageStyle == ImageStyle.Align )
      {
        DrawTrueImage( graphics, rectangle, backGroundImage, backGroundImageAlignment, enabled, opacity, paintSize );
      }
    }

    /// <summary>
    /// Scales imageSize by the smaller of the two ratios of available size to image size, so the
    /// result fits availableSize and keeps the proportions.
    /// </summary>
    internal static Size GetAspectRatioSize( Size availableSize, Size imageSize )
    {
      double widthWantedHeightWanted = ( double )availableSize.Width;
      double heightWantedHeightWanted = ( double )availableSize.Height;

      // We take the smallest height, compare to what the width will be
      // If the width is bigger then the specified from, we take that one instead

      double widthRatioWithHeightWanted = widthWantedHeightWanted / ( double )imageSize.Width;
      double hightRatioWithHeightWanted = heightWantedHeightWanted / ( double )imageSize.Height;

      double resultWidth;
      double resultHeight;
      // For available (100,50) and image (40,40) the ratios are 2.5 and 1.25. The smaller one,
      // 1.25, gives (50,50).
      if( widthRatioWithHeightWanted < hightRatioWithHeightWanted )
      {
        resultWidth = ( ( double )imageSize.Width * widthRatioWithHeightWanted );
        resultHeight = ( ( double )imageSize.Height * widthRatioWithHeightWanted );
      }
      else
      {
        resultWidth = ( ( double )imageSize.Width * hightRatioWithHeightWanted );
        resultHeight = ( ( double )imageSize.Height * hightRatioWithHeightWanted );
      }
      // Convert.ToInt32 rounds to the nearest integer and sends halves to the even neighbour, for
      // example 12.5 becomes 12.
      return new Size( Convert.ToInt32( resultWidth ), Convert.ToInt32( resultHeight ) );
    }

    /// <summary>
    /// Aligns the image at its own pixel size inside the rectangle. A null image draws nothing.
    /// </summary>
    public static void DrawTrueImage( Graphics graphics, Rectangle rectangle, Image skinImage, ContentAlignment alignment, bool enabled, double opacity )
    {
      if( skinImage == null )
        return;

      DrawTrueImage( graphics, rectangle, skinImage, alignment, enabled, opacity, skinImage.Size );
    }

    /// <summary>
    /// Positions a paintSize box inside rectangle with the same rules as CalculateGlyphWithAlign,
    /// then stretches the whole image into that box.
    /// </summary>
    public static void DrawTrueImage( Graphics graphics, Rectangle rectangle, Image skinImage, ContentAlignment alignment, bool enabled, double opacity, Size paintSize )
    {
      if( skinImage == null )
        return;

      int left = rectangle.Left;
      int top = rectangle.Top;

      switch( alignment )
      {
        case ContentAlignment.BottomCenter:
          top = ( rectangle.Bottom - paintSize.Height );
          left += ( rectangle.Width - paintSize.Width ) / 2;
          break;

        case ContentAlignment.BottomLeft:
          top = ( rectangle.Bottom - paintSize.Height );
          break;

        case ContentAlignment.BottomRight:
          top = ( rectangle.Bottom - paintSize.Height );
          left = ( rectangle.Right - paintSize.Width );
          break;

        case ContentAlignment.MiddleRight:
          top += ( ( rectangle.Height - paintSize.Height ) / 2 );
          left = ( rectangle.Right - paintSize.Width );
          break;

        case ContentAlignment.MiddleCenter:
          top += ( rectangle.Height - paintSize.Height ) / 2;
          left += ( rectangle.Width - paintSize.Width ) / 2;
          break;

        case ContentAlignment.MiddleLeft:
          top += ( rectangle.Height - paintSize.Height ) / 2;
          break;

        case ContentAlignment.TopCenter:
          left += ( rectangle.Width - paintSize.Width ) / 2;
          break;

        case ContentAlignment.TopRight:
          left = ( rectangle.Right - paintSize.Width );
          break;
      }

      // Passes preserveImageAspectRatio as false. That stops DrawStretchImage from calling back
      // into DrawTrueImage, because DrawStretchImage reaches this method only in its aspect-ratio
      // branch.
      DrawTool.DrawStretchImage( graphics, new Rectangle( 0, 0, skinImage.Width, skinImage.Height ), new Rectangle( left, top, paintSize.Width, paintSize.Height ), skinImage, enabled, opacity, false );
    }

    /// <summary>
    /// Copies the sourceBounds region into a temporary bitmap, applying opacity or the disabled
    /// matrix, and then fills destBounds with that bitmap repeated as a texture. sourceBounds must
    /// have a positive width and height, or the Bitmap constructor throws ArgumentException.
    /// </summary>
    public static void DrawTileImage( Graphics graphics, Rectangle sourceBounds, Rectangle destBounds, Image bitmap, bool enabled, double opacity )
    {
      using( Image tileImage = new Bitmap( sourceBounds.Width, sourceBounds.Height ) )
      {
        using( Graphics tmpGraphics = Graphics.FromImage( tileImage ) )
        {
          // Exact comparison: only an opacity of exactly 1 on an enabled image copies the pixels
          // unchanged.
          if( ( opacity == 1 ) && ( enabled ) )
          {
            tmpGraphics.DrawImage( bitmap, new Rectangle( 0, 0, sourceBounds.Width, sourceBounds.Height ), sourceBounds.Left, sourceBounds.Top, sourceBounds.Width, sourceBounds.Height, GraphicsUnit.Pixel );
          }
          else
          {
            if( enabled )
            {
              // An identity matrix except for the alpha scale, so the copied pixels keep their RGB
              // and have their alpha multiplied by the opacity.
              ColorMatrix nonDisabledOpacity = new ColorMatrix( new float[][]
                                    {
                                      new float[] {1, 0, 0, 0, 0},
                                        new float[] {0, 1, 0, 0, 0},
                                        new float[] {0, 0, 1, 0, 0},
                                        new float[] {0, 0, 0, ( float )opacity, 0},
                                        new float[] {0, 0, 0, 0, 1}
                                    } );

              using( ImageAttributes imageAttributes = new ImageAttributes() )
              {
                imageAttributes.SetColorMatrix( nonDisabledOpacity, ColorMatrixFlag.Default, ColorAdjustType.Bitmap );

                tmpGraphics.DrawImage( bitmap, new Rectangle( 0, 0, sourceBounds.Width, sourceBounds.Height ), sourceBounds.Left, sourceBounds.Top, sourceBounds.Width, sourceBounds.Height, GraphicsUnit.Pixel, imageAttributes );
              }
            }
            else
            {
              // The disabled attributes also carry the opacity. They are disposed once the
              // temporary tile has been drawn.
              using( ImageAttributes imageAttributes = DrawTool.GetDisabledImageAttributes( ( float )opacity ) )
              {
                tmpGraphics.DrawImage( bitmap, new Rectangle( 0, 0, sourceBounds.Width, sourceBounds.Height ), sourceBounds.Left, sourceBounds.Top, sourceBounds.Width, sourceBounds.Height, GraphicsUnit.Pixel, imageAttributes );
              }
            }
          }
        }

        // A TextureBrush tiles from the world-space origin. Shifting the origin to destBounds'
        // corner makes the first tile start exactly at destBounds' top-left.
        using( TextureBrush tileBrush = new TextureBrush( tileImage ) )
        {
          // Set the origin to the top left corner of the tile image
          graphics.TranslateTransform( destBounds.Left, destBounds.Top );
          // Fill an area large enough to never exhibit the tile seams
          graphics.FillRectangle( tileBrush, 0, 0, destBounds.Width, destBounds.Height );
          // Back to the regular origin
          graphics.TranslateTransform( -destBounds.Left, -destBounds.Top );
        }
      }
    }

    /// <summary>
    /// Stretches the whole image into destBounds without keeping its aspect ratio.
    /// </summary>
    public static void DrawStretchImage( Graphics graphics, Rectangle destBounds, Image image, bool enabled, double opacity )
    {
      if( image == null )
        return;

      DrawStretchImage( graphics, new Rectangle( 0, 0, image.Width, image.Height ), destBounds, image, enabled, 1, false );
    }

    /// <summary>
    /// Forwards to the full overload with aspect preservation turned off.
    /// </summary>
    public static void DrawStretchImage( Graphics graphics, Rectangle sourceBounds, Rectangle destBounds, Image image, bool enabled, double opacity )
    {
      DrawStretchImage( graphics, sourceBounds, destBounds, image, enabled, 1, false );
    }

    /// <summary>
    /// Draws the sourceBounds part of the image into destBounds, scaled, dimmed by opacity or
    /// greyed when disabled, or fitted and centered when preserveImageAspectRatio is set.
    /// </summary>
    public static void DrawStretchImage( Graphics graphics, Rectangle sourceBounds, Rectangle destBounds, Image image, bool enabled, double opacity, bool preserveImageAspectRatio )
    {
      // Returns early for a null image, a source with neither a positive width nor a positive
      // height, or a destination with no positive height.
      if( ( image == null )
          || ( ( sourceBounds.Width <= 0 ) && ( sourceBounds.Height <= 0 ) )
          || ( destBounds.Height <= 0 ) )
        return;

      // A one-pixel-wide destination the same height as the source is drawn by tiling. For source
      // (0,0,10,20) and dest (5,5,1,20), this paints the source's leftmost pixel column at its
      // natural scale.
      if( ( destBounds.Width == 1 ) && ( sourceBounds.Height == destBounds.Height ) )
      {
        DrawTileImage( graphics, sourceBounds, destBounds, image, enabled, opacity );
      }
      else
      {
        if( preserveImageAspectRatio )
        {
          // Fits the image into destBounds and centers it. For destBounds 100 by 50 and a 40 by 40
          // image, a 50 by 50 image is drawn at left offset 25.
          Size actualImageSize = GetAspectRatioSize( destBounds.Size, image.Size );
          DrawTrueImage( graphics, destBounds, image, ContentAlignment.MiddleCenter, enabled, opacity, actualImageSize );
        }
        else
        {

          // At full opacity the image is scaled with nearest-neighbour sampling and a half-pixel
          // offset. The caller's InterpolationMode and PixelOffsetMode are restored in finally.
          if( opacity == 1 )
          {
            InterpolationMode oldInterpolation = graphics.InterpolationMode;
            PixelOffsetMode oldPixelOffsetMode = graphics.PixelOffsetMode;

            graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
            graphics.PixelOffsetMode = PixelOffsetMode.Half;

            try
            {
              if( enabled )
              {
                graphics.DrawImage( image, destBounds, sourceBounds, GraphicsUnit.Pixel );
              }
              else
              {
                using( ImageAttributes disabledImageAttributes = DrawTool.GetDisabledImageAttributes() )
                {
                  // The three points are the destination's top-left, top-right and bottom-left
                  // corners, which is the form of DrawImage that accepts image attributes together
                  // with a source rectangle.
                  Point[] destinationPoints = new Point[ 3 ];
                  destinationPoints[ 0 ] = new Point( destBounds.Location.X, destBounds.Location.Y );
                  destinationPoints[ 1 ] = new Point( destBounds.Right, destBounds.Top );
                  destinationPoints[ 2 ] = new Point( destBounds.Left, destBounds.Bottom );

                  graphics.DrawImage( image, destinationPoints, sourceBounds, GraphicsUnit.Pixel, disabledImageAttributes );
                }
              }
            }
            finally
            {
              graphics.InterpolationMode = oldInterpolation;
              graphics.PixelOffsetMode = oldPixelOffsetMode;
            }
          }
          else
          {
            // For a disabled image the opacity is already built into the grey matrix. For an
            // enabled image a matrix that only scales alpha is added below.
            ImageAttributes imgAttributes = enabled ? new ImageAttributes() : DrawTool.GetDisabledImageAttributes( ( float )opacity );

            try
            {
              if( enabled )
              {
                ColorMatrix nonDisabledOpacity = new ColorMatrix( new float[][]
                                            {
                                              new float[] {1, 0, 0, 0, 0},
                                              new float[] {0, 1, 0, 0, 0},
                                              new float[] {0, 0, 1, 0, 0},
                                              new float[] {0, 0, 0, ( float )opacity, 0},
                                              new float[] {0, 0, 0, 0, 1}
                                            } );

                imgAttributes.SetColorMatrix( nonDisabledOpacity, ColorMatrixFlag.Default, ColorAdjustType.Bitmap );
              }

              // Interpolation is left at the caller's settings on this path. The attributes are
              // disposed in finally.
              graphics.DrawImage( image, destBounds, sourceBounds.Left, sourceBounds.Top, sourceBounds.Width, sourceBounds.Height, GraphicsUnit.Pixel, imgAttributes );
            }
            finally
            {
              if( imgAttributes != null )
                imgAttributes.Dispose();
            }
          }
        }
      }
    }

    /// <summary>
    /// Multiplies a by b as matrices: c[i,j] is the sum over m of a[i,m] * b[m,j]. a needs as many
    /// columns as b has rows; otherwise reading b throws IndexOutOfRangeException. The result has
    /// a's row count and b's column count.
    /// </summary>
    public static float[,] CrossProduct( float[,] a, float[,] b )
    {
      int ax = a.GetLength( 0 );
      int by = b.GetLength( 1 );

      int bx = b.GetLength( 0 );
      float[,] c = new float[ ax, by ];

      for( int i = 0; i < ax; i++ )
      {
        for( int j = 0; j < by; j++ )
        {
          c[ i, j ] = 0;
          for( int m = 0; m < bx; m++ )
            c[ i, j ] = c[ i, j ] + a[ i, m ] * b[ m, j ];
        }
      }

      return c;
    }

    /// <summary>
    /// Picks the highlight color used for the offset copy of disabled text. Only the system Control
    /// color maps to ControlLightLight; any other color is lightened through
    /// ControlPaint.LightLight.
    /// </summary>
    public static Color GetHighlightTextColor( Color backColor )
    {
      // Color equality includes known-color identity, so a color built with the same ARGB as
      // SystemColors.Control takes the ControlPaint path instead.
      if( backColor == SystemColors.Control )
      {
        return SystemColors.ControlLightLight;
      }

      return ControlPaint.LightLight( backColor );
    }

    /// <summary>
    /// Same test as GetHighlightTextColor, giving ControlDark for the system Control color and
    /// ControlPaint.Dark for any other color.
    /// </summary>
    public static Color GetButtonShadowColor( Color backColor )
    {
      // Button shadow is lighter or darker
      if( backColor == SystemColors.Control )
      {
        return SystemColors.ControlDark;
      }

      return ControlPaint.Dark( backColor );
    }

    /// <summary>
    /// Each of the first three columns has the same weights, so the output red, green and blue are
    /// equal. The fifth row adds a constant to all three, and alpha passes through unchanged. A
    /// single shared instance serves every GetDisabledImageAttributes() call.
    /// </summary>
    private static ColorMatrix DisabledColorMatrix = new ColorMatrix( new float[][] { new float[] { 0.2125f, 0.2125f, 0.2125f, 0, 0 }, new float[] { 0.2577f, 0.2577f, 0.2577f, 0, 0 }, new float[] { 0.0361f, 0.0361f, 0.0361f, 0, 0 }, new float[] { 0, 0, 0, 1, 0 }, new float[] { 0.38f, 0.38f, 0.38f, 0, 1 } } );

    /// <summary>
    /// Applies the same grey weights to one color by treating it as the row vector [R, G, B, A, 1],
    /// with channels scaled to 0..1, and multiplying it by the matrix.
    /// </summary>
    public static Color GetDisabledColor( Color baseColor )
    {
      float[,] GreyWhiteMatrix = new float[,] { { 0.2125f, 0.2125f, 0.2125f, 0, 0 }, { 0.2577f, 0.2577f, 0.2577f, 0, 0 }, { 0.0361f, 0.0361f, 0.0361f, 0, 0 }, { 0, 0, 0, 1, 0 }, { 0.38f, 0.38f, 0.38f, 0, 1 } };

      float[,] BaseColorMatrix = new float[,] { { baseColor.R / 255f, baseColor.G / 255f, baseColor.B / 255f, baseColor.A / 255f, 1 } };

      // The 1 by 5 result holds the new R, G and B in columns 0 to 2 and alpha in column 3.
      float[,] result = CrossProduct( BaseColorMatrix, GreyWhiteMatrix );

      // Opaque red (A 255, R 255, G 0, B 0) gives 0.2125 + 0.38 = 0.5925 for each channel, so the
      // result is (255,151,151,151). White gives 0.8863, so each channel becomes 226.
      return Color.FromArgb( ( int )( result[ 0, 3 ] * 255 ), ( int )( result[ 0, 0 ] * 255 ), ( int )( result[ 0, 1 ] * 255 ), ( int )( result[ 0, 2 ] * 255 ) );
    }

    /// <summary>
    /// Returns a new ImageAttributes that greys the image with DisabledColorMatrix; the caller owns
    /// it and must dispose it.
    /// </summary>
    public static ImageAttributes GetDisabledImageAttributes()
    {
      ImageAttributes imgAttributes = new ImageAttributes();
      // Removes any color key, so every pixel passes through the matrix.
      imgAttributes.ClearColorKey();

      imgAttributes.SetColorMatrix( DisabledColorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap );

      return imgAttributes;
    }

    /// <summary>
    /// The disabled grey matrix with the alpha diagonal set to the opacity. An opacity of exactly 1
    /// reuses the shared matrix through the parameterless overload.
    /// </summary>
    public static ImageAttributes GetDisabledImageAttributes( float opacity )
    {
      if( opacity == 1 )
        return DrawTool.GetDisabledImageAttributes();

      ColorMatrix DisabledComposite = new ColorMatrix( new float[][]
                             {
                                new float[] {0.2125f, 0.2125f, 0.2125f, 0, 0},
                                new float[] {0.2577f, 0.2577f, 0.2577f, 0, 0},
                                new float[] {0.0361f, 0.0361f, 0.0361f, 0, 0},
                                new float[] {0, 0, 0, opacity, 0},
                                new float[] {0.38f, 0.38f, 0.38f, 0, 1}
                                } );

      ImageAttributes imgAttributes = new ImageAttributes();
      imgAttributes.ClearColorKey();

      imgAttributes.SetColorMatrix(
        DisabledComposite,
        ColorMatrixFlag.Default,
        ColorAdjustType.Bitmap );

      return imgAttributes;
    }

    /// <summary>
    /// Draws text centered in the rectangle, with a font sized from the smaller side of the
    /// rectangle times coverRatio. A rectangle 2 or fewer pixels on either side draws nothing.
    /// </summary>
    public static void DrawStringAsGlyph(
      Graphics graphics,
      Rectangle rectangle,
      string fontName,
      float coverRatio,
      string text,
      Color foreColor,
      Color backColor,
      bool enabled,
      double opacity )
    {
      if( ( rectangle.Width > 2 ) && ( rectangle.Height > 2 ) )
      {
        // For a 20 by 16 rectangle and coverRatio 0.5, min(10, 8) is 8, so the font is 8 pixels;
        // the result is rounded to a whole size.
        int glyphSizeMin = ( int )Math.Round( Math.Max( 0.1, ( double )Math.Min( rectangle.Width * coverRatio, rectangle.Height * coverRatio ) ) );
        using( Font glyphFont = new Font( fontName, glyphSizeMin, GraphicsUnit.Pixel ) )
        {
          using( StringFormat format = new StringFormat() )
          {
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            format.FormatFlags = StringFormatFlags.FitBlackBox;
            format.Trimming = System.Drawing.StringTrimming.None;

            // Disabled text is drawn twice: first in the highlight color shifted one pixel right
            // and down, then in the shadow color at the original spot, on top of it. Rectangle is
            // a struct parameter, so Offset changes only this method's copy.
            if( enabled )
            {
              using( Brush brush = new SolidBrush( foreColor ) )
              {
                graphics.DrawString( text, glyphFont, brush, rectangle, format );
              }
            }
            else // Disabled
            {
              // Start Highlight
              rectangle.Offset( 1, 1 );
              using( SolidBrush solidBrushTop = new SolidBrush( DrawTool.GetHighlightTextColor( backColor ) ) )
              {
                graphics.DrawString( text, glyphFont, solidBrushTop, rectangle, format );

                // Shadow
                rectangle.Offset( -1, -1 );
                // The same brush is reused with its color switched, instead of creating a second
                // brush.
                solidBrushTop.Color = DrawTool.GetButtonShadowColor( backColor );
                graphics.DrawString( text, glyphFont, solidBrushTop, rectangle, format );
              }
            } // end disabled
          }
        }
      }
    }

    /// <summary>
    /// Same sizing, centering and disabled two-pass drawing as DrawStringAsGlyph, but the font
    /// comes from PrivateFontManager.CreateFont and not from the Font constructor.
    /// </summary>
    public static void DrawStringAsGlyphWithPrivateFontManager(
      Graphics graphics,
      Rectangle rectangle,
      string fontName,
      float coverRatio,
      string text,
      Color foreColor,
      Color backColor,
      bool enabled,
      double opacity )
    {
      if( ( rectangle.Width > 2 ) && ( rectangle.Height > 2 ) )
      {
        int glyphSizeMin = ( int )Math.Round( Math.Max( 0.1, ( double )Math.Min( rectangle.Width * coverRatio, rectangle.Height * coverRatio ) ) );
        using( Font glyphFont = PrivateFontManager.CreateFont( fontName, glyphSizeMin, GraphicsUnit.Pixel ) )
        {
          using( StringFormat format = new StringFormat() )
          {
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;
            format.FormatFlags = StringFormatFlags.FitBlackBox;
            format.Trimming = System.Drawing.StringTrimming.None;

            if( enabled )
            {
              using( Brush brush = new SolidBrush( foreColor ) )
              {
                graphics.DrawString( text, glyphFont, brush, rectangle, format );
              }
            }
            else // Disabled
            {
              // Start Highlight
              rectangle.Offset( 1, 1 );
              using( SolidBrush solidBrushTop = new SolidBrush( DrawTool.GetHighlightTextColor( backColor ) ) )
              {
                graphics.DrawString( text, glyphFont, solidBrushTop, rectangle, format );

                // Shadow
                rectangle.Offset( -1, -1 );
                solidBrushTop.Color = DrawTool.GetButtonShadowColor( backColor );
                graphics.DrawString( text, glyphFont, solidBrushTop, rectangle, format );
              }
            } // end disabled
          }
        }
      }
    }

    /// <summary>
    /// Draws centered text with a font the caller supplies. When disabled, it draws once in the
    /// color from GetDisabledColor, not as the two-pass highlight and shadow.
    /// </summary>
    private static void DrawStringAsGlyph(
      Graphics graphics,
      Rectangle rectangle,
      Font font,
      float coverRatio,
      string text,
      Color foreColor,
      bool enabled,
      double opacity )
    {
      using( StringFormat format = new StringFormat() )
      {
        format.Alignment = StringAlignment.Center;
        format.LineAlignment = StringAlignment.Center;
        format.FormatFlags = StringFormatFlags.FitBlackBox;
        format.Trimming = System.Drawing.StringTrimming.None;

        if( !enabled )
          foreColor = DrawTool.GetDisabledColor( foreColor );

        using( Brush brush = new SolidBrush( foreColor ) )
        {
          graphics.DrawString( text, font, brush, rectangle, format );
        }
      }
    }

    /// <summary>
    /// Draws text aligned inside the rectangle. When disabled, it uses the same
    /// highlight-then-shadow pair as the glyph methods.
    /// </summary>
    public static void DrawString( Graphics graphics, Rectangle rectangle, string text, Font font, Color foreColor, Color backColor, bool enabled, ContentAlignment contentAlignment, StringFormat baseStringFormat )
    {
      // This is the caller's StringFormat object itself, not a copy, so the alignment set below
      // stays on it after the call.
      StringFormat format = baseStringFormat;

      // Alignment sets the horizontal position and LineAlignment the vertical one: Near for left
      // or top, Center for middle, Far for right or bottom. A value with no case leaves the
      // format's alignment as it was.
      switch( contentAlignment )
      {
        case ContentAlignment.BottomCenter:
          format.Alignment = StringAlignment.Center;
          format.LineAlignment = StringAlignment.Far;
          break;

        case ContentAlignment.TopCenter:
          format.Alignment = StringAlignment.Center;
          format.LineAlignment = StringAlignment.Near;
          break;

        case ContentAlignment.MiddleCenter:
          format.Alignment = StringAlignment.Center;
          format.LineAlignment = StringAlignment.Center;
          break;

        case ContentAlignment.BottomLeft:
          format.Alignment = StringAlignment.Near;
          format.LineAlignment = StringAlignment.Far;
          break;

        case ContentAlignment.TopLeft:
          format.Alignment = StringAlignment.Near;
          format.LineAlignment = StringAlignment.Near;
          break;

        case ContentAlignment.MiddleLeft:
          format.Alignment = StringAlignment.Near;
          format.LineAlignment = StringAlignment.Center;
          break;

        case ContentAlignment.BottomRight:
          format.Alignment = StringAlignment.Far;
          format.LineAlignment = StringAlignment.Far;
          break;

        case ContentAlignment.TopRight:
          format.Alignment = StringAlignment.Far;
          format.LineAlignment = StringAlignment.Near;
          break;

        case ContentAlignment.MiddleRight:
          format.Alignment = StringAlignment.Far;
          format.LineAlignment = StringAlignment.Center;
          break;
      }

      // Now we paint text
      if( enabled )
      {
        using( Brush brush = new SolidBrush( foreColor ) )
        {
          graphics.DrawString( text, font, brush, rectangle, format );
        }
      }
      else // Disabled
      {
        // Start Highlight
        rectangle.Offset( 1, 1 );
        // The rectangle was shifted one pixel right and down for the highlight pass; it is shifted
        // back before the shadow pass.
        using( SolidBrush solidBrushTop = new SolidBrush( DrawTool.GetHighlightTextColor( backColor ) ) )
        {
          graphics.DrawString( text, font, solidBrushTop, rectangle, format );

          // Shadow
          rectangle.Offset( -1, -1 );
          solidBrushTop.Color = DrawTool.GetButtonShadowColor( backColor );
          graphics.DrawString( text, font, solidBrushTop, rectangle, format );
        }
      } // end disabled
    }

    /// <summary>
    /// Uses the class's own clone of StringFormat.GenericDefault as the format.
    /// </summary>
    public static void DrawString( Graphics graphics, Rectangle rectangle, string text, Font font, Color foreColor, Color backColor, bool enabled, ContentAlignment contentAlignment )
    {
      DrawString( graphics, rectangle, text, font, foreColor, backColor, enabled, contentAlignment, DrawTool.GenericDefaultStringFormat );
    }

    // Measures a string within the given bounds.
    public static Rectangle MeasureString( Graphics graphics, Rectangle rectangle, string text, Font font, ContentAlignment contentAlignment )
    {
      StringFormat format = DrawTool.GenericDefaultStringFormat;

      // The rectangle's width is the layout width, so long text wraps and textSize.Height grows to
      // the wrapped height.
      SizeF textSize = graphics.MeasureString( text, font, rectangle.Width, format );

      float left = rectangle.Left;
      float top = rectangle.Top;

      // Places the measured size inside the rectangle. For rectangle (0,0,100,40) and text 30 by
      // 10, MiddleCenter gives left 35 and top 15.
      switch( contentAlignment )
      {
        case ContentAlignment.BottomCenter:
          format.Alignment = StringAlignment.Center;
          format.LineAlignment = StringAlignment.Far;
          top = ( rectangle.Bottom - textSize.Height );
          left += ( rectangle.Width - textSize.Width ) / 2;
          break;

        case ContentAlignment.TopCenter:
          format.Alignment = StringAlignment.Center;
          format.LineAlignment = StringAlignment.Near;
          left += ( rectangle.Width - textSize.Width ) / 2;
          break;

        case ContentAlignment.MiddleCenter:
          format.Alignment = StringAlignment.Center;
          format.LineAlignment = StringAlignment.Center;
          top += ( rectangle.Height - textSize.Height ) / 2;
          left += ( rectangle.Width - textSize.Width ) / 2;
          break;

        case ContentAlignment.BottomLeft:
          format.Alignment = StringAlignment.Near;
          format.LineAlignment = StringAlignment.Far;
          top = ( rectangle.Bottom - textSize.Height );
          break;

        case ContentAlignment.TopLeft:
          format.Alignment = StringAlignment.Near;
          format.LineAlignment = StringAlignment.Near;
          break;

        case ContentAlignment.MiddleLeft:
          format.Alignment = StringAlignment.Near;
          format.LineAlignment = StringAlignment.Center;
          top += ( rectangle.Height - textSize.Height ) / 2;
          break;

        case ContentAlignment.BottomRight:
          format.Alignment = StringAlignment.Far;
          format.LineAlignment = StringAlignment.Far;
          top = ( rectangle.Bottom - textSize.Height );
          left = ( rectangle.Right - textSize.Width );
          break;

        case ContentAlignment.TopRight:
          format.Alignment = StringAlignment.Far;
          format.LineAlignment = StringAlignment.Near;
          left = ( rectangle.Right - textSize.Width );
          break;

        case ContentAlignment.MiddleRight:
          format.Alignment = StringAlignment.Far;
          format.LineAlignment = StringAlignment.Center;
          top += ( rectangle.Height - textSize.Height ) / 2;
          left = ( rectangle.Right - textSize.Width );
          break;
      }

      // The float position and size are truncated, not rounded, when the Rectangle is built.
      return new Rectangle( ( int )left, ( int )top, ( int )textSize.Width, ( int )textSize.Height );
    }

    // Merge the color to show the color.  
    // Work - around for several DrawTool.DrawGradient()
    // when you don't want y-axis linear gradient effect.
    public static Color MergeColors( Color[] colors )
    {
      // Averages A, R, G and B on their own with integer division, for example alphas 255 and 100
      // give 177.
      int colorsLength = colors.Length;

      int mergedAlpha = 0;
      int mergedR = 0;
      int mergedG = 0;
      int mergedB = 0;

      for( int i = 0; i < colorsLength; i++ )
      {
        Color colorCur = colors[ i ];

        mergedAlpha += colorCur.A;
        mergedR += colorCur.R;
        mergedG += colorCur.G;
        mergedB += colorCur.B;
      }

      // An empty array makes colorsLength 0, so this division throws DivideByZeroException.
      mergedAlpha /= colorsLength;
      mergedR /= colorsLength;
      mergedG /= colorsLength;
      mergedB /= colorsLength;

      return Color.FromArgb( mergedAlpha, mergedR, mergedG, mergedB );
    }

    /// <summary>
    /// A clone, so alignment changes made through it do not touch the framework's shared
    /// StringFormat.GenericDefault.
    /// </summary>
    private static readonly StringFormat GenericDefaultStringFormat = ( StringFormat )StringFormat.GenericDefault.Clone();
    /// <summary>
    /// Native handle of the move-frame pattern brush. It stays IntPtr.Zero until
    /// WindowMoveFrameBrush creates it successfully.
    /// </summary>
    private static IntPtr _windowMoveFrameBrush = IntPtr.Zero;
    /// <summary>
    /// Lock object guarding the lazy creation of _windowMoveFrameBrush.
    /// </summary>
    private static object _windowMoveFrameBrushMonitor = new object();
  }
}
