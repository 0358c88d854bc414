/*
 * Static GDI and GDI+ helpers that paint borders, fills, gradients, images and text, most of them
 * with an opacity factor that scales a colour's alpha. Overloads that take two points build a
 * rectangle that stops just short of the second point, scale alpha where needed, and hand off to
 * rectangle overloads, which draw through DrawSolidColorLines, DrawStretchImage and the
 * disabled-colour helpers. Disabled drawing uses either a grayscale ColorMatrix or a two-pass
 * embossed text effect. The move-frame methods bypass GDI+ and XOR a pattern brush onto a raw
 * device context, so drawing the same frame twice removes it. A lazily built GDI brush and a
 * disabled ImageAttributes are shared through static fields.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Windows.Forms;

using Xceed.Utils.Win32;

using Gdi32 = Xceed.Utils.Win32.Gdi32;
using User32 = Xceed.Utils.Win32.User32;

namespace Xceed.Utils.Drawing
{
    internal sealed partial class DrawTool
    {
        // To prevent instantiation
        private DrawTool()
        {
        }

        #region DrawBorder Methods

        /// <summary>
        /// Draws a one-pixel frame whose bottom and right edges use rightBottomColor and whose top
        /// and left edges use leftTopColor. Each edge goes through DrawSolidColorLines with opacity
        /// 1.0, so the colours keep their own alpha. The frame stays inside the rectangle: its last
        /// column is Right - 1 and its last row is Bottom - 1.
        /// </summary>
        public static void DrawSolidBorder(
            Graphics graphics,
            Rectangle rectangle,
            Color leftTopColor,
            Color rightBottomColor )
        {
            // The point names do not match their positions: leftTop is the bottom-left corner,
            // rightTop the top-left, leftBottom the top-right and rightBottom the bottom-right.
            // For (0, 0, 10, 5) they are (0, 4), (0, 0), (9, 0) and (9, 4).
            Point leftTop = new Point( rectangle.X, rectangle.Y + rectangle.Height - 1 );
            Point rightTop = new Point( rectangle.X, rectangle.Y );
            Point leftBottom = new Point( rectangle.X + rectangle.Width - 1, rectangle.Y );
            Point rightBottom = new Point( rectangle.X + rectangle.Width - 1, rectangle.Y + rectangle.Height - 1 );

            // Bottom
            DrawSolidColorLines( graphics, leftTop, rightBottom, rightBottomColor, 1.0 );

            // Right
            DrawSolidColorLines( graphics, leftBottom, rightBottom, rightBottomColor, 1.0 );

            // Left
            leftTop.Y -= 1;
            // Together with the Y shift just before it, this keeps the light edges off pixels the
            // dark edges already drew. With (0, 0, 10, 5) the left edge runs (0, 3)-(0, 0) and the
            // top edge (0, 0)-(8, 0). The bottom-left, top-right and bottom-right corners
            // therefore stay rightBottomColor, and only the top-left corner takes leftTopColor.
            leftBottom.X -= 1;
            DrawSolidColorLines( graphics, leftTop, rightTop, leftTopColor, 1.0 );

            // Top
            DrawSolidColorLines( graphics, rightTop, leftBottom, leftTopColor, 1.0 );
        }

        /// <summary>
        /// Point form: the rectangle spans from topLeft up to, but not including, bottomRight, so
        /// (2, 2)-(12, 7) becomes (2, 2, 10, 5). Each colour is mapped through GetNearestColor and
        /// its alpha is multiplied by opacity and truncated: alpha 255 with 0.5 gives 127. An
        /// opacity above 1 can push alpha past 255, which Color.FromArgb rejects with an
        /// ArgumentException.
        /// </summary>
        public static void DrawSolidBorder(
            Graphics graphics,
            Point topLeft,
            Point bottomRight,
            Color leftTopColor,
            Color rightBottomColor,
            double opacity )
        {
            DrawSolidBorder( graphics, new Rectangle(
                topLeft.X,
                topLeft.Y,
                bottomRight.X - topLeft.X,
                bottomRight.Y - topLeft.Y ),
                Color.FromArgb(
                ( int )( leftTopColor.A * opacity ),
                graphics.GetNearestColor( leftTopColor ) ),
                Color.FromArgb(
                ( int )( rightBottomColor.A * opacity ),
                graphics.GetNearestColor( rightBottomColor ) ) );
        }

        /// <summary>
        /// Uses the same alpha scaling as the point form, then calls the four-colour overload. The
        /// caller's alpha is scaled, not replaced: alpha 128 at opacity 0.5 gives 64.
        /// </summary>
        public static void DrawSolidBorder(
            Graphics graphics,
            Rectangle rectangle,
            Color leftTopColor,
            Color rightBottomColor,
            double opacity )
        {
            leftTopColor = Color.FromArgb(
                ( int )( leftTopColor.A * opacity ),
                graphics.GetNearestColor( leftTopColor ) );

            rightBottomColor = Color.FromArgb(
                ( int )( rightBottomColor.A * opacity ),
                graphics.GetNearestColor( rightBottomColor ) );

            DrawSolidBorder( graphics, rectangle, leftTopColor, rightBottomColor );
        }

        #endregion
        #region DrawWindowMoveFrame

        /// <summary>
        /// Uses the system frame border size as the thickness. Drawing happens on a device context
        /// obtained for the desktop window, so the rectangle is in screen coordinates.
        /// </summary>
        public static void DrawWindowMoveFrame( Rectangle rectangle )
        {
            DrawWindowMoveFrame( rectangle, SystemInformation.FrameBorderSize );
        }

        /// <summary>
        /// Square thickness: the same value sets the height of the top and bottom strips and the
        /// width of the side strips.
        /// </summary>
        public static void DrawWindowMoveFrame( Rectangle rectangle, int thickness )
        {
            DrawWindowMoveFrame( rectangle, new Size( thickness, thickness ) );
        }

        /// <summary>
        /// Gets the desktop window's DC itself and releases it after drawing; callers pass screen
        /// coordinates.
        /// </summary>
        public static void DrawWindowMoveFrame( Rectangle rectangle, Size thickness )
        {
            IntPtr desktopWindow = User32.GetDesktopWindow() ;
            // DCX_WINDOW | DCX_CACHE | DCX_LOCKWINDOWUPDATE
            IntPtr deviceContext = User32.GetDCEx( desktopWindow, IntPtr.Zero, 0x0403u );

            try
            {
                DrawWindowMoveFrame( deviceContext, rectangle, thickness );
            }
            finally
            {
                // GetDCEx was given the desktop window, and this release passes the same window
                // handle. The finally block ensures the DC is released even if drawing throws.
                User32.ReleaseDC( desktopWindow, deviceContext );
            }
        }

        /// <summary>
        /// Graphics form with the system frame border size. The Graphics object's HDC is borrowed
        /// for the XOR drawing.
        /// </summary>
        public static void DrawWindowMoveFrame( Graphics graphics, Rectangle rectangle )
        {
            DrawWindowMoveFrame( graphics, rectangle, SystemInformation.FrameBorderSize );
        }

        public static void DrawWindowMoveFrame( Graphics graphics, Rectangle rectangle, int thickness )
        {
            DrawWindowMoveFrame( graphics, rectangle, new Size( thickness, thickness ) );
        }

        /// <summary>
        /// GetHdc hands the Graphics over to GDI until ReleaseHdc runs, so no GDI+ drawing on this
        /// Graphics may happen between the two calls. The finally block returns the handle even
        /// when drawing throws.
        /// </summary>
        public static void DrawWindowMoveFrame( Graphics graphics, Rectangle rectangle, Size thickness )
        {
            if( graphics == null )
                throw new ArgumentNullException( "graphics" );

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
        /// Core of the move-frame drawing: selects the shared pattern brush into the DC, XORs each
        /// strip with PatBlt, and then reselects the previous brush. Because XOR is its own
        /// inverse, a second call with the same rectangle and thickness restores the original
        /// pixels. A zero DC throws. The method returns early without drawing only when the
        /// rectangle's location and size are all zero, or when both thickness parts are zero.
        /// </summary>
        public static void DrawWindowMoveFrame( IntPtr deviceContext, Rectangle rectangle, Size thickness )
        {
            if( deviceContext == IntPtr.Zero )
                throw new ArgumentNullException( "deviceContext" );

            if( rectangle.IsEmpty || thickness.IsEmpty )
                return;

            // SelectObject returns the brush it replaced; the finally block selects that brush
            // again, leaving the DC's brush as it was.
            IntPtr originalBrush = Gdi32.SelectObject( deviceContext, WindowMoveFrameBrush );
            try
            {
                // The strips must not overlap, because any pixel XORed twice returns to its
                // original colour and would leave a hole in the frame.
                Rectangle[] frameRectangles = GetRectanglesFromThickness( rectangle, thickness );
                foreach( Rectangle rect in frameRectangles )
                {
                    // PATINVERT XORs the selected brush's pattern into each strip, inverting only
                    // the pixels that the pattern marks.
                    Gdi32.PatBlt( deviceContext, rect.Left, rect.Top, rect.Width, rect.Height, Gdi32.PATINVERT );
                }
            }
            finally
            {
                Gdi32.SelectObject( deviceContext, originalBrush );
            }
        }

        /// <summary>
        /// Splits the frame into four non-overlapping strips when the rectangle is more than twice
        /// the thickness in both directions; otherwise it returns the whole rectangle, which is
        /// then inverted solid. Example: (10, 10, 100, 50) with thickness 4x4 gives top (10, 10,
        /// 100, 4), bottom (10, 56, 100, 4), left (10, 14, 4, 42) and right (106, 14, 4, 42).
        /// </summary>
        private static Rectangle[] GetRectanglesFromThickness( Rectangle rectangle, Size thickness )
        {
            // Shifting left by one doubles the thickness. Equality fails the test, so an
            // 8-pixel-wide rectangle with thickness 4 is inverted solid rather than split into
            // strips with nothing between them.
            if( ( rectangle.Width > ( thickness.Width << 1 ) ) && ( rectangle.Height > ( thickness.Height << 1 ) ) )
            {
                Rectangle[] moveFrame = new Rectangle[ 4 ];
                moveFrame[ 0 ] = rectangle;
                moveFrame[ 0 ].Height = thickness.Height;

                moveFrame[ 1 ] = rectangle;
                moveFrame[ 1 ].Y = rectangle.Bottom - thickness.Height;
                moveFrame[ 1 ].Height = thickness.Height;

                // The side strips start below the top strip and are two thicknesses shorter, so
                // each corner belongs only to the top or bottom strip.
                moveFrame[ 2 ] = rectangle;
                moveFrame[ 2 ].Width = thickness.Width;
                moveFrame[ 2 ].Y += thickness.Height;
                moveFrame[ 2 ].Height -= ( thickness.Height << 1 );

                moveFrame[ 3 ] = rectangle;
                moveFrame[ 3 ].X = rectangle.Right - thickness.Width;
                moveFrame[ 3 ].Width = thickness.Width;
                moveFrame[ 3 ].Y += thickness.Height;
                moveFrame[ 3 ].Height -= ( thickness.Height << 1 );

                return moveFrame;
            }
            else
            {
                return new Rectangle[] { rectangle };
            }
        }

        /// <summary>
        /// Lazily creates one 8x8 monochrome pattern brush and keeps it in a static field for every
        /// later call. The lock ensures that concurrent first calls create it only once.
        /// </summary>
        private static IntPtr WindowMoveFrameBrush
        {
            get
            {
                lock( _windowMoveFrameBrushMonitor )
                {
                    // The zero test runs inside the lock, so a thread that waited on the lock
                    // finds the brush already built and skips creating it.
                    if( _windowMoveFrameBrush == IntPtr.Zero )
                    {
                        // Create the 8x8 gray brush bitmap
                        // Each value is a WORD which has the bit sequence to describe a single line
                        // of the 8x8 bitmap.
                        // Example: value 85 has the binary sequence 01010101
                        //
                        // Create the brush associated with the bitmap
                        IntPtr bitmap = Gdi32.CreateBitmap( 8, 8, 1, 1, new short[] { 85, 170, 85, 170, 85, 170, 85, 170 } );
                        // The bitmap is deleted in the finally block right after
                        // CreatePatternBrush, whether or not that call throws.
                        try
                        {
                            _windowMoveFrameBrush = Gdi32.CreatePatternBrush( bitmap );
                        }
                        finally
                        {
                            Gdi32.DeleteObject( bitmap );
                        }
                    }
                }

                return _windowMoveFrameBrush;
            }
        }

        /// <summary>
        /// Handle of the shared move-frame brush; it stays zero until WindowMoveFrameBrush first
        /// runs.
        /// </summary>
        private static IntPtr _windowMoveFrameBrush = IntPtr.Zero;
        /// <summary>
        /// Lock object that guards the one-time creation of the brush.
        /// </summary>
        private static object _windowMoveFrameBrushMonitor = new object();
        #endregion
        #region 3D Border Methods

        /// <summary>
        /// Draws two nested solid borders at full opacity: the outer one on the rectangle's edge
        /// and the inner one a pixel inside it.
        /// </summary>
        public static void DrawThreeDimensionalBorder(
            Graphics graphics,
            Rectangle rectangle,
            Color leftTopColor,
            Color rightBottomColor,
            Color insideLeftTopColor,
            Color insideRightBottomColor )
        {
            DrawThreeDimensionalBorder( graphics, rectangle, leftTopColor, rightBottomColor,
                insideLeftTopColor, insideRightBottomColor, 1.0 );
        }

        /// <summary>
        /// Builds the rectangle as the DrawSolidBorder point form does, with bottomRight excluded.
        /// </summary>
        public static void DrawThreeDimensionalBorder(
            Graphics graphics,
            Point topLeft,
            Point bottomRight,
            Color leftTopColor,
            Color rightBottomColor,
            Color insideLeftTopColor,
            Color insideRightBottomColor,
            double opacity )
        {
            // These colours already carry opacity-scaled alpha, so the call passes 1.0 and
            // DrawSolidBorder keeps them as they are: with 0.5, alpha 255 becomes 127.
            DrawThreeDimensionalBorder( graphics, new Rectangle(
                topLeft.X,
                topLeft.Y,
                bottomRight.X - topLeft.X,
                bottomRight.Y - topLeft.Y ),
                Color.FromArgb(
                ( int )( leftTopColor.A * opacity ),
                graphics.GetNearestColor( leftTopColor ) ),
                Color.FromArgb(
                ( int )( rightBottomColor.A * opacity ),
                graphics.GetNearestColor( rightBottomColor ) ),
                Color.FromArgb(
                ( int )( insideLeftTopColor.A * opacity ),
                graphics.GetNearestColor( insideLeftTopColor ) ),
                Color.FromArgb(
                ( int )( insideRightBottomColor.A * opacity ),
                graphics.GetNearestColor( insideRightBottomColor ) ),
                1.0 );
        }

        /// <summary>
        /// Draws the outer frame with DrawSolidBorder, then a second frame inset by one pixel on
        /// every side, giving a border two pixels thick. For (0, 0, 10, 10) the inner frame is (1,
        /// 1, 8, 8). Each frame follows DrawSolidBorder's corner rule, and opacity scales all four
        /// colours.
        /// </summary>
        public static void DrawThreeDimensionalBorder(
            Graphics graphics,
            Rectangle rectangle,
            Color leftTopColor,
            Color rightBottomColor,
            Color insideLeftTopColor,
            Color insideRightBottomColor,
            double opacity )
        {
            DrawSolidBorder( graphics, rectangle, leftTopColor, rightBottomColor, opacity );

            DrawSolidBorder( graphics,
                new Rectangle( rectangle.Left + 1, rectangle.Top + 1, rectangle.Width - 2, rectangle.Height - 2 ),
                insideLeftTopColor,
                insideRightBottomColor,
                opacity );
        }
        #endregion
        #region Line drawing methods
        /// <summary>
        /// Outlines the rectangle with a one-pixel pen. GDI+ DrawRectangle strokes from X to X +
        /// Width, so the outline covers Width + 1 by Height + 1 pixels, unlike DrawSolidBorder,
        /// which stays inside. Color.Empty and Color.Transparent draw nothing.
        /// </summary>
        public static void DrawSolidColorBox( Color color, Graphics graphics, Rectangle rectangle )
        {
            if( color != Color.Empty && color != Color.Transparent )
            {
                using( Pen pen = new Pen( color ) )
                {
                    graphics.DrawRectangle( pen, rectangle );
                }
            }
        }

        /// <summary>
        /// Opacity form: scales alpha as DrawSolidBorder does, then outlines the rectangle the same
        /// way.
        /// </summary>
        public static void DrawSolidColorBox( Graphics graphics, Rectangle rectangle, Color color, double opacity )
        {
            color = Color.FromArgb(
                ( int )( color.A * opacity ), graphics.GetNearestColor( color ) );

            if( color != Color.Empty && color != Color.Transparent )
            {
                using( Pen pen = new Pen( color ) )
                {
                    graphics.DrawRectangle( pen, rectangle );
                }
            }
        }

        /// <summary>
        /// Draws a single line between two points with a new one-pixel pen, which is disposed as
        /// soon as the line is drawn.
        /// </summary>
        public static void DrawSolidColorLines( Graphics graphics,
            Point point1, Point point2, Color color )
        {
            if( color != Color.Empty && color != Color.Transparent )
            {
                using( Pen pen = new Pen( color ) )
                {
                    graphics.DrawLine( pen, point1, point2 );
                }
            }
        }

        /// <summary>
        /// Opacity form of the single-line overload. DrawSolidBorder calls this overload with 1.0,
        /// which still routes each colour through GetNearestColor.
        /// </summary>
        public static void DrawSolidColorLines( Graphics graphics,
            Point point1, Point point2, Color color, double opacity )
        {
            color = Color.FromArgb(
                ( int )( color.A * opacity ), graphics.GetNearestColor( color ) );

            if( color != Color.Empty && color != Color.Transparent )
            {
                using( Pen pen = new Pen( color ) )
                {
                    graphics.DrawLine( pen, point1, point2 );
                }
            }
        }

        /// <summary>
        /// Draws a connected polyline through the points in array order with one pen.
        /// </summary>
        public static void DrawSolidColorLines( Graphics graphics,
            Point [] points, Color color )
        {
            if( color != Color.Empty && color != Color.Transparent )
            {
                using( Pen pen = new Pen( color ) )
                {
                    graphics.DrawLines( pen, points );
                }
            }
        }

        /// <summary>
        /// Opacity form of the polyline overload, with the same alpha scaling.
        /// </summary>
        public static void DrawSolidColorLines( Graphics graphics,
            Point [] points, Color color, double opacity )
        {
            color = Color.FromArgb(
                ( int )( color.A * opacity ), graphics.GetNearestColor( color ) );

            if( color != Color.Empty && color != Color.Transparent )
            {
                using( Pen pen = new Pen( color ) )
                {
                    graphics.DrawLines( pen, points );
                }
            }
        }
        #endregion
        #region Solid color drawing methods

        /// <summary>
        /// Fills the rectangle only when both sides are positive and the colour is neither Empty
        /// nor Transparent. A rectangle with a negative width or height is skipped, not normalised.
        /// </summary>
        public static void DrawSolidColor( Graphics graphics, Rectangle rectangle, Color color )
        {
            if( !rectangle.IsEmpty && rectangle.Width > 0 && rectangle.Height > 0
                && color != Color.Empty && color != Color.Transparent )
            {
                using( SolidBrush brush = new SolidBrush( color ) )
                {
                    graphics.FillRectangle( brush, rectangle );
                }
            }
        }

        /// <summary>
        /// Builds the fill rectangle from two points with bottomRight excluded: (0, 0)-(10, 4)
        /// fills 10 by 4 pixels. Alpha is scaled before the size test, so GetNearestColor runs even
        /// when nothing ends up drawn.
        /// </summary>
        public static void DrawSolidColor( Graphics graphics, Point topLeft, Point bottomRight,
            Color color, double opacity )
        {
            color = Color.FromArgb(
                ( int )( color.A * opacity ), graphics.GetNearestColor( color ) );

            Rectangle rectangle = new Rectangle( topLeft.X, topLeft.Y,
                bottomRight.X - topLeft.X, bottomRight.Y - topLeft.Y );

            if( !rectangle.IsEmpty && rectangle.Width > 0 && rectangle.Height > 0
                && color != Color.Empty && color != Color.Transparent )
            {
                using( SolidBrush brush = new SolidBrush( color ) )
                {
                    graphics.FillRectangle( brush, rectangle );
                }
            }
        }

        /// <summary>
        /// Rectangle form of the opacity fill, with the same alpha scaling and the same
        /// positive-size guard.
        /// </summary>
        public static void DrawSolidColor( Graphics graphics, Rectangle rectangle,
            Color color, double opacity )
        {
            color = Color.FromArgb(
                ( int )( color.A * opacity ), graphics.GetNearestColor( color ) );

            if( !rectangle.IsEmpty && rectangle.Width > 0 && rectangle.Height > 0
                && color != Color.Empty && color != Color.Transparent )
            {
                using( SolidBrush brush = new SolidBrush( color ) )
                {
                    graphics.FillRectangle( brush, rectangle );
                }
            }
        }
        #endregion 
        #region Gradient drawing methods

        /// <summary>
        /// Fills the rectangle with a two-colour linear gradient whose axis is chosen by
        /// gradientStyle; color1 sits at point1 and color2 at point2.
        /// </summary>
        public static void DrawGradient( Graphics graphics, Rectangle rectangle, Color color1, Color color2, GradientStyle gradientStyle, double opacity )
        {
            Point point1 = Point.Empty;
            Point point2 = Point.Empty;

            switch( gradientStyle )
            {
                // Vertical runs from the middle of the top edge to the middle of the bottom edge,
                // so the colour changes only from top to bottom.
                case GradientStyle.Vertical:
                    point1 = new Point( rectangle.Left + rectangle.Width / 2, rectangle.Top );
                    point2 = new Point( rectangle.Left + rectangle.Width / 2, rectangle.Bottom );

                    break;

                case GradientStyle.Horizontal:
                    point1 = new Point( rectangle.Left, rectangle.Top + rectangle.Width / 2 );
                    point2 = new Point( rectangle.Right, rectangle.Top + rectangle.Width / 2 );

                    break;

                // DiagonalUp runs from top-left to bottom-right, and DiagonalDown from top-right
                // to bottom-left.
                case GradientStyle.DiagonalUp:
                    point1 = rectangle.Location;
                    point2 = new Point( rectangle.Right, rectangle.Bottom );

                    break;

                case GradientStyle.DiagonalDown:
                    point1 = new Point( rectangle.Right, rectangle.Top );
                    point2 = new Point( rectangle.Left, rectangle.Bottom );

                    break;
            }

            // At full opacity the colours keep their own alpha. Any other opacity replaces both
            // alphas with opacity * 255, truncated, instead of scaling them: 0.5 gives 127 even
            // for a colour whose alpha was 64.
            if( opacity == 1 )
            {
                using( LinearGradientBrush brush = new LinearGradientBrush( point1, point2, color1, color2 ) )
                {
                    graphics.FillRectangle( brush, rectangle );
                }
            }
            else
            {
                int alpha = ( int )( opacity * 255 );

                using( LinearGradientBrush brush = new LinearGradientBrush( point1, point2,
                    Color.FromArgb( alpha, color1 ), Color.FromArgb( alpha, color2 ) ) )
                {
                    graphics.FillRectangle( brush, rectangle );
                }
            }
        }
        #endregion
        #region Image Methods
        /// <summary>
        /// Places a glyph of glyphSize inside the rectangle and returns its bounds. Centring uses
        /// integer division, which truncates odd leftovers: a 20x10 rectangle at (0, 0) with an 8x6
        /// glyph and MiddleCenter gives (6, 2, 8, 6). TopLeft, and any value not listed, keeps the
        /// rectangle's top-left corner. A glyph larger than the rectangle gets negative offsets and
        /// spills past its edges.
        /// </summary>
        public static Rectangle CalculateGlyphWithAlign( Rectangle rectangle, Size glyphSize, ContentAlignment alignment )
        {
            int top = rectangle.Top;
            int left = rectangle.Left;

            switch( alignment )
            {
                case ContentAlignment.MiddleLeft:
                    top += ( rectangle.Height - glyphSize.Height ) / 2;
                    break;
                case ContentAlignment.MiddleCenter:
                    top += ( rectangle.Height - glyphSize.Height ) / 2;
                    left += ( rectangle.Width - glyphSize.Width ) / 2;
                    break;
                case ContentAlignment.MiddleRight:
                    top += ( rectangle.Height - glyphSize.Height ) / 2;
                    // Right and bottom alignment anchor on Right or Bottom instead of adding an
                    // offset, so the glyph's far edge lines up exactly with the rectangle's.
                    left = rectangle.Right - glyphSize.Width;
                    break;
                case ContentAlignment.TopCenter:
                    left += ( rectangle.Width - glyphSize.Width ) / 2;
                    break;
                case ContentAlignment.TopRight:
                    left = rectangle.Right - glyphSize.Width;
                    break;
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
            }

            return new Rectangle( left, top, glyphSize.Width, glyphSize.Height );
        }

        /// <summary>
        /// Dispatches on backGroundImageStyle. A null image, or a style other than Stretch, Tile or
        /// Align, draws nothing.
        /// </summary>
        public static void DrawImage( Graphics graphics, Rectangle rectangle, Image backGroundImage,
            ContentAlignment backGroundImageAlignment, ImageStyle backGroundImageStyle, bool enabled, double opacity )
        {
            if( backGroundImage != null )
            {
                switch( backGroundImageStyle )
                {
                    case ImageStyle.Stretch:
                        DrawStretchImage( graphics, rectangle, backGroundImage, enabled, opacity );
                        break;

                    case ImageStyle.Tile:
                        // Tile and Align draw from a Bitmap copy of the image, which is disposed
                        // as soon as that drawing returns; the tile source is the whole image.
                        using( Bitmap tileBitmap = new Bitmap( backGroundImage ) )
                        DrawTileImage( graphics,
                            new Rectangle( 0, 0, backGroundImage.Width, backGroundImage.Height ), rectangle,
                            tileBitmap, enabled, opacity );
                        break;

                    case ImageStyle.Align:
                        using( Bitmap alignBitmap = new Bitmap( backGroundImage ) )
                        DrawTrueImage( graphics, rectangle,
                            alignBitmap,
                            backGroundImageAlignment, enabled, opacity );
                        break;
                }
            }
        }

        /// <summary>
        /// Draws the image at its own size, aligned inside the rectangle with the same offsets that
        /// CalculateGlyphWithAlign computes. The source and destination rectangles passed to
        /// DrawStretchImage have equal sizes. A null image returns without drawing.
        /// </summary>
        public static void DrawTrueImage( Graphics graphics, Rectangle rectangle, Image skinImage,
            ContentAlignment alignment, bool enabled, double opacity )
        {
            if( skinImage == null )
                return;
            int left = rectangle.Left;
            int top = rectangle.Top;

            switch( alignment )
            {
                case ContentAlignment.MiddleLeft:
                    top += ( rectangle.Height - skinImage.Height ) / 2;
                    break;
                case ContentAlignment.MiddleCenter:
                    top += ( rectangle.Height - skinImage.Height ) / 2;
                    left += ( rectangle.Width - skinImage.Width ) / 2;
                    break;
                case ContentAlignment.MiddleRight:
                    top += ( rectangle.Height - skinImage.Height ) / 2;
                    left = rectangle.Right - skinImage.Width;
                    break;
                case ContentAlignment.TopCenter:
                    left += ( rectangle.Width - skinImage.Width ) / 2;
                    break;
                case ContentAlignment.TopRight:
                    left = rectangle.Right - skinImage.Width;
                    break;
                case ContentAlignment.BottomCenter:
                    top = rectangle.Bottom - skinImage.Height;
                    left += ( rectangle.Width - skinImage.Width ) / 2;
                    break;
                case ContentAlignment.BottomLeft:
                    top = rectangle.Bottom - skinImage.Height;
                    break;
                case ContentAlignment.BottomRight:
                    top = rectangle.Bottom - skinImage.Height;
                    left = rectangle.Right - skinImage.Width;
                    break;
            }

            DrawStretchImage( graphics, new Rectangle( 0,
                0,
                skinImage.Width,
                skinImage.Height ),
                new Rectangle( left,
                top,
                skinImage.Width,
                skinImage.Height ), skinImage, enabled, opacity );
        }

        /// <summary>
        /// Tiles one region of an image across destBounds. The region is first copied into a bitmap
        /// the size of sourceBounds, applying opacity or the disabled grayscale matrix once. That
        /// bitmap then becomes a TextureBrush, so the colour work is not repeated for every tile.
        /// </summary>
        public static void DrawTileImage( Graphics graphics, Rectangle sourceBounds, Rectangle destBounds,
            Image bitmap, bool enabled, double opacity )
        {
            // The intermediate bitmap and its Graphics are disposed once the brush has filled the
            // destination.
            using( Image intermediateImage = new Bitmap( sourceBounds.Width, sourceBounds.Height ) )
            {
                if( intermediateImage != null )
                {
                    using( Graphics intermediateGraphics = Graphics.FromImage( intermediateImage ) )
                    {
                        if( intermediateGraphics != null )
                        {
                            // The plain copy is used only at full opacity when enabled; otherwise
                            // an ImageAttributes adjusts each pixel during the copy.
                            if( opacity == 1.0 && enabled != false )
                            {
                                // Copies the source region, in pixel units, into the intermediate
                                // bitmap at (0, 0).
                                intermediateGraphics.DrawImage( bitmap, new Rectangle( 0, 0,
                                    sourceBounds.Width,
                                    sourceBounds.Height ),
                                    sourceBounds.Left,
                                    sourceBounds.Top,
                                    sourceBounds.Width,
                                    sourceBounds.Height,
                                    GraphicsUnit.Pixel );
                            }
                            else
                            {
                                // Enabled but translucent: the matrix is the identity except for
                                // the alpha diagonal, so colours stay the same and alpha is
                                // multiplied by opacity. For example, 0.25 turns alpha 200 into
                                // 50.
                                if( enabled )
                                {
                                    //colour and grayscale image matrix, opacity on alpha plane
                                    ColorMatrix colorMatrix =
                                        new ColorMatrix( new float [ ][ ] {
                                new float[] { 1.0f, 0.0f, 0.0f, 0.0f, 0.0f },   // R
                                new float[] { 0.0f, 1.0f, 0.0f, 0.0f, 0.0f },   // G
                                new float[] { 0.0f, 0.0f, 1.0f, 0.0f, 0.0f },   // B
                                new float[] { 0.0f, 0.0f, 0.0f, ( float )opacity, 0.0f },//Opacity
                                new float[] { 0.0f, 0.0f, 0.0f, 0.0f, 1.0f } } );// Scale & Clip
                                    using( ImageAttributes imageAttributes = new ImageAttributes() )
                                    {
                                        imageAttributes.SetColorMatrix( colorMatrix, ColorMatrixFlag.Default,
                                            ColorAdjustType.Bitmap );

                                        intermediateGraphics.DrawImage( bitmap, new Rectangle( 0, 0, sourceBounds.Width,
                                            sourceBounds.Height ), sourceBounds.Left, sourceBounds.Top, sourceBounds.Width,
                                            sourceBounds.Height, GraphicsUnit.Pixel, imageAttributes );
                                    }
                                }
                                else
                                {
                                    // Disabled: grayscale matrix with opacity placed on the alpha
                                    // row.
                                    ImageAttributes disabledAttributes = GetDisabledImageAttributes( ( float )opacity );
                                    intermediateGraphics.DrawImage( bitmap, new Rectangle( 0, 0, sourceBounds.Width,
                                        sourceBounds.Height ), sourceBounds.Left, sourceBounds.Top, sourceBounds.Width,
                                        sourceBounds.Height, GraphicsUnit.Pixel, disabledAttributes );
                                    // At opacity 1.0, GetDisabledImageAttributes returns the
                                    // shared cached instance, which must stay alive for later
                                    // calls. Only the newly built per-opacity instance is disposed
                                    // here.
                                    if( opacity != 1.0 )
                                        disabledAttributes.Dispose();
                                }
                            }

                            // A texture brush tiles from the Graphics origin, so the origin is
                            // moved to the top-left of destBounds first; the first tile then
                            // starts exactly at that corner. The opposite translation afterwards
                            // restores the caller's transform.
                            using( TextureBrush tileBrush = new TextureBrush( intermediateImage ) )
                            {
                                if( tileBrush != null )
                                {
                                    //navigate to target position
                                    graphics.TranslateTransform( ( float )destBounds.Left, ( float )destBounds.Top );

                                    graphics.FillRectangle( tileBrush, 0, 0, destBounds.Width, destBounds.Height );

                                    graphics.TranslateTransform( -( float )destBounds.Left, -( float )destBounds.Top );
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Stretches the whole image into destBounds through the source/destination overload. The
        /// image must not be null, because its Width and Height are read first.
        /// </summary>
        public static void DrawStretchImage( Graphics graphics, Rectangle destBounds,
            Image image, bool enabled, double opacity )
        {
            DrawStretchImage( graphics, new Rectangle( 0, 0, image.Width, image.Height ),
                destBounds, image, enabled, opacity );
        }

        #endregion
        #region Shadow painting methods

        /// <summary>
        /// Returns the highlight colour for embossed disabled text. Color equality compares
        /// known-colour identity, so only SystemColors.Control itself maps to ControlLightLight. An
        /// ARGB colour with the same components goes through ControlPaint.LightLight instead.
        /// </summary>
        public static Color GetHighlightTextColor( Color backColor )
        {
            if( backColor == SystemColors.Control )
                return SystemColors.ControlLightLight;

            return ControlPaint.LightLight( backColor );
        }

        /// <summary>
        /// Shadow colour paired with GetHighlightTextColor. It uses the same known-colour test,
        /// with ControlDark and ControlPaint.Dark.
        /// </summary>
        public static Color GetButtonShadowColor( Color backColor )
        {
            if( backColor == SystemColors.Control )
                return SystemColors.ControlDark;

            return ControlPaint.Dark( backColor );
        }
        /// <summary>
        /// Converts one colour with the same grayscale matrix that GetDisabledImageAttributes
        /// applies to bitmaps. The channels are scaled to 0..1 and placed in a 1x5 row. The row's
        /// trailing 1 lines up with the last matrix row, which holds the 0.38 offset. CrossProduct
        /// combines the row and the matrix, and row 0 of the result is read back.
        /// </summary>
        public static Color GetDisabledColor( Color baseColor )
        {
            //pre-multipled desaturate and dim color mattrix
            float[,] colorMatrix = new float[,] {    {0.2125f,0.2125f,0.2125f,0,0},
                                              {0.2577f,0.2577f,0.2577f,0,0},
                                              {0.0361f,0.0361f,0.0361f,0,0},
                                              {    0,    0,    0,1f,0},
                                              {0.38f,0.38f,0.38f,0, 1}
                                        };

            float[,] pixelMatrix = { { baseColor.R/255f, baseColor.G/255f, baseColor.B/255f, baseColor.A/255f, 1 } };
            float[,] lhsMatrix = pixelMatrix;

            float[,] singleMatrix = CrossProduct( lhsMatrix, colorMatrix );
            // Columns 0 to 2 become red, green and blue, and column 3 becomes alpha, which is
            // FromArgb's first argument. Each value is truncated toward zero when scaled back to
            // 0..255.
            return Color.FromArgb( ( int )( singleMatrix[ 0, 3 ] * 255 ),
                                   ( int )( singleMatrix[ 0, 0 ] * 255 ),
                                   ( int )( singleMatrix[ 0, 1 ] * 255 ),
                                   ( int )( singleMatrix[ 0, 2 ] * 255 ) );
        }

        /// <summary>
        /// Lazily builds one shared ImageAttributes that turns a bitmap into dimmed grayscale and
        /// keeps its alpha. GDI+ multiplies each pixel's row vector by the matrix, so every output
        /// channel is 0.2125 R + 0.2577 G + 0.0361 B + 0.38 on a 0..1 scale. White comes out near
        /// 226 and black near 97 out of 255. Callers receive the cached object and must not dispose
        /// it.
        /// </summary>
        public static ImageAttributes GetDisabledImageAttributes()
        {
            if( DisabledImageAttributes == null )
            {
                //colour and grayscale image matrix, opacity on alpha plane
                ColorMatrix colorMatrix =
                    new ColorMatrix( new float[ ][ ] {
                        new float[] { 0.2125f, 0.2125f, 0.2125f, 0.0f, 0.0f },   // R
                        new float[] { 0.2577f, 0.2577f, 0.2577f, 0.0f, 0.0f },   // G
                        new float[] { 0.0361f, 0.0361f, 0.0361f, 0.0f, 0.0f },   // B
                        new float[] { 0.0f, 0.0f, 0.0f, 1.0f, 0.0f },            // Opacity
                        new float[] { 0.3800f, 0.3800f, 0.3800f, 0.0f, 1.0f } } );// Scale & Clip
                DisabledImageAttributes = new ImageAttributes();
                // With no colour key set, the matrix is the only thing that changes pixels.
                DisabledImageAttributes.ClearColorKey();
                DisabledImageAttributes.SetColorMatrix( colorMatrix, ColorMatrixFlag.Default,
                    ColorAdjustType.Bitmap );
            }

            return DisabledImageAttributes;
        }

        /// <summary>
        /// Full opacity returns the shared instance from the parameterless overload. Any other
        /// value builds a new ImageAttributes with alpha multiplied by opacity; the caller owns
        /// that instance and must dispose it, as DrawTileImage does.
        /// </summary>
        public static ImageAttributes GetDisabledImageAttributes( float opacity )
        {
            if( opacity == 1 )
                return GetDisabledImageAttributes();
            else
            {
                //colour and grayscale image matrix, opacity on alpha plane
                ColorMatrix colorMatrix =
                    new ColorMatrix( new float[ ][ ] {
                        new float[] { 0.2125f, 0.2125f, 0.2125f, 0.0f, 0.0f },   // R
                        new float[] { 0.2577f, 0.2577f, 0.2577f, 0.0f, 0.0f },   // G
                        new float[] { 0.0361f, 0.0361f, 0.0361f, 0.0f, 0.0f },   // B
                        new float[] { 0.0f, 0.0f, 0.0f, opacity, 0.0f },         // Opacity (alpha)
                        new float[] { 0.3800f, 0.3800f, 0.3800f, 0.0f, 1.0f } } );// Scale & Clip
                ImageAttributes imageAttributes = new ImageAttributes();
                imageAttributes.ClearColorKey();
                imageAttributes.SetColorMatrix( colorMatrix, ColorMatrixFlag.Default,
                    ColorAdjustType.Bitmap );
                return imageAttributes;
            }
        }

        /// <summary>
        /// Shared disabled attributes, built on first use by GetDisabledImageAttributes and reused
        /// afterwards.
        /// </summary>
        private static ImageAttributes DisabledImageAttributes = null;

        #endregion

        /// <summary>
        /// Draws text centred in the rectangle with a pixel-unit font sized from the smaller side
        /// times coverRatio. Nothing is drawn unless both sides exceed 2 pixels. When disabled, the
        /// text is drawn twice for an embossed look: first in the highlight colour one pixel down
        /// and right, then in the shadow colour at the original position.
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
            double opacity
            )
        {
            if( rectangle.Width > 2 && rectangle.Height > 2 )
            {
                // Size example: a 20x16 rectangle with coverRatio 0.75 gives min(15, 12) = 12
                // pixels. Math.Round rounds halves to even, so 12.5 also gives 12. The 0.1 floor
                // still rounds to 0, so the product must exceed 0.5 to give a usable size; the
                // Font constructor rejects a size of 0.
                int fontSize = ( int )System.Math.Round( System.Math.Max( 0.1, System.Math.Min( rectangle.Width * coverRatio, rectangle.Height * coverRatio ) ), 0 );

                // Font for glyph rendering
                using( Font font = new Font( fontName, ( float )fontSize, GraphicsUnit.Pixel ) )
                {
                    using( StringFormat sf = new StringFormat() )
                    {
                        sf.Alignment = StringAlignment.Center;
                        sf.LineAlignment = StringAlignment.Center;
                        // FitBlackBox lets glyph overhangs extend past the layout rectangle, and
                        // no trimming is applied.
                        sf.FormatFlags = StringFormatFlags.FitBlackBox;
                        sf.Trimming = StringTrimming.None;

                        if( enabled )
                        {
                            using( Brush brush = new SolidBrush( foreColor ) )
                            {
                                graphics.DrawString( text, font, brush, rectangle, sf );
                            }
                        }
                        else
                        {
                            // The Rectangle parameter is a copy, so these offsets never move the
                            // caller's rectangle; the second offset puts it back for the shadow
                            // pass.
                            rectangle.Offset( 1, 1 );
                            using( SolidBrush brush = new SolidBrush( GetHighlightTextColor( backColor ) ) )
                            {
                                graphics.DrawString( text, font, brush, rectangle, sf );

                                rectangle.Offset( -1, -1 );
                                // The shadow is drawn last and covers most of the highlight,
                                // leaving a one-pixel light edge at the bottom-right.
                                brush.Color = GetButtonShadowColor( backColor );
                                graphics.DrawString( text, font, brush, rectangle, sf );
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as DrawStringAsGlyph, except that the font comes from PrivateFontManager.CreateFont
        /// with the same size and unit; the using block disposes whatever that call returns.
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
            double opacity
            )
        {
            if( rectangle.Width > 2 && rectangle.Height > 2 )
            {
                // Same size rule as DrawStringAsGlyph: the smaller side times coverRatio, floored
                // at 0.1 and then rounded.
                int fontSize = ( int )System.Math.Round( System.Math.Max( 0.1, System.Math.Min( rectangle.Width * coverRatio, rectangle.Height * coverRatio ) ), 0 );

                // Font for glyph rendering
                using( Font font = PrivateFontManager.CreateFont( fontName, ( float )fontSize, GraphicsUnit.Pixel ) )
                {
                    using( StringFormat sf = new StringFormat() )
                    {
                        sf.Alignment = StringAlignment.Center;
                        sf.LineAlignment = StringAlignment.Center;
                        sf.FormatFlags = StringFormatFlags.FitBlackBox;
                        sf.Trimming = StringTrimming.None;

                        if( enabled )
                        {
                            using( Brush brush = new SolidBrush( foreColor ) )
                            {
                                graphics.DrawString( text, font, brush, rectangle, sf );
                            }
                        }
                        else
                        {
                            // Same embossed disabled pass as DrawStringAsGlyph: highlight offset
                            // by (1, 1), then shadow at the original position.
                            rectangle.Offset( 1, 1 );
                            using( SolidBrush brush = new SolidBrush( GetHighlightTextColor( backColor ) ) )
                            {
                                graphics.DrawString( text, font, brush, rectangle, sf );

                                rectangle.Offset( -1, -1 );
                                brush.Color = GetButtonShadowColor( backColor );
                                graphics.DrawString( text, font, brush, rectangle, sf );
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Takes a ready-made Font, so coverRatio plays no part in sizing. For disabled drawing,
        /// the colour is first converted by GetDisabledColor, giving the same dimmed gray used for
        /// disabled images instead of the two-pass emboss.
        /// </summary>
        private static void DrawStringAsGlyph(
            Graphics graphics,
            Rectangle rectangle,
            Font font,
            float coverRatio,
            string text,
            Color foreColor,
            bool enabled,
            double opacity
            )
        {
            using( StringFormat sf = new StringFormat() )
            {
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;
                sf.FormatFlags = StringFormatFlags.FitBlackBox;
                sf.Trimming = StringTrimming.None;

                if( !enabled )
                {
                    foreColor = GetDisabledColor( foreColor );
                    using( Brush brush = new SolidBrush( foreColor ) )
                    {
                        graphics.DrawString( text, font, brush, rectangle, sf );
                    }
                }
            }
        }

        /// <summary>
        /// Draws text with a StringFormat derived from contentAlignment: Left, Center or Right sets
        /// Alignment to Near, Center or Far, and Top, Middle or Bottom sets LineAlignment the same
        /// way. The disabled path uses the same highlight-then-shadow emboss as the glyph methods.
        /// </summary>
        public static void DrawString( Graphics graphics, Rectangle rectangle, string text, Font font,
            Color foreColor, Color backColor,
            bool enabled, ContentAlignment contentAlignment )
        {
            // Starts from GenericDefault, whose alignment is Near in both directions; values not
            // listed below keep that alignment.
            StringFormat stringFormat = StringFormat.GenericDefault;

            switch( contentAlignment )
            {
                case ContentAlignment.BottomCenter:
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Far;
                    break;

                case ContentAlignment.MiddleCenter:
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    break;

                case ContentAlignment.TopCenter:
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Near;
                    break;

                case ContentAlignment.BottomLeft:
                    stringFormat.Alignment = StringAlignment.Near;
                    stringFormat.LineAlignment = StringAlignment.Far;
                    break;

                case ContentAlignment.MiddleLeft:
                    stringFormat.Alignment = StringAlignment.Near;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    break;

                case ContentAlignment.TopLeft:
                    stringFormat.Alignment = StringAlignment.Near;
                    stringFormat.LineAlignment = StringAlignment.Near;
                    break;

                case ContentAlignment.BottomRight:
                    stringFormat.Alignment = StringAlignment.Far;
                    stringFormat.LineAlignment = StringAlignment.Far;
                    break;

                case ContentAlignment.MiddleRight:
                    stringFormat.Alignment = StringAlignment.Far;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    break;

                case ContentAlignment.TopRight:
                    stringFormat.Alignment = StringAlignment.Far;
                    stringFormat.LineAlignment = StringAlignment.Near;
                    break;
            }

            if( enabled )
            {
                using( Brush brush = new SolidBrush( foreColor ) )
                {
                    graphics.DrawString( text, font, brush, rectangle, stringFormat );
                }
            }
            else
            {
                // Same one-pixel emboss as DrawStringAsGlyph, applied to the copied rectangle.
                rectangle.Offset( 1, 1 );
                using( SolidBrush brush = new SolidBrush( GetHighlightTextColor( backColor ) ) )
                {
                    graphics.DrawString( text, font, brush, rectangle, stringFormat );

                    rectangle.Offset( -1, -1 );
                    brush.Color = GetButtonShadowColor( backColor );
                    graphics.DrawString( text, font, brush, rectangle, stringFormat );
                }
            }
        }

        /// <summary>
        /// Returns where the text would land: it measures the string wrapped to the rectangle's
        /// width, then offsets the measured size inside the rectangle according to
        /// contentAlignment. The arithmetic is done in floats and truncated to int at the end.
        /// Example: a (0, 0, 100, 40) rectangle with a 60x14 measurement and MiddleCenter gives
        /// (20, 13, 60, 14). Text taller than the rectangle gets negative offsets for middle and
        /// bottom alignment.
        /// </summary>
        public static Rectangle MeasureString( Graphics graphics, Rectangle rectangle, string text, Font font,
            ContentAlignment contentAlignment )
        {
            StringFormat stringFormat = StringFormat.GenericDefault;

            // The width argument makes MeasureString wrap at rectangle.Width, so long text grows
            // in height rather than width.
            SizeF size = graphics.MeasureString( text, font, rectangle.Width, stringFormat );

            float left = rectangle.Left;
            float top = rectangle.Top;

            switch( contentAlignment )
            {
                case ContentAlignment.BottomCenter:
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Far;
                    top = rectangle.Bottom - size.Height;
                    left += ( rectangle.Width - size.Width ) / 2;
                    break;

                case ContentAlignment.MiddleCenter:
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    top += ( rectangle.Height - size.Height ) / 2;
                    left += ( rectangle.Width - size.Width ) / 2;
                    break;

                case ContentAlignment.TopCenter:
                    stringFormat.Alignment = StringAlignment.Center;
                    stringFormat.LineAlignment = StringAlignment.Near;
                    left += ( rectangle.Width - size.Width ) / 2;
                    break;

                case ContentAlignment.BottomLeft:
                    stringFormat.Alignment = StringAlignment.Near;
                    stringFormat.LineAlignment = StringAlignment.Far;
                    top = rectangle.Bottom - size.Height;
                    break;

                case ContentAlignment.MiddleLeft:
                    stringFormat.Alignment = StringAlignment.Near;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    top += ( rectangle.Height - size.Height ) / 2;
                    break;

                case ContentAlignment.TopLeft:
                    stringFormat.Alignment = StringAlignment.Near;
                    stringFormat.LineAlignment = StringAlignment.Near;
                    break;

                case ContentAlignment.BottomRight:
                    stringFormat.Alignment = StringAlignment.Far;
                    stringFormat.LineAlignment = StringAlignment.Far;
                    top = rectangle.Bottom - size.Height;
                    left = rectangle.Right - size.Width;
                    break;

                case ContentAlignment.MiddleRight:
                    stringFormat.Alignment = StringAlignment.Far;
                    stringFormat.LineAlignment = StringAlignment.Center;
                    top += ( rectangle.Height - size.Height ) / 2;
                    left = rectangle.Right - size.Width;
                    break;

                case ContentAlignment.TopRight:
                    stringFormat.Alignment = StringAlignment.Far;
                    stringFormat.LineAlignment = StringAlignment.Near;
                    left = rectangle.Right - size.Width;
                    break;
            }

            // Each float is truncated, so a measured 60.8 by 14.6 becomes 60 by 14, and a left of
            // 19.6 becomes 19.
            return new Rectangle( ( int )left, ( int )top, ( int )size.Width, ( int )size.Height );
        }
    }
}
