/*
 * Edits DateTime values in a masked text box. The current DateTimeMaskMode, or
 * CustomFormatSpecifier in Custom mode, yields a date/time pattern. GetFormatSpecifierMaskPair
 * turns that pattern into a fixed-width format string and a matching edit mask.
 * RefreshMaskFromFormatSpecifier forces that mask onto the base class, and
 * RefreshConversionHelpers stores the format in FormatSpecifier for display and parsing. Both
 * write m_missingPartsFlags, which records the date parts the format lacks. When edited text is
 * parsed, MergeDateTime fills those missing parts from the last valid Value. Property-change
 * callbacks do nothing until the control is initialized, so OnInitialized builds the first mask.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Automation;
using System.Reflection;
using System.Collections.Specialized;
using System.Globalization;
using Xceed.Utils.Exceptions;

namespace Xceed.Wpf.Controls
{
  public class DateTimeTextBox : MaskedTextBox
  {
    // Constructors

    static DateTimeTextBox()
    {
      // Defaults to ShortDate; a later change rebuilds only the mask and the missing-part flags.
      DateTimeMaskModeProperty =
        DependencyProperty.Register
        (
          "DateTimeMaskMode",
          typeof( DateTimeMaskMode ),
          typeof( DateTimeTextBox ),
          new UIPropertyMetadata( DateTimeMaskMode.ShortDate, OnDateTimeMaskModeChanged )
        );

      // The coerce callback validates a non-null string at assignment, so an unsupported custom
      // format throws from the setter before any mask is rebuilt.
      CustomFormatSpecifierProperty =
        DependencyProperty.Register
        (
          "CustomFormatSpecifier",
          typeof( String ),
          typeof( DateTimeTextBox ),
          new UIPropertyMetadata( null, OnCustomFormatSpecifierChanged, CoerceCustomFormatSpecifier )
        );

      // CoerceMask rejects every set made while IsForcingMask is false, so the mask can only come
      // from the format pattern and not from outside.
      MaskProperty.OverrideMetadata( typeof( DateTimeTextBox ), new UIPropertyMetadata( "09/09/9900", null, CoerceMask ) );
      // Pins the value type to DateTime; CoerceValueDataType throws for null or any other type.
      ValueDataTypeProperty.OverrideMetadata( typeof( DateTimeTextBox ), new UIPropertyMetadata( typeof( DateTime ), null, CoerceValueDataType ) );
      AutomationProperties.AutomationIdProperty.OverrideMetadata( typeof( DateTimeTextBox ), new UIPropertyMetadata( "DateTimeTextBox" ) );
      AutomationProperties.NameProperty.OverrideMetadata( typeof( DateTimeTextBox ), new UIPropertyMetadata( "DateTimeTextBox" ) );
    }

    public DateTimeTextBox()
    {

    }

    // Mask

    private static object CoerceMask( DependencyObject sender, object value )
    {
      // A sender that is not a DateTimeTextBox passes the value through unchanged.
      DateTimeTextBox tb = sender as DateTimeTextBox;

      if( ( tb != null ) && ( !tb.IsForcingMask ) )
      {
        throw new InvalidOperationException( "An attempt was made to set the Mask property of a DateTimeTextBox. " +
          "The DateMaskMode property should be used to specify a mask." );
      }

      return value;
    }

    private static object CoerceValueDataType( DependencyObject sender, object value )
    {
      Type type = value as Type;
      // Both null and any type other than DateTime fall through to the throw.
      if( ( type != null ) && ( type == typeof( DateTime ) ) )
        return value;

      throw new ArgumentException( "The ValueDataType property of a DateTimeTextBox cannot be set.", "ValueDataType" );
    }

    // DateTimeMaskMode Property

    public static readonly DependencyProperty DateTimeMaskModeProperty;

    public DateTimeMaskMode DateTimeMaskMode
    {
      get
      {
        return( DateTimeMaskMode )base.GetValue( DateTimeMaskModeProperty );
      }
      set
      {
        base.SetValue( DateTimeMaskModeProperty, value );
      }
    }

    private static void OnDateTimeMaskModeChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      var dateTimeTextBox = sender as DateTimeTextBox;

      // Before initialization OnInitialized builds the mask, so skipping here loses nothing.
      if (dateTimeTextBox == null || !dateTimeTextBox.IsInitialized)
        return;

      dateTimeTextBox.RefreshMaskFromFormatSpecifier();
    }

    // CustomFormatSpecifier Property

    public static readonly DependencyProperty CustomFormatSpecifierProperty;

    public string CustomFormatSpecifier
    {
      get
      {
        return (string)base.GetValue(CustomFormatSpecifierProperty);
      }
      set
      {
        base.SetValue(CustomFormatSpecifierProperty, value);
      }
    }

    private static void OnCustomFormatSpecifierChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
    {
      DateTimeTextBox dateTimeTextBox = sender as DateTimeTextBox;

      if (dateTimeTextBox == null || !dateTimeTextBox.IsInitialized)
        return;

      // The order matters: the mask is rebuilt first, then FormatSpecifier is recomputed, then the
      // text is re-rendered with it, and finally the value is re-parsed from that text.
      dateTimeTextBox.RefreshMaskFromFormatSpecifier();
      dateTimeTextBox.RefreshConversionHelpers();
      dateTimeTextBox.RefreshCurrentText(true);
      dateTimeTextBox.RefreshValue();
    }

    private static object CoerceCustomFormatSpecifier(DependencyObject sender, object value)
    {
      string formatSpecifier = value as string;
      // A null string is not validated; GetActiveFormatSpecifier later treats it as empty.
      if( formatSpecifier != null )
      {
        // Passing Custom also makes a one-character string throw, which standard patterns are
        // spared.
        ValidateFormatSpecifier( formatSpecifier, DateTimeMaskMode.Custom );
      }

      return value;
    }

    // Helpers

    private bool MaskIsMissingYear
    {
      get
      {
        // The enum values are single-bit masks, so the BitVector32 indexer tests one bit; a set
        // bit means the active format has no such part.
        return m_missingPartsFlags[ ( int )DateTimeTextBoxMissingPartsFlags.Year ];
      }
    }

    private bool MaskIsMissingMonth
    {
      get
      {
        return m_missingPartsFlags[ ( int )DateTimeTextBoxMissingPartsFlags.Month ];
      }
    }

    private bool MaskIsMissingDay
    {
      get
      {
        return m_missingPartsFlags[ ( int )DateTimeTextBoxMissingPartsFlags.Day ];
      }
    }

    private bool MaskIsMissingHours
    {
      get
      {
        return m_missingPartsFlags[ ( int )DateTimeTextBoxMissingPartsFlags.Hours ];
      }
    }

    private bool MaskIsMissingMinutes
    {
      get
      {
        return m_missingPartsFlags[ ( int )DateTimeTextBoxMissingPartsFlags.Minutes ];
      }
    }

    private bool MaskIsMissingSeconds
    {
      get
      {
        return m_missingPartsFlags[ ( int )DateTimeTextBoxMissingPartsFlags.Seconds ];
      }
    }

    private bool MaskIsMissingMilliseconds
    {
      get
      {
        // No format character sets this part, so the bit stays set and MergeDateTime always takes
        // milliseconds from the last valid value.
        return m_missingPartsFlags[ ( int )DateTimeTextBoxMissingPartsFlags.Milliseconds ];
      }
    }

    /// <summary>
    /// Returns the normalized format string for a standard mode under the given provider; the
    /// missing-part flags are computed and discarded.
    /// </summary>
    public static string GetFullFormatSpecifier( DateTimeMaskMode maskMode, IFormatProvider format )
    {
      if( maskMode == DateTimeMaskMode.Custom )
        throw new NotSupportedException( "DateTimeMaskMode.Custom is not a supported value." );

      DateTimeFormatInfo dateTimeFormatInfo = DateTimeFormatInfo.GetInstance( format );

      BitVector32 dummyBitVector;
      return GetFormatSpecifierMaskPair( CreateStandardFormatSpecifier( maskMode, dateTimeFormatInfo ), 
                                         dateTimeFormatInfo, out dummyBitVector ).FormatSpecifier;
    }

    // Overrides

    protected override void OnInitialized(EventArgs e)
    {
      // Runs before base.OnInitialized because the change callbacks ignore every property change
      // made before initialization.
      RefreshMaskFromFormatSpecifier();

      base.OnInitialized(e);
    }

    /// <summary>
    /// Parses edited text in up to two passes. The first is an exact parse with FormatSpecifier. If
    /// that fails in a combined date-and-time mode with no time digits typed, the text is cut to
    /// its date part and parsed leniently. A successful parse is merged with the last valid
    /// DateTime.
    /// </summary>
    protected override bool QueryValueFromTextCore(string text, out object value)
    { 
      value = null;

      // The current Value is captured before parsing so that parts missing from the mask keep
      // their previous values.
      if (Value is DateTime)
      {
        m_lastValidDateTime = (DateTime)Value;
      }

      DateTime resultValue;
      DateTimeFormatInfo dateTimeFormatInfo = DateTimeFormatInfo.GetInstance(GetActiveFormatProvider());
      string formatSpecifier = FormatSpecifier;

      if (DateTime.TryParseExact(text, formatSpecifier, dateTimeFormatInfo, DateTimeStyles.None, out resultValue))
      {
        value = m_lastValidDateTime.HasValue ? MergeDateTime(m_lastValidDateTime.Value, resultValue) : resultValue;
        return true;
      }

      DateTimeMaskMode dateTimeMaskMode = this.DateTimeMaskMode;
      // Only the combined modes join a date and a time with the single space that the cut below
      // relies on.
      if ((dateTimeMaskMode == DateTimeMaskMode.ShortDateAndShortTime) || (dateTimeMaskMode == DateTimeMaskMode.ShortDateAndLongTime))
      {
        MaskedTextProvider mtp = MaskedTextProvider;
        bool missingTimeParts = true;

        for (int i = 0; i < formatSpecifier.Length; i++)
        {
          char c = formatSpecifier[i];

          // Each 'h', 'm' or 's' index in the format is checked as a mask position; a filled
          // position means the user typed time digits, so the text is left whole.
          if ((c == 'm') || (c == 'h') || (c == 's'))
          {
            if (!mtp.IsAvailablePosition(i))
            {
              missingTimeParts = false;
              break;
            }
          }
        }

        if (missingTimeParts)
        {
          // Keeps the text up to and including the first space, dropping the empty time portion;
          // with no space, IndexOf returns -1 and the text becomes empty.
          text = text.Substring(0, text.IndexOf(' ') + 1);
        }
      }

      // A culture-aware parse that accepts shapes other than the exact pattern.
      if (DateTime.TryParse(text, dateTimeFormatInfo, DateTimeStyles.None, out resultValue))
      {
        value = m_lastValidDateTime.HasValue ? MergeDateTime(m_lastValidDateTime.Value, resultValue) : resultValue;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Completes the field around StartPosition, which runs from just after the previous literal to
    /// the next literal or the end of the mask. A four-position field is treated as a year: one or
    /// two typed digits expand through the calendar's ToFourDigitYear, so "7" becomes "07" and then
    /// a four-digit year. Any other field is left-padded with zeros, so "5_" becomes "05".
    /// Completion is cancelled when nothing useful was typed.
    /// </summary>
    protected override void OnAutoCompletingMask(AutoCompletingMaskEventArgs e)
    {
      StringBuilder sb = new StringBuilder();
      MaskedTextProvider mtp = e.MaskedTextProvider;
      int startPosition = e.StartPosition;
      // A backward search that finds no literal returns -1, which puts the field start at 0.
      e.AutoCompleteStartPosition = mtp.FindNonEditPositionFrom(startPosition, false) + 1;
      int endPosition = mtp.FindNonEditPositionFrom(startPosition, true);
      if (endPosition == -1)
      {
        endPosition = mtp.Length;
      }
      bool textAdded = false;

      // If this is the year part, manipulate it in a smart way... the other parts we just pad.
      if ((endPosition - e.AutoCompleteStartPosition) == 4)
      {
        for (int i = e.AutoCompleteStartPosition; i < endPosition; i++)
        {
          if (!mtp.IsAvailablePosition(i))
          {
            sb.Append(mtp[i]);
          }
        }

        // Pads a single typed year digit to two digits so it can be expanded like a two-digit
        // year.
        if (sb.Length == 1)
        {
          sb.Insert(0, '0');
        }

        // Three or four typed digits, or none, leave textAdded false, so the completion is
        // cancelled.
        if (sb.Length == 2)
        {
          int number = int.Parse(sb.ToString());
          Calendar calendar = DateTimeFormatInfo.GetInstance(GetActiveFormatProvider()).Calendar;
          sb = new StringBuilder(calendar.ToFourDigitYear(number).ToString());
          textAdded = true;
        }
      }
      else
      {
        for (int i = e.AutoCompleteStartPosition; i < endPosition; i++)
        {
          if (mtp.IsAvailablePosition(i))
          {
            // Empty slots become leading zeros while typed characters keep their order, so "_5"
            // and "5_" both give "05".
            sb.Insert(0, '0');
          }
          else
          {
            char c = mtp[i];
            // A field holding only zeros or empty slots leaves textAdded false, so nothing is
            // completed.
            if (c != '0')
            {
              textAdded = true;
            }

            sb.Append(c);
          }
        }
      }

      e.AutoCompleteText = sb.ToString();
      e.Cancel = !textAdded;

      base.OnAutoCompletingMask(e);
    }

    /// <summary>
    /// Separators, patterns and AM/PM widths come from the culture, so a provider change needs a
    /// new mask.
    /// </summary>
    internal override void OnFormatProviderChanged()
    {
      RefreshMaskFromFormatSpecifier();

      base.OnFormatProviderChanged();
    }

    /// <summary>
    /// Bits are set for date parts absent from the active format; both refresh methods write this
    /// through an out argument, and MergeDateTime reads it.
    /// </summary>
    private BitVector32 m_missingPartsFlags;
    /// <summary>
    /// Last DateTime held by Value when text was parsed; null until Value has first been a
    /// DateTime.
    /// </summary>
    private DateTime? m_lastValidDateTime;

    [Flags]
    private enum DateTimeTextBoxMissingPartsFlags
    {
      Year = 0x0001,
      Month = 0x0002,
      Day = 0x0004,
      Hours = 0x0008,
      Minutes = 0x0010,
      Seconds = 0x0020,
      Milliseconds = 0x0040,
    }

    /// <summary>
    /// Values are rendered with DateTime.ToString(string, IFormatProvider), and FormatSpecifier
    /// becomes the normalized pattern, so rendering and TryParseExact use the same fixed-width
    /// format.
    /// </summary>
    internal override void RefreshConversionHelpers()
    {
      if ( ValueDataType != typeof( DateTime ) )
      {
        throw new InvalidOperationException("An attempt was made to set the ValueDataType property to a type other than DateTime."); 
      }

      SetValueToStringMethodInfo( typeof( DateTime ).GetMethod( "ToString", new Type[] { typeof( string ), typeof( IFormatProvider ) } ) );

      DateTimeFormatInfo dateTimeFormatInfo = DateTimeFormatInfo.GetInstance( GetActiveFormatProvider() );
      this.FormatSpecifier = GetFormatSpecifierMaskPair( this.GetActiveFormatSpecifier(), dateTimeFormatInfo, out m_missingPartsFlags ).FormatSpecifier;
    }

    /// <summary>
    /// Removes the target range from the given provider before the base check runs on it. A zero
    /// selection length removes only the character at startPosition; for example, start 3 with
    /// length 2 removes positions 3 to 4.
    /// </summary>
    internal override bool CanReplace( MaskedTextProvider provider, string text, int startPosition, int selectionLength, bool rejectInputOnFirstFailure, out int tentativeCaretIndex )
    {
      // MaskedTextBox: In order to preserve the invariants in the masked edit box, always 'remove' 
      // the replacement text first.
      int tentativeSelectionLength = ( selectionLength == 0 ) ? startPosition : ( startPosition + selectionLength - 1 );

      int dummyInt;
      MaskedTextResultHint dummyHint;
      provider.RemoveAt( startPosition, tentativeSelectionLength, out dummyInt, out dummyHint );

      return base.CanReplace( provider, text, startPosition, selectionLength, rejectInputOnFirstFailure, out tentativeCaretIndex );
    }

    // Static Helpers

    private static FormatSpecifierMaskPair GetFormatSpecifierMaskPair( string activeFormatSpecifier, DateTimeFormatInfo dateTimeFormatInfo, out BitVector32 missingPartsFlags )
    {
      // Walks the pattern once and builds the normalized format and the mask in step. Each field
      // becomes two mask characters, except a long year (four) and AM/PM (one per designator
      // character). Day and month use "09", hours, minutes and seconds use "99", a year uses "99"
      // or "0099", and AM/PM uses 'C'. Separators and literals are escaped with '\'. For example,
      // "M/d/yyyy" with separator "/" gives "MM/dd/yyyy" and mask "09\/09\/0099".
      int activeFormatSpecifierLength = activeFormatSpecifier.Length;
      StringBuilder formatSpecifier = new StringBuilder( activeFormatSpecifierLength );
      StringBuilder mask = new StringBuilder();
      // int.MaxValue sets every bit, marking all parts as missing until a format character clears
      // one.
      missingPartsFlags = new BitVector32( int.MaxValue );

      int formatSpecifierPosition = 0;
      while( formatSpecifierPosition < activeFormatSpecifierLength )
      {
        char currentChar = activeFormatSpecifier[ formatSpecifierPosition ];

        switch( currentChar )
        {
          // Text literal
          case '\'':
            {
              int nextPosition = formatSpecifierPosition + 1;
              if( nextPosition < activeFormatSpecifierLength )
              {
                int endPosition = activeFormatSpecifier.IndexOf( '\'', nextPosition );
                // An unterminated quote is kept as a single escaped quote character, and the scan
                // resumes after it.
                if( endPosition == -1 )
                {
                  formatSpecifier.Append( currentChar );
                  formatSpecifierPosition++;

                  mask.Append( '\\' );
                  mask.Append( currentChar );
                  continue;
                }

                // An empty quoted pair is dropped from both the format and the mask.
                if( endPosition == nextPosition )
                {
                  formatSpecifierPosition = nextPosition + 1;
                  continue;
                }

                formatSpecifier.Append( currentChar );

                // The quoted text stays quoted in the format, while each of its characters becomes
                // an escaped literal in the mask.
                int literalLength = endPosition - formatSpecifierPosition - 1;
                string literal = activeFormatSpecifier.Substring( nextPosition, literalLength );
                formatSpecifier.Append( literal );

                for( int j = 0; j < literalLength; j++ )
                {
                  mask.Append( '\\' );
                  mask.Append( literal[ j ] );
                }

                formatSpecifier.Append( currentChar );
                formatSpecifierPosition = endPosition + 1;
                continue;
              }

              // A quote that is the last character is kept as a literal.
              formatSpecifier.Append( currentChar );
              formatSpecifierPosition++;

              mask.Append( '\\' );
              mask.Append( currentChar );
              continue;
            }

          // Term Escape
          case '\\':
            {
              formatSpecifier.Append( currentChar );
              formatSpecifierPosition++;

              int nextPosition = formatSpecifierPosition;
              // A trailing backslash is kept in the format only, with no mask character.
              if( nextPosition >= activeFormatSpecifierLength )
                continue;

              char escapedChar = activeFormatSpecifier[ nextPosition ];
              formatSpecifier.Append( escapedChar );
              formatSpecifierPosition = nextPosition + 1;

              mask.Append( '\\' );
              mask.Append( escapedChar );
            }
            continue;

          // Day
          case 'D':
          case 'd':
            {
              // Jumps past the last occurrence of the letter anywhere in the pattern, not just
              // past the current run, so a run of any length becomes exactly two letters.
              int lastPosition = activeFormatSpecifier.LastIndexOf( currentChar );
              if( lastPosition > -1 )
              {
                formatSpecifierPosition = lastPosition + 1;
              }
              else
              {
                formatSpecifierPosition++;
              }

              formatSpecifier.Append( currentChar, 2 );
              mask.Append( "09" );
              missingPartsFlags[ ( int )DateTimeTextBoxMissingPartsFlags.Day ] = false;
            }
            continue;

          // Month
          case 'M':
            {
              int lastPosition = activeFormatSpecifier.LastIndexOf( currentChar );
              if( lastPosition > -1 )
              {
                formatSpecifierPosition = lastPosition + 1;
              }
              else
              {
                formatSpecifierPosition++;
              }

              formatSpecifier.Append( currentChar, 2 );
              mask.Append( "09" );
              missingPartsFlags[ ( int )DateTimeTextBoxMissingPartsFlags.Month ] = false;
            }
            continue;

          // Minute
          case 'm':
            {
              int lastPosition = activeFormatSpecifier.LastIndexOf( currentChar );
              if( lastPosition > -1 )
              {
                formatSpecifierPosition = lastPosition + 1;
              }
              else
              {
                formatSpecifierPosition++;
              }

              formatSpecifier.Append( currentChar, 2 );
              mask.Append( "99" );
              missingPartsFlags[ ( int )DateTimeTextBoxMissingPartsFlags.Minutes ] = false;
            }
            continue;

          // Hour (12 or 24)
          case 'H':
          case 'h':
            {
              int lastPosition = activeFormatSpecifier.LastIndexOf( currentChar );
              if( lastPosition > -1 )
              {
                formatSpecifierPosition = lastPosition + 1;
              }
              else
              {
                formatSpecifierPosition++;
              }

              formatSpecifier.Append( currentChar, 2 );
              mask.Append( "99" );
              missingPartsFlags[ ( int )DateTimeTextBoxMissingPartsFlags.Hours ] = false;
            }
            continue;

          // Second
          case 's':
            {
              int lastPosition = activeFormatSpecifier.LastIndexOf( currentChar );
              if( lastPosition > -1 )
              {
                formatSpecifierPosition = lastPosition + 1;
              }
              else
              {
                formatSpecifierPosition++;
              }

              formatSpecifier.Append( currentChar, 2 );
              mask.Append( "99" );
              missingPartsFlags[ ( int )DateTimeTextBoxMissingPartsFlags.Seconds ] = false;
            }
            continue;

          // Year
          case 'y':
            {
              // The run length is measured up to the last 'y' in the pattern: one or two letters
              // become "yy", and three or more become "yyyy".
              int yearLength = ( activeFormatSpecifier.LastIndexOf( currentChar ) - formatSpecifierPosition + 1 );
              formatSpecifierPosition = formatSpecifierPosition + yearLength;

              if( yearLength <= 2 )
              {
                formatSpecifier.Append( currentChar, 2 );
                mask.Append( "99" );
              }
              else
              {
                formatSpecifier.Append( currentChar, 4 );
                mask.Append( "0099" );
              }

              missingPartsFlags[ ( int )DateTimeTextBoxMissingPartsFlags.Year ] = false;
            }
            continue;

          // AM/PM designator
          case 't':
            {
              int lastPosition = activeFormatSpecifier.LastIndexOf( currentChar );
              if( lastPosition > -1 )
              {
                formatSpecifierPosition = lastPosition + 1;
              }
              else
              {
                formatSpecifierPosition++;
              }

              formatSpecifier.Append( currentChar, 2 );
              // One optional character per character of the longer designator, so "AM" and "PM"
              // give "CC"; empty designators add nothing.
              mask.Append( 'C', Math.Max( dateTimeFormatInfo.AMDesignator.Length, dateTimeFormatInfo.PMDesignator.Length ) );
            }
            continue;

          // Date Separator  
          case '/':
            {
              formatSpecifier.Append( currentChar );
              formatSpecifierPosition++;

              // The format keeps '/', which formatting and parsing replace with the culture
              // separator; the mask gets that separator escaped, so "." becomes "\.".
              string dateSeparator = dateTimeFormatInfo.DateSeparator;
              int dateSeparatorLength = dateSeparator.Length;

              for( int j = 0; j < dateSeparatorLength; j++ )
              {
                mask.Append( "\\" );
                mask.Append( dateSeparator[ j ] );
              }
            }
            continue;

          // Time Separator
          case ':':
            {
              formatSpecifier.Append( currentChar );
              formatSpecifierPosition++;

              string timeSeparator = dateTimeFormatInfo.TimeSeparator;
              int timeSeparatorLength = timeSeparator.Length;

              for( int j = 0; j < timeSeparatorLength; j++ )
              {
                mask.Append( "\\" );
                mask.Append( timeSeparator[ j ] );
              }
            }
            continue;

          // Standard characters which are not supported by the MaskedTextProvider.
          case '%':
          case 'F':
          case 'G':
          case 'K':
          case 'f':
          case 'g':
          case 'z':
            // These characters are dropped from both outputs, so "HH:mm:ss.fff" keeps its trailing
            // "." but loses the fraction digits.
            formatSpecifierPosition++;
            continue;

          // All other characters:  add them to the format and make them escaped in the mask...
          default:
            {
              formatSpecifier.Append( currentChar );
              formatSpecifierPosition++;

              mask.Append( '\\' );
              mask.Append( currentChar );
            }  
            continue;
        }
      }

      // Leading and trailing whitespace is trimmed from both the format and the mask.
      string trimmedFormatSpecifier = formatSpecifier.ToString().Trim();
      string trimmedMask = mask.ToString().Trim();
      return new FormatSpecifierMaskPair( trimmedFormatSpecifier, trimmedMask );
    }

    /// <summary>
    /// Builds the raw culture pattern for a standard mode; the combined modes join the date and
    /// time patterns with a single space. Custom and unknown modes return an empty string.
    /// </summary>
    private static string CreateStandardFormatSpecifier( DateTimeMaskMode maskMode, IFormatProvider formatProvider )
    {
      string standardFormatSpecifier;

      switch( maskMode )
      {
        case DateTimeMaskMode.ShortDateAndShortTime:
          standardFormatSpecifier = GetRectifiedDateTimePattern( DateTimeMaskMode.ShortDate, formatProvider );
          standardFormatSpecifier += " ";
          standardFormatSpecifier += GetRectifiedDateTimePattern( DateTimeMaskMode.ShortTime, formatProvider );
          break;

        case DateTimeMaskMode.ShortDateAndLongTime:
          standardFormatSpecifier = GetRectifiedDateTimePattern( DateTimeMaskMode.ShortDate, formatProvider );
          standardFormatSpecifier += " ";
          standardFormatSpecifier += GetRectifiedDateTimePattern( DateTimeMaskMode.LongTime, formatProvider ); 
          break;

        case DateTimeMaskMode.ShortTime:
          standardFormatSpecifier = GetRectifiedDateTimePattern( DateTimeMaskMode.ShortTime, formatProvider );
          break;

        case DateTimeMaskMode.LongTime:
          standardFormatSpecifier = GetRectifiedDateTimePattern( DateTimeMaskMode.LongTime, formatProvider );
          break;

        case DateTimeMaskMode.ShortDate:
          standardFormatSpecifier = GetRectifiedDateTimePattern( DateTimeMaskMode.ShortDate, formatProvider );
          break;

        default:
          standardFormatSpecifier = null;
          break;
      }

      return standardFormatSpecifier ?? string.Empty;
    }

    /// <summary>
    /// Returns the culture's pattern for the mode if ValidateFormatSpecifier accepts it. Otherwise
    /// it tries the same culture rebuilt by name, and finally uses the invariant culture's pattern,
    /// which is not checked again. Any other mode returns an empty pattern.
    /// </summary>
    private static string GetRectifiedDateTimePattern( DateTimeMaskMode maskMode, IFormatProvider formatProvider )
    {
      string pattern;

     switch( maskMode )
      {
        case DateTimeMaskMode.ShortDate:
          pattern = DateTimeFormatInfo.GetInstance( formatProvider ).ShortDatePattern;
          break;

        case DateTimeMaskMode.ShortTime:
          pattern = DateTimeFormatInfo.GetInstance( formatProvider ).ShortTimePattern;
          break;

        case DateTimeMaskMode.LongTime:
          pattern = DateTimeFormatInfo.GetInstance( formatProvider ).LongTimePattern;
          break; 
    
        default:
          pattern = string.Empty;
          break;
      }

      // If the short or long pattern for this culture is unsupported for a mask, fallback to the first non-dynamic parent culture that has a 
      // supported pattern - and if none are found, fallback to the invariant culture.

      try
      {
        ValidateFormatSpecifier( pattern, maskMode );
      }
      catch
      {
        // A provider that is not a CultureInfo falls back to the current culture; GetCultureInfo
        // returns a cached read-only culture with default settings, so user overrides are dropped.
        CultureInfo culture = ( formatProvider as CultureInfo ) ?? CultureInfo.CurrentCulture;
        culture = CultureInfo.GetCultureInfo( culture.Name );

        switch( maskMode )
        {
          case DateTimeMaskMode.ShortDate:
            pattern = DateTimeFormatInfo.GetInstance( culture ).ShortDatePattern;
            break;

          case DateTimeMaskMode.ShortTime:
            pattern = DateTimeFormatInfo.GetInstance( culture ).ShortTimePattern;
            break;

          case DateTimeMaskMode.LongTime:
            pattern = DateTimeFormatInfo.GetInstance( culture ).LongTimePattern;
            break;
        }

        try
        {
          ValidateFormatSpecifier( pattern, maskMode );
        }
        catch
        {
          switch( maskMode )
          {
            case DateTimeMaskMode.ShortDate:
              pattern = CultureInfo.InvariantCulture.DateTimeFormat.ShortDatePattern;
              break;

            case DateTimeMaskMode.ShortTime:
              pattern = CultureInfo.InvariantCulture.DateTimeFormat.ShortTimePattern;
              break;

            case DateTimeMaskMode.LongTime:
              pattern = CultureInfo.InvariantCulture.DateTimeFormat.LongTimePattern;
              break;
          }
        }
      }

      return pattern;
    }

    /// <summary>
    /// Throws NotSupportedException for pattern features the mask cannot hold, outside quotes and
    /// escapes. It rejects the characters %, F, G, K, f, g and z, runs longer than two of H, M, d,
    /// h, m and s, and year runs of three or more than four. For example, "HH:mm:ss.fff" throws at
    /// the first 'f'. Runs of 't' are not checked.
    /// </summary>
    private static void ValidateFormatSpecifier( string formatSpecifier, DateTimeMaskMode maskMode )
    {
      int activeFormatSpecifierLength = formatSpecifier.Length;

      // NB: We don't support single-character standard format strings because the only single-character format strings
      //     that we would want to support aren't actually supported by this class.

      if( ( maskMode == DateTimeMaskMode.Custom ) && ( activeFormatSpecifierLength == 1 ) )
        throw new NotSupportedException( "Single-character custom DateTime format specifiers are not supported." );

      bool isQuoted = false;
      bool isEscaped = false;

      for( int i = 0; i < activeFormatSpecifierLength; i++ )
      {
        // We're in an !IsQuoted context, so we need to skip the next character, because it's escaped.
        if( isEscaped )
        {
          isEscaped = false;
          continue;
        }

        char formatChar = formatSpecifier[ i ];
        switch( formatChar )
        {
          case '\'':
            isQuoted = !isQuoted;
            continue;

          case '\\':
            // Inside quotes a backslash is literal and does not escape the next character.
            if( isQuoted )
              continue;

            isEscaped = !isEscaped;
            continue;

          case '%':
          case 'F':
          case 'G':
          case 'K':
          case 'f':
          case 'g':
          case 'z':
            if( isQuoted )
              continue;

            throw new NotSupportedException( "The CustomFormatSpecifier does not support the '" + formatChar + "' format character." );

          case 'H':
          case 'M':
          case 'd':
          case 'h':
          case 'm':
          case 's':
            // The whole run is measured at every character of it, so "ddd" throws at its first
            // 'd'.
            if( isQuoted || ( GetStreakLength( formatSpecifier, formatChar, i ) <= 2 ) )
              continue;

            throw new NotSupportedException( "The CustomFormatSpecifier does not support more than two digits for the '" + formatChar + "' character format."  );

          case 'y':
            if( isQuoted )
              continue;
            int length = GetStreakLength( formatSpecifier, formatChar, i );
            // Runs of one, two or four are accepted.
            if( ( length != 3 ) && ( length <= 4 ) )
              continue;

            throw new NotSupportedException( "The CustomFormatSpecifier only supports single, double, or quadruple digits for the '" + formatChar + "' character format." );
        }
      }
    }

    /// <summary>
    /// Counts the contiguous run of the character that contains startPosition, in both directions;
    /// for "yyyy" at index 1 this gives 1 + 2 + 1 = 4. It returns 0 when the character at
    /// startPosition differs.
    /// </summary>
    private static int GetStreakLength( string text, char character, int startPosition )
    {
      if( text[ startPosition ] != character )
        return 0;

      int streakLength = 1;

      //  Count upwards towards the end of the string
      int textLength = text.Length;
      for( int i = startPosition + 1; i < textLength; i++ )
      {
        if( text[ i ] != character )
          break;

        streakLength++;
      }

      // Count downwards towards the start of the string.
      for( int i = startPosition - 1; i >= 0; i-- )
      {
        if( text[ i ] != character )
          break;

        streakLength++;
      }

      return streakLength;
    }

    /// <summary>
    /// Each part the mask lacks comes from source, and each part it has comes from target. The new
    /// DateTime has Kind Unspecified and throws ArgumentOutOfRangeException when the mix is not a
    /// valid date, such as a kept day 31 with a parsed 30-day month.
    /// </summary>
    private DateTime MergeDateTime(DateTime source, DateTime target)
    {
      int newYear = MaskIsMissingYear ? source.Year : target.Year;
      int newMonth = MaskIsMissingMonth ? source.Month : target.Month;
      int newDay = MaskIsMissingDay ? source.Day : target.Day;
      int newHours = MaskIsMissingHours ? source.Hour : target.Hour;
      int newMinutes = MaskIsMissingMinutes ? source.Minute : target.Minute;
      int newSeconds = MaskIsMissingSeconds ? source.Second : target.Second;
      int newMilliseconds = MaskIsMissingMilliseconds ? source.Millisecond : target.Millisecond;

      return new DateTime(newYear, newMonth, newDay, newHours, newMinutes, newSeconds, newMilliseconds);
    }

    private string GetActiveFormatSpecifier()
    {
      DateTimeMaskMode dateTimeMaskMode = this.DateTimeMaskMode;

      // A null custom string becomes empty, which produces an empty format and an empty mask.
      if( dateTimeMaskMode == DateTimeMaskMode.Custom )
        return this.CustomFormatSpecifier ?? string.Empty;

      return CreateStandardFormatSpecifier( dateTimeMaskMode, this.GetActiveFormatProvider() );
    }

    /// <summary>
    /// Updates the missing-part flags and the mask only; FormatSpecifier is set separately by
    /// RefreshConversionHelpers.
    /// </summary>
    private void RefreshMaskFromFormatSpecifier()
    {
      DateTimeFormatInfo dateTimeFormatInfo = DateTimeFormatInfo.GetInstance( GetActiveFormatProvider() );
      FormatSpecifierMaskPair formatSpecifierMaskPair = GetFormatSpecifierMaskPair( this.GetActiveFormatSpecifier(), dateTimeFormatInfo, out m_missingPartsFlags );
      this.ForceMask( formatSpecifierMaskPair.Mask );
    }

    /// <summary>
    /// Immutable result of one pass of GetFormatSpecifierMaskPair, so the format and the mask
    /// always come from the same walk.
    /// </summary>
    private readonly struct FormatSpecifierMaskPair
    {
      public readonly string FormatSpecifier;
      public readonly string Mask;

      internal FormatSpecifierMaskPair( string formatSpecifier, string mask )
      {
        this.FormatSpecifier = formatSpecifier;
        this.Mask = mask;
      }
    }
  }
}
