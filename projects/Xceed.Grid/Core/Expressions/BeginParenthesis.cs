// Ported from 009_XceedEditors/src/BeginParenthesis.cs (namespace Xceed.Grid.Editors.Expressions, double instead of BigDouble).
using System;

namespace Xceed.Grid.Editors.Expressions
{
	/// <summary>
	/// Marker for an open parenthesis that waits on the builder's incomplete stack until a matching
	/// end parenthesis arrives.
	/// </summary>
	internal class BeginParenthesis : Decoration
	{
		// Constructors.
		public BeginParenthesis()
		{
		}
		
		public BeginParenthesis( BeginParenthesis template )
			: base ( template )
		{
		}
		
		// Cloning.
		public override object Clone()
		{
			return new BeginParenthesis( this );
		}
		
		// String ~ Formatting.
		public override string ToString( IFormatProvider provider )
		{
			return "(";
		}
	}
}
