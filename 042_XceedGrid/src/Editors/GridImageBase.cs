/*
 * Provides static helpers that draw an optional image and optional text inside one rectangle, and
 * that sort a ContentAlignment into its horizontal and vertical thirds. The image is placed by its
 * alignment within the full rectangle, while the text gets the rectangle minus the image's width
 * when the image is aligned left or right. Both GridComboBox painting paths call PaintImage, and
 * OnDrawItem uses the alignment tests to build its string format.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using Xceed.Grid;
using Xceed.Utils;

namespace Xceed.Grid.Editors
{
  internal class GridImageBase
  {
    public static void PaintImage( Graphics graphics, Rectangle clientRect, Image image,
      ContentAlignment imageAlign, string text, Font textFont, Color textColor, StringFormat textFormat )
    {
      // isTextNull is true when text is non-empty, and isImageNull is true when an image is given;
      // these two flags gate the image and text parts below.
      bool isTextNull = ( ( text != null ) && ( text.Length > 0 ) );
      bool isImageNull = ( image != null );

      Rectangle textRect = clientRect;

      if( isImageNull )
      {
        // Show Text next to image
        if( isTextNull )
        {
          // Only left and right alignment take the image's width from the text rectangle. In a
          // 100-wide area with a 16-wide image, left moves the text to X+16 with width 84, right
          // keeps X with width 84, and center leaves the text over the full width.
          if( GridImageBase.IsLeftAlign( imageAlign ) )
          {
            textRect.Width -= image.Width;
            textRect.Offset( image.Width, 0 );
          }
          else if( GridImageBase.IsRightAlign( imageAlign ) )
          {
            textRect.Width -= image.Width;
          }
        }

        //Calculate the origine position of the image according to the align
        Point imageLocation = new Point( clientRect.Left, clientRect.Top );

        // The image is positioned against the full client rectangle, not the reduced text one. For
        // example, a 16-wide image centred in a width of 100 starts at Left + 42; Left and Top
        // alignments keep the starting corner.
        if( GridImageBase.IsCenterAlign( imageAlign ) )
        {
          imageLocation.X = clientRect.Left + ( ( clientRect.Width - image.Width ) / 2 );
        }
        else if( GridImageBase.IsRightAlign( imageAlign ) )
        {
          imageLocation.X = clientRect.Right - image.Width;
        }

        if( GridImageBase.IsMiddleAlign( imageAlign ) )
        {
          imageLocation.Y = clientRect.Top + ( ( clientRect.Height - image.Height ) / 2 );
        }
        else if( GridImageBase.IsBottomAlign( imageAlign ) )
        {
          imageLocation.Y = clientRect.Bottom - image.Height;
        }

        // Display the image next to the text
        graphics.DrawImage( image, imageLocation );
      }

      if( isTextNull )
      {
        // Display the text
        using( Brush backColorBrush = new SolidBrush( textColor ) )
        {
          graphics.DrawString( text, textFont, backColorBrush,
            (RectangleF)textRect, textFormat );
        }
      }
    }

    /// <summary>
    /// Each of these tests accepts exactly the three ContentAlignment values in one column or one
    /// row.
    /// </summary>
    public static bool IsLeftAlign( ContentAlignment align )
    {
      return ( ( align == ContentAlignment.TopLeft ) || ( align == ContentAlignment.MiddleLeft ) || ( align == ContentAlignment.BottomLeft ) );
    }

    public static bool IsCenterAlign( ContentAlignment align )
    {
      return ( ( align == ContentAlignment.TopCenter ) || ( align == ContentAlignment.MiddleCenter ) || ( align == ContentAlignment.BottomCenter ) );
    }

    public static bool IsRightAlign( ContentAlignment align )
    {
      return ( ( align == ContentAlignment.TopRight ) || ( align == ContentAlignment.MiddleRight ) || ( align == ContentAlignment.BottomRight ) );
    }

    public static bool IsTopAlign( ContentAlignment align )
    {
      return ( ( align == ContentAlignment.TopLeft ) || ( align == ContentAlignment.TopCenter ) || ( align == ContentAlignment.TopRight ) );
    }

    public static bool IsMiddleAlign( ContentAlignment align )
    {
      return ( ( align == ContentAlignment.MiddleLeft ) || ( align == ContentAlignment.MiddleCenter ) || ( align == ContentAlignment.MiddleRight ) );
    }

    public static bool IsBottomAlign( ContentAlignment align )
    {
      return ( ( align == ContentAlignment.BottomLeft ) || ( align == ContentAlignment.BottomCenter ) || ( align == ContentAlignment.BottomRight ) );
    }
  }
}
