/*
 * Defines the AVERAGE, COUNT, MAX and MIN formula functions and registers them by name with a
 * formula engine. Each function rewrites booleans as doubles inside the caller's own argument
 * list, then aggregates the double entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Xceed.Workbooks.NET.Formulas
{
	internal static class Statistical
	{
		internal static void RegisterFormulaFunctions( FormulaEngine formulaStore )
		{
			if( formulaStore == null )
				return;

			formulaStore.RegisterFormulaFunction( "AVERAGE", Average );
			formulaStore.RegisterFormulaFunction( "COUNT", Count );
			formulaStore.RegisterFormulaFunction( "MAX", Max );
			formulaStore.RegisterFormulaFunction( "MIN", Min );
		}

		/// <summary>
		/// True only for a string of length zero; null and non-string values give false.
		/// </summary>
		internal static bool IsEmptyString( object val )
		{
			string text = val as string;
			return (text != null && text.Length == 0);
		}

		internal static object Average( IList<object> values )
		{
			if( values.Count < 1 || values.Count > 255 )
				throw new InvalidDataException( "AVERAGE function must have between 1 and 255 arguments." );

			if( values.Any( val => val is string && !Statistical.IsEmptyString( val ) ) )
				throw new InvalidDataException( "AVERAGE function cannot accept strings." );

			// Each bool is swapped in place for 1.0 or 0.0; ToList takes a snapshot first so the
			// list can change inside the loop.
			foreach( var val in values.Where( val => val is bool ).ToList() )
			{
				values.Add( ( bool )val ? 1.0 : 0.0 );
				values.Remove( val );
			}

			// The divisor counts every non-null entry, empty strings included, so {2.0, true, ""}
			// gives (2 + 1) / 3 = 1.
			return values.Where( val => val is double ).Cast<double>().Sum() / values.Count( val => val != null );
		}

		internal static object Count( IList<object> values )
		{
			if( values.Count > 255 )
				throw new InvalidDataException( "COUNT function must have less than 255 arguments." );

			foreach( var val in values.Where( val => val is bool ).ToList() )
			{
				values.Add( ( bool )val ? 1.0 : 0.0 );
			}

			// Bools stay in the list but are not doubles, so each one counts once, through its
			// appended double; empty strings also count.
			return values.Count( val => val is double || Statistical.IsEmptyString(val) );
		}

		internal static object Max( IList<object> values )
		{
			if( values.Count > 255 )
				throw new InvalidDataException( "MAX function must have less than 255 arguments." );

			if( values.Any( val => val is string && !Statistical.IsEmptyString( val ) ) )
				throw new InvalidDataException( "MAX function cannot accept strings." );

			// False and empty strings become 0.0 and true becomes 1.0, all appended to the list.
			// With no double present, Enumerable.Max throws InvalidOperationException.
			foreach( var val in values.Where( val => ( Statistical.IsEmptyString( val ) || val is bool ) ).ToList() )
			{
				values.Add( ( val is bool && ( bool )val ) ? 1.0 : 0.0 );
			}

			return values.Where( val => val is double ).Cast<double>().Max();
		}

		internal static object Min( IList<object> values )
		{
			if( values.Count > 255 )
				throw new InvalidDataException( "MIN function must have less than 255 arguments." );

			if( values.Any( val => val is string && !Statistical.IsEmptyString( val ) ) )
				throw new InvalidDataException( "MIN function cannot accept strings." );

			// Uses the same conversion as Max, so {5.0, ""} yields 0.0.
			foreach( var val in values.Where( val => ( Statistical.IsEmptyString( val ) || val is bool ) ).ToList() )
			{
				values.Add( ( val is bool && ( bool )val ) ? 1.0 : 0.0 );
			}

			return values.Where( val => val is double ).Cast<double>().Min();
		}
	}
}
