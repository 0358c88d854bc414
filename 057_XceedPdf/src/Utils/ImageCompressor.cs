/*
 * Base compressor whose Compress writes nothing and whose Equals returns false; subclasses
 * override both to produce image bytes and to say which compressors match.
 */
using System.Drawing.Imaging;

namespace Xceed.Pdf.Utils
{
  // ############################################################################
  // ############################################################################

  public class ImageCompressor
  {
    internal ImageCompressor( ) : base( )
    {
    }

    internal virtual void Compress( System.Drawing.Image image, Xceed.Pdf.Utils.IOutputStream stream )
    {
    }

    /// <summary>
    /// Returning false means a plain ImageCompressor never matches anything, not even itself.
    /// </summary>
    internal virtual bool Equals( Xceed.Pdf.Utils.ImageCompressor compressor )
    {
      return false;
    }
  }

  // ############################################################################
  // ############################################################################

}
