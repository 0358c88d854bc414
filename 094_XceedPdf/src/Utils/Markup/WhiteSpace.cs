/*
 * Element holding a single whitespace character, which Reader emits separately from text runs; the
 * default is a space.
 */
using System;

namespace Xceed.Pdf.Utils.Markup
{
  internal class WhiteSpace : Element
  {
    private char _ch = ' ';


    internal WhiteSpace()
      : this( ' ' )
    {
    }


    internal WhiteSpace( char ch )
    {
      _type = ElementType.WhiteSpace;
      _ch = ch;
    }


    internal char Char
    {
      get
      {
        return _ch;
      }
      set
      {
        _ch = value;
      }
    }
  }
}
