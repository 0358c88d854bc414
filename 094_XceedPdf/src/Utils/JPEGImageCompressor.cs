/*
 * Compresses an image to JPEG at a stored quality and appends the encoded bytes, unformatted, to
 * an output stream. Two JPEG compressors with the same quality count as equal.
 */
using System.IO;
using Xceed.Drawing;
using Xceed.Pdf.Utils.Misc;
using Xceed.Pdf.Utils.Misc.Assert;

namespace Xceed.Pdf.Utils
{
	public class JPEGImageCompressor : ImageCompressor
	{
		// Constructors
		public JPEGImageCompressor(): this( 75 )
		{
		}

		internal JPEGImageCompressor( int quality )
		{
			_quality = quality;
		}


		// Properties
		internal int Quality
		{
			get
			{
				return _quality;
			}

			set
			{
				_quality = value;
			}
		}


		// Methods 
		internal override void Compress( Xceed.Drawing.Image image, IOutputStream stream )
		{
			// A null image writes nothing.
			if ( image == null )
				return;

			MemoryStream mstream = Xceed.Drawing.Image.CompressJPEG( image, _quality );
			// GetBuffer can return an array longer than the data, so only Length bytes are copied.
			stream.WriteUnchecked( mstream.GetBuffer(), ( int ) mstream.Length );
		}

		internal override bool Equals( ImageCompressor compressor )
		{
			if ( compressor != null && compressor is JPEGImageCompressor )
			{
				JPEGImageCompressor cmp = ( JPEGImageCompressor ) compressor;

				if ( _quality == cmp.Quality )
					return true;
			}

			return false;
		}

		//variables
		private int _quality;
	};
}
