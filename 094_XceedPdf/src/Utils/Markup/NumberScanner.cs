/*
 ########################################################################################################################################
 ################################################################################ Number Scanner ########################################
*/
using System;
using Xceed.Pdf.Utils.Misc;

namespace Xceed.Pdf.Utils.Markup
{
	/// <summary>
	/// Reads a decimal numeric reference one character at a time and turns the value into a char
	/// when ';' closes it.
	/// </summary>
	internal class NumberScanner : Scanner
  {
    #region Constructors

    internal NumberScanner()
    {
      _value = 0;
    }

    #endregion

    #region Internal Methods Members

    /// <summary>
    /// Example "#65;": '#' at position 0 keeps it active, '6' and '5' build 65, and ';' at position
    /// 3 stores (char)65 and accepts. Any other character leaves it inactive.
    /// </summary>
    internal override void Process( char ch )
    {
      if( _active )
      {
        _active = false;
        _accepted = false;

        // first character of the numeric entity must be '#'

        if( _position == 0 && ch == '#' )
        {
          _active = true;
        }
        
        if( Char.IsDigit( ch ) )
        {
          _value *= 10;
          _value += Converter.ToDigit( ch, 10 );
          _active = true;
        }

        // The ';' must come at position 2 or later, so at least one character precedes it after
        // the first.
        if( _position > 1 && ch == ';' )
        {
          _ch = (Char)_value;
          _accepted = true;
        }

        _position++;
      }
    }

    /// <summary>
    /// Restores _ch to a space and the value to 0 before the base state is reset.
    /// </summary>
    internal override void Reset()
    {
      _ch = ' ';
      _value = 0;

      base.Reset();
    }
    #endregion

    #region Private Fields

    private int _value;

    #endregion
  }
}
