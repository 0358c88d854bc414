using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Globalization;


namespace Xceed.UI.Adaptive
{
	/// <summary>
	/// Convert a bitmap to a 32 bit per pixels with alpha channel and convert a
	/// bitmap file to a bitmap in alpha channel format
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
	internal class BitmapConversion
	{
		
		/// <summary>
		/// Convert a bitmap to a 32 bit per pixels with alpha channel
		/// </summary>
		/// <param name="bitmap">the bitmap to convert</param>
		/// <returns>The converted 32 bits per pixels with alpha channel bitmap</returns>
		public Bitmap ConvertToArgb( Bitmap bitmap )
		{
			// Round-trips through a temporary BMP file so the raw 32-bit pixel bytes, including
			// the fourth byte used as alpha, can be read directly.
			Bitmap newBitmap = null;

			String fileName = string.Empty;
			fileName = Path.GetTempFileName() ;
			bitmap.Save(fileName, ImageFormat.Bmp );
			newBitmap = ConvertBitmapFromFile( fileName );
			
			if(fileName != string.Empty)
			{
				File.Delete(fileName);
				fileName = string.Empty;
			}

			// Null means the file failed a check or no pixel had partial alpha; callers must
			// handle it.
			if( newBitmap != null )
			{
				return newBitmap;
			}

			return null;
		}
	
		#region private members

		private ushort BytesToShort( int offset )
		{
			// Little-endian 16-bit read: low byte first, e.g. 0x20,0x00 gives 32.
			return ( ushort )( System.Convert.ToInt32( m_bytes[offset], CultureInfo.InvariantCulture ) 
				+ 256 * System.Convert.ToInt32( m_bytes[offset+1], CultureInfo.InvariantCulture ) );
		}

		private Color BytesToColor( int offset )
		{
			// BMP stores pixels as B, G, R, A, so the bytes are reversed into FromArgb(A, R, G,
			// B).
			return Color.FromArgb( System.Convert.ToInt32( m_bytes[offset+3], CultureInfo.InvariantCulture ),
				System.Convert.ToInt32( m_bytes[offset + 2], CultureInfo.InvariantCulture ),
				System.Convert.ToInt32( m_bytes[offset + 1], CultureInfo.InvariantCulture ),
				System.Convert.ToInt32( m_bytes[offset], CultureInfo.InvariantCulture )  );
		}

		private int BytesToInt( int offset )
		{
			// Little-endian 32-bit read, as used by every BMP header field.
			return System.Convert.ToInt32( m_bytes[offset], CultureInfo.InvariantCulture ) 
			+ 256 * System.Convert.ToInt32( m_bytes[offset+1], CultureInfo.InvariantCulture ) 
			+ 65536 * System.Convert.ToInt32( m_bytes[offset+2], CultureInfo.InvariantCulture ) 
			+ 16777216 * System.Convert.ToInt32( m_bytes[offset+3], CultureInfo.InvariantCulture );
		}
		
		private char ByteToChar( int offset )
		{
			return System.Convert.ToChar( 
				m_bytes[offset], 
				CultureInfo.InvariantCulture );
		}

		private Bitmap ConvertBitmapFromFile( String fileName )
		{
			// Load the bytes from the file
			FileStream bitmapFile = new FileStream(fileName, FileMode.Open);
			int count = ( int )bitmapFile.Length;
			m_bytes = new byte[ count ];
			int nbRead = bitmapFile.Read(m_bytes, 0, count);
			bitmapFile.Close();
			// A short read leaves the buffer partly empty, so the file is rejected rather than
			// parsed.
			if(nbRead != count)
			{
				return (null);
			}

			// Make tests if the file is a valide bitmap file
			char Header1 = ByteToChar(0);
			char Header2 = ByteToChar(1);
			int fileSize = BytesToInt(2);
			int bitmapOffset = BytesToInt(10);

			// Rejects anything not starting with "BM" or whose header size disagrees with the
			// bytes read.
			if(Header1 != 'B' || Header2 != 'M' || fileSize != count)
			{
				return (null);
			}

			// Make test if the bitmap has one plane and 32 bits per pixel
			int wX = BytesToInt(18);
			int wY = BytesToInt(22);
			ushort nbPlanes = BytesToShort(26);
			ushort nbpixels  = BytesToShort(28);
			// Only single-plane 32-bit files carry the fourth byte read as alpha; other depths
			// would be misread.
			if(nbPlanes != 1 || nbpixels != 32)
			{
				return (null);
			}

			// Resize the image if required
			int newWY = wY;
			int newWX = wX;
			// Zero or negative keeps the source size; combined with the offsets this crops a
			// sub-rectangle.
			if( m_newHeight > 0 )
			{
				newWY = m_newHeight;
			}

			if ( m_newWidth > 0 )
			{
				newWX = m_newWidth;
			}

			// Create and fill the bitmap
			Bitmap newBitmap = new Bitmap(newWX, newWY, PixelFormat.Format32bppArgb);
			// Skips ImageOffsetY full source rows of wX*4 bytes; rows are assumed unpadded, which
			// holds at 32 bits per pixel.
			int bitmapPtr = bitmapOffset + m_imageOffsetY * wX * 4;
			int offsetBeforeRowStart = m_imageOffsetX * 4;
			// After a row, skips the remaining source pixels to the right of the crop, minus the
			// left offset added again at the next row's start. E.g. wX 10, newWX 6, offsetX 2:
			// (10-6)*4-8 = 8 bytes.
			int offsetBetweenRows = (wX - newWX)* 4 - offsetBeforeRowStart;
			bool hasAlpha = false;
			// BMP rows are stored bottom-up, so the first row read fills the last target row.
			for(int y = newWY-1;y >= 0 ;y--)
			{
				bitmapPtr += offsetBeforeRowStart;
				for(int x = 0;x < newWX ;x++)
				{
					Color pix = BytesToColor(bitmapPtr);
					// Only alpha strictly between 0 and 255 counts; an image that is all opaque or
					// all transparent yields null.
					if( !hasAlpha && pix.A != 255 && pix.A != 0 )
					{
						hasAlpha = true;
					}
					newBitmap.SetPixel(x, y, pix);
					bitmapPtr += 4;
				}
				bitmapPtr += offsetBetweenRows;
			}
			if( hasAlpha )
			{
				return (newBitmap);
			}
			else
			{
				return null;
			}
		}

		private byte[] m_bytes = null;
		int m_imageOffsetX = 0;
		int m_imageOffsetY = 0;
		int m_newHeight = 0;
		int m_newWidth = 0;
		#endregion


		#region properties 
		public int ImageOffsetY
		{
			set
			{
				m_imageOffsetY = value;
			}

			get
			{
				return m_imageOffsetY;
			}
		}

		public int ImageOffsetX
		{
			set
			{
				m_imageOffsetX = value;
			}

			get
			{
				return m_imageOffsetX;
			}
		}


		public int NewHeight
		{
			set
			{
				m_newHeight = value;
			}

			get
			{
				return m_newHeight;
			}
		}


		public int NewWidth
		{
			set
			{
				m_newWidth = value;
			}

			get
			{
				return m_newWidth;
			}
		}

		#endregion
	}
}
