using System;
using System.Text;

namespace Xceed.Utils.Strings
{
  /// <summary>
  /// The mask engine behind the editors' masked text: it maps a raw text (the characters typed) to
  /// the edit text (the raw characters laid out in the mask, with its literals and prompt
  /// characters) and back. A mask is a string of input positions (the MaskChars) and literals;
  /// "\x" makes x a literal. A leading '>' or '&lt;' is a case flag (upper / lower) and takes no
  /// position. Without a mask the raw text and the edit text are the same.
  /// </summary>
  internal class TextMasking
  {
    public enum ValidationStatus
    {
      Valid,
      TextTooLong,
      InvalidCharacter
    }

    public TextMasking( int maxTextLength )
    {
      m_maxTextLength = maxTextLength;
      this.Mask = string.Empty;
    }

    public TextMasking( TextMasking template )
    {
      m_maxTextLength = template.m_maxTextLength;
      m_promptChar = template.m_promptChar;
      this.Mask = template.m_mask;
    }

    #region Properties

    public string Mask
    {
      get
      {
        return m_mask;
      }
      set
      {
        if( value == null )
          throw new ArgumentNullException( "Mask" );

        m_mask = value;
        m_items = null;
      }
    }

    public char PromptChar
    {
      get
      {
        return m_promptChar;
      }
      set
      {
        m_promptChar = value;
      }
    }

    public int MaxTextLength
    {
      get
      {
        return m_maxTextLength;
      }
      set
      {
        m_maxTextLength = value;
      }
    }

    /// <summary>
    /// The mask characters of the input positions, in order; null when there is no mask.
    /// </summary>
    public string RawTextMask
    {
      get
      {
        this.EnsureParsed();

        if( m_items.Length == 0 )
          return null;

        StringBuilder rawTextMask = new StringBuilder();

        foreach( MaskItem item in m_items )
        {
          if( !item.IsLiteral )
            rawTextMask.Append( item.Char );
        }

        return rawTextMask.ToString();
      }
    }

    protected virtual char[] MaskChars
    {
      get
      {
        return new char[] { '#', '9', 'A', 'a', '@', '&' };
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// '9' digit; '#' digit or space; 'A' letter or digit; 'a' the same or space; '@' letter;
    /// '&amp;' printable character.
    /// </summary>
    public virtual bool ValidateChar( char maskChar, char inputChar )
    {
      switch( maskChar )
      {
        case '9':
          return Char.IsDigit( inputChar );
        case '#':
          return Char.IsDigit( inputChar ) || Char.IsWhiteSpace( inputChar );
        case 'A':
          return Char.IsLetterOrDigit( inputChar );
        case 'a':
          return Char.IsLetterOrDigit( inputChar ) || Char.IsWhiteSpace( inputChar );
        case '@':
          return Char.IsLetter( inputChar );
        case '&':
          return !Char.IsControl( inputChar );
      }

      return false;
    }

    /// <summary>
    /// Checks the raw text against the mask: its length (no more characters than input positions,
    /// or than MaxTextLength without a mask) and each character against its mask character.
    /// </summary>
    public ValidationStatus ValidateRawText( string rawText, bool validateLength, bool validateCharacters )
    {
      this.EnsureParsed();

      if( m_items.Length == 0 )
      {
        if( validateLength && ( m_maxTextLength > 0 ) && ( rawText.Length > m_maxTextLength ) )
          return ValidationStatus.TextTooLong;

        return ValidationStatus.Valid;
      }

      string rawTextMask = this.RawTextMask;

      if( validateLength && ( rawText.Length > rawTextMask.Length ) )
        return ValidationStatus.TextTooLong;

      if( validateCharacters )
      {
        int count = Math.Min( rawText.Length, rawTextMask.Length );

        for( int i = 0; i < count; i++ )
        {
          if( !this.ValidateChar( rawTextMask[ i ], rawText[ i ] ) )
            return ValidationStatus.InvalidCharacter;
        }
      }

      return ValidationStatus.Valid;
    }

    /// <summary>
    /// Lays the raw text out in the mask; input positions past the raw text show the prompt char.
    /// </summary>
    public string Format( string rawText )
    {
      this.EnsureParsed();

      if( m_items.Length == 0 )
        return rawText;

      StringBuilder text = new StringBuilder();
      int rawIndex = 0;

      foreach( MaskItem item in m_items )
      {
        if( item.IsLiteral )
        {
          text.Append( item.Char );
        }
        else if( rawIndex < rawText.Length )
        {
          text.Append( rawText[ rawIndex ] );
          rawIndex++;
        }
        else
        {
          text.Append( m_promptChar );
        }
      }

      return text.ToString();
    }

    /// <summary>
    /// Takes the characters at the input positions of the edit text back out; trailing prompt
    /// characters are no text.
    /// </summary>
    public string Parse( string editText )
    {
      this.EnsureParsed();

      if( m_items.Length == 0 )
        return editText;

      StringBuilder rawText = new StringBuilder();
      int count = Math.Min( editText.Length, m_items.Length );

      for( int i = 0; i < count; i++ )
      {
        if( !m_items[ i ].IsLiteral )
          rawText.Append( editText[ i ] );
      }

      return rawText.ToString().TrimEnd( m_promptChar );
    }

    /// <summary>
    /// Inserts input into the raw text at rawTextPosition. textPosition is where the insertion
    /// starts in the edit text: an input character equal to the mask literal it meets there is
    /// skipped (typing or pasting "(555) 123" into "(999) 999-9999" gives the raw "555123").
    /// </summary>
    public string SmartRawTextInsert( string rawText, int rawTextPosition, int textPosition, string input )
    {
      this.EnsureParsed();

      if( rawTextPosition > rawText.Length )
        rawTextPosition = rawText.Length;

      if( m_items.Length == 0 )
        return rawText.Insert( rawTextPosition, input );

      StringBuilder inserted = new StringBuilder();
      int textIndex = textPosition;

      foreach( char inputChar in input )
      {
        if( ( textIndex < m_items.Length ) && m_items[ textIndex ].IsLiteral && ( m_items[ textIndex ].Char == inputChar ) )
        {
          textIndex++;
          continue;
        }

        while( ( textIndex < m_items.Length ) && m_items[ textIndex ].IsLiteral )
          textIndex++;

        inserted.Append( this.ApplyCase( inputChar ) );
        textIndex++;
      }

      return rawText.Insert( rawTextPosition, inserted.ToString() );
    }

    public void ConvertRawTextPositionToTextPosition( int rawTextStart, int rawTextLength, out int textStart, out int textLength )
    {
      this.EnsureParsed();

      if( m_items.Length == 0 )
      {
        textStart = rawTextStart;
        textLength = rawTextLength;
        return;
      }

      textStart = this.GetTextIndexOfInput( rawTextStart );

      if( rawTextLength <= 0 )
      {
        textLength = 0;
        return;
      }

      int lastInput = this.GetTextIndexOfInput( rawTextStart + rawTextLength - 1 );
      textLength = Math.Min( lastInput + 1, m_items.Length ) - textStart;

      if( textLength < 0 )
        textLength = 0;
    }

    public void ConvertTextPositionToRawTextPosition( int textStart, int textLength, out int rawTextStart, out int rawTextLength )
    {
      this.EnsureParsed();

      if( m_items.Length == 0 )
      {
        rawTextStart = textStart;
        rawTextLength = textLength;
        return;
      }

      rawTextStart = 0;
      rawTextLength = 0;

      for( int i = 0; i < m_items.Length; i++ )
      {
        if( m_items[ i ].IsLiteral )
          continue;

        if( i < textStart )
          rawTextStart++;
        else if( i < textStart + textLength )
          rawTextLength++;
      }
    }

    #endregion

    #region Private

    private struct MaskItem
    {
      public MaskItem( char c, bool isLiteral )
      {
        this.Char = c;
        this.IsLiteral = isLiteral;
      }

      public char Char;
      public bool IsLiteral;
    }

    private int GetTextIndexOfInput( int inputIndex )
    {
      int found = 0;

      for( int i = 0; i < m_items.Length; i++ )
      {
        if( m_items[ i ].IsLiteral )
          continue;

        if( found == inputIndex )
          return i;

        found++;
      }

      // Past the last input position: the end of the edit text.
      return m_items.Length;
    }

    private char ApplyCase( char c )
    {
      if( m_case == '>' )
        return Char.ToUpper( c );

      if( m_case == '<' )
        return Char.ToLower( c );

      return c;
    }

    private void EnsureParsed()
    {
      if( m_items != null )
        return;

      char[] maskChars = this.MaskChars;
      string mask = m_mask;
      m_case = '\0';

      if( ( mask.Length > 0 ) && ( ( mask[ 0 ] == '>' ) || ( mask[ 0 ] == '<' ) ) )
      {
        m_case = mask[ 0 ];
        mask = mask.Substring( 1 );
      }

      System.Collections.ArrayList items = new System.Collections.ArrayList();

      for( int i = 0; i < mask.Length; i++ )
      {
        char c = mask[ i ];

        if( ( c == '\\' ) && ( i + 1 < mask.Length ) )
        {
          i++;
          items.Add( new MaskItem( mask[ i ], true ) );
        }
        else
        {
          items.Add( new MaskItem( c, Array.IndexOf( maskChars, c ) == -1 ) );
        }
      }

      m_items = ( MaskItem[] )items.ToArray( typeof( MaskItem ) );
    }

    private string m_mask = string.Empty;
    private char m_promptChar = '_';
    private int m_maxTextLength;
    private MaskItem[] m_items;
    private char m_case;

    #endregion
  }
}
