using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.IO;
using Xceed.Utils;
using Xceed.Validation;
using Xceed.Grid;


namespace Xceed.Grid.Editors
{
  /// <summary>
  /// Viewer only. It paints cell values that are an Image or a byte array.
  /// </summary>
  [ToolboxItem( false )]
  [EditorBrowsable( EditorBrowsableState.Never )]
  public class GridImageBox : ICellViewer
  {
    public GridImageBox()
      : base()
    {
    }

    bool ICellViewer.PaintCellValue( GridPaintEventArgs e, Xceed.Grid.Cell cell )
    {
      try
      {
        Image img = this.GetImage( cell.Value );

        if( img != null )
        {
          // The image is stretched to fill the whole display rectangle.
          e.Graphics.DrawImage( img, e.DisplayRectangle );
        }

        return true;
      }
      catch
      {
        // Any failure, such as bytes that cannot be decoded, reports the cell as not painted
        // instead of throwing.
        return false;
      }
    }

    int ICellViewer.GetFittedWidth( Xceed.Grid.Cell cell )
    {
      try
      {
        Image img = this.GetImage( cell.Value );

        if( img != null )
          return img.Width;
        else
          return -1;
      }
      catch
      {
        return -1;
      }
    }

    int ICellViewer.GetFittedHeight( Xceed.Grid.Cell cell, AutoHeightMode mode )
    {
      // Only AllContent mode sizes the row to the image height. Every other mode returns -1.
      if( mode == AutoHeightMode.AllContent )
      {
        try
        {
          Image img = this.GetImage( cell.Value );

          if( img != null )
            return img.Height;
          else
            return -1;
        }
        catch
        {
          return -1;
        }
      }

      return -1;
    }


    /// <summary>
    /// Returns null for null, DBNull, and values that are neither an Image nor a byte array. Data
    /// that cannot be decoded throws, and the callers above catch it.
    /// </summary>
    protected virtual Image GetImage( object cellValue )
    {
      if( ( cellValue == null ) || ( cellValue is System.DBNull ) )
        return null;

      Image image = cellValue as Image;

      if( image == null )
      {
        // Binary images may be preceded by a 78-byte header; it is skipped
        // when one of the known image signatures follows it.
        byte[] binaryImage = cellValue as byte[];

        if( binaryImage != null )
        {

          int offset = 0;
          // Requires more than 80 bytes so that index 80 can be read. Shorter arrays are decoded
          // from offset 0.
          if( binaryImage.Length > 80 )
          {
            if( ( binaryImage[78] == 0x42 && binaryImage[79] == 0x4D ) // BMP
              || ( binaryImage[78] == 0xFF && binaryImage[79] == 0xD8 && binaryImage[80] == 0xFF ) // JPEG
              || ( binaryImage[78] == 0x47 && binaryImage[79] == 0x49 && binaryImage[80] == 0x46 ) // GIF
              || ( binaryImage[78] == 0x49 && binaryImage[79] == 0x49 && binaryImage[80] == 0x2A ) // TIFF little endian
              || ( binaryImage[78] == 0x49 && binaryImage[79] == 0x50 && binaryImage[80] == 0x4E ) )
            {
              // header found
              offset = 78;
            }
            else
            {
              offset = 0; //no header found
            }
          }

          image = Image.FromStream( new MemoryStream( binaryImage, offset, binaryImage.Length - offset ) );
        }
      }

      return image;
    }

  }
}
