// Ported from 009_XceedEditors/src/Decoration.cs (namespace Xceed.Grid.Editors.Expressions).
using System;

namespace Xceed.Grid.Editors.Expressions
{
	/// <summary>
	/// Layout-only element with no value; even CanEvaluate throws, so callers must test the type
	/// before asking.
	/// </summary>
	internal abstract class Decoration : Expression
	{
		// Constructors.
		public Decoration()
		{
		}
		
		public Decoration( Decoration template )
			: base ( template )
		{
		}
		
		// Value.
		public override bool CanEvaluate
		{
			get
			{
				throw new InvalidOperationException( "An attempt was made to evaluate a decorative element which does not expose a mathematical value." );
			}
		}
		
		public override double Value
		{
			get
			{
				throw new InvalidOperationException( "An attempt was made to evaluate a decorative element which does not expose a mathematical value." );
			}
		}
	}
}
