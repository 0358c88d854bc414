/*
 * Base for the character-by-character matchers that Reader.ReadEscape runs: Process takes one
 * character, Active and Accepted report progress, and Char holds the result. Reset clears progress
 * but keeps Char.
 */
using System;

namespace Xceed.Pdf.Utils.Markup
{
  internal class Scanner
  {
    protected bool _active = true;
    protected bool _accepted = false;
    protected int _position = 0;
    protected char _ch = ' ';


    internal Scanner()
    {
    }


    internal bool Active
    {
      get
      {
        return _active;
      }
    }


    internal bool Accepted
    {
      get
      {
        return _accepted;
      }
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


    internal virtual void Process( char ch )
    {
    }


    internal virtual void Reset()
    {
      _active = true;
      _accepted = false;
      _position = 0;
    }
  }
}
