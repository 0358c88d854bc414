/*
 * Static helpers that parse and format integers, with sign and radix handling, and format floats
 * as fixed point. They also pack a Color into an int, produce letter and roman page numbers,
 * convert between twips, points and pixels, and make grey or black-and-white copies of images.
 * Each method stands alone and shares no state with the others: the number formatters fill a char
 * buffer from its end toward its start, and the image methods edit locked 24-bit pixel data in
 * place on a copy of the input image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Diagnostics;

namespace Xceed.Pdf.Utils.Misc
{
	public class Converter
	{
  #region Public Static Methods

		/// <summary>
		/// Maps one character to its digit value; for radix 16, 'B' gives 11. An unmatched hex
		/// character or an unknown radix gives 0.
		/// </summary>
		public static int ToDigit( char ch, int radix )
		{
			int val = 0;
			switch( radix )
			{
				case 8:
					val = ch - '0';
					break;
				case 10:
					val = ch - '0';
					break;
				case 16:
					if( ch >= '0' && ch <= '9' )
						val = ch - '0';
					else if( ch >= 'a' && ch <= 'f' )
						val = ch - 'a' + 10;
					else if( ch >= 'A' && ch <= 'F' )
						val = ch - 'A' + 10;
					break;
			}

			return val;
		}

		/// <summary>
		/// A leading '0' selects octal and a leading "0x" selects hex, so "017" gives 15. Tracing
		/// "-0x1A": the sign sets i to 1, '0' and 'x' move i to 3, then 1*16+10 gives 26, which is
		/// negated to -26.
		/// </summary>
		public static int ToInt( string text )
		{
			int iLen = text.Length;
			if( iLen == 0 )    // empty string?
				return 0;

			// A single character is always read as decimal, so "0" is not taken as a radix prefix.
			if( iLen == 1 )    // only one char in the string -> no radix
				return ToDigit( text[0], 10 );

			int res = 0;

			int i  = 0;
			bool isMinus = false;
			if( text[i] == '-' )
			{
				if( iLen == 2 )    // there is only one digit character
					return -ToDigit( text[1], 10 );

				isMinus = true;
				i++;
			}

			int radix = 10;

			// get radix:
			if( text[i] == '0' )
			{
				radix = 8;
				i++;
				// hex number
				if( text[i] == 'x' )
				{
					radix = 16;
					i++;
				}
			}

			// convert:
			char ch;
			for( ; i < iLen; i++ )
			{
				ch = text[i];
				res = res * radix + ToDigit( ch, radix );
			}

			if( isMinus )
				res = -res;

			return res;
		}

		public static string ToString( int value )
		{
			// int.MinValue is handled here because negating it below would overflow.
			if ( value == int.MinValue )
				return ( "-2147483648" );
			if ( value == int.MaxValue )
				return ( "2147483647" );
			if ( value == 0 )
				return ( "0" );

			// enough for 'uint'
			int maxLen = 12;
			char[] chBuff = new char[maxLen];

			bool isNeg = false;
			if ( value < 0 )
			{
				isNeg = true;
				value = -value;
			}

			// convert
			int ptr = maxLen - 1;
			while( value != 0 )
			{
				Debug.Assert( ptr >= 0, "out of memory" );

				// Writes two digits per pass, low digit first. For 123, the pair 23 is written,
				// then 1 is written as a pair whose leading character is dropped by the check
				// below.
				int num2Digits = value % 100;

				chBuff[ptr--]	= Defs.Units[num2Digits];
				chBuff[ptr--]	= Defs.Tenths[num2Digits];

				value = value / 100;
			}

			// correct if there is added 0 at the end
			if( chBuff[ptr + 1] == '0' )
				++ptr;

			// add minus sign:
			if( isNeg )
			{
				chBuff[ptr] = '-';
				--ptr;
			}

			++ptr;
			return new string( chBuff, ptr, maxLen - ptr );
		}

		public static string ToHex( byte b )
		{
      // The high nibble comes first, so the byte 0x3C gives its 3 digit then its C digit.
      char[] str = new char[2] {	Defs.HexDigits[b >> 4], 
																	Defs.HexDigits[b & 0x0F] };
			return new string( str, 0, 2 );
		}

		public static string ToHex( int value )
		{
			if ( value == 0 )
				return ( "0" );

			// enough for 'uint'
			int maxLen = 8;
			char[] chBuff = new char[maxLen];

			// convert
			int ptr = maxLen - 1;
			// The cast to uint makes negative values print as their 32-bit two's complement, so -1
			// gives eight copies of the digit for 15.
			uint val = (uint) value;
			while( val != 0 )
			{
				Debug.Assert( ptr >= 0, "out of memory" );

				int quad = (int) ( val & 0x0F );

				chBuff[ptr] = Defs.HexDigits[quad];
				--ptr;

				val >>= 4;
			}

			++ptr;
			return new string( chBuff, ptr, maxLen - ptr );
		}

		public static string ToOctal( int value )
		{
			if ( value == 0 )
				return ( "0" );

			// enough for 'uint'
			int maxLen = 12;
			char[] chBuff = new char[maxLen];

			// convert
			int ptr = maxLen - 1;
			uint val = (uint) value;
			while( val != 0 )
			{
				Debug.Assert( ptr >= 0, "out of memory" );

				int quad = (int) ( val & 0x07 );

				chBuff[ptr] = Defs.HexDigits[quad];
				--ptr;

				val >>= 3;
			}

			++ptr;
			return new string( chBuff, ptr, maxLen - ptr );
		}

		public static string ToBin( int value )
		{
			if ( value == 0 )
				return ( "0" );

			// enough for 'uint'
			int maxLen = 32;
			char[] chBuff = new char[maxLen];

			// convert
			int ptr = maxLen - 1;
			uint val = (uint) value;
			while( val != 0 )
			{
				Debug.Assert( ptr >= 0, "out of memory" );

				int quad = (int) ( val & 0x01 );

				chBuff[ptr] = Defs.HexDigits[quad];
				--ptr;

				val >>= 1;
			}

			++ptr;
			return new string( chBuff, ptr, maxLen - ptr );
		}

		public static string ToString( float value, int precision )
		{
			// Negative values are formatted as positive with a '-' prefix.
			if( value < 0 )
				return "-" + ToString( -value, precision );
			if( value == (int) value )
				precision = 0;
			else
				// fixed point convertion
				for( int i = 0; i < precision; i++ )
					value = value * 10.0f;

			int val = (int) value;
			if ( val == 0 )
				return ( "0" );

			// enough for int
			int maxLen = 20;
			char[] chBuff = new char[maxLen];

			// convert
			bool isNeg = false;
			if ( val < 0 )
			{
				isNeg = true;
				val = -val;
			}

			// convert
			int ptr = maxLen - 1;
			while( val != 0 )
			{
				Debug.Assert( ptr >= 0, "out of memory" );

				int num2Digits = val % 100;

				chBuff[ptr--]	= Defs.Units[num2Digits];
				chBuff[ptr--]	= Defs.Tenths[num2Digits];

				val = val / 100;
			}

			// correct if there is added 0 at the end
			if( chBuff[ptr + 1] == '0' )
				++ptr;

			// add minus sign:
			if( isNeg )
			{
				chBuff[ptr] = '-';
				--ptr;
			}

			++ptr;

			int len = maxLen - ptr;
			if( precision == 0 )
				return new string( chBuff, ptr, len );

			int shift = len - precision;
			if( shift > 0 )
				return	  new string( chBuff, ptr, shift ) 
						+ "."
						+ new string( chBuff, maxLen - precision, precision );

			// Pads leading zeros when the value has fewer digits than the precision. For 0.0625f
			// with precision 4, "625" becomes "0625", and the next steps turn it into "0.0625".
			while( shift < 0 )
			{
				chBuff[--ptr] = '0';
				++len;
				++shift;
			}

			chBuff[--ptr] = '.';
			chBuff[--ptr] = '0';

			len += 2;
			return new string( chBuff, maxLen - len, len );
		}

		public static int ToInt( Color color )
		{
			// Packs the colour as R<<16 | G<<8 | B and drops alpha; R=1, G=2, B=3 gives 0x010203.
			return ( ( ( ( ( (int) color.R ) << 8 ) | (int) color.G ) << 8 ) | (int) color.B );
		}

		public static string ToLetterNumber( int number )
		{
			string s = "";

			// Repeats one letter once for each extra block of 26: 1 gives "a", 27 gives "aa" and
			// 28 gives "bb".
			char ch = (char) ( 'a' + ( ( number - 1 ) % 26 ) );
			s += ch.ToString();
			while( number > 26 )
			{
				number = number - 26;
				s += ch.ToString();
			}

			return s;
		}

		static char[] s_letters = new char[] { 'i', 'v', 'x', 'l', 'c', 'd', 'm' };

		public static string ToRomanNumber( int number )
		{
			string s = "";

			// Clamps the input to 1..5999, then splits it into decimal digits that index the Defs
			// roman tables; 1987 splits into 1, 9, 8 and 7.
			if( number < 1 )
				number = 1;
			if( number > 5999 )
				number = 5999;

			int thousands = ( number - ( number % 1000) ) / 1000;
			number %= 1000;

			int hundreds = ( number - ( number % 100 ) ) / 100;
			number %= 100;

			int tens = ( number - ( number % 10 ) ) / 10;
			int units = (number % 10);

			return (s + Defs.RomanThousands[thousands] + Defs.RomanHundreds[hundreds]) + Defs.RomanTens[tens] + Defs.RomanUnits[units];
		}
	
		/// <summary>
		/// Uses 20 twips per point.
		/// </summary>
		public static float TwipsToPoints( float twips )
		{
			return twips / (float) 20.0;
		}
		
		public static float PointsToTwips( float points )
		{
			return points * (float) 20.0;
		}

		/// <summary>
		/// Uses 96 pixels per 72 points, so 96 pixels give 72 points.
		/// </summary>
		public static float PixelsToPoints( float pixels )
		{
			return ( pixels / 96 ) * 72;
		}

		public static float PointsToPixels( float points )
		{
			return ( points / 72 ) * 96;
		}

		/// <summary>
		/// Returns a new bitmap and leaves the input untouched. Each pixel becomes 0xFF in all
		/// three channels when its weighted grey (3R+6G+B)/10 is above level, and 0 otherwise; with
		/// level 127, a grey of 128 becomes white.
		/// </summary>
		public static unsafe Bitmap ToBlackAndWhite( System.Drawing.Image image, int level )
		{
			if( image == null )
				return null;

			Bitmap bm = new Bitmap( image );

			// Locking as Format24bppRgb gives three bytes per pixel in blue, green, red order, and
			// each row starts Stride bytes after the last because rows are padded.
			BitmapData data = bm.LockBits( new Rectangle( 0, 0, bm.Width, bm.Height ), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb );

			byte* ptr = (byte*) data.Scan0;
			int stride = data.Stride;
			int width = bm.Width;
			int height = bm.Height;
			for( int y = 0; y < height; ++y )
			{
				int index = 0;
				byte* row = ptr + ( y * stride );
				for( int x = 0; x < width; ++x )
				{
					byte blue =  row[index++];
					byte green = row[index++];
					byte red = row[index++];

					int grey = ( (red * 3) + ( green * 6) + blue ) / 10;

					byte bw = 0;
					if( grey > level )
					{
						bw = 0xFF;
					}

					// Steps back over the three bytes just read so the same pixel is overwritten.
					index -= 3;

					row[index++] = bw;
					row[index++] = bw;
					row[index++] = bw;
				}
			}

			bm.UnlockBits( data );

			return bm;
		}

		public static unsafe Bitmap ToGrey( System.Drawing.Image image )
		{
			if( image == null )
				return null;

			Bitmap bm = new Bitmap( image );

			BitmapData data = bm.LockBits( new Rectangle( 0, 0, bm.Width, bm.Height ), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb );

			byte* ptr = (byte*) data.Scan0;
			int stride = data.Stride;
			int width = bm.Width;
			int height = bm.Height;
			for( int y = 0; y < height; ++y )
			{
				int index = 0;
				byte* row = ptr + ( y * stride );
				for( int x = 0; x < width; ++x )
				{
					byte blue =  row[index++];
					byte green = row[index++];
					byte red = row[index++];

					// The largest possible weighted sum is (765+1530+255)/10 = 255, so the cast to
					// byte never wraps.
					byte grey = (byte) ( ( (red * 3) + ( green * 6) + blue ) / 10 );

					index -= 3;

					row[index++] = grey;
					row[index++] = grey;
					row[index++] = grey;
				}
			}

			bm.UnlockBits( data );

			return bm;
		}

  #endregion
	}
}
