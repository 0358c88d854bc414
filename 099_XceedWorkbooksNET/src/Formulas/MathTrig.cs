/*
 * Supplies SUM and SUBTOTAL to a FormulaEngine through RegisterFormulaFunctions, which does
 * nothing when given null. SUBTOTAL chooses a function by its first argument and hands the
 * remaining arguments to it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using System.Collections;
namespace Xceed.Workbooks.NET.Formulas
{
	internal static class MathTrig
	{
		/// <summary>
		/// Link the functions to the engine
		/// </summary>
		internal static void RegisterFormulaFunctions( FormulaEngine formulaStore )
		{
			if( formulaStore == null )
				return;

			formulaStore.RegisterFormulaFunction( "SUM", new FormulaFunction( Sum ) );
			formulaStore.RegisterFormulaFunction( "SUBTOTAL", new FormulaFunction( SubTotal ) );
		}

		/// <summary>
		/// Allows 1 to 255 arguments and rejects any string that Statistical.IsEmptyString does not
		/// accept. Bools are appended to the same list as 1 or 0, and only doubles are summed, so
		/// 2.0, true and null give 3.
		/// </summary>
		static object Sum( IList<object> values )
		{
			if( values.Count < 1 || values.Count > 255 )
				throw new InvalidDataException( "SUM function must have between 1 and 255 arguments." );

			if( values.Any( val => ( val is string && !Statistical.IsEmptyString( val ) ) ) )
				throw new InvalidDataException( "SUM function cannot accept strings." );

			// The matches are copied with ToList first, because adding to a list while it is being
			// enumerated throws.
			foreach( var boolValue in values.Where( val => val is bool ).ToList( ) )
			{
				values.Add( ( bool )boolValue ? 1d : 0d );
			}
            
			return Enumerable.Sum( values.Where( val => val is double ).Cast<double>( ) );
		}

		/// <summary>
		/// Codes 101 to 111 pick the same function as 1 to 11, and any other valid code outside 1,
		/// 2, 4, 5 and 9 throws. Example: SUBTOTAL(9, A1:A3) arrives as 9 followed by the range
		/// values; the 9 selects Sum and is removed, and Sum adds the rest.
		/// </summary>
		static object SubTotal( IList<object> values )
		{
			if( values.Count < 2 || values.Count > 255 )
				throw new InvalidDataException( "SUBTOTAL function must have between 2 and 255 arguments." );

			int parameter = Convert.ToInt32( values.First( ) );
			if ( parameter <= 0 || parameter >= 12 && parameter <= 100 || parameter > 111 )
				throw new InvalidDataException( "SUBTOTAL function's first parameter must be a value from 1-11 or 101-111." );

			FormulaFunction formulaFunctionToUse;
			switch ( parameter )
			{
				case 1:
				case 101:
					formulaFunctionToUse = Statistical.Average;
					break;
				case 2:
				case 102:
					formulaFunctionToUse = Statistical.Count;
					break;
				case 4:
				case 104:
					formulaFunctionToUse = Statistical.Max;
					break;
				case 5:
				case 105:
					formulaFunctionToUse = Statistical.Min;
					break;
				case 9:
				case 109:
					formulaFunctionToUse = MathTrig.Sum;
					break;
				default:
					throw new InvalidDataException( "SUBTOTAL function's first parameter " + parameter.ToString( ) + " is not supported yet." );
			}

			values.RemoveAt( 0 );
			return formulaFunctionToUse( values );
		}
	}
}
