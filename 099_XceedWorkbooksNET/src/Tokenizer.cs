/*
 * Splits a formula string into typed Token objects and later rewrites their cell and range
 * references when rows or columns shift. Tokenize is the only way to build a Tokenizer.
 * CreateTokens walks the characters and gathers plain text in currentToken, flushing it through
 * AddValueToken whenever a quote, operator, bracket or separator is reached. CheckTokens then
 * rejects misplaced operators, parentheses and separators. A run of unary signs is tracked in
 * isNegative and attached to the next token that takes it, rather than becoming an operator.
 * UpdateFormula edits token values in place and writes #REF! for references that no longer
 * resolve.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xceed.Workbooks.NET.Parser;

namespace Xceed.Workbooks.NET
{
  internal class Token
  {
    /// <summary>
    /// Tokens that are not operators keep OperatorType.NotApplicable, and IsNegative stays false
    /// unless the caller passes it.
    /// </summary>
    internal Token( TokenType type, object value, bool isNegative = false, OperatorType operatorType = OperatorType.NotApplicable )
    {
      Type = type;
      Value = value;
      OperatorType = operatorType;
      IsNegative = isNegative;
    }

    internal TokenType Type { get; }

    internal OperatorType OperatorType { get; }

    /// <summary>
    /// Settable so that UpdateFormula can rewrite references in place.
    /// </summary>
    internal object Value { get; set; }

    internal bool IsNegative { get; }

    /// <summary>
    /// Counts trailing percent signs, so 50%% gives 2.
    /// </summary>
    internal int PercentCount { get; set; }

    internal bool OperatorIsNeeded
    {
      // True after a value-like token such as a number, reference or closing bracket, so a
      // following + or - is binary. After an operator, separator or opening bracket it is false,
      // so a sign there is unary.
      get { return ( Type != TokenType.Operator ) && ( Type != TokenType.ArgumentSeparator ) && ( Type != TokenType.OpenParenthesis ) && ( Type != TokenType.OpenCurlyBrace ); }
    }

    public override string ToString()
    {
      return string.Format( " {0}: {1} ", Type, Value );
    }
  }

  internal sealed class Tokenizer
  {
    internal static Tokenizer Tokenize( string expression )
    {
      // A null or empty formula is rejected before any character is read; a lone "=" passes and
      // yields no tokens.
      if( string.IsNullOrEmpty( expression ) )
      {
        throw new ArgumentException( "Expression cannot be null or empty" );
      }

      var tokens = CreateTokens( expression );
      CheckTokens( tokens );
      return new Tokenizer( tokens );
    }

    private static void CheckTokens( List<Token> tokens )
    {
      // Checks only the neighbors of each token, not whether brackets balance. Index i - 1 and i +
      // 1 are read only after the checks at the ends have passed.
      for( int i = 0; i < tokens.Count; i++ )
      {
        switch( tokens[ i ].Type )
        {
          case TokenType.Operator:
            if( ( i == 0 ) || ( i == tokens.Count - 1 ) )
            {
              throw new InvalidDataException( "Formula starts or ends with operator, must be a value" );
            }

            // Unary signs never become Operator tokens, so "1*-2" passes while "1+*2" throws here.
            if( tokens[ i - 1 ].Type == TokenType.Operator || tokens[ i + 1 ].Type == TokenType.Operator )
            {
              throw new InvalidDataException( "Formula has two or more consecutive operators " );
            }
            break;

          case TokenType.OpenParenthesis:
            if( ( i == tokens.Count - 1 ) || ( tokens[ i + 1 ].Type == TokenType.Operator ) )
            {
              throw new InvalidDataException( "Open Parenthesis ends the expression or is followed by an operator." );
            }
            break;

          case TokenType.CloseParenthesis:
            if( ( i == 0 ) || ( tokens[ i - 1 ].Type == TokenType.Operator ) )
            {
              throw new InvalidDataException( "Close Parenthesis starts the expression or follows an operator." );
            }
            break;

          case TokenType.ArgumentSeparator:
            if( ( i == 0 ) || ( i == tokens.Count - 1 ) || ( tokens[ i - 1 ].Type == TokenType.Operator ) || ( tokens[ i + 1 ].Type == TokenType.Operator ) )
            {
              throw new InvalidDataException( "Argument seperator starts or ends the expression, or is adjacent to an operator." );
            }
            break;
        }
      }
    }

    internal List<Token> Tokens { get; private set; } = new List<Token>();

    private static List<Token> CreateTokens( string expression )
    {
      var i = 0;
      var currentToken = "";

      List<Token> tokens = new List<Token>();

      // Only a leading '=' is skipped; any later '=' becomes the Equal operator.
      if( expression.First() == '=' )
      {
        i = 1;
      }

      // Set by a unary sign run and then consumed and reset by the next token that receives it.
      var isNegative = false;

      while( i < expression.Length )
      {
        switch( expression[ i ] )
        {
          case '"':
          {
            // Pending text is flushed first, so a quote always starts a new token.
            AddValueToken( tokens, ref currentToken, ref isNegative );
            string stringContent;
            // TryStringToken leaves i on the closing quote, so the increment at the end of the
            // loop moves past it.
            if( TryStringToken( expression, ref i, out stringContent ) )
            {
              tokens.Add( new Token( TokenType.String, stringContent ) );
            }
            else
            {
              currentToken += stringContent;
            }
          }
            break;

          case '\'':
          {

            AddValueToken( tokens, ref currentToken, ref isNegative );
            string stringContent;
            // When the closing quote is followed by '!', the text becomes the sheet part of a
            // reference: 'Sheet 1'!A1 ends up as the single CellReference "Sheet 1!A1".
            if( TryStringToken( expression, ref i, out stringContent, '\'' ) )
            {
              tokens.Add( new Token( TokenType.String, stringContent ) );
            }
            else
            {
              currentToken += stringContent;
            }
          }
            break;

          case '+':
          {
            // The sign is unary when no text is pending and either no token exists yet or the last
            // one does not need an operator, as in "=+5" or "2*+5".
            if( ( currentToken.Trim() == "" ) && ( ( tokens.Count == 0 ) || ( tokens.Last().OperatorIsNeeded == false ) ) )
            {
              //means a value FOLLOWS the +, it is positive but
              //we check if there are more consecutive signs
              isNegative = NumberStartingWithSigns( expression, ref i );
              AddValueToken( tokens, ref currentToken, ref isNegative );
            }
            else
            {
              AddValueToken( tokens, ref currentToken, ref isNegative );
              tokens.Add( new Token( TokenType.Operator, "+", false, OperatorType.Plus ) );
            }

            break;
          }

          case '-':
          {
            // Same unary test as for '+'. The sign run sets isNegative for the value that follows:
            // "--5" toggles twice and stays positive, while "1*-2" makes the 2 negative.
            if( ( currentToken.Trim() == "" ) && ( ( tokens.Count == 0 ) || ( tokens.Last().OperatorIsNeeded == false ) ) )
            {
              //means a value FOLLOWS the -, we check if there
              //are more consecutive signs
              isNegative = NumberStartingWithSigns( expression, ref i );
            }
            else
            {
              // Binary minus: the pending value is flushed with its own sign before the operator
              // is added.
              AddValueToken( tokens, ref currentToken, ref isNegative );
              tokens.Add( new Token( TokenType.Operator, "-", false, OperatorType.Minus ) );

            }

            break;
          }

          case '*':
          {
            AddValueToken( tokens, ref currentToken, ref isNegative );
            tokens.Add( new Token( TokenType.Operator, "*", false, OperatorType.Multiply ) );
            break;
          }

          case '/':
          {
            // A '/' right after one or two digits may be part of a date such as 12/25/2020; it is
            // treated as division only if that fails.
            if( TryCreateDateTime( tokens, expression, ref currentToken, ref i ) == false )
            {
              AddValueToken( tokens, ref currentToken, ref isNegative );
              tokens.Add( new Token( TokenType.Operator, "/", false, OperatorType.Divide ) );
            }
            else
            {
              // TryCreateDateTime always builds the date as non-negative, so the token is rebuilt
              // here to carry the pending sign.
              tokens[ tokens.Count - 1 ] = new Token( TokenType.DateTime, tokens.Last().Value, isNegative );
              isNegative = false;
            }
            break;
          }

          case '^':
          {
            AddValueToken( tokens, ref currentToken, ref isNegative );
            tokens.Add( new Token( TokenType.Operator, "^", false, OperatorType.Power ) );
            break;
          }

          case '(':
          {
            // The isFunction flag turns pending text into a Function token, so "SUM(" gives the
            // Function token SUM. A pending sign goes to that token; with no name, as in "-(1+2)",
            // the sign stays pending and goes to the parenthesis.
            AddValueToken( tokens, ref currentToken, ref isNegative, true );
            tokens.Add( new Token( TokenType.OpenParenthesis, "(", isNegative ) );
            isNegative = false;
            break;
          }

          case ')':
          {
            AddValueToken( tokens, ref currentToken, ref isNegative );
            tokens.Add( new Token( TokenType.CloseParenthesis, ")" ) );
            break;
          }

          case '{':
          {
            AddValueToken( tokens, ref currentToken, ref isNegative );
            tokens.Add( new Token( TokenType.OpenCurlyBrace, "{", isNegative ) );
            isNegative = false;
            break;
          }

          case '}':
          {
            AddValueToken( tokens, ref currentToken, ref isNegative );
            tokens.Add( new Token( TokenType.CloseCurlyBrace, "}" ) );
            break;
          }

          case ',':
          {
            AddValueToken( tokens, ref currentToken, ref isNegative );
            tokens.Add( new Token( TokenType.ArgumentSeparator, "," ) );
            break;
          }

          case '<':
          {
            AddValueToken( tokens, ref currentToken, ref isNegative );
            // Two-character operators advance i once more so the second character is not read
            // again.
            if( i + 1 < expression.Length && expression[ i + 1 ] == '>' )
            {
              tokens.Add( new Token( TokenType.Operator, "<>", false, OperatorType.NotEqual ) );
              i++;
            }
            else if( i + 1 < expression.Length && expression[ i + 1 ] == '=' )
            {
              tokens.Add( new Token( TokenType.Operator, "<=", false, OperatorType.LessThanOrEqual ) );
              i++;
            }
            else
            {
              tokens.Add( new Token( TokenType.Operator, "<", false, OperatorType.LessThan ) );
            }

            break;
          }

          case '>':
          {
            AddValueToken( tokens, ref currentToken, ref isNegative );
            if( i + 1 < expression.Length && expression[ i + 1 ] == '=' )
            {
              tokens.Add( new Token( TokenType.Operator, ">=", false, OperatorType.GreaterThanOrEqual ) );
              i++;
            }
            else
            {
              tokens.Add( new Token( TokenType.Operator, ">", false, OperatorType.GreaterThan ) );
            }

            break;
          }

          case '=':
          {
            AddValueToken( tokens, ref currentToken, ref isNegative );
            tokens.Add( new Token( TokenType.Operator, "=", false, OperatorType.Equal ) );
            break;
          }

          case '&':
          {
            AddValueToken( tokens, ref currentToken, ref isNegative );
            tokens.Add( new Token( TokenType.Operator, "&", false, OperatorType.Concatenate ) );
            break;
          }

          case '%':
          {
            AddValueToken( tokens, ref currentToken, ref isNegative );
            // Marks the value just flushed. With no token before it, as in a formula that starts
            // with '%', Last() throws InvalidOperationException.
            tokens.Last().PercentCount++;
            break;
          }

          default:
          {
            // Every other character, including spaces, letters, digits, '!', ':' and '.', is added
            // to the pending text.
            currentToken += expression[ i ].ToString();
            break;
          }
        }

        i++;
      }

      // Flushes any text left after the last character.
      AddValueToken( tokens, ref currentToken, ref isNegative );
      return tokens;
    }

    private static void AddValueToken( List<Token> tokens, ref string currentToken, ref bool isNegative, bool isFunction = false )
    {
      // Trimming drops spaces around a value, and text made only of spaces adds no token.
      currentToken = currentToken.Trim();

      if( string.IsNullOrEmpty( currentToken ) )
      {
        return;
      }

      if( isFunction )
      {
        tokens.Add( new Token( TokenType.Function, currentToken, isNegative ) );
        currentToken = "";
        isNegative = false;
        return;
      }

      // Checked before number parsing, so any text with a colon, such as A1:B2 or Sheet1!A1:B2,
      // becomes a range reference.
      if( currentToken.Contains( ':' ) )
      {
        tokens.Add( new Token( TokenType.RangeReference, currentToken, isNegative ) );
        currentToken = "";
        isNegative = false;
        return;
      }

      double foundNumber;
      // The order is number, then boolean (case-insensitive); anything else, names included, is
      // stored as a CellReference.
      if( IsNumber( currentToken, out foundNumber ) )
      {
        tokens.Add( new Token( TokenType.Number, foundNumber, isNegative ) );
      }
      else if( currentToken.Length == 4 && currentToken.ToLower() == "true" )
      {
        tokens.Add( new Token( TokenType.Boolean, true, isNegative ) );
      }
      else if( currentToken.Length == 5 && currentToken.ToLower() == "false" )
      {
        tokens.Add( new Token( TokenType.Boolean, false, isNegative ) );
      }
      else
      {
        tokens.Add( new Token( TokenType.CellReference, currentToken, isNegative ) );
      }

      currentToken = "";
      isNegative = false;
    }

    /// <summary>
    /// Starts with i on the opening delimiter and returns with i on the closing one, or at the end
    /// of the expression if the string is never closed. A doubled delimiter stands for one literal
    /// delimiter, so "a""b" gives a"b.
    /// </summary>
    private static bool TryStringToken( string expression, ref int i, out string currentToken, char delimiter = '"' )
    {
      //This is a string. Find the whole thing
      currentToken = "";
      i++;
      while( i < expression.Length && ( ( expression[ i ] != delimiter ) || ( i + 1 < expression.Length && expression[ i + 1 ] == delimiter ) ) )
      {
        currentToken += expression[ i ].ToString();
        if( expression[ i ] == delimiter )
        {
          i++;
        }
        i++;
      }

      //A closing delimiter followed by '!' does not end a string value.
      if( i < expression.Length - 2 && expression[ i + 1 ] == '!' )
      {
        return false;
      }

      //This is a real string
      return true;
    }

    /// <summary>
    /// Consumes a run of '+' and '-' and returns true when it holds an odd number of '-', so "-+-"
    /// gives false. i is left on the last sign.
    /// </summary>
    private static bool NumberStartingWithSigns( string expression, ref int i )
    {
      //returns whether the number is negative when there is more than one sign
      bool isnegative = false;

      while( i < expression.Length && ( expression[ i ] == '-' || expression[ i ] == '+' ) )
      {
        if( expression[ i ] == '-' )
        {
          isnegative = !isnegative;
        }
        i++;
      }

      //Exiting the while loop there is an increment so we decreased
      i--;

      return isnegative;
    }

    private static bool TryCreateDateTime( List<Token> tokens, string expression, ref string currentToken, ref int i, char delimiter = '/' )
    {
      currentToken = currentToken.Trim();

      //An integer smaller than 3 chars.
      int integerToken;
      // Only a one- or two-digit integer before the '/' can start a date; empty pending text fails
      // int.TryParse.
      if( currentToken.Length <= 2 && int.TryParse( currentToken, out integerToken ) )
      {
        //Find the end of the date, made of digits and delimiters,
        //within 10 chars after the '/'
        int endOfString = i - currentToken.Length;

        int counter = 0;
        // counter becomes the length of the date candidate: for 12/25/2020 followed by ')', the
        // scan stops at ')' with counter 10.
        while( endOfString < expression.Length && endOfString < i + 10 )
        {
          if( char.IsDigit( expression[ endOfString ] ) == false && expression[ endOfString ] != delimiter )
          {
            break;
          }

          counter++;
          endOfString++;
        }

        string stringToken = expression.Substring( i - currentToken.Length, counter );
        DateTime newDateTime;
        if( DateParser.IsDateCustomCheck( stringToken ) && DateParser.TryParseDate( stringToken, out newDateTime ) )
        {
          tokens.Add( new Token( TokenType.DateTime, newDateTime, false ) );
          currentToken = "";
          // Leaves i on the last character of the date so the caller's increment moves past it.
          // currentToken is cleared because its digits now belong to the date.
          i = endOfString - 1;
          return true;
        }
      }

      return false;
    }

    private static bool IsNumber( string currentToken, out double newNumber )
    {
      // Rejecting a leading letter keeps names such as NaN or Infinity, which double.TryParse
      // accepts in the invariant culture, from becoming numbers.
      if( string.IsNullOrEmpty( currentToken ) || char.IsLetter( currentToken[ 0 ] ) )
      {
        newNumber = 0;
        return false;
      }

      // The invariant culture makes '.' the decimal point; Float also allows a sign and an
      // exponent such as 1.5E3.
      var result = double.TryParse( currentToken, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out newNumber );

      return result;
    }

    private Tokenizer( List<Token> tokens )
    {
      // Only Tokenize calls this, so every instance holds a list that has passed CheckTokens.
      this.Tokens = tokens;
    }

    /// <summary>
    /// Rewrites each CellReference and RangeReference token in place and leaves other token types
    /// unchanged. An exception raised while updating an address is caught, and the token becomes
    /// #REF!.
    /// </summary>
    internal void UpdateFormula( int column, int row, UpdateFormulaInfo info )
    {
      foreach ( var token in Tokens )
      {
        if( token.Type == TokenType.CellReference )
        {
          var reference = ( ( string )token.Value ).Split( new char[] { '!' } );
          // References to another sheet are left alone unless the update is a copy or move (type None).
          if( reference.Length == 2 && info.WorksheetName != reference[ 0 ] && info.Type != UpdateFormulaInfoType.None)
            continue;

          // Only the part after '!' is parsed as an address; the sheet prefix is put back
          // unchanged when the value is rewritten.
          var cellAddress = CellAddressObject.Create( reference.Length == 1 ? reference[ 0 ] : reference[ 1 ] );
          // Taken before the address is updated; a false result still lets the update run, but the
          // token ends as #REF!.
          var elementIsInRange = info.IsCellValueValid( cellAddress, ( column + row ) );

          try
          {
            if( info.IsCellUpdatable( cellAddress, false ) )
              cellAddress.Update( column, row, info );

            token.Value = ( reference.Length == 2 ? reference[ 0 ] + "!" : "" ) + cellAddress.ToString();

            if( elementIsInRange )
              continue;
          }
          catch
          {
          }

          // Reached when the address was out of range or the update threw.
          token.Value = "#REF!";
        }

        if( token.Type == TokenType.RangeReference )
        {
          var reference = ( ( string )token.Value ).Split( new char[] { '!' } );
          if( reference.Length == 2 && info.WorksheetName != reference[ 0 ] && info.Type != UpdateFormulaInfoType.None)
            continue;

          var range = reference[ reference.Length - 1 ].Split( new char[] { ':' } );
          if( range.Length != 2 )
          {
            //this is an error.  Ex: =SUM(A1:)
            token.Value = "#REF!";
            continue;
          }

          var startCellAddress = CellAddressObject.Create( range[ 0 ] );
          var endCellAddress = CellAddressObject.Create( range[ 1 ] );

          try
          {
            // The start corner is checked with false and the end corner with true.
            if( info.IsCellUpdatable( startCellAddress, false ) )
              startCellAddress.Update( column, row, info );

            if( info.IsCellUpdatable( endCellAddress, true ) )
              endCellAddress.Update( column, row, info );

            // A shift that leaves the end above or to the left of the start, such as A5:A3,
            // invalidates the whole range.
            if( endCellAddress.RowId < startCellAddress.RowId || endCellAddress.ColumnId < startCellAddress.ColumnId )
            {
              token.Value = "#REF!";
              continue;
            }

            token.Value = ( reference.Length == 2 ? reference[ 0 ] + "!" : "" ) + startCellAddress.ToString() + ":" + endCellAddress.ToString();
          }
          catch( Exception )
          {
            token.Value = "#REF!";
          }
        }
      }
    }
  }
}
