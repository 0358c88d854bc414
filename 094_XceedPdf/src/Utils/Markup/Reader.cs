/*
 * Pulls markup from a TextReader one Element at a time. Each Next call returns a start tag, end
 * tag, comment, declaration, processing instruction, a text run with entities decoded, or a single
 * whitespace character. All input goes through ReadChar, which remembers the last 25 characters so
 * the lookahead steps can back up with UnreadChar. Next returns null at end of input, and also
 * when a tag is cut off or cannot be parsed.
 */
using System;

using Xceed.Pdf.Utils.Collections;
using Xceed.Pdf.Utils.Text;

namespace Xceed.Pdf.Utils.Markup
{
  internal class Reader
  {
    private System.IO.TextReader _reader = null;
    private ScannerCollection    _escapes = null;

    /// <summary>
    /// Lookback of recent characters; _bufferPos equals the list size when ReadChar must read from
    /// _reader.
    /// </summary>
    IntList _buffer = null;
    int _bufferCapacity = 0;
    int _bufferPos = 0;


    internal Reader( System.IO.TextReader reader )
    {
      _reader = reader;

      _escapes = new ScannerCollection();
      // Entity names are matched after lowercasing, so "&AMP;" also decodes to '&'.
      _escapes.Add( new NameScanner( "amp;", '&' ) );
      _escapes.Add( new NameScanner( "gt;", '>' ) );
      _escapes.Add( new NameScanner( "lt;", '<' ) );
      _escapes.Add( new NameScanner( "nbsp;", ' ' ) );
      _escapes.Add( new NameScanner( "quot;", '"' ) );
      _escapes.Add( new NameScanner( "apos;", '\'' ) );
      _escapes.Add( new NameScanner( "cent;", '\u00A2' ) );
      _escapes.Add( new NameScanner( "pound;", '\u00A3' ) );
      _escapes.Add( new NameScanner( "curren;", '\u00A4' ) );
      _escapes.Add( new NameScanner( "yen;", '\u00A5' ) );
      _escapes.Add( new NameScanner( "copy;", '\u00A9' ) );
      _escapes.Add( new NameScanner( "acute;", '\u00B4' ) );
      _escapes.Add( new NameScanner( "middot;", '\u00B7' ) );
      // In ReadEscape the scanners all run on the same characters, and the first one in list order
      // found accepting wins.
      _escapes.Add( new NumberScanner() );

      _buffer = new IntList();
      _bufferCapacity = 25;
      _bufferPos = 0;
    }


    internal ScannerCollection Escapes
    {
      get
      {
        return _escapes;
      }
    }


    internal Element Next()
    {
      int read = ReadChar();
      if( read == -1 )
        return null;

      if( (char)read == '<' )
      {
        // Whitespace after '<' is skipped, so '< /p>' still reads as an end tag.
        SkipWhiteSpaces();

        read = ReadChar();
        if( read == -1 )
          return null;

        switch( (char)read )
        {
          case '/':
            return ReadEndTag();

          case '!':
            return ReadExclam();

          case '?':
            return ReadInstruction();

          default:
            UnreadChar();
            return ReadStartTag();
        }
      }
      else
      {
        UnreadChar();
        return ReadContent();
      }
    }


    private int ReadChar()
    {
      int read = -1;

      if( _bufferPos < _buffer.Size )
      {
        read = _buffer[_bufferPos];
        _bufferPos++;
      }
      else
      {
        read = _reader.Read();

        // End of input (-1) is not stored, which is why callers such as SkipWhiteSpaces and
        // ReadContent skip UnreadChar after getting -1.
        if( read != -1 )
        {
          if( _bufferPos < _bufferCapacity )
          {
            _buffer.Add( read );
            _bufferPos++;
          }
          else
          {
            _buffer.Remove( 0 );
            _buffer.Add( read );
          }
        }
      }

      return read;
    }


    private void UnreadChar()
    {
      _bufferPos--;

      if( _bufferPos < 0 )
        _bufferPos = 0;
    }


    private bool IsWhiteSpace( int ch )
    {
      if( ch == ' ' ||
           ch == '\t' ||
           ch == '\r' ||
           ch == '\n' )
        return true;

      return false;
    }


    private bool IsNameChar( int ch )
    {
      if( ( ch >= 'a' && ch <= 'z' ) ||
           ( ch >= 'A' && ch <= 'Z' ) ||
           ( ch >= '0' && ch <= '9' ) ||
           ch == '_' || ch == '-' || ch == '.' )
        return true;

      return false;
    }


    private void SkipWhiteSpaces()
    {
      int read = ReadChar();

      while( IsWhiteSpace( read ) )
      {
        read = ReadChar();
      }

      // Only a real character is pushed back, leaving the first non-whitespace character as the
      // next one read.
      if( read != -1 )
        UnreadChar();
    }


    private char ReadEscape()
    {
      int i = 0;
      int size = _escapes.Size;

      while( i < size )
      {
        _escapes[i].Reset();
        i++;
      }

      int count = 0;

      bool activeScanner = true;
      while( activeScanner )
      {
        int read = ReadChar();

        if( read == -1 )
          break;

        activeScanner = false;
        count++;

        i = 0;
        size = _escapes.Size;
        // Each new character goes to every scanner in turn. A scanner that accepts returns its
        // char at once, leaving the entity's characters consumed. The outer loop continues only
        // while some scanner is still active.
        while( i < size )
        {
          Scanner scanner = _escapes[i];

          scanner.Process( Char.ToLower( (char)( read ) ) );

          if( scanner.Accepted )
            return scanner.Char;
          else if( scanner.Active )
            activeScanner = true;

          i++;
        }
      }

      // No scanner matched, so every character read here is pushed back and '&' is returned as
      // literal text; '&x' therefore stays '&x' in the content.
      while( count > 0 )
      {
        UnreadChar();
        count--;
      }

      return '&';
    }


    private string ReadName()
    {
      int read = ReadChar();
      if( read == -1 )
        return null;

      StringBuffer name = new StringBuffer();

      // A name ends at the first character that is not a letter, digit, '_', '-' or '.', and that
      // character is pushed back. Reaching end of input inside the name returns null rather than a
      // partial name.
      while( IsNameChar( read ) )
      {
        name.Add( (char)read );
        read = ReadChar();
        if( read == -1 )
          return null;
      }

      UnreadChar();

      if( name.Size > 0 )
        return name.ToString();
      else
        return null;
    }


    private string ReadValue()
    {
      int read = ReadChar();
      if( read == -1 )
        return null;

      StringBuffer value = new StringBuffer();

      // Unquoted values run up to whitespace or '>', which is left unread for the tag loop.
      while( !IsWhiteSpace( read ) && (char)read != '>' )
      {
        value.Add( (char)read );
        read = ReadChar();
        if( read == -1 )
          return null;
      }

      UnreadChar();

      if( value.Size > 0 )
        return value.ToString();
      else
        return null;
    }


    private string ReadValue( int quote )
    {
      int read = ReadChar();
      if( read == -1 )
        return null;

      StringBuffer value = new StringBuffer( 15 );

      // The closing quote is consumed but not kept, and each whitespace character becomes a space.
      // An empty quoted value gives an empty string, not null, so the attribute is still created.
      // Entities are not decoded here.
      while( read != quote )
      {
        if( IsWhiteSpace( read ) )
        {
          read = ' ';
        }

        value.Add( (char)read );
        read = ReadChar();
        if( read == -1 )
          return null;
      }

      return value.ToString();
    }


    private Attribute ReadAttribute()
    {
      string name = ReadName();
      if( name == null )
        return null;

      SkipWhiteSpaces();

      int read = ReadChar();
      if( read == -1 )
        return null;

      Attribute attribute = null;

      // With '=' the attribute needs a value. Without it, the character is pushed back and a
      // valueless attribute such as 'checked' is returned.
      if( (char)read == '=' )
      {
        SkipWhiteSpaces();

        read = ReadChar();
        if( read == -1 )
          return null;

        string value = null;

        switch( (char)read )
        {
          case '"':
          case '\'':
            value = ReadValue( read );
            break;

          default:
            // An '=' directly followed by '>' has no value, so the attribute is rejected, and with
            // it the whole tag.
            if( (char)read == '>' )
              return null;

            UnreadChar();

            value = ReadValue();
            break;
        }

        if( value != null )
          attribute = new Attribute( name, value );
      }
      else
      {
        UnreadChar();

        attribute = new Attribute( name );
      }

      return attribute;
    }


    private Element ReadStartTag()
    {
      SkipWhiteSpaces();

      string name = ReadName();
      if( name == null )
        return null;

      StartTag tag = new StartTag( name );

      while( true )
      {
        SkipWhiteSpaces();

        int read = ReadChar();
        if( read == -1 )
          return null;

        // A '/' anywhere between attributes marks the tag as self-closing, as in '<br/>'.
        if( (char)read == '/' )
        {
          tag.Closed = true;
          continue;
        }
        else if( (char)read == '>' )
        {
          // The attribute hash is refreshed once, after all attributes are added.
          tag.Attributes.UpdateHash();
          return tag;
        }

        UnreadChar();

        Attribute attribute = ReadAttribute();
        // A failed attribute discards the whole tag.
        if( attribute == null )
          break;

        tag.Attributes.Add( attribute );
      }

      return null;
    }


    private Element ReadEndTag()
    {
      SkipWhiteSpaces();

      string name = ReadName();
      if( name == null )
        return null;

      SkipWhiteSpaces();

      int read = ReadChar();
      // Anything other than '>' after the name, such as an attribute, makes the end tag invalid.
      if( (char)read != '>' )
        return null;

      return new EndTag( name );
    }


    private Element ReadContent()
    {
      int read = ReadChar();
      if( read == -1 )
        return null;

      // A lone whitespace character becomes its own element, so 'a&lt;b c' reads as Content 'a<b',
      // then WhiteSpace ' ', then Content 'c'.
      if( IsWhiteSpace( read ) )
      {
        return new WhiteSpace( (char)read );
      }
      else
      {
        StringBuffer content = new StringBuffer( 15 );

        while( !IsWhiteSpace( read ) && (char)read != '<' )
        {
          if( (char)read == '&' )
          {
            content.Add( ReadEscape() );
          }
          else
          {
            content.Add( (char)read );
          }

          read = ReadChar();
          if( read == -1 )
            break;
        }

        if( read != -1 )
          UnreadChar();

        return new Content( content.ToString() );
      }
    }


    private Element ReadExclam()
    {
      int read = ReadChar();
      if( read == -1 )
        return null;

      if( (char)read == '-' )
      {
        UnreadChar();
        return ReadComment();
      }
      else
      {
        UnreadChar();
        return ReadDeclaration();
      }
    }


    private Element ReadComment()
    {
      int read = ReadChar();
      if( read == -1 )
        return null;

      StringBuffer content = new StringBuffer();

      // Text is collected up to '-->'. Because ReadExclam pushed back the first dash, the opening
      // dashes are part of the text: '<!-- x -->' gives '-- x '.
      while( true )
      {
        if( (char)read == '-' )
        {
          int next = ReadChar();
          if( next == -1 )
            return null;

          if( (char)next == '-' )
          {
            next = ReadChar();
            if( next == -1 )
              return null;

            if( (char)next == '>' )
              break;
            else
              UnreadChar();
          }

          // Not the terminator: the extra characters are pushed back so scanning resumes right
          // after the current '-', which is stored as text.
          UnreadChar();
        }

        content.Add( (char)read );
        read = ReadChar();
        if( read == -1 )
          return null;
      }

      return new Comment( content.ToString() );
    }


    private Element ReadDeclaration()
    {
      int read = ReadChar();
      if( read == -1 )
        return null;

      StringBuffer content = new StringBuffer();

      // Declaration text is everything up to the first '>', so '<!DOCTYPE html>' gives 'DOCTYPE
      // html'.
      while( (char)read != '>' )
      {
        content.Add( (char)read );
        read = ReadChar();
        if( read == -1 )
          return null;
      }

      return new Declaration( content.ToString() );
    }


    private Element ReadInstruction()
    {
      int read = ReadChar();
      if( read == -1 )
        return null;

      StringBuffer content = new StringBuffer();

      while( (char)read != '>' )
      {
        // Any '>' stops the loop, and '?>' stops it without keeping the '?'. A '?' followed by
        // anything else is kept as text.
        if( (char)read == '?' )
        {
          int next = ReadChar();
          if( next == -1 )
            return null;

          if( (char)next == '>' )
            break;

          UnreadChar();
        }

        content.Add( (char)read );
        read = ReadChar();
        if( read == -1 )
          return null;
      }

      return new Instruction( content.ToString() );
    }
  }
}
