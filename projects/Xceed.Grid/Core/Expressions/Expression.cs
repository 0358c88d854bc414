// Ported from 009_XceedEditors/src/Expression.cs (namespace Xceed.Grid.Editors.Expressions, double instead of BigDouble).
using System;
using System.Globalization;

namespace Xceed.Grid.Editors.Expressions
{
	/// <summary>
	/// Base node of the calculator's expression tree; Clone is expected to return a deep copy.
	/// </summary>
	internal abstract class Expression : ICloneable
	{
		public abstract object Clone();
		
		public Expression()
		{
		}
		
		public Expression( Expression template )
		{
		}
		
		// Possible Values.
		public abstract bool
							CanEvaluate
		{
			get;
		}
		
		public abstract double
							Value
		{
			get;
		}
		
		// String ~ Formatting.
		public override string ToString()
		{
			// Without a provider the current culture is used, which decides the decimal separator.
			return ToString( CultureInfo.CurrentCulture );
		}
		
		public abstract string
							ToString( IFormatProvider provider );
	}
}
