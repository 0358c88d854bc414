/*
 * Deflates the used part of a stream, from offset 0 to its Size, and returns the compressed bytes
 * in a new OutputStream sized exactly to fit.
 */
using System;

using System.Text;
using Xceed.Pdf.Utils.Compression.Flate;

namespace Xceed.Pdf.Utils
{
  public class FlateEncoder : Encoder
  {
    public FlateEncoder()
    {}

    public override OutputStream Encode( IOutputStream stream )
    {
      Engine engine = new Engine();
      Xceed.Pdf.Utils.Compression.Flate.OutputStream flateOutputStream = engine.Deflate( stream.Buffer, 0, stream.Size );

      OutputStream output = new OutputStream( flateOutputStream.Size );
      output.WriteUnchecked( flateOutputStream.Buffer, flateOutputStream.Size );

      return( output );
    }
  }
}
