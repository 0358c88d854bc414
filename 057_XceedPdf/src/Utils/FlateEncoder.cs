/*
 * Compresses the used part of a stream's buffer with the Flate engine and returns the result in a
 * new stream sized to fit it.
 */
using System;
using Xceed.Pdf.Utils.Compression.Flate;

namespace Xceed.Pdf.Utils
{
  // ############################################################################
  // ############################################################################

  		internal class FlateEncoder : Encoder
  		{
    			internal FlateEncoder( ) : base( )
    			{
    			}

    			internal override Xceed.Pdf.Utils.OutputStream Encode( Xceed.Pdf.Utils.IOutputStream stream )
    			{
      				Xceed.Pdf.Utils.Compression.Flate.Engine flate = new Xceed.Pdf.Utils.Compression.Flate.Engine( );

      				// Passing Size rather than Buffer.Length keeps the unused tail of the input
      				// array out of the compressed data.
      				Xceed.Pdf.Utils.Compression.Flate.OutputStream streamFlate = flate.Deflate( stream.Buffer, 0, stream.Size );

      				Xceed.Pdf.Utils.OutputStream outStream = new Xceed.Pdf.Utils.OutputStream( streamFlate.Size );

      				// WriteUnchecked copies the compressed bytes raw, so no hex or escape
      				// formatting touches them.
      				outStream.WriteUnchecked( streamFlate.Buffer, streamFlate.Size );

      				return outStream;
    			}
  		}
}
