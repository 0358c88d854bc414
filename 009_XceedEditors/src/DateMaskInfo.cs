/*
 * Turns a date edit format into a digit mask for a masked text box, plus a normalized format that
 * can parse what the mask accepts, the order of day, month and year, and the year width. The
 * constructor runs CreateDateMaskInfo, which walks the format token by token, and then
 * FindDateOrderStyle reads the normalized result; GetShortDateFormatSpecifier supplies the
 * culture's short pattern when no usable specifier is given.
 */
namespace Xceed.Editors
{
  using System.Globalization;

  using Xceed.Utils.Dates;

  internal struct DateMaskInfo
  {
    /// <summary>
    /// Rewrites the culture's short pattern so its separator becomes the '/' placeholder that
    /// CreateDateMaskInfo maps back to the separator; with separator "." the pattern "dd.MM.yyyy"
    /// gives "dd/MM/yyyy".
    /// </summary>
    public static string GetShortDateFormatSpecifier( DateTimeFormatInfo formatProvider )
    {
      string dateSeparator = formatProvider.DateSeparator;
      string shortDatePattern = formatProvider.ShortDatePattern;

      if( dateSeparator == "/" )
        return shortDatePattern;

      return shortDatePattern.Replace( dateSeparator, "/" );
    }

    /// <summary>
    /// Decides from the first two distinct components met, and a third is never checked:
    /// "MM/dd/yyyy" sets foundMonth and returns MonthDayYear at the first 'd', while "dd/MM"
    /// returns DayMonthYear with no year at all.
    /// </summary>
    public static DateOrderStyles FindDateOrderStyle( string completeFormatSpecifier )
    {
      bool foundMonth = false;
      bool foundDay = false;
      bool foundYear = false;

      int length = completeFormatSpecifier.Length;

      for( int i = 0; i < length; i++ )
      {
        char c = completeFormatSpecifier[ i ];

        switch( c )
        {
          case 'd' :
            {
              if( !foundYear )
              {
                if( !foundMonth )
                  foundDay = true;
                else
                  return DateOrderStyles.MonthDayYear;
              }
              else if( !foundMonth )
              {
                return DateOrderStyles.YearDayMonth;
              }

              break;
            }

          case 'M' :
            {
              if( !foundYear )
              {
                if( !foundDay )
                  foundMonth = true;
                else
                  return DateOrderStyles.DayMonthYear;
              }
              else if( !foundDay )
              {
                return DateOrderStyles.YearMonthDay;
              }

              break;
            }

          case 'y' :
            {
              if( !foundMonth )
              {
                if( !foundDay )
                  foundYear = true;
                else
                  return DateOrderStyles.DayYearMonth;
              }
              else if( !foundDay )
              {
                return DateOrderStyles.MonthYearDay;
              }

              break;
            }
        }
      }

      // Reached when fewer than two distinct components appear, as in "yyyy".
      return DateOrderStyles.Undetermined;
    }

    public DateMaskInfo( DateTimeFormatInfo editFormatProvider, string editFormatSpecifier )
    {
      try
      {
        // Every field is assigned before the instance method is called, because a struct's fields
        // must be definitely assigned before this is used.
        m_mask = string.Empty;
        m_completeFormatSpecifier = string.Empty;
        m_dateOrderStyle = DateOrderStyles.Undetermined;
        m_yearDigits = -1;

        this.CreateDateMaskInfo( editFormatProvider, editFormatSpecifier, out m_mask, out m_completeFormatSpecifier, out m_dateOrderStyle, out m_yearDigits );
      }
      catch( System.Exception exception )
      {
        // Any failure, including the argument checks, reaches callers as an
        // InvalidOperationException that wraps the original.
        throw new System.InvalidOperationException( "A valid mask could not be created.", exception );
      }
    }

    public string Mask
    {
      get
      {
        return m_mask;
      }
    }

    public string CompleteFormatSpecifier
    {
      get
      {
        return m_completeFormatSpecifier;
      }
    }

    public DateOrderStyles DateOrderStyle
    {
      get
      {
        return m_dateOrderStyle;
      }
    }

    public int YearDigits
    {
      get
      {
        return m_yearDigits;
      }
    }

    private void CreateDateMaskInfo( System.Globalization.DateTimeFormatInfo editFormatProvider, string editFormatSpecifier, out string mask, out string completeFormatSpecifier, out DateOrderStyles dateOrderStyle, out int yearDigits )
    {
      if( editFormatProvider == null )
        throw new System.ArgumentNullException( "editFormatProvider" );

      if( editFormatSpecifier == null )
        throw new System.ArgumentNullException( "editFormatSpecifier" );

      // An empty specifier, or the single letter "d", falls back to the culture's short pattern;
      // "D" is refused, and any other single letter is read as a custom format.
      if( editFormatSpecifier == string.Empty )
        editFormatSpecifier = DateMaskInfo.GetShortDateFormatSpecifier( editFormatProvider );

      if( editFormatSpecifier.Length == 1 )
      {
        if( editFormatSpecifier[ 0 ] == 'D' )
          throw new System.ArgumentException( "The edit format specifier does not support the long date format.", "editFormatSpecifier" );

        if( editFormatSpecifier[ 0 ] == 'd' )
          editFormatSpecifier = DateMaskInfo.GetShortDateFormatSpecifier( editFormatProvider );
      }

      string dateSeparator = editFormatProvider.DateSeparator;

      mask = string.Empty;
      completeFormatSpecifier = string.Empty;
      yearDigits = -1;
      dateOrderStyle = DateOrderStyles.Undetermined;

      // Each character must be a date letter, '/', a backslash, a quote or a control character;
      // anything else, such as '-' or a space, throws, so literal text has to be quoted or
      // escaped.
      int length = editFormatSpecifier.Length;

      for( int i = 0; i < length; i++ )
      {
        char c = editFormatSpecifier[ i ];

        // The escaped character is copied literally to both outputs and skipped; a trailing
        // backslash throws.
        if( c == '\\' )
        {
          int j = i + 1;

          if( j == length )
            throw new System.ArgumentException( "Cannot find a matching escape character for the character '\\'." );

          char e = editFormatSpecifier[ j ];

          completeFormatSpecifier += @"\" + e.ToString();
          mask += @"\" + e.ToString();
          i = j;
        }
        else if( char.IsControl( c ) )
        {
          completeFormatSpecifier += c.ToString();
          mask += @"\" + c.ToString();
        }
        else if( c == '\'' )
        {
          // Each quoted character is escaped one by one in the mask, while the format keeps the
          // quoted run; i ends on the closing quote so the loop's increment steps past it.
          int quotedIndex = i + 1;

          if( quotedIndex == length )
            throw new System.ArgumentException( "Cannot find a matching quote character for the character '." );

          completeFormatSpecifier += "'";

          char quotedChar = editFormatSpecifier[ quotedIndex ];

          while( quotedChar != '\'' )
          {
            mask += @"\" + quotedChar.ToString();
            completeFormatSpecifier += quotedChar.ToString();

            quotedIndex++;

            if( quotedIndex == length )
              throw new System.ArgumentException( "Cannot find a matching quote character for the character '." );

            quotedChar = editFormatSpecifier[ quotedIndex ];
          }

          completeFormatSpecifier += "'";

          i = quotedIndex;
        }
        else
        {
          // A run of any length, such as "M" or "MMMM", becomes the two-digit "MM", so month names
          // are never produced.
          if( c == 'M' )
          {
            mask += "99";
            completeFormatSpecifier += "MM";

            i++;

            for( ; i < length; i++ )
            {
              if( editFormatSpecifier[ i ] != 'M' )
                break;
            }

            // After the scan, i sits on the first character past the run; stepping back lets the
            // loop's increment land on it, and at the end of the string the loop simply ends.
            if( i < length )
              i--;
          }
          else if( c == 'd' )
          {
            mask += "99";
            completeFormatSpecifier += "dd";

            i++;

            for( ; i < length; i++ )
            {
              if( editFormatSpecifier[ i ] != 'd' )
                break;
            }

            if( i < length )
              i--;
          }
          else if( c == 'y' )
          {
            int numDigits = 1;

            i++;

            // Get the total number of 'y'
            for( ; i < length; i++ )
            {
              if( editFormatSpecifier[ i ] != 'y' )
                break;

              numDigits++;
            }

            if( i < length )
              i--;

            // One or two 'y' give a two-digit year and three or more give four, so "yyy" becomes
            // "yyyy".
            if( numDigits <= 2 )
            {
              mask += "99";
              completeFormatSpecifier += "yy";
              yearDigits = 2;
            }
            else
            {
              mask += "9999";
              completeFormatSpecifier += "yyyy";
              yearDigits = 4;
            }
          }
          else if( c == '/' )
          {
            completeFormatSpecifier += "/";
            // The format keeps the '/' placeholder while the mask gets the culture's separator as
            // a literal.
            mask += @"\" + dateSeparator;
          }
          else
          {
            throw new System.ArgumentException( c.ToString() + " is not a valid format specifier." );
          }
        }
      }

      // The order is read from the normalized format built above, so "d/M/yy" yields DayMonthYear.
      dateOrderStyle = DateMaskInfo.FindDateOrderStyle( m_completeFormatSpecifier );
    }

    string m_mask;
    string m_completeFormatSpecifier;
    DateOrderStyles m_dateOrderStyle;
    int m_yearDigits;
  }
}
