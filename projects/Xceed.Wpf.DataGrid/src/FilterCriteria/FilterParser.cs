using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using Xceed.Wpf.DataGrid.FilterCriteria;

namespace Xceed.Wpf.DataGrid
{
  // Reads a filter expression into criteria for values of targetType:
  //   expression := and ( "OR" and )*          and := term ( "AND" term )*
  //   term       := "(" expression ")" | [ "<" | "<=" | ">" | ">=" | "=" | "<>" ] value
  //   value      := [*] ( "quoted ""text""" | words ) [*]
  // A value without operator means equal; * before and/or after (text only) means ends with, starts with, contains.
  // Unquoted words run up to AND, OR or ")". Values convert to targetType under culture; TryParse returns null
  // when the expression doesn't read or a value doesn't convert.
  public static class FilterParser
  {
    internal const string AndKeyword = "AND";
    internal const string OrKeyword = "OR";

    public static FilterCriterion TryParse( string expression, Type targetType, CultureInfo culture )
    {
      if( string.IsNullOrWhiteSpace( expression ) || targetType == null )
        return null;

      // Nullable types convert as their underlying type, so "5" for an int? column yields an int
      // criterion.
      var parser = new Parser( expression, Nullable.GetUnderlyingType( targetType ) ?? targetType, culture ?? CultureInfo.CurrentCulture );

      try
      {
        var criterion = parser.ParseExpression();
        // Text left after a complete expression, such as a stray ")", rejects the whole expression
        // instead of being ignored.
        parser.SkipWhiteSpace();
        return parser.AtEnd ? criterion : null;
      }
      catch( FormatException )
      {
        return null;
      }
    }

    private sealed class Parser
    {
      internal Parser( string text, Type targetType, CultureInfo culture )
      {
        m_text = text;
        m_targetType = targetType;
        m_culture = culture;
      }

      internal bool AtEnd
      {
        get
        {
          return m_position >= m_text.Length;
        }
      }

      internal FilterCriterion ParseExpression()
      {
        var criterion = this.ParseAnd();
        while( this.TryKeyword( OrKeyword ) )
          criterion = new OrFilterCriterion( criterion, this.ParseAnd() );

        return criterion;
      }

      private FilterCriterion ParseAnd()
      {
        var criterion = this.ParseTerm();
        while( this.TryKeyword( AndKeyword ) )
          criterion = new AndFilterCriterion( criterion, this.ParseTerm() );

        return criterion;
      }

      private FilterCriterion ParseTerm()
      {
        this.SkipWhiteSpace();
        if( this.AtEnd )
          throw new FormatException();

        // Parentheses recurse into ParseExpression, so they nest to any depth. An unclosed one
        // fails at the check below.
        if( m_text[ m_position ] == '(' )
        {
          m_position++;
          var inner = this.ParseExpression();
          this.SkipWhiteSpace();
          if( this.AtEnd || m_text[ m_position ] != ')' )
            throw new FormatException();

          m_position++;
          return inner;
        }

        string op = this.ReadOperator();
        this.SkipWhiteSpace();

        bool leadingStar = this.TryRead( '*' );
        string text = this.ReadValue();
        bool trailingStar = this.TryRead( '*' );

        if( leadingStar || trailingStar )
        {
          // Stars take no operator and need a string target exactly. An object target converts
          // values as text but still rejects stars.
          if( op.Length > 0 || m_targetType != typeof( string ) )
            throw new FormatException();

          if( leadingStar && trailingStar )
            return new ContainsFilterCriterion( text );

          return leadingStar ? ( FilterCriterion )new EndsWithFilterCriterion( text ) : new StartsWithFilterCriterion( text );
        }

        object value = this.Convert( text );

        switch( op )
        {
          case "<": return new LessThanFilterCriterion( value );
          case "<=": return new LessThanOrEqualToFilterCriterion( value );
          case ">": return new GreaterThanFilterCriterion( value );
          case ">=": return new GreaterThanOrEqualToFilterCriterion( value );
          case "<>": return new DifferentThanFilterCriterion( value );
          default: return new EqualToFilterCriterion( value );
        }
      }

      private string ReadOperator()
      {
        // Two-character operators must be tried before their one-character prefixes, or "<=5"
        // would read as "<" with value "=5".
        foreach( var op in new[] { "<=", ">=", "<>", "<", ">", "=" } )
        {
          if( string.CompareOrdinal( m_text, m_position, op, 0, op.Length ) == 0 )
          {
            m_position += op.Length;
            return op;
          }
        }

        return string.Empty;
      }

      private string ReadValue()
      {
        if( this.AtEnd )
          throw new FormatException();

        if( m_text[ m_position ] == '"' )
          return this.ReadQuoted();

        // Words up to a keyword, ")" or a trailing "*".
        var value = new StringBuilder();
        while( true )
        {
          this.SkipWhiteSpace();
          // A value that starts at ")" or at a keyword comes out empty and fails below, as in "=
          // AND x".
          if( this.AtEnd || m_text[ m_position ] == ')' || this.IsKeywordAhead() )
            break;

          int start = m_position;
          // A star ends the word only when white space, ")" or the end follows it, so "a*b" keeps
          // its star as text.
          while( !this.AtEnd && !char.IsWhiteSpace( m_text[ m_position ] ) && m_text[ m_position ] != ')'
            && !( m_text[ m_position ] == '*' && this.IsValueEnd( m_position + 1 ) ) )
            m_position++;

          // Words rejoin with single spaces, so "New   York" reads as "New York". Quote the value
          // to keep its spacing.
          if( value.Length > 0 )
            value.Append( ' ' );

          value.Append( m_text, start, m_position - start );

          // Stop at a trailing star and leave it for TryRead. Words after it, as in "ab* cd", make
          // TryParse return null.
          if( !this.AtEnd && m_text[ m_position ] == '*' )
            break;
        }

        if( value.Length == 0 )
          throw new FormatException();

        return value.ToString();
      }

      private string ReadQuoted()
      {
        var value = new StringBuilder();
        m_position++;

        while( true )
        {
          if( this.AtEnd )
            throw new FormatException();

          char c = m_text[ m_position++ ];
          if( c == '"' )
          {
            // A doubled quote inside quotes stands for one quote character.
            if( !this.AtEnd && m_text[ m_position ] == '"' )
            {
              value.Append( '"' );
              m_position++;
              continue;
            }

            return value.ToString();
          }

          value.Append( c );
        }
      }

      // A star ends the value when only white space, ")" or the end follows it.
      private bool IsValueEnd( int position )
      {
        return ( position >= m_text.Length ) || char.IsWhiteSpace( m_text[ position ] ) || m_text[ position ] == ')';
      }

      private object Convert( string text )
      {
        if( m_targetType == typeof( string ) || m_targetType == typeof( object ) )
          return text;

        try
        {
          var converter = TypeDescriptor.GetConverter( m_targetType );
          object value = converter.ConvertFrom( null, m_culture, text );
          // A converter returning null counts as a failed conversion.
          if( value == null )
            throw new FormatException();

          return value;
        }
        catch( Exception exception ) when( exception is NotSupportedException || exception is ArgumentException || exception is OverflowException
          || ( exception.InnerException is FormatException ) || ( exception.InnerException is OverflowException ) )
        {
          throw new FormatException( exception.Message, exception );
        }
      }

      private bool TryKeyword( string keyword )
      {
        this.SkipWhiteSpace();
        if( !this.IsKeywordAhead( keyword ) )
          return false;

        m_position += keyword.Length;
        return true;
      }

      private bool IsKeywordAhead()
      {
        return this.IsKeywordAhead( AndKeyword ) || this.IsKeywordAhead( OrKeyword );
      }

      // The keyword stands alone: white space (or "(") after it.
      private bool IsKeywordAhead( string keyword )
      {
        // Keywords match ordinally and case-sensitively, so "and" stays part of a value.
        if( string.CompareOrdinal( m_text, m_position, keyword, 0, keyword.Length ) != 0 )
          return false;

        int next = m_position + keyword.Length;
        // A keyword needs something after it, so "ANDY" and a final "x AND" are value text, not
        // keywords.
        return ( next < m_text.Length ) && ( char.IsWhiteSpace( m_text[ next ] ) || m_text[ next ] == '(' );
      }

      private bool TryRead( char c )
      {
        if( !this.AtEnd && m_text[ m_position ] == c )
        {
          m_position++;
          return true;
        }

        return false;
      }

      internal void SkipWhiteSpace()
      {
        while( !this.AtEnd && char.IsWhiteSpace( m_text[ m_position ] ) )
          m_position++;
      }

      private readonly string m_text;
      private readonly Type m_targetType;
      private readonly CultureInfo m_culture;
      private int m_position;
    }
  }

  // Builds a filter expression from a column's sorted integer values, joining runs of consecutive values into
  // ">=first AND <last+1" (FilterCell.BuildActualValueFilterExpression resets the state, then closes the last run).
  internal static class FilterExpressionHelper
  {
    /// <summary>
    /// long.MaxValue marks that no value was seen yet. The check below tests it first, so LastValue
    /// + 1 never overflows.
    /// </summary>
    internal static long LastValue = long.MaxValue;
    internal static bool IsConsecutive;
    internal static bool GreaterThanAdded;

    internal static bool GetIsIntValuePathType( Type type )
    {
      if( type == null )
        return false;

      type = Nullable.GetUnderlyingType( type ) ?? type;
      if( type.IsEnum )
        return false;

      // UInt64 isn't listed because its values can exceed the long that
      // BuildExpressionFromIntValue takes.
      switch( Type.GetTypeCode( type ) )
      {
        case TypeCode.Byte:
        case TypeCode.SByte:
        case TypeCode.Int16:
        case TypeCode.UInt16:
        case TypeCode.Int32:
        case TypeCode.UInt32:
        case TypeCode.Int64:
          return true;
      }

      return false;
    }

    /// <summary>
    /// Example, values 1, 2, 3, 5 in turn give "1", "&gt;=1", "&gt;=1", then "&gt;=1 AND &lt;4 OR
    /// 5". Runs form only when values come in ascending order.
    /// </summary>
    internal static string BuildExpressionFromIntValue( string expression, long value )
    {
      expression = expression ?? string.Empty;

      if( ( LastValue != long.MaxValue ) && ( value == LastValue + 1 ) )
      {
        // The previous value opens a run: "n" becomes ">=n".
        if( !IsConsecutive )
        {
          string last = LastValue.ToString( CultureInfo.InvariantCulture );
          // This works because every call that doesn't continue a run ends the expression with
          // that value's text.
          expression = expression.Substring( 0, expression.Length - last.Length ) + ">=" + last;
          IsConsecutive = true;
          GreaterThanAdded = true;
        }
      }
      else
      {
        if( IsConsecutive )
        {
          expression += " AND <" + ( LastValue + 1 ).ToString( CultureInfo.InvariantCulture );
          IsConsecutive = false;
        }

        if( expression.Length > 0 )
          expression += " OR ";

        expression += value.ToString( CultureInfo.InvariantCulture );
      }

      LastValue = value;
      return expression;
    }
  }
}
