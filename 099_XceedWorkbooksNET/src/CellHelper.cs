/*
 * Converts zero-based column indexes to spreadsheet column letters and back, so 0 maps to "A", 25
 * to "Z" and 26 to "AA".
 */
using System;
using System.Text;

namespace Xceed.Workbooks.NET
{
	public static class CellHelper
	{
		public static string ConvertNumberToLetter( int number )
		{
			if( number < 0 )
				throw new System.IO.InvalidDataException( "Can't convert number " + number.ToString() + " to letter." );
			else if( number == 0 )
				return "A";

			int tmpColumnId = number;

			StringBuilder stringBuilder = new StringBuilder();

			while( tmpColumnId >= 0 )
			{
				int remainder = tmpColumnId % 26;
				stringBuilder.Insert( 0, (char)( 65 + remainder ) );

				int divide = tmpColumnId / 26;
				if( divide == 0 )
				{
					break;
				}
				else
				{
					// Subtracting one gives letters with no zero digit: for 27, remainder 1 gives
					// "B", then divide 1 becomes 0 and prepends "A", giving "AB".
					tmpColumnId = divide - 1;
				}
			}

			return stringBuilder.ToString();
		}

		public static int ConvertLetterToNumber( string letter )
		{
			int result = 0;

			for( int loopElement = 0; loopElement < letter.Length; loopElement++ )
			{
				result *= 26;
				result += ( (int)Char.ToUpper( letter[ loopElement ] ) ) - 65 + 1;
			}

			HelperFunctions.ValidateColumnID( result - 1 );
			return result - 1;
		}
	}
}
