using System;
using System.Text;

namespace Xceed.Utils.Text
{
  /// <summary>
  /// Code page 437 (the original IBM PC set used by zip names) without depending on the
  /// platform's code pages. Characters outside the set become UnknownCharacterFallbackConversion.
  /// </summary>
  internal class OEM437Encoding : Encoding
  {
    /// <summary>
    /// UpperHalf[i] is the character for byte 128 + i. It must hold exactly 128 characters, because
    /// GetChars indexes it with any byte from 128 to 255.
    /// </summary>
    private static readonly string UpperHalf =
      "\u00C7\u00FC\u00E9\u00E2\u00E4\u00E0\u00E5\u00E7\u00EA\u00EB\u00E8\u00EF\u00EE\u00EC\u00C4\u00C5" +
      "\u00C9\u00E6\u00C6\u00F4\u00F6\u00F2\u00FB\u00F9\u00FF\u00D6\u00DC\u00A2\u00A3\u00A5\u20A7\u0192" +
      "\u00E1\u00ED\u00F3\u00FA\u00F1\u00D1\u00AA\u00BA\u00BF\u2310\u00AC\u00BD\u00BC\u00A1\u00AB\u00BB" +
      "\u2591\u2592\u2593\u2502\u2524\u2561\u2562\u2556\u2555\u2563\u2551\u2557\u255D\u255C\u255B\u2510" +
      "\u2514\u2534\u252C\u251C\u2500\u253C\u255E\u255F\u255A\u2554\u2569\u2566\u2560\u2550\u256C\u2567" +
      "\u2568\u2564\u2565\u2559\u2558\u2552\u2553\u256B\u256A\u2518\u250C\u2588\u2584\u258C\u2590\u2580" +
      "\u03B1\u00DF\u0393\u03C0\u03A3\u03C3\u00B5\u03C4\u03A6\u0398\u03A9\u03B4\u221E\u03C6\u03B5\u2229" +
      "\u2261\u00B1\u2265\u2264\u2320\u2321\u00F7\u2248\u00B0\u2219\u00B7\u221A\u207F\u00B2\u25A0\u00A0";

    /// <summary>
    /// Created on first use without a lock. The instance is shared, so changing its
    /// UnknownCharacterFallbackConversion affects every user of OEM437.
    /// </summary>
    private static OEM437Encoding mg_oem437;

    public OEM437Encoding()
    {
      m_unknownCharacterFallbackConversion = ( byte )'?';
    }

    public static OEM437Encoding OEM437
    {
      get
      {
        if( mg_oem437 == null )
          mg_oem437 = new OEM437Encoding();

        return mg_oem437;
      }
    }

    public byte UnknownCharacterFallbackConversion
    {
      get
      {
        return m_unknownCharacterFallbackConversion;
      }
      set
      {
        m_unknownCharacterFallbackConversion = value;
      }
    }

    public override int CodePage
    {
      get
      {
        return 437;
      }
    }

    public override int GetByteCount( char[] chars, int index, int count )
    {
      // Always one byte per char, which matches GetBytes, including for chars that fall back.
      return count;
    }

    public override int GetBytes( char[] chars, int charIndex, int charCount, byte[] bytes, int byteIndex )
    {
      for( int i = 0; i < charCount; i++ )
      {
        char c = chars[ charIndex + i ];
        byte b;

        // Chars below 128 keep the same value as a byte.
        if( c < 128 )
        {
          b = ( byte )c;
        }
        else
        {
          // A linear search over 128 chars for each non-ASCII char. A char that is not found,
          // including each half of a surrogate pair, becomes the fallback byte.
          int index = UpperHalf.IndexOf( c );
          b = ( index >= 0 ) ? ( byte )( 128 + index ) : m_unknownCharacterFallbackConversion;
        }

        bytes[ byteIndex + i ] = b;
      }

      return charCount;
    }

    public override int GetCharCount( byte[] bytes, int index, int count )
    {
      return count;
    }

    public override int GetChars( byte[] bytes, int byteIndex, int byteCount, char[] chars, int charIndex )
    {
      for( int i = 0; i < byteCount; i++ )
      {
        byte b = bytes[ byteIndex + i ];
        // Every byte value has a character, so decoding never needs a fallback.
        chars[ charIndex + i ] = ( b < 128 ) ? ( char )b : UpperHalf[ b - 128 ];
      }

      return byteCount;
    }

    public override int GetMaxByteCount( int charCount )
    {
      return charCount;
    }

    public override int GetMaxCharCount( int byteCount )
    {
      return byteCount;
    }

    private byte m_unknownCharacterFallbackConversion;
  }
}
