/*
 * Evaluates a spreadsheet formula to a number in two stages. Evaluate walks the text after '=' and
 * replaces each cell reference with the cell's value and each function call with its result from
 * GetValueFromFunction. That method gathers arguments through UpdateFunctionArguments and
 * UpdateTableColumnArguments, and it re-enters Evaluate for an argument that is an expression. The
 * resulting arithmetic string is turned into reverse Polish notation by GetReversePolishNotation
 * and computed on a stack by CalculateReversePolishNotation. Functions come from a name table that
 * MathTrig and Statistical fill when the engine is built.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Xceed.Workbooks.NET.Formulas
{
	internal class FormulaEngine : WorkbookElement
	{
		/// <summary>
		/// Keys are stored lowercased, and lookups lowercase the requested name before searching.
		/// </summary>
		readonly Dictionary<string, FormulaFunction> m_registeredFormulaFunctions = new Dictionary<string, FormulaFunction>();

		internal FormulaEngine( Workbook workbook )
			: base( workbook )
		{
			MathTrig.RegisterFormulaFunctions( this );
			Statistical.RegisterFormulaFunctions( this );
		}

		/// <summary>
		/// Returns null for null, empty or text not starting with '='. Example: "=A1+2*B1" with A1
		/// holding 3 and B1 holding 4 becomes "3+2*4", then the postfix list 3 2 4 * +, which gives
		/// 11.
		/// </summary>
		internal double? Evaluate( Worksheet worksheet, string formula )
		{
			if( string.IsNullOrEmpty( formula ) || formula[ 0 ] != '=' )
				return null;

			int count = formula.Length;

			string evaluationString = string.Empty;
			string lastToken = string.Empty;
			char[] operatorArray = new char[ ] { '+', '-', '*', '/', ')', '%', '^' };
			bool isInAString = false;

			Worksheet currentWorksheet = worksheet;

			for( int i = 1; i < count; i++ )
			{
				char character = formula[ i ];

				// A single quote only toggles whether spaces are kept, and the quote itself is
				// dropped, so 'My Sheet'!A1 collects the token My Sheet before the '!'.
				if( character == '\'' )
				{
					isInAString = !isInAString;
					continue;
				}
				else if( character == ' ' && !isInAString )
				{
					continue;
				}

				// Dollar signs are dropped, so $A$1 reads the same cell as A1.
				if ( character == '$' )
					continue;
				else if ( character == '!' )
				{
					// The pending token names a worksheet, which applies to the next reference
					// only, because currentWorksheet goes back to the formula's own sheet once
					// that reference is resolved.
					currentWorksheet = currentWorksheet.Workbook.Worksheets[ lastToken ];
					lastToken = string.Empty;
				}
				else if ( character == '(' )
				{
					// With no pending token this is a grouping parenthesis. Otherwise the token is
					// a function name: GetValueFromFunction evaluates the call against the
					// formula's own worksheet and moves i to the ')' that closes it, so the loop
					// resumes after the call.
					if ( string.IsNullOrEmpty( lastToken ) )
						evaluationString += character.ToString( );
					else
						evaluationString += GetValueFromFunction( worksheet, lastToken, formula, ref i );
					lastToken = string.Empty;
				}
				else if( operatorArray.Contains( character ) )
				{
					// An operator, ')' included, ends the pending token, which is resolved to a
					// value before the operator is appended.
					if( !string.IsNullOrEmpty( lastToken ) )
					{
						evaluationString += GetValueFromToken( currentWorksheet, lastToken );
						lastToken = string.Empty;
						currentWorksheet = worksheet;
					}
					evaluationString += character.ToString( );
				}
				else
				{
					lastToken += formula[ i ].ToString( );
				}
			}

			if( !string.IsNullOrEmpty( lastToken ) )
				evaluationString += GetValueFromToken( currentWorksheet, lastToken );

			return EvaluateUpdatedFormula( evaluationString );
		}

		internal void RegisterFormulaFunction( string formulaFunctionName, FormulaFunction formulaFunction )
		{
			//Make formula functions case insensitive.
			if( string.IsNullOrEmpty( formulaFunctionName ) )
				throw new InvalidDataException( "Can't register a formula function with an empty name." );
			else if( formulaFunction == null )
				throw new ArgumentNullException( "Can't register a formula function with a null formula function." );

			FormulaFunction currentFormulaFunction;
			if( m_registeredFormulaFunctions.TryGetValue( formulaFunctionName, out currentFormulaFunction ) )
				throw new InvalidDataException( "Formula function with name " + formulaFunctionName + " is already registered." );

			m_registeredFormulaFunctions.Add( formulaFunctionName.ToLower( CultureInfo.CurrentCulture ), formulaFunction );
		}

		FormulaFunction GetRegisteredFormulaFunction( string formulaFunctionName )
		{
			FormulaFunction formulaFunction;
			if( m_registeredFormulaFunctions.TryGetValue( formulaFunctionName.ToLower(), out formulaFunction ) )
				return formulaFunction;

			throw new InvalidDataException( "Formula function " + formulaFunctionName + " is not supported." );
		}

		/// <summary>
		/// A token that is a cell address becomes text the arithmetic stage can parse: an empty
		/// cell gives "0", a DateTime gives its OLE Automation date number, and other values go
		/// through FormatCellNumber. Any other token, such as a literal number, is returned
		/// unchanged.
		/// </summary>
		string GetValueFromToken( Worksheet worksheet, string token )
		{
			CellAddressObject cellAddressObject = CellAddressObject.Create( token );
			if( cellAddressObject != null )
			{
				object value = worksheet.Cells[ cellAddressObject.RowId, cellAddressObject.ColumnId ].Value;
				if( value == null )
					return "0"; 

				if( value is DateTime )
					return ( ( DateTime )value ).ToOADate( ).ToString( );

				return FormatCellNumber( value );
			}

			return token;
		}

		/// <summary>
		/// Rewrites a double or float printed in exponent form as a power of ten in parentheses,
		/// since the exponent's sign would otherwise split the number into separate tokens. For
		/// example, 1.5E+20 becomes "(1.5*10^20)", and 1E-05 becomes "(1*10^-05)", where the '-'
		/// after '^' is later read as unary negation. The '+' is trimmed because after '^' it would
		/// be taken as binary addition.
		/// </summary>
		private static string FormatCellNumber( object value )
		{
			string text = value.ToString( );
			if( !( value is double ) && !( value is float ) )
				return text;

			int exponentIndex = text.IndexOfAny( new char[ ] { 'E', 'e' } );
			if( exponentIndex < 0 )
				return text;

			return "(" + text.Substring( 0, exponentIndex ) + "*10^" + text.Substring( exponentIndex + 1 ).TrimStart( '+' ) + ")";
		}

		/// <summary>
		/// Collects the numeric values of the rectangle spanned by two corner addresses, column by
		/// column and top to bottom within each column. Empty cells and cells whose DataType is
		/// neither Number nor DateTime are skipped, and dates become OLE Automation numbers.
		/// </summary>
		IList<object> GetValuesFromTokens( Worksheet worksheet, string token1, string token2 )
		{
			if( string.IsNullOrEmpty( token1 ) || string.IsNullOrEmpty( token2 ) )
				throw new InvalidDataException( "Some of the Formula function arguments are undefined." );

			// A leading '-' on the first corner and a trailing '%' on the second apply to every
			// value in the range, so "-A1:A3%" multiplies each value by -0.01.
			double invertSignMultiplier = 1;
			while( token1.StartsWith( "-" ) )
			{
				token1 = token1.Substring( 1 );
				invertSignMultiplier *= -1;
			}

			while( token2.EndsWith( "%" ) )
			{
				token2 = token2.Substring( 0, token2.Length - 1 );
				invertSignMultiplier /= 100;
			}

			CellAddressObject cellAddressObject1 = CellAddressObject.Create( token1 );
			CellAddressObject cellAddressObject2 = CellAddressObject.Create( token2 );

			List<object> returnValue = new List<object>( );

			// Each pair of bounds is ordered by min and max, so B3:A1 covers the same cells as
			// A1:B3. The bounds named for rows hold column ids and those named for columns hold
			// row ids, and the Cells index below passes them back in row, column order.
			int rowIdMin = cellAddressObject1.ColumnId <= cellAddressObject2.ColumnId ? cellAddressObject1.ColumnId : cellAddressObject2.ColumnId;
			int rowIdMax = cellAddressObject1.ColumnId <= cellAddressObject2.ColumnId ? cellAddressObject2.ColumnId : cellAddressObject1.ColumnId;
			int columnIdMin = cellAddressObject1.RowId <= cellAddressObject2.RowId ? cellAddressObject1.RowId : cellAddressObject2.RowId;
			int columnIdMax = cellAddressObject1.RowId <= cellAddressObject2.RowId ? cellAddressObject2.RowId : cellAddressObject1.RowId;
			for( int rowId = rowIdMin; rowId <= rowIdMax; rowId++ )
			{
				for( int columnId = columnIdMin; columnId <= columnIdMax; columnId++ )
				{
					Cell cell = worksheet.Cells[ columnId, rowId ];
					if ( cell.Value == null )
						continue;

					if ( cell.DataType == DataType.Number )
						returnValue.Add( Convert.ToDouble( cell.Value ) * invertSignMultiplier );
					else if ( cell.DataType == DataType.DateTime )
						returnValue.Add( ( ( DateTime )cell.Value ).ToOADate( ) * invertSignMultiplier );
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Evaluates one call whose '(' sits at index, and leaves index on the ')' that closes it.
		/// A leading '-' on the name negates a numeric result. Example: in SUM(1,SUM(2,3)) the
		/// inner call runs first, its text "5" replaces the pending token, and the outer call
		/// receives 1 and 5 and returns "6".
		/// </summary>
		string GetValueFromFunction( Worksheet worksheet, string token, string formula, ref int index )
		{
			double invertSignMultiplier = 1;
			while( token.StartsWith( "-" ) )
			{
				token = token.Substring( 1 );
				invertSignMultiplier *= -1;
			}

			FormulaFunction registeredFormulaFunction = GetRegisteredFormulaFunction( token );

			string currentToken = string.Empty;
			List<object> arguments = new List<object>( );
			int count = formula.Length;
			bool isInAString = false;

			for( int searchIndex = index + 1; searchIndex < count; searchIndex++ )
			{
				char character = formula[ searchIndex ];

				if( character == '\'' )
				{
					isInAString = !isInAString;
					continue;
				}
				else if( character == ' ' && !isInAString )
				{
					continue;
				}

				if( character == ',' )
				{
					arguments = UpdateFunctionArguments( worksheet, arguments, currentToken );
					currentToken = string.Empty;
				}
				else if ( character == ']' )
				{
					// A ']' completes a table column reference such as Table2[MyColumn], whose
					// values are added at once. The token then becomes null, so the next ',' or
					// ')' hands null to UpdateFunctionArguments, which adds it as an argument.
					arguments = UpdateTableColumnArguments( arguments, currentToken + "]" );
					currentToken = null;
				}
				else if( character == '(' )
				{
					// In a nested call, the pending text is the function's name, and the call's
					// result text replaces it as the current argument.
					currentToken = GetValueFromFunction( worksheet, currentToken, formula, ref searchIndex );
				}
				else if( character == ')' )
				{
					// An empty argument from an earlier comma counts, so "SUM(,)" passes this
					// check while "SUM()" throws.
					if( string.IsNullOrEmpty( currentToken ) && arguments.Count == 0 )
						throw new InvalidDataException( "A function needs a least 1 argument." );

					arguments = UpdateFunctionArguments( worksheet, arguments, currentToken );
					index = searchIndex;
					break;
				}
				else
				{
					currentToken += formula[ searchIndex ].ToString( );
				}
			}

			// Only a double result takes the sign from the name; the result is returned as text to
			// be spliced into the formula.
			object responseValue = registeredFormulaFunction( arguments );

			if ( responseValue is double )
				return ( invertSignMultiplier * ( double )responseValue ).ToString( );
			else
				return responseValue.ToString( );
		}

		/// <summary>
		/// Turns one argument's text into zero or more values appended to args. An empty or null
		/// token is added as is, and a range adds every numeric cell in it. A single cell adds its
		/// number or date. Other text is evaluated as an expression, and when that yields no number
		/// it falls back to a bool and then to the raw string.
		/// </summary>
		List<object> UpdateFunctionArguments( Worksheet worksheet, List<object> args, string currentToken )
		{
			if( string.IsNullOrEmpty( currentToken ) )
			{
				args.Add( currentToken );
				return args;
			}

			string currentTokenForStringValue = currentToken;

			int index = currentToken.IndexOf( ':' );
			if( index >= 0 )
			{
				// We've got a range header.
				Worksheet currentWorksheet = worksheet;

				int prefixIndex = currentToken.IndexOf( '!' );
				if( prefixIndex >= 0 )
				{
					// A sheet prefix before '!' is looked up with its quotes removed, and the
					// colon is located again in the shortened text.
					currentWorksheet = worksheet.Workbook.Worksheets[ currentToken.Substring( 0, prefixIndex ).Replace( "'", "" ) ];
					currentToken = currentToken.Substring( prefixIndex + 1 );
					index = currentToken.IndexOf( ':' );
				}

				string firstToken = currentToken.Substring( 0, index );
				string secondToken = currentToken.Substring( index + 1 );
				args.AddRange( GetValuesFromTokens( currentWorksheet, firstToken, secondToken ) );
			}
			else
			{
				// Leading '-' and trailing '%' marks become a multiplier, so "-A1%" with A1
				// holding 50 adds -0.5.
				double invertSignMultiplier = 1;
				while( currentToken.StartsWith( "-" ) )
				{
					currentToken = currentToken.Substring( 1 );
					invertSignMultiplier *= -1;
				}

				while( currentToken.EndsWith( "%" ) )
				{
					currentToken = currentToken.Substring( 0, currentToken.Length - 1 );
					invertSignMultiplier /= 100;
				}

				CellAddressObject cellAddressObject = CellAddressObject.Create( currentToken );
				if( cellAddressObject != null )
				{
					object currentTokenValue = worksheet.Cells[ cellAddressObject.RowId, cellAddressObject.ColumnId ].Value;
					if ( currentTokenValue != null )
					{
						double valueAsDouble;
						// The value is tested through its text: anything that parses as a double
						// is used, a DateTime becomes its OLE Automation number, and any other
						// value adds nothing.
						if ( double.TryParse( currentTokenValue.ToString( ), out valueAsDouble ) )
							args.Add( valueAsDouble * invertSignMultiplier );
						else if ( currentTokenValue is DateTime )
							args.Add( ( ( DateTime )currentTokenValue ).ToOADate( ) * invertSignMultiplier );
					}
				}
				else
				{
					//Token is not a cell so try to evaluate it as a formula.
					double? evaluatedResult = Evaluate( worksheet, "=" + currentTokenForStringValue );
					// Evaluate received the whole original token, sign and '%' marks included, so
					// "-2*3" runs as unary negation and multiplication and adds -6.
					if( evaluatedResult.HasValue )
					{
						args.Add( evaluatedResult.Value );
					}
					else
					{
                        // In case of function argument, boolean conversion must be handled explicitly.
                        bool parsedBool;
                        // bool.TryParse ignores case, so TRUE and false both become bools, and SUM
                        // counts true as 1.
                        if( bool.TryParse( currentTokenForStringValue, out parsedBool ) )
                        {
                            args.Add( parsedBool );
                        }
                        else
                        {
						    args.Add( currentTokenForStringValue );
                        }
					}
				}
			}

			return args;
		}

		/// <summary>
		/// Adds the column's data rows: the header row and the totals row are skipped, and each
		/// value is converted to a double.
		/// </summary>
		List<object> UpdateTableColumnArguments( List<object> args, string currentToken )
		{
			if( string.IsNullOrEmpty( currentToken ) )
			{
				args.Add( null );
				return args;
			}

			if( string.IsNullOrEmpty( currentToken ) || !Enumerable.Contains<char>( currentToken, '[' ) || !Enumerable.Contains<char>( currentToken, ']' ) )
				throw new InvalidDataException( "TableColumn argument must be a string refering to a column header of a table in the format: Table2[MyColumn]." );

			// The table name is the text before the first '[' and the header is the text between
			// it and the last ']'.
			int firstIndex = currentToken.IndexOf( '[' );
			int lastIndex = currentToken.LastIndexOf( ']' );
			var tableName = currentToken.Substring( 0, firstIndex );
			var columnHeader = currentToken.Substring( firstIndex + 1, lastIndex - firstIndex - 1 );

			// Worksheets are searched in order, and the first one holding a table with this name
			// supplies it.
			var table = Enumerable.FirstOrDefault<Table>( 
				Enumerable.Select<Worksheet, Table>( Workbook.Worksheets, 
				delegate( Worksheet worksheet ) 
				{
					return worksheet.Tables[ tableName ];
				} ), 
				delegate( Table t ) 
				{ 
					return t != null; 
				} );
			if( table == null )
				throw new InvalidDataException( "Table with name " + tableName + " can not be found in Workbook." );

			var column = table.Columns[ columnHeader ];
			if ( column == null )
				throw new InvalidDataException( "TableColumn with header " + columnHeader + " can not be found in Table " + tableName + "." );

			var parentCells = table.Worksheet.Columns[ column.StartCell.ColumnId ].Cells;
			for ( int i = column.StartCell.RowId + 1; i <= column.EndCell.RowId - ( table.ShowTotalRow ? 1 : 0 ); i++ )
			{
				// This is conservative since we assume if the table column accepts the value, then it is a number. Otherwise we should
				// check that coloumn has a numVals < 3.
				args.Add( Convert.ToDouble( parentCells[i].Value ) );
			}

			return args;
		}

		double? EvaluateUpdatedFormula( string updatedFormula )
		{
			// '+', '-' and '(' may start the expression, and a leading '-' becomes unary negation
			// in the next stage.
			if( Enumerable.Contains<char>( new char[ ] { '%', '^', '*', '/', ')' }, updatedFormula[ 0 ] ) )
				throw new InvalidDataException( "Formula can't start with character " + updatedFormula[ 0 ].ToString( ) );

			List<object> reversePolishNotation = GetReversePolishNotation( updatedFormula );

			return CalculateReversePolishNotation( reversePolishNotation );
		}

		/// <summary>
		/// Uses the shunting-yard method. Characters outside the precedence table build up a number
		/// token, which is emitted when the next operator arrives, but only if it parses as a
		/// double, so other text is dropped. Operators wait on a stack until an operator of equal
		/// or lower precedence arrives or a ')' closes their group. Example: "50%*2" gives 50 % 2
		/// *, which computes 1.
		/// </summary>
		List<object> GetReversePolishNotation( string updatedFormula )
		{
			List<char> operatorStack = new List<char>( );
			List<object> reversePolishNotation = new List<object>( );
			string currentToken = string.Empty;

			//Order of operations consists of precendence levels (5 to 1) and associativity.
			Dictionary<char, int> operatorPrecendenceLevels = new Dictionary<char, int>( )
			{
				{ '~', 5 }, //Unary Negation
				{ '^', 4 }, //ExponentiationOp
				{ '%', 4 }, //UnaryPercentageSign
				{ '/', 3 }, 
				{ '*', 3 }, //MultiplicationOp
				{ '+', 2 }, //Addition
				{ '-', 2 }, //Substraction
				{ '(', 1 }, 
				{ ')', 1 }
			};

			char[] operatorArray = new char[ ] { '^', '/', '*', '+', '-', '(' };

			int count = updatedFormula.Length;
			for( int i = 0; i < count; i++ )
			{
				char currentCharacter = updatedFormula[ i ];

				int currentPrecendenceLevel;
				if( operatorPrecendenceLevels.TryGetValue( currentCharacter, out currentPrecendenceLevel ) )
				{
					// A '-' at the start or right after ^, /, *, +, - or ( has no left operand, so
					// it becomes the unary '~'. After ')' or '%' it stays binary, so "5%-2"
					// subtracts.
					if( currentCharacter == '-' )
					{
						//Handle a unary negation '-'
						if( i == 0 || operatorArray.Contains( updatedFormula[ i - 1 ] ) )
						{
							currentCharacter = '~';
							operatorPrecendenceLevels.TryGetValue( currentCharacter, out currentPrecendenceLevel );
						}
					}

					double evaluationStringValue;
					if( !string.IsNullOrEmpty( currentToken ) && double.TryParse( currentToken, out evaluationStringValue ) )
					{
						reversePolishNotation.Add( evaluationStringValue );
						currentToken = string.Empty; //Reset buffer.
					}

					if( currentCharacter == ')' )
					{
						char operatorStackCharacter = operatorStack.Last( );
						while( operatorStackCharacter != '(' )
						{
							reversePolishNotation.Add( operatorStackCharacter );
							operatorStack.RemoveAt( operatorStack.Count - 1 );
							operatorStackCharacter = operatorStack.Last( );
						}
						operatorStack.RemoveAt( operatorStack.Count - 1 ); //Remove the '('
					}
					else
					{
						// A '(' is pushed without popping, and since it has the lowest level
						// nothing pops past it. Other operators pop while the stacked one binds at
						// least as tightly, so 2^3^2 becomes (2^3)^2, which is 64. '~' pops only
						// tighter operators, so in "--2" both negations stack and the result is 2.
						if ( currentCharacter != '(' && operatorStack.Count > 0 )
						{
							char operatorStackCharacter = operatorStack.Last( );
							int operatorStackPrecedenceLevel;
							operatorPrecendenceLevels.TryGetValue( operatorStackCharacter, out operatorStackPrecedenceLevel );

							while( ( currentCharacter == '~' && currentPrecendenceLevel < operatorStackPrecedenceLevel ) ||
								   ( currentCharacter != '~' && currentPrecendenceLevel <= operatorStackPrecedenceLevel ) )
							{
								reversePolishNotation.Add( operatorStackCharacter );
								operatorStack.RemoveAt( operatorStack.Count - 1 );

								if( operatorStack.Count <= 0 )
									break;

								operatorStackCharacter = operatorStack.Last( );
								operatorPrecendenceLevels.TryGetValue( operatorStackCharacter, out operatorStackPrecedenceLevel );
							}
						}

						//Push the current operator onto the operator stack.
						operatorStack.Add( currentCharacter );
					}
				}
				else
				{
					currentToken += currentCharacter.ToString( );
				}
			}

			double final;
			// Evaluate what came after the last operator.
			if ( !string.IsNullOrEmpty( currentToken ) && double.TryParse( currentToken, out final ) )
			{
				reversePolishNotation.Add( final );
			}

			// Flush the operator stack until it is empty.
			while ( operatorStack.Count > 0 )
			{
				reversePolishNotation.Add( operatorStack.Last( ) );
				operatorStack.RemoveAt( operatorStack.Count - 1 );
			}

			return reversePolishNotation;
		}

		/// <summary>
		/// Doubles are pushed. '%' and '~' change the top value in place, and a binary operator
		/// combines the top two into the lower slot and drops the top, so 3 2 4 * + leaves 11. The
		/// bottom value of the stack is returned, and an empty stack gives null.
		/// </summary>
		double? CalculateReversePolishNotation( List<object> notation )
		{
			List<double> evaluationStack = new List<double>( );
			int count = notation.Count;
			for( int i = 0; i < count; i++ )
			{
				object token = notation[ i ];
				if( token is double )
				{
					evaluationStack.Add( ( double )token );
				}
				else if( token is char )
				{
					if( evaluationStack.Count == 0 )
						throw new InvalidDataException( "Can't apply operator since no operand exists." );

					char tokenValue = ( char )token;
					if( tokenValue == '%' )
					{
						//Unary Percentage
						evaluationStack[ evaluationStack.Count - 1 ] /= 100;
					}
					else if( tokenValue == '~' )
					{
						//Unary Negative
						evaluationStack[ evaluationStack.Count - 1 ] *= -1;
					}
					else
					{
						if( evaluationStack.Count >= 2 )
						{
							switch( tokenValue )
							{
								case '+':
									evaluationStack[ evaluationStack.Count - 2 ] = evaluationStack[ evaluationStack.Count - 2 ] + evaluationStack.Last( );
									break;
								case '-':
									evaluationStack[ evaluationStack.Count - 2 ] = evaluationStack[ evaluationStack.Count - 2 ] - evaluationStack.Last( );
									break;
								case '*':
									evaluationStack[ evaluationStack.Count - 2 ] = evaluationStack[ evaluationStack.Count - 2 ] * evaluationStack.Last( );
									break;
								case '/':
									evaluationStack[ evaluationStack.Count - 2 ] = evaluationStack[ evaluationStack.Count - 2 ] / evaluationStack.Last( );
									break;
								case '^':
									evaluationStack[ evaluationStack.Count - 2 ] = Math.Pow( evaluationStack[ evaluationStack.Count - 2 ], evaluationStack.Last( ) );
									break;
								default:
									throw new InvalidDataException( "Unsupported operator." );
							}

							evaluationStack.RemoveAt( evaluationStack.Count - 1 );
						}
						else
						{
							throw new InvalidDataException( "Can't do operation \'" + tokenValue.ToString( ) + "\' on " + evaluationStack.Last( ).ToString( ) + "." );
						}
					}
				}
				else
				{
					throw new InvalidDataException( "token must be a double or char." );
				}
			}

			if( evaluationStack.Count >= 1 )
				return evaluationStack.First( );

			return null;
		}
	}
}
