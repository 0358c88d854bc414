using System;

namespace Xceed.Pdf.Utils.Compression.CCITT
{
  /// <summary>
  /// Code tables of ITU-T T.4/T.6 (Group 4) coding, each code left-aligned in the 32 bits of Value, as
  /// OutputStream.WriteBits takes it.
  /// Terminating codes (TW, TB) are indexed by run length 0 to 63, makeup codes (MW, MB) by run
  /// length / 64 (index 0 unused, up to 1728). VM is indexed by b1 - a1 + 3.
  /// </summary>
  internal static class Defs
  {
    internal class Code
    {
      internal Code( uint value, int length )
      {
        _value = value;
        _length = length;
      }

      internal uint Value
      {
        get
        {
          return _value;
        }
      }

      internal int Length
      {
        get
        {
          return _length;
        }
      }

      private uint _value;
      private int _length;
    }

    /// <summary>
    /// The position (0 = leftmost) of the first set bit of a byte; 8 for zero.
    /// </summary>
    internal static readonly int[] BitIndex = MakeBitIndex();

    /// <summary>
    /// 64 entries, one per run length 0 to 63.
    /// </summary>
    internal static readonly Code[] TWCodes = Make(
      "00110101 000111 0111 1000 1011 1100 1110 1111 10011 10100 00111 01000 001000 000011 110100 110101 " +
      "101010 101011 0100111 0001100 0001000 0010111 0000011 0000100 0101000 0101011 0010011 0100100 0011000 " +
      "00000010 00000011 00011010 00011011 00010010 00010011 00010100 00010101 00010110 00010111 00101000 " +
      "00101001 00101010 00101011 00101100 00101101 00000100 00000101 00001010 00001011 01010010 01010011 " +
      "01010100 01010101 00100100 00100101 01011000 01011001 01011010 01011011 01001010 01001011 00110010 " +
      "00110011 00110100" );

    internal static readonly Code[] TBCodes = Make(
      "0000110111 010 11 10 011 0011 0010 00011 000101 000100 0000100 0000101 0000111 00000100 00000111 " +
      "000011000 0000010111 0000011000 0000001000 00001100111 00001101000 00001101100 00000110111 00000101000 " +
      "00000010111 00000011000 000011001010 000011001011 000011001100 000011001101 000001101000 000001101001 " +
      "000001101010 000001101011 000011010010 000011010011 000011010100 000011010101 000011010110 000011010111 " +
      "000001101100 000001101101 000011011010 000011011011 000001010100 000001010101 000001010110 000001010111 " +
      "000001100100 000001100101 000001010010 000001010011 000000100100 000000110111 000000111000 000000100111 " +
      "000000101000 000001011000 000001011001 000000101011 000000101100 000001011010 000001100110 000001100111" );

    /// <summary>
    /// Entry 0 is a placeholder so that the index is run / 64: a run of 1728 uses index 27.
    /// </summary>
    internal static readonly Code[] MWCodes = Make(
      "0 11011 10010 010111 0110111 00110110 00110111 01100100 01100101 01101000 01100111 011001100 011001101 " +
      "011010010 011010011 011010100 011010101 011010110 011010111 011011000 011011001 011011010 011011011 " +
      "010011000 010011001 010011010 011000 010011011" );

    internal static readonly Code[] MBCodes = Make(
      "0 0000001111 000011001000 000011001001 000001011011 000000110011 000000110100 000000110101 " +
      "0000001101100 0000001101101 0000001001010 0000001001011 0000001001100 0000001001101 0000001110010 " +
      "0000001110011 0000001110100 0000001110101 0000001110110 0000001110111 0000001010010 0000001010011 " +
      "0000001010100 0000001010101 0000001011010 0000001011011 0000001100100 0000001100101" );

    internal static readonly Code[] PMCodes = Make( "0001" );

    internal static readonly Code[] HMCodes = Make( "001" );

    /// <summary>
    /// Indices 0 to 6 stand for b1 - a1 of -3 to 3. Index 3 ("1") is b1 straight above a1.
    /// </summary>
    internal static readonly Code[] VMCodes = Make( "0000011 000011 011 1 010 000010 0000010" );

    private static Code[] Make( string bits )
    {
      string[] parts = bits.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
      Code[] codes = new Code[ parts.Length ];

      for( int i = 0; i < parts.Length; i++ )
        codes[ i ] = new Code( Convert.ToUInt32( parts[ i ], 2 ) << ( 32 - parts[ i ].Length ), parts[ i ].Length );
      return codes;
    }

    /// <summary>
    /// 0x10 gives 3, 0x01 gives 7 and 0x00 gives 8.
    /// </summary>
    private static int[] MakeBitIndex()
    {
      int[] index = new int[ 256 ];

      for( int b = 0; b < 256; b++ )
      {
        int position = 0;

        while( position < 8 && ( b & ( 0x80 >> position ) ) == 0 )
          position++;
        index[ b ] = position;
      }
      return index;
    }
  }
}
