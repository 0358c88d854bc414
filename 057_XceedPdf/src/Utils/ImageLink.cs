/*
 * Pairs a System.Drawing.Image with the Image made from it, so that Equals can find an existing
 * pair for the same image object compressed the same way.
 */
using System;
namespace Xceed.Pdf.Utils
{
  // ############################################################################
  // ############################################################################

  internal class ImageLink
  {
    private System.Drawing.Image _internalImage = null;
    private Xceed.Pdf.Utils.Image _image = null;

    internal ImageLink( ) : this( null, null )
    {
    }

    internal ImageLink( System.Drawing.Image internalImage, Xceed.Pdf.Utils.Image image ) : base( )
    {
      _internalImage = internalImage;
      _image = image;
    }

    internal System.Drawing.Image InternalImage
    {
      get
      {
        return _internalImage;
      }
      set
      {
        _internalImage = value;
      }
    }

    internal Xceed.Pdf.Utils.Image Image
    {
      get
      {
        return _image;
      }
      set
      {
        _image = value;
      }
    }

    /// <summary>
    /// The images must be the same object, since == compares references here, and the given
    /// compressor's Equals must accept the stored Image's Compressor. JPEG quality 75 against 90
    /// fails, so one image compressed two ways gets two links. Any null argument or a missing Image
    /// gives false.
    /// </summary>
    internal bool Equals( System.Drawing.Image internalImage, Xceed.Pdf.Utils.ImageCompressor compressor )
    {
      if( ( internalImage != null ) && ( _internalImage == internalImage ) && ( compressor != null ) && ( _image != null ) && ( compressor.Equals( _image.Compressor ) ) )
      {
        return true;
      }

      return false;
    }
  }

  // ############################################################################
  // ############################################################################

}
