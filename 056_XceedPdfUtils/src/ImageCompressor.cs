/*
 * Base for image compressors. Compress writes nothing and Equals always returns false unless a
 * subclass overrides them.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Xceed.Pdf.Utils
{
  public class ImageCompressor
  {
    public ImageCompressor()
    {
    }

    public virtual void Compress( System.Drawing.Image image, IOutputStream stream )
    {
    }

    public virtual bool Equals( ImageCompressor compressor )
    {
      return( false );
    }
  }
}
