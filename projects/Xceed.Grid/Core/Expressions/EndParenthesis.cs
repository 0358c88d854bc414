// Ported from 009_XceedEditors/src/EndParenthesis.cs (namespace Xceed.Grid.Editors.Expressions, double instead of BigDouble).
using System;

namespace Xceed.Grid.Editors.Expressions
{
	/// <summary>
	/// Never stored; the builder consumes it straight away to close the matching BeginParenthesis.
	/// </summary>
	internal class EndParenthesis : Decoration
	{
		// Constructors.
		public EndParenthesis()
		{
		}
		
		public EndParenthesis( EndParenthesis template )
			: base ( template )
		{
		}
		
		// Cloning.
		public override object Clone()
		{
			return new EndParenthesis( this );
		}
		
		// String ~ Formatting.
		public override string ToString( IFormatProvider provider )
		{
			return ")";
		}
	}
}
