/*
 * Pairs a source System.Drawing.Image with the Xceed.Pdf.Utils.Image built from it, so the same
 * source can be found again and reused.
 */
using System;
using System.Drawing;

namespace Xceed.Pdf.Utils
{
  public class ImageLink
  {
    private System.Drawing.Image _internalImage;
    private Xceed.Pdf.Utils.Image _image;

    public ImageLink() : this( null, null )
    {}

    public ImageLink( System.Drawing.Image internalImage, Xceed.Pdf.Utils.Image image ) 
    {
      _internalImage = internalImage;
      _image = image;
    }

    public System.Drawing.Image InternalImage
    {
      get
      {
        return( _internalImage );
      }
      set
      {
        _internalImage = value;
      }
    }

		public Xceed.Pdf.Utils.Image Image
    {
      get
      {
        return( _image );
      }
      set
      {
        _image = value;
      }
    }
	
    public bool Equals( System.Drawing.Image internalImage, ImageCompressor compressor )
    {
      // Source images match by reference, not by content, and the compressors must also agree. One
      // image compressed two ways therefore gives two links, and any null gives false.
      if( ( internalImage != null ) && ( _internalImage == internalImage ) && ( compressor != null ) && ( _image != null ) && ( compressor.Equals( _image.Compressor ) ) )
        return( true );
	  
      return( false );
    }
  }
}
