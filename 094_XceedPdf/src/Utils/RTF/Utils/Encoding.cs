using System;
using System.Text;
using Xceed.Pdf.Utils.Collections;
using Xceed.Pdf.Utils.RTF.Utils;

namespace Xceed.Pdf.Utils.RTF.Utils
{
  /// <summary>
  /// The Encoding class is used to convert strings into Unicode.
  /// Text is converted according to the codepage set.  Converted
  /// characters are cached.
  /// </summary>
  internal class Encoding
  {
    /// <summary>
    /// Cache from source character to converted character, so each distinct character is decoded
    /// only once per code page.
    /// </summary>
    private CharHash _hash;
    private int _codePage;

    /// <summary>
    /// Initializes member variables and instantiates anything cannot 
    /// be set above.
    /// </summary>
    internal Encoding()
      : this( 0 )
    {
    }

    /// <summary>
    /// Initializes member variables and instantiates anything cannot 
    /// be set above.
    /// </summary>
    /// <param name="codePage">The codepage to use when converting text.</param>
    internal Encoding( int codePage )
    {
      // The 50 is only the starting size of the cache.
      _hash = new CharHash( 50 );
      _codePage = codePage;
    }


    /// <summary>
    /// The Codepage currently being used to convert characters.
    /// </summary>
    internal int CodePage
    {
      get
      {
        return _codePage;
      }

      set
      {
        if ( _codePage != value )
        {
          _hash = new CharHash( 50 );
        }
        _codePage = value;
      }
    }

    /// <summary>
    /// Converts a character from the current locale into Unicode.
    /// Text is converted according to the codepage set.
    /// </summary>
    /// <param name="ch">The character to convert.</param>
    /// <returns>The converted character.</returns>
    internal char Encode( char ch )
    {
      // The lookup happens before any encoding object is fetched, so a repeated character never
      // touches the code page machinery.
      if (!_hash.Contains(ch))
      {
        byte[] bytes = new byte [1];
        // The cast keeps only the low eight bits, so a single-byte code page is assumed. For
        // example, 0x00E9 becomes byte 0xE9 and is decoded as one byte.
        bytes[0] = (byte) ch;
        // Only the first character decoded from that one byte is kept.
        _hash.Add(ch, System.Text.Encoding.GetEncoding( _codePage ).GetChars( bytes )[0]);
      }
      return _hash.Value(ch);
    }
  }
}
